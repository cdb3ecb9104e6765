/*
 * Adds a lock overlay to a role card. SetLock shows or hides the "Mask" child, which must exist or
 * construction fails.
 */
using UnityEngine;

namespace UIElements
{
    public class UIRoleInAbysm : UIRole
    {
        private GameObject Mask_;

        public UIRoleInAbysm(Transform root)
            : base(root)
        {
            Mask_ = root.FindChild("Mask").gameObject;
        }

        public void SetLock(bool active)
        {
            Mask_.SetActive(active);
        }

    }
}
