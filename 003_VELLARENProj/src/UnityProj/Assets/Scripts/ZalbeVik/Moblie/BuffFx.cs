using UnityEngine;

namespace ZalbeVik.Moblie
{
	public class BuffFx : ScriptableObject
	{
		[CustomAttributes.CustomLabel("Id")]
		public int Id;

		[CustomAttributes.CustomLabel("名称")]
		public string Name;

		[CustomAttributes.CustomLabel("出现特效播放时机")]
		public float AddEffectTiming;

		[CustomAttributes.CustomLabel("生效特效播放时机")]
		public float ActiveEffectTiming;

		[CustomAttributes.CustomLabel("消失特效播放时机")]
		public float RemoveEffectTiming;

		public EffectConfig AddEffect=new EffectConfig();

		public EffectConfig ActiveEffect=new EffectConfig();

		public EffectConfig RemoveEffect=new EffectConfig();
	}
}
