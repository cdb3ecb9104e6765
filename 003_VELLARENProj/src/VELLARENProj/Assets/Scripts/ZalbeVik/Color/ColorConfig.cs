using UnityEngine;

namespace ZalbeVik
{
	[System.Serializable]
	public class ColorConfig
	{
		[CustomAttributes.StringPopup("配置名",new string[]{"_Color","_SpecColor","_Emission","_ReflectColor"},new string[]{"_Color","_SpecColor","_Emission","_ReflectColor"})]
		public string ColorName=string.Empty;

		public Color ColorValue;
	}
}
