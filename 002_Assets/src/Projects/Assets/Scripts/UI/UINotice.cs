/*
 * Drives a single modal message box that either shows plain information or asks the player to
 * confirm an action, such as a purchase, a reset or leaving a fight. Each public Set or Show
 * method writes the text, stores an operation type and any parameters it needs in shared fields,
 * then calls SetButtons, which activates the box and lays out the OK and Cancel buttons. When OK
 * is pressed, OnOkClick reads the stored operation type and parameters to send the matching
 * request or open a panel. It then hides the box unless the handler switched it to another
 * operation. Cancel only hides the box, and the box also shows plain notices by itself when
 * recharge or monthly-card results arrive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using proto;


public class UINotice : MonoBehaviour
{
    /// <summary>
    /// Whatever is assigned in the inspector is replaced in Awake by the UILabel on the child named
    /// "Label".
    /// </summary>
    public UILabel Label;

    public UIElements.UIBase mCancelButton;
    public UIElements.UIBase mOkButton;

    // used if message box is consumption notice
    private C2SConsumption.MainType mMainType;
    /// <summary>
    /// Second key passed with mMainType to the consumption lookup and request; store refreshes put
    /// the current refresh count here, and Harvest sends it as the first argument.
    /// </summary>
    private Int32 mSubType;
    private Int32 mIndex;
    /// <summary>
    /// mParam1 to mParam3 are shared slots whose meaning depends on mOperateType: hero, item and
    /// material for upgradeEquip; section id for abysmFight and Garrison; role id for the draug
    /// prompts; the refresh count for ReSetFogForest.
    /// </summary>
    private Int32 mParam1;
    private Int32 mParam2;
    private Int32 mParam3;
    /// <summary>
    /// Set only by BuyThings when the type is resetMap, and read only in the resetMap branch of
    /// OnOkClick.
    /// </summary>
    private Int32 mMapInfoId;
    /// <summary>
    /// Roles to garrison, kept by SetGarrisonNotice and passed unchanged to
    /// StrongHoldSys.SendGarrison when OK is pressed.
    /// </summary>
    private List<ClientRole> ClientRole;
    /// <summary>
    /// Reset count at the time the prompt opened; the resetMap request sends this value plus one.
    /// </summary>
    private Int32 mResetTime;

    /// <summary>
    /// Selects which branch of OnOkClick runs. Every Set or Show method must assign it before
    /// showing the box, or OK would repeat the previous prompt's action.
    /// </summary>
    private _OperateType mOperateType = new _OperateType();

    /// <summary>
    /// Set by SetRefreshStoreNotice: false when no consumption entry exists for that refresh, true
    /// when one does.
    /// </summary>
    bool BSendMessage_;

    void Awake()
    {
        // Publishes this component through the static Instance property, so the box that ran Awake
        // last is the one other code reaches.
        Instance = this;
        Label = transform.Find("Label").GetComponent<UILabel>();
        mOkButton = new UIElements.UIBase(transform.Find("Ok"));
        mOkButton.SetClickTrigger(OnOkClick);
        mCancelButton = new UIElements.UIBase(transform.Find("Cancel"));
        mCancelButton.SetClickTrigger(OnCancelClick);

        // Points every NGUI UIButtonMessage below this object at this GameObject, so their
        // messages reach the handlers on this component.
        UIButtonMessage[] uibArray = transform.GetComponentsInChildren<UIButtonMessage>();
        foreach (UIButtonMessage uib in uibArray)
        {
            uib.target = gameObject;
        }
        
        mSubType = 0;
        // Starts hidden; each prompt method reopens the box through SetButtons.
        HideGameObject();
        Label.pivot = UIWidget.Pivot.Center;

        // These static events are removed again in OnDestroy, so a destroyed box is never called
        // back.
        PlayerSys.EventOnRechargeSucess += PlayerSys_EventOnRechargeSucess;
        PlayerSys.EventOnMonthlyCard += PlayerSys_EventOnMonthlyCard;
    }
    void PlayerSys_EventOnRechargeSucess(S2CRecharge msg)
    {
        // Shows the coin amount from the first recharge entry in the message, formatted into
        // system notice 500023, with only an OK button.
        ShowNotice(String.Format(Global.GetSysNotice(500023), msg.recharge(0).coins), true, UIWidget.Pivot.Center);
    }

    void PlayerSys_EventOnMonthlyCard(S2CMonthlyCard msg)
    {
        // A failed monthly-card purchase shows nothing here.
        if (!msg.sucess)
        {
            return;
        }

        ShowNotice(Global.GetSysNotice(500321), true, UIWidget.Pivot.Center);
    }

    void OnDestroy()
    {
        PlayerSys.EventOnRechargeSucess -= PlayerSys_EventOnRechargeSucess;
        PlayerSys.EventOnMonthlyCard -= PlayerSys_EventOnMonthlyCard;
    }

    IEnumerator HideWindow()
    {
        // Waits two seconds, then hides the box; used only by the "nothing" button layout so such
        // notices close by themselves.
        yield return new WaitForSeconds(2);
        HideGameObject();
    }

    /// <summary>
    /// Lays out the buttons for a prompt and makes the box visible. The activation has to come
    /// first, because Unity cannot start the auto-hide coroutine on an inactive GameObject. Each
    /// layout sets positions again, because onlyOK and onlyCancel move a button to the centre at
    /// (0, -75); "all" restores the pair to x = -120 and x = 120. The label argument goes to
    /// whichever button carries the action, and Cancel always gets notice 500110 in the two-button
    /// layout.
    /// </summary>
    void SetButtons(_ButtonType type, string label)
    {
        gameObject.SetActive(true);
        if (type == _ButtonType.all)
        {
            mOkButton.SetActive(true);
            mCancelButton.SetActive(true);
            mOkButton.SetLocalPosition(new Vector3(-120, -60, 0));
            mCancelButton.SetLocalPosition(new Vector3(120, -60, 0));
            mOkButton.SetLabel(label);
            string strText = Global.GetSysNotice(500110);
            mCancelButton.SetLabel(strText);
        }
        else if (type == _ButtonType.nothing)
        {
            mOkButton.SetActive(false);
            mCancelButton.SetActive(false);
            // The "nothing" layout has no buttons, so the box closes itself after the HideWindow
            // delay.
            StartCoroutine(HideWindow());
        }
        else if (type == _ButtonType.onlyOK)
        {
            mOkButton.SetLocalPosition(new Vector3(0, -75, 0));
            mOkButton.SetActive(true);
            mCancelButton.SetActive(false);
            mOkButton.SetLabel(label);
        }
        else if(type == _ButtonType.noButton)
        {
            mOkButton.SetActive(false);
            mCancelButton.SetActive(false);
        }
        else if (type == _ButtonType.onlyCancel)
        {
            mCancelButton.SetLocalPosition(new Vector3(0, -75, 0));
            mOkButton.SetActive(false);
            mCancelButton.SetActive(true);
            mCancelButton.SetLabel(label);
        }
    }

    public void SetNotEnoughEnergy()
    {
        // Its operation type does nothing on OK, so either button only closes the box.
        Label.pivot = UIWidget.Pivot.Center;
        mOperateType = _OperateType.notEnoughEnergy;
        // The "[f1c32e]" prefix is an NGUI colour tag that tints the whole message; most prompts
        // add it.
        Label.text = "[f1c32e]" + Global.GetSysNotice(43);
        SetButtons(_ButtonType.all, Global.GetSysNotice(500024));
    }

    /// <summary>
    /// Shared confirm prompt for purchases and resets. resetMap also stores the map id and reset
    /// count for the request, and bCenter picks centred or left-aligned text.
    /// </summary>
    public void BuyThings(string title, _OperateType type, bool bCenter = false,
                            int mapid = -1, int resetTime = -1)
    {
        if (type == _OperateType.resetMap)
        {
            mMapInfoId = mapid;
            mResetTime = resetTime;
        }
        mOperateType = type;
        Label.text = "[f1c32e]" + title;
        Label.pivot = bCenter ? UIWidget.Pivot.Center : UIWidget.Pivot.Left;
        SetButtons(_ButtonType.all, Global.GetSysNotice(500024));
        // Replaces the default OK label from SetButtons: a VIP recharge prompt gets the recharge
        // wording (500042), every other type gets 500016.
        if (type == _OperateType.vipRecharge)
        {
            mOkButton.SetLabel(Global.GetSysNotice(500042));
        }
        else
        {
            mOkButton.SetLabel(Global.GetSysNotice(500016));
        }
    }

    public void Recharge(string title, UIWidget.Pivot pivot = UIWidget.Pivot.Center)
    {
        // On OK this opens the RechargePanel; purchase prompts also fall back to this method when
        // coins run short.
        mOperateType = _OperateType.recharge;
        Label.text = "[f1c32e]" + title;
        Label.pivot = pivot;
        SetButtons(_ButtonType.all, Global.GetSysNotice(500042)); // Recharge button
    }

    public void OpenMagicAll(string title, _OperateType type)
    {
        // The type is passed in, so the same layout can serve other operations; the openMagicAll
        // branch sends the open-all treasury request with the next open count.
        mOperateType = type;
        Label.text = "[f1c32e]" + title;
        Label.pivot = UIWidget.Pivot.Center;
        SetButtons(_ButtonType.all, Global.GetSysNotice(500024)); // Yes
    }

    public void ShowNotice(string msg, bool bShowOK = true, UIWidget.Pivot pivot = UIWidget.Pivot.Center)
    {
        Label.pivot = pivot;
        // Information only: invalid matches no OnOkClick case, so OK just hides the box.
        mOperateType = _OperateType.invalid;
        Label.text = "[f1c32e]" + msg;
        if (bShowOK == true)
        {
            SetButtons(_ButtonType.onlyOK, Global.GetSysNotice(500024));
        }
        else
        {
            SetButtons(_ButtonType.noButton, Global.GetSysNotice(500024));
        }
        // Sets the OK label again after SetButtons, so it holds notice 500024 even in the noButton
        // layout, where the button is hidden.
        mOkButton.SetLabel(Global.GetSysNotice(500024));
	}

    /// <summary>
    /// The caller chooses the button layout, and the text gets no colour prefix. The default
    /// pvpconectnotice does nothing on OK but close.
    /// </summary>
    public void ShowPVPNotice(string msg,_ButtonType butType,_OperateType opType = _OperateType.pvpconectnotice)
    {
        Label.pivot = UIWidget.Pivot.Center;
        mOperateType = opType;
        Label.text = msg;
        SetButtons(butType, Global.GetSysNotice(500024));
    }

    public void ShowQuitFight(string msg)
    {
        Label.pivot = UIWidget.Pivot.Center;
        // On OK, online PVP gives up the fight and shows the defeat panel; any other map returns
        // to the main town.
        mOperateType = _OperateType.fightQuit;
        Label.text = "[f1c32e]" + msg;
        SetButtons(_ButtonType.all, Global.GetSysNotice(500024));
    }

    public void SetUpgrade(int heroIndex, int itemIndex, int materialIndex)
    {
        mOperateType = _OperateType.upgradeEquip;
        mParam1 = heroIndex;
        mParam2 = itemIndex;
        mParam3 = materialIndex;
        // The material index chooses the item named in the message; "[-]" after the name ends the
        // NGUI colour opened by that name.
        ClientItem it = PackageSys.GetItem(materialIndex);

        Label.text = String.Format(Global.GetSysNotice(500001),
                                            Global.GetItemName(it, true) + "[-]");

        SetButtons(_ButtonType.all, Global.GetSysNotice(500024));// Yes
    }

    public void ShowBugGoldNotice(string msg)
    {
        // On OK this opens the ActivityPanel on its buy-gold page and hides the StoreNotice
        // window.
        mOperateType = _OperateType.buyGold;
        Label.pivot = UIWidget.Pivot.Left;
        Label.text = "[f1c32e]" + msg;
        SetButtons(_ButtonType.all, Global.GetSysNotice(500024));
    }

    public void ShowResetAbysmNotice(string msg)
    {
        mOperateType = _OperateType.resetAbysm;
        Label.pivot = UIWidget.Pivot.Center;
        Label.text = "[f1c32e]" + msg;
        SetButtons(_ButtonType.all, Global.GetSysNotice(500024));
    }

    /// <summary>
    /// Generic consumption prompt. The type none makes OK send a consumption request with exactly
    /// the stored main type, sub type, index and params. The message depends on what the player
    /// holds: the price comes back through the ref outputs of Global.GetConsumptionPrize, and a
    /// consumption reference looked up with the fixed id 26 and subType picks between paying with
    /// the item, with the item plus coins, or with coins only.
    /// </summary>
    public void SetConsumptionNotice(C2SConsumption.MainType mainType, Int32 subType, Int32 index,
                                     Int32 param1, Int32 param2, Int32 param3, bool showWindow = true)
    {
        mOperateType = _OperateType.none;
        mMainType = mainType;
        mSubType = subType;
        mIndex = index;
        mParam1 = param1;
        mParam2 = param2;
        mParam3 = param3;

        Int32 priceType = 0;
        Int32 coinPrice = 0;
        Int32 consumeCount = 0;
        Int32 itemId = -1;
        Int32 itemCount = 0;

        Global.GetConsumptionPrize(mainType, subType, index, param1, param2, param3,
                        ref priceType, ref coinPrice, ref consumeCount, ref itemId, ref itemCount);

        string consumetext = string.Empty;
        ConsumptionReference conref = GlobalConfig.GetConsumptionReference(26, subType);
        if (conref == null)
        {
            // Without a reference entry the message is the fixed notice 500194 and no price is
            // shown.
            consumetext = string.Format(Global.GetSysNotice(500194));
        }
        else
        {
            int itemhave = PackageSys.GetCount( conref.sub_item);
            // Holds none of the item, so the message quotes the full coin cost; 3000 + priceType
            // is the notice id of the currency name.
            if(itemhave <= 0)
            {
                consumetext = String.Format(Global.GetSysNotice(500195), consumeCount, Global.GetSysNotice(3000 + priceType));
            }
            else if(itemhave >= itemCount)
            {
                consumetext = String.Format(Global.GetSysNotice(500266),Global.GetItemName(itemId) + "x" + itemCount);
            }
            else
            {
                // Covers the shortfall in coins. Example: itemCount 5, 2 held, consumeCount 10
                // gives (5 - 2) * 10 = 30 coins; with 30 or more coins the mixed item-plus-coins
                // text is shown.
                int needCoin = (itemCount - itemhave) * consumeCount;
                if(needCoin <= PackageSys.GetCoins())
                {
                    consumetext = String.Format(Global.GetSysNotice(500267), Global.GetItemName( itemId) + "x" + itemhave, needCoin, Global.GetSysNotice(3000 + priceType));
                }
                else
                {
                    // Not enough coins for the shortfall either, so it falls back to the coin-only
                    // price text.
                    consumetext = String.Format(Global.GetSysNotice(500195), consumeCount, Global.GetSysNotice(3000 + priceType));
                }
            }
        }

        Label.text = consumetext;

        Label.pivot = UIWidget.Pivot.Left;
        // With showWindow false the request goes out at once through OnOkClick without making the
        // box visible. OnOkClick then runs the hide step, so the box stays hidden.
        if (showWindow == false)
        {
            // process never show again
            OnOkClick();
        }
        else
        {
            SetButtons(_ButtonType.all, Global.GetSysNotice(500024));// Yes
        }


    }

    public void SetArenaConsumptionNotice(C2SConsumption.MainType mainType, Int32 subType)
    {
        // Once the VIP limit of type 35 is reached, a global notice is shown and this box's state
        // is left unchanged.
        if (ArenaSys.ResetTimes >= Global.GetVIPValueByType(35))
        {
            Global.Instance.SetNotice(Global.GetSysNotice(500213));
            return;
        }
        mOperateType = _OperateType.buyArena;
        mMainType = mainType;
        mSubType = subType;
        mIndex = 0;
        mParam1 = 0;
        mParam2 = 0;
        mParam3 = 0;

        Int32 priceType = 0;
        Int32 coinPrice = 0;
        Int32 consumeCount = 0;
        Int32 itemId = -1;
        Int32 itemCount = 0;

        Global.GetConsumptionPrize(mainType, subType, 0, 0, 0, 0, ref priceType, ref coinPrice,
                        ref consumeCount, ref itemId, ref itemCount);

        // Too few coins turns the prompt into a recharge prompt, which also replaces the buyArena
        // operation type.
        if (PackageSys.GetCoins() < consumeCount)
        {
            Recharge(Global.GetSysNotice(500176), UIWidget.Pivot.Center);
            return;
        }

        string strText = String.Format(Global.GetSysNotice(500325), consumeCount, Global.GetSysNotice(3000 + priceType));

        Label.text = strText;
        Label.pivot = UIWidget.Pivot.Left;
        SetButtons(_ButtonType.all, Global.GetSysNotice(500024));// Yes
    }

	/// <summary>
	/// Same flow as the arena version but with the VIP limit of type 27, no coin check, and OK
	/// labelled with notice 500008. OK sends the ColosseumReset consumption with the next reset
	/// count.
	/// </summary>
	public void SetColosseumConsumptionNotice(C2SConsumption.MainType mainType, Int32 subType)
	{
		if (ColosseumSys.ResetTimes >= Global.GetVIPValueByType(27))
		{
			Global.Instance.SetNotice(Global.GetSysNotice(500213));
			return;
		}
		mOperateType = _OperateType.ColosseumReset;
		mMainType = mainType;
		mSubType = subType;
		mIndex = 0;
		mParam1 = 0;
		mParam2 = 0;
		mParam3 = 0;
		
		Int32 priceType = 0;
		Int32 coinPrice = 0;
		Int32 consumeCount = 0;
		Int32 itemId = -1;
		Int32 itemCount = 0;
		
		Global.GetConsumptionPrize(mainType, subType, 0, 0, 0, 0, ref priceType, ref coinPrice,
		                           ref consumeCount, ref itemId, ref itemCount);
		
		/* Get prize text  */

		string strText = String.Format(Global.GetSysNotice(500383), consumeCount, Global.GetSysNotice(3000 + priceType));
		
		Label.text = strText;
		Label.pivot = UIWidget.Pivot.Left;
		SetButtons(_ButtonType.all, Global.GetSysNotice(500008));
	}

    public void SetAbysmFightNotice(Int32 sectionId)
    {
        mOperateType = _OperateType.abysmFight;
        mParam1 = sectionId;

        Label.text = "[f1c32e]" + Global.GetSysNotice(500380);
        Label.pivot = UIWidget.Pivot.Center;
        SetButtons(_ButtonType.all, Global.GetSysNotice(500024));// Yes

        // During the Abyss novice guide this tells the guide that this prompt has opened, so the
        // guide can go to its next step.
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.Abyss))
        {
            NoviceGuide.Instance.CheckNoviceGuide("Check", "AbysmFightNotice");
        }
    }

    /// <summary>
    /// Stores the current count in mParam1 and the section in mParam2. With the ReSetFogForest
    /// type, OK requests reset number times + 1 for that section.
    /// </summary>
    public void ResetFogForest(string title, _OperateType type, Int32 times, Int32 sectionId)
    {
        mOperateType = type;
        mParam1 = times;
        mParam2 = sectionId;
        Label.text = "[f1c32e]" + title;
        Label.pivot = UIWidget.Pivot.Center;
        SetButtons(_ButtonType.all, Global.GetSysNotice(500024));
    }

    public void SetDraugSaveNotice(Int32 roleId)
    {
        mOperateType = _OperateType.draugSave;
        mParam1 = roleId;

        Label.text = "[f1c32e]" + Global.GetSysNotice(500382);
        Label.pivot = UIWidget.Pivot.Center;
        SetButtons(_ButtonType.all, Global.GetSysNotice(500024));// Yes
    }

    public void SetDraugAgainNotice(Int32 roleId, Int32 lockNum)
    {
        mOperateType = _OperateType.draugAgain;
        // mParam1 holds the role and mParam2 the lock count. OK sends a DraugSuccinct consumption
        // with the lock count as its sub type and the role id as param1.
        mParam1 = roleId;
        mParam2 = lockNum;

        Label.text = "[f1c32e]" + Global.GetSysNotice(500241);
        Label.pivot = UIWidget.Pivot.Center;
        SetButtons(_ButtonType.all, Global.GetSysNotice(500024));// Yes
    }

    public void SetGarrisonNotice(List<ClientRole> roles, Int32 sectionId, Int32 time)
    {
        mOperateType = _OperateType.Garrison;
        mParam1 = sectionId;
        mParam2 = time;
        this.ClientRole = roles;

        Label.text = "[f1c32e]" + Global.GetSysNotice(500248);
        Label.pivot = UIWidget.Pivot.Center;
        SetButtons(_ButtonType.all, Global.GetSysNotice(500024));// Yes
    }

    public void SetHarvestNotice(C2SConsumption.MainType mainType, Int32 subType, Int32 index,
                                 Int32 param1, Int32 param2, Int32 param3, bool showWindow = true)
    {
        // The fast-harvest count is compared with the VIP value of type 35, the same limit type
        // the arena check uses.
        if (PlayerSys.GetFastHarvest() >= Global.GetVIPValueByType(35))
        {
            Global.Instance.SetNotice(Global.GetSysNotice(500213));
            return;
        }
        mOperateType = _OperateType.Harvest;
        mMainType = mainType;
        mSubType = subType;
        // Only mainType, subType and param1 are kept; the index, param2 and param3 arguments are
        // ignored, and the price is looked up with zeros for them.
        mIndex = 0;
        mParam1 = param1;
        mParam2 = 0;
        mParam3 = 0;

        Int32 priceType = 0;
        Int32 coinPrice = 0;
        Int32 consumeCount = 0;
        Int32 itemId = -1;
        Int32 itemCount = 0;

        Global.GetConsumptionPrize(mainType, subType, 0, 0, 0, 0, ref priceType, ref coinPrice,
                        ref consumeCount, ref itemId, ref itemCount);
        
        if (PackageSys.GetCoins() < consumeCount)
        {
            Recharge(Global.GetSysNotice(500176), UIWidget.Pivot.Center);
            return;
        }
        
        string strText = String.Format(Global.GetSysNotice(500247), consumeCount, Global.GetSysNotice(3000 + priceType));

        Label.text = strText;
        Label.pivot = UIWidget.Pivot.Left;
        SetButtons(_ButtonType.all, Global.GetSysNotice(500024));// Yes
    }

    public void SetRefreshStoreNotice(Int32 storeType, Int32 times)
    {
        mOperateType = _OperateType.refreshStoreItem;
        // Maps the store to its reset consumption type. An unknown store type leaves mMainType as
        // it was from the previous prompt.
        switch (storeType)
        {
            case (Int32)StoreType.Abysm:
                mMainType = C2SConsumption.MainType.AbysmStoreReset;
                break;
            case (Int32)StoreType.Colosseum:
                mMainType = C2SConsumption.MainType.ColosseumStoreReset;
                break;
            case (Int32)StoreType.Emporium:
                mMainType = C2SConsumption.MainType.ShopReset;
                break;
            case (Int32)StoreType.Arena:
                mMainType = C2SConsumption.MainType.ArenaStoreReset;
                break;
			case (Int32)StoreType.StrongestKing:
				mMainType = C2SConsumption.MainType.SKingStoreReset;
				break;
            default:
                break;
        }
        // mSubType records the refresh count that was priced; the OK handler does not read it and
        // builds its count from the store system instead.
        mSubType = times;

        Int32 priceType = 0;
        Int32 coinPrice = 0;
        Int32 consumeCount = 0;
        Int32 itemId = -1;
        Int32 itemCount = 0;

        Global.GetConsumptionPrize(mMainType, times, 0, 0, 0, 0, ref priceType, ref coinPrice,
                        ref consumeCount, ref itemId, ref itemCount);

        ConsumptionReference con = GlobalConfig.GetConsumptionReference((Int32)mMainType, times);

        string strText = string.Empty;
        // No consumption entry for this refresh count, so only an informational OK button with
        // notice 500177 is shown.
        if (con == null)
        {
            BSendMessage_ = false;
            strText = Global.GetSysNotice(500177);
            Label.text = strText;
            Label.pivot = UIWidget.Pivot.Center;

            SetButtons(_ButtonType.onlyOK, Global.GetSysNotice(500024));// Yes
        }
        else
        {
            BSendMessage_ = true;
            // Arena and Abysm use wording 500200, other stores 500153; both quote coinPrice, not
            // consumeCount.
            if (storeType == (Int32)StoreType.Arena || storeType == (Int32)StoreType.Abysm)
            {
                strText = String.Format(Global.GetSysNotice(500200), coinPrice, Global.GetSysNotice(3000 + priceType));
            }
            else
            {
                strText = String.Format(Global.GetSysNotice(500153), coinPrice, Global.GetSysNotice(3000 + priceType));
            }

            Label.text = strText;
            Label.pivot = UIWidget.Pivot.Left;

            SetButtons(_ButtonType.all, Global.GetSysNotice(500024));// Yes
        }
    }

    public void SetFight(string msg, UIWidget.Pivot pivot = UIWidget.Pivot.Left)
    {
        // OK asks the FormationPanel to enter the map.
        mOperateType = _OperateType.fight;
        Label.pivot = pivot;
        Label.text = "[f1c32e]" + msg;
        SetButtons(_ButtonType.all, Global.GetSysNotice(500024));
    }

	public void SetStrongestKingFormationPanelLeave(string msg, UIWidget.Pivot pivot = UIWidget.Pivot.Left)
	{
		// OK stops the StrongestKing refresh timer on the formation panel and closes that panel
		// through StrongestKingPanel.
		mOperateType = _OperateType.StrongestKingFormation;
		Label.pivot = pivot;
		Label.text = "[f1c32e]" + msg;
		SetButtons(_ButtonType.all, Global.GetSysNotice(500024));
	}

    void OnOkClick()
    {
        // Captures the type before dispatch. If a handler opens a new prompt on this box,
        // mOperateType changes, the final check sees the difference and the new prompt stays
        // visible; otherwise the box is hidden after the action.
        _OperateType t = mOperateType;
        switch (mOperateType)
        {
            case _OperateType.openAssistant:
                PlayerSys.Assistant(C2SAssistant.OperateType.Unlock, -1, -1);
                break;

            case _OperateType.buyAdventure:
				// Purchase requests send the player's current purchase count plus one as the sub
				// type. Example: after two energy purchases, the request is for purchase 3.
				Global.Consumption(C2SConsumption.MainType.ADEnergy, true, PlayerSys.GetBuyADEnergyTimes() + 1,
                                    1, 0, 0, 0);
                break;

            case _OperateType.buyEnergy:
                Global.Consumption(C2SConsumption.MainType.Energy, true, PlayerSys.GetBuyEnergyTimes() + 1,
                                    1, 0, 0, 0);
                break;

            case _OperateType.buyArena:
                Global.Consumption(C2SConsumption.MainType.Arena, true, PlayerSys.GetBuyArenaTimes() + 1,
                                    1, 0, 0, 0);
                break;

            case _OperateType.buyPillagePoint:
                Global.Consumption(C2SConsumption.MainType.Pillage, true, PlayerSys.GetBuyPillageTimes() + 1,
                                    1, 0, 0, 0);
                break;

            case _OperateType.resetMap:
                // Uses the reset count and map id stored by BuyThings; a map reset with count 0 is
                // sent as reset 1 for that map.
                Global.Consumption(C2SConsumption.MainType.MapReset, true, mResetTime + 1, 1, mMapInfoId, 0, 0);
                break;

            case _OperateType.vipRecharge:
                UIManager.ShowPanel<RechargePanel>();
                break;

            case _OperateType.upgradeEquip:
                Global.PlayUISound("qianghuaanniu", gameObject.transform.position, false);
                PlayerSys.EquipUpgrade(mParam1, mParam2, mParam3);
                break;

            case _OperateType.notEnoughEnergy:
                break;

            case _OperateType.refreshStoreItem:
                // Picks the refresh counter that belongs to the store chosen in
                // SetRefreshStoreNotice and requests the next refresh of that store.
                if (mMainType == C2SConsumption.MainType.AbysmStoreReset)
                {
                    Global.Consumption(C2SConsumption.MainType.AbysmStoreReset, true,
                                        AbysmSys.StoreResetTimes + 1, 1, 0, 0, 0);
                }
                else if (mMainType == C2SConsumption.MainType.ArenaStoreReset)
                {
                    Global.Consumption(C2SConsumption.MainType.ArenaStoreReset, true,
                                        ArenaSys.StoreResetTime + 1, 1, 0, 0, 0);
                }
                else if (mMainType == C2SConsumption.MainType.ShopReset)
                {
                    Global.Consumption(C2SConsumption.MainType.ShopReset, true,
                                        StoreSys.ShopResetTimes + 1, 1, 0, 0, 0);
                }
                else if (mMainType == C2SConsumption.MainType.ColosseumStoreReset)
                {
                    Global.Consumption(C2SConsumption.MainType.ColosseumStoreReset, true,
                                        ColosseumSys.StoreResetTimes + 1, 1, 0, 0, 0);
                }
				else if (mMainType == C2SConsumption.MainType.SKingStoreReset)
				{
					Global.Consumption(C2SConsumption.MainType.SKingStoreReset, true,
					                   StrongestKingSys.StoreResetTimes + 1, 1, 0, 0, 0);
				}
                break;

            case _OperateType.pvpconectnotice:
                break;

            case _OperateType.none:
                // Sends the parameters exactly as stored by SetConsumptionNotice, so the request
                // matches the price that was shown.
                Global.Consumption(mMainType, true, mSubType, mIndex, mParam1, mParam2, mParam3);
                break;

            case _OperateType.openMagicAll:
                PlayerSys.SendTreasuryOperateMsg(C2SMagic.OperateType.OpenAll, 0, PlayerSys.GetOpenMagicTimes() + 1);
                break;

            case _OperateType.recharge:
                UIManager.ShowPanel<RechargePanel>();
                break;

            case _OperateType.fightQuit:
                // Online PVP leaves the PVP session, stops the dungeon scene's coroutines and
                // gives up the fight before showing the defeat panel.
                if (BattleSys.CurrentMap.IsOnlinePVP())
                {
                    PVPManager.Instance.LoginOutPVP();
                    DungeonSceneDisplay.Instance.StopAllCoroutines();
                    BattleSys.GiveUpPvpFight();
                    UIManager.ShowPanel<CombatFailed>();
                }
                else
                {
                    if (BattleSys.CurrentMap.IsStoryLineMap())
                    {
						// Story-line maps record a level failure with DCLevels before returning to
						// town; the level name comes from notice 400126 when map_type is 0, or
						// from notice 400127 followed by the map name otherwise.
						DCLevels.fail(BattleSys.CurrentMap.map_type == 0 ? Global.GetSysNotice(400126) :
                            Global.GetSysNotice(400127) + BattleSys.CurrentMap.name,
                        Global.GetSysNotice(400137));
                    }
                    Global.LoadMainTown();
                }
                break;

            case _OperateType.buyGold:
                // Whether or not the ActivityPanel is already open, the same buy-gold page is
                // shown.
                if(ActivityPanel.Instance != null && ActivityPanel.Instance.GetActiveSelf())
                {
                    UIManager.ShowPanel<ActivityPanel>(ActivityPanel.ActivityPanelType.Activity_BuyGold);
                }
                else
                {             
                    UIManager.ShowPanel<ActivityPanel>(ActivityPanel.ActivityPanelType.Activity_BuyGold);
                }
                StoreNotice.Instance.gameObject.SetActive(false);
                break;

            case _OperateType.resetAbysm:
                PlayerSys.Consumption(C2SConsumption.MainType.AbysmReset, AbysmSys.ResetTimes + 1, 0, 0, 0, 0, string.Empty);
                StoreNotice.Instance.gameObject.SetActive(false);
                break;

            case _OperateType.fight:
                FormationPanel.Instance.EnterMap();
                break;

            case _OperateType.abysmFight:
                AbysmSys.SendLockIndex(mParam1);
                // Hides the box straight after sending the lock index; the shared hide step that
                // follows runs as well.
                OnCancelClick();
                break;

            case _OperateType.draugSave:
                PlayerSys.SaveNewDraug(mParam1);
                break;

            case _OperateType.draugAgain:
                Global.Consumption(C2SConsumption.MainType.DraugSuccinct, true, mParam2, 0, mParam1, 0, 0);
                break;

            case _OperateType.Harvest:
                StrongHoldSys.SendHarvest(mSubType, mParam1);
                break;

            case _OperateType.Garrison:
                StrongHoldSys.SendGarrison(ClientRole, mParam1, mParam2);
                break;

            case _OperateType.ColosseumReset:
                Global.Consumption(C2SConsumption.MainType.ColosseumReset, true,
                                    ColosseumSys.ResetTimes + 1, 1, 0, 0, 0);
                break;

			case _OperateType.StrongestKingFormation:
				FormationPanel.Instance.StopRefreshStrongestKingTime();
				StrongestKingPanel.Instance.CloseFormationPanel();
				break;

            case _OperateType.ReSetFogForest:
                // Sends the next reset count (times + 1) and the section id stored by
                // ResetFogForest, then hides the StoreNotice window.
                PlayerSys.Consumption(C2SConsumption.MainType.FogForestReset, mParam1 + 1, 0, mParam2, 0, 0, string.Empty);
                StoreNotice.Instance.gameObject.SetActive(false);
                break;
        }
        /*  In the section, Receive (Request Server to do something and close UINotice)  */
            if( t == mOperateType)
            {
                // The operation type is unchanged, so the request was only sent and the box
                // closes.
                OnCancelClick();
            }

    }

    void HideGameObject()
    {
        // Deactivating the GameObject also stops a running HideWindow coroutine.
        this.gameObject.SetActive(false);
    }

    void OnCancelClick()
    {
        HideGameObject();
    }

    /// <summary>
    /// Set in Awake. Callers use it to reach the box, which stays reachable even while its
    /// GameObject is inactive.
    /// </summary>
    public static UINotice Instance { get; private set; }
}
