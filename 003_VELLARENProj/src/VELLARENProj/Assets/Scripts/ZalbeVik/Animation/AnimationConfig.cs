using UnityEngine;

namespace ZalbeVik
{
	[System.Serializable]
	public class AnimationConfig
	{
		[CustomAttributes.CustomLabel("动画名称")]
		public string Name=string.Empty;

		[CustomAttributes.AssetToFilePath("动画","动画资源路径","animation")]
		public string ClipPath=string.Empty;
	}
}
