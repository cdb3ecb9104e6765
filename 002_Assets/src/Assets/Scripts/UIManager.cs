using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 界面管理器（UICityManager、UIDungeonManager 的基类）。Current 是当前场景的管理器。
/// 界面按类名加载 UI 预制体（Global.CreateUI），挂在管理器下面，加上同名脚本后打开；打开过的界面留着复用。
/// OpenedUIList 是打开的界面，最后一个在最上层：新界面打开时按 UIDisplayControl 的规则处理上一个
/// （没有配置时先隐藏，关掉新界面后再显示回来），第一个界面打开时收起底框（BasePanel），全部关掉后底框回来。
/// </summary>
public class UIManager : MonoBehaviour
{
    public static UIManager Current { get; protected set; }

    // 连续点击的最小间隔（秒）
    const float ClickInterval = 0.5f;
    static float LastClickTime_ = -ClickInterval;

    public Camera UICamera { get; private set; }

    protected UILabel FpsLabel_;
    protected List<GameObject> OpenedUIList = new List<GameObject>();

    private Dictionary<Type, UIPanelBehaviour> Panels_ = new Dictionary<Type, UIPanelBehaviour>();
    private int FpsFrames_ = 0;
    private float FpsTime_ = 0f;

    void Awake()
    {
        UICamera = GetComponentInChildren<Camera>();
        FpsLabel_ = transform.FindChild("FpsLabel").GetComponent<UILabel>();
        OnAwake();
    }

    void Update()
    {
        ++FpsFrames_;
        if (Time.realtimeSinceStartup - FpsTime_ >= 1f)
        {
            FpsLabel_.text = "FPS:" + FpsFrames_;
            FpsFrames_ = 0;
            FpsTime_ = Time.realtimeSinceStartup;
        }
        OnUpdate();
    }

    public virtual void OnAwake()
    {
    }

    public virtual void OnUpdate()
    {
    }

    public virtual void ButtonClick(string name)
    {
    }

    // 界面按钮共用的点击回调：按被点的物体名交给 ButtonClick
    public void OnButtonClick()
    {
        ButtonClick(UIEventTrigger.current.name);
    }

    public static void ShowPanel<T>(params object[] args) where T : UIPanelBehaviour
    {
        Current.OpenPanel(Current.GetPanel<T>(), args);
    }

    public static void ClosePanel<T>(bool bPlaySound = false) where T : UIPanelBehaviour
    {
        UIPanelBehaviour panel;
        if (Current.Panels_.TryGetValue(typeof(T), out panel) && panel != null)
        {
            Current.CloseOpenedPanel(panel, true);
        }
        if (bPlaySound)
        {
            Global.PlayUISound("close", Vector3.zero);
        }
    }

    // 切场景前关掉所有界面
    public static void ClearAllPanel()
    {
        if (Current == null)
        {
            return;
        }
        for (int i = Current.OpenedUIList.Count - 1; i >= 0; --i)
        {
            Current.CloseOpenedPanel(Current.OpenedUIList[i].GetComponent<UIPanelBehaviour>(), false);
        }
        Current.ReShowBasePanel();
    }

    public static int GetNowUINum()
    {
        return Current.OpenedUIList.Count;
    }

    public static string GetLastUIName()
    {
        List<GameObject> list = Current.OpenedUIList;
        return list.Count > 0 ? list[list.Count - 1].name : string.Empty;
    }

    // 防止连点重复发请求：离上次通过不到 ClickInterval 秒返回 false
    public static bool CheckTimeOut()
    {
        if (Time.realtimeSinceStartup - LastClickTime_ < ClickInterval)
        {
            return false;
        }
        LastClickTime_ = Time.realtimeSinceStartup;
        return true;
    }

    // 收起底框；底框自己决定是否响应（如聊天界面打开时不收）
    public void CloseBasePanel(string srcPanel)
    {
        transform.FindChild("BasePanel").SendMessage("ClosePanel", srcPanel, SendMessageOptions.DontRequireReceiver);
    }

    void ReShowBasePanel()
    {
        transform.FindChild("BasePanel").SendMessage("ReShowPanel", SendMessageOptions.DontRequireReceiver);
    }

    T GetPanel<T>() where T : UIPanelBehaviour
    {
        UIPanelBehaviour panel;
        if (!Panels_.TryGetValue(typeof(T), out panel) || panel == null)
        {
            GameObject go = Global.CreateUI(typeof(T).Name, gameObject);
            panel = go.GetComponent<T>();
            if (panel == null)
            {
                panel = go.AddComponent<T>();
            }
            Panels_[typeof(T)] = panel;
        }
        return (T)panel;
    }

    void OpenPanel(UIPanelBehaviour panel, object[] args)
    {
        GameObject go = panel.gameObject;
        OpenedUIList.Remove(go);
        if (OpenedUIList.Count > 0)
        {
            GameObject last = OpenedUIList[OpenedUIList.Count - 1];
            UIDisplayControl display = Global.GetUIDisplayControl(go.name);
            UIDisplayControl._CloseType closeType = UIDisplayControl._CloseType.HideAll;
            if (display != null && display.SrcNameList.Contains(last.name))
            {
                closeType = display.CloseType;
            }

            if (closeType == UIDisplayControl._CloseType.CloseLast)
            {
                CloseOpenedPanel(last.GetComponent<UIPanelBehaviour>(), false);
            }
            else if (closeType == UIDisplayControl._CloseType.HideAll)
            {
                foreach (GameObject opened in OpenedUIList)
                {
                    opened.GetComponent<UIPanelBehaviour>().SetActive(false);
                    opened.SetActive(false);
                }
            }
        }
        CloseBasePanel(go.name);

        OpenedUIList.Add(go);
        go.SetActive(true);
        StartCoroutine(panel.Show(args));
    }

    // 关闭界面；bReShow 时若关的是最上层，下面一层重新显示，没有界面了底框回来
    void CloseOpenedPanel(UIPanelBehaviour panel, bool bReShow)
    {
        GameObject go = panel.gameObject;
        int index = OpenedUIList.IndexOf(go);
        if (index < 0)
        {
            return;
        }
        OpenedUIList.RemoveAt(index);
        StartCoroutine(panel.Close());
        go.SetActive(false);

        if (!bReShow || index < OpenedUIList.Count)
        {
            return;
        }
        if (OpenedUIList.Count > 0)
        {
            GameObject top = OpenedUIList[OpenedUIList.Count - 1];
            top.SetActive(true);
            UIPanelBehaviour topPanel = top.GetComponent<UIPanelBehaviour>();
            topPanel.StartCoroutine(topPanel.ReShow());
        }
        else
        {
            ReShowBasePanel();
        }
    }
}
