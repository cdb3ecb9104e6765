/*
 * Drives the main city HUD. On awake it finds the player info labels, the currency labels, the
 * menu buttons and their red-dot hint objects, and it sends each registered button click to
 * UIManager.Current.OnButtonClick. It also subscribes to money, energy, exp, level, item, role,
 * deposit, mail, quest and chat events, and OnDestroy removes them again. Those events and each
 * show of the panel lead into UpdateAll, which rewrites the labels and recomputes every hint from
 * PlayerSys, PackageSys, QuestSys and GlobalConfig. ShowButtons slides the function menu in or out
 * and refreshes the big function button's combined hint. F2 toggles a GM text input, whose text
 * GetGmInputText returns.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UICityPanel : UIPanelBehaviour
{
	/// <summary>
	/// Set in OnAwake to the most recently awakened city panel, so other code can reach it without
	/// a scene search.
	/// </summary>
	public static UICityPanel Instance
	{
		get;
		private set;
	}

    /// <summary>
    /// GM input box, hidden on awake and toggled only by F2 in OnUpdate.
    /// </summary>
    private GameObject GmInputGo_;
    // 左上布局
    // 人物名
    private UILabel Name_;
    // 等级
    private UILabel Lv_;
    // Vip等级 
    private UILabel Vip_;
    /// <summary>
    /// Last VIP level written to the account "VIP" tag. It starts at -1, so the first UpdateVip
    /// retags unless GetVipLevel itself returns -1.
    /// </summary>
    private Int32 VipLevel_;
    // 经验条
    private UISlider ExpBar_;
    // 中上布局
    // 体力
    private UILabel Energy_;
    // 游戏币
    private UILabel Gold_;
    // 充值币
    private UILabel Coins_;

    // 功能菜单栏
    #region Menu
    private UITweener ButtonsPotition_;
    // “活动”  //活动
    private GameObject ActivityHint_;
    // “副本”  //奖励
    private GameObject RewardHint_;
    // “邮件”  //邮件
    private GameObject MailHint_;
    // “任务”  //委托
    private GameObject TaskHint_;
    // “背包”  //背包
    private GameObject PackageHint_;
    // “角色”  //角色
    private GameObject HeroHint_;

    //功能大按钮
    private GameObject FuncHint_; //功能红点提示
    /// <summary>
    /// Scale and rotation tweens on the big function button. They play in reverse while the menu is
    /// open and forward while it is closed, opposite to the menu's own position tween.
    /// </summary>
    private TweenScale FuncSprite1_; //Sprite1动画
    private TweenRotation FuncSprite2_;//Sprite2动画
    private TweenRotation FuncSprite3_;//Sprite3动画
    private TweenRotation FuncSprite4_;//Sprite4动画

    #endregion

    // 玩家按钮
    // 聊天
    private GameObject ChatHint_;

    /// <summary>
    /// Root of the energy, gold and coins strip whose labels OnAwake reads.
    /// </summary>
    private GameObject InfoPanel_;

    // 功能栏收缩状态
    private bool FuncBarIsOpen_;

    /// <summary>
    /// Portrait widget on the same PlayerButton transform that also gets a click trigger in
    /// OnAwake; UpdatePlayerIcon sets its icon.
    /// </summary>
    private UIElements.UIRole Role_;

    //七日豪礼按钮
    private UIElements.UIBase SevenDayGiftButton_;
    /// <summary>
    /// Red dot and pulsing icon tween of the seven-day gift button, switched together by
    /// UpdateSevenDay.
    /// </summary>
    private GameObject SevenDayHint_;
    private TweenScale SevenDayScale_;

    //签到按钮
    private GameObject SigninHint_;
    /// <summary>
    /// Pulse tween on the sign-in button background, enabled only while SigninHint_ is shown.
    /// </summary>
    private TweenScale SigninHintScale_;

    //充值按钮
    private UISprite RechargeButtonSprite_;
    /// <summary>
    /// RechargeButtonSprite_ and RechargeHintScale_ both come from RechargeButton/Background, so
    /// the sprite swap and the pulse act on one widget.
    /// </summary>
    private GameObject RechargeHint_;
    private TweenScale RechargeHintScale_;

    /// <summary>
    /// Most Update* methods dereference the widgets found here without null checks, so this must
    /// run before them. Every child path is fixed: if a node is renamed in the prefab, FindChild
    /// returns null and the following GetComponent or gameObject access throws.
    /// </summary>
    protected override void OnAwake()
    {
        Instance = this;
        // 左上布局
        Transform Top_Anchor_Tweener = this.transform.FindChild("Top_Anchor/Tweener");
        // 右上布局
        Transform TopRight_Anchor = this.transform.FindChild("TopRight_Anchor");
        // 下布局
        Transform Bottom_Anchor_Tweener = this.transform.FindChild("Bottom_Anchor/Tweener");
        // 左下布局
        Transform BottomLeft_Anchor_Tweener = this.transform.FindChild("BottomLeft_Anchor/Tweener");
        // 功能菜单栏
        Transform menu = Bottom_Anchor_Tweener.FindChild("Buttons/ButtonsPosition");
        // 左中布局
        Transform Center_Anchor_Tweener_GmInput = this.transform.FindChild("Center_Anchor/Tweener/GMInput");

        // The info strip sits beside this panel under the same parent, so it is looked up from
        // transform.parent and its visibility is set separately through SetInfoPanelActive.
        Transform infoPanel_Tweener_Top_Anchor = this.transform.parent.FindChild("InfoPanel/Top_Anchor/Tweener");
        InfoPanel_ = infoPanel_Tweener_Top_Anchor.gameObject;

        GmInputGo_ = Center_Anchor_Tweener_GmInput.gameObject;
        // The GM input starts hidden; only F2 in OnUpdate reveals it.
        GmInputGo_.SetActive(false);

        // 人物名
        Name_ = Top_Anchor_Tweener.FindChild("PlayerInfo/Name").GetComponent<UILabel>();
        // 等级
        Lv_ = Top_Anchor_Tweener.FindChild("PlayerInfo/Lv").GetComponent<UILabel>();
        // Vip等级 
        Vip_ = Top_Anchor_Tweener.FindChild("PlayerInfo/Vip").GetComponent<UILabel>();
        // 经验条
        ExpBar_ = Top_Anchor_Tweener.FindChild("PlayerInfo/LvBar").GetComponent<UISlider>();
        // 体力
        Energy_ = infoPanel_Tweener_Top_Anchor.FindChild("EnergyInfo/Energy").GetComponent<UILabel>();
        // 游戏币
        Gold_ = infoPanel_Tweener_Top_Anchor.FindChild("GoldInfo/Gold").GetComponent<UILabel>();
        // 充值币
        Coins_ = infoPanel_Tweener_Top_Anchor.FindChild("CoinsInfo/Coins").GetComponent<UILabel>();
        FuncHint_ = Bottom_Anchor_Tweener.FindChild("FuncButton/Hint").gameObject;
        FuncSprite1_ = Bottom_Anchor_Tweener.FindChild("FuncButton/1").GetComponent<TweenScale>();
        FuncSprite2_ = Bottom_Anchor_Tweener.FindChild("FuncButton/2").GetComponent<TweenRotation>();
        FuncSprite3_ = Bottom_Anchor_Tweener.FindChild("FuncButton/3").GetComponent<TweenRotation>();
        FuncSprite4_ = Bottom_Anchor_Tweener.FindChild("FuncButton/4").GetComponent<TweenRotation>();

        // 功能菜单栏
        ButtonsPotition_ = menu.GetComponent<TweenPosition>();
        // Kept disabled so the menu tween does not play by itself; it is driven through
        // PlayForward and PlayReverse, and ShowButtons re-enables it when needed.
        ButtonsPotition_.enabled = false;
        // “活动”  //活动
        ActivityHint_ = menu.FindChild("ActivityButton/Hint").gameObject;
        // “副本”  //奖励
        RewardHint_ = menu.FindChild("RewardButton/Hint").gameObject;
        // “邮件”  //邮件
        MailHint_ = menu.FindChild("MailButton/Hint").gameObject;
        // “任务”  //委托
        TaskHint_ = menu.FindChild("TaskButton/Hint").gameObject;
        // “背包”  //背包
        PackageHint_ = menu.FindChild("PackageButton/Hint").gameObject;
        // “角色”  //角色
        HeroHint_ = menu.FindChild("HeroButton/Hint").gameObject;

        // 玩家按钮
        // 聊天
        GameObject chatGameObject = BottomLeft_Anchor_Tweener.FindChild("ChatButton").gameObject;
        ChatHint_ = chatGameObject.transform.FindChild("Hint").gameObject;
        // The chat dot starts hidden; ChatSys_EventUpdateChat and SetChatHintActive are what turn
        // it on.
        ChatHint_.SetActive(false);
        chatGameObject.SetActive(true);
        UIElements.UIBase chatBase = new UIElements.UIBase(chatGameObject.transform);
        // Each clickable element forwards to the shared UIManager.Current.OnButtonClick, so the
        // manager decides what a click does. temp is reused because only the registration is
        // needed for most buttons.
        chatBase.SetClickTrigger(new EventDelegate.Callback(UIManager.Current.OnButtonClick));

        UIElements.UIBase temp;
        temp = new UIElements.UIBase(Top_Anchor_Tweener.FindChild("PlayerInfo/PlayerButton"));
        temp.SetClickTrigger(new EventDelegate.Callback(UIManager.Current.OnButtonClick));

        //七日豪礼按钮
        SevenDayGiftButton_ = new UIElements.UIBase(Top_Anchor_Tweener.FindChild("SevenDayGiftPanel"));
        SevenDayGiftButton_.SetClickTrigger(new EventDelegate.Callback(UIManager.Current.OnButtonClick));
        // Hint and GiftIcon are looked up under the gift button's root so UpdateSevenDay can
        // toggle them.
        SevenDayHint_ = SevenDayGiftButton_.RootTransform.FindChild("Hint").gameObject;
        SevenDayScale_ = SevenDayGiftButton_.RootTransform.Find("GiftIcon").GetComponent<TweenScale>();

        temp = new UIElements.UIBase(infoPanel_Tweener_Top_Anchor.FindChild("EnergyInfo/RestoreEnergyButton"));
        temp.SetClickTrigger(new EventDelegate.Callback(UIManager.Current.OnButtonClick));
        temp = new UIElements.UIBase(infoPanel_Tweener_Top_Anchor.FindChild("GoldInfo/RestoreGoldButton"));
        temp.SetClickTrigger(new EventDelegate.Callback(UIManager.Current.OnButtonClick));
        temp = new UIElements.UIBase(infoPanel_Tweener_Top_Anchor.FindChild("CoinsInfo/RestoreCoinsButton"));
        temp.SetClickTrigger(new EventDelegate.Callback(UIManager.Current.OnButtonClick));

        // 右上布局

        //右上的充值按钮
        temp = new UIElements.UIBase(TopRight_Anchor.FindChild("RechargeButton"));
        temp.SetClickTrigger(new EventDelegate.Callback(UIManager.Current.OnButtonClick));

        //签到按钮
        temp = new UIElements.UIBase(TopRight_Anchor.FindChild("SigninButton"));
        temp.SetClickTrigger(new EventDelegate.Callback(UIManager.Current.OnButtonClick));
        SigninHint_ = temp.RootTransform.FindChild("Hint").gameObject;
        SigninHintScale_ = temp.RootTransform.FindChild("Background").GetComponent<TweenScale>();

        temp = new UIElements.UIBase(Bottom_Anchor_Tweener.FindChild("FuncButton"));
        temp.SetClickTrigger(new EventDelegate.Callback(UIManager.Current.OnButtonClick));
        temp = new UIElements.UIBase(menu.FindChild("RewardButton"));
        temp.SetClickTrigger(new EventDelegate.Callback(UIManager.Current.OnButtonClick));
        temp = new UIElements.UIBase(menu.FindChild("MailButton"));
        temp.SetClickTrigger(new EventDelegate.Callback(UIManager.Current.OnButtonClick));
        temp = new UIElements.UIBase(menu.FindChild("TaskButton"));
        temp.SetClickTrigger(new EventDelegate.Callback(UIManager.Current.OnButtonClick));
        temp = new UIElements.UIBase(menu.FindChild("PackageButton"));
        temp.SetClickTrigger(new EventDelegate.Callback(UIManager.Current.OnButtonClick));
        temp = new UIElements.UIBase(menu.FindChild("HeroButton"));
        temp.SetClickTrigger(new EventDelegate.Callback(UIManager.Current.OnButtonClick));
        temp = new UIElements.UIBase(menu.FindChild("ActivityButton"));
        temp.SetClickTrigger(new EventDelegate.Callback(UIManager.Current.OnButtonClick));

        temp = new UIElements.UIBase(Center_Anchor_Tweener_GmInput.FindChild("GMButton"));
        temp.SetClickTrigger(new EventDelegate.Callback(UIManager.Current.OnButtonClick));

        Role_ = new UIElements.UIRole(Top_Anchor_Tweener.FindChild("PlayerInfo/PlayerButton"));

        RechargeButtonSprite_ = TopRight_Anchor.Find("RechargeButton/Background").GetComponent<UISprite>();
        RechargeHint_ = TopRight_Anchor.Find("RechargeButton/Hint").gameObject;
        RechargeHintScale_ = TopRight_Anchor.Find("RechargeButton/Background").GetComponent<TweenScale>();

        //注册事件
        PackageSys.EventUpdateMoney += new System.Action<int, int>(PackageSys_EventUpdateMoney);
        PlayerSys.EventUpdateEnergy += new System.Action<int>(AccountSys_EventUpdateEnergy);
        PlayerSys.EventUpdateHeroPoint += new System.Action<int>(AccountSys_EventUpdateHeroPoint);
        PlayerSys.EventUpdateExp += new System.Action<int, int>(AccountSys_EventUpdateExp);
        PlayerSys.EventUpdateLevel += new System.Action<int, int>(AccountSys_EventUpdateLevel);
        PackageSys.OnAddItem += new System.Action<int, int>(PackageSys_OnAddItem);
        PlayerSys.EventDrawRoleUpdated += new System.Action<proto.S2CAddRole>(AccountSys_EventDrawRoleUpdated);
        PlayerSys.EventDeposit += new System.Action(AccountSys_EventDeposit);
        PlayerSys.EventUpdateMail += new System.Action<proto.S2CMail.UpdateType, int>(AccountSys_EventUpdateMail);
        QuestSys.EventSubmitQuest += new System.Action<proto.S2CSubmitQuest>(QuestSys_EventSubmitQuest);
        ChatSys.EventUpdateChat += new System.Action<proto.S2CChat>(ChatSys_EventUpdateChat);

        // Opens the function menu at start: the menu tween plays forward and the button tweens
        // play in reverse, which matches FuncBarIsOpen_ being set to true just after.
        ButtonsPotition_.PlayForward();
        FuncSprite1_.PlayReverse();
        FuncSprite2_.PlayReverse();
        FuncSprite3_.PlayReverse();
        FuncSprite4_.PlayReverse();
        FuncBarIsOpen_ = true;

        VipLevel_ = -1;
    }

    protected override void OnUpdate()
    {
        // Each time F2 brings the GM input back, its first child label is cleared, so
        // GetGmInputText starts from empty text.
        if (Input.GetKeyUp(KeyCode.F2))
        {
            GmInputGo_.SetActive(!GmInputGo_.activeSelf);

            if (GmInputGo_.activeSelf)
            {
                GmInputGo_.GetComponentInChildren<UILabel>().text = string.Empty;
            }
        }
    }

    protected override IEnumerator OnStart()
    {
        yield return null;
    }

    /// <summary>
    /// Removes each of the eleven handlers added in OnAwake. Passing a new delegate for the same
    /// method and instance works because C# delegates with equal target and method compare equal.
    /// Any handler added in OnAwake needs a matching removal here.
    /// </summary>
    void OnDestroy()
    {
        PackageSys.EventUpdateMoney -= new System.Action<int, int>(PackageSys_EventUpdateMoney);
        PlayerSys.EventUpdateEnergy -= new System.Action<int>(AccountSys_EventUpdateEnergy);
        PlayerSys.EventUpdateHeroPoint -= new System.Action<int>(AccountSys_EventUpdateHeroPoint);
        PlayerSys.EventUpdateExp -= new System.Action<int, int>(AccountSys_EventUpdateExp);
        PlayerSys.EventUpdateLevel -= new System.Action<int, int>(AccountSys_EventUpdateLevel);
        PackageSys.OnAddItem -= new System.Action<int, int>(PackageSys_OnAddItem);
        PlayerSys.EventDrawRoleUpdated -= new System.Action<proto.S2CAddRole>(AccountSys_EventDrawRoleUpdated);
        PlayerSys.EventDeposit -= new System.Action(AccountSys_EventDeposit);
        QuestSys.EventSubmitQuest -= new System.Action<proto.S2CSubmitQuest>(QuestSys_EventSubmitQuest);
        PlayerSys.EventUpdateMail -= new System.Action<proto.S2CMail.UpdateType, int>(AccountSys_EventUpdateMail);
        ChatSys.EventUpdateChat -= new System.Action<proto.S2CChat>(ChatSys_EventUpdateChat);
    }

    protected override void OnBeginDestroy()
    {
    }

    /// <summary>
    /// Every show refreshes the whole HUD, and OnReShow routes here too. This catches up on the
    /// mail and quest events that were skipped while the panel was inactive.
    /// </summary>
    protected override void OnShow(params object[] args)
    {
        UpdateAll();
    }
    protected override void OnReShow()
    {
        OnShow();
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
    /// Casts back to TweenPosition because OnAwake stored that component in the UITweener field.
    /// The result is true only when the menu sits exactly on the tween's to endpoint, so it is
    /// false while the slide is still moving and after a reverse play.
    /// </summary>
    public bool IsActiveFunctionButtons()
    {
        return ButtonsPotition_.transform.localPosition == ((TweenPosition)ButtonsPotition_).to;
    }

    /// <summary>
    /// This is a coroutine, so callers must start it with StartCoroutine. It records the requested
    /// state first so that UpdateFuncHint after the wait sees it. It then enables the menu tweener
    /// that OnAwake disabled and plays the menu and the function button tweens in opposite
    /// directions.
    /// </summary>
    public IEnumerator ShowButtons(bool show)
    {
        FuncBarIsOpen_ = show;
        if (!ButtonsPotition_.enabled)
        {
            ButtonsPotition_.enabled = true;
        }

        if (show)
        {
            ButtonsPotition_.PlayForward();
            FuncSprite1_.PlayReverse();
            FuncSprite2_.PlayReverse();
            FuncSprite3_.PlayReverse();
            FuncSprite4_.PlayReverse();
        }
        else
        {
            ButtonsPotition_.PlayReverse();
            FuncSprite1_.PlayForward();
            FuncSprite2_.PlayForward();
            FuncSprite3_.PlayForward();
            FuncSprite4_.PlayForward();
        }
        // The position check waits 0.4 seconds. If the slide takes longer than that,
        // IsActiveFunctionButtons still reports false, and the novice guide receives the Clear
        // check instead of the FuncButton click check.
        yield return new WaitForSeconds(0.4f);
        //更新提示
        UpdateFuncHint();
        if (IsActiveFunctionButtons())
            NoviceGuide.Instance.CheckNoviceGuide("Click", "FuncButton");
        else
            NoviceGuide.Instance.CheckNoviceGuide("Clear", string.Empty);
    }

    public void SetChatHintActive(bool src)
    {
        ChatHint_.SetActive(src);
    }

    public void ShowPropertyTitle(bool src)
    {
    }

    public void ClearChildPanel()
    {
    }

    /// <summary>
    /// Reads the first UILabel under the GM input, which is the same label OnUpdate clears.
    /// </summary>
    public string GetGmInputText()
    {
        return GmInputGo_.GetComponentInChildren<UILabel>().text;
    }

    public void SetInfoPanelActive(bool src)
    {
        InfoPanel_.SetActive(src);
    }

    //关闭底框 没有关闭自己
    public void ClosePanel(string srcPanel)
    {
        // Does nothing when the panel is already inactive. Otherwise it runs the base Close
        // coroutine, unless the request came from "ChatPanel".
        if (GetActiveSelf())
        {
            if (srcPanel == "ChatPanel")//如果是由聊天打开的则不关闭聊天
            {
                return;
            }
            StartCoroutine(this.Close());
        }
    }

    /// <summary>
    /// Skips the call when the panel is already active. Otherwise it starts the base ReShow
    /// coroutine and turns the separately parented info strip back on.
    /// </summary>
    public void ReShowPanel()
    {
        if (GetActiveSelf())
        {
            return;
        }
        StartCoroutine(ReShow());
        SetInfoPanelActive(true);
    }

    /// <summary>
    /// The first argument feeds the gold notice and the second the coins notice. The labels refresh
    /// on every call, but a float notice appears only for a positive amount, so zero or a negative
    /// value shows nothing.
    /// </summary>
    private void PackageSys_EventUpdateMoney(int arg1, int arg2)
    {
        UpdateAll();
        if (arg1 > 0)
            FloatNotice.mInstance.SetNotice(FloatNotice.Type.GainGold, arg1, arg1);
        if (arg2 > 0) //同时获得游戏币和充值币有问题
            FloatNotice.mInstance.SetNotice(FloatNotice.Type.GainCoins, arg2, arg2);
    }

    private void AccountSys_EventUpdateEnergy(int obj)
    {
        this.UpdateAll();
        if (obj > 0)
            FloatNotice.mInstance.SetNotice(FloatNotice.Type.GainEnery, obj, obj);
    }

    private void AccountSys_EventUpdateHeroPoint(int obj)
    {
        if (obj > 0)
            FloatNotice.mInstance.SetNotice(FloatNotice.Type.GainHeroPoint, obj, obj);
    }

    /// <summary>
    /// The notice shows the difference, e.g. oldExp 120 and newExp 150 give 30. Unlike the other
    /// handlers, it passes -1 as the first notice value and does not check for a positive gain.
    /// </summary>
    private void AccountSys_EventUpdateExp(int oldExp, int newExp)
    {
        FloatNotice.mInstance.SetNotice(FloatNotice.Type.GainExp, -1, newExp - oldExp);
        this.UpdateAll();
    }

    private void AccountSys_EventUpdateLevel(int oldLevel, int newLevel)
    {
        this.UpdateAll();
    }

    /// <summary>
    /// index is a slot in PackageSys.Items. The notice carries that slot's item Id and the added
    /// count, and only positive counts produce one.
    /// </summary>
    private void PackageSys_OnAddItem(int index, int count)
    {
        if (count > 0)
            FloatNotice.mInstance.SetNotice(FloatNotice.Type.GainItem, PackageSys.Items[index].Id, count);
    }

    private void AccountSys_EventDrawRoleUpdated(proto.S2CAddRole obj)
    {
        // Looks up the new role through obj.role_index and announces its Id with a count of 1.
        FloatNotice.mInstance.SetNotice(FloatNotice.Type.GainHero, PlayerSys.GetRole(obj.role_index).Id, 1);
    }

    private void AccountSys_EventDeposit()
    {
        UpdateAll();
    }

    private void AccountSys_EventUpdateMail(proto.S2CMail.UpdateType arg1, int arg2)
    {
        // Skipped while the panel's GameObject is inactive; the UpdateAll in OnShow picks the
        // change up later.
        if (!this.gameObject.activeSelf)
            return;
        UpdateAll();
    }

    private void ChatSys_EventUpdateChat(proto.S2CChat msg)
    {
        // Lights the chat button's dot only while ChatPanel.Instance is null.
        if (ChatPanel.Instance == null)
        {
            SetChatHintActive(true);
        }
    }

    private void QuestSys_EventSubmitQuest(proto.S2CSubmitQuest msg)
    {
        // Also ignores failed submissions, so only a successful quest submit refreshes the HUD.
        if (!this.gameObject.activeSelf || !msg.success)
            return;
        UpdateAll();
    }

    // 取得p的右下角坐标 且更新go

    private void UpdateNoticePosition(GameObject p, GameObject go){
        // Places go 32 units right of p's local x at a fixed local y of 60, and sets its
        // TweenPosition to move 20 units up from there. For example, p at x 100 gives from (132,
        // 60, 0) and to (132, 80, 0). An inactive go is left untouched.
        if (!go.activeSelf)
            return;
		Vector3 pos = new Vector3(p.transform.localPosition.x + 32.0f, 60.0f, 0.0f);
        go.transform.localPosition = pos;// 在左边底部显示随时间浮动

        //设置浮动动画
        TweenPosition tp = go.GetComponent<TweenPosition>() as TweenPosition;
        tp.from = pos;
        tp.to = pos + new Vector3(0.0f, 20f, 0f);
    }

    // 游戏币、充值币刷新
    private void UpdateMoney()
    {
        // Unlike most Update* methods, these label refreshes skip a missing label instead of
        // throwing.
        if (Gold_ != null)
        {
            Gold_.text = PackageSys.GetGoldStr().ToString();
        }

        if (Coins_ != null)
        {
            Coins_.text = PackageSys.GetCoins().ToString();
        }
    }

    private void UpdateVip()
    {
        if (Vip_ != null)
        {
            Vip_.text = PlayerSys.GetVipLevel().ToString();

            // Compares against the cached VipLevel_, so the "VIP" account tag is removed and
            // re-added only when the level changes; the cache is updated either way.
            if (VipLevel_ != PlayerSys.GetVipLevel())
            {
                DCAccount.removeTag("VIP", string.Empty);
                DCAccount.addTag("VIP", PlayerSys.GetVipLevel().ToString());
            }
            VipLevel_ = PlayerSys.GetVipLevel();
        }
    }

    // 渲染体力
	private void UpdateEnergy() {
		if(Energy_ != null) {
			// Rendered as current over max, e.g. 45 / 120.
			Energy_.text = PlayerSys.GetEnergy().ToString() + " / " + PlayerSys.GetMaxEnergy().ToString();
		}
	}

    // 渲染姓名
	private void UpdateName() {
		if(Name_ != null) {
			Name_.text = PlayerSys.GetName();
		}
	}

    // 渲染等级
    private void UpdateLevel() {
		int currLevel = PlayerSys.GetLevel();
        if(Lv_ != null) {
			Lv_.text = currLevel.ToString();
        }
    }

    private void UpdateExpBar(){
		int currLevel = PlayerSys.GetLevel();
		// Progress is measured against the next level's LevelupReference: current exp divided by
		// its player_exp, so 150 of 600 gives 0.25. When there is no reference for level + 1, the
		// bar is drawn full.
		proto.LevelupReference lvlupRef =  GlobalConfig.GetLevelUpReference(currLevel + 1);
		if(ExpBar_ != null) {
			ExpBar_.value = lvlupRef == null ? 1.0f : (float)PlayerSys.GetExp() / (float)lvlupRef.player_exp;
		}
    }

    /// <summary>
    /// The hint part depends on order: UpdateFuncHint reads the mail, hero, package and activity
    /// dots and the task and reward sprites, so it must stay after the Update*Hint calls that set
    /// them.
    /// </summary>
    public void UpdateAll(){
    	/* 更新 人物名、Vip数值、等级、游戏币、充值币、 体力值、经验条、顶部玩家头像的Icon 、顶部菜单栏红点提示*/

    	//主界面上的属性方框
		UpdateMoney();
		UpdateEnergy();
		UpdateLevel();
        UpdateVip();
		UpdateExpBar();
        UpdatePlayerIcon(); //现在要求用角色头像，稍微有点局限。

        UpdateName();
        UpdateMailHint();
        UpdateHeroHint();
        UpdateTaskHint();
        UpdateRewardHint();
        UpdateActivityHint();
        UpdatePackageHint();
        UpdateFuncHint();
        UpdateSevenDay();
        UpdateSigninHint();
        UpdateRechargeButton();
    }

    private void UpdateSevenDay()
    {
        // Looks for the player's NGS activity whose id equals the configured LogInDay activity
        // reference, then checks whether open-server awards exist for its next step, level_size()
        // + 1. The first match with awards shows the gift button, keeps the activity in NGSListObj
        // and ends the search.
        proto.NGSActivity NGSListObj = null;
        List<proto.NGSActivity> mAll = PlayerSys.GetNGSActivityList();
        bool b = false;
        foreach (proto.NGSActivity m in mAll)
        {
            if (m.id == GlobalConfig.GetNgsActivityReferenceByCondition(proto.NGSActivityReference.NGSAType.LogInDay).id)
            {
                List<proto.AwardReference> awardList = GlobalConfig.GetOpenServerAwardReference((int)proto.OpenServerActivityReference.OpenServerActType.ActivityNgs,
                    m.id, m.level_size() + 1);
                if (awardList.Count > 0)
                {
                    SevenDayGiftButton_.SetActive(true);
                    b = true;
                    NGSListObj = m;
                    break;
                }
            }
        }

        // If no activity matches, or none has awards left, the whole button is hidden.
        if (!b)
        {
            SevenDayGiftButton_.SetActive(false);
        }
        else
        {
            // nextdate is read as seconds from 1970-01-01 with 28800 added. While server time is
            // still before that moment the dot and pulse stay off; once it is reached they turn on
            // and the icon pulse plays.
            DateTime dt = new DateTime(1970, 1, 1).AddSeconds(NGSListObj.nextdate + 28800);
            DateTime dt1 = Global.GetServerTime();
            TimeSpan ts = dt1 - dt;
            if (ts.Ticks < 0)
            {
                SevenDayHint_.SetActive(false);
                SevenDayScale_.enabled = false;
                return;
            }
            SevenDayHint_.SetActive(true);
            SevenDayScale_.enabled = true;
            SevenDayScale_.PlayForward();
        }
    }

    private void UpdateSigninHint()
    {
        // The dot and pulse show once server time has passed the next sign-in time. TotalDays > 0
        // holds for any positive gap, even a single second.
        DateTime sigTime = PlayerSys.GetNextTime((int)proto.AwardReference.NextTimeType.Sig);

        if ((Global.GetServerTime() - sigTime).TotalDays > 0)
        {
            SigninHint_.SetActive(true);
            SigninHintScale_.enabled = true;
            SigninHintScale_.PlayForward();
        }
        else
        {
            SigninHint_.SetActive(false);
            SigninHintScale_.enabled = false;
        }
    }

    private void UpdateRechargeButton()
    {
        // Uses sprite "ico_cz" once the first-deposit award has been taken and "ico_sc" before
        // that.
        if (PlayerSys.IsGetFirstDepositAward())
            Global.SetSprite(RechargeButtonSprite_, "ico_cz");
        else
            Global.SetSprite(RechargeButtonSprite_, "ico_sc");

        // The hint shows when the player has deposited but not taken the first-deposit award, or
        // when the VIP level exceeds the number of VIP level-up prizes in history, e.g. VIP 3 with
        // 2 entries.
        if ((PlayerSys.GetTotalDeposit() > 0 && !PlayerSys.IsGetFirstDepositAward()) ||
            PlayerSys.GetVipLevel() > PlayerSys.GetVipLevelUpPrizeHistory().Count)
        {
            RechargeHint_.SetActive(true);
            RechargeHintScale_.enabled = true;
            RechargeHintScale_.PlayForward();
        }
        else
        {
            RechargeHint_.SetActive(false);
            RechargeHintScale_.enabled = false;
        }
    }

    // 玩家头像
    private void UpdatePlayerIcon()
    {
        Role_.SetIcon(Global.GetHeadIconName());
    }

    // 功能按钮提示
    private void UpdateFuncHint() {
        // While the menu is open, the big button's dot is always off. When the menu is closed, the
        // dot lights if any menu dot is active or either the task or the reward sprite is enabled,
        // so it reflects whatever the last hint updates left behind.
        FuncHint_.SetActive(FuncBarIsOpen_ ? false : (MailHint_.activeSelf || HeroHint_.activeSelf || IsTaskOrRewardFinished(true) ||
                                                   IsTaskOrRewardFinished(false) || PackageHint_.activeSelf || ActivityHint_.activeSelf));
    }

    private void UpdateMailHint()
    {
        bool mailHint = false;
        // A single unread mail is enough to light the dot; an empty dictionary leaves it off.
        Dictionary<int, proto.Mail> mails = PlayerSys.GetMails();
        if (mails.Count > 0)
        {
            foreach (KeyValuePair<int, proto.Mail> it in mails)
            {
                if (!it.Value.read)
                {
                    mailHint = true;
                    break;
                }
            }
        }
        MailHint_.SetActive(mailHint);
    }

    private void UpdateHeroHint()
    {
        bool heroHint = false;
        ClientRole[] roles = PlayerSys.GetAllRoles();
        // heroHint is overwritten for each role, so only the break keeps a true result. The loop
        // stops at the first role that any of the four Global checks flags, and null slots are
        // skipped.
        for (int i = 0; i < roles.Length; i++)
        {
            if (roles[i] == null)
            {
                continue;
            }
            ClientRole role = roles[i];
            heroHint = Global.CheckHintEquip(role) || Global.CheckHintRune(role) || Global.CheckHintSoulStone(role) || Global.CheckHintDraug(role);
            if (heroHint)
            {
                break;
            }
        }
        HeroHint_.SetActive(heroHint);
    }

    private bool CheckTask(bool bTask, ref int todoNum)
    {
        todoNum = 0;
        bool hasfinished = false;
        List<ClientQuest> quests = bTask ? QuestSys.GetMainQuests() : QuestSys.GetEverydayQuests();
        for (int i = 0; i < quests.Count; i++)
        {
            if (quests[i] == null)
            {
                continue;
            }
            ClientQuest quest = quests[i];
            if (!quest.Finish)
            {
                ++todoNum;
            }
            else
            {
                hasfinished = true;
            }
        }
        return hasfinished;
    }

    private void UpdateTaskHint()
    {
        UpdateTaskOrRewardHint(true);//任务
    }

    private void UpdateRewardHint()
    {
        UpdateTaskOrRewardHint(false);//副本
    }

    private void UpdateActivityHint()
    {
        // Always hides the activity dot, so after UpdateAll it never adds to the function button's
        // combined hint.
        ActivityHint_.SetActive(false);
    }

    private void UpdatePackageHint()
    {
        // Lights the package dot for the first item of item_type 3 whose role_level the player has
        // reached, and hides it if there is none. Null slots are skipped.
        ClientItem[] items = PackageSys.GetItemList();
        foreach (ClientItem it in items)
        {
            if (it == null)
                continue;
            if (it.Reference.item_type == 3 && PlayerSys.GetLevel() >= it.Reference.role_level)  //礼包物品
            {
                PackageHint_.SetActive(true);
                return;
            }
        }
        PackageHint_.SetActive(false);
    }

    /// <summary>
    /// The task side uses TaskHint_ and the reward side uses RewardHint_. A finished quest, or on
    /// the reward side a pending VIP daily reward, shows the Hint sprite with a blank Label.
    /// Otherwise the Label shows the unfinished count capped at "99" (120 shows "99") and the
    /// sprite is hidden.
    /// </summary>
    private void UpdateTaskOrRewardHint(bool bTask)
    {
        GameObject go = bTask ? TaskHint_ : RewardHint_;
        UILabel todoNumLabel = go.transform.FindChild("Label").GetComponent<UILabel>();
        UISprite hint = go.transform.FindChild("Hint").GetComponent<UISprite>();
        int todoNum = 0;
        bool hasfinished = CheckTask(bTask, ref todoNum);
        if (!bTask && PlayerSys.HaveVipDailyReward())
        {
            hasfinished = true;
        }
        if (!hasfinished)
        {
            todoNumLabel.text = todoNum > 99 ? "99" : todoNum.ToString();
            hint.enabled = false;
        }
        else
        {
            todoNumLabel.text = string.Empty;
            hint.enabled = true;
        }

        // The whole element is hidden only when nothing is finished and nothing is pending, e.g.
        // an empty quest list.
        if (!hasfinished && todoNum <= 0)
        {
            go.SetActive(false);
        }
        else
        {
            go.SetActive(true);
        }
    }

    private bool IsTaskOrRewardFinished(bool bTask)
    {
        GameObject go = bTask ? TaskHint_ : RewardHint_;
        // Reads the sprite state that the last UpdateTaskOrRewardHint left, not live quest data.
        UISprite hint = go.transform.FindChild("Hint").GetComponent<UISprite>();
        return hint.enabled;
    }

    void RefreshBox()
    {
    }

}
