using System.Collections.Generic;
using UnityEngine;

namespace UIElements
{
    /// <summary>
    /// 控件基类：包装一个界面节点，点击、按下、松开经 NGUI 的 UIEventTrigger 回调。
    /// 按钮的图片是子节点 Background 的 UISprite，文字是子节点 Label 的 UILabel。
    /// </summary>
    public class UIBase
    {
        // 最近一次触发事件的控件（回调里用它区分是哪一个）
        public static UIBase Current { get; private set; }

        public GameObject Root { get; private set; }

        public Transform RootTransform { get; private set; }

        public int Index { get; private set; }

        // 点击、按下、松开的回调列表（EventDelegate.Add 往里加），就是节点上 UIEventTrigger 的列表
        public List<EventDelegate> OnIconClick
        {
            get { return GetTriggerList(GetTrigger().onClick); }
        }

        public List<EventDelegate> OnIconPress
        {
            get { return GetTriggerList(GetTrigger().onPress); }
        }

        public List<EventDelegate> OnIconRelease
        {
            get { return GetTriggerList(GetTrigger().onRelease); }
        }

        protected BoxCollider BoxCollider
        {
            get { return Root.GetComponent<BoxCollider>(); }
        }

        public UIBase(Transform root)
        {
            RootTransform = root;
            Root = root.gameObject;
        }

        public void SetIndex(int index)
        {
            Index = index;
        }

        public void SetActive(bool active)
        {
            Root.SetActive(active);
        }

        public bool GetActiveSelf()
        {
            return Root.activeSelf;
        }

        public void SetLocalPosition(Vector3 position)
        {
            RootTransform.localPosition = position;
        }

        // 关掉碰撞体后按钮点不到
        public void SetBoxCollider(bool enabled)
        {
            BoxCollider.enabled = enabled;
        }

        public void SetSprite(string spriteName, bool bReset = false)
        {
            Global.SetSprite(RootTransform.FindChild("Background").GetComponent<UISprite>(), spriteName, bReset);
        }

        // 可用、不可用两种按钮图片
        public void SetButton(bool enabled, string enabledSprite, string disabledSprite)
        {
            SetSprite(enabled ? enabledSprite : disabledSprite);
        }

        public void SetLabel(string text)
        {
            GetLabel().text = text;
        }

        public void SetLabelColor(Color color)
        {
            GetLabel().color = color;
        }

        public void SetLabelEffectColor(Color color)
        {
            GetLabel().effectColor = color;
        }

        // 回调是追加的，同一个回调只加一次
        public void SetClickTrigger(EventDelegate.Callback callback)
        {
            AddTrigger(GetTrigger().onClick, callback);
        }

        public void SetPressTrigger(EventDelegate.Callback callback)
        {
            AddTrigger(GetTrigger().onPress, callback);
        }

        public void SetReleaseTrigger(EventDelegate.Callback callback)
        {
            AddTrigger(GetTrigger().onRelease, callback);
        }

        // 当前正在回调的事件是不是本控件发出的
        public bool IsCurrentEventTrigger()
        {
            return UIEventTrigger.current != null && UIEventTrigger.current.gameObject == Root;
        }

        private UILabel GetLabel()
        {
            return RootTransform.FindChild("Label").GetComponent<UILabel>();
        }

        private UIEventTrigger GetTrigger()
        {
            UIEventTrigger trigger = Root.GetComponent<UIEventTrigger>();
            if (trigger == null)
            {
                trigger = Root.AddComponent<UIEventTrigger>();
            }
            return trigger;
        }

        private void AddTrigger(List<EventDelegate> list, EventDelegate.Callback callback)
        {
            EventDelegate.Add(GetTriggerList(list), callback);
        }

        // 先记下 Current，再执行列表里后加的回调
        private List<EventDelegate> GetTriggerList(List<EventDelegate> list)
        {
            EventDelegate.Add(list, OnTrigger);
            return list;
        }

        private void OnTrigger()
        {
            Current = this;
        }
    }
}
