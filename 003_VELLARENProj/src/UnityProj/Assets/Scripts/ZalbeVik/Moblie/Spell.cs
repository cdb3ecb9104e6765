using UnityEngine;
using System;

namespace ZalbeVik.Moblie
{
	[Serializable]
	public class Spell
	{
		[CustomAttributes.CustomLabel("法术类型")]
		public TargetType TargetType;

		[CustomAttributes.CustomLabel("名称")]
		public string Name;

		[CustomAttributes.CustomLabel("原地远程攻击")]
		public bool Range=false;

		[CustomAttributes.CustomLabel("独立施法移动动作")]
		public bool SpecialMove=false;

		[CustomAttributes.CustomLabel("移动动作")]
		public string MoveAnimation="jump";

		[CustomAttributes.CustomLabel("移动开始时机")]
		public float MoveStartTiming=0.0f;

		[CustomAttributes.CustomLabel("移动停止时机")]
		public float MoveEndTiming=1.0f;

		[CustomAttributes.CustomLabel("归位动作")]
		public string RepositionAniamtion="back";

		[CustomAttributes.CustomLabel("归位动作开始时机")]
		public float RepositionStartTiming=0.0f;

		[CustomAttributes.CustomLabel("归位动作结束时机")]
		public float RepositionEndTiming=1.0f;

		[CustomAttributes.CustomLabel("吟唱动作")]
		public string ConcentratingAnimation="";

		[CustomAttributes.CustomLabel("吟唱特效播放时机")]
		public float ConcentratingEffectTiming=0.0f;

		public EffectConfig ConcentratingEffect=new EffectConfig();

		[CustomAttributes.CustomLabel("施法动作")]
		public string CastingAnimation="";

		[CustomAttributes.CustomLabel("施法特效播放时机")]
		public float CastingEffectTiming;

		public EffectConfig CastingEffect=new EffectConfig();

		[CustomAttributes.CustomLabel("中心特效播放时机")]
		public float CenterEffectTiming;

		public EffectConfig CenterEffect=new EffectConfig();

		[CustomAttributes.CustomLabel("子弹")]
		public bool Projectile;

		[CustomAttributes.CustomLabel("子弹速率")]
		public AnimationCurve ProjectileSpeedCurve=new AnimationCurve(new Keyframe[]{new Keyframe(0,1,0,0),new Keyframe(1,1,0,0)});

		[CustomAttributes.CustomLabel("子弹弧度")]
		public AnimationCurve ProjectileRadianCurve=new AnimationCurve(new Keyframe[]{new Keyframe(0,0,0,0),new Keyframe(1,0,0,0)});

		[CustomAttributes.CustomLabel("中心目标")]
		public bool ProjectileCenterTarget;

		[CustomAttributes.CustomLabel("子弹特效释放时机")]
		public float ProjectileEffectTiming;

		public EffectConfig ProjectileEffect=new EffectConfig();

		[CustomAttributes.CustomLabel("子弹特效飞行目标")]
		public string ProjectileTargetPoint="origin";
		
		[CustomAttributes.CustomLabel("子弹速度")]
		public float ProjectileSpeed=0.0f;

		[CustomAttributes.CustomLabel("子弹爆炸时机")]
		public float ExplodeTiming=0.0f;

		public EffectConfig ProjectileExplodeEffect=new EffectConfig();

		[CustomAttributes.CustomLabel("伤害时机/时间")]
		public float DamageTiming=0.0f;

		public EffectConfig DamageEffect=new EffectConfig();
	}
}
