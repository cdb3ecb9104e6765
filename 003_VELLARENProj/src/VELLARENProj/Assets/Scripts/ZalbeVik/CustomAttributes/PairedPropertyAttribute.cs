using UnityEngine;

namespace ZalbeVik.CustomAttributes
{
	public class PairedPropertyAttribute : CustomLabelAttribute
	{
		public PairedPropertyAttribute(string leftField,string rightField)
		{
			LeftField=leftField;
			RightField=rightField;
		}

		public string LeftField{get;set;}

		public string RightField{get;set;}
	}
}
