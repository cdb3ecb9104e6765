/*
 * Drives one skill button in battle. Pressing, clicking and releasing run the public delegate
 * lists, and an upward drag slides the button up to a limit; when the limit is reached, the drag
 * trigger fires. The static Current records which button last began a drag or was operated, and
 * OnDrag snaps any other button back. SetSkill fills the icon, rage bar and lock. SetClientSkill
 * must supply Skill before guide checks read Skill.Id. SemiautoSelect replays the drag until a
 * press stops it.
 */
using System.Collections.Generic;
using UnityEngine;
using proto;

namespace UIElements
{
	public class UISkill : UIBase
	{
		private UISprite Icon_ = null;

		private UISprite Frame_ = null;

		private UISlider RageBar_ = null;

		private GameObject Lock_ = null;

		private UILabel Level_ = null;

		private GameObject Fragment_ = null;

		private int SkillId_ = 0;
		public List<EventDelegate> OnSkillClick = new List<EventDelegate>();
		public List<EventDelegate> OnSkillPress = new List<EventDelegate>();
		public List<EventDelegate> OnSkillRelease = new List<EventDelegate>();
		private List<EventDelegate> OnSkillTrigger = new List<EventDelegate>();
		private Vector2 DragDelta_ = Vector2.zero;
		private Vector3 OrigionalPos_ = Vector3.zero;
		private bool CoroutineRun_ = false;
		private int MaxDragDelta_ = 0;
		public UISkill(Transform root)
			: base(root)
		{
			OrigionalPos_ = root.localPosition;
			Transform tr = root.FindChild("Icon");
			if (tr) Icon_ = tr.GetComponent<UISprite>();
			tr = root.FindChild("Frame");
			if (tr) Frame_ = tr.GetComponent<UISprite>();
			tr = root.FindChild("RageBar");
			if (tr) RageBar_ = tr.GetComponent<UISlider>();
			tr = root.FindChild("Lock");
			if (tr) Lock_ = tr.gameObject;
			tr = root.FindChild("Level");
			if (tr) Level_ = tr.GetComponent<UILabel>();
			tr = root.FindChild("Fragment");
			if (tr) Fragment_ = tr.gameObject;
			if (Fragment_)
				Fragment_.SetActive(false);
			SetClickTrigger(OnClick);
			SetPressTrigger(OnPress);
			SetReleaseTrigger(OnRelease);
			// Icon_ is read without a check here, so the Icon child is required.
			MaxDragDelta_ = Utility.GetValueByRate(Icon_.height, 15000);
		}

		public static UISkill Current { get; private set; }

		public ClientSkill Skill { get; protected set; }

		public void SetDragTrigger(EventDelegate.Callback callBack)
		{
			EventDelegate.Add(OnSkillTrigger, callBack);
			UIEventListener.Get(Root).onDrag += OnDrag;
			UIEventListener.Get(Root).onDragStart += OnDragStart;
			UIEventListener.Get(Root).onDragEnd += OnDragEnd;
		}

		private void OnDrag(GameObject go, Vector2 delta)
		{
			if (Lock_.activeSelf)
			{
				RestorePosition();
				return;
			}
			if (Current != this)
			{
				RestorePosition();
				return;
			}
			DragDelta_ += delta;
			// Downward drags are clamped so the button never moves below its rest position.
			if (DragDelta_.y < 0f) DragDelta_.y = 0f;
			// Example: with MaxDragDelta_ 30 and y deltas of 10, 10 and 15, the button sits at
			// +10, then +20, then is pinned at +30 and the trigger fires. Every further event past
			// the limit fires it again.
			if (DragDelta_.y >= MaxDragDelta_)
			{
				Root.transform.localPosition = OrigionalPos_ + Vector3.up * MaxDragDelta_;
				Current = this;  //在这里选中一个技能
				if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.Fight1))
				{
					DungeonSceneDisplay.Instance.SetDungeonNoviceStep(DungeonNoviceStep.DragFirstSkillFinished);
				}
				if (EventDelegate.IsValid(OnSkillTrigger))
				{
					EventDelegate.Execute(OnSkillTrigger);
				}
			}
			else
				Root.transform.localPosition = OrigionalPos_ + Vector3.up * DragDelta_.y;
		}

		/// <summary>
		/// Feeds 5 units of upward delta to OnDrag on each fixed update. With MaxDragDelta_ 30 the
		/// limit is reached on the sixth step, and the trigger then fires every step until OnPress
		/// clears CoroutineRun_.
		/// </summary>
		public System.Collections.IEnumerator SemiautoSelect()  //半自动战斗技模仿从UI拉取技能到战场选中第一个技能
		{
			CoroutineRun_ = true;
			Current = this;
			while (CoroutineRun_)
			{
				OnDrag(Current.Root, new Vector2(0f, 5f));
				yield return new WaitForFixedUpdate();
			}
		}

		private void OnDragStart(GameObject go)
		{
			if (BattleSys.CurrentMap.IsScenarioMap()) return;
			// In the first fight guide, dragging is refused at the click step, and at the drag
			// step for any skill whose Id is not 2011. Clearing Current makes OnDrag snap the
			// button back.
			if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.Fight1))
			{
				if (DungeonSceneDisplay.Instance.GetDungeonNoviceStep() == DungeonNoviceStep.NeedClickFirstSkill)
				{
					Current = null;
					return;
				}
				else if (DungeonSceneDisplay.Instance.GetDungeonNoviceStep() == DungeonNoviceStep.NeedDragFirstSkill)
				{
					if (Skill.Id != 2011)
					{
						Current = null;
						return;
					}
				}
			}
			else if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.Fight2))
			{	
				// At this second-guide step, only skill 2012 may be dragged.
				if (DungeonSceneDisplay.Instance.GetDungeonNoviceStep() == DungeonNoviceStep.XiaoAiRageMax)
				{
					if (Skill.Id != 2012)
					{
						Current = null;
						return;
					}
				}
			}
			Current = this;
			return;
		}

		private void OnDragEnd(GameObject go)
		{
			if (BattleSys.CurrentMap.IsScenarioMap()) return;
			RestorePosition();
			return;
		}

		private void OnClick()
		{
			if (BattleSys.CurrentMap.IsScenarioMap()) return;
			OnOperate(OnSkillClick);
		}

		private void OnPress()
		{
			if (BattleSys.CurrentMap.IsScenarioMap()) return;
			// Clearing the flag first lets a press end a semiautomatic selection.
			CoroutineRun_ = false;
			RestorePosition();
			OnOperate(OnSkillPress);
		}

		private void OnRelease()
		{
			if (BattleSys.CurrentMap.IsScenarioMap()) return;
			OnOperate(OnSkillRelease);
		}

		private void OnOperate(List<EventDelegate> ed)
		{
			Current = this;
			if (IsCurrentEventTrigger() && EventDelegate.IsValid(ed))
				EventDelegate.Execute(ed);
		}

		public void SetSkill(int skillId, bool enabled = true)
		{
			RestorePosition();
			SkillId_ = skillId;


			SkillReference data = GlobalConfig.GetSkillReference(skillId);
			if (Icon_) Global.SetSprite(Icon_, data.icon_res);
			if (Frame_) Global.SetSprite(Frame_, "frame_0");
			// The collider follows enabled, so a locked skill gets no input.
			if (BoxCollider) Root.collider.enabled = enabled;
			if (RageBar_)
			{
				// Example: a cost_rage of 150 gives 0.5, and the bar is then hidden.
				RageBar_.value = (float)data.cost_rage / 300f;
				RageBar_.gameObject.SetActive(false);
			}
			if (Lock_) Lock_.SetActive(!enabled);
		}

		public void SetSkillLevel(int level)
		{
			if (Level_) Level_.text = "Lv." + level;
		}

		public void SetSkillLevelActive(bool active)
		{
			if (Level_) Level_.gameObject.SetActive(active);
		}

		public void SetLockActive(bool active)
		{
			if (Lock_) Lock_.SetActive(active);
		}

		public int GetSkill()
		{
			return SkillId_;
		}

		public void SetClientSkill(ClientSkill skill)
		{
			Skill = skill;
		}

		public void RestorePosition()
		{
			DragDelta_ = Vector2.zero;
			Root.transform.localPosition = OrigionalPos_;
		}
	}
}
