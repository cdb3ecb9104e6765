using UnityEngine;

namespace ZalbeVik.CustomAttributes
{
	public class MaskFieldAttribute : CustomLabelAttribute
	{
		public MaskFieldAttribute(string label,string[] displayedOptions) : base(label)
		{
			DisplayedOptions=displayedOptions;
		}

		public string[] DisplayedOptions{get;private set;}
	}
}
