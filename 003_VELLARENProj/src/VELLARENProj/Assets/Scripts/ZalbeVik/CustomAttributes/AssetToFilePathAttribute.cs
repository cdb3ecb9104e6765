using UnityEngine;
using ZalbeVik;

namespace ZalbeVik.CustomAttributes
{
	public class AssetToFilePathAttribute : PropertyAttribute
	{
		public AssetToFilePathAttribute(string label)
		{
			Label=label;
		}

		public AssetToFilePathAttribute(string label,string tooltips,System.Type assetType)
		{
			AssetType=assetType;
			Label=label;
			Tooltips=tooltips;
		}

		public AssetToFilePathAttribute(string label,string tooltips,string assetExt)
		{
			Label=label;
			Tooltips=tooltips;

			if(!string.IsNullOrEmpty(assetExt))
			{
				if(!assetExt.StartsWith("."))
				{
					assetExt="."+assetExt;
				}

				AssetExt=assetExt.ToLower();
			}
		}

		public AssetToFilePathAttribute(string label,string assetExt)
		{
			Label=label;

			if(!string.IsNullOrEmpty(assetExt))
			{
				if(!assetExt.StartsWith("."))
				{
					assetExt="."+assetExt;
				}
				
				AssetExt=assetExt.ToLower();
			}
		}

		public string AssetExt{get;private set;}

		public System.Type AssetType{get;private set;}

		public string Label{get;private set;}

		public string Tooltips{get;private set;}
	}
}
