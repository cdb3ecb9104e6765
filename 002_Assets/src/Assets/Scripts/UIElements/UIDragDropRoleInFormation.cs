using System.Collections.Generic;
using UnityEngine;

namespace UIElements
{
    /// <summary>
    /// 布阵界面里可拖动的上阵英雄: 松手时记下自己和松手处的物体, 通知 OnRelease(由布阵界面换位或下阵)
    /// </summary>
    public class UIDragDropRoleInFormation : UIDragDropItem
    {
        public static UIDragDropRoleInFormation Current { get; private set; }
        public static GameObject ReleaseSurface { get; private set; }

        public int Index;
        public bool cloneOnDrag;        // 拖的是复制品: 松手后原物留在原位
        public List<EventDelegate> OnRelease = new List<EventDelegate>();

        private Vector3 StartPosition_;

        protected override void OnDragDropStart()
        {
            base.OnDragDropStart();
            StartPosition_ = transform.localPosition;
        }

        protected override void OnDragDropRelease(GameObject surface)
        {
            base.OnDragDropRelease(surface);
            if (cloneOnDrag)
            {
                transform.localPosition = StartPosition_;
            }

            if (surface == null)
                return;

            Current = this;
            ReleaseSurface = surface;
            if (EventDelegate.IsValid(OnRelease))
            {
                EventDelegate.Execute(OnRelease);
            }
        }
    }
}
