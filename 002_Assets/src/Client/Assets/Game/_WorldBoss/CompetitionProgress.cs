/*
 * Shows a StrongestKingSys tournament bracket. Five tabs pick one of four eight-player groups
 * (0–3) or the four-player final stage (4), and the panel fills the player slots and lights the
 * result lines for each match. SetInformation is the entry point: it picks a group if none is
 * chosen, then calls ReFreshTabel. ReFreshTabel styles the tabs and calls RefreshInformation,
 * which fills names and then OnUpdatePlayRecordThisWeek draws results and the stage title.
 * NowGroup_ is the shared state: OnDisable resets it to -1 so the next SetInformation picks the
 * player's own group again. While the panel is enabled, a coroutine sends a rank request every ten
 * seconds.
 */
using System.Collections;
using System.Collections.Generic;
using proto;
using UIElements;
using UnityEngine;

public class CompetitionProgress : MonoBehaviour
{
    /// <summary>
    /// Five tabs: indices 0–3 are groups A–D and index 4 is the four-player final stage.
    /// </summary>
    private const int MAX_OCC_COUNT = 5;
    private const int MAX_8PLYER_COUNT = 8;
    private const int MAX_4PLYER_COUNT = 4;

    private UITab[] Tabs_ = new UITab[MAX_OCC_COUNT];
    private Transform Root_;
    /// <summary>
    /// Slots 2i and 2i+1 hold the two players of first-round match i. FourPlayers_ uses the same
    /// pairing for Records4to2.
    /// </summary>
    private UIStrongestKingPlayer[] EightPlayers_ = new UIStrongestKingPlayer[MAX_8PLYER_COUNT];
    private UIStrongestKingPlayer[] FourPlayers_ = new UIStrongestKingPlayer[MAX_4PLYER_COUNT];
    private UILabel Progress_;
    /// <summary>
    /// Selected tab index. -1 means not chosen yet; OnDisable sets it and initTab resolves it.
    /// Until the first disable it holds the default 0, so initTab leaves it as is.
    /// </summary>
    private int NowGroup_;
    public static CompetitionProgress instance;
    private GameObject EightPlayersGameObject__, FourPlayersGameObject_;

    /// <summary>
    /// LineXY are lit by second-round results over first-round slots X and Y. The Final lines show
    /// the two sides of the last match in each view.
    /// </summary>
    private GameObject Line01, Line23, Line45, Line67, Line8Final1, Line8Final2, Line4Final1, Line4Final2;

    /// <summary>
    /// One-shot flag set from outside: when true, the next SetInformation shows a battle-result
    /// notice, and ShowNotice then clears it.
    /// </summary>
    public bool ShowNotice_;

    public void Awake()
    {
        // Static handle to the most recently awakened instance.
        instance = this;
        Root_ = transform;
        Progress_ = Root_.Find("Progress").GetComponent<UILabel>();

        EightPlayersGameObject__ = Root_.Find("8Players").gameObject;
        FourPlayersGameObject_ = Root_.Find("4Players").gameObject;

        // Tab children are named 0–4 under Table. OnTabelClick parses that name back into the
        // group index, so the names must stay numeric.
        for (int i = 0; i < MAX_OCC_COUNT; i++)
        {
            UITab uiTab = new UITab(Root_.FindChild("Table/" + i));
            uiTab.SetClickTrigger(OnTabelClick);
            Tabs_[i] = uiTab;
        }
        for (int i = 0; i < MAX_8PLYER_COUNT; i++)
        {
            UIStrongestKingPlayer uiTab = new UIStrongestKingPlayer(Root_.Find("8Players/" + i + "/Hero"), 2);
            EightPlayers_[i] = uiTab;
        }
        for (int i = 0; i < MAX_4PLYER_COUNT; i++)
        {
            UIStrongestKingPlayer uiTab = new UIStrongestKingPlayer(Root_.Find("4Players/" + i + "/Hero"), 2);
            FourPlayers_[i] = uiTab;
        }


        Line01 = Root_.Find("8Players/01").gameObject;
        Line23 = Root_.Find("8Players/23").gameObject;
        Line45 = Root_.Find("8Players/45").gameObject;
        Line67 = Root_.Find("8Players/67").gameObject;
        Line8Final1 = Root_.Find("8Players/Final1").gameObject;
        Line8Final2 = Root_.Find("8Players/Final2").gameObject;

        Line4Final1 = Root_.Find("4Players/Final1").gameObject;
        Line4Final2 = Root_.Find("4Players/Final2").gameObject;
    }
    public void OnEnable()
    {
        // Started by name so OnDisable can stop it with the same string; Unity stops
        // string-started coroutines only that way.
        StartCoroutine("UpdatePlayRecord");
    }

    /// <summary>
    /// Order matters: initTab must resolve NowGroup_ before ReFreshTabel uses it. ReFreshTabel
    /// refuses group 4 before Process 4 and then draws nothing.
    /// </summary>
    public void SetInformation()
    {
        SetActive(true);
        initTab();
        ReFreshTabel(NowGroup_);
        ShowNotice();
    }

    private void initTab()
    {
        // Before the final stage, searches groups A to D in turn for a first-round match with the
        // local player's name. The first group found is used, and group 0 is the fallback if the
        // player is in none. Example: name only in GroupC gives NowGroup_ = 2.
        if (NowGroup_ == -1 && StrongestKingSys.Process < 4)
        {
            for (int i = 0; i < StrongestKingSys.GroupA.firstround_size(); i++)
            {
                if (PlayerSys.GetName() == StrongestKingSys.GroupA.firstround(i).player1.name || PlayerSys.GetName() == StrongestKingSys.GroupA.firstround(i).player2.name)
                {
                    NowGroup_ = 0;
                    break;
                }
            }
            if (NowGroup_ == -1)
            {
                for (int i = 0; i < StrongestKingSys.GroupB.firstround_size(); i++)
                {
                    if (PlayerSys.GetName() == StrongestKingSys.GroupB.firstround(i).player1.name || PlayerSys.GetName() == StrongestKingSys.GroupB.firstround(i).player2.name)
                    {
                        NowGroup_ = 1;
                        break;
                    }
                }
            }
            if (NowGroup_ == -1)
            {
                for (int i = 0; i < StrongestKingSys.GroupC.firstround_size(); i++)
                {
                    if (PlayerSys.GetName() == StrongestKingSys.GroupC.firstround(i).player1.name || PlayerSys.GetName() == StrongestKingSys.GroupC.firstround(i).player2.name)
                    {
                        NowGroup_ = 2;
                        break;
                    }
                }
            }
            if (NowGroup_ == -1)
            {
                for (int i = 0; i < StrongestKingSys.GroupD.firstround_size(); i++)
                {
                    if (PlayerSys.GetName() == StrongestKingSys.GroupD.firstround(i).player1.name || PlayerSys.GetName() == StrongestKingSys.GroupD.firstround(i).player2.name)
                    {
                        NowGroup_ = 3;
                        break;
                    }
                }
            }

            if (NowGroup_ == -1)
                NowGroup_ = 0;

        }
        else if (NowGroup_ == -1 && StrongestKingSys.Process >= 4)
        {
            NowGroup_ = 4;
        }
    }

    private void ShowNotice()
    {
        if (ShowNotice_)
        {
            // On a win, the notice up to Process 5 includes the next turn number, and after that a
            // fixed notice is shown. On a loss, the notice includes the current turn number.
            if (BattleSys.IsFightWin())
            {
                if (StrongestKingSys.Process <= 5)
                    UINotice.Instance.ShowNotice(string.Format(Global.GetSysNotice(400114),StrongestKingSys.GetNextTurnNumber()),true,UIWidget.Pivot.Center);
                else
                    UINotice.Instance.ShowNotice(Global.GetSysNotice(400115),true,UIWidget.Pivot.Center);
            }
            else
            {
                UINotice.Instance.ShowNotice(string.Format(Global.GetSysNotice(400116),StrongestKingSys.GetNowTurnNumber()),true,UIWidget.Pivot.Center);
            }
        }
        // Cleared in every case, so a notice appears at most once per setting of the flag.
        ShowNotice_ = false ;
    }

    public void OnDisable()
    {
        StopCoroutine("UpdatePlayRecord");
        // Forces initTab to choose a group again on the next SetInformation.
        NowGroup_ = -1;
    }

    public void RefreshInformation()
    {
        GroupRecord groupRecord = null;
        // Tabs 0–3 map to groups A–D. For tab 4 groupRecord stays null, and only the four-player
        // branch reads data.
        switch (NowGroup_)
        {
            case 0: groupRecord = StrongestKingSys.GroupA; break;
            case 1: groupRecord = StrongestKingSys.GroupB; break;
            case 2: groupRecord = StrongestKingSys.GroupC; break;
            case 3: groupRecord = StrongestKingSys.GroupD; break;
        }
        if (NowGroup_ != 4)
        {
            EightPlayersGameObject__.SetActive(true);
            FourPlayersGameObject_.SetActive(false);
            // Match i fills slots 2i and 2i+1; for example, match 2 fills slots 4 and 5. Only as
            // many matches as the record holds are written, and other slots keep earlier contents.
            for (int i = 0; i < groupRecord.firstround_size(); i++)
            {
                EightPlayers_[(i + 1) * 2 - 2].SetPlayer(groupRecord.firstround(i).player1.name, Global.GetHeadIconNameById(groupRecord.firstround(i).player1.hid));
                EightPlayers_[(i + 1) * 2 - 1].SetPlayer(groupRecord.firstround(i).player2.name, Global.GetHeadIconNameById(groupRecord.firstround(i).player2.hid));
            }

        }
        else if (StrongestKingSys.Process >= 4)
        {
            EightPlayersGameObject__.SetActive(false);
            FourPlayersGameObject_.SetActive(true);
            for (int i = 0; i < StrongestKingSys.Records4to2.Count; i++)
            {
                // A missing player in a final-stage match shows notice 400117 as the name and the
                // art_bj_random icon.
                if (StrongestKingSys.Records4to2[i].player1 != null)
                {
                    FourPlayers_[(i + 1) * 2 - 2].SetPlayer(StrongestKingSys.Records4to2[i].player1.name, Global.GetHeadIconNameById(StrongestKingSys.Records4to2[i].player1.hid));
                }
                else
                {
                    FourPlayers_[(i + 1) * 2 - 2].SetPlayer(Global.GetSysNotice(400117), "art_bj_random");
                }
                if (StrongestKingSys.Records4to2[i].player2 != null)
                {
                    FourPlayers_[(i + 1) * 2 - 1].SetPlayer(StrongestKingSys.Records4to2[i].player2.name, Global.GetHeadIconNameById(StrongestKingSys.Records4to2[i].player2.hid));
                }
                else
                {
                    FourPlayers_[(i + 1) * 2 - 1].SetPlayer(Global.GetSysNotice(400117), "art_bj_random");
                }
            }
        }
        else
        {
            // Reached when tab 4 is selected while Process is below 4.
            Global.Instance.SetNotice(Global.GetSysNotice(400110));
        }
        // Names are filled first, then the result lines are drawn over them.
        OnUpdatePlayRecordThisWeek();

    }

    private IEnumerator UpdatePlayRecord()
    {
        while (true)
        {
            yield return new WaitForSeconds(10);
            // Runs every ten seconds while enabled and passes 4 with the stored name and time.
            StrongestKingSys.SendSKingRank(4, StrongestKingSys.Name, StrongestKingSys.time);
        }
    }

    private void OnUpdatePlayRecordThisWeek()
    {
        ReFreshTitle();

        GroupRecord groupRecord = null;
        switch (NowGroup_)
        {
            case 0: groupRecord = StrongestKingSys.GroupA; break;
            case 1: groupRecord = StrongestKingSys.GroupB; break;
            case 2: groupRecord = StrongestKingSys.GroupC; break;
            case 3: groupRecord = StrongestKingSys.GroupD; break;
        }
        if (NowGroup_ != 4)
        {
            // A WIN result lights player1's line and LOSE lights player2's; any other value leaves
            // both dark. With no first-round data, all eight lines are cleared.
            if (groupRecord.firstround_size() != 0)
            {
                for (int i = 0; i < groupRecord.firstround_size(); i++)
                {
                    EightPlayers_[(i + 1) * 2 - 2].SetLineActive(groupRecord.firstround(i).result == (int)GlobalConfig.BattleWinType.BATTLEWINTYPE_WIN);
                    EightPlayers_[(i + 1) * 2 - 1].SetLineActive(groupRecord.firstround(i).result == (int)GlobalConfig.BattleWinType.BATTLEWINTYPE_LOSE);
                }
            }
            else
            {
                for (int i = 0; i < EightPlayers_.Length; i++)
                {
                    EightPlayers_[i].SetLineActive(false);
                }
            }

            // Only second-round matches 0 and 1 have lines: match 0 picks Line01 or Line23, match
            // 1 picks Line45 or Line67, and further matches are ignored.
            if (groupRecord.secondround_size() != 0)
            {
                for (int i = 0; i < groupRecord.secondround_size(); i++)
                {
                    switch (i)
                    {
                        case 0:
                            Line01.SetActive(groupRecord.secondround(i).result == (int)GlobalConfig.BattleWinType.BATTLEWINTYPE_WIN);
                            Line23.SetActive(groupRecord.secondround(i).result == (int)GlobalConfig.BattleWinType.BATTLEWINTYPE_LOSE);
                            break;
                        case 1:
                            Line45.SetActive(groupRecord.secondround(i).result == (int)GlobalConfig.BattleWinType.BATTLEWINTYPE_WIN);
                            Line67.SetActive(groupRecord.secondround(i).result == (int)GlobalConfig.BattleWinType.BATTLEWINTYPE_LOSE);
                            break;
                    }
                }
            }
            else
            {
                Line01.SetActive(false);
                Line23.SetActive(false);
                Line45.SetActive(false);
                Line67.SetActive(false);
            }

            // A null third round clears both final lines.
            Line8Final1.SetActive(groupRecord.thirdround != null && groupRecord.thirdround.result == (int)GlobalConfig.BattleWinType.BATTLEWINTYPE_WIN);
            Line8Final2.SetActive(groupRecord.thirdround != null && groupRecord.thirdround.result == (int)GlobalConfig.BattleWinType.BATTLEWINTYPE_LOSE);
        }
        else
        {
            // Records2to1 is read only from Process 5 on; before that, both final lines are
            // hidden.
            if (StrongestKingSys.Process >= 4)
            {
                for (int i = 0; i < StrongestKingSys.Records4to2.Count; i++)
                {
                    FourPlayers_[(i + 1) * 2 - 2].SetLineActive(StrongestKingSys.Records4to2[i].result == (int)GlobalConfig.BattleWinType.BATTLEWINTYPE_WIN);
                    FourPlayers_[(i + 1) * 2 - 1].SetLineActive(StrongestKingSys.Records4to2[i].result == (int)GlobalConfig.BattleWinType.BATTLEWINTYPE_LOSE);
                }
            }

            if (StrongestKingSys.Process >= 5)
            {
                Line4Final1.SetActive(StrongestKingSys.Records2to1.result == (int)GlobalConfig.BattleWinType.BATTLEWINTYPE_WIN);
                Line4Final2.SetActive(StrongestKingSys.Records2to1.result == (int)GlobalConfig.BattleWinType.BATTLEWINTYPE_LOSE);
            }
            else
            {
                Line4Final1.SetActive(false);
                Line4Final2.SetActive(false);
            }
        }
    }

    private void ReFreshTitle()
    {

        // After opening time the title shows the same text as Process 6. Process values outside
        // 1–6 leave the previous text.
        if (StrongestKingSys.GetNowTimeStatus() == StrongestKingSys.NowTimeStatus.OverOpenTime)
        {
            Progress_.text = Global.GetSysNotice(400118);
        }
        else
        {
            switch (StrongestKingSys.Process)
            {
                case 1: Progress_.text = Global.GetSysNotice(400119); break;
                case 2: Progress_.text = Global.GetSysNotice(400120); break;
                case 3: Progress_.text = Global.GetSysNotice(400121); break;
                case 4: Progress_.text = Global.GetSysNotice(400122); break;
                case 5: Progress_.text = Global.GetSysNotice(400123); break;
                case 6: Progress_.text = Global.GetSysNotice(400118); break;//一天结束
            }

        }
    }
    private void OnTabelClick()
    {
        // The clicked tab's GameObject name is its group index, 0 to 4.
        ReFreshTabel(int.Parse(UIEventTrigger.current.name));
    }



    private void ReFreshTabel(int group)
    {
        // Tab 4 before Process 4 is refused, and NowGroup_ and the tab styling stay as they were.
        if (group == 4 && StrongestKingSys.Process < 4)
        {
            Global.Instance.SetNotice(Global.GetSysNotice(400110));
            return;
        }
        else
        {
            NowGroup_ = group;
            for (int i = 0; i < MAX_OCC_COUNT; i++)
            {
                // The selected tab gets the checked sprite and colors; every other tab gets the
                // unchecked ones.
                Tabs_[i].SetBackground(i == NowGroup_ ? "button_1_1" : "button_1_2");
                Tabs_[i].SetLabelColor(i == NowGroup_ ? FontColor.Tab.Checked : FontColor.Tab.Unchecked);
                Tabs_[i].SetLabelEffectColor(i == NowGroup_ ? FontColor.Tab.CheckedEffect : FontColor.Tab.UnCheckedEffect);
            }
            RefreshInformation();
        }

    }


    public void SetActive(bool active)
    {
        // Root_ is this component's own transform, so deactivating it runs OnDisable, which stops
        // the coroutine and resets NowGroup_.
        Root_.gameObject.SetActive(active);
    }



}
