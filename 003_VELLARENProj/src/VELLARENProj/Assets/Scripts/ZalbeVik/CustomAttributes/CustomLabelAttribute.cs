using UnityEngine;

namespace ZalbeVik.CustomAttributes
{
	public class CustomLabelAttribute : PropertyAttribute
	{
		public CustomLabelAttribute()
		{
		}

		public CustomLabelAttribute(string label)
		{
			this.Label = label;
		}

		public CustomLabelAttribute(string label, string tooltips)
		{
			this.Label = label;
			this.Tooltips = tooltips;
		}

		public string Label{get;private set;}

		public string Tooltips{get;private set;}
	}
}
