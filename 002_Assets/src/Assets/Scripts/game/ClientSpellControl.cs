using UnityEngine;
using ZalbeVik.Moblie;

namespace proto
{
    /// <summary>
    /// 战斗中一次施法的表现控制(SkillNode.Spell): 施法者模型上配置的法术(ZalbeVik Spell),
    /// 由 RoleDungeonDisplay.GetSpell 取得后赋给 SkillNode, 播放时读它的动作, 特效与时机
    /// </summary>
    public class ClientSpellControl
    {
        private readonly Spell Spell_;

        public ClientSpellControl(Spell spell)
        {
            Spell_ = spell;
        }

        public static implicit operator ClientSpellControl(Spell spell)
        {
            return spell == null ? null : new ClientSpellControl(spell);
        }

        public static implicit operator Spell(ClientSpellControl control)
        {
            return control == null ? null : control.Spell_;
        }

        public bool Range { get { return Spell_.Range; } }
        public bool SpecialMove { get { return Spell_.SpecialMove; } }
        public string MoveAnimation { get { return Spell_.MoveAnimation; } }
        public float MoveStartTiming { get { return Spell_.MoveStartTiming; } }
        public float MoveEndTiming { get { return Spell_.MoveEndTiming; } }
        public string CastingAnimation { get { return Spell_.CastingAnimation; } }
        public float CastingEffectTiming { get { return Spell_.CastingEffectTiming; } }
        public EffectConfig CastingEffect { get { return Spell_.CastingEffect; } }
        public float CenterEffectTiming { get { return Spell_.CenterEffectTiming; } }
        public EffectConfig CenterEffect { get { return Spell_.CenterEffect; } }
        public bool Projectile { get { return Spell_.Projectile; } }
        public AnimationCurve ProjectileSpeedCurve { get { return Spell_.ProjectileSpeedCurve; } }
        public AnimationCurve ProjectileRadianCurve { get { return Spell_.ProjectileRadianCurve; } }
        public bool ProjectileCenterTarget { get { return Spell_.ProjectileCenterTarget; } }
        public float ProjectileEffectTiming { get { return Spell_.ProjectileEffectTiming; } }
        public EffectConfig ProjectileEffect { get { return Spell_.ProjectileEffect; } }
        public string ProjectileTargetPoint { get { return Spell_.ProjectileTargetPoint; } }
        public float ProjectileSpeed { get { return Spell_.ProjectileSpeed; } }
        public float ExplodeTiming { get { return Spell_.ExplodeTiming; } }
        public EffectConfig ProjectileExplodeEffect { get { return Spell_.ProjectileExplodeEffect; } }
        public float DamageTiming { get { return Spell_.DamageTiming; } }
        public EffectConfig DamageEffect { get { return Spell_.DamageEffect; } }
    }
}
