/*
 * Drives what one combat unit looks like and does on screen in a dungeon battle. It loads the
 * unit's character definition, plays its animations and effects, and runs the coroutine sequences
 * for skills, damage, buffs, death and escape. A cast starts at CastSpell, which places and turns
 * the caster and runs OnConcentrating and a move (OnNormalMove or OnSpecialMove). It then runs
 * OnCast, which fires projectiles, applies buffs, starts OnDamage on each target and finally calls
 * OnSkillEnd to walk home and idle. OriginPosition, set by AdjustPosition, is the home spot that
 * return moves aim for, and FxGameObjects_ keeps keyed effect instances so buff, death and victory
 * code can destroy them. SetRole must run before Start, which reads Role and indexes child
 * transforms by name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZalbeVik.Moblie;

/// <summary>
/// Sits on a role's model, and uses the legacy Animation component on the same GameObject to play
/// the clips named in the character's animation table.
/// </summary>
public class RoleDungeonDisplay : MonoBehaviour
{
    /// <summary>
    /// Makes OnSkillEnd turn toward +x rather than -x, lets Sink exit at once without sinking, and
    /// is passed to the buff panel so it can tell the two sides apart.
    /// </summary>
    public bool IsPlayer = false;

    public ClientRole Role
    {
        get;
        private set;
    }

	/// <summary>
	/// Loaded character definition that supplies the spells, collision radius, move speed and the
	/// table that maps action names to clip names.
	/// </summary>
	Character Character_;
	public RoleHeadUI mHeadUI = null;
	GameObject mShadow = null;
	/// <summary>
	/// Every descendant transform keyed by its name, filled once in Start; projectile code looks up
	/// attach points and target points here.
	/// </summary>
	Dictionary<string,Transform> TargetRef_;
	/// <summary>
	/// Effect instances that can be destroyed later, keyed by a string; buff effects use "buff"
	/// plus a unit id so removal and replacement can find them again.
	/// </summary>
	Dictionary<string,GameObject> FxGameObjects_ = new Dictionary<string,GameObject>();
	/// <summary>
	/// Ground-snapped home position captured by AdjustPosition before any wave lift; melee casts,
	/// the skill-end walk and the miss dodge all return here.
	/// </summary>
	public Vector3 OriginPosition = new Vector3(0,0,0);
    public int UnitId;
	public Vector3 TeamCenter;
	public GameObject CenterGameObject = null;
	/// <summary>
	/// Units per second for OnNormalMove; SetRole seeds it, casting moves set it to five times the
	/// character speed, and OnSpecialMove replaces it with a speed derived from its timing, so the
	/// last move's value carries over.
	/// </summary>
	float Movespeed_ = 0;
	
	//移动相关配置
	float LockY_ = 0.0f;
	Vector3 TargetPos_ = Vector3.zero;

    /// <summary>
    /// Local scale saved by ProcessBuff when an attribute buff rescales the model; CastBuff tweens
    /// back to it when that buff is removed.
    /// </summary>
    Vector3 OrigionScale;

    /// <summary>
    /// Picks the spell slot from the skill's res_id: 1, 2 and 3 map to Spell, Spell1 and Spell2,
    /// and any other value falls back to the basic Attack.
    /// </summary>
    public Spell GetSpell(int skillId)
    {
        proto.SkillReference skill = GlobalConfig.GetSkillReference(skillId);
        switch (skill.res_id)
        {
        case 1:
            return Character_.Spell;
        case 2:
            return Character_.Spell1;
        case 3:
            return Character_.Spell2;
        default:
            return Character_.Attack;
        }
    }

    public float GetRadius()
    {
        return Character_.Radius;
    }

    /// <summary>
    /// Stores the role and looks up its character definition; on a failed lookup it logs and
    /// returns, leaving Movespeed_ unchanged.
    /// </summary>
    public void SetRole(ClientRole role)
    {
        Role = role;
        Character_ = AssetLoader.GetCharacterDefine(role.Reference.res_id);
        if(Character_==null)
        {
            Debug.Log("can not find character,id:" + role.Reference.res_id);
            return;
        }

        Movespeed_ = Character_.Speed;
        // A zero or negative configured speed would make OnNormalMove divide by zero, so 6 units
        // per second is used instead.
        if(Movespeed_ <= 0)
        {
            Movespeed_ = 6.0f;
        }

    }

    /// <summary>
    /// Replaces only the character definition; Role and Movespeed_ keep whatever values they
    /// already had.
    /// </summary>
    public void SetRole(Character chr)
    {
        Character_ = chr;
    }

	void Start()
	{
		TargetPos_ = Vector3.zero;

		TargetRef_ = new Dictionary<string, Transform>();
		// Child indexing must happen here before any attach-point lookup, since GetTransformByName
		// reads this dictionary.
		EnumerateChildren(TargetRef_, transform);
		
		PlayCastAnimation("ready", WrapMode.Loop, true, 0);

        // Role is dereferenced here, so SetRole(ClientRole) has to have run before the first
        // frame.
        if (Role.Boss)
        {
            DoPlayEffect(gameObject, gameObject, GlobalEffectPath.BossEffect, "origin", true);
        }
	}

    /// <summary>
    /// The offset is added to the attach point's world position after DoPlayEffect has placed the
    /// effect there.
    /// </summary>
    public void PlayDebutEffect(Vector3 pos)
    {
        GameObject go = DoPlayEffect(gameObject, gameObject, GlobalEffectPath.DebutEffect, "origin", false);
        go.transform.position += pos;
    }

    public void PlayEffect(Vector3 pos, string effectFile)
    {
        GameObject go = DoPlayEffect(gameObject, gameObject, effectFile, "origin", false);
        go.transform.position += pos;
    }

    /// <summary>
    /// Toggles the model and its HP bar together; reactivating also restarts the looping idle
    /// animation.
    /// </summary>
    public void SetRoleActive(bool src)
    {
        gameObject.SetActive(src);
        if(src)
        {
			mHeadUI.ShowHpBar();
			PlayCastAnimation("ready", WrapMode.Loop, true, 0);
        }
        else
        {
			mHeadUI.HideHpBar();
        }

    }

    public bool GetRoleActive()
    {
        return gameObject.activeSelf;
    }

    /// <summary>
    /// Snaps the role to the ground found under a point 0.55 units ahead and records that spot as
    /// OriginPosition. Non-player roles are then lifted by wave*20, so OriginPosition stays the
    /// landing spot below them.
    /// </summary>
    public void AdjustPosition(bool bPlayer, int wave)
    {
        LockY_ = 0.0f;
        
        Vector3 start = transform.position + transform.forward * 0.55f;
        start.y += 20;
        // Builds a mask of every layer except Trigger, so trigger volumes cannot stop the downward
        // sphere cast.
        int Layer = 1 << LayerMask.NameToLayer("Trigger");
		Layer = ~Layer;
        
        Ray r = new Ray(start,Vector3.down);
		RaycastHit hit;
		// Casts from 20 units above, up to 100 units down; LockY_ only changes when the first hit
		// is on the ground layer, otherwise it stays 0.
		if (Physics.SphereCast(r, MoveConfig.SphereRadius, out hit, 100, Layer))
		{
			if (hit.collider.gameObject.layer == MoveConfig.GroundLayer)
			{
				LockY_ = hit.point.y;
			}
		}
        
        if(Mathf.Abs(TargetPos_.y - LockY_) > float.Epsilon)
        {
            TargetPos_.y = LockY_;
        }
        
        if(Mathf.Abs(transform.position.y - LockY_) > float.Epsilon)
        {
            transform.position = new Vector3(transform.position.x, LockY_, transform.position.z);
        }

        // Captured before the wave lift, so later return moves aim at the ground position rather
        // than the raised one.
        OriginPosition = transform.position;

		if (!bPlayer)
		{
			// Example: wave 2 lifts an enemy 40 units above its recorded OriginPosition.
			transform.position += new Vector3(0, wave*20, 0);
		}
    }
	
	/// <summary>
	/// Walks the hierarchy depth-first and adds each descendant; names must be unique across the
	/// whole hierarchy, because Dictionary.Add throws on a repeated key.
	/// </summary>
	void EnumerateChildren(Dictionary<string, Transform> container, Transform parent)
	{
		foreach (Transform child in parent)
		{
			TargetRef_.Add(child.name, child);

			EnumerateChildren(container, child);
		}
	}
	
	/// <summary>
	/// Sets result to null when no child has that name; callers then fall back to the root
	/// transform.
	/// </summary>
	public void GetTransformByName(string name, out Transform result)
	{
		TargetRef_.TryGetValue(name, out result);
	}

	void Update()
	{
		// Creates the shadow effect whenever none exists and parents it at the root, so it follows
		// every move.
		if (!mShadow)
		{
			mShadow = AssetLoader.PlayEffect(GlobalEffectPath.Shadow);
			mShadow.transform.parent = transform;
			mShadow.transform.localPosition = Vector3.zero;
		}
	}
	
	/// <summary>
	/// Removes the head UI and the shadow, which live outside or beside the model, so they do not
	/// outlive it.
	/// </summary>
	void DestroyChild()
	{
		if (mHeadUI)
		{
			Destroy(mHeadUI.gameObject);
			mHeadUI = null;
		}
		
		if (mShadow != null)
		{
			Destroy(mShadow);
			mShadow = null;
		}

	}
	
	public void DestroyRole()
	{
		DestroyChild();
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Shows the damage numbers at once, then waits for the matching body reaction to finish.
	/// </summary>
	public IEnumerator ShowHurt(int damage, bool imu, bool miss, bool crit  ,bool dead)
	{
		mHeadUI.ShowDamage(damage, imu, miss, crit);
		yield return StartCoroutine(ShowHurtAction(damage, imu, miss, dead));
	}
	
	/// <summary>
	/// Destroys every tracked effect that still exists and empties the map, so stale keys cannot
	/// point at destroyed objects.
	/// </summary>
	public void DestoryAllFx()
	{
		foreach(var s in FxGameObjects_)
		{
			if (s.Value)
				Destroy(s.Value);
		}
		FxGameObjects_.Clear();
	}
	
	/// <summary>
	/// Death is checked first, so a killing blow skips the wound and miss reactions; a zero or
	/// positive damage value that is not a miss plays nothing here.
	/// </summary>
	IEnumerator ShowHurtAction(int damage, bool imu, bool miss, bool dead, bool bDelay = true)
	{
		if (dead)
		{
			// Runs the death clip on layer 1 with StopAll, removes tracked effects and the HP bar,
			// then starts Sink and drops the unit from the action bar.
			PlayCastAnimation("die", WrapMode.Once, true, 1);
			DestoryAllFx();
			mHeadUI.HideHpBar();
            DoPlayEffect(gameObject, gameObject, GlobalEffectPath.SoulEffect, "origin", false);
            StartCoroutine(Sink());
            UIDungeonActionBar.Instance.RemoveUnit(UnitId);
		}
		else if (damage < 0)
		{
			// A negative damage value is a hit; the returned clip length is the wait before the
			// coroutine ends.
			float delay = PlayCastAnimation("wound", WrapMode.Once, false, 1);

            if (Role.Reference.occupation == (int)proto.Occupation.beauty)
            {
                GameObject go = AssetLoader.PlayEffect(GlobalEffectPath.Gold);
                go.transform.position = gameObject.transform.position;
            }

			// With bDelay false the coroutine returns at once while the wound clip keeps playing.
			if(bDelay)
				yield return new WaitForSeconds(delay);
		}
		else if (miss)
		{
			// A miss is a dodge: step one unit backward over 0.2 s, then return to OriginPosition
			// over another 0.2 s.
			yield return StartCoroutine(OnMissMove(true));
			yield return StartCoroutine(OnMissMove(false));
		}
	}

    /// <summary>
    /// 根据动作名称取得动画剪辑名
    /// </summary>
    /// <param name="animationname"></param>
    /// <returns></returns>
	string GetAnimationClipName(string animationname)
	{
		if (string.IsNullOrEmpty(animationname))
		{
			return string.Empty;
		}
		// Clip names only matter when there is an Animation component to play them, so without one
		// the result is empty.
		if (animation == null)
		{
			return string.Empty;
		}
		if (Character_ == null)
		{
			return string.Empty;
		}
		// The first entry whose Name matches wins; if none match, PlayAnimation gets an empty clip
		// name and returns 0 when no state by that name exists.
		for (int i = 0; i < Character_.Animations.Length; ++i)
		{
			if (Character_.Animations[i].Name == animationname)
			{
				return Character_.Animations[i].ClipName;
			}
		}
		return string.Empty;
	}

    /// <summary>
    /// 根据动作名称播放
    /// </summary>
    /// <param name="cfgName"></param>
    /// <param name="mode"></param>
    /// <param name="bStopAll"></param>
    /// <param name="layer"></param>
    /// <returns></returns>
	public float PlayCastAnimation(string cfgName, WrapMode mode, bool bStopAll, int layer = 0)
	{
		// Converts an action name such as "ready" or "die" into the character's clip name and
		// returns the clip length in seconds, or 0 if nothing plays.
		string clipname = GetAnimationClipName(cfgName);
		return PlayAnimation(clipname, mode, bStopAll, layer);
	}
	
	public void PlayVictoryAnimation(bool loop = false)
	{
		// Uses "victory" directly as a clip name, skipping the character table, and clears tracked
		// effects at the same time.
		PlayAnimation("victory", WrapMode.Loop, true, 0);
		DestoryAllFx();
	}
	
    /// <summary>
    /// 通过动画剪辑名播放
    /// </summary>
    /// <param name="clipname"></param>
    /// <param name="mode"></param>
    /// <param name="bStopAll"></param>
    /// <param name="layer"></param>
    /// <returns></returns>
	float PlayAnimation(string clipname, WrapMode mode, bool bStopAll,  int layer = 0)
	{
		// Only plays when the Animation component has a state with this clip name; the return
		// value is what callers use as the timing base for effects and damage.
		if (gameObject.animation[clipname])
		{
			gameObject.animation[clipname].wrapMode = mode;
			// set the animation layer:higher layer will cover lower layer if the layer has played
			if (layer > 0)gameObject.animation[clipname].layer = layer;
			// StopAll fades out every other state; without it the clip blends over the others for
			// 0.2 s, which lets a layer-1 cast play on top of idle.
			if (bStopAll)
				gameObject.animation.CrossFade(clipname, 0.2f, PlayMode.StopAll);
			else
				gameObject.animation.CrossFade(clipname, 0.2f);

			return gameObject.animation[clipname].length;
		}
		else
		{
			Debug.Log("can not find animation:" + clipname + " on " + gameObject.name);
			return 0.0f;
		}
	}
	
	/// <summary>
	/// cast on self without projectile effect. (buff,victory,levelup, and other)
    /// 释放一个没有弹道特效的技能，增益、胜利动作、升级等
	/// </summary>
	public void CastOnBattleSkill(proto.SkillReference skill)
	{
        // Places the shared on-battle effect at the role's "origin" point without parenting, then
        // starts the star sound with no delay.
        string effectName = GlobalEffectPath.OnBattleAtt; 

        DoPlayEffect(gameObject, gameObject, effectName, "origin", false);
		StartCoroutine(PlaySound("res/audio/music/skillstar.audio", 0.0f));
	}

	IEnumerator Sink()
	{
        // Player units and the PvP-style battle types below keep their bodies and exit before any
        // gold drop or sinking.
        if (IsPlayer)
            yield break;

        if (BattleSys.CurBattleType == BattleType.Arena || BattleSys.CurBattleType == BattleType.Pillage || BattleSys.CurBattleType == BattleType.Absysm || BattleSys.IsOnLinePVP())
        {
            yield break;
        }

        if (BattleSys.CurBattleType == BattleType.Normal)
        {
            // Normal battles drop a gold effect, or the thief death effect for the beauty
            // occupation, and move it onto the Player layer.
            string effectFile = GlobalEffectPath.Gold;

            if (Role.Reference.occupation == (int)proto.Occupation.beauty)
                effectFile = GlobalEffectPath.ThiefDieEffect;

            GameObject go = AssetLoader.PlayEffect(effectFile);
            go.transform.position = gameObject.transform.position;
            Utility.SetLayerRecursively(go, GlobalDefine.Layers.Player);
        }
		
		// The random 1.5-2.5 s pause staggers when corpses start sinking.
		yield return new WaitForSeconds(Random.Range(1.5f, 2.5f));

		//destroy childs.hp bar,shadow,etc. so they don't sink with you.
		DestroyChild();

		//sink
		Vector3 temptarget = transform.position + new Vector3(0, -3, 0);
		// Moves 3 units down at 0.3 units per second, so the sink takes about 10 seconds before
		// the object is destroyed.
		while(Vector3.Distance(transform.position, temptarget) > MoveConfig.Move_Distance)
		{
			transform.position = Vector3.MoveTowards(transform.position, temptarget, 0.3f * Time.deltaTime);
			yield return null;
		}
		
        Destroy(gameObject);
	}

    /// <summary>
    /// 吟唱技能
    /// </summary>
    /// <param name="spell"></param>
    /// <returns></returns>
    IEnumerator OnConcentrating(Spell spell)
    {
        // With a chant clip, the effect fires at ConcentratingEffectTiming as a fraction of the
        // clip length, and the coroutine waits out the whole clip.
        if(!string.IsNullOrEmpty(spell.ConcentratingAnimation))
        {
            float startTime = Time.time;
            float length = PlayCastAnimation(spell.ConcentratingAnimation, WrapMode.Once, true, 0);

            StartCoroutine(PlayEffect(gameObject, gameObject, spell.ConcentratingEffect, length * spell.ConcentratingEffectTiming));
            
            while (Time.time < startTime + length)
            {
                yield return null;
            }
        }
        else
        {
            // Without a chant clip there is no length to scale by, so ConcentratingEffectTiming is
            // used directly as seconds and the coroutine does not wait.
            StartCoroutine(PlayEffect(gameObject, gameObject, spell.ConcentratingEffect, spell.ConcentratingEffectTiming));
        }
    }

    /// <summary>
    /// Spawns an effect at a named point on target; returns null when the asset cannot be loaded.
    /// </summary>
    GameObject DoPlayEffect(GameObject caster, GameObject target, string effectPath, string attachPoint,bool isBind)
    {

        GameObject effectObj = AssetLoader.PlayEffect(effectPath);
        if(effectObj == null)
        {
            Debug.Log("can not find effect:" + effectPath);
            return null;
        }
		
		// Looks up the attach point by name under target and falls back to target's root.
		Transform attachTransform = Utility.FindChildWithName(target.transform, attachPoint);
		attachTransform = attachTransform ? attachTransform : target.transform;
		
		// A bound effect is parented and follows the attach point; an unbound one is only placed
		// there and faces the way the caster faces.
		if (isBind)
		{
            effectObj.transform.parent = attachTransform;
            effectObj.transform.localPosition = Vector3.zero;
            effectObj.transform.localRotation = Quaternion.identity;
		}
		else
		{
			effectObj.transform.position = attachTransform.position;
			effectObj.transform.rotation = caster.transform.rotation;
		}

        return effectObj;
    }

	/// <summary>
	/// Prefixes the id with "buff" so DestoryBuffEffect, which builds the same key, can find this
	/// instance; for example, id 7 becomes "buff7".
	/// </summary>
	IEnumerator PlayBuffEffect(GameObject caster, GameObject target, EffectConfig effectConfig, float delay, int guid)
	{
		IEnumerator e = PlayEffect(caster, target, effectConfig, delay, "buff" + guid);
		while(e.MoveNext())
		{
			yield return e.Current;
		}
	}

    /// <summary>
    /// 播放一个特效和声音
    /// </summary>
    /// <param name="caster"></param>
    /// <param name="target"></param>
    /// <param name="effectConfig"></param>
    /// <param name="delay"></param>
    /// <param name="guid"></param>
    /// <returns></returns>
	IEnumerator PlayEffect(GameObject caster, GameObject target, EffectConfig effectConfig, float delay = 0.0f, string guid = "")
    {
		if (effectConfig == null)
		{
			yield break;
		}
		
        // Delays at or below float.Epsilon skip the wait entirely rather than yielding a
        // zero-length wait.
        if (delay > float.Epsilon)
        {
			
			yield return new WaitForSeconds(delay);
        }
        // The sound runs as its own coroutine, so its AudioTiming counts from this point and does
        // not hold up the visual effect.
        StartCoroutine(PlaySound(effectConfig.AudioPath, effectConfig.AudioTiming));

        if (!string.IsNullOrEmpty(effectConfig.EffectPath))
        {
            GameObject go = DoPlayEffect(caster, target, effectConfig.EffectPath, effectConfig.AttachPoint, effectConfig.BindAttachPoint);
			// Only keyed calls are tracked; assigning by index overwrites any earlier entry with
			// the same key rather than throwing.
			if (!string.IsNullOrEmpty(guid))
			{
				FxGameObjects_[guid] = go;
			}
        }
    }
    


	/// <summary>
	/// Plaies the effect coroutine
	/// </summary>
	/// <returns>The effect coroutine.</returns>
	/// <param name="caster">Caster.</param>
	/// <param name="target">Target.</param>
	/// <param name="path">effect path</param>
	/// <param name="attachPoint">bind attach point</param>
	/// <param name="bindAttachPoint">How should be attached.True is use Transform.parent,False is not.</param>
	/// <param name="delay">Delay.Wait for (Delay) seconds  before delegate run</param>
	/// <param name="guid">if this length is not 0,then will recoded for destroyed</param>
	IEnumerator PlayEffect(GameObject caster, GameObject target, string path, string attachPoint, bool bindAttachPoint, float delay = 0.0f, string guid = "")
	{
		// Wraps a bare path in an EffectConfig and steps through the config overload inside this
		// coroutine, so the delay and tracking work the same way.
		EffectConfig ec = new EffectConfig();
		ec.EffectPath = path;
		ec.AttachPoint = attachPoint;
		ec.BindAttachPoint = bindAttachPoint;
		IEnumerator e = PlayEffect(caster, target, ec, delay, guid);
		while(e.MoveNext()){yield return e.Current;}
	}
	
	/// <summary>
	/// Destroys the effect stored under "buff" plus guid, matching the key PlayBuffEffect used.
	/// </summary>
	void DestoryBuffEffect(int guid)
	{
		DestoryEffect("buff" + guid);
	}

    /// <summary>
    /// destory a effect which add to Fxgameobject before
    /// </summary>
    /// <param name="guid"></param>
	void DestoryEffect(string guid)
	{
		GameObject go = null;
		// A key whose object was already destroyed elsewhere is still removed from the map.
		if (FxGameObjects_.TryGetValue(guid, out go))
		{
			if (go)
			{
				Destroy(go);
			}
			FxGameObjects_.Remove(guid);
		}
	}

	IEnumerator PlaySound(string audioPath, float delay)
	{

		// An empty path plays nothing and skips the delay as well.
		if (!string.IsNullOrEmpty(audioPath))
		{

			yield return new WaitForSeconds(delay);
			Object res = AssetLoader.GetAsset(audioPath);
			if (res)
			{
				Global.PlaySound(res as AudioClip, gameObject.transform.position, false);
			}
		}
	}

	IEnumerator OnCast(SkillNode src)
	{
		// Rage is updated before the cast animation so the bar reflects the cost of this skill.
		mHeadUI.ModifyRage(src.Rage);

		float startTime = Time.time;
		// The cast clip plays on layer 1 without StopAll so it blends over the current animation.
		float length = PlayCastAnimation(src.Spell.CastingAnimation, WrapMode.Once, false, 1);
        // A missing clip returns 0; using 1 s keeps every timing fraction below from collapsing to
        // zero.
        if (length <= float.Epsilon)
        {
            length = 1.0f;
        }
        // Each timing field is a fraction of the clip length; for example, length 2 and
        // CastingEffectTiming 0.25 delay the effect by 0.5 s.
        StartCoroutine(PlayEffect(gameObject, gameObject, src.Spell.CastingEffect, length * src.Spell.CastingEffectTiming));
		
		// The first target decides which team center receives the center effect and the centered
		// projectile.
		bool friendlyTarget = BattleSys.IsMyTeamMember(src.TargetList[0].UnitId);
		StartCoroutine(PlayEffect(gameObject,  friendlyTarget ? DungeonSceneDisplay.Instance.PlayerCenterGo :DungeonSceneDisplay.Instance.EnemyCenterGo,
                                  src.Spell.CenterEffect, length * src.Spell.CenterEffectTiming));
		
		#region 投射体相关 projectile
		// These waits add up rather than being measured from startTime: the projectile delay, the
		// flight, then DamageTiming*length all happen in sequence.
		if (src.Spell.Projectile)
		{
			yield return new WaitForSeconds(length * src.Spell.ProjectileEffectTiming);
			
			// One projectile flies to the team center instead of one per target.
			if (src.Spell.ProjectileCenterTarget)
			{
				// Projectile 只旋转不会有过大的偏移,所以这里不创建中间对象
				yield return StartCoroutine(OnProjectile(src, (friendlyTarget ? DungeonSceneDisplay.Instance.PlayerCenterGo :DungeonSceneDisplay.Instance.EnemyCenterGo).transform));
			}
			else
			{
				// One projectile per target, each run as a coroutine on that target's own display,
				// and all are awaited together before damage is shown.
				CoroutineJoin joins = new CoroutineJoin(this);
				for (int i = 0; i < src.TargetList.Count; ++i)
				{
					Transform targetPoint = null;
					// Falls back to the target's root when it has no child named
					// ProjectileTargetPoint.
					src.TargetList[i].Target.GetTransformByName(src.Spell.ProjectileTargetPoint, out targetPoint);
					if (!targetPoint)
					{
						targetPoint = src.TargetList[i].Target.transform;
					}

					joins.StartSubtask(src.TargetList[i].Target.OnProjectile(src, targetPoint));
				}

				yield return joins.WaitForAll();
			}
		}
		else
		{
			for (int i = 0; i < src.TargetList.Count; ++i)
			{
				// Without a projectile, the projectile effect still plays directly on each target
				// after the same timing, but nothing waits for it.
				if(!string.IsNullOrEmpty(src.Spell.ProjectileEffect.EffectPath))
				{
					StartCoroutine(PlayEffect(gameObject, src.TargetList[i].Target.gameObject, src.Spell.ProjectileEffect, length * src.Spell.ProjectileEffectTiming));
				}
			}
		}

		#endregion

		#region buff作用
		// Buffs carried by the skill node are processed one after another on the caster before
		// damage timing starts.
		foreach(proto.BuffEffect b in src.Buffs)
		{
			yield return StartCoroutine(ProcessBuff(b));
		}
        #endregion

        #region 伤害
        yield return new WaitForSeconds(length * src.Spell.DamageTiming);

		//显示施法目标的受的伤害 show target hurt.
		CoroutineJoin join = new CoroutineJoin(this);
		// Each target reacts on its own coroutine, and the join waits until every hurt reaction
		// has finished.
		for (int i = 0; i < src.TargetList.Count; ++i)
		{
			join.StartSubtask(src.TargetList[i].Target.OnDamage(this, src, src.TargetList[i], length));
		}
		yield return join.WaitForAll();

		// If the caster died, for example from reflect or drain, it stops here, so Sink is not
		// followed by a walk home.
		if (src.OwnerRole.Role.IsDead())
		{
			yield break;
		}

		#endregion

		// Waits out whatever is left of the cast clip before returning home.
		while (Time.time < startTime + length)
		{
			yield return null;
		}

		//终止
		yield return StartCoroutine(OnSkillEnd(src.Spell));
	}

    /// <summary>
    /// 显示技能名称以及特效
    /// </summary>
    /// <param name="skill"></param>
    /// <returns></returns>
    public IEnumerator ShowSkillNameEffect(proto.SkillReference skill)
    {
        // Plays the skill-name effect on the role and waits 0.2 s, but only when the effect
        // loaded.
        var res = AssetLoader.PlayEffect(GlobalEffectPath.SkillSpell);
        if(res != null)
        {
            res.transform.parent = this.gameObject.transform;
            res.transform.localScale = Vector3.one;
            res.transform.localPosition = Vector3.zero;
            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// 施放技能，并且给对应对象添加伤害效果
    /// </summary>
    /// <param name="src">技能对应节点</param>
    /// <returns></returns>
	public IEnumerator CastSpell(SkillNode src)
	{
		// Cancels every coroutine this component is running, such as delayed effects or an earlier
		// cast, before the new sequence starts.
		StopAllCoroutines();
        proto.SkillReference sr = GlobalConfig.GetSkillReference(src.SkillId);
        // The basic attack skill shows no skill-name effect.
        if (src.SkillId != Role.Reference.attack_skill_id)
        {
            yield return StartCoroutine(ShowSkillNameEffect(sr));
        }

        //是场上技能 播放特写动画
        if(sr.caster_type == (int)proto.skill_caster_type.player_stage)
        {
            // On-stage skills play a UI sound, a scene effect at the home spot and a panel banner,
            // then pause 1.5 s.
            Global.PlayUISound("dengchang_skill");
            //场景效果上头
            var effObj = AssetLoader.PlayEffect(GlobalEffectPath.OnStageSkillEffect);
            effObj.transform.position = OriginPosition;
            UIDungeonPanel.Instance.ShowOnStageSkillActivedEffect(sr);
            yield return new WaitForSeconds(1.5f);
        }


        //判断能否进战
		if (src.Spell.Range)
		{
			// Ranged casters first walk back to OriginPosition at five times their character
			// speed; OnNormalMove returns at once if they are already there.
			Movespeed_ = Character_.Speed > 0 ? Character_.Speed * 5.0f : Movespeed_;
			yield return StartCoroutine(OnNormalMove(OriginPosition, Vector3.zero));
		}

		//逃跑
		if (sr.skill_type == (int)proto.SkillType.escape )
		{
			// Escape skips targeting entirely; OnEscape destroys this object.
			yield return StartCoroutine(OnEscape());
			yield break;
		}
		
		if (src.TargetList.Count == 0)
			Debug.LogWarning(src.SkillId + " " + src.UnitId);
		// The first target decides facing and the reference position for every placement case
		// below.
		int firstTargetId = src.TargetList[0].UnitId;
		RoleDungeonDisplay firstTarget = src.TargetList[0].Target;
		
		//计算施放位置 计算施放朝向 Look 被攻击对象
		Vector3 castingPosition = OriginPosition;
		// Facing is side-based: a target on the player's team means facing -x, otherwise +x.
		Vector3 castingFacing = BattleSys.IsMyTeamMember(firstTargetId)
			? Vector3.left : Vector3.right;
		
		Vector3 targetPosition = firstTarget.OriginPosition;
		Vector3 targetFacing = BattleSys.IsMyTeamMember(firstTargetId)
			? Vector3.right : Vector3.left;

		// Uses this role's ground height so placement ignores the target's own height.
		targetPosition.y = LockY_;
		
		// The stand-off distance is the sum of both radii, so the models stop just touching.
		float distance = firstTarget.GetRadius() + GetRadius();
		switch (sr.target_type)
		{
		// Whole-side skills are cast from the grid center toward the center of the opposing side.
		case (int)proto.skill_target_type.all_enemy:
			castingPosition = BattleGrid.Center;
		    targetPosition = BattleSys.IsMyTeamMember(firstTargetId) ? BattleGrid.GetLeftCenter() : BattleGrid.GetRightCenter();
			break;

		// Approaches from the caster's side; for example, target at x 10, caster at x 0 and radii
		// 1+1 put the cast point at x 8.
		case (int)proto.skill_target_type.single_ally:
		case (int)proto.skill_target_type.single_self:
		case (int)proto.skill_target_type.follow_ally:
		case (int)proto.skill_target_type.follow_enemy:
			Vector3 p2 = targetPosition;
			Vector3 dir = OriginPosition - targetPosition;
			castingPosition = p2 + dir.normalized * distance;
			// The depth is fixed to the grid center.
			castingPosition.z = BattleGrid.Center.z;
			break;
		
		// Stands in front of the target along the side facing rather than along the line from the
		// caster.
		case (int)proto.skill_target_type.aoe:
			castingPosition = targetPosition + targetFacing.normalized* distance;
			// For these first-target ids only, the depth is also moved to the grid center.
			switch (firstTargetId)
			{
			case 2:
			case 3:
			case 12:
			case 13:
				castingPosition.z = BattleGrid.Center.z;
				break;
			}
			break;


		// Stays at the origin and keeps the current facing.
		case (int)proto.skill_target_type.click_click:
			castingFacing = gameObject.transform.forward;
			break;
		
		default:
			// Same stand-off as the single-target case, but facing straight at the target and with
			// no depth clamp.
			castingPosition = targetPosition + (OriginPosition- targetPosition).normalized * distance;
			castingFacing = (targetPosition - castingPosition).normalized;
			break;
		}
		
		// Turns toward the cast point before chanting; when the cast point is the origin the
		// current forward is kept.
		Vector3 preCastFacing = castingPosition == OriginPosition ? transform.forward : castingPosition - OriginPosition;
		preCastFacing.Normalize();
        // The turn is only applied when the direction has both x and z components; a direction
        // along a single axis leaves the rotation as it was.
        if (preCastFacing.x != 0 && preCastFacing.z != 0)
        {
			transform.forward = preCastFacing;
        }
		
		// Chanting runs at the current spot, before any approach move.
		yield return StartCoroutine(OnConcentrating(src.Spell));

		// Scaling changes only the length; moves use it as a direction and treat Vector3.zero as
		// "keep current facing".
		castingFacing = castingFacing * 100;
		CoroutineJoin join = new CoroutineJoin(this);

		// Only melee spells move to the cast point; ranged spells just turn toward the target's
		// origin.
		if (!src.Spell.Range)
		{
			if (src.TargetList.Count < 1)
			{
				Debug.Log("*******Wrong Logic #1*******");
				yield break;
			}

			if (src.Spell.SpecialMove)
			{
				// A special move takes its speed from the move animation window; a normal move
				// runs at five times the character speed.
				join.StartSubtask(OnSpecialMove(src.Spell.MoveAnimation, src.Spell.MoveStartTiming, src.Spell.MoveEndTiming, gameObject.transform.position
					, castingPosition, MoveConfig.Move_Distance, castingFacing));
			}
			else
			{
				Movespeed_ = Character_.Speed > 0 ? Character_.Speed * 5.0f : Movespeed_;
				join.StartSubtask(OnNormalMove(castingPosition, castingFacing));
			}
		}
		else
		{
			transform.forward = (targetPosition - OriginPosition).normalized;
		}

		//等待主角移动动画播放结束
		yield return join.WaitForAll();

        //进战斗 释放技能，伤害结算在施放技能里面
		yield return StartCoroutine(OnCast(src));
	}

    /// <summary>
    /// 释放技能，加上buff的效果
    /// </summary>
    /// <param name="caster">施法的对象</param>
    /// <param name="ca">技能节点</param>
    /// <param name="t">效果</param>
    /// <param name="animationLength">动画播放时间</param>
    /// <returns></returns>
	public IEnumerator OnDamage(RoleDungeonDisplay caster, SkillNode ca, SkillEffect t, float animationLength)
	{
		// The hit effect is spawned from the caster onto this target and runs alongside the hurt
		// reaction.
		StartCoroutine(PlayEffect(caster.gameObject, gameObject, ca.Spell.DamageEffect));
        if(t.Crit)
        {
            // Only critical hits shake the camera.
            DungeonCamera.Instance.ShakeCamera(0.2f, 0.8f);
        }
        #region 吸血或者施放技能效果
		// Drain and reflect refresh the caster's HP bar from the owner role, which the model is
		// expected to have already updated, and play the caster's own reaction.
		if (t.HpStolen != 0)
		{
			ClientRole r = ca.OwnerRole.Role;
			ca.OwnerDisplay.mHeadUI.ModifyHp(r.Hp, r.MaxHp);
			caster.StartCoroutine(caster.ShowHurt(t.HpStolen, false, false, false, r.IsDead()));
		}

		if (t.DmgReflect != 0)
		{
			// Forces a negative value whatever the sign, so the caster always plays the wound
			// reaction; 35 or -35 both become -35.
			int dmg = 0 - System.Math.Abs(t.DmgReflect);
			ClientRole r = ca.OwnerRole.Role;
			ca.OwnerDisplay.mHeadUI.ModifyHp(r.Hp, r.MaxHp);
			caster.StartCoroutine(caster.ShowHurt(dmg, false, false, false, ca.OwnerRole.Role.IsDead()));
		}

        #endregion

        // Bars are refreshed from the role's current values before the hurt reaction, so the
        // numbers and the bar change together.
        mHeadUI.ModifyRage(Role.Rage);
        mHeadUI.ModifyHp(Role.Hp, Role.MaxHp);
		yield return StartCoroutine(ShowHurt(t.Damage, t.Imu, t.Miss, t.Crit, Role.IsDead()));

        #region buff效果，改变生命值，怒气值
		//显示buff效果
		foreach(proto.BuffEffect b in t.Buffs)
		{
			// Buffs attached to the hit start without being awaited, so the damage join does not
			// wait for them.
			StartCoroutine(ProcessBuff(b));
		}
        #endregion
	}

    /// <summary>
    /// 终止技能
    /// </summary>
    /// <param name="spell"></param>
    /// <returns></returns>
	IEnumerator OnSkillEnd(Spell spell)
	{
		// Melee spells walk back home; ranged casters never left.
		if (!spell.Range)
		{
			if (spell.SpecialMove)
			{
				yield return StartCoroutine(OnSpecialMove(spell.RepositionAniamtion, spell.RepositionStartTiming, spell.RepositionEndTiming, gameObject.transform.position
						, OriginPosition, MoveConfig.Move_Distance, Vector3.zero));
			}
			else
			{
				Movespeed_ = Character_.Speed > 0 ? Character_.Speed * 5.0f : Movespeed_;
				yield return StartCoroutine(OnNormalMove(OriginPosition, Vector3.zero));
			}
		}
		
		Vector3 TempVec = transform.position;
		// Builds a point 100 units along x, positive for players and negative for enemies, and
		// turns toward it.
		TempVec.x = IsPlayer ? TempVec.x + 100 : TempVec.x - 100;
		
		Vector3 direction = TempVec - transform.position;
		// Rotates at most RotateSpeed degrees per frame until the rotation matches exactly;
		// RotateTowards reaches the target, so the loop ends.
		while (transform.rotation != Quaternion.LookRotation(direction))
		{
			transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(direction), MoveConfig.RotateSpeed);
			yield return null;
		}
		
		PlayCastAnimation("ready", WrapMode.Loop, true, 0);

		yield return null;
	}

	/// <summary>
	/// Flies a projectile effect from the caster's attach point to a fixed target point, then plays
	/// the explosion there after ExplodeTiming. It runs on the target's display while reading the
	/// caster from the skill node.
	/// </summary>
	IEnumerator OnProjectile(SkillNode ca, Transform targetPoint)
	{
		StartCoroutine(PlaySound(ca.Spell.ProjectileEffect.AudioPath, ca.Spell.ProjectileEffect.AudioTiming));
		
		//create environment
		GameObject go = AssetLoader.PlayEffect(ca.Spell.ProjectileEffect.EffectPath);

		if (go == null)
		{
			yield break;
		}
		
		RoleDungeonDisplay caster = ca.OwnerDisplay.GetComponent<RoleDungeonDisplay>();
		Transform effectTransform = go.transform;
		Transform attachPoint = null;
		// The attach point is looked up in the caster's child index, not this target's.
		caster.GetTransformByName(ca.Spell.ProjectileEffect.AttachPoint, out attachPoint);
		if (!attachPoint)
		{
			attachPoint = ca.OwnerDisplay.gameObject.transform;
		}
		Vector3 startPosition = attachPoint.position;
		// Both ends are captured once, so a target that moves during flight is not followed.
		Vector3 endPosition = targetPoint.position;
		
		Vector3 nowPosition = startPosition;
		go.transform.position = startPosition;
		go.transform.rotation = ca.OwnerDisplay.transform.rotation;
		float totalTime = 0;
		yield return null;

		// Starts at MaxValue so the loop body runs at least once.
		float endTime = float.MaxValue;
		float nowHeight = startPosition.y;

		float distance = Vector3.Distance(endPosition, startPosition);

		// The spell's arc curve must have at least two keys; only their tangents are reused.
		Keyframe kf0 = ca.Spell.ProjectileRadianCurve.keys[0];
		Keyframe kf1 = ca.Spell.ProjectileRadianCurve.keys[1];
		// Rebuilds the arc with distance travelled on the time axis and world height as the value,
		// so height depends on progress rather than elapsed time.
		AnimationCurve ac = new AnimationCurve(new Keyframe[2]{
			new Keyframe(0, nowHeight, kf0.inTangent, kf0.outTangent),
			new Keyframe(distance, endPosition.y, kf1.inTangent, kf1.outTangent)
		});
		while (Time.deltaTime < endTime)
		{
			totalTime += Time.deltaTime;
			
			// Speed can change over the flight; the speed curve is sampled at elapsed seconds and
			// scaled by ProjectileSpeed.
			float nowSpeed = ca.Spell.ProjectileSpeedCurve.Evaluate(totalTime) * ca.Spell.ProjectileSpeed;
			// Remaining travel time at the current speed.
			endTime = Vector3.Distance(endPosition, nowPosition) / nowSpeed;

			// When this frame would overshoot, the projectile snaps to the end and stops.
			if (Time.deltaTime > endTime)
			{
				effectTransform.position = endPosition;
				break;
			}

			// Moving by deltaTime/endTime of the remaining gap covers exactly speed*deltaTime; for
			// example, a 10-unit gap at 20 units/s with a 0.02 s frame moves 0.4 units.
			nowPosition = Vector3.Lerp(nowPosition, endPosition, Time.deltaTime / endTime);
			float nowDistance = Vector3.Distance(startPosition, nowPosition);
			nowHeight = ac.Evaluate(nowDistance);
			effectTransform.position = new Vector3(nowPosition.x,nowHeight,nowPosition.z);
			yield return null;
		}
		
		// The projectile is destroyed on arrival, before the explosion delay.
		Destroy(go);
		
		yield return new WaitForSeconds(ca.Spell.ExplodeTiming);

		StartCoroutine(PlayEffect(caster.gameObject, targetPoint.gameObject, ca.Spell.ProjectileExplodeEffect));
	}
	
	/// <summary>
	/// Moves during a fixed window of an animation: the move starts at startPoint and must finish
	/// by endPoint, both fractions of the clip length, stopping distance short of the target.
	/// </summary>
	IEnumerator OnSpecialMove(string animationName, float startPoint, float endPoint, Vector3 startPosition, Vector3 endPosition, float distance
		, Vector3 castingFacing)
	{
		float length = PlayCastAnimation(animationName, WrapMode.Once, true, 0);
		float endTime = length * (endPoint - startPoint);

		// Example: a 2 s clip with window 0.2-0.7 gives 1 s; covering 5 units minus 0.5 stop gives
		// 4.5 units/s, after waiting 0.4 s.
		Movespeed_ = (Vector3.Distance(startPosition, endPosition) - distance)/endTime;
		yield return new WaitForSeconds(length * startPoint);

		while (Vector3.Distance(transform.position, endPosition) > distance)
		{
			// Follows the current height so the move stays level.
			endPosition.y = transform.position.y;
			transform.position = Vector3.MoveTowards(transform.position, endPosition, Movespeed_ * Time.deltaTime);
			yield return null;
		}

		// Snaps to the exact end point even though the loop stops within distance of it.
		transform.position = endPosition;
		
		if (castingFacing != Vector3.zero)
		{
			transform.forward = castingFacing;
		}
		yield return null;
	}
	
	
	IEnumerator OnMissMove(bool bStart)
	{
		//这里默认的方向是 右方向
		Vector3 startPosition = transform.position;
		// The miss dodge goes one unit behind the current facing; the return goes to
		// OriginPosition, not to where the dodge started.
		Vector3 targetPosition = bStart ?-1.0f * transform.forward + startPosition : OriginPosition;

        float nowTime = 0;
		yield return null;
        
        // Each leg lasts 0.2 s, with progress clamped so the last frame lands exactly on the
        // target.
        while (nowTime < 0.2f)
        {
            nowTime += Time.deltaTime;
            nowTime = nowTime > 0.2f ? 0.2f : nowTime;

            transform.position = Vector3.Lerp(startPosition, targetPosition, nowTime / 0.2f);
            yield return null;
        }
	}
	
	IEnumerator OnNormalMove(Vector3 target, Vector3 castingFacing)
	{
		Vector3 startPosition = transform.position;
        // Distance ignores height; a target directly above or below counts as already reached and
        // skips the move.
        float distance = Vector2.Distance(new Vector2(target.x, target.z), new Vector2(startPosition.x, startPosition.z));
        if (distance <= 0)
            yield break ;

		gameObject.transform.LookAt(target);

		PlayCastAnimation("move", WrapMode.Loop, true, 0);
		
		float nowTime = 0;
		// Duration comes from ground distance; for example, 12 units at speed 6 take 2 s, while
		// the lerp itself also moves y.
		float endTime = distance/Movespeed_;
		yield return null;

		while(nowTime < endTime)
		{
			nowTime += Time.deltaTime;
			nowTime = nowTime > endTime ? endTime : nowTime;

			transform.position = Vector3.Lerp(startPosition, target, nowTime/endTime);
			yield return null;
		}
		
		PlayCastAnimation("ready", WrapMode.Loop, true, 0);
		
		// Snaps exactly to the target after the loop, then applies the cast facing if one was
		// given.
		transform.position = target;
		
		if (castingFacing != Vector3.zero)
		{
			transform.forward = castingFacing;
		}
		
	}

	public IEnumerator CastBuff(BuffNode bn)
	{
		// Buff presentation needs the buff unit registered with the scene; without it the buff
		// tick is only logged.
		BuffUnit bu = DungeonSceneDisplay.Instance.GetBuffUnit(bn.UnitId);
		if (bu == null)
		{
			Debug.LogError("Buff unit not found:" + bn.UnitId);
			yield break;
		}
		
		BuffFx bf = AssetLoader.GetBuffDefine(bu.BuffReference.res_id);
		
		// On removal an attribute buff tweens the model back to the saved scale over 2, the
		// tracked buff effect is replaced by the remove effect, and the panel is told.
		if (bn.TimerType == proto.BuffOnTimer.TimerType.buff_remove)
		{
			switch (bu.BuffReference.bufftype)
			{
			case (int)proto.BuffType.atts:
				TweenScale.Begin(gameObject, 2, OrigionScale);
				break;
			}
			
			if (bf)
			{
				// Uses the buff node's unit id, the same id ProcessBuff used when it stored the
				// active effect.
				DestoryBuffEffect(bn.UnitId);
				StartCoroutine(PlayEffect(gameObject, gameObject, bf.RemoveEffect, bf.RemoveEffectTiming));
			}
			
			UIDungeonPanel.Instance.AddRoleRemoveBuff(bu.BuffReference, Role, IsPlayer);
			
			yield break;
		}
		
		switch (bu.BuffReference.bufftype)
		{
		case (int)proto.BuffType.round_dot:
		case (int)proto.BuffType.round_heal:
			ClientRole r = bn.OwnerRole.Role;
			mHeadUI.ModifyHp(r.Hp, r.MaxHp);
			// Damage-over-time and heal ticks refresh the bar from the owner role and show
			// bn.Value through the normal hurt path, so a negative value plays the wound.
			StartCoroutine(ShowHurt(bn.Value, false, false, false, r.IsDead()));
			break;
		
		case (int)proto.BuffType.round_rage_bonus:
			ClientRole r2 = bn.OwnerRole.Role;
			mHeadUI.ModifyRage(r2.Rage);
			break;
		
		default:
			// Any other buff type just shows its name with the tick value in parentheses.
			mHeadUI.ShowBuff(string.Format("{0}({1})",bu.BuffReference.name,bn.Value));
			break;
		}
	}

    /// <summary>
    /// Resets the shared targeting marker and shows it from this role's position; the flag does not
    /// change the behaviour.
    /// </summary>
    public void SetOnAction(bool on)
    {
        TargetingEffect.Instance.Reset();
        TargetingEffect.Instance.SetCaster(transform.position);
        TargetingEffect.Instance.Show();
    }

	IEnumerator ProcessBuff(proto.BuffEffect be)
	{
		// An immune result only shows the immune mark and skips the effect, the scaling and the
		// panel entry.
		if (be.has_imu() && be.imu)
		{
			mHeadUI.ShowBuffImu();
			yield break;
		}

		proto.BuffReference br = GlobalConfig.GetBuffReference(be.refid);
		BuffFx bf = AssetLoader.GetBuffDefine(br.res_id);

		// A replaced buff's effect is destroyed first, so the old and new visuals do not stack.
		if (be.has_replaceid() && be.replaceid != 0)
		{
			DestoryBuffEffect((int)be.replaceid);
		}

		if (bf)
		{
			// The active effect is stored under this buff's unit id so CastBuff can destroy it
			// when the buff is removed.
			StartCoroutine(PlayBuffEffect(gameObject, gameObject, bf.ActiveEffect, bf.ActiveEffectTiming, be.unitid));
		}

		switch (be.bufftype)
		{
		case (int)proto.BuffType.atts:
			OrigionScale = transform.localScale;
			// effect1 is in ten-thousandths; 12000 scales the model to 1.2 times its current size
			// over 1.
			float scale = br.effect1/10000.0f;
			TweenScale.Begin(gameObject, 1, transform.localScale * scale);
			break;
		}

		UIDungeonPanel.Instance.AddRoleGetBuff(br, Role, IsPlayer);
		
		yield return null;
	}

	IEnumerator OnEscape()//逃跑
	{
		PlayAnimation("move", WrapMode.Loop, true, 0);
        UIDungeonActionBar.Instance.RemoveUnit(UnitId);
		
		// Runs 4 units toward +x at 3 units per second, about 1.3 s, with a bound speed effect and
		// a sound.
		Vector3 temptarget = transform.position + new Vector3(4,0,0);
		transform.LookAt(temptarget);
		
		DoPlayEffect(gameObject, gameObject, GlobalEffectPath.ThiefSpeedEffect, "origin", true);
        Global.PlaySound("res/audio/sounds/goblin.audio");
		
		while(Vector3.Distance(transform.position, temptarget) > MoveConfig.Move_Distance)
		{
			transform.position = Vector3.MoveTowards(transform.position, temptarget, 3 * Time.deltaTime);
			yield return null;
		}

        // After the run the role's HP is zeroed, its head UI hidden and the object destroyed,
        // without the death animation or sinking.
        Role.Hp = 0;
		mHeadUI.gameObject.SetActive(false);
		Destroy(gameObject);
	}

}
