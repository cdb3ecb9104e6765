using UnityEngine;
using ZalbeVik;

namespace ZalbeVik.CustomAttributes
{
	public class IntPopupAttribute : CustomLabelAttribute
	{
		public IntPopupAttribute(string label,string[] displayedOptions,int[] optionValues) : base(label)
		{
			DisplayedOptions=displayedOptions;
			OptionValues=optionValues;
		}

		public string[] DisplayedOptions{get;private set;}

		public int[] OptionValues{get;private set;}
	}
}
