/*
 * Shows last week's top four strongest king players and a worship button. While the page is
 * enabled it listens for the worship reward and hides the button when that reward arrives.
 * SetInformation fills the four slots, which Awake builds from Players/0 to Players/3, and then
 * decides whether worship is offered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using proto;
public class StrongestKingPage : MonoBehaviour
{
    private const int MAX_STRONGES_TKING_PLYERS = 4;
    private Transform Root_;
    private UIElements.UIBase Worship_;
    private List<UIStrongestKingPlayer> StrongestKingPlayer;

    public void Awake()
    {
        Root_ = transform;

        Worship_ = new UIElements.UIBase(Root_.Find("Worship"));
        Worship_.SetClickTrigger(OnWorshipClick);

        StrongestKingPlayer = new List<UIStrongestKingPlayer>();
        for (int i = 0; i < MAX_STRONGES_TKING_PLYERS; i++)
        {
            StrongestKingPlayer.Add(new UIStrongestKingPlayer(Root_.Find("Players/" + i), 1));
        }
    }

    public void OnEnable()
    {
        StrongestKingSys.OnGetWorshipAward += OnGetWorshipAward;
    }

    public void OnDisable()
    {
        StrongestKingSys.OnGetWorshipAward -= OnGetWorshipAward;
    }

    public void SetInformation()
    {
        for (int i = 0; i < MAX_STRONGES_TKING_PLYERS; i++)
        {
            // Rank keys start at 1, so slot i reads key i + 1. A missing rank gets a placeholder
            // name and a hidden head icon, and the slot is still shown.
            if (StrongestKingSys.LastWeekSKingRecords.ContainsKey(i + 1))
            {
                SKingRecord record = StrongestKingSys.LastWeekSKingRecords[i + 1];
                StrongestKingPlayer[i].SetPlayer(record.name, Global.GetHeadIconNameById(record.hid));
            }
            else
            {
                StrongestKingPlayer[i].SetName(Global.GetSysNotice(400124));
                StrongestKingPlayer[i].SetHeadActive(false);
                StrongestKingPlayer[i].SetActive(true);

            }
        }

        DateTime now = Global.GetServerTime();
        DateTime stopChatTime = PlayerSys.GetNextTime((int)eSystemTime.notice_end);
        // Worship shows only when at least one record exists and the server time is at or past the
        // notice_end time. For example, a span of -0.5 days, meaning before that time, hides it.
        TimeSpan spanTime = now - stopChatTime;
        if (StrongestKingSys.LastWeekSKingRecords.Count == 0 || spanTime.TotalDays < 0)
        {
            Worship_.SetActive(false);
        }
        else
        {
            Worship_.SetActive(true);
        }
        SetActive(true);
    }

    private void OnWorshipClick()
    {
        StrongestKingSys.SendSKingRank((int)proto.SKingOp.Worship, StrongestKingSys.Name, StrongestKingSys.time);
    }

    private void OnGetWorshipAward()
    {
        Worship_.SetActive(false);
    }

    public void SetActive(bool active)
    {
        Root_.gameObject.SetActive(active);
    }
}
