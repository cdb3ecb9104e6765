using UnityEngine;

namespace ZalbeVik.Moblie
{
	[System.Serializable]
	public class EffectConfigContainer
	{
		public EffectConfig Effect=new EffectConfig();
	}
}
