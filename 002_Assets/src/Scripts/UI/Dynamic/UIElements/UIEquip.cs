/*
 * Shows one equipment slot. The base UIItem draws the icon, and a UIStars row built with 5 shows
 * the item level. The optional "Add" child ends up visible only when a next grade exists, every
 * listed cost is covered by the package, and the role meets the grade and level limits. A click
 * records the slot in the static Current and then runs the OnEquipClick handlers, so those
 * handlers can read Current to find the clicked slot.
 */
using System.Collections.Generic;
using proto;
using UnityEngine;

namespace UIElements
{
    public class UIEquip : UIItem
    {
        private Transform Root_ = null;
        private GameObject OperateSprite_ = null;
        /// <summary>
        /// Set on every click, before the trigger check, so it names the last clicked slot even
        /// when the handlers did not run.
        /// </summary>
        public static UIEquip Current { get; private set; }

        private UIStars Star_;
        private UILabel Name_;

        public List<EventDelegate> OnEquipClick = new List<EventDelegate>();

        public UIEquip(Transform root) : base(root)
        {
            Root_ = root;
            // The "Add" and "Name" children are optional, and SetEquip checks both fields for null
            // before each use.
            var operate = root.FindChild("Add");
            if (operate)
            {
                OperateSprite_ = operate.gameObject;
            }

            Star_ = new UIStars(root.FindChild("Stars"), 5);

            var nameTran = root.FindChild("Name");
            if (nameTran)
            {
                Name_ = nameTran.GetComponent<UILabel>();
            }

            SetClickTrigger(OnClick);
        }

        private void OnClick()
        {
            Current = this;
            if (IsCurrentEventTrigger() && EventDelegate.IsValid(OnEquipClick))
            {
                EventDelegate.Execute(OnEquipClick);
            }
        }

        public void SetEquip(ClientRole role,ClientItem item,EquipGradeReference equipGradeReference)
        {
            if (Name_)
            {
                Name_.text = item.Reference.name;
                Global.SetItemNameColor(Name_,item.Reference.quality);                
            }
            SetItem(item.Reference);
            Star_.SetStar(item.Level);
            Star_.SetStarPosition(item.Level, -25, 6.75f);

            var nextEquipGradeReference = GlobalConfig.GetEquipGradeReference(item.Id, item.Level);

            // With no next grade id (0), the Add sprite is hidden and no costs are checked.
            if (nextEquipGradeReference.nextrefid == 0)
            {
                if (OperateSprite_)
                {
                    OperateSprite_.gameObject.SetActive(false);
                }
            }
            else
            {
                // The next grade is looked up by its id. The level passed is item.Level + 1 when
                // the given reference's refid equals its nextrefid, and 0 otherwise.
                nextEquipGradeReference = GlobalConfig.GetEquipGradeReference(nextEquipGradeReference.nextrefid,
                    equipGradeReference.refid == equipGradeReference.nextrefid ? item.Level + 1 : 0);
                if (OperateSprite_)
                {
                    OperateSprite_.gameObject.SetActive(true);
                }
                // Up to three costs are checked in order. A cost counts only when both its id and
                // its amount are above 0, and the first one the package cannot cover stops the
                // checks.
                bool enabled = true;
                if (nextEquipGradeReference.cost_refid1 > 0 && nextEquipGradeReference.cost_num1 > 0)
                {
                    enabled = PackageSys.SingleCountEnough(nextEquipGradeReference.cost_refid1, nextEquipGradeReference.cost_num1);
                }
                if (enabled && nextEquipGradeReference.cost_refid2 > 0 && nextEquipGradeReference.cost_num2 > 0)
                {
                    enabled = PackageSys.SingleCountEnough(nextEquipGradeReference.cost_refid2, nextEquipGradeReference.cost_num2);
                }
                if (enabled && nextEquipGradeReference.cost_refid3 > 0 && nextEquipGradeReference.cost_num3 > 0)
                {
                    enabled = PackageSys.SingleCountEnough(nextEquipGradeReference.cost_refid3, nextEquipGradeReference.cost_num3);
                }

                if (!enabled)
                {
                    if (OperateSprite_) OperateSprite_.SetActive(false);
                    return;
                }

                // Both limits must hold, so gradelimit 3 with role.Grade 2 hides the sprite even
                // if role.Level is high enough.
                if (OperateSprite_) OperateSprite_.SetActive(role.Grade >= nextEquipGradeReference.gradelimit && !(role.Level < nextEquipGradeReference.levellimit));
            }
        }

        public Vector3 GetPosition()
        {
            return Root_.position;
        }
    }
}
