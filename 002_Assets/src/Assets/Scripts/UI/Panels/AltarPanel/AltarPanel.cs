/*
 * Runs the altar screen: a sorted list of every hero (unowned from config, then owned), two
 * buttons that open the gold "pray" and coin "worship" UIAltar popups, a rule overlay, and two
 * light effects kept aligned with UI anchors through the model camera. OnShow hides the close and
 * rule buttons, replays the side tweens, starts the effects 0.25 s later and rebuilds the list.
 * OnCheckDelay then reveals those buttons after one second and only then sets BCanClick_, which
 * gates every button handler. The list is rebuilt again after a successful item use or hero-call
 * consumption. OnUpdate recomputes the two hint dots every frame from server timers.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UIElements;
using proto;
using System;


public class AltarPanel : UIPanelBehaviour
{
    /// <summary>
    /// Set in OnAwake; UIAltar reads it to restart the effects when its popup closes.
    /// </summary>
    public static AltarPanel Instance { get; private set; }
    /// <summary>
    /// Once this many free gold calls are used, the pray hint stays off.
    /// </summary>
    private const int MAX_BUY_GOLD_TIMES = 5;
    private Transform Main_;

    private UIBase CloseButton_;
    private UIBase RuleButton_;
    private UIBase PrayButton_;
    private UIBase WorshipButton_;

    private GameObject PrayHint_;
    private GameObject WorshipHint_;

    private UIGrid Grid_;

    private TweenPosition LeftTweenPosition_;
    private TweenPosition RightTweenPosition_;

    private Transform LeftEffectPoint_;
    private Transform RightEffectPoint_;

    private Transform Rule_;
    private UIBase RuleBackground_;

    private UIAltar Pray_;
    private UIAltar Worship_;

    private List<AltarListItem> HeroList_ = new List<AltarListItem>();
    /// <summary>
    /// False from OnShow until OnCheckDelay finishes; IsCanClick returns it to every button
    /// handler.
    /// </summary>
    private bool BCanClick_;

    protected override void OnAwake()
    {
        Instance = this;
        Transform root = EventReceiver_.transform;
        CloseButton_ = new UIBase(root.FindChild("Main/Right/CloseButton"));
        CloseButton_.SetClickTrigger(OnCloseButtonClick);

        //左features
        LeftEffectPoint_ = root.FindChild("Main/Left/EffectPoint");
        

        RuleButton_ = new UIBase(root.FindChild("Main/Left/RuleButton"));
        RuleButton_.SetClickTrigger(OnRuleButtonClick);
        //右features
        RightEffectPoint_ = root.FindChild("Main/Right/EffectPoint");


        Rule_ = root.FindChild("Rule");
        RuleBackground_ = new UIBase(Rule_.FindChild("Black"));
        RuleBackground_.SetClickTrigger(OnCloseRule);

        Pray_ = root.FindChild("Pray").gameObject.AddComponent<UIAltar>();
        Worship_ = root.FindChild("Worship").gameObject.AddComponent<UIAltar>();

        Main_ = root.FindChild("Main");
        LeftTweenPosition_ = Main_.FindChild("Left").GetComponent<TweenPosition>();
        PrayButton_ = new UIBase(Main_.FindChild("Left/PrayButton"));
        PrayButton_.SetClickTrigger(OnPrayButtonClick);

        RightTweenPosition_ = Main_.FindChild("Right").GetComponent<TweenPosition>();
        WorshipButton_ = new UIBase(Main_.FindChild("Right/WorshipButton"));
        WorshipButton_.SetClickTrigger(OnWorshipButtonClick);
        // The hint dots are the "Hint" children of the two buttons; OnUpdate toggles them.
        PrayHint_ = PrayButton_.RootTransform.FindChild("Hint").gameObject;
        WorshipHint_ = WorshipButton_.RootTransform.FindChild("Hint").gameObject;

        Grid_ = Main_.FindChild("Mid/List/Grid").GetComponent<UIGrid>();
    }

    protected override void OnShow(params object[] args)
    {
        // Clicks stay blocked and close/rule stay hidden until the OnCheckDelay coroutine restores
        // them.
        BCanClick_ = false;
        CloseButton_.SetActive(false);
        RuleButton_.SetActive(false);
        LeftTweenPosition_.ResetToBeginning();
        LeftTweenPosition_.PlayForward();

        RightTweenPosition_.ResetToBeginning();
        RightTweenPosition_.PlayForward();

        Rule_.gameObject.SetActive(false);

        Pray_.SetActive(false);
        Worship_.SetActive(false);
        StartCoroutine(DelayShowEffect());

        RefreshRoleList();
    }

    protected override IEnumerator OnCheckDelay()
    {
        // Clicks are enabled only after ShowButton's one-second wait has shown the buttons.
        yield return StartCoroutine("ShowButton");
        BCanClick_ = true;
    }

    private IEnumerator ShowButton()
    {
        yield return new WaitForSeconds(1.0f);
        CloseButton_.SetActive(true);
        RuleButton_.SetActive(true);
    }

    private void EventOnShowEffect()
    {
        StartCoroutine("ShowEffect");
    }

    private IEnumerator DelayShowEffect()
    {
        yield return new WaitForSeconds(0.25f);
        // Started by name so that StopCoroutine("ShowEffect") in StopShowEffect can stop it;
        // Unity's string-based stop only affects coroutines started by name.
        StartCoroutine("ShowEffect");
    }

    private IEnumerator ShowEffect()
    {
        GameObject leftEffect = AssetLoader.PlayEffect(GlobalEffectPath.pointlight);
        GameObject rightEffect = AssetLoader.PlayEffect(GlobalEffectPath.pointlight02);
        // If either effect fails to load, the loop never runs, so neither effect is positioned.
        if (leftEffect == null)
        {
            yield break;
        }
        if (rightEffect == null)
        {
            yield break;
        }

        // Re-aligns both effects every frame until stopped by StopShowEffect or by
        // StopAllCoroutines in OnClose.
        while (true)
        {
            SetEffectPosition(leftEffect, LeftEffectPoint_);
            SetEffectPosition(rightEffect, RightEffectPoint_);

            yield return null;
        }
    }

    /// <summary>
    /// Converts a UI anchor into model-camera space. The anchor's world position, with z forced to
    /// 14, becomes a viewport point through the UI camera; that point is then turned back into a
    /// world position through the model camera, so the effect appears over the anchor on screen.
    /// </summary>
    private void SetEffectPosition(GameObject effect, Transform effectTransform)
    {
        Vector3 pos = effectTransform.position;

        pos.z = 14.0f;

        Vector3 effectScreenPoint = UIManager.Current.UICamera.WorldToViewportPoint(pos);

        Vector3 effectWorldPoint = Global.GetModelCamera().camera.ViewportToWorldPoint(effectScreenPoint);
        effect.transform.localScale = Vector3.one;
        // Parenting under the model camera lets StopShowEffect and OnClose remove the effects with
        // ClearChild.
        effect.transform.parent = Global.GetModelCamera().transform;
        effect.transform.position = effectWorldPoint;
        effect.transform.localEulerAngles = Vector3.zero;
        Utility.SetLayerRecursively(effect, "Player");
    }

    protected override void OnReShow()
    {
        OnShow();
    }

    protected override void OnRegEvent()
    {
        PlayerSys.EventOnUseItem += EventOnUseItem;
        PlayerSys.EventOnConsumptionSuccess += EventOnConsumptionSuccess;
    }

    protected override void OnUnregEvent()
    {
        PlayerSys.EventOnUseItem -= EventOnUseItem;
        PlayerSys.EventOnConsumptionSuccess -= EventOnConsumptionSuccess;
    }

    protected override void OnUpdate()
    {
        // During the hero-synthesis or dungeon guides, or below level 10, both hints are hidden.
        if (NoviceGuide.Instance.IsHeroSynthesis()
            || NoviceGuide.Instance.IsDungeon()
            || PlayerSys.GetLevel() < 10)
        {
            WorshipHint_.SetActive(false);
            PrayHint_.SetActive(false);
            return;
        }

        DateTime NextTime = PlayerSys.GetNextTime((int)NewTimerDef.TimerType.DEGREE_MAGIC_CALL_HERO_COIN);
        DateTime sTime = Global.GetServerTime();
        TimeSpan span = NextTime - sTime;
        // The worship hint is on once the coin timer has under one second left or has passed.
        WorshipHint_.SetActive(span.TotalSeconds < 1);          

        int times = PlayerSys.GetHeroCallTimesGoldFree();
        if (times >= MAX_BUY_GOLD_TIMES)
        {
            PrayHint_.SetActive(false);
            return;
        }

        NextTime = PlayerSys.GetNextTime((int)NewTimerDef.TimerType.DEGREE_MAGIC_CALL_HERO_GOLD);
        span = NextTime - sTime;
        // The pray hint uses the same rule with the gold timer, but is forced off during the altar
        // guide.
        PrayHint_.SetActive(NoviceGuide.Instance.IsAltar() ? false : span.TotalSeconds < 1);
    }

    /// <summary>
    /// Rebuilds the list from scratch: clears items and grid children, adds unowned role
    /// references, then owned roles (skipping null slots), sorts, creates one row per item and
    /// repositions the grid.
    /// </summary>
    private void RefreshRoleList()
    {
        HeroList_.Clear();
        Global.ClearChild(Grid_.gameObject);

        //先生成所有没吸到魂魄的英雄
        List<RoleReference> roles = GlobalConfig.GetNotHaveRoleReference();
        for (int i = 0; i < roles.Count; ++i)
        {
            RoleReference role = roles[i];
            AltarListItem HeroItem = new AltarListItem(role);
            HeroList_.Add(HeroItem);
        }

        //生成吸到魂魄的英雄
        ClientRole[] HeroRoles = PlayerSys.GetAllRoles();
        for (int i = 0; i < HeroRoles.Length; ++i)
        {
            if (HeroRoles[i] == null)
            {
                continue;
            }
            AltarListItem HeroItem = new AltarListItem(HeroRoles[i]);
            HeroList_.Add(HeroItem);
        }

        HeroList_.Sort(new AltarListItemCompare());
        int index = 0;
        for (int i = 0; i < HeroList_.Count; i++)
        {
            GameObject UI = Global.GetUITemplate("AltarRoleListItem");
            UIAltarRoleItem script = NGUITools.AddChild(Grid_.gameObject, UI).AddComponent<UIAltarRoleItem>();
            // Rows are named by sorted position: "0", "1", "2" and so on.
            script.name = index.ToString();
            script.SetInformation(HeroList_[i]);

            index++;
        }

        Grid_.Reposition();
    }

    private void OnCloseButtonClick()
    {
        if (!IsCanClick())
        {
            return;
        }

        // During the altar guide the panel cannot be closed.
        if (NoviceGuide.Instance.IsAltar())
        {
            return;
        }
        UIManager.ClosePanel<AltarPanel>(true);
    }

    private void OnRuleButtonClick()
    {
        if (!IsCanClick())
        {
            return;
        }

        if (NoviceGuide.Instance.IsAltar())
        {
            return;
        }

        if (NoviceGuide.Instance.IsDungeon())
        {
            return;
        }

        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon4))
        {
            return;
        }

        // The effects are removed while the rule overlay is open; OnCloseRule restarts them.
        StopShowEffect();
        Rule_.gameObject.SetActive(true);
    }

    private void OnCloseRule()
    {
        // Restarts the effects at once, without the 0.25 s delay used on show.
        StartCoroutine("ShowEffect");
        Rule_.gameObject.SetActive(false);
    }

    private void OnPrayButtonClick()
    {
        if (!IsCanClick())
        {
            return;
        }

        if (NoviceGuide.Instance.IsAltar())
        {
            return;
        }

        if (NoviceGuide.Instance.IsDungeon())
        {
            return;
        }

        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon4))
        {
            return;
        }

        StopShowEffect();
        Pray_.Open((int)AltarType.PRAY);
    }

    private void OnWorshipButtonClick()
    {
        if (!IsCanClick())
        {
            return;
        }

        // Worship is blocked by the hero-synthesis guide, where pray is blocked by the altar
        // guide.
        if (NoviceGuide.Instance.IsHeroSynthesis())
        {
            return;
        }

        if (NoviceGuide.Instance.IsDungeon())
        {
            return;
        }

        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon4))
        {
            return;
        }
        StopShowEffect();
        Worship_.Open((int)AltarType.WORSHIP);
        // Tells the guide system after the popup has opened.
        NoviceGuide.Instance.CheckNoviceGuide("Open", "Worship");
    }

    /// <summary>
    /// Called when a popup closes; does nothing while either popup is still open.
    /// </summary>
    public void StartShowEffect()
    {
        if (Worship_.GetSelfActive() || Pray_.GetSelfActive())
        {
            return;
        }

        StartCoroutine(DelayShowEffect());
    }

    public void StopShowEffect()
    {
        // Removes the effect objects parented to the model camera and stops the positioning
        // coroutine.
        Global.ClearChild(Global.GetModelCamera());
        StopCoroutine("ShowEffect");
    }

    protected override void OnClose()
    {
        Global.ClearChild(Global.GetModelCamera());
        StopAllCoroutines();
    }

    private void EventOnUseItem(S2CUseItem obj)
    {
        if (obj.success)
        {
            RefreshRoleList();
        }
    }

    private void EventOnConsumptionSuccess(S2CConsumption obj)
    {
        // Only the four hero-call consumption types, single or ten, coin or gold, refresh the
        // list.
        if (obj.maintype == (int)C2SConsumption.MainType.HeroCallTen_Coin ||
            obj.maintype == (int)C2SConsumption.MainType.HeroCallTen_Gold ||
            obj.maintype == (int)C2SConsumption.MainType.HeroCallOne_Coin ||
            obj.maintype == (int)C2SConsumption.MainType.HeroCallOne_Gold)
        {
            RefreshRoleList();
        }
    }

    public bool IsCanClick()
    {
        return BCanClick_;
    }
}
