using System;

namespace ZalbeVik.Moblie
{
	[Serializable]
	public class AnimationMapping
	{
		[CustomAttributes.CustomLabel("应用名称")]
		public string Name;

		[CustomAttributes.CustomLabel("动画资源名称")]
		public string ClipName;
	}
}
