/*
 * Drives the main strongest king screen. It shows best division, yesterday's rank, points, score,
 * wins and challenges, runs a countdown label, and hosts four sub-views that start hidden on every
 * show. On days other than Sunday it asks the server for last week's ranking and enables the fight
 * button. On Sunday it either requests the current groups or, if group data is present, redraws
 * the bracket and sets the fight button from whether the local player is in the current round.
 * Server replies arrive through StrongestKingSys events and are forwarded to the sub-views. As an
 * IFormationPanel, it opens formation from the fight button and decides afterwards whether to
 * start matchmaking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;
using proto;

/// <summary>
/// 最强王者界面
/// </summary>
public class StrongestKingPanel : UIPanelBehaviour ,IFormationPanel
{
    const int TIME_FRAGMENT_NUM = 5;//验证最后斗争开始前时间片段
    const int CompetitionTime = 7; //增加争霸时间对应提示翻译

    /// <summary>
    /// The shown code sets this in OnAwake and does not clear it.
    /// </summary>
    public static StrongestKingPanel Instance;

    private UIElements.UIBase RuleButton_;
    private UIElements.UIBase CloseButton_;
    private UIElements.UIBase ExchangeButton_;
    private UIElements.UIBase UpButton_;
    private UIElements.UIBase StoreButton_;
    private UIElements.UIBase FightButton_;

    private UISprite Division_;
    private UILabel BestDivision_;
    private UILabel YesterdayRank_;
    private UILabel StrongKingPoint_;
    private UILabel StrongKingScore_;
    private UILabel AllWinTimes_;
    private UILabel ChallengeTimes_;

    private GameObject RulePanel_;
    private UIElements.UIBase RuleCloseButton_;

    /// <summary>
    /// These two are added as components on their child objects in OnAwake, so each panel instance
    /// gets its own.
    /// </summary>
    public CompetitionProgress CompetitionProgressPanel_;
    public StrongestKingPage StrongestKingPage_;
    public StrongestKingRanking StrongKingRanking_;

    private StrongestKingAward StrongestKingAward_;

    private UILabel Time_;




    protected override void OnAwake()
    {
        Instance = this;

        RuleButton_ = new UIElements.UIBase(EventReceiver_.transform.Find("Main/RuleButton"));
        RuleButton_.SetClickTrigger(OnRuleButtonClick);

        CloseButton_ = new UIElements.UIBase(EventReceiver_.transform.Find("Main/CloseButton"));
        CloseButton_.SetClickTrigger(OnCloseButtonClick);

        ExchangeButton_ = new UIElements.UIBase(EventReceiver_.transform.Find("Main/ExchangeButton"));
        ExchangeButton_.SetClickTrigger(OnExchangeButtonClick);

        UpButton_ = new UIElements.UIBase(EventReceiver_.transform.Find("Main/UpButton"));
        UpButton_.SetClickTrigger(OnUpButtonClick);

        StoreButton_ = new UIElements.UIBase(EventReceiver_.transform.Find("Main/StoreButton"));
        StoreButton_.SetClickTrigger(OnStoreButtonClick);
        // The quest button is bound inline and not kept in a field, because nothing else toggles
        // it.
        new UIElements.UIBase(EventReceiver_.transform.Find("Main/QuestButton")).SetClickTrigger(() => UIManager.ShowPanel<StrongestKingQuestPanel>());

        FightButton_ = new UIElements.UIBase(EventReceiver_.transform.Find("Main/FightButton"));
        FightButton_.SetClickTrigger(OnFightButtonClick);

        Division_ = EventReceiver_.transform.Find("Main/Information/Division").GetComponent<UISprite>();
        BestDivision_ = EventReceiver_.transform.Find("Main/Information/BestDivision").GetComponent<UILabel>();
        YesterdayRank_ = EventReceiver_.transform.Find("Main/Information/YesterdayRank").GetComponent<UILabel>();
        StrongKingPoint_ = EventReceiver_.transform.Find("Main/Information/StrongKingPoint").GetComponent<UILabel>();
        StrongKingScore_ = EventReceiver_.transform.Find("Main/Information/StrongKingScore").GetComponent<UILabel>();
        AllWinTimes_ = EventReceiver_.transform.Find("Main/Information/AllWinTimes").GetComponent<UILabel>();
        ChallengeTimes_ = EventReceiver_.transform.Find("Main/Information/ChallengeTimes").GetComponent<UILabel>();

        RulePanel_ = EventReceiver_.transform.Find("Rule").gameObject;
        // The OK button and the background both close the rule panel. The field keeps only the
        // last wrapper created, the background one.
        RuleCloseButton_ = new UIElements.UIBase(RulePanel_.transform.Find("OK"));
        RuleCloseButton_.SetClickTrigger(OnRuleCloseButtonClick);
        RuleCloseButton_ = new UIElements.UIBase(RulePanel_.transform.Find("Background"));
        RuleCloseButton_.SetClickTrigger(OnRuleCloseButtonClick);
       
        Time_ = EventReceiver_.transform.Find("Main/Time").GetComponent<UILabel>();

        CompetitionProgressPanel_ = EventReceiver_.transform.Find("CompetitionProgress").gameObject.AddComponent<CompetitionProgress>();
        StrongestKingPage_ = EventReceiver_.transform.Find("StrongestKingPage").gameObject.AddComponent<StrongestKingPage>();
        // Ranking and award are plain classes wrapping their root transforms, not components, so
        // their visibility is set through their own SetActive.
        StrongKingRanking_ = new StrongestKingRanking(EventReceiver_.transform.Find("Ranking"));
        StrongestKingAward_ = new StrongestKingAward(EventReceiver_.transform.Find("Award"));
    }

    protected override void OnShow(params object[] args)
    {
        // Every sub-view is hidden on each show, so only the main information is visible until a
        // reply or a click opens one. The countdown label is re-enabled because UpdateTime hides
        // it once no next round is known.
        RulePanel_.SetActive(false);
        CompetitionProgressPanel_.SetActive(false);
        StrongestKingPage_.SetActive(false);
        StrongKingRanking_.SetActive(false);
        StrongestKingAward_.SetActive(false);
        Time_.gameObject.SetActive(true);

        SetInformation();

        // Weekdays other than Sunday request last week's ranking; the OnPlayRecordLastWeek reply
        // fills and shows StrongestKingPage. Sunday is handled as the competition day and uses the
        // group bracket instead.
        if (Global.GetServerTime().DayOfWeek != DayOfWeek.Sunday)
        {
            StrongestKingSys.SendSKingRank((int)SKingOp.GetLastWeekRank,StrongestKingSys.Name,StrongestKingSys.time);
            CompetitionProgressPanel_.SetActive(false);
            FightButton_.SetActive(true);
        }
        else
        { 
            // Without GroupA the bracket cannot be drawn. The groups are requested and the fight
            // button stays hidden until the OnUpdatePlayRecordThisWeek handler runs RefreshButton.
            if(StrongestKingSys.GroupA == null)
            {
               StrongestKingSys.SendSKingRank((int)SKingOp.GetCurrentGroup,StrongestKingSys.Name,StrongestKingSys.time);
               FightButton_.SetActive(false);
            }
            else
            {
                CompetitionProgressPanel_.SetInformation();
                RefreshButton();
            }
            StrongestKingPage_.SetActive(false);

        }
        // Started by name so OnCloseButtonClick can stop it by the same name. The loop also ends
        // by itself once the label becomes inactive.
        StartCoroutine("UpdateTime");
    }

    protected override void OnRegEvent()
    {
        // Each handler only forwards to the sub-view that owns the data. Registration lasts from
        // OnRegEvent until OnUnregEvent.
        StrongestKingSys.OnRankGetList += OnUpdateThirtyTwoToSixteenPlayers;
        StrongestKingSys.OnPlayRecordLastWeek += OnStrongestPageSetInformation;
        StrongestKingSys.OnUpdatePlayRecordThisWeek += OnUpdatePlayRecordThisWeek;
    }

    protected override void OnUnregEvent()
    {
        StrongestKingSys.OnRankGetList -= OnUpdateThirtyTwoToSixteenPlayers;
        StrongestKingSys.OnPlayRecordLastWeek -= OnStrongestPageSetInformation;
        StrongestKingSys.OnUpdatePlayRecordThisWeek -= OnUpdatePlayRecordThisWeek;
    }

    //StrongestKingRanking
    private void OnUpdateThirtyTwoToSixteenPlayers()
    {
        StrongKingRanking_.OnUpdateThirtyTwoToSixteenPlayers();
    }

    //StrongestKingPage
    private void OnStrongestPageSetInformation()
    {
        StrongestKingPage_.SetInformation();
    }

    private void OnUpdatePlayRecordThisWeek()
    {
        CompetitionProgressPanel_.SetInformation();
        RefreshButton();
    }

    protected override void OnReShow()
    {
        // Requests the current groups before rerunning OnShow. On Sunday with GroupA still null,
        // OnShow sends the same request once more.
        StrongestKingSys.SendSKingRank((int)SKingOp.GetCurrentGroup, StrongestKingSys.Name, StrongestKingSys.time);
        OnShow();
    }

    private void SetInformation()
    {
        //最高段位
        if (StrongestKingSys.BestRank == 0)
        {
            // A BestRank of 0 means no division yet, so the panel shows a fixed notice text and
            // the plain badge.
            BestDivision_.text = Global.GetSysNotice(500151);
            Global.SetSprite(Division_, "icon_Badge", true);
        }
        else
        {
            // The name comes from the type_battle reference for the best rank. Its id selects one
            // of six badges, from icon_Badge_6 for GroupD to icon_Badge_1 for Banzhu. Any other id
            // leaves the sprite unchanged.
            proto.SKingRankReference reference = GlobalConfig.GetSkingRankReference((int)proto.eSKingType.type_battle, StrongestKingSys.BestRank);
            BestDivision_.text = reference.name;


            switch (reference.id)
            {
                case (int)proto.eSKingType.GroupD:
                    Global.SetSprite(Division_, "icon_Badge_6", true);
                    break;
                case (int)proto.eSKingType.GroupC:
                    Global.SetSprite(Division_, "icon_Badge_5", true);
                    break;
                case (int)proto.eSKingType.GroupB:
                    Global.SetSprite(Division_, "icon_Badge_4", true);
                    break;
                case (int)proto.eSKingType.GroupA:
                    Global.SetSprite(Division_, "icon_Badge_3", true);
                    break;
                case (int)proto.eSKingType.MvpThree:
                    Global.SetSprite(Division_, "icon_Badge_2", true);
                    break;
                case (int)proto.eSKingType.Banzhu:
                    Global.SetSprite(Division_, "icon_Badge_1", true);
                    break;
            }
        }

        //昨日排行
        if (StrongestKingSys.YesterdayRank == 0)
        {
            YesterdayRank_.text = Global.GetSysNotice(500255);
        }
        else
        {
            // Number plus suffix notice: rank 12 prints "12" followed by the text of notice
            // 500251.
            YesterdayRank_.text = StrongestKingSys.YesterdayRank + Global.GetSysNotice(500251);
        }

        //争霸点装
        StrongKingPoint_.text = StrongestKingSys.Points.ToString();

        //争霸积分
        StrongKingScore_.text = StrongestKingSys.Score.ToString();

        //获得胜利次数
        AllWinTimes_.text = StrongestKingSys.WinTimes + "/" + StrongestKingSys.AllTimes;

        //已用挑战次数
        DateTime now = Global.GetServerTime();
        if (now.DayOfWeek != DayOfWeek.Sunday)//带斗争
        {
            // Remaining challenges out of three. With Times = 1 used, the label shows "2/3".
            ChallengeTimes_.text = (3 - StrongestKingSys.Times) + "/3";

        }
        else//争霸中
        {
            // On Sunday the count is shown as 0/3 no matter how many challenges were used.
            ChallengeTimes_.text = 0 + "/3";

        }
    }

    /// <summary>
    /// Rewrites the label once per frame, yielding before each update. It shows a fixed text while
    /// fighting; otherwise it shows a days/hours/minutes/seconds countdown to the next start. The
    /// countdown is red under 300 seconds and a fixed RGB colour otherwise. For example, 0 d 0 h 4
    /// m 59 s is 299 seconds, so it shows red.
    /// </summary>
    private IEnumerator UpdateTime()
    {

        // The coroutine ends once the label is destroyed or hidden, including when the last branch
        // below hides it.
        while (Time_ != null && Time_.isActiveAndEnabled)
        {
            yield return null;
            StrongestKingSys.NowTimeStatus timeStatus = StrongestKingSys.GetNowTimeStatus();
            TimeSpan spanTime = StrongestKingSys.GetSpanTime(StrongestKingSys.SpanTimeType.ToBegin);
            if (timeStatus == StrongestKingSys.NowTimeStatus.Fighting)
            {
                Time_.text = Global.GetSysNotice(500256);
            }
            else if (spanTime != TimeSpan.Zero)
            {
                Time_.text = spanTime.Days + Global.GetSysNotice(500257) + spanTime.Hours + Global.GetSysNotice(500258) + spanTime.Minutes + Global.GetSysNotice(500259) + spanTime.Seconds + Global.GetSysNotice(500260);
                if (spanTime.TotalSeconds < 60 * 5)
                {
                    Time_.color = FontColor.Red;
                }
                else
                {
                    Time_.color = new Color(211f / 255f, 189f / 255f, 130f / 255f, 255f / 255f);
                }
            }
            else if (StrongestKingSys.time != 0)   // 服务器回应前不知下一轮的时间
            {
                // Reached only when the span is zero and time is non-zero. While time is still 0
                // the label is left as it is. Hiding the label here also ends this loop at its
                // next check.
                Time_.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Shows the fight button only if the local player's name is player1 or player2 in a match of
    /// the current Process stage. Stages 1 and 2 scan the first- and second-round lists of all four
    /// groups. Stage 3 checks each group's single third-round match. Stage 4 scans the four-to-two
    /// records and stage 5 checks the final. Any other value leaves the button hidden. Groups A to
    /// D are read without a null check for stages 1 to 3. For example, Process 2 with the player in
    /// GroupC's second round gives true.
    /// </summary>
    public void RefreshButton()
    {
        bool haveInMatch = false;
        switch (StrongestKingSys.Process)
        {
            case 1:
                // Each break leaves only that group's loop. Later groups are still scanned, but
                // nothing resets the flag to false.
                for (int i = 0; i < StrongestKingSys.GroupA.firstround_size(); i++)
                {
                    if (PlayerSys.GetName() == StrongestKingSys.GroupA.firstround(i).player1.name ||
                        PlayerSys.GetName() == StrongestKingSys.GroupA.firstround(i).player2.name)
                    {
                        haveInMatch = true;
                        break;
                    }
                }
                for (int i = 0; i < StrongestKingSys.GroupB.firstround_size(); i++)
                {
                    if (PlayerSys.GetName() == StrongestKingSys.GroupB.firstround(i).player1.name ||
                        PlayerSys.GetName() == StrongestKingSys.GroupB.firstround(i).player2.name)
                    {
                        haveInMatch = true;
                        break;
                    }
                }
                for (int i = 0; i < StrongestKingSys.GroupC.firstround_size(); i++)
                {
                    if (PlayerSys.GetName() == StrongestKingSys.GroupC.firstround(i).player1.name ||
                        PlayerSys.GetName() == StrongestKingSys.GroupC.firstround(i).player2.name)
                    {
                        haveInMatch = true;
                        break;
                    }
                }
                for (int i = 0; i < StrongestKingSys.GroupD.firstround_size(); i++)
                {
                    if (PlayerSys.GetName() == StrongestKingSys.GroupD.firstround(i).player1.name ||
                        PlayerSys.GetName() == StrongestKingSys.GroupD.firstround(i).player2.name)
                    {
                        haveInMatch = true;
                        break;
                    }
                }
                break;
            case 2:
                for (int i = 0; i < StrongestKingSys.GroupA.secondround_size(); i++)
                {
                    if (PlayerSys.GetName() == StrongestKingSys.GroupA.secondround(i).player1.name ||
                        PlayerSys.GetName() == StrongestKingSys.GroupA.secondround(i).player2.name)
                    {
                        haveInMatch = true;
                        break;
                    }
                }
                for (int i = 0; i < StrongestKingSys.GroupB.secondround_size(); i++)
                {
                    if (PlayerSys.GetName() == StrongestKingSys.GroupB.secondround(i).player1.name ||
                        PlayerSys.GetName() == StrongestKingSys.GroupB.secondround(i).player2.name)
                    {
                        haveInMatch = true;
                        break;
                    }
                }
                for (int i = 0; i < StrongestKingSys.GroupC.secondround_size(); i++)
                {
                    if (PlayerSys.GetName() == StrongestKingSys.GroupC.secondround(i).player1.name ||
                        PlayerSys.GetName() == StrongestKingSys.GroupC.secondround(i).player2.name)
                    {
                        haveInMatch = true;
                        break;
                    }
                }
                for (int i = 0; i < StrongestKingSys.GroupD.secondround_size(); i++)
                {
                    if (PlayerSys.GetName() == StrongestKingSys.GroupD.secondround(i).player1.name ||
                        PlayerSys.GetName() == StrongestKingSys.GroupD.secondround(i).player2.name)
                    {
                        haveInMatch = true;
                        break;
                    }
                }
                break;
            case 3:
                if (PlayerSys.GetName() == StrongestKingSys.GroupA.thirdround.player1.name || 
                    PlayerSys.GetName() == StrongestKingSys.GroupA.thirdround.player2.name)
                {
                    haveInMatch = true;
                }
                else if (PlayerSys.GetName() == StrongestKingSys.GroupB.thirdround.player1.name || 
                    PlayerSys.GetName() == StrongestKingSys.GroupB.thirdround.player2.name)
                {
                    haveInMatch = true;
                }
                else if (PlayerSys.GetName() == StrongestKingSys.GroupC.thirdround.player1.name || 
                    PlayerSys.GetName() == StrongestKingSys.GroupC.thirdround.player2.name)
                {
                    haveInMatch = true;
                }
                else if (PlayerSys.GetName() == StrongestKingSys.GroupD.thirdround.player1.name || 
                    PlayerSys.GetName() == StrongestKingSys.GroupD.thirdround.player2.name)
                {
                    haveInMatch = true;
                }
                break;
            case 4:
                for (int i = 0; i < StrongestKingSys.Records4to2.Count; i++)
                {
                    if (PlayerSys.GetName() == StrongestKingSys.Records4to2[i].player1.name || 
                        PlayerSys.GetName() == StrongestKingSys.Records4to2[i].player2.name)
                    {
                        haveInMatch = true;
                        break;
                    }
                }
                break;
            case 5:
                if (PlayerSys.GetName() == StrongestKingSys.Records2to1.player1.name || 
                    PlayerSys.GetName() == StrongestKingSys.Records2to1.player2.name)
                {
                    haveInMatch = true;
                }
                break;
        }

        FightButton_.SetActive(haveInMatch);
    }

    //规则界面打开
    private void OnRuleButtonClick()
    {
        RulePanel_.SetActive(true);
    }

    private void OnRuleCloseButtonClick()
    {
        RulePanel_.SetActive(false);
    }

    //争霸界面关闭
    private void OnCloseButtonClick()
    {
        // Closing is refused while PVP matchmaking is running. Otherwise the countdown stops, the
        // panel closes and the PVP session is logged out, in that order.
        if (!PVPManager.Instance.IsMatching)
        {
            StopCoroutine("UpdateTime");
            UIManager.ClosePanel<StrongestKingPanel>();
            PVPManager.Instance.LoginOutPVP();
        }
    }
 
    private void OnExchangeButtonClick()
    {
        StrongestKingAward_.SetInformation();
    }

    private void OnUpButtonClick()
    {
        StrongKingRanking_.SetInformation();
    }

    private void OnStoreButtonClick()
    {
        UIManager.ShowPanel<StrongestKingStorePanel>();
    }

    private void OnFightButtonClick()
    {
        // Passes this panel as the IFormationPanel, so the formation screen calls back into the
        // members below.
        UIManager.ShowPanel<FormationPanel>(this);
    }

    #region FormationPanel IFormationPanel

    public void CloseFormationPanel()
    {
        UIManager.ClosePanel<FormationPanel>();
    }

    public ClientRole[] GetRoles()
    {
        // Builds a new array from the shared role collection on each call.
        return StrongestKingSys.AllRoles.ToArray();
    }

    public Team GetEnemies()
    {
        // This mode supplies no preset enemy team.
        return null;
    }

    public void SetBattleIndex(int roleindex, int battleindex)
    {
        // Stores the role's slot under the StrongestKing battle type in PlayerSys.
        PlayerSys.SetBattleIndex((int)BattleType.StrongestKing, roleindex, battleindex);
    }

    public void SetBattleIndexAll(List<ClientRole> roles)
    {

    }

    public void OnFormationFinished(bool ok)
    {
        // With ok on a day other than Sunday, a match starts only inside the open-time window and
        // with fewer than three challenges used, the same limit shown as x/3. Outside the window,
        // the panel lists the configured open periods instead. On Sunday a match starts only
        // during the Fighting status. Each started match records Strongest as the last window
        // type.
        if (ok)
        {
            if (Global.GetServerTime().DayOfWeek != DayOfWeek.Sunday)
            {
                if (Global.IsOpenStrongest())
                {
                    if (StrongestKingSys.Times < 3)
                    {
                        StrongestKingSys.SendStartMatch();
                        Global.gLastWindType = LastWindowType.Strongest;
                    }
                    else
                    {
                        Global.Instance.SetNotice(Global.GetSysNotice((int)NoticeID.Times_up));
                    }
                }
                else
                {
                    List<OpenTimeReference> reference = GlobalConfig.GetOpenTimeReferencesByType((int)SystemType.skingvs);
                    // Uses the first two configured periods when more than one exists; otherwise
                    // it uses only the first.
                    if (reference.Count > 1)
                    {
                        Global.Instance.SetNotice(string.Format(Global.GetSysNotice(500254), reference[0].starttime, reference[0].endtime, reference[1].starttime, reference[1].endtime));
                    }
                    else
                    {
                        Global.Instance.SetNotice(string.Format(Global.GetSysNotice(500253), reference[0].starttime, reference[0].endtime));
                    }
                }
            }
            else
            {

                if (StrongestKingSys.GetNowTimeStatus() == StrongestKingSys.NowTimeStatus.Fighting)
                {
                    StrongestKingSys.SendStartMatch();
                    Global.gLastWindType = LastWindowType.Strongest;
                }
                else
                {
                    Global.Instance.SetNotice(Global.GetSysNotice((int)NoticeID.IN_postponing));
                }
            }

        }
        else
        {
            // On cancel, the formation screen closes directly on days other than Sunday or after
            // the open time. Within 60 seconds of the start it shows a notice through
            // SetStrongestKingFormationPanelLeave instead of closing. For example, 45 seconds left
            // gives the notice and 2 minutes left closes the screen.
            StrongestKingSys.NowTimeStatus status = StrongestKingSys.GetNowTimeStatus();
            if (status == StrongestKingSys.NowTimeStatus.NotSunday || status == StrongestKingSys.NowTimeStatus.OverOpenTime)
            {
                UIManager.ClosePanel<FormationPanel>();
            }
            else
            {
                TimeSpan spanTime = StrongestKingSys.GetSpanTime(StrongestKingSys.SpanTimeType.ToBegin);
                if (spanTime.TotalSeconds <= 60)
                {
                    UINotice.Instance.SetStrongestKingFormationPanelLeave(Global.GetSysNotice((int)NoticeID.preparing), UIWidget.Pivot.Left);
                }
                else
                {
                    UIManager.ClosePanel<FormationPanel>();
                }
            }
        }
    }

    public bool Dead(ClientRole role)
    {
        // No role is ever reported dead in this mode.
        return false;
    }

    public bool Battle(ClientRole role)
    {
        // A role counts as in battle according to its own IsOnBattle.
        return role.IsOnBattle();
    }

    public bool ShowBar()
    {
        return false;
    }

    public BattleType GetBattleType()
    {
        return BattleType.StrongestKing;
    }

    public proto.MapReference MapReference()
    {
        // No map or section reference is supplied for this mode; both return null.
        return null;
    }

    public proto.SectionReference SectionReference()
    {
        return null;
    }

    public bool ShowFightText()
    {
        return false;
    }

    #endregion

}
