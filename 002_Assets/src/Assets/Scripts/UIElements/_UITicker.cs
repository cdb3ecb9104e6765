/*
 * Shows a tick countdown on an icon whose first tween is sampled to match elapsed progress. Begin
 * loads the counters, ElapseTick spends pause ticks before remaining ticks and then resamples, and
 * PlayOnAction hides the tag and replays the second tween.
 */
using UnityEngine;

namespace UIElements
{
	public class UITicker : UIIcon
	{
		private readonly UITweener Tweener_;
		private readonly UITweener ReachTweener_;

		private UISprite Tag_;

		private int OrgIconDepth_;
		private int OrgFrameDepth_;
		private int OrgTagDepth_;

		public UITicker(Transform root) : base(root)
		{
			// Needs at least two UITweener components on root, taken in component order: the first
			// tracks progress and the second plays on action. Both are disabled so they move only
			// when sampled or played.
			UITweener[] tweens = root.GetComponents<UITweener>();
			Tweener_ = tweens[0];
			Tweener_.enabled = false;

			Tag_ = root.FindChild("Tag").GetComponent<UISprite>();
			SetFrameActive(false);

			ReachTweener_ = tweens[1];
			ReachTweener_.enabled = false;

			OrgIconDepth_ = Icon.depth;
			OrgFrameDepth_ = Frame.depth;
			OrgTagDepth_ = Tag_.depth;
		}

		public int PauseTick { get; private set; }
		public int RemainTick { get; private set; }
		public int TotalTick { get; private set; }

		public void SetRole(proto.RoleReference role)
		{
			SetIcon(role.icon_res, false);
		}

		public void SkillReady(bool ready)
		{
			SetFrameActive(ready);
		}

		public void Begin(int remain, int total, int pause)
		{
			RemainTick = remain;
			TotalTick = total;
			PauseTick = pause;

			Tag_.enabled = true;
		}

		public void ResetToBegin()
		{
			RemainTick = TotalTick;
		}

		public void ElapseTick(int tickElapse)
		{
			// Pause ticks are spent first and any overflow comes off RemainTick. For example,
			// pause 3, remain 10 and elapse 5 give pause 0 and remain 8.
			PauseTick -= tickElapse;
			if (PauseTick <= 0)
			{
				RemainTick += PauseTick; //extra pause tick is put into remain tick
				RemainTick = RemainTick < 0 ? 0 : RemainTick;
				PauseTick = 0; //clear pause tick, or it affect next pause ticker
			}

			Sample();

			if (RemainTick <= 0 && PauseTick <= 0)
			{
				RemainTick = 0;
			}
		}

		public void PlayOnAction()
		{
			Tag_.enabled = false;
			ReachTweener_.ResetToBeginning();
			ReachTweener_.PlayForward();
		}

		private void Sample()
		{
			Tweener_.Sample(1 - (float)RemainTick / TotalTick, false);
		}

		/// <summary>
		/// Offsets from the depths saved in the constructor, so repeated calls replace the offset
		/// rather than add to it.
		/// </summary>
		public void SetDepth(int depth)
		{
			Icon.depth = OrgIconDepth_ + depth;
			Frame.depth = OrgFrameDepth_ + depth;
			Tag_.depth = OrgTagDepth_ + depth;
		}
	}
}
