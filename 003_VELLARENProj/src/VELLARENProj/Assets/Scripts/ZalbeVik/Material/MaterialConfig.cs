using UnityEngine;

namespace ZalbeVik
{
	[System.Serializable]
	public class MaterialConfig
	{
		[CustomAttributes.AssetToFilePath("材质","资源路径","material")]
		public string MaterialPath=string.Empty;

		[CustomAttributes.Array("贴图","贴图")]
		public TextureConfig[] Textures=new TextureConfig[0];

		[CustomAttributes.Array("颜色","颜色")]
		public ColorConfig[] Colors=new ColorConfig[0];

		[CustomAttributes.Array("参数","参数")]
		public ValueConfig[] FloatValues=new ValueConfig[0];
	}
}
