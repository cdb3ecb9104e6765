using UnityEngine;

namespace ZalbeVik.Moblie
{
	[System.Serializable]
	public class EffectConfig
	{
		[CustomAttributes.AssetToFilePath("特效资源路径","go")]
		[CustomAttributes.CustomLabel("特效资源路径")]
		public string EffectPath="";

		[CustomAttributes.CustomLabel("跟随目标")]
		public bool BindAttachPoint=false;

		[CustomAttributes.CustomLabel("特效播放目标")]
		public string AttachPoint="origin";

		[CustomAttributes.CustomLabel("自行销毁")]
		public bool AutoDestruct=true;

		[CustomAttributes.AssetToFilePath("音效资源路径","audio")]
		public string AudioPath="";

		[CustomAttributes.CustomLabel("音效播放时机")]
		public float AudioTiming;
	}
}
