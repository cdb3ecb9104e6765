/*
 * Shows the public notice popup. Awake binds the head and content labels and the OK trigger,
 * publishes Instance and calls Show at once. Show hides the popup again when PlayerSys has no
 * notice. Pressing OK hides the popup and opens either the sign-in activity or, on the first
 * dismissal only, the city novice check.
 */
using System;
using System.Collections.Generic;
using UIElements;
using UnityEngine;
public class PublicNotice : MonoBehaviour
{
    public static PublicNotice Instance
    {
        get;
        private set;
    }
    UILabel mHeadLabel;
    UILabel mContentList;

    /// <summary>
    /// Set in Awake and cleared only in the novice-check branch of OnOkClick, so that check runs at
    /// most once per instance.
    /// </summary>
    bool IsFirstShow;
    void Awake()
    {
        Instance = this;
        mHeadLabel = transform.FindChild("Head").GetComponent<UILabel>();
        mContentList = transform.FindChild("Content/List/Label").GetComponent<UILabel>();
        new UIBase(transform.FindChild("Ok")).SetClickTrigger(OnOkClick);
        IsFirstShow = true;
        Show();
    }

    public void Show()
    {
        // The object is activated first and hidden again when no notice is stored, so Show can be
        // called while the popup is inactive.
        gameObject.SetActive(true);
        proto.S2CNotice msg = PlayerSys.GetPublicNotice();
        if (msg == null)
        {
            gameObject.SetActive(false);
            return;
        }
        mHeadLabel.text = msg.head;
        mContentList.text = msg.text;
    }

    void OnOkClick()
    {
        gameObject.SetActive(false);
        DateTime now = Global.GetServerTime();
        DateTime nextTime = PlayerSys.GetNextTime(1);
        // A positive span means the server time has passed the stored next time. In that case the
        // sign-in activity opens and the novice check is skipped for this press.
        TimeSpan span = now - nextTime;
        if (span.TotalDays > 0)
        {
            UIManager.ShowPanel<ActivityPanel>(ActivityPanel.ActivityPanelType.Activity_SignIn);
        }
        else if (IsFirstShow)
        {
            UICityManager.Instance.CheckNovice();
            IsFirstShow = false;
        }
    }
}
