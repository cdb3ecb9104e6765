/*
 * Icon widget for a PVP player with an optional "Name" label. A null role shows the "icon_wh"
 * placeholder; otherwise the hero icon and grade are shown. SetIcon(int) picks a head icon from an
 * id.
 */
using UnityEngine;
using proto;
using Module.Log;
using UIElements;

namespace UIElements
{
    class UIRoleInPVP : UIIcon
    {

        UILabel Name_;

        #region Constructors

        public UIRoleInPVP(Transform root)
            : base(root)
        {
            Transform name = root.FindChild("Name");
            // The Name child is optional; when it is missing Name_ stays null, and both name
            // setters skip the label.
            if (name)
            {
                Name_ = name.GetComponent<UILabel>();
            }
        }

        #endregion

        #region Methods

        public void SetRole(ClientRole role)
        {
            if (role == null)
            {
                SetIcon("icon_wh", 1, false);
            }
            else
            {
                SetHero(role.Reference.icon_res, role.Grade);
                if (Name_)
                {
                    Name_.text = role.Name;
                }
            }
        }

        public void SetIcon(int id)
        {
            // Id 0 always gets a random head icon; other ids go through
            // GetHeadIconNameByIdOrRandom.
            if (id == 0)
            {
                SetIcon(Global.GetRandomHeadIconName(), false);
            }
            else
            {
                SetIcon(Global.GetHeadIconNameByIdOrRandom(id), false);
            }
        }

        public void SetName(string name)
        {
            if (Name_)
            {
                Name_.text = name;
            }
        }

        #endregion

    }
}
