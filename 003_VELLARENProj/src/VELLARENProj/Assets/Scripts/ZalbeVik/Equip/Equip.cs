using UnityEngine;

namespace ZalbeVik
{
	public class Equip : ScriptableObject
	{
		public string EquipName=string.Empty;

		[CustomAttributes.Array("模型配置","该装备用到的Model配置集")]
		public ModelConfig[] Models=new ModelConfig[0];

		[System.Serializable]
		public class ModelConfig
		{
			[CustomAttributes.IntPopup("层级",new string[]{"-5","-4","-3","-2","-1","0","1","2","3","4","5"},new int[]{-5,-4,-3,-2,-1,0,1,2,3,4,5})]
			public int Layer=0;

			[CustomAttributes.MaskField("占位",new string[]{"脸","头部","头发","躯干","肩部","躯干皮肤","手部皮肤","脚","护腕","背部","左手武器","右手武器","其他1","其他2","footskin"})]
			public int Mask=0;

			[CustomAttributes.AssetToFilePath("模型","资源路径","module")]
			public string ModelPath=string.Empty;
		}
	}
}
