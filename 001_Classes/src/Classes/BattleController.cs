/*
 * Drives an in-editor battle preview in which characters sit in numbered slots of a left and a
 * right group, and an IMGUI panel picks a caster slot and a target slot, then plays a normal
 * attack or one of three spells. A cast runs as a chain of coroutines. Effect and audio assets are
 * first loaded into a shared cache keyed by path. The caster then turns, concentrates, walks or
 * special-moves to a casting spot for melee spells, casts (projectiles, effects and wound
 * animations on targets), returns home and faces the centre line. Setup builds the camera, light,
 * grid and singleton controller; Start then lays out the grid and group centres and launches the
 * random-play loop.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZalbeVik.Moblie;

namespace EditorSupport
{
public class BattleController : MonoBehaviour
{
    /// <summary>
    /// One side of the battle: a Hashtable from slot index to EditorCharacter, where an absent key
    /// reads back as null and callers treat null as an empty slot.
    /// </summary>
    class CharactersGroup
	{
        readonly Hashtable Characters_ = new Hashtable();
        /// <summary>
        /// World position of this side's centre, set in Start; GroupCenterGo is an empty object at
        /// the same point, used as the anchor for centre effects and centre-targeted projectiles.
        /// </summary>
        public Vector3 GroupCenter = Vector3.zero;
        public GameObject GroupCenterGo = null;

        /// <summary>
        /// Empty slot returns at once; otherwise the occupant's scene object is destroyed (if it
        /// still exists) and the entry removed, so a slot never keeps a stale object.
        /// </summary>
        void ResetCharacter(int position)
		{
        	EditorCharacter character = Characters_[position] as EditorCharacter;
			if (character == null)
        		return;
        	
			if (character.Go)
				UnityEngine.Object.Destroy(character.Go);
				
        	Characters_.Remove(position);
        }
        
        /// <summary>
        /// Clears the slot first, so placing twice on one index destroys the previous object. The
        /// back-reference to this group lets OnCast reach a target's group centre.
        /// </summary>
        public void SetCharacter(GameObject go, Character character, int index, Vector3 position)
		{
        	ResetCharacter(index);
        	
        	EditorCharacter c = new EditorCharacter();
        	c.Go = go;
        	c.Chr = character;
			// Home position: melee casters walk back here after casting.
			c.OrginPosition = position;
			c.Index = index;
			c.Group = this;
        	
        	Characters_[index] = c;
        }
        
        public EditorCharacter GetCharacter(int position)
		{
        	return Characters_[position] as EditorCharacter;
        }

		/// <summary>
		/// Keeps the order of indexs and skips empty slots, so the result can be shorter than the
		/// input or empty.
		/// </summary>
		public EditorCharacter[] GetCharacters(IList<int> indexs)
		{
			List<EditorCharacter> characters = new List<EditorCharacter>();
			for (int i=0; i<indexs.Count; ++i) {
				if (Characters_[indexs[i]] != null) {
					characters.Add(Characters_[indexs[i]] as EditorCharacter);
				}
			}
			
			return characters.ToArray();
		}

		/// <summary>
		/// Row, column and full-grid index lists come from BattleGrid; this group only filters them
		/// by occupancy.
		/// </summary>
		public EditorCharacter[] GetCharactersOnSameRow(int index)
		{
			return GetCharacters(ZalbeVik.Moblie.BattleGrid.GetRow(index));
		}

		public EditorCharacter[] GetCharactersOnSameColumn(int index)
		{
			return GetCharacters(ZalbeVik.Moblie.BattleGrid.GetColumn(index));
		}

		public EditorCharacter[] GetAllCharacters()
		{
			return GetCharacters(ZalbeVik.Moblie.BattleGrid.GetAll());
		}
	}
    
    /// <summary>
    /// Per-slot record linking the scene object, the character config, its slot index, its home
    /// position and its owning group.
    /// </summary>
    class EditorCharacter
	{
		public int Index;
		public Character Chr;
        public GameObject Go;
		public CharactersGroup Group;
		public Vector3 OrginPosition = Vector3.zero;
	}
	
	/// <summary>
	/// Assigned only by Setup, and only when no controller exists yet.
	/// </summary>
	public static BattleController Instance
	{
		get;
		private set;
	}
	
	/// <summary>
	/// Static, so the grid prefab is spawned once and reused across Setup calls.
	/// </summary>
	static GameObject Grid = null;
	/// <summary>
	/// The camera is set up first; a second call reuses the existing controller instead of creating
	/// another.
	/// </summary>
	public static void Setup()
	{
		SetupCamera();

		if(!Instance)
		{
			GameObject go = new GameObject("BattleController");
			Instance = go.AddComponent<BattleController>();
		}
	}
	
	/// <summary>
	/// Sets the grid to TIGHT_SQUARE around the origin, and adds a FixedPitchCamera to the main
	/// camera when none exists. It spawns the grid prefab once, then sets the main camera's
	/// background, field of view and directional light; Start later switches the formation to
	/// STANDARD.
	/// </summary>
	static void SetupCamera()
	{
		BattleGrid.Formation = BattleGrid.BattleFormation.TIGHT_SQUARE;
		BattleGrid.UpdatePositions(Vector3.zero);

		FixedPitchCamera fpc = FixedPitchCamera.Instance;
		if(Camera.main && !fpc)
		{
			fpc = Camera.main.gameObject.AddComponent<FixedPitchCamera>();
		}
			
		if(!Grid)
		{
			// The `as` cast yields null if the loaded resource is not a GameObject.
			Grid = UnityEngine.Object.Instantiate(Resources.Load("grid")) as GameObject;
			Grid.transform.position = Vector3.zero;
		}
			
		Camera.main.clearFlags = CameraClearFlags.SolidColor;
		Camera.main.backgroundColor = Color.black;
		Camera.main.fieldOfView = 30;
		
		// An existing Light is reused, so repeated Setup calls do not stack lights.
		if(!Camera.main.gameObject.light)
		{
			Camera.main.gameObject.AddComponent<Light>();
		}
		Camera.main.gameObject.light.type = LightType.Directional;
		Camera.main.gameObject.light.intensity = 0.5f;
		Camera.main.gameObject.light.color = new Color(0.901f, 0.952f, 0.992f);
	}
	
	/// <summary>
	/// Assigns the STANDARD spacing values, calls UpdatePositions and only then reads the left and
	/// right centres, so the centre objects are placed after the layout is recomputed.
	/// </summary>
	void Start()
	{
		BattleGrid.Formation = BattleGrid.BattleFormation.STANDARD;
		BattleGrid.Radius = 2.4f;
		BattleGrid.SideDistance = 4.0f;
		BattleGrid.ColumnSpace = 2.3f;
		BattleGrid.ColumnSpaceAdjust = 1.0f;
		BattleGrid.RowSpace = 4f;
		BattleGrid.UpdatePositions(Vector3.zero);
		
		GroupLeft_.GroupCenter = BattleGrid.GetLeftCenter();
		GroupLeft_.GroupCenterGo = new GameObject("LeftCenter");
		GroupLeft_.GroupCenterGo.transform.position = GroupLeft_.GroupCenter;
		
		GroupRight_.GroupCenter = BattleGrid.GetRightCenter();
		GroupRight_.GroupCenterGo = new GameObject("RightCenter");
		GroupRight_.GroupCenterGo.transform.position = GroupRight_.GroupCenter;

		// Runs for the component's lifetime and stays idle until the random-play toggle is on.
		StartCoroutine(RandomPlay());
		
	}
	
	readonly CharactersGroup GroupLeft_ = new CharactersGroup();
	readonly CharactersGroup GroupRight_ = new CharactersGroup();
	/// <summary>
	/// Selections start at slot 1; each SetLeftCharacter or SetRightCharacter call advances its
	/// side's selection.
	/// </summary>
	int SelectedLeftPosition_ = 1;
	int SelectedRightPosition_ = 1;
	/// <summary>
	/// FriendlySkill_ makes the cast buttons look for the target in the caster's own group instead
	/// of the opposing one.
	/// </summary>
	bool RandomPlay_ = false;
	bool FriendlySkill_ = false;
	
	/// <summary>
	/// Null while the selected slot is empty; the cast buttons check this before reading Chr.
	/// </summary>
	EditorCharacter SelectedLeftCharacter
	{
		get {
			return GroupLeft_.GetCharacter(SelectedLeftPosition_);
		}
	}
	
	EditorCharacter SelectedRightCharacter
	{
		get {
			return GroupRight_.GetCharacter(SelectedRightPosition_);
		}
	}
	
	/// <summary>
	/// Slot numbers shown in the left toggle grid, three rows of two. The right table lists each
	/// row reversed so the panels mirror each other, and 5 appears twice in both.
	/// </summary>
	static readonly int[,] PositionsNumbersLeft = {{4,1},
										  {5,2},
										  {5,3}};
	
	static readonly int[,] PositionsNumbersRight = {{1,4},
										   {2,5},
										   {3,5}};
	
	/// <summary>
	/// Each toggle is drawn checked only when its number equals the current selection, and clicking
	/// it sets that selection, so the toggles behave as radio buttons. Clicking the checked one
	/// returns false and changes nothing. The button branches only record the caster, spell, target
	/// slot and target group, and one CastSpell starts after the layout closes.
	/// </summary>
	void OnGUI()
	{
		
		bool bCast0 = false;

		// Spell
		Spell spl = null;
		EditorCharacter caster = null;
		// -1 and the nulls are placeholders that are never used, because CastSpell starts only
		// when bCast0 is set.
		int targetIndex = -1;
		CharactersGroup casterGroup = null;
		GUILayout.BeginHorizontal();
		{
			GUILayout.BeginVertical();
			{
				for (int j=0; j<3; ++j) {
					GUILayout.BeginHorizontal();
					{
						for (int i=0; i<2; ++i) {
							bool selected = GUILayout.Toggle(SelectedLeftPosition_ == PositionsNumbersLeft[j,i], PositionsNumbersLeft[j,i].ToString());
							if (selected)
							{
								SelectedLeftPosition_ = PositionsNumbersLeft[j,i];
							}
						}
					}
					GUILayout.EndHorizontal();
				}

				// A left caster targets the right selection. casterGroup receives the group
				// searched for the target, which is the right group unless friendly skill is on.
				if (GUILayout.Button("普通攻击") && SelectedLeftCharacter != null)
				{
					bCast0 = true;
					caster = SelectedLeftCharacter;
					spl = caster.Chr.Attack;
					targetIndex = SelectedRightPosition_;
					
					casterGroup = FriendlySkill_? GroupLeft_: GroupRight_;
				}
				if (GUILayout.Button("Spell") && SelectedLeftCharacter != null)
				{
					bCast0 = true;
					caster = SelectedLeftCharacter;
					spl = caster.Chr.Spell;
					targetIndex = SelectedRightPosition_;
					
					casterGroup = FriendlySkill_? GroupLeft_: GroupRight_;
				}
				if (GUILayout.Button("Spell1") && SelectedLeftCharacter != null)
				{
					bCast0 = true;
					caster = SelectedLeftCharacter;
					spl = caster.Chr.Spell1;
					targetIndex = SelectedRightPosition_;
					
					casterGroup = FriendlySkill_? GroupLeft_: GroupRight_;
				}
				if (GUILayout.Button("Spell2") && SelectedLeftCharacter != null)
				{
					bCast0 = true;
					caster = SelectedLeftCharacter;
					spl = caster.Chr.Spell2;
					targetIndex = SelectedRightPosition_;
					
					casterGroup = FriendlySkill_? GroupLeft_: GroupRight_;

				}
			}
			GUILayout.EndVertical();

			GUILayout.Space(20);

			GUILayout.BeginVertical();
			{
				
				for (int j=0; j<3; ++j) {
					GUILayout.BeginHorizontal();
					{
						for (int i=0; i<2; ++i) {
							bool selected = GUILayout.Toggle(SelectedRightPosition_ == PositionsNumbersRight[j,i], PositionsNumbersRight[j,i].ToString());
							if (selected)
							{
								SelectedRightPosition_ = PositionsNumbersRight[j,i];
							}
						}
					}
					GUILayout.EndHorizontal();
				}
				
				// Mirror of the left panel: the caster comes from the right group and the target
				// slot from the left selection.
				if (GUILayout.Button("普通攻击") && SelectedRightCharacter != null)
				{
					bCast0 = true;
					caster = SelectedRightCharacter;
					spl = caster.Chr.Attack;
					targetIndex = SelectedLeftPosition_;
					
					casterGroup = FriendlySkill_? GroupRight_: GroupLeft_;
				}
				if (GUILayout.Button("Spell") && SelectedRightCharacter != null)
				{
					bCast0 = true;
					caster = SelectedRightCharacter;
					spl = caster.Chr.Spell;
					targetIndex = SelectedLeftPosition_;
					
					casterGroup = FriendlySkill_? GroupRight_: GroupLeft_;
				}
				if (GUILayout.Button("Spell1") && SelectedRightCharacter != null)
				{
					bCast0 = true;
					caster = SelectedRightCharacter;
					spl = caster.Chr.Spell1;
					targetIndex = SelectedLeftPosition_;
					
					casterGroup = FriendlySkill_? GroupRight_: GroupLeft_;
				}
				if (GUILayout.Button("Spell2") && SelectedRightCharacter != null)
				{
					bCast0 = true;
					caster = SelectedRightCharacter;
					spl = caster.Chr.Spell2;
					targetIndex = SelectedLeftPosition_;
					
					casterGroup = FriendlySkill_? GroupRight_: GroupLeft_;
				}
			}
			GUILayout.EndVertical();
			
		}
		GUILayout.EndHorizontal();

		if (bCast0)
			StartCoroutine(CastSpell(caster, spl, casterGroup, targetIndex));

		// The toggles are drawn after the buttons, so a change affects the next button press and
		// the next random-play pick.
		RandomPlay_ = GUILayout.Toggle(RandomPlay_, "随机播放");
		FriendlySkill_ = GUILayout.Toggle(FriendlySkill_, "友军技能");
	}
	
	/// <summary>
	/// Clears the asset cache and asks Unity to unload assets no longer referenced.
	/// </summary>
	void OnDestroy()
	{
		ClearResources();
	}
	
	/// <summary>
	/// Every frame while enabled, picks a slot from 1 to 9 on each side (the integer Range upper
	/// bound is exclusive). If both slots are occupied, a coin flip chooses which side makes a
	/// normal attack, and the loop waits for the whole cast before picking again. For example,
	/// left=3 and right=7 with slot 7 empty does nothing, and a new pick is made next frame.
	/// </summary>
	IEnumerator RandomPlay()
	{
		while (true)
		{
			if (RandomPlay_)
			{
				int left = UnityEngine.Random.Range(1, 10);
				int right = UnityEngine.Random.Range(1, 10);
				EditorCharacter leftCharacter = GroupLeft_.GetCharacter(left);
				EditorCharacter rightCharacter = GroupRight_.GetCharacter(right);
				
				if (leftCharacter != null && rightCharacter != null)
				{
					if (UnityEngine.Random.value > 0.5f)
					{
						yield return StartCoroutine(CastSpell(leftCharacter, leftCharacter.Chr.Attack, GroupRight_, right));
					}
					else
					{
						yield return StartCoroutine(CastSpell(rightCharacter, rightCharacter.Chr.Attack, GroupLeft_, left));
					}
				}
			}
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Places the object on the currently selected left slot, replacing any occupant, shows it,
	/// then advances the selection: 2 becomes 3 and 5 or more wraps to 1, so repeated calls fill
	/// slots 1 to 5 in turn.
	/// </summary>
	public void SetLeftCharacter(GameObject go, Character character)
	{
		Vector3 vec = BattleGrid.GetLeftPosition(SelectedLeftPosition_);
		GroupLeft_.SetCharacter(go, character, SelectedLeftPosition_, vec);
		ShowCharacter(GroupLeft_.GetCharacter(SelectedLeftPosition_), vec);

		SelectedLeftPosition_ = SelectedLeftPosition_ >= 5? 1: SelectedLeftPosition_+1;
	}
	
	public void SetRightCharacter(GameObject go, Character character)
	{
		Vector3 vec = BattleGrid.GetRightPosition(SelectedRightPosition_);
		GroupRight_.SetCharacter(go, character, SelectedRightPosition_, vec);
		ShowCharacter(GroupRight_.GetCharacter(SelectedRightPosition_), vec);

		SelectedRightPosition_ = SelectedRightPosition_ >= 5? 1: SelectedRightPosition_+1;
	}
	
	/// <summary>
	/// After placement, the object faces the same point with x set to 0, on the grid's centre line,
	/// so characters on both sides face across. The "ready" loop then starts, stopping other
	/// animations.
	/// </summary>
	void ShowCharacter(EditorCharacter character, Vector3 position)
	{
		GameObject go = character.Go;
		go.transform.position = position;
		position.x = 0;
		go.transform.LookAt(position);
		PreviewManager.ReplaceShader(go);
		PlayAnimation(character, "ready", WrapMode.Loop, true);
	}
	
	/// <summary>
	/// Cache from resource path to the main asset of its loaded bundle (effect prefab or audio
	/// clip), filled by PreloadResources and read by PlayEffect and OnProjectile.
	/// </summary>
	readonly Hashtable Effects_ = new Hashtable();
	
	/// <summary>
	/// Does nothing unless a left character is selected. The effect is placed once at the named
	/// child (or the character's root) with the character's rotation, and is not parented, so it
	/// does not follow the character.
	/// </summary>
	public void TestBuff(UnityEngine.Object obj, string attackPoint)
	{
		GameObject go = SelectedLeftCharacter != null ? SelectedLeftCharacter.Go : null;
        if (!go)
			return;
		
		GameObject effect = UnityEngine.Object.Instantiate(obj) as GameObject;
			
		PreviewManager.ReplaceShader(effect);
		if(effect)
		{
			Transform t = ESUtility.FindChildWithName(go.transform, attackPoint);
			t = t? t: go.transform;
			
			effect.transform.position = t.position;
			effect.transform.rotation = go.transform.rotation;
		}
	}
	
	public void TestBuff(EffectConfig conf)
	{
		StartCoroutine(DoTestBuff(conf));
	}
	
	/// <summary>
	/// Loads the effect and the audio in sequence, then plays the effect with the selected left
	/// character as both caster and target.
	/// </summary>
	IEnumerator DoTestBuff(EffectConfig conf)
	{
		yield return StartCoroutine(PreloadResources(conf.EffectPath));
		
		yield return StartCoroutine(PreloadResources(conf.AudioPath));

		yield return StartCoroutine(PlayEffect(conf, SelectedLeftCharacter.Go, SelectedLeftCharacter.Go));
	}
	
	void ClearResources()
	{
		Effects_.Clear();
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Returns at once for an empty path or an already cached non-null asset. Otherwise it loads
	/// the bundle at the root path plus resPath, polls once per frame until it finishes, caches the
	/// main asset and unloads the bundle.
	/// </summary>
	IEnumerator PreloadResources(string resPath) 
	{
		if (string.IsNullOrEmpty(resPath))
			yield break;
		
		if (Effects_[resPath] != null) 
			yield break;

		Effects_[resPath] = null;
		EditorWww wwwo = EditorWww.Create(ESUtility.CurRootPath + resPath);
		while (!wwwo.Finished) {
			yield return null;
		}

		Effects_[resPath] = wwwo.AssetBundle.mainAsset;
		wwwo.Unload();
	}
	
	/// <summary>
	/// Loads all twelve effect and audio paths one after another before anything moves, then
	/// resolves the main target and ends silently if that slot is empty. It derives a casting
	/// position and facing from the target type, and runs concentrate, optional approach, cast and
	/// optional return in order.
	/// </summary>
	IEnumerator CastSpell(EditorCharacter caster, Spell spell, CharactersGroup group, int targetIndex)
	{
		yield return StartCoroutine(PreloadResources(spell.CastingEffect.EffectPath));
		yield return StartCoroutine(PreloadResources(spell.ConcentratingEffect.EffectPath));
		yield return StartCoroutine(PreloadResources(spell.DamageEffect.EffectPath));
		yield return StartCoroutine(PreloadResources(spell.ProjectileEffect.EffectPath));
		yield return StartCoroutine(PreloadResources(spell.CenterEffect.EffectPath));
		yield return StartCoroutine(PreloadResources(spell.ProjectileExplodeEffect.EffectPath));
		
		yield return StartCoroutine(PreloadResources(spell.CastingEffect.AudioPath));
		yield return StartCoroutine(PreloadResources(spell.ConcentratingEffect.AudioPath));
		yield return StartCoroutine(PreloadResources(spell.DamageEffect.AudioPath));
		yield return StartCoroutine(PreloadResources(spell.ProjectileEffect.AudioPath));
		yield return StartCoroutine(PreloadResources(spell.CenterEffect.AudioPath));
		yield return StartCoroutine(PreloadResources(spell.ProjectileExplodeEffect.AudioPath));
		

		EditorCharacter mainTarget = group.GetCharacter(targetIndex);		
		if (mainTarget == null)
			yield break;
		Vector3 castingPosition = caster.OrginPosition;

		// A target on the positive-x side faces left, towards x=0; any other faces right.
		Vector3 targetFacing = (mainTarget.OrginPosition.x > 0) ? Vector3.left : Vector3.right;
		Vector3 castingFacing = caster.Go.transform.forward;

		// Sum of both radii, so a melee caster stops where the two radii touch. Radii 1.2 and 0.8
		// put the caster 2.0 from the target's home, on the line back towards the caster's home.
		float distance = mainTarget.Chr.Radius + caster.Chr.Radius;
		
		EditorCharacter[] targets;
		switch (spell.TargetType)
		{
		case TargetType.SINGLE_DEFAULT:
			// caster equals mainTarget when friendly skill targets the caster's own slot; the
			// caster then keeps its home position and facing.
			if (caster != mainTarget)
			{
				castingPosition = mainTarget.OrginPosition + (caster.OrginPosition - mainTarget.OrginPosition).normalized * distance;
				castingFacing = (mainTarget.OrginPosition - castingPosition).normalized;
			}

			targets = new EditorCharacter[] { mainTarget };
			break;
		case TargetType.ROW_DEFAULT:
			// The target's slot index chooses the spot: slots 1–2 use the grid centre, and 3–4 use
			// the centre pushed one ColumnSpace along the caster's current facing. Other slots
			// approach the main target as a single-target hit would, and the hit set is every
			// occupied slot in that row.
			int row = targetIndex;
			switch( row )
			{
			case 1:
			case 2:
				castingPosition = ZalbeVik.Moblie.BattleGrid.Center;
				break;
			case 3:
			case 4:
				castingPosition = ZalbeVik.Moblie.BattleGrid.Center + castingFacing.normalized * ZalbeVik.Moblie.BattleGrid.ColumnSpace;
				break;
			default:
				castingPosition = mainTarget.OrginPosition + (caster.OrginPosition - mainTarget.OrginPosition).normalized * distance;
				break;
			}
			targets = group.GetCharactersOnSameRow(targetIndex);
			break;
		case TargetType.COLUMN_DEFAULT:
			int column = targetIndex;
			switch (column)
			{
			case 1:
			case 2:
				// For slots 1–2 the caster stands beside the target on the side facing the centre
				// line, at the touching distance, and turns towards it.
				castingPosition = mainTarget.OrginPosition + targetFacing * distance;
				castingFacing = (mainTarget.OrginPosition - castingPosition).normalized;
				break;
			case 3:
			case 4:
				castingPosition = ZalbeVik.Moblie.BattleGrid.Center + castingFacing.normalized * ZalbeVik.Moblie.BattleGrid.ColumnSpace;
				break;
			default:
				castingPosition = mainTarget.OrginPosition + (caster.OrginPosition - mainTarget.OrginPosition).normalized * distance;
				break;
			}
			targets = group.GetCharactersOnSameColumn(targetIndex);
			break;
		case TargetType.AREA_DEFAULT:
			castingPosition = mainTarget.OrginPosition + (caster.OrginPosition - mainTarget.OrginPosition).normalized * distance;
			castingFacing = (mainTarget.OrginPosition - castingPosition).normalized;
			targets = new EditorCharacter[] { mainTarget };
			break;
		case TargetType.AREA_TO_ALL:
			// Melee casters move to the grid centre and ranged casters stay home; either way they
			// face the target group's centre and hit every occupied slot in it.
			if (!spell.Range)
			{
				castingPosition = ZalbeVik.Moblie.BattleGrid.Center;
			}
			castingFacing = (group.GroupCenter - castingPosition).normalized;
			targets = group.GetAllCharacters();
			break;
		default:
			targets = new EditorCharacter[] { mainTarget };
			break;
		}

		// If the caster will stand elsewhere it first faces the direction of travel; otherwise it
		// keeps its current facing.
		Vector3 preCastFacing = (castingPosition != caster.OrginPosition)?
			(castingPosition-caster.OrginPosition).normalized:
			caster.Go.transform.forward;
		
		Debug.Log ("castingPosition: " + castingPosition);
		Debug.Log ("castingFacing: " + castingFacing);
		Debug.Log ("preCastFacing: "  + preCastFacing);
		
		caster.Go.transform.forward = preCastFacing;
		yield return StartCoroutine(OnConcentrating(caster, spell));

		// Only melee spells move. A special move is timed by its animation; otherwise the caster
		// walks at its Speed and idles for 0.1 s before casting.
		if (!spell.Range)
		{
			if (spell.SpecialMove)
			{
				yield return StartCoroutine(OnSpecialMove(caster, spell.MoveAnimation, spell.MoveStartTiming, spell.MoveEndTiming, caster.OrginPosition, castingPosition));
			}
			else
			{
				yield return StartCoroutine(OnNormalMove(caster, caster.OrginPosition, castingPosition, caster.Chr.Speed));
				
				PlayAnimation(caster, "ready", WrapMode.Loop, true);
				yield return new WaitForSeconds(0.1f);
			}
		}
		
		// Facing for the cast itself is applied only after the approach, so the walk keeps the
		// travel direction.
		caster.Go.transform.forward = castingFacing;
		yield return StartCoroutine(OnCast(caster, targets, spell));
		
		if (!spell.Range)
		{
			// Faces away from home during the reposition animation; the plain walk below overrides
			// this by looking at home.
			caster.Go.transform.forward = (caster.Go.transform.position - caster.OrginPosition).normalized;
			
			if (spell.SpecialMove)
			{
				yield return StartCoroutine(OnSpecialMove(caster, spell.RepositionAniamtion, spell.RepositionStartTiming, spell.RepositionEndTiming, caster.Go.transform.position, caster.OrginPosition));		
			}
			else
			{
				caster.Go.transform.LookAt(caster.OrginPosition);
				yield return StartCoroutine(OnNormalMove(caster, caster.Go.transform.position, caster.OrginPosition, caster.Chr.Speed));
			}
		}
		
		// Whatever the spell, the caster ends in the "ready" loop facing the centre line, as in
		// ShowCharacter.
		PlayAnimation(caster, "ready", WrapMode.Loop, true);
		Vector3 dir = caster.Go.transform.position;
		dir.x = 0;
		caster.Go.transform.LookAt(dir);
		
		yield return null;
	}
	
	/// <summary>
	/// Non-positive speed falls back to 3 units per second. Duration is distance over speed, and
	/// each frame advances clamped time and interpolates, so 6 units at speed 3 take 2 s. Zero
	/// distance gives a zero duration and the loop is skipped.
	/// </summary>
	IEnumerator OnNormalMove(EditorCharacter character, Vector3 startPosition, Vector3 endPosition, float speed)
	{
		if (speed <= 0)
        	speed = 3.0f;
		
		string animClipName = GetAnimationClipName(character.Chr, "move");		
		PlayAnimation(character, "move", WrapMode.Loop, true);
		
		float nowTime = 0;
		float endTime = Vector3.Distance(endPosition, startPosition) / speed; 
		yield return null;
		
		while (nowTime < endTime)
		{
			nowTime += Time.deltaTime;
			nowTime = (nowTime > endTime) ? endTime : nowTime;
			character.Go.transform.position = Vector3.Lerp(startPosition, endPosition, nowTime / endTime);
			yield return null;
		}
	}
	
	/// <summary>
	/// Plays the looping clip, waits until the startPoint fraction of its length, then interpolates
	/// position over (endPoint − startPoint) × length. A 2 s clip with 0.25 and 0.75 waits 0.5 s
	/// and moves over 1 s; a missing clip gives length 0, so the character does not move.
	/// </summary>
	IEnumerator OnSpecialMove(EditorCharacter character, string animationName, float startPoint, float endPoint, Vector3 startPosition, Vector3 endPosition)
	{		
		float length = PlayAnimation(character, animationName, WrapMode.Loop, true);
		yield return new WaitForSeconds(length*startPoint);
		
		float nowTime = 0;
		float endTime = length * (endPoint - startPoint);
		yield return null;
		
		while (nowTime < endTime)
		{
			nowTime += Time.deltaTime;
			
			if (nowTime > endTime)
			{
				nowTime = endTime;
			}
			
			character.Go.transform.position = Vector3.Lerp(startPosition, endPosition, nowTime / endTime);
			yield return null;
		}
	}
	
	/// <summary>
	/// A delay at or below float.Epsilon is skipped. A bound effect is parented to the attach point
	/// (or the target's root) at zero local offset so it follows it; an unbound one is placed there
	/// with the caster's rotation. Audio waits AudioTiming after the effect step and plays at the
	/// caster's position.
	/// </summary>
	IEnumerator PlayEffect(EffectConfig effect, GameObject casterGo, GameObject targetGo, float delay = 0)
	{
		if (delay > float.Epsilon)
			yield return new WaitForSeconds(delay);
		
		if (Effects_[effect.EffectPath] != null)
		{
			GameObject go = Instantiate(Effects_[effect.EffectPath] as UnityEngine.Object) as GameObject;
			PreviewManager.ReplaceShader(go);
			if (go)
			{
				Transform t = ESUtility.FindChildWithName(targetGo.transform, effect.AttachPoint);
				t = t? t: targetGo.transform;

				if (effect.BindAttachPoint)
				{
					go.transform.parent = t;
					go.transform.localPosition = Vector3.zero;
					go.transform.localRotation = Quaternion.identity;
				}
				else
				{
					go.transform.position = t.position;
					go.transform.rotation = casterGo.transform.rotation;
				}
			}
		}
		
		if (!string.IsNullOrEmpty(effect.AudioPath) &&
				Effects_[effect.AudioPath] != null)
		{
			yield return new WaitForSeconds(effect.AudioTiming);
			AudioSource.PlayClipAtPoint(Effects_[effect.AudioPath] as AudioClip, casterGo.transform.position);
		}
	}

	/// <summary>
	/// With an animation, the effect timing is a fraction of the clip: a 1.5 s clip with timing 0.4
	/// spawns the effect at 0.6 s and returns at 1.5 s. Without one, the timing is used directly in
	/// seconds and the coroutine returns as the effect starts.
	/// </summary>
	IEnumerator OnConcentrating(EditorCharacter character, Spell spell)
	{
		if (!string.IsNullOrEmpty(spell.ConcentratingAnimation))
		{
			float startTime = Time.time;
			float length = PlayAnimation(character, spell.ConcentratingAnimation, WrapMode.Once, true);
			yield return new WaitForSeconds(length*spell.ConcentratingEffectTiming);		
			StartCoroutine(PlayEffect(spell.ConcentratingEffect, character.Go, character.Go));
			
			while (Time.time < startTime+length)
			{
				yield return null;
			}
			
		}
		else
		{
			yield return new WaitForSeconds(spell.ConcentratingEffectTiming);		
			StartCoroutine(PlayEffect(spell.ConcentratingEffect, character.Go, character.Go));			
		}
	}
	
	/// <summary>
	/// A missing cast clip gives length 0, replaced by 1 so that every fractional timing becomes
	/// plain seconds. The casting and centre effects are scheduled in parallel and are not awaited.
	/// </summary>
	IEnumerator OnCast(EditorCharacter caster, EditorCharacter[] targets, Spell spell)
	{
		float startTime = Time.time;
		float length = 0;
		length = PlayAnimation(caster, spell.CastingAnimation, WrapMode.Once, true);
		if (length <= float.Epsilon)
			length = 1;

		StartCoroutine(PlayEffect(spell.CastingEffect, caster.Go, caster.Go, length * spell.CastingEffectTiming));
  		// The centre effect anchors to the group centre object of the first target's group.
  		StartCoroutine(PlayEffect(spell.CenterEffect, caster.Go, targets[0].Group.GroupCenterGo, length * spell.CenterEffectTiming));
		
		if (spell.Projectile)
		{
			// With a projectile, damage waits until every flight has finished.
			yield return new WaitForSeconds(length*spell.ProjectileEffectTiming);

			// 投射体由攻击者发射，攻击群组的中心
			if (spell.ProjectileCenterTarget)
			{
				yield return StartCoroutine(OnProjectile(caster, targets[0].Group.GroupCenterGo, spell));
			}
			// 投射体由攻击者发射到一个目标身上
			else
			{
				// Starts one flight per target as a subtask and waits for all of them before
				// damage begins.
				CoroutineJoin join = new CoroutineJoin(this);
				foreach (EditorCharacter target in targets)
				{
					join.StartSubtask(OnProjectile(caster, target.Go, spell));
				}
				yield return join.WaitForAll();
			}
			
			// Here each OnDamage waits DamageTiming in plain seconds after the flights, while the
			// branch without a projectile scales DamageTiming by the clip length.
			CoroutineJoin join1 = new CoroutineJoin(this);
			foreach (EditorCharacter target in targets)
			{
				join1.StartSubtask(OnDamage(caster, target, spell));
			}
			yield return join1.WaitForAll();
		}
		else
		{  
			// 没有投射体, 直接对目标身上播放投射体效果
			if (!string.IsNullOrEmpty(spell.ProjectileEffect.EffectPath))
			{
				foreach (EditorCharacter target in targets)
				{
					StartCoroutine(PlayEffect(spell.ProjectileEffect, caster.Go, target.Go, length * spell.ProjectileEffectTiming));
				}
			}

			yield return new WaitForSeconds(length*spell.DamageTiming);
			
			foreach (EditorCharacter target in targets)
			{
				StartCoroutine(PlayEffect(spell.DamageEffect, caster.Go, target.Go));
				// The wound clip plays on layer 1 without stopping others, so it overlays the
				// target's base animation.
				PlayAnimation(target, "wound", WrapMode.Once, false, 1);
			}
		}
				
		// Does not return before the cast clip's full length has passed, even when damage finished
		// earlier.
		while (Time.time < startTime + length)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Does nothing unless the projectile prefab is cached. Each frame the speed is
	/// ProjectileSpeedCurve(elapsed) × ProjectileSpeed, and the remaining time is the remaining
	/// distance over that speed. When this frame's delta exceeds it, the effect snaps to the end;
	/// otherwise it moves deltaTime/remaining of the rest of the way. With 10 units left at speed 5
	/// and a 0.02 s frame, it moves 1%, 0.1 units.
	/// </summary>
	IEnumerator OnProjectile(EditorCharacter caster, GameObject targetGo, Spell spell)
	{
		if (Effects_[spell.ProjectileEffect.EffectPath] != null)
		{
			GameObject effectGo = Instantiate(Effects_[spell.ProjectileEffect.EffectPath] as UnityEngine.Object) as GameObject;
			Transform effectTransform = effectGo.transform;
			PreviewManager.ReplaceShader(effectGo);
			if (effectGo)
			{
				Transform attachPoint = ESUtility.FindChildWithName(caster.Go.transform, spell.ProjectileEffect.AttachPoint);
				attachPoint = attachPoint? attachPoint: caster.Go.transform;
			
				Transform targetPoint = ESUtility.FindChildWithName(targetGo.transform, spell.ProjectileTargetPoint);
				targetPoint = targetPoint? targetPoint: targetGo.transform;

				Vector3 startPosition = attachPoint.position;
				Vector3 endPosition = targetPoint.position;
				Vector3 nowPosition = startPosition;
				
				effectGo.transform.position = startPosition;
				effectGo.transform.rotation = caster.Go.transform.rotation;
				
				float totalTime = 0;
				yield return null;

				// Starts at MaxValue so the loop condition holds on the first pass.
				float endTime = float.MaxValue;
				float nowHeight = startPosition.y;
				float distance = Vector3.Distance(endPosition, startPosition);
				Keyframe kf0 = spell.ProjectileRadianCurve.keys[0];
				Keyframe kf1 = spell.ProjectileRadianCurve.keys[1];
				// Height curve over straight-line distance travelled, from the start height to the
				// end height, using the tangents of the spell curve's first two keys; the curve
				// must have at least two keys.
				AnimationCurve ac = new AnimationCurve(new Keyframe[]{new Keyframe(0, nowHeight, kf0.inTangent, kf0.outTangent),
                                                                      new Keyframe(distance, endPosition.y, kf1.inTangent, kf1.outTangent)});
				while (Time.deltaTime < endTime)
				{
					totalTime += Time.deltaTime;
					float nowSpeed = spell.ProjectileSpeedCurve.Evaluate(totalTime) * spell.ProjectileSpeed;
					endTime = Vector3.Distance(endPosition, nowPosition) / nowSpeed;
					if (Time.deltaTime > endTime)
					{
						effectTransform.position = endPosition;
						break;
					}
					
					nowPosition = Vector3.Lerp(nowPosition, endPosition, Time.deltaTime / endTime);
					float nowDistance = Vector3.Distance(startPosition, nowPosition);
					nowHeight = ac.Evaluate(nowDistance);
					effectTransform.position = new Vector3(nowPosition.x, nowHeight, nowPosition.z);
					yield return null;
				}
				
				// After arrival the projectile object is removed, and after ExplodeTiming seconds
				// the explode effect starts at the target without being awaited.
				Destroy(effectGo);
				
				yield return new WaitForSeconds(spell.ExplodeTiming);
				StartCoroutine(PlayEffect(spell.ProjectileExplodeEffect, caster.Go, targetGo));
			}
		}
	}

	IEnumerator OnDamage(EditorCharacter caster, EditorCharacter target, Spell spell)
	{
		yield return new WaitForSeconds(spell.DamageTiming);	
		StartCoroutine(PlayEffect(spell.DamageEffect, caster.Go, target.Go));
		PlayAnimation(target, "wound", WrapMode.Once, false, 1);
	}

	IEnumerator OnProjectileAndDamage(EditorCharacter caster, EditorCharacter target, GameObject targetGo, Spell spell)
	{
		yield return StartCoroutine(OnProjectile(caster, targetGo, spell));
		yield return StartCoroutine(OnDamage(caster, target, spell));
	}

	/// <summary>
	/// Maps the config name to a clip. If the Animation component has it, this sets the wrap mode
	/// and the layer (only when above 0), cross-fades over 0.2 s and returns the clip length in
	/// seconds. If not, it logs and returns 0, which callers treat as no wait.
	/// </summary>
	float PlayAnimation(EditorCharacter character, string cfgName, WrapMode mode, bool bStopAll, int layer = 0)
	{
		string strName = GetAnimationClipName(character.Chr, cfgName);
		GameObject go = character.Go;
		if (go.animation[strName])
		{
			go.animation[strName].wrapMode = mode;
			if (layer > 0)
			{
				go.animation[strName].layer = layer;
			}
			
			if (bStopAll)
			{
				go.animation.CrossFade(strName, 0.2f, PlayMode.StopAll);
			}
			else
			{
				go.animation.CrossFade(strName, 0.2f);
			}
			return go.animation[strName].length;
		}
		else
		{
			Debug.Log("can not find animation:" + strName + " on " + go.name);
			return 0;
		}
	}

	/// <summary>
	/// First mapping whose Name matches wins. No match returns an empty string, which PlayAnimation
	/// then fails to find.
	/// </summary>
	string GetAnimationClipName(Character character, string cfgName)
	{
		foreach (AnimationMapping item in character.Animations)
		{
			if (item.Name == cfgName)
			{
				return item.ClipName;
			}
		}
		
		return string.Empty;
	}
}

}
