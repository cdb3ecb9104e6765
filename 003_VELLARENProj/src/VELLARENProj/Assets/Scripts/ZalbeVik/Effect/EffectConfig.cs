using UnityEngine;

namespace ZalbeVik
{
	[System.Serializable]
	public class EffectConfig
	{
		public bool Active=false;

		[CustomAttributes.AssetToFilePath("特效资源","资源路径","go")]
		public string EffectAssetPath=string.Empty;

		public string BindBone=string.Empty;

		public Vector3 Position=Vector3.zero;

		public Vector3 Scale=Vector3.one;

		public Vector3 Rotation=Vector3.zero;
	}
}
