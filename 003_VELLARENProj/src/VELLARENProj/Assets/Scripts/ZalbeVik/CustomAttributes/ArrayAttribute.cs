namespace ZalbeVik.CustomAttributes
{
	public class ArrayAttribute : CustomLabelAttribute
	{
		public ArrayAttribute(string label) : base(label)
		{
		}

		public ArrayAttribute(string label, string tooltips) : base(label, tooltips)
		{
		}
	}
}
