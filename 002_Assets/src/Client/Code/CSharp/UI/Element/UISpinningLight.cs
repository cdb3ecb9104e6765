/*
 * Wraps a scale tween: Play activates the element and runs the tween forward after a delay, and
 * Reset rewinds it.
 */
using UnityEngine;

namespace UIElements
{
	public class UISpinningLight : UIBase
	{
		private TweenScale TweenScale_ = null;

		public UISpinningLight(Transform root)
			: base(root)
		{
			TweenScale_ = root.GetComponent<TweenScale>();
		}

		public void Reset()
		{
			TweenScale_.ResetToBeginning();
		}

		public void Play(float delay)
		{
			SetActive(true);
			TweenScale_.delay = delay;
			TweenScale_.PlayForward();
		}
	}
}
