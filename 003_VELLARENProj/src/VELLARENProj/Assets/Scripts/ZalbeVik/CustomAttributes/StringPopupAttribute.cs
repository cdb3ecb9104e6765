using UnityEngine;
using ZalbeVik;

namespace ZalbeVik.CustomAttributes
{
	public class StringPopupAttribute : CustomLabelAttribute
	{
		public StringPopupAttribute(string label,string[] displayedOptions,string[] optionValues) : base(label)
		{
			DisplayedOptions=displayedOptions;
			OptionValues=optionValues;
		}

		public string[] DisplayedOptions{get;private set;}

		public string[] OptionValues{get;private set;}
	}
}
