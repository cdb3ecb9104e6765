/*
 * Drives the post-battle evaluation panel. OnShow takes the fight score from its arguments and
 * starts a timed coroutine that sets the title, plays the star and spinning light, then shows role
 * exp gains, the reward amounts and up to five dropped items, and finally reveals the buttons. In
 * online PVP other than the colosseum, it skips straight from the stars to the buttons. Exit
 * returns to the main town, Retry opens FormationPanel with this panel as its IFormationPanel
 * callback, and Statistics builds a damage comparison overlay. SetAward sets IsGoldMap_ and
 * SetItem reads it, so their order matters. ItemList_ stays index-aligned with the Items_ slots so
 * item tooltips can find their data.
 */
using com.u8.sdk;
using Config;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CombatEvaluation : UIPanelBehaviour, IFormationPanel
{
    /// <summary>
    /// Caps how many item slots SetItem fills; it equals the length of the Items_ array, so
    /// itemIndex can never run past it.
    /// </summary>
    private const int MAX_AWARD_ITEM = 5;
    private UILabel PlayerExp_;
    private UISprite PlayerExpIcon_;
    private UILabel PlayerGold_;
    private UISprite PlayerGoldIcon_;
    private UIElements.UIBase BtnExit_;
    private UIElements.UIBase BtnRetry_;
    /// <summary>
    /// Role cards are packed from the front: SetRoles fills only as many slots as there are present
    /// players and hides the rest.
    /// </summary>
    private readonly UIElements.UIRoleCE[] Roles_ = new UIElements.UIRoleCE[5];
    private UIElements.UIBigStarInCE ComabtScore_;
    private UISprite TitleBackground_;
    private UIElements.UISpinningLight SpinningLight_;
    /// <summary>
    /// Captured when Retry is clicked; GetEnemies and OnFormationFinished read it to rebuild and
    /// re-enter the same map.
    /// </summary>
    private proto.MapReference ReadyForMap_;
    private readonly UIElements.UIProp[] Items_ = new UIElements.UIProp[5];
    private GameObject Item_;
    private GameObject Award_;
    private GameObject HurtToGold_;
    private UILabel Hurt_;
    private UILabel Gold_;
    private GameObject NormalPanel_;
    private OnlinePVPEvaluation ColosseumEvaluation_;
    //判断是否为赚钱副本类型
    private bool IsGoldMap_ = false;
    private UIElements.UIBase Statistics_;
    private GameObject StatisticsPanel_;
    private UIElements.UIBase StatisticsBackGround_;
    private UIElements.UIBase StatisticsOk_;
    private UILabel RolesDamage_;
    private UILabel EnemyDamage_;
    private UISprite Win_;
    private UISprite EnemyWin_;
    /// <summary>
    /// Player-side and enemy-side rows of the statistics overlay, both packed from the front by
    /// SetStatistics.
    /// </summary>
    private UIElements.UIRoleInStatistics[] RolesInStatistics_ = new UIElements.UIRoleInStatistics[5];
    private UIElements.UIRoleInStatistics[] EnemyInStatistics_ = new UIElements.UIRoleInStatistics[5];

    /// <summary>
    /// Holds item references in the same order as the visible Items_ slots, so slot n's tooltip
    /// uses ItemList_[n].
    /// </summary>
    List<proto.ItemReference> ItemList_ = new List<proto.ItemReference>();
    public CombatEvaluation()
    {
    }
    /// <summary>
    /// Set in OnAwake to the most recently awakened panel.
    /// </summary>
    public static CombatEvaluation Instance
    {
        get;
        private set;
    }
    /// <summary>
    /// Looks up every child by path once and hides buttons, overlays, awards and all role and item
    /// slots. Later steps of the show sequence and ShowButtons make them visible again.
    /// </summary>
    protected override void OnAwake()
    {
        Instance = this;
        Transform offTrans = transform;
        BtnExit_ = new UIElements.UIBase(offTrans.FindChild("Buttons/Exit"));
        BtnRetry_ = new UIElements.UIBase(offTrans.FindChild("Buttons/Retry"));
        Statistics_ = new UIElements.UIBase(offTrans.FindChild("Buttons/Statistics"));
        BtnExit_.SetClickTrigger(OnBtnClick);
        BtnRetry_.SetClickTrigger(OnBtnClick);
        Statistics_.SetClickTrigger(OnBtnClick);
        BtnExit_.SetActive(false);
        BtnRetry_.SetActive(false);
        Statistics_.SetActive(false);
        TitleBackground_ = offTrans.FindChild("TitleBackground").GetComponent<UISprite>();
        SpinningLight_ = new UIElements.UISpinningLight(offTrans.FindChild("SpinningLight"));
        SpinningLight_.Reset();
        ComabtScore_ = new UIElements.UIBigStarInCE(offTrans.FindChild("Score"));
        ColosseumEvaluation_ = new OnlinePVPEvaluation(offTrans.FindChild("Special"));
        ColosseumEvaluation_.SetActive(false);

        StatisticsPanel_ = offTrans.FindChild("Statistics").gameObject;
        StatisticsPanel_.SetActive(false);
        StatisticsBackGround_ = new UIElements.UIBase(StatisticsPanel_.transform.FindChild("Background"));
        StatisticsBackGround_.SetClickTrigger(OnStatisticsBackGroundClick);
        StatisticsOk_ = new UIElements.UIBase(StatisticsPanel_.transform.FindChild("OK"));
        StatisticsOk_.SetClickTrigger(OnStatisticsBackGroundClick);
        RolesDamage_ = StatisticsPanel_.transform.FindChild("Player/Damage").GetComponent<UILabel>();
        EnemyDamage_ = StatisticsPanel_.transform.FindChild("Enemy/Damage").GetComponent<UILabel>();
        Win_ = StatisticsPanel_.transform.FindChild("Player/Win").GetComponent<UISprite>();
        EnemyWin_ = StatisticsPanel_.transform.FindChild("Enemy/Win").GetComponent<UISprite>();

        for (int i = 0; i < 5; ++i)
        {
            RolesInStatistics_[i] = new UIElements.UIRoleInStatistics(StatisticsPanel_.transform.FindChild("Player/" + i));
            RolesInStatistics_[i].SetActive(false);
        }

        for (int i = 0; i < 5; ++i)
        {
            EnemyInStatistics_[i] = new UIElements.UIRoleInStatistics(StatisticsPanel_.transform.FindChild("Enemy/" + i));
            EnemyInStatistics_[i].SetActive(false);
        }

        // Lookups from here on are relative to the "Normal" subtree, which holds the heroes,
        // items, awards and the damage-to-gold view.
        offTrans = transform.FindChild("Normal");
        NormalPanel_ = offTrans.gameObject;
        Item_ = offTrans.FindChild("Items").gameObject;
        Item_.SetActive(false);
        Award_ = offTrans.FindChild("Awards").gameObject;
        Award_.SetActive(false);
        HurtToGold_ = offTrans.FindChild("HurtToGold").gameObject;
        HurtToGold_.SetActive(false);

        for (int i = 0; i < 5; ++i)
        {
            Roles_[i] = new UIElements.UIRoleCE(offTrans.FindChild("Heros/" + i));
            Roles_[i].SetActive(false);
        }

        for (int i = 0; i < 5; ++i)
        {
            // Item slots are children named "0" to "4"; OnItemPress parses that name back into the
            // index.
            Items_[i] = new UIElements.UIProp(Item_.transform.FindChild(i.ToString()));
            Items_[i].SetPressTrigger(OnItemPress);
            Items_[i].SetReleaseTrigger(OnItemRelease);
            Items_[i].SetActive(false);
        }
        PlayerExp_ = offTrans.FindChild("Awards/0/Num").GetComponent<UILabel>();
        PlayerGold_ = offTrans.FindChild("Awards/1/Num").GetComponent<UILabel>();
        PlayerExpIcon_ = offTrans.FindChild("Awards/0/Icon").GetComponent<UISprite>();
        PlayerGoldIcon_ = offTrans.FindChild("Awards/1/Icon").GetComponent<UISprite>();
        PlayerExp_.text = "+0";
        PlayerGold_.text = "+0";

        offTrans = transform.FindChild("Normal/HurtToGold");
        Hurt_ = offTrans.FindChild("Hurt").GetComponent<UILabel>();
        Gold_ = offTrans.FindChild("Gold").GetComponent<UILabel>();
    }
    protected override IEnumerator OnStart()
    {
        yield break;
    }
    /// <summary>
    /// args[0] must be a boxed int score. Null or empty args return without showing anything, and a
    /// non-int value makes the cast throw.
    /// </summary>
    protected override void OnShow(params object[] args)
    {
        if (args == null)
        {
            return;
        }

        if (args.Length < 1)
        {
            return;
        }

        int score = (int)args[0];

        // Hands over to the private OnShow(int) coroutine overload, which runs the timed reveal
        // sequence.
        StartCoroutine(OnShow(score));
    }
    protected override void OnReShow()
    {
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
    /// <summary>
    /// Runs the reveal in stages separated by waits. For example, a score of 3 on a story line map
    /// gives time = 1.05, so roles appear 0.2 + 0.5775 seconds in, and the awards and items 0.5
    /// seconds after that.
    /// </summary>
    private IEnumerator OnShow(int score)
    {
        SpinningLight_.Reset();

        SetTitleType(score);

        yield return new WaitForSeconds(0.2f);

        float time = 0;

        SetStar(score, ref time);

        // Non-colosseum online PVP shows only the title, the stars and the buttons. For a cross PK
        // fight, it also sets CompetitionProgress.instance.ShowNotice_ when that instance exists.
        if (BattleSys.IsOnLinePVP() && PVPManager.Instance.PvPType != (int)PVPManager.PVPType.COLOSSEUM)
        {
            ShowButtons();
            if(PVPManager.Instance.PvPType == (int)PVPManager.PVPType.CROSS_PK && CompetitionProgress.instance != null)
            {
                CompetitionProgress.instance.ShowNotice_ = true;
            }
            yield break;
        }

        // Waits for a share of the star animation time, so roles begin appearing while the stars
        // still play.
        yield return new WaitForSeconds(time * 0.55f);

        SetRoles();

        yield return new WaitForSeconds(0.5f);

        SetAward();

        SetItem();

        yield return new WaitForSeconds(0.5f);

        // Compares the player's level now with the level saved before the fight; if it rose,
        // LevelUpPanel is shown instead of running the novice guide check.
        if (PlayerSys.GetLevel() > PlayerSys.GetBeforeLevel())
        {
            UIManager.ShowPanel<LevelUpPanel>();
        }
        else
        {
            NoviceGuide.Instance.CheckNoviceGuide("Show", "CombatEvaluation");
        }
        ShowButtons();
    }
    /// <summary>
    /// Uses "icon_sxt" only when the score is positive on a story line boss map, and "icon_sl"
    /// otherwise, including a score of 0.
    /// </summary>
    void SetTitleType(int score)
    {
        bool bflag = false;
        if (score > 0 && BattleSys.CurrentMap.IsStoryLineMap() && BattleSys.CurrentMap.boss)
        {
            bflag = true;
        }
        Global.SetSprite(TitleBackground_, bflag ? "icon_sxt" : "icon_sl", true);
    }

    /// <summary>
    /// Writes the star animation length into time. It is 0.35 seconds per score point on story line
    /// maps with a positive score, and time is left at 0 otherwise. The star widget is shown and
    /// played only on boss maps, while the spinning light plays on every story line map with a
    /// positive score.
    /// </summary>
    void SetStar(int score, ref float time)
    {
        if (score > 0 && BattleSys.CurrentMap.IsStoryLineMap())
        {
            // For example, a score of 2 gives 0.7 seconds, which is also passed to the spinning
            // light.
            time = score * 0.35f;
            ComabtScore_.SetActive(BattleSys.CurrentMap.boss);
            if (BattleSys.CurrentMap.boss)
            {
                StartCoroutine(ComabtScore_.Play(score));
            }
            SpinningLight_.Play(score * 0.35f);
        }
        else
        {
            SpinningLight_.Play(0);
        }
    }
    /// <summary>
    /// The first pass binds present players to the front of Roles_. The second pass, skipped in
    /// online PVP, walks players in the same order, so battleIndex lines up with the same cards. It
    /// starts all AddExp coroutines together under one CoroutineJoin.
    /// </summary>
    void SetRoles()
    {
        int battleIndex = 0;
        for (int i = 0; i < 5; ++i)
        {
            ClientRole role = BattleSys.GetPlayer(i);
            if (role == null)
            {
                continue;
            }

            Roles_[battleIndex].SetRole(role);
            Roles_[battleIndex].SetActive(true);

            ++battleIndex;
        }

        for (int i = battleIndex; i < 5; ++i)
        {
            Roles_[i].SetActive(false);
        }

        if (!BattleSys.IsOnLinePVP())
        {
            proto.S2CMapAward award = PlayerSys.GetMapAward();
            CoroutineJoin join = new CoroutineJoin(this);
            battleIndex = 0;
            // The reference for the player's own level supplies role_maxlevel, the cap that role
            // levels are checked against below.
            proto.LevelupReference levelUp = GlobalConfig.GetLevelUpReference(PlayerSys.GetLevel());

            for (int i = 0; i < 5; ++i)
            {
                ClientRole role = BattleSys.GetPlayer(i);
                if (role == null)
                {
                    continue;
                }

                int _exp = award.roleexp;

                proto.LevelupReference roleLevelUp = GlobalConfig.GetLevelUpReference(role.Level + 1);
                if (roleLevelUp != null)
                {
                    // Passes -1 instead of the award when the role is at or above the cap and the
                    // award would reach the next level's role_exp. For example, with a cap of 30,
                    // a role at level 30 with 900 exp, an award of 200 and role_exp of 1000 gets
                    // -1. A role with no next-level reference also gets -1.
                    if (role.Level >= levelUp.role_maxlevel && role.Exp + _exp >= roleLevelUp.role_exp)
                    {
                        _exp = -1;
                    }
                }
                else
                {
                    _exp = -1;
                }

                join.StartSubtask(Roles_[battleIndex].AddExp(role, _exp, role.Exp, role.Level));
                ++battleIndex;
            }

            // Called only after every AddExp subtask has been started on the join.
            join.WaitForAll();
        }
    }
    /// <summary>
    /// Chooses which reward view to fill. Map fights get either the damage-to-gold view or the exp
    /// and gold labels. Colosseum fights get the score plus one currency. Other online PVP modes
    /// fill nothing.
    /// </summary>
    void SetAward()
    {
        if (!BattleSys.IsOnLinePVP())
        {
            proto.S2CMapAward award = PlayerSys.GetMapAward();

            //如果是迷雾之森副本则给与金币
            if (BattleSys.CurrentMap.IsFogForest())
            {
                var map = BattleSys.CurrentMap;
                if (map.IsGoldMap())
                {
                    IsGoldMap_ = true;
                }
            }

            // Total damage dealt is the sum of MaxHp - Hp over non-null enemy roles. For example,
            // enemies at 400/1000 and 800/800 HP give 600 + 0 = 600.
            if (IsGoldMap_)
            {
                Item_.SetActive(false);
                Award_.SetActive(false);
                HurtToGold_.SetActive(true);
                int beatenDamage = 0;
                foreach (var r in FightService.Instance.EnemyTeam.Roles)
                {
                    if (r != null)
                    {
                        beatenDamage += r.MaxHp - r.Hp;
                    }
                }

                StartCoroutine(Utility.NguiRollingIntLabel(Hurt_, 0, beatenDamage, 1));
                StartCoroutine(Utility.NguiRollingIntLabel(Gold_, 0, award.gold, 1));
            }
            else
            {
                HurtToGold_.SetActive(false);
                Item_.SetActive(true);
                Award_.SetActive(true);
                //本来想着服务器把金币和物品两项奖励都发来，现在迷雾之森中的小偷类地图，客户端将金币两项内容分开显示
                if (award.thiefawards_size() != 0)
                {
                    for (int i = 0; i < award.thiefawards_size(); i++)
                    {
                        proto.PrizeReference reward = award.thiefawards(i);
                        if (reward.prize_type == 2)
                        {
                            award.gold += reward.amount;
                        }
                    }
                }
                // Abyss maps reuse the exp slot for abysm points and swap its icon; every other
                // map shows exp with the exp icon.
                if (BattleSys.CurrentMap.IsAbysm())
                {
                    Global.SetSprite(PlayerExpIcon_, "icon_syb", false);
                    StartCoroutine(Utility.NguiRollingIntLabel(PlayerExp_, 0, award.abysmpoint, 1));
                    StartCoroutine(Utility.NguiRollingIntLabel(PlayerGold_, 0, award.gold, 1));
                }
                else
                {
                    Global.SetSprite(PlayerExpIcon_, "icon_exp", false);
                    StartCoroutine(Utility.NguiRollingIntLabel(PlayerExp_, 0, award.exp, 1));
                    StartCoroutine(Utility.NguiRollingIntLabel(PlayerGold_, 0, award.gold, 1));
                }
            }
        }
        else
        {
            // Colosseum rewards come from the rank reference for the current colosseum level. The
            // score shown is win_score or fail_score depending on BattleSys.IsFightWin().
            if (PVPManager.Instance.PvPType == (int)PVPManager.PVPType.COLOSSEUM)
            {
                HurtToGold_.SetActive(false);
                Item_.SetActive(true);
                Award_.SetActive(true);

                proto.ColosseumRankReference csRef = GlobalConfig.GetColosseumRankReference(ColosseumSys.ColosseumLevel);

                Global.SetSprite(PlayerExpIcon_, "icon_ldb", false);
                StartCoroutine(Utility.NguiRollingIntLabel(PlayerExp_, 0,
                    BattleSys.IsFightWin() ? csRef.win_score : csRef.fail_score,
                    1));

                //先判断金币显示
                if (!BattleSys.IsFightWin() ? csRef.fail_gold != 0 : csRef.win_gold != 0)
                {
                    // Gold takes priority for the second slot; the coin amount is shown only when
                    // the gold for this outcome is 0. If both are 0, the slot keeps its previous
                    // icon and text.
                    Global.SetSprite(PlayerGoldIcon_, "icon_jb", false);
                    StartCoroutine(Utility.NguiRollingIntLabel(PlayerGold_, 0,
                        BattleSys.IsFightWin() ? csRef.win_gold : csRef.fail_gold,
                        1));
                }
                //金币不显示，再判断绑钻
                else if (BattleSys.IsFightWin() ? csRef.win_coin != 0 : csRef.fail_coin != 0)
                {
                    Global.SetSprite(PlayerGoldIcon_, "icon_zs", false);
                    StartCoroutine(Utility.NguiRollingIntLabel(PlayerGold_, 0,
                    BattleSys.IsFightWin() ? csRef.win_coin : csRef.fail_coin,
                    1));
                }
            }
        }
    }
    /// <summary>
    /// Only prize_type 1 entries are items. The map rewards are read first, then the thief awards,
    /// and both share itemIndex, so at most five show in total. For example, four reward items plus
    /// three thief items show just the first thief item. Entries whose refid has no item reference
    /// are skipped without using a slot.
    /// </summary>
    void SetItem()
    {
        if (!BattleSys.IsOnLinePVP())
        {
            proto.S2CMapAward award = PlayerSys.GetMapAward();

            ItemList_.Clear();
            int itemIndex = 0;
            if (!IsGoldMap_)
            {
                for (int i = 0; i < award.rewards_size() && itemIndex < MAX_AWARD_ITEM; ++i)
                {
                    proto.PrizeReference reward = award.rewards(i);
                    if (reward.prize_type != 1)
                    {
                        continue;
                    }

                    proto.ItemReference item = GlobalConfig.GetItemReference(reward.refid);
                    if (item == null)
                    {
                        continue;
                    }
                    ItemList_.Add(item);
                    Items_[itemIndex].SetProp(item, reward.amount);
                    Items_[itemIndex].SetActive(true);
                    ++itemIndex;
                }
                //显示迷雾之森里的物品掉落
                if (award.thiefawards_size() != 0)
                {
                    for (int i = 0; i < award.thiefawards_size() && itemIndex < MAX_AWARD_ITEM; ++i)
                    {
                        proto.PrizeReference reward = award.thiefawards(i);
                        if (reward.prize_type != 1)
                        {
                            continue;
                        }
                        proto.ItemReference item = GlobalConfig.GetItemReference(reward.refid);
                        if (item == null)
                        {
                            continue;
                        }
                        ItemList_.Add(item);
                        Items_[itemIndex].SetProp(item, reward.amount);
                        Items_[itemIndex].SetActive(true);
                        ++itemIndex;
                    }
                }
            }
        }
        else
        {
            // The colosseum shows a single item in slot 0, with win_num or fail_num as its amount.
            // If the item id has no reference, it returns with ItemList_ left empty.
            if (PVPManager.Instance.PvPType == (int)PVPManager.PVPType.COLOSSEUM)
            {
                ItemList_.Clear();
                proto.ColosseumRankReference csRef = GlobalConfig.GetColosseumRankReference(ColosseumSys.ColosseumLevel);
                proto.ItemReference item = null;
                item = GlobalConfig.GetItemReference(csRef.itemid);
                if (item == null)
                {
                    return;
                }
                ItemList_.Add(item);
                Items_[0].SetProp(item, BattleSys.IsFightWin() ? csRef.win_num : csRef.fail_num);
                Items_[0].SetActive(true);
            }
        }
    }
    /// <summary>
    /// One handler serves all three buttons; it tells them apart by comparing the triggering
    /// GameObject with each button's root.
    /// </summary>
    void OnBtnClick()
    {
        if (UIEventTrigger.current.gameObject == BtnExit_.Root)
        {
            Global.LoadMainTown();
        }
        if (UIEventTrigger.current.gameObject == BtnRetry_.Root)
        {
            // The novice guide can block Retry, and then the click does nothing.
            if (NoviceGuide.CheckCantOperate(NoviceGuide.OperateType.CombatEvaluationRetry, string.Empty))
                return;
            // The map is stored before the formation panel opens, because that panel calls back
            // into GetEnemies and OnFormationFinished.
            ReadyForMap_ = BattleSys.CurrentMap;

            UIManager.ShowPanel<FormationPanel>(this);
        }
        if (UIEventTrigger.current.gameObject == Statistics_.Root)
        {
            SetStatistics();
        }
    }
    /// <summary>
    /// Totals damage per side through FightRecorder, keyed by each role's BattleIndex plus its team
    /// prefix. Enemies come from wave GetNowWave() - 1, so only the current wave's enemies count.
    /// It then fills both rosters and shows the overlay.
    /// </summary>
    void SetStatistics()
    {
        int damage = 0;
        for (int i = 0; i < 5; ++i)
        {
            ClientRole role = BattleSys.GetPlayer(i);
            if (role == null)
            {
                continue;
            }
            damage += FightRecorder.Instance.GetDamageByFightID(role.BattleIndex + BattleSys.MyTeamPrefix);
        }
        StartCoroutine(DamageLabelAnimation(RolesDamage_, 0, damage, 1));

        damage = 0;
        for (int i = 0; i < 5; ++i)
        {
            ClientRole enemy = BattleSys.GetEnemy(BattleSys.GetNowWave() - 1, i);
            if (enemy == null)
            {
                continue;
            }
            damage += FightRecorder.Instance.GetDamageByFightID(enemy.BattleIndex + BattleSys.EnemyTeamPrefix);
        }
        StartCoroutine(DamageLabelAnimation(EnemyDamage_, 0, damage, 1));

        proto.S2CFightResult.Result result = BattleSys.LastFightResult;
        // Win shows the player as the winner and Fail shows the enemy as the winner; any other
        // result marks both sides "icon_LOST".
        Global.SetSprite(Win_, result == proto.S2CFightResult.Result.Win ? "icon_win" : "icon_LOST", false);
        Global.SetSprite(EnemyWin_, result == proto.S2CFightResult.Result.Fail ? "icon_win" : "icon_LOST", false);

        int roleIndex = 0;
        for (int i = 0; i < 5; ++i)
        {
            ClientRole role = BattleSys.GetPlayer(i);
            if (role == null)
            {
                continue;
            }
            RolesInStatistics_[roleIndex].SetRole(role, false);
            RolesInStatistics_[roleIndex].SetActive(true);
            ++roleIndex;
        }
        for (int i = roleIndex; i < 5; ++i)
        {
            RolesInStatistics_[i].SetActive(false);
        }

        roleIndex = 0;
        for (int i = 0; i < 5; ++i)
        {
            ClientRole enemy = BattleSys.GetEnemy(BattleSys.GetNowWave() - 1, i);
            if (enemy == null)
            {
                continue;
            }
            EnemyInStatistics_[roleIndex].SetRole(enemy, true);
            EnemyInStatistics_[roleIndex].SetActive(true);
            ++roleIndex;
        }
        for (int i = roleIndex; i < 5; ++i)
        {
            EnemyInStatistics_[i].SetActive(false);
        }

        StatisticsPanel_.SetActive(true);
    }
    /// <summary>
    /// Rolls a label toward end over elapse seconds using frame time. The shown value is (end -
    /// start) * (elapsed / elapse), so starting from 0 toward 12000 over 1 second shows 6,000 after
    /// half a second. The final line sets the exact end value even if the last frame overshoots.
    /// </summary>
    public static IEnumerator DamageLabelAnimation(UILabel label, int start, int end, float elapse)
    {
        float startTime = 0;
        label.text = start.ToString();
        yield return null;
        while (startTime < elapse)
        {
            startTime += Time.deltaTime;
            label.text = start == end ? end.ToString() : ((end - start) * (startTime / elapse)).ToString("##,###");
            yield return null;
        }
        label.text = start == end ? end.ToString() : end.ToString("##,###");
    }
    /// <summary>
    /// Both the overlay background and its OK button close the statistics overlay.
    /// </summary>
    void OnStatisticsBackGroundClick()
    {
        StatisticsPanel_.SetActive(false);
    }
    /// <summary>
    /// Reveals the exit and statistics buttons and the normal panel. On story line boss maps, Retry
    /// appears only at player level 10 or above and while this map's entry count is below
    /// enter_count. In online PVP, Retry is hidden, the special result view is filled, and the
    /// normal panel stays visible only for the colosseum.
    /// </summary>
    void ShowButtons()
    {
        BtnExit_.SetActive(true);
        NormalPanel_.SetActive(true);
        Statistics_.SetActive(true);
        ColosseumEvaluation_.SetActive(false);
        if (BattleSys.CurrentMap.IsStoryLineMap())
        {
            proto.MapReference map = BattleSys.CurrentMap;
            MapInfo mapInfo = PlayerSys.GetMap(map.id);

            if (map.boss)
            {
                BtnRetry_.SetActive(PlayerSys.GetLevel() >= 10 && mapInfo.Count < map.enter_count);
            }
        }
        else if (BattleSys.CurrentMap.IsOnlinePVP())
        {
            ColosseumEvaluation_.ShowOnlinePVPCommbatEvaluation(BattleSys.LastFightResult, PVPManager.Instance.PvPType);
            BtnRetry_.SetActive(false);
            if (PVPManager.Instance.PvPType == (int)PVPManager.PVPType.COLOSSEUM)
            {
                NormalPanel_.SetActive(true);
            }
            else
            {
                NormalPanel_.SetActive(false);
            }

        }
    }
    /// <summary>
    /// The slot's GameObject name gives the index, and slots beyond ItemList_ are ignored. The
    /// tooltip is raised by (CommentPrintedSize / 22 - 1) * 0.06 + 0.4, so a printed size of 44
    /// places it 0.46 above the slot.
    /// </summary>
    void OnItemPress()
    {
        int itemIndex = int.Parse(UIEventTrigger.current.name);
        if (itemIndex >= ItemList_.Count)
        {
            return;
        }
        UIDungeonManager.Instance.TipNotice.SetItem(ItemList_[itemIndex]);
        UIDungeonManager.Instance.TipNotice.SetFrameActive(true);
        UIDungeonManager.Instance.TipNotice.SetGoldActive(true);
        UIDungeonManager.Instance.TipNotice.SetBackground();
        UIDungeonManager.Instance.TipNotice.SetPosition(new Vector3(UIEventTrigger.current.transform.position.x, UIEventTrigger.current.transform.position.y + (UIDungeonManager.Instance.TipNotice.CommentPrintedSize() / 22f - 1) * 0.06f + 0.4f, 0));
        UIDungeonManager.Instance.TipNotice.SetActive(true);
    }
    void OnItemRelease()
    {
        UIDungeonManager.Instance.TipNotice.SetActive(false);
    }
    /// <summary>
    /// The methods from here on serve the IFormationPanel callbacks that FormationPanel makes after
    /// Retry.
    /// </summary>
    public ClientRole[] GetRoles()
    {
        return PlayerSys.GetAllRoles();
    }
    public Team GetEnemies()
    {
        // Depends on ReadyForMap_, which is set only by the Retry click.
        return ReadyForMap_.GetTeamOfDungeon();
    }
    public void SetBattleIndex(int roleindex, int battleindex)
    {
        PlayerSys.SetBattleIndex((int)BattleType.Map, roleindex, battleindex);
    }

    public void SetBattleIndexAll(List<ClientRole> roles)
    {
        PlayerSys.SetBabbleIndexAll(21, roles);
    }
    /// <summary>
    /// Confirming with an empty battle list shows notice 500152 and stays on the formation panel.
    /// Confirming otherwise re-enters ReadyForMap_. Cancelling closes the formation panel and loads
    /// the main town.
    /// </summary>
    public void OnFormationFinished(bool ok)
    {
        if (ok)
        {
            if (PlayerSys.IsBattleListEmpty(PlayerSys.GetBattleList()))
            {
                Global.Instance.SetSysNotice(500152);
            }
            else
            {
                BattleSys.EnterMap(ReadyForMap_.id, -1);
            }
        }
        else
        {
            UIManager.ClosePanel<FormationPanel>(true);
            Global.LoadMainTown();
        }
    }
    /// <summary>
    /// Roles count as dead only in abyss battles; in every other battle type this returns false.
    /// </summary>
    public bool Dead(ClientRole role)
    {
        return (BattleSys.CurBattleType == BattleType.Absysm) ? role.IsDead() : false;
    }
    public bool Battle(ClientRole role)
    {
        return role.IsOnBattle();
    }
    public bool ShowBar()
    {
        return false;
    }
    public BattleType GetBattleType()
    {
        //In the formation panel, we only just care if it is abyss or not to decied the quit button content, except abyss, all are normal.
        return BattleType.Unknow;
    }
    public proto.MapReference MapReference()
    {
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
}
