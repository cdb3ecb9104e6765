using System.Collections.Generic;
using UnityEngine;
using UIElements;
using proto;

/// <summary>
/// 邮件: 左边邮件列表(UIMail), 点一封打开详情并标为已读; 有附件时领取, 没有时删除
/// </summary>
public class MailPanel : UIPanelBehaviour
{
    public static MailPanel Instance { get; private set; }

    /// <summary>
    /// 当前打开的邮件(领取附件后的奖励提示显示它的内容)
    /// </summary>
    public Mail Mail { get; private set; }

    private UIGrid Grid_;
    private GameObject Empty_;
    private GameObject Detail_;
    private UIMail DetailMail_;
    private UILabel Content_;
    private UIBase GetButton_;
    private UIBase DeleteButton_;
    private readonly List<Mail> Mails_ = new List<Mail>();

    protected override void OnAwake()
    {
        Instance = this;

        Transform tran = EventReceiver_.transform;
        Grid_ = tran.FindChild("List/Grid").GetComponent<UIGrid>();
        Empty_ = tran.FindChild("Empty").gameObject;

        Detail_ = tran.FindChild("Detail").gameObject;
        DetailMail_ = new UIMail(Detail_.transform.FindChild("Mail"));
        Content_ = Detail_.transform.FindChild("Content").GetComponent<UILabel>();
        GetButton_ = new UIBase(Detail_.transform.FindChild("GetButton"));
        GetButton_.SetClickTrigger(OnGetClick);
        DeleteButton_ = new UIBase(Detail_.transform.FindChild("DeleteButton"));
        DeleteButton_.SetClickTrigger(OnDeleteClick);

        UIBase button = new UIBase(tran.FindChild("CloseButton"));
        button.SetClickTrigger(OnCloseClick);
    }

    protected override void OnShow(params object[] args)
    {
        Mail = null;
        Detail_.SetActive(false);
        ShowList();
    }

    protected override void OnReShow()
    {
        ShowList();
    }

    protected override void OnRegEvent()
    {
        PlayerSys.EventUpdateMail += PlayerSys_EventUpdateMail;
    }

    protected override void OnUnregEvent()
    {
        PlayerSys.EventUpdateMail -= PlayerSys_EventUpdateMail;
    }

    private void ShowList()
    {
        Mails_.Clear();
        Mails_.AddRange(PlayerSys.GetMails().Values);
        // 未读在前, 新的在前
        Mails_.Sort(delegate(Mail m1, Mail m2)
        {
            if (m1.read != m2.read)
            {
                return m1.read ? 1 : -1;
            }
            return m2.id.CompareTo(m1.id);
        });

        Global.ClearChild(Grid_.gameObject);
        GameObject template = Global.GetUITemplate("MailListItem");
        for (int i = 0; i < Mails_.Count; i++)
        {
            GameObject go = NGUITools.AddChild(Grid_.gameObject, template);
            go.name = i.ToString();
            UIMail item = new UIMail(go.transform);
            item.SetIndex(i);
            item.SetMail(Mails_[i], i < Mails_.Count - 1);
            EventDelegate.Add(item.OnMailClick, OnMailClick);
        }
        Grid_.Reposition();
        Empty_.SetActive(Mails_.Count == 0);
    }

    private void ShowDetail()
    {
        Detail_.SetActive(true);
        DetailMail_.SetMail(Mail, false);
        Content_.text = Mail.content;
        bool hasAttach = Mail.attach != null && Mail.attach.gift_size() > 0;
        GetButton_.SetActive(hasAttach);
        DeleteButton_.SetActive(!hasAttach);
    }

    private void OnMailClick()
    {
        Mail = Mails_[UIMail.Current.Index];
        ShowDetail();
        if (!Mail.read)
        {
            PlayerSys.OperateMail(C2SMail.OperateType.SetRead, Mail.id);
        }
    }

    private void OnGetClick()
    {
        PlayerSys.OperateMail(C2SMail.OperateType.GetAttaches, Mail.id);
    }

    private void OnDeleteClick()
    {
        PlayerSys.OperateMail(C2SMail.OperateType.Delete, Mail.id);
    }

    private void PlayerSys_EventUpdateMail(S2CMail.UpdateType type, int mailId)
    {
        if (Mail != null && mailId == Mail.id)
        {
            if (type == S2CMail.UpdateType.Delete)
            {
                Mail = null;
                Detail_.SetActive(false);
            }
            else
            {
                ShowDetail();
            }
        }
        ShowList();
    }

    private void OnCloseClick()
    {
        UIManager.ClosePanel<MailPanel>();
    }
}
