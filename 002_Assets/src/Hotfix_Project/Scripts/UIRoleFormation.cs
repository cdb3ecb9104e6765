/*
 * Adds two toggles to the action role slot: "Mask" and "OnBattle", which the owner switches
 * independently. Both children must exist, or the constructor throws.
 */
using UnityEngine;

namespace UIElements
{

	public class UIRoleFormation : UIRoleOnAction
	{
		private GameObject Mask_;
		private GameObject Battle_;

		public UIRoleFormation(Transform root)
			: base(root)
		{
			Mask_ = root.FindChild("Mask").gameObject;
			Battle_ = root.FindChild("OnBattle").gameObject;
		}


		public void SetOnBattle(bool on)
		{
			Battle_.SetActive(on);
		}

		public void SetMask(bool on)
		{
			Mask_.SetActive(on);
		}
	}

}
