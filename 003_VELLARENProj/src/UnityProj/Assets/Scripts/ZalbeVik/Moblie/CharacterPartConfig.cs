using System;


namespace ZalbeVik.Moblie
{
	[Serializable]
	public class CharacterPartConfig
	{
		[CustomAttributes.CustomLabel("路径")]
		public string PartPath;

		[CustomAttributes.CustomLabel("开关")]
		public bool Enabled;
	}
}
