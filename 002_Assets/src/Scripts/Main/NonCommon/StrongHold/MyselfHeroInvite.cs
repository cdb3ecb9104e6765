/*
 * Drives the panel where the player picks heroes to garrison in a stronghold section and picks how
 * long they stay. The constructor finds the UI nodes and wires the clicks. SetInformation then
 * resets the panel for one section and must run before any click, because it sets Section_ and
 * refills the shared GarrisonRole_ with five empty slots. Clicking a hero in the list puts it in
 * the first empty slot, and clicking a slot takes it out again. Each change redraws the slots, the
 * summed power and the reward estimate. The confirm button hands the static slot list, the section
 * id and the chosen hours to UINotice.
 */
using UnityEngine;
using System.Collections.Generic;
using proto;

public class MyselfHeroInvite 
{
    /// <summary>
    /// Set by the constructor to the most recently built panel, so other code can reach it.
    /// </summary>
    public static MyselfHeroInvite instance { get; set; }

    /// <summary>
    /// Number of duration buttons, which are named "0" to "2" under GarrisonTime; the name is
    /// parsed back as the index in OnTimeButtonClick.
    /// </summary>
    private const int MAX_GARRISON_TIME_BUTTON_NUM = 3;

    /// <summary>
    /// Static slot list shared with whatever UINotice does on confirm; a null entry is an empty
    /// slot, and the list is emptied when the panel is closed.
    /// </summary>
    public static List<ClientRole> GarrisonRole_ = new List<ClientRole>();
    
    /// <summary>
    /// Durations in hours for the three buttons; Time_ is passed to GetStrongHoldReferenceByHours
    /// to look up the matching parameters.
    /// </summary>
    private const int Time1 = 1, Time2 = 4, Time3 = 8;
    private List<ClientRole> MyRoles_ = new List<ClientRole>();
    /// <summary>
    /// The heroes actually listed: MyRoles_ minus any hero already found among the stronghold
    /// garrisons.
    /// </summary>
    private List<ClientRole> BossStrongHoldGarrisonHeroes_ = new List<ClientRole>();
    private List<UIElements.UIBase> SelectButton = new List<UIElements.UIBase>();
    private List<GameObject> SelectImage = new List<GameObject>();
    /// <summary>
    /// Minimum VIP level for the third duration button, read from the 8-hour stronghold entry.
    /// </summary>
    private int FreeSelectVipLevel;
    private UIGrid Grid_;
    /// <summary>
    /// Number of usable slots; SetInformation sets it to 5, and slots from this index up to 4 are
    /// drawn as locked.
    /// </summary>
    private int GrarrisonMaxNum_;
    private UILabel Multiple_;
    private UISprite DraugImage_;
    private Transform Root_;
    private UIElements.UIBase Button_;
    private SectionReference Section_;
    private UILabel FightAbilityLabel_;
    /// <summary>
    /// Selected duration in hours; OnButton and SetMultipleLabel treat -1 as "none chosen".
    /// </summary>
    public int Time_;
    private UILabel OpenLevel_;

    public MyselfHeroInvite(Transform root)
    {
        instance = this;
        Root_ = root;
        Grid_ = Root_.FindChild("MyHeroList/List/Grid").GetComponent<UIGrid>();
        Multiple_ = Root_.FindChild("Multiple").GetComponent<UILabel>();
        DraugImage_ = Root_.FindChild("DraugImage").GetComponent<UISprite>();
        FightAbilityLabel_ = Root_.FindChild("FightAbilityLabel").GetComponent<UILabel>();
        
        Button_ = new UIElements.UIBase(Root_.FindChild("Button"));
        Button_.SetClickTrigger(OnButton);

        // Button_ is reused as a scratch reference here and again for each slot in
        // OnRoleListClick, so it only holds the element wired most recently.
        Button_ = new UIElements.UIBase(Root_.FindChild("Close"));
        Button_.SetClickTrigger(OnCloseButton);

        for (int a = 0; a < MAX_GARRISON_TIME_BUTTON_NUM; a++)
        {
            UIElements.UIBase b = new UIElements.UIBase(Root_.FindChild("GarrisonTime/" + a.ToString()));
            b.SetClickTrigger(OnTimeButtonClick);
            // Each duration button's "Select" child is its highlight; only the one at the chosen
            // index is shown.
            SelectImage.Add(b.RootTransform.FindChild("Select").gameObject);
            SelectButton.Add(b);
        }

        OpenLevel_ = Root_.FindChild("GarrisonTime/2/OpenLevel").GetComponent<UILabel>();
    }

    public void SetInformation(SectionReference section)
    {
        // The VIP gate comes from the entry for 8 hours, which matches Time3, the duration that
        // the third button selects.
        FreeSelectVipLevel = GlobalConfig.GetStrongHoldReferenceByHours(8).minvip;
        Time_ = Time1;
        MyRoles_.Clear();

        Section_ = section;
        OpenLevel_.text = string.Format(Global.GetSysNotice(500249), FreeSelectVipLevel);
        for (int a = 0; a < SelectImage.Count; a++)
        {
            if (a == 0)
            {
                SelectImage[a].SetActive(true);
            }else{
                SelectImage[a].SetActive(false);
            }
        }

        // Null roles are skipped, so MyRoles_ holds only real roles.
        foreach (var item in PlayerSys.GetAllRoles())
        {
            if (item != null)
                MyRoles_.Add(item);
        }
        GrarrisonMaxNum_ = 5;
        Multiple_.text = "0";
        FightAbilityLabel_.text = "0";
        MapReference[] maps = GlobalConfig.GetMapReferencesBySectionId(section.id);
        int id = 0;
        // Keeps the last stronghold map in the section's list whose level the player has reached;
        // if none qualifies, id stays 0 and is still passed to GetRewardImage.
        foreach (var temp in maps)
        {
   
            if (temp.map_type == (int)MapType.S_STRONGHOLD&&PlayerSys.GetLevel() >= temp.level)
            {
                id = temp.id;
            }
        }

        Global.SetSprite(DraugImage_, GetRewardImage(id));

        // Filling the list with nulls up to GrarrisonMaxNum_ is what lets FindANullIndex and the
        // slot indexing work; without it the first hero click would find no free slot.
        GarrisonRole_.Clear();
        for (int a = 0; a < GrarrisonMaxNum_ ; a++)
        {
            GarrisonRole_.Add((ClientRole)null);
        }


        for (int a = 0; a < GrarrisonMaxNum_; a++)
        {
            GameObject front = Root_.FindChild("MyHero/" + a.ToString() + "/Front").gameObject;
            front.SetActive(false);

            front = Root_.FindChild("MyHero/" + a.ToString() + "/Lock").gameObject;
            front.SetActive(false);
        }

        for (int a = GrarrisonMaxNum_; a < 5; a++)
        {
            GameObject front = Root_.FindChild("MyHero/" + a.ToString() + "/Front").gameObject;
            front.SetActive(false);

            front = Root_.FindChild("MyHero/" + a.ToString() + "/Lock").gameObject;
            front.SetActive(true);
        }
        ShowMyRoles();
    }

    /// <summary>
    /// Builds BossStrongHoldGarrisonHeroes_ by dropping every owned role whose Id matches a refid
    /// in the garrison hero lists. If BossStrongHoldList_ is empty, nothing is collected and every
    /// owned role is listed.
    /// </summary>
    void siftRoles()
    {
        BossStrongHoldGarrisonHeroes_.Clear();
        List<proto.RefsRole> roles = new List<proto.RefsRole>();
        for (int i = 0; i < StrongHoldSys.BossStrongHoldList_.Count;i++ )
        {
            roles.AddRange(StrongHoldSys.GetAllGarrisonHeroes());
        }
        foreach (ClientRole tempClientRole in MyRoles_)
        {
            bool isAdd = false;
            foreach (RefsRole tempRef in roles)
            {
                if (tempRef.refid == tempClientRole.Id)
                    isAdd = true;
            }

            if (!isAdd)
                BossStrongHoldGarrisonHeroes_.Add(tempClientRole);
        }
    }

    private void ShowMyRoles()
    {
        siftRoles();
        // Sorted with RoleOperateCompare before the list items are built, so the list shows heroes
        // in that order.
        BossStrongHoldGarrisonHeroes_.Sort(new RoleOperateCompare());
        GameObject template = Global.GetUITemplate("GarrisonItem");
        Global.ClearChild(Grid_.gameObject);
        foreach (ClientRole role in BossStrongHoldGarrisonHeroes_)
        {
            if (role == null)
            {
                continue;
            }

            

            GameObject item = NGUITools.AddChild(Grid_.gameObject, template);
            // The item's name is the role Id as text; OnRoleListClick and DeleteGarrisonRole parse
            // it and find the item again by it.
            item.name = role.Id.ToString();
            UIElements.UIRole uirole = new UIElements.UIRole(item.transform);
            uirole.SetClickTrigger(OnRoleListClick);
            uirole.SetRole(role);
            uirole.SetStarPosition(role, -36, 8f);
            // The OnBattle marker starts hidden and is switched on when the hero is placed in a
            // slot.
            item.transform.FindChild("OnBattle").gameObject.SetActive(false);
        }

        Grid_.Reposition();
    }

    /// <summary>
    /// Linear search of the listed heroes by Id; returns null when the Id is not listed.
    /// </summary>
    private ClientRole GetBattleRole(int name)
    {
        foreach (ClientRole temp in BossStrongHoldGarrisonHeroes_)
        {
            if (temp != null && temp.Id == name)
            {
                return temp;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the lowest slot index below GrarrisonMaxNum_ that holds null, or -1 when all are
    /// filled; for example, with slots [A, null, B, null, null] it returns 1.
    /// </summary>
    private int FindANullIndex()
    {
        for (int i = 0; i < GrarrisonMaxNum_; ++i )
        {
            if (GarrisonRole_[i] == null)
                return i;
        }
        return -1;
    }


    private void OnRoleListClick()
    {
        NoviceGuide.Instance.CheckNoviceGuide("Start", "StrongHoldBoss");
        // The clicked item's name is the role Id set in ShowMyRoles, so parsing it gives the Id to
        // look up.
        ClientRole tempRole = GetBattleRole(int.Parse(UIEventTrigger.current.gameObject.name));
        
        bool isContain = false;
        foreach (ClientRole temp in GarrisonRole_)
        {
            if (temp != null && temp.Id == tempRole.Id)
            {
               isContain = true; 
            }
        }

        // A hero is placed only if a slot is free and the same Id is not already in a slot;
        // otherwise the slots are just redrawn unchanged.
        if (FindANullIndex() != -1 && !isContain)
        {
            // The slot object's name is its index, which DeleteGarrisonRole parses when this slot
            // is clicked later.
            Button_ = new UIElements.UIBase(Root_.FindChild("MyHero/" + FindANullIndex().ToString()));
            Button_.SetClickTrigger(DeleteGarrisonRole);

            // FindANullIndex runs again here and still returns the same index, because nothing has
            // been written to the slots since the check above.
            GarrisonRole_[FindANullIndex()] = tempRole;
            Grid_.transform.FindChild(int.Parse(UIEventTrigger.current.gameObject.name).ToString() + "/OnBattle").gameObject.SetActive(true);
        }
        ShowGrarrisonRoles();
    }

    private void DeleteGarrisonRole()
    {
        // The clicked slot object is named by its index, so it indexes GarrisonRole_ directly; an
        // empty slot does nothing.
        ClientRole role =  GarrisonRole_[int.Parse(UIEventTrigger.current.gameObject.name)];
        if (role == null)
        {
            return;
        }
        for(int i = 0;i<GarrisonRole_.Count;i++)
        {
            // Clears only the first slot holding that Id and hides that hero's OnBattle marker in
            // the list, so the hero can be picked again.
            if (GarrisonRole_[i] != null && role.Id == GarrisonRole_[i].Id)
            {
                Grid_.transform.FindChild(GarrisonRole_[i].Id.ToString() + "/OnBattle").gameObject.SetActive(false);
                GarrisonRole_[i] = null;
                break;
            }
        }

        ShowGrarrisonRoles();
    }

    /// <summary>
    /// Redraws slots 0 to 4: a filled slot shows its Front with the role and adds the role's Power
    /// to the total; an empty slot hides both Front and Lock. It then redraws the reward estimate
    /// and the power label.
    /// </summary>
    private void ShowGrarrisonRoles()
    {
        int fightAbility = 0;
        for (int i = 0; i < GarrisonRole_.Count && i<5 ; i++)
        {
            GameObject front = Root_.FindChild("MyHero/" + i.ToString() + "/Front").gameObject;
            if (GarrisonRole_[i] == null)
            {
                front.SetActive(false);
                front = Root_.FindChild("MyHero/" + i.ToString() + "/Lock").gameObject;
                front.SetActive(false);
            }else{
                front.SetActive(true);
                UIElements.UIRole temp = new UIElements.UIRole(front.transform);
                temp.SetRole(GarrisonRole_[i]);
                temp.SetStarPosition(GarrisonRole_[i], -36, 8f);
                front = Root_.FindChild("MyHero/" + i.ToString() + "/Lock").gameObject;
                front.SetActive(false);
                fightAbility += GarrisonRole_[i].Power;
                
            }
            
        }

        //显示锁定的位置和隐藏的位置，这个需要注意，因为可能会有隐藏，没使用到的位置。
        for (int i = GarrisonRole_.Count; i < GrarrisonMaxNum_; i++)
        {
            GameObject front = Root_.FindChild("MyHero/" + i.ToString() + "/Front").gameObject;
            front.SetActive(false);

            front = Root_.FindChild("MyHero/" + i.ToString() + "/Lock").gameObject;
            front.SetActive(false);
        }

        // Slots from GrarrisonMaxNum_ up to 4 are drawn with only Lock visible; with
        // GrarrisonMaxNum_ at 5 this loop does not run.
        for (int a = GrarrisonMaxNum_; a < 5; a++)
        {
            GameObject front = Root_.FindChild("MyHero/" + a.ToString() + "/Front").gameObject;
            front.SetActive(false);

            front = Root_.FindChild("MyHero/" + a.ToString() + "/Lock").gameObject;
            front.SetActive(true);
        }



        SetMultipleLabel();
        FightAbilityLabel_.text = fightAbility.ToString();
    }

    /// <summary>
    /// 获得地图荣誉奖励的图标名
    /// </summary>
    private string GetRewardImage(int mapId)
    {
        
        // The last HONOR entry for the map decides the icon: coin and gold use fixed sprite names,
        // an item uses that item's icon, and any other type or no entry gives an empty string.
        List<MapRewardReference> mapreward = GlobalConfig.GetMapRewardReferenceByMapID(mapId);
        MapRewardReference temp = null;
        foreach (MapRewardReference t in mapreward)
        {
            if (t.awardtype == (int)MapRewardType.HONOR)
            {
                temp = t;
            }
        }

        if (temp != null)
        {
            switch(temp.prize_type)
            {
                case (int)PrizeType.COIN:
                    return "icon_jb";
                case (int)PrizeType.GOLD:
                    return "icon_zs";
                case (int)PrizeType.ITEM:
                    ItemReference itemRef = GlobalConfig.GetItemReference(temp.refid);
                    return itemRef.icon_res;
            }
        }

        return string.Empty;
    }




    #region 公共方法

    public string GetFirstHeroName()
    {
        // Returns the first list item's name, which is a role Id, so the list needs at least one
        // item.
        return Grid_.transform.GetChild(0).name;
    }

    public void SetActive(bool active)
    {
        Root_.gameObject.SetActive(active);
    }

    #endregion

    #region 响应函数

    private void OnButton()
    {
        // Confirming needs at least one filled slot and a chosen duration; otherwise a notice is
        // shown and nothing is sent.
        bool isGarrison = false;
        foreach (ClientRole temp in GarrisonRole_)
        {
            if (temp != null)
            {
                isGarrison = true;
                break;
            }
        }

        if (Time_ != -1 && isGarrison)
        {
            UINotice.Instance.SetGarrisonNotice(GarrisonRole_, Section_.id, Time_);
        }
        else
        {
            Global.Instance.SetNotice(Global.GetSysNotice(500242));
        }
    }

    /// <summary>
    /// Public hook that hides the panel and reports the StrongHoldBoss guide step as finished.
    /// </summary>
    public void GarrisonFinished()
    {
        SetActive(false);
        NoviceGuide.Instance.CheckNoviceGuide("Finish", "StrongHoldBoss");
    }

    private void OnCloseButton()
    {
        // While the guide forbids this step the close is ignored; otherwise the shared slot list
        // is emptied, so SetInformation has to run again before slots can be used.
        if (NoviceGuide.CheckCantOperate(NoviceGuide.OperateType.StrongHoldBoss, string.Empty))
        {
            return;
        }
        GarrisonRole_.Clear();
        SetActive(false);
    }

    private void OnTimeButtonClick()
    {
        int index = int.Parse(UIEventTrigger.current.gameObject.name);
        // The third button is refused with a notice when the player's VIP level is below
        // FreeSelectVipLevel, and the current choice is kept.
        if (index == 2 && PlayerSys.GetVipLevel() < FreeSelectVipLevel)
        {
            Global.Instance.SetNotice(string.Format(Global.GetSysNotice(500243),FreeSelectVipLevel));
            return;
        }
        // While the guide blocks the StrongHoldBoss step, only the first duration can be picked.
        if (index > 0 && NoviceGuide.CheckCantOperate(NoviceGuide.OperateType.StrongHoldBoss, string.Empty))
        {
            return;
        }
        for (int a = 0; a < MAX_GARRISON_TIME_BUTTON_NUM; a++)
        {
            SelectButton[a].RootTransform.FindChild("Select").gameObject.SetActive(false);
        }
        SelectButton[index].RootTransform.FindChild("Select").gameObject.SetActive(true);
        switch (index)
        {
            case 0:
                Time_ = Time1;
                break;

            case 1:
                Time_ = Time2;
                break;

            case 2:
                Time_ = Time3;
                break;
        }

        SetMultipleLabel();
    }
    #endregion

    /// <summary>
    /// Estimates the reward for the current slots and duration and writes -1 when the player has
    /// reached no stronghold map. Base = HONOR min_amount + stars * STAR min_amount. It is scaled
    /// by (10000 + level_p * total level + star_p * total star) / 10000 and then by multiple. With
    /// base 100 + 6 * 10 = 160, level_p 5 * 100 levels = 500, star_p 10 * 20 stars = 200 and
    /// multiple 2, it gives 160 * 10700 * 2 / 10000 = 342 after integer truncation.
    /// </summary>
    private void SetMultipleLabel()
    {
        MapReference[] maps = GlobalConfig.GetMapReferencesBySectionId(Section_.id);
        int mapId = -1;
        foreach (MapReference temp in maps)
        {

            if (temp.map_type == (int)MapType.S_STRONGHOLD && PlayerSys.GetLevel() >= temp.level)
            {
                mapId = temp.id;
            }
        }
        int leastNum = -1;
        if (mapId != -1)
        {
            MapRewardReference MapRewardReferenceCoin = GlobalConfig.GetStrongHoldRewardReferenceByMapID(mapId, (int)MapRewardType.HONOR);
            MapRewardReference MapRewardReference = GlobalConfig.GetStrongHoldRewardReferenceByMapID(mapId, (int)MapRewardType.STAR);
            //计算陪护属性
            int allLevel = 0;
            int allStar = 0;
            foreach (var temp in GarrisonRole_)
            {
                if (temp == null)
                {
                    continue;
                }
                allLevel += temp.Level;
                allStar += temp.Star;
            }

            // With no duration chosen, the 1-hour parameters are used and multiple is left out of
            // the product.
            if (Time_ == -1)
            {
                //加上本身所获得的，在计算
                StrongHoldParmReference strongHold = GlobalConfig.GetStrongHoldReferenceByHours(Time1);
                leastNum = (MapRewardReferenceCoin.min_amount +
                    StrongHoldSys.GetAllStarNum(Section_) *
                     MapRewardReference.min_amount) *
                        (10000 + strongHold.level_p * allLevel +
                        strongHold.star_p * allStar) / 10000;
            }
            else
            {
                //加上本身所获得的，在计算
                StrongHoldParmReference strongHold = GlobalConfig.GetStrongHoldReferenceByHours(Time_);   
                leastNum = (MapRewardReferenceCoin.min_amount +
                    StrongHoldSys.GetAllStarNum(Section_) *
                     MapRewardReference.min_amount) *
                (10000 + strongHold.level_p * allLevel +
                 strongHold.star_p * allStar) * strongHold.multiple / 10000;
            }
        }
        Multiple_.text = leastNum.ToString();
    }

}
