/*
 * A clickable tab with a background, a label and an optional point marker. Clicking makes the tab
 * the static Current before OnTabClick runs, so handlers can read Current and the Index assigned
 * by SetTab.
 */
using System.Collections.Generic;

namespace UIElements
{
	public class UITab : UIBase
	{
		private UISprite Background_ = null;

		private UILabel Label_ = null;

		private UnityEngine.GameObject Point_ = null;

		public List<EventDelegate> OnTabClick = new List<EventDelegate>();

		public UITab(UnityEngine.Transform root)
			: base(root)
		{
			UnityEngine.Transform tr = root.FindChild("Background");
			if (tr) Background_ = tr.GetComponent<UISprite>();
			tr = root.FindChild("Label");
			if (tr) Label_ = tr.GetComponent<UILabel>();
			tr = root.FindChild("Point");
			if (tr) Point_ = tr.gameObject;
			SetClickTrigger(OnClick);
		}

		public int Index { get; private set; }

		public static UITab Current { get; private set; }

		/// <summary>
		/// Background_ and Label_ are used without checks, so these setters need those children;
		/// only the point is optional.
		/// </summary>
		public void SetBackground(string spriteName)
		{
			Global.SetSprite(Background_, spriteName);
		}

		public void SetLabel(string name)
		{
			Label_.text = name;
		}

		public void SetLabelColor(UnityEngine.Color color)
		{
			Label_.color = color;
		}

		public void SetLabelEffectColor(UnityEngine.Color color)
		{
			Label_.effectColor = color;
		}

		public void SetPointActive(bool active)
		{
			if (Point_) Point_.SetActive(active);
		}

		/// <summary>
		/// Current is set even when IsCurrentEventTrigger refuses, so the last clicked tab is
		/// recorded either way.
		/// </summary>
		private void OnClick()
		{
			Current = this;
			if (IsCurrentEventTrigger())
				if (EventDelegate.IsValid(OnTabClick))
					EventDelegate.Execute(OnTabClick);
		}

		public void SetTab(int index)
		{
			Index = index;
		}
	}
}
