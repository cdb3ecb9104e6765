/*
 * Drives the PVP matching and loading screen. Two side pictures tween in and out, and the left
 * tween's finish events are hooked one play at a time. SetMyTeamInfo fills the own side, blanks
 * the enemy side and starts the match countdown. PreloadResources is the loading step: in online
 * PVP it also starts the five-second fight countdown, which first fills the enemy side through
 * SetVSInfo. It then waits for character, buff and battle-effect assets. PlayOpen resets the
 * layout and stops the coroutines running on this component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using ZalbeVik.Moblie;

public class CombatLoadingPanel : MonoBehaviour {
	/// <summary>
	/// Assigned in Awake; other code reaches the panel through it.
	/// </summary>
	public static CombatLoadingPanel Instance = null;

    /// <summary>
    /// Bound by method name in Awake. Each is added to the left tween only for one play and removes
    /// itself in its own callback, so callbacks don't pile up across plays.
    /// </summary>
    private EventDelegate MoveOpen_ = new EventDelegate();
    private EventDelegate MoveClose_ = new EventDelegate();
    private UITweener LeftTweener_;
    private UITweener RightTweener_;

    private UIElements.UIRoleInPVP Summoner_;
    private UIElements.UIRoleInPVP[] MyTeam_;

    private UIElements.UIRoleInPVP Enemy_;
    private UIElements.UIRoleInPVP[] EnemyTeam_;

    private UIElements.UIPVPMatcher PVPFlag_;

    private UILabel MyTeamWinTimes_;
    private UILabel EnemyTeamWinTimes_;

    private UILabel MyTeamFailedTimes_;
    private UILabel EnemyTeamFailedTimes_;
    /// <summary>
    /// Static, so it refers to the button of the most recently awakened panel.
    /// </summary>
    private static UIElements.UIBase BtnClose_;

    void Awake()
    {       
        Instance = this;
        MoveClose_.Set(this, "OnCloseFinished");
        MoveOpen_.Set(this, "OnOpenFinished");

        LeftTweener_ = transform.FindChild("LeftPicture").GetComponent<TweenPosition>();
        RightTweener_ = transform.FindChild("RightPicture").GetComponent<TweenPosition>();
        BtnClose_ = new UIElements.UIBase(transform.FindChild("Close"));
        BtnClose_.SetClickTrigger(OnCancleMatchClick);

        PVPFlag_ = new UIElements.UIPVPMatcher(transform);

        Summoner_ = new UIElements.UIRoleInPVP(transform.FindChild("LeftPicture/Player"));
        Enemy_ = new UIElements.UIRoleInPVP(transform.FindChild("RightPicture/Player"));
        MyTeamWinTimes_ = transform.FindChild("LeftPicture/WinsTimes").GetComponent<UILabel>();
        MyTeamFailedTimes_ = transform.FindChild("LeftPicture/FailedTimes").GetComponent<UILabel>();
        EnemyTeamWinTimes_ = transform.FindChild("RightPicture/WinsTimes").GetComponent<UILabel>();
        EnemyTeamFailedTimes_ = transform.FindChild("RightPicture/FailedTimes").GetComponent<UILabel>();

        MyTeam_ = new UIElements.UIRoleInPVP[5];
        EnemyTeam_ = new UIElements.UIRoleInPVP[5];

        for (int i = 0; i < 5; ++i)
        {
            MyTeam_[i] = new UIElements.UIRoleInPVP(transform.FindChild("LeftPicture/Heros/" + i));
            EnemyTeam_[i] = new UIElements.UIRoleInPVP(transform.FindChild("RightPicture/Heros/" + i));
        }

        // The panel starts with all match and VS widgets hidden and the four record labels empty.
        ShowVSInfo(false);
    }

    public void ShowVSInfo(bool show)
    {
        // Hiding clears the win/fail texts, but showing does not refill them; SetMyTeamInfo and
        // SetVSInfo do that.
        if (!show)
        {
            MyTeamWinTimes_.text = String.Empty;
            MyTeamFailedTimes_.text = String.Empty;
            EnemyTeamWinTimes_.text = String.Empty;
            EnemyTeamFailedTimes_.text = String.Empty;
        }
 
        PVPFlag_.SetActive(show);
        Summoner_.SetActive(show);
        Enemy_.SetActive(show);

        BtnClose_.SetActive(show);

        for (int i = 0; i < 5; ++i )
        {
            MyTeam_[i].SetActive(show);
            EnemyTeam_[i].SetActive(show);
        }
    }
    
    /// <summary>
    /// Each enable plays both pictures forward, posts notice 500367 and hooks MoveClose_ for this
    /// one play.
    /// </summary>
    void OnEnable()
    {
        LeftTweener_.AddOnFinished(MoveClose_);
        LeftTweener_.PlayForward();
        RightTweener_.PlayForward();
        Global.Instance.SetSysNotice(500367);
    }

    void OnCloseFinished()
    {
        LeftTweener_.RemoveOnFinished(MoveClose_);
    }

    void OnOpenFinished()
    {
        LeftTweener_.RemoveOnFinished(MoveOpen_);
    }

    void PlayOpenAnimation()
    {
        // Plays both pictures in reverse, with MoveOpen_ hooked for this one play.
        LeftTweener_.AddOnFinished(MoveOpen_);
        LeftTweener_.PlayReverse();
        RightTweener_.PlayReverse();
    }
    
    public void PlayClose()
    {
        LeftTweener_.PlayReverse();
        RightTweener_.PlayReverse();
    }

    public void PlayOpen()
    {
        LeftTweener_.PlayForward();
        RightTweener_.PlayForward();
        ShowVSInfo(false);

        // Also halts the match countdown and any other coroutine started on this component.
        StopAllCoroutines();
    }

    public void SetMyTeamInfo(ClientRole[] myTeam)
    {
        Summoner_.SetName(PlayerInfo.Instance.Name);
        Summoner_.SetActive(true);
        Summoner_.SetIcon(PlayerInfo.Instance.HeadIconId);

        // Reads myTeam[0] to myTeam[4], so the array needs at least five entries.
        for(int i = 0; i < 5; ++i)
        {
            MyTeam_[i].SetRole(myTeam[i]);
			MyTeam_[i].SetActive(true);
        }

        if (PVPManager.Instance.PvPType == 1)
        {
            MyTeamWinTimes_.text = Global.GetSysNotice(4020) + ColosseumSys.WinTimes.ToString ();
            // Losses are derived as FightTimes − WinTimes; for example, 10 fights and 7 wins show
            // 3.
            MyTeamFailedTimes_.text = Global.GetSysNotice(4021) + (ColosseumSys.FightTimes - ColosseumSys.WinTimes).ToString ();
        }
        else
        {
            MyTeamWinTimes_.text = string.Empty;
            MyTeamFailedTimes_.text = string.Empty;
        }
        EnemyTeamWinTimes_.text = string.Empty;
        EnemyTeamFailedTimes_.text = string.Empty;
        Enemy_.SetActive(true);

        // The enemy side stays visible but blank until SetVSInfo fills it.
        Enemy_.SetName(string.Empty);
        Enemy_.SetRole(null);

        for (int i = 0; i < 5; ++i)
        {
            EnemyTeam_[i].SetRole(null);
            EnemyTeam_[i].SetActive(true);
        }
        BtnClose_.SetActive(true);

        StartCoroutine(MatchCountTime(PVPManager.Instance.GetMatchTime()));
	}

    void SetVSInfo()
    {       
        Enemy_.SetName(BattleSys.EnemyName);
        Enemy_.SetActive(true);
        Enemy_.SetIcon(BattleSys.EnemyHeadID);

        for (int i = 0; i < 5; ++i)
        {
            EnemyTeam_[i].SetRole(BattleSys.GetEnemy(i));
            EnemyTeam_[i].SetActive(true);
        }

        PVPFlag_.ShowVS();
        if (PVPManager.Instance.PvPType == 1)
        {
            EnemyTeamWinTimes_.text = Global.GetSysNotice(4020) + BattleSys.EnemyWinTimes.ToString();
            EnemyTeamFailedTimes_.text = Global.GetSysNotice(4021) + BattleSys.EnemyFailedTimes.ToString();
        }

        // Once the opponent is shown, the cancel button is hidden, so the match can no longer be
        // cancelled from here.
        BtnClose_.SetActive(false);
    }

    public void ShowMatchFlag()
    {
        PVPFlag_.SetActive(true);
    }

    public IEnumerator PreloadResources()
    {
        yield return new WaitForSeconds(0.5f);

		List<Character> characters = new List<Character>();

		List<ClientRole> allRoles = new List<ClientRole>();
		allRoles.AddRange( BattleSys.GetAllPlayer() );
		allRoles.AddRange( BattleSys.GetAllEnemy() );

	    CoroutineJoin joinChar = new CoroutineJoin(this);
        CoroutineJoin joinBuff = new CoroutineJoin(this);
		
		// The countdown is joined in joinChar, so waiting on joinChar also waits out its five
		// seconds.
		if (BattleSys.IsOnLinePVP())
		{
			joinChar.StartSubtask(BeginFightCountTime());
		}
	    foreach (ClientRole r in allRoles)
		{
			if (r == null)
				continue;

            foreach (ClientSkill skill in r.Skills)
            {
                // Only each skill's buff1 is preloaded. A zero id, a missing buff reference, a
                // zero res_id or a missing effect define are all skipped.
                int buffId = skill.Reference.buff1;

                if (buffId == 0)
                {
                    continue;
                }

                proto.BuffReference br = GlobalConfig.GetBuffReference(buffId);

			    if (br == null || br.res_id == 0)
				    continue;
                BuffFx define = AssetLoader.GetBuffDefine(br.res_id);
                if (define == null)
				    continue;
		        joinBuff.StartSubtask(AssetLoader.PreloadEffectByBuff(new BuffFx[] {define}));
            }

            // A role with no character define skips its model and effects, but its buff effects
            // have already been queued above.
            Character temp = AssetLoader.GetCharacterDefine(r.Reference.res_id);
			if( null == temp )
				continue;
                        
			characters.Add( temp );

            joinChar.StartSubtask(AssetLoader.PreloadAssets(false, false, new string[] { temp.ModelPath }));
            joinChar.StartSubtask(AssetLoader.PreloadEffectByCharacters(new Character[]{temp}));
		}

        // Characters and buffs load in parallel subtasks; the shared battle effects load only
        // after both groups finish.
        yield return joinChar.WaitForAll();
        yield return joinBuff.WaitForAll();

        yield return StartCoroutine(AssetLoader.PreloadAssets(false, false, GlobalEffectPath.BattleEffects));
    }

    private IEnumerator MatchCountTime(int seconds)
    {
        PVPFlag_.ShowMatch();
        int time = 0;
        while(time < seconds)
        {	    
            int remainTime = seconds - time;       
            // Formats the remaining time as a zero-prefixed minute: for example, 75 s shows
            // "01:15" and 65 s shows "01:05". The loop stops before zero, so the last value shown
            // is "00:01".
            int min = remainTime / 60;
            int sec = remainTime % 60; 
            string curTime = string.Format("0{0}:",min);

            if (sec >= 10)
            {
                curTime += sec.ToString();
            }
            else
            {    
                curTime = curTime + "0" + sec.ToString();
            }
            PVPFlag_.SetMatchTime(curTime);
            yield return new WaitForSeconds(1.0f);

            // Ends early once the match-time widget is no longer active.
            if(!PVPFlag_.GetMatchTimeActiveSelf())
            {
                break;
            }
            ++time;
        }
    }
	private IEnumerator BeginFightCountTime()
    {
        SetVSInfo();

		int time = 0;
		// Each tick waits one second before showing the next number, so the display runs 5, 4, 3,
		// 2, 1, with "1" appearing at five seconds.
		while(time < 5)
		{
			yield return new WaitForSeconds(1.0f);
			PVPFlag_.SetFightTime((5-time).ToString());
			++time;
		}
	}
    void OnCancleMatchClick()
    {
        // Only sends the cancel request; the panel itself is left unchanged here.
        PVPManager.Instance.SendCancleMatch();
    }
}
