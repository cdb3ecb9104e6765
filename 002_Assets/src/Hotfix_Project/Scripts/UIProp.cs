/*
 * Extends the item icon with an optional count label ("Num") and an optional description label
 * ("Label"). Either child may be absent, and every setter then skips it.
 */
using proto;
using System;
using UnityEngine;

namespace UIElements
{
	public class UIProp : UIItem
	{
		private UILabel mNumLabel;
		private UILabel Description_;

		public UIProp(Transform root) : base(root)
		{
			var trans = root.FindChild("Num");
			if (trans)
			{
				mNumLabel = trans.GetComponent<UILabel>();
			}
			trans = root.FindChild("Label");
			if(trans)
			{
				Description_ = trans.GetComponent<UILabel>();
			}
		}

		/// <summary>
		/// A count of 1 or more shows as plain digits (5 shows "5"). A count of 0 or below hides
		/// the label instead of showing "0".
		/// </summary>
		public void SetProp(ItemReference reference, int num)
		{
			this.SetItem(reference, true);
			if (mNumLabel)
			{
				if(num>0)
				{
					mNumLabel.gameObject.SetActive(true);
					mNumLabel.text = num.ToString();
				}
				else
				{
					mNumLabel.gameObject.SetActive(false);
				}
			}
		}

		public void SetDescription(string content)
		{
			if(Description_)
			{
				Description_.text = content;
			}
		}

		/// <summary>
		/// Fills icon and count from the client item, then sets the stars from its Grade.
		/// </summary>
		public void SetProp(ClientItem item)
		{
			this.SetProp(item.Reference, item.Count);
			this.SetStars(item.Grade);
		}

	}
}
