/*
 * Shows the rewards screen after a level. For Abysm battles it shows gold, coin and item totals
 * with a confirm button; for other battles it reveals up to five item slots one by one. OnAwake
 * wraps the child objects in UIElements helpers, and OnShow reads the map award from PlayerSys
 * into three lists according to battle type. OnShow then starts the ShowAwards coroutine, which
 * fills the widgets. The normal path ends by opening the CombatEvaluation panel, while the Abysm
 * path waits for the confirm button, which loads the main town.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using proto;
using UnityEngine;
using CEvent;
using UIElements;
using SPacket;

public class LevelAccomplishReward : UIPanelBehaviour {

    GameObject NormalGo_ = null;
    GameObject SpecialGo_ = null;

    GameObject NormalItemGo_ = null;
    GameObject SpecialItemGo_ = null;

    UINum Gold_ = null;
    UINum AbysmCoin_ = null;
    UIItem Item_ = null;

    /// <summary>
    /// Five slots named "0" to "4" under NormalAward/Items, all hidden until ShowAwards reveals
    /// them.
    /// </summary>
    UIProp[] Items_ = new UIProp[5];


    List<ClientItem> Awards_ = new List<ClientItem>();
    List<PrizeReference> Prize_ = new List<PrizeReference>();
    List<ClientItem> AbysmAward_ = new List<ClientItem>();
    
    protected override void OnAwake()
    {
        NormalGo_  = transform.FindChild("NormalAward").gameObject;
        SpecialGo_ = transform.FindChild("SpecialAward").gameObject;

        NormalItemGo_ = NormalGo_.transform.FindChild("Items").gameObject;
        SpecialItemGo_ = SpecialGo_.transform.FindChild("Items").gameObject;

        for (int i = 0; i < 5; ++i)
        {
            Items_[i] = new UIElements.UIProp(NormalItemGo_.transform.FindChild(i.ToString()));
            Items_[i].SetActive(false);
        }

        // The counters start at "x0", so a prize type with no matching entry still shows zero.
        Gold_ = new UINum(SpecialItemGo_.transform.FindChild("Gold"));
        Gold_.SetNum("x0");

        AbysmCoin_ = new UINum(SpecialItemGo_.transform.FindChild("AbysmCoin"));
        AbysmCoin_.SetNum("x0");

        // Pressing the item shows a tooltip and releasing it hides the tooltip.
        Item_ = new UIItem(SpecialItemGo_.transform.FindChild("Item"));
        Item_.SetPressTrigger(OnItemPress);
        Item_.SetReleaseTrigger(OnItemRelease);
        Item_.SetActive(false);

        UIBase Confirm = new UIBase(SpecialGo_.transform.FindChild("ConfirmButton"));
        Confirm.SetClickTrigger(OnConfirmClick);
        
    }

    protected override void OnUpdate()
    {
    }

    protected override IEnumerator OnStart()
    {
        yield return null;
    }

    protected override void OnBeginDestroy()
    {
    }

    protected override void OnShow(params object[] args)
    {
        Awards_.Clear();
        
        // First-clear awards: in Abysm battles every non-zero prize is kept as is for type
        // dispatch, while in other battles only prize_type 1 entries become ClientItems.
        S2CMapAward Awards = PlayerSys.GetMapAward();
        for (int i = 0; i < Awards.firstawards_size(); ++i)
        {
            PrizeReference p = Awards.firstawards(i);
            if (BattleSys.CurBattleType == BattleType.Absysm)
            {
                if (p.amount != 0)
                {
                    Prize_.Add(p);
                }
            }
            else
            {
                if (p.prize_type != 1)
                {
                    continue;
                }

                ClientItem item = new ClientItem(p.refid);
                item.Count = p.amount;
                Awards_.Add(item);
            }
        }
        // Regular rewards of prize_type 1 go into AbysmAward_ whatever the battle type.
        for (int i = 0; i < Awards.rewards_size(); ++i)
        {
            PrizeReference p = Awards.rewards(i);
                   
            if (p.prize_type != 1)
            {
                continue;
            }
            
            ClientItem item = new ClientItem(p.refid);
            item.Count = p.amount;
            AbysmAward_.Add(item);
        }
        if (BattleSys.CurBattleType == BattleType.Absysm)
        {
            SpecialGo_.SetActive(true);
            NormalGo_.SetActive(false);
        }
        else
        {
            SpecialGo_.SetActive(false);
            NormalGo_.SetActive(true);

            // Shifts the row right by 90 for each unused slot. With 3 awards, x becomes (5 - 3) *
            // 90 = 180.
            NormalItemGo_.transform.localPosition = new Vector3((Items_.Length - Awards_.Count) * 90f, NormalItemGo_.transform.localPosition.y, 0f);
        }
        
        StartCoroutine(ShowAwards());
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

    IEnumerator ShowAwards()
    {
        if (Awards_ == null)
        {
            yield break;
        }

        if (BattleSys.CurBattleType == BattleType.Absysm)
        {
            bool showItem = false;
            foreach (PrizeReference p in Prize_)
            {
                switch(p.prize_type)
                {
                    case 2:
                        // Prize type 2 sets the Gold counter and type 10 sets the AbysmCoin
                        // counter; other types are ignored here.
                        Gold_.SetNum("x" + p.amount);
                    break;
                    case 10:
                        AbysmCoin_.SetNum("x" + p.amount);
                    break;
                }
            }

            // There is a single Item_ widget, so each award overwrites it and the last one stays
            // shown.
            foreach (ClientItem p in AbysmAward_)
            {
                showItem = true;
                proto.ItemReference item = GlobalConfig.GetItemReference(p.Id);
                Item_.SetItem(item, true);
                Item_.SetItemNum(item.name + " x" + p.Count);
                Item_.SetActive(true);
            }

            // With no item shown, the counters move right to x 120.
            SpecialItemGo_.transform.localPosition = showItem ? new Vector3(0f, SpecialItemGo_.transform.localPosition.y, 0f) : new Vector3(120f, SpecialItemGo_.transform.localPosition.y, 0f);
        }
        else
        {
            // Slots appear 0.5 s apart. Awards beyond the fifth are not shown.
            int index = 0;
            foreach (ClientItem c in Awards_)
            {
                Items_[index].SetProp(c.Reference,c.Count);
                Items_[index].SetActive(true);

                yield return new WaitForSeconds(0.5f);

                index++;
                if (index >= 5)
                {
                    break;
                }
            }
            
            // After 2 s the evaluation panel opens with the battle score.
            yield return new WaitForSeconds(2f);
            UIManager.ShowPanel<CombatEvaluation>(BattleSys.BattleScore);
        }
    }

    void OnConfirmClick()
    {
        Global.LoadMainTown();
    }

    void OnItemPress()
    {
        // The tooltip always describes the first Abysm award.
        if (AbysmAward_.Count <= 0)
        {
            return;
        }
   
        UIDungeonManager.Instance.TipNotice.SetItem(AbysmAward_[0].Reference);
        UIDungeonManager.Instance.TipNotice.SetFrameActive(true);
        UIDungeonManager.Instance.TipNotice.SetGoldActive(true);
        UIDungeonManager.Instance.TipNotice.SetBackground();
        // The tooltip is raised in proportion to its comment height. A printed size of 44 gives
        // (44/22 - 1) * 0.06 + 0.4 = 0.46 above the pressed widget.
        UIDungeonManager.Instance.TipNotice.SetPosition(new Vector3
        (
            UIEventTrigger.current.transform.position.x,
            UIEventTrigger.current.transform.position.y + (UIDungeonManager.Instance.TipNotice.CommentPrintedSize() / 22f - 1f) * 0.06f + 0.4f,
            0f)
       );
        UIDungeonManager.Instance.TipNotice.SetActive(true);
        UIDungeonManager.Instance.TipNotice.SetActive(true);
    }

    void OnItemRelease()
    {
        UIDungeonManager.Instance.TipNotice.SetActive(false);
    }
}
