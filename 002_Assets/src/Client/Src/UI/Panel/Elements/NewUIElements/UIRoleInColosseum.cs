/*
 * Shows the hero of a colosseum slot. The base UIRole is bound to the "Hero" child rather than the
 * root, and SetRoleInfo fills the icon, name and occupation, or hides the slot for a null role.
 */
using UnityEngine;
using proto;

namespace UIElements
{
    public class UIRoleInColosseum : UIRole
    {
        #region Fields

        public static int CurBattleIndex;
		
        int BattleIndex_;

        #endregion

        #region Constructors

        public UIRoleInColosseum(Transform root)
            : base(root.FindChild("Hero"))
        {
        }

        #endregion

        #region Methods

        public void SetRoleInfo(ClientRole role)
        {

            if (role != null)
            {
                SetActive(true);
                SetIcon(role.Reference.icon_res);
                SetName(role.Reference.name);
                SetOccupation(role.Reference.occupation);
                // A null role hides the slot but leaves BattleIndex_ at its previous value.
                BattleIndex_ = role.BattleIndex;
            }
            else
            {
                SetActive(false);
            }
        }

        #endregion

    }
}
