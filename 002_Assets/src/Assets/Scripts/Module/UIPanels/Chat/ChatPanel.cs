/*
 * Runs the chat window: it keeps one live instance, rebuilds a scrolling list of messages from
 * ChatSys whenever a channel tab is picked, appends messages that arrive while it is open, and
 * sends typed text back through ChatSys. The tabs map to channels 1, 3 and 2, and channel 0
 * (system) messages appear under every tab. Clicking a chat icon in a list item calls back into
 * OnClickChatIcon, which opens a sender popup; its chat button picks that sender as the private
 * receiver and switches to the private tab. The subscription to ChatSys.EventUpdateChat is added
 * in OnAwake and removed in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using proto;
using G9;

public class ChatPanel : UIPanelBehaviour
{
    /// <summary>
    /// Set in OnAwake so list items and other panels can reach the panel without a lookup.
    /// </summary>
    public static ChatPanel Instance { get; private set; }
    UIScrollView ScrollView_;
    UITable Table_;
    UIInput ChatInput_;
    UIInput PrivateInput_;
    UILabel PrivateReceiverName_;
    GameObject PrivateGo_;
    UISprite PrivateIcon_;
    UILabel PrivateNameLabel_;
    UILabel PrivateGroupLabel_;
    /// <summary>
    /// Channel currently shown: 1, 2 or 3, chosen by the tab; SendChannel_ is copied from it on
    /// every tab change.
    /// </summary>
    int ReceiveChannel_ = 1;
    int SendChannel_ = 1;
    /// <summary>
    /// Name of the private chat target; empty means none chosen, which blocks private sends.
    /// </summary>
    string PrivateReceiver_ = string.Empty;
    int NowNum_ = 0;
    /// <summary>
    /// Indexed by channel number, not by tab order: slot 1 is Button1, slot 3 is Button2, slot 2 is
    /// Button3, and slot 0 is left null because system messages get no badge.
    /// </summary>
    GameObject[] NewChatNoticeList_ = new GameObject[4];
    /// <summary>
    /// Message whose icon was last clicked; OnSelectePrivateReceiver reads it, so the popup must
    /// have been opened through OnClickChatIcon first.
    /// </summary>
    S2CChat SelectedChat_ = null;

	protected override void OnAwake()
	{
        ChatPanel.Instance = this;
        Transform tf = EventReceiver_.transform.FindChild("Widget");
        ScrollView_ = tf.FindChild("ChatList").GetComponent<UIScrollView>();
        Table_ = ScrollView_.transform.GetChild(0).GetComponent<UITable>();

        Transform inputTf = tf.FindChild("Input");
        ChatInput_ = inputTf.FindChild("ChatInput").GetComponent<UIInput>();
        ChatInput_.characterLimit = 50;
        PrivateInput_ = inputTf.FindChild("PrivateInput").GetComponent<UIInput>();
        BoxCollider collider = PrivateInput_.GetComponent<BoxCollider>();
        collider.center = new Vector3(16, 1, 0);
        collider.size = new Vector3(405, 46, 1);
        UILabel label = inputTf.FindChild("PrivateInput/Text").GetComponent<UILabel>();
        label.width = 390;

        PrivateReceiverName_ = inputTf.FindChild("PrivateInput/Name").GetComponent<UILabel>();
        PrivateInput_.gameObject.SetActive(false);

        PrivateGo_ = tf.FindChild("PrivateNotice/Root").gameObject;
        Transform bgTf = PrivateGo_.transform.FindChild("Background");
        PrivateIcon_ = bgTf.FindChild("Icon").GetComponent<UISprite>();
        PrivateNameLabel_ = bgTf.FindChild("Name").GetComponent<UILabel>();
        PrivateGroupLabel_ = bgTf.FindChild("Group").GetComponent<UILabel>();
        UIElements.UIBase uiBase = new UIElements.UIBase(bgTf.FindChild("CloseButton"));
        uiBase.SetClickTrigger(OnClosePrivateInfo);
        uiBase = new UIElements.UIBase(bgTf.FindChild("ChatButton"));
        uiBase.SetClickTrigger(OnSelectePrivateReceiver);
        PrivateGo_.SetActive(false);

        Transform tabTf = tf.FindChild("Tab");
        UIToggle toggle = tabTf.FindChild("Button1").GetComponent<UIToggle>();
        EventDelegate.Add(toggle.onChange, OnToggle);
        NewChatNoticeList_[1] = tabTf.FindChild("Button1/Notice").gameObject;
        NewChatNoticeList_[1].SetActive(false);
        toggle = tabTf.FindChild("Button2").GetComponent<UIToggle>();
        EventDelegate.Add(toggle.onChange, OnToggle);
        NewChatNoticeList_[3] = tabTf.FindChild("Button2/Notice").gameObject;
        NewChatNoticeList_[3].SetActive(false);
        toggle = tabTf.FindChild("Button3").GetComponent<UIToggle>();
        EventDelegate.Add(toggle.onChange, OnToggle);
        NewChatNoticeList_[2] = tabTf.FindChild("Button3/Notice").gameObject;
        NewChatNoticeList_[2].SetActive(false);
        foreach (UIToggle tab in tabTf.GetComponentsInChildren<UIToggle>(true)) tab.group = 101; // 三个标签页同一组(预设里设的)

        uiBase = new UIElements.UIBase(tf.FindChild("CloseButton"));
        uiBase.SetClickTrigger(OnCloseClick);
        uiBase = new UIElements.UIBase(tf.FindChild("SendButton"));
        uiBase.SetClickTrigger(OnSendClick);

        StartCoroutine(ActiveBoxCollider());
        ChatSys.EventUpdateChat += ChatSys_EventUpdateChat;
	}

    void OnDestroy()
    {
        ChatSys.EventUpdateChat -= ChatSys_EventUpdateChat;

    }

	protected override void OnUpdate()
	{
	}

	protected override IEnumerator OnStart()
	{
        yield return StartCoroutine(ActiveBoxCollider());
	}

    protected override void OnBeginDestroy()
	{
	}
	
	protected override void OnShow(params object[] args)
	{
        UICityPanel.Instance.SetChatHintActive(false);
        // Simulating a click on Button1 makes every open start on channel 1 and rebuilds the list
        // through OnToggle.
        StartCoroutine(ActiveBoxCollider());
        EventReceiver_.transform.FindChild("Widget/Tab/Button1").SendMessage("OnClick");
	}

    protected override void OnReShow()
	{
        UICityPanel.Instance.SetChatHintActive(false);
	}

	protected override void OnClose()
	{
	}


    protected override void OnRegEvent()
    {
    }

    protected override void OnUnregEvent()
    {
    }

    void OnClosePrivateInfo()
    {
        PrivateGo_.SetActive(false);
    }

    void OnSelectePrivateReceiver()
    {
        PrivateGo_.SetActive(false);
        // Both checks run after the popup is hidden, so a rejected choice still closes it.
        if (SelectedChat_.sender == PlayerSys.GetName())
        {
            Global.Instance.SetSysNotice(723); // 您不能和自己私聊
            return;
        }
        if (SelectedChat_.channel == 0)
        {
            Global.Instance.SetSysNotice(725); // 系统不能私聊
            return;
        }
        PrivateReceiver_ = SelectedChat_.sender;
        ChatInput_.gameObject.SetActive(false);
        PrivateInput_.gameObject.SetActive(true);
        // Marking the private input as selected before the tab switch makes OnToggle keep this
        // input and the receiver name instead of clearing them.
        PrivateInput_.isSelected = true;
        PrivateReceiverName_.text = PrivateReceiver_;
        PrivateInput_.value = string.Empty;
        // 切换到私聊标签页
        EventReceiver_.transform.FindChild("Widget/Tab/Button3").SendMessage("OnClick");
    }

    void OnToggle()
    {
        // onChange fires for the tab being turned off as well as the one turned on; only the newly
        // active tab is handled.
        if (!enabled || UIToggle.current == null)
            return;
        UIToggle toggle = UIToggle.current;
        if (!toggle.value)
            return;
        // Reads the digit after "Button", e.g. "Button3" gives 3, the private tab.
        int tag = int.Parse(toggle.name.Substring(6));
        if (tag == 1)
        {
            ReceiveChannel_ = 1;
            PrivateReceiver_ = string.Empty;
            ChatInput_.value = string.Empty;
            ChatInput_.gameObject.SetActive(true);
            PrivateInput_.gameObject.SetActive(false);
        }
        else if (tag == 2)
        {
            ReceiveChannel_ = 3;
            PrivateReceiver_ = string.Empty;
            ChatInput_.value = string.Empty;
            ChatInput_.gameObject.SetActive(true);
            PrivateInput_.gameObject.SetActive(false);
        }
        else
        {
            ReceiveChannel_ = 2;
            // Arriving from a sender popup leaves the input focused, so the chosen receiver and
            // empty text stay; a plain tab click swaps inputs and clears the text.
            if (!PrivateInput_.isSelected)
            {
                ChatInput_.gameObject.SetActive(false);
                PrivateInput_.gameObject.SetActive(true);
                PrivateInput_.value = string.Empty;                
            }
            if (string.IsNullOrEmpty(PrivateReceiver_))
            {
                PrivateReceiverName_.text = Global.GetSysNotice(721);
            }
        }
        // Switching to a channel clears its new-message badge, using the same channel index as the
        // badge array.
        NewChatNoticeList_[ReceiveChannel_].SetActive(false);
        SendChannel_ = ReceiveChannel_;
        // The list is rebuilt from scratch from ChatSys's stored history for the channel, oldest
        // first, and UpdateChatList also lets channel 0 entries through.
        Global.ClearChild(Table_.gameObject);
        LinkedList<S2CChat> chatList = ChatSys.GetChatList(ReceiveChannel_);
        if (chatList == null)
            return;
        LinkedListNode<S2CChat> node = chatList.First;
        NowNum_ = 0;
        while (node != null)
        {
            UpdateChatList(node.Value);
            node = node.Next;
        }
        StartCoroutine(ActiveBoxCollider());
        StartCoroutine(ScrollToBottom(false));
    }

    void OnCloseClick()
    {
        UIManager.ClosePanel<ChatPanel>();
    }
    
    void OnSendClick()
    {
        if (SendChannel_ == 2)
        {
            if (string.IsNullOrEmpty(PrivateInput_.value))
                return;
            if (string.IsNullOrEmpty(PrivateReceiver_))
            {
                Global.Instance.SetSysNotice(722); // 私聊请点击玩家头像
                PrivateInput_.value = string.Empty;
                return;                
            }
            // The label holds notice text 721 when no receiver is chosen, so a send only goes out
            // when the label shows the chosen receiver's name.
            if (PrivateReceiver_ != PrivateReceiverName_.text)
                return;
            if (string.IsNullOrEmpty(PrivateInput_.value))
                return;
            ChatSys.SendChat(SendChannel_, PrivateInput_.value, PrivateReceiver_);
        }
        else
        {
            if (string.IsNullOrEmpty(ChatInput_.value))
                return;
            if (SendChannel_ == 3)
            {
                // Guild-channel text is not sent here; the method returns before the inputs are
                // cleared, so the typed text stays.
                ChatSys.CheckGuildChat();
                return;
            }
            ChatSys.SendChat(SendChannel_, ChatInput_.value, string.Empty);
        }
        ChatInput_.value = string.Empty;
        PrivateInput_.value = string.Empty;
    }

    #region EventReceiver
    private void ChatSys_EventUpdateChat(S2CChat msg)
    {
        // New messages are drawn only while the panel object is active; the city hint and badges
        // below are updated whether or not it is shown.
        if (gameObject.activeSelf)
        {
            UpdateChatList(msg);
            StartCoroutine(ScrollToBottom(true));
        }
        if (!EventReceiver_.activeSelf)
        {
            UICityPanel.Instance.SetChatHintActive(true);
        }
        // A message for a channel other than the one shown lights that channel's tab badge, e.g. a
        // channel 3 message while channel 1 is shown shows Button2's badge.
        if (msg.channel != ReceiveChannel_ && msg.channel != 0)
        {
            NewChatNoticeList_[(int)msg.channel].SetActive(true);
        }
    }
    #endregion

    #region private
    /// <summary>
    /// Resizes the full-screen back collider and turns it off for 0.2 s, so clicks in that window
    /// after opening or switching tabs do not reach it.
    /// </summary>
    IEnumerator ActiveBoxCollider()
    {
        BoxCollider collider = EventReceiver_.transform.FindChild("Widget/BackCollider").GetComponent<BoxCollider>();
        collider.center = new Vector3(0, 0, 8);
        collider.size = new Vector3(5000, 4000, -2);
        collider.enabled = false;
        yield return new WaitForSeconds(0.2f);
        collider.enabled = true;
    }

    /// <summary>
    /// Waits a frame before and after Reposition so the table's layout is updated before item
    /// counts and text lines are read.
    /// </summary>
    IEnumerator ScrollToBottom(bool bAdd)
    {
        ScrollView_.contentPivot = UIWidget.Pivot.TopLeft;
        yield return null;
        Table_.Reposition();
        yield return null;
        List<Transform> list = Table_.GetChildList();
        if (list == null)
        {
            ScrollView_.contentPivot = UIWidget.Pivot.TopLeft;
        }
        else if (list.Count < 5)
        {
            if (GetMaxLine(list) < 6)
            {
                ScrollView_.contentPivot = UIWidget.Pivot.TopLeft;
            }
            else
            {
                ScrollView_.contentPivot = UIWidget.Pivot.TopRight;
            }
        }
        else
        {
            ScrollView_.contentPivot = UIWidget.Pivot.BottomLeft;
        }
        yield return new WaitForSeconds(0.01f);
        ScrollView_.ResetPosition();
        Table_.Reposition();
    }

    /// <summary>
    /// Returns the total text lines of all items added together, not the largest single item.
    /// </summary>
    int GetMaxLine(List<Transform> list)
    {
        int lineCount = 0;
        for (int i=0; i<list.Count; i++)
        {
            Transform tf = list[i];
            lineCount += tf.GetComponent<ChatListItem>().GetTextLine();
        }
        return lineCount;
    }

    void AppendChatListItem(S2CChat msg)
    {
        // Messages sent by the local player use the right-hand template; any other sender, and
        // every system message, is passed as left.
        bool bLeft = msg.sender != PlayerSys.GetName();
        ++NowNum_;
        GameObject go = null;
        if (msg.channel != 0)
        {
            go = NGUITools.AddChild(Table_.gameObject, Global.GetUITemplate(bLeft ? "LeftChatContent" : "RightChatContent"));
        }
        else
        {
            go = NGUITools.AddChild(Table_.gameObject, Global.GetUITemplate("SystemChatContent"));
        }
        ChatListItem item = go.AddComponent<ChatListItem>();
        item.Set(bLeft, this, msg);
    }

    /// <summary>
    /// Only messages on the shown channel or on channel 0 are appended; other channels are dropped
    /// from the view but kept in ChatSys.
    /// </summary>
    private void UpdateChatList(S2CChat msg)
    {
        bool bPublicMsg = msg.channel == 0;
        bool bCurChannelMsg = msg.channel == ReceiveChannel_;
        if (bCurChannelMsg || bPublicMsg)
        {
            AppendChatListItem(msg);
        }
    }
    #endregion

    #region public
    public void OnClickChatIcon(S2CChat msg)
    {
        SelectedChat_ = msg;
        // If no role reference matches the hero id, the icon keeps whatever sprite was set last.
        RoleReference rr = GlobalConfig.GetRoleReference(msg.hid);
        if (rr != null)
        {
            Global.SetSprite(PrivateIcon_, rr.icon_res);
        }
        // A sender "Ann" at level 12 reads "[12]Ann"; level 0 or below shows the bare name.
        PrivateNameLabel_.text = msg.level > 0 ? "[" + msg.level + "]" : string.Empty;
        PrivateNameLabel_.text += msg.sender;
        PrivateGroupLabel_.text = msg.channel == 0 ? string.Empty : Global.GetSysNotice(724);
        PrivateGo_.SetActive(true);
    }

    #endregion
}
