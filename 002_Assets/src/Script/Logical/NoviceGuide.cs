/*
 * Runs a step-by-step tutorial overlay. A condition pair such as ("Open", "FormationPanel") or
 * ("Dialog", "1202") is matched against the step lists in Global.GuideList, and one step is
 * chosen, with jumps for certain guide types. That step is shown as a pointing arrow, a small
 * typewriter bubble or a large dismissable dialog, plus an optional exit button. The active guide
 * type in GuideType_ is the shared state read by the Is* queries and the static CheckCantOperate,
 * so other panels can ask whether an action must be refused while a guide runs. Callers drive
 * everything through CheckNoviceGuide, and dismissing a big dialog feeds its step number back in
 * as the next ("Dialog", n) condition.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Singleton overlay panel; every instance method relies on the child objects that OnAwake looks up
/// by fixed names, so OnAwake must have run first.
/// </summary>
public class NoviceGuide : UIPanelBehaviour
{
    /// <summary>
    /// Kinds of UI action that CheckCantOperate may refuse; values start at 0 and follow
    /// declaration order.
    /// </summary>
    public enum OperateType : int
    {
        CombatEvaluationRetry = 0,          // 四刚星
        ArenaListItemOK,                    // 竞技场挑战对象
        ArenaListItemHero,                  // 查询英雄
        ArenaPanel,                         // 竞技场头像
        DungeonChangeStage,                 // 怪物挑战页切换章节
        DungeonNormalStage,                 // 怪物挑战页普通关卡
        DungeonEliteStage,                  // 怪物挑战页精英关卡
        DungeonMapClick,                    // 怪物挑战页关卡
        DungeonCloseClick,                  // 关闭怪物挑战页
        DungeonExchange,                    // 怪物挑战页兑换
        DragQuestCloseClick,                // 主线任务关闭按钮
        DragQuest,                          // 主线任务
        MainUIButton,                       // 邮件、人物状态、主菜单、art按钮、返回
        ModelClick,                         // 如技能、主线、符文
        MapClick,                           // 怪物挑战、limit竞技场(抠图)、祭坛
        OtherModel,                         // 其他模块，下面按钮关闭时才隐藏
        ChoiceBetweenPanelClose,            // 混战关闭抉择界面
        ChoiceBetweenPanelColosseumClick,   // 点击竞技场入口
        FogForest,                          // 封魔森林
        FogForestSection,                   // 封魔森林第一章
        StrongHoldBoss,                     // 要塞BOSS
        AbysmPanelSelectLevel,              // 深渊界面选择层数
        AbyssPanelSelectEnemy,              // 深渊界面敌人按钮
        AbyssPanelSelectDifficult,          // 深渊界面难度选择
    };

    /// <summary>
    /// Pairs a guide step with a suffix that SetArrow appends to the step's ArrowTarget path to
    /// reach a concrete child, such as a part index or a hero name.
    /// </summary>
    public class ShowInfo
    {
        public GuideInfo Guide_;
        public string AttachArrowUIPath_;

        public ShowInfo()
        {
        }
    }
    
    
	GameObject SmallDialog_;
	UILabel SmallDialogContent_;

	GameObject BigDialog_;
    UILabel BigDialogContent_;

	GameObject BigDialogHint_;

	GameObject GuideArrow_;

    /// <summary>
    /// Type of the guide in progress; None makes IsInGuide false and lets CheckCantOperate allow
    /// everything. It is set as soon as a step list is matched and cleared by FinishGuide or Reset,
    /// but not by CloseGuide.
    /// </summary>
    NoviceGuideDef.GuideType GuideType_ = NoviceGuideDef.GuideType.None;
    /// <summary>
    /// Index into the matched step list of the step last chosen; FinishGuide resets it to 0.
    /// </summary>
    int NowStep_ = 0;
    /// <summary>
    /// Step currently displayed. OnBackgroundClick reads its BigDialogStep after the overlay is
    /// hidden, which works because CloseGuide leaves this field set.
    /// </summary>
    GuideInfo NowInfo_ = null;

    /// <summary>
    /// Gate for OnBackgroundClick: false while a big dialog's text is still being written out, true
    /// once it has finished.
    /// </summary>
    bool CanCloseBigDialog_ = false;

    /// <summary>
    /// GlobalCamera_ renders the arrow; the other two render the objects it may point at and map
    /// them into viewport space.
    /// </summary>
    GameObject GlobalCamera_ = null;    
    GameObject UICamera_ = null;
    GameObject WorldCamera_ = null;

    /// <summary>
    /// Object the arrow points at; the scene-tracking coroutine skips frames while it is null.
    /// </summary>
    GameObject TargetGo_ = null;

    Transform LeftAnchor_;
    Transform RightAnchor_;
    GameObject ExitButton_;

    /// <summary>
    /// Raised with the big dialog's step number when the player dismisses it, before the next step
    /// is looked up.
    /// </summary>
    public static event Action<int> EventCloseDialog;       // 点击事件对应的引导步骤

    /// <summary>
    /// Assigned in OnAwake; CheckCantOperate treats a null Instance as no guide running.
    /// </summary>
    public static NoviceGuide Instance
    {
        get;
        private set;
    }

    /// <summary>
    /// Caches children by fixed names, wires the exit button and the full-screen background to
    /// click handlers, and ends by hiding everything so the panel starts idle. Depth 62 on the
    /// parent UIPanel makes NGUI draw the guide above panels with a lower depth.
    /// </summary>
    protected override void OnAwake()
    {
        Instance = this;
        Transform thisTransform = EventReceiver_.transform;
        UIPanel panel = thisTransform.parent.GetComponent<UIPanel>();
        panel.depth = 62;
        GuideArrow_ = thisTransform.FindChild("Arrow").gameObject;
        
        SmallDialog_ = thisTransform.FindChild("Dialog").gameObject;
        SmallDialogContent_ = SmallDialog_.transform.FindChild("Content").GetComponent<UILabel>();
        // Fixed offset of the small dialog's text inside its bubble, (-102, -10).
        SmallDialogContent_.transform.localPosition = new Vector3(-120f + 18f, -10f, 0.0f);

        BigDialog_ = thisTransform.FindChild("Bottom_Anchor").gameObject;
        BigDialogContent_ = BigDialog_.transform.FindChild("Content").GetComponent<UILabel>();
        // SetDialog fetches this component back and writes the big dialog's text through its
        // ShowStr coroutine.
        BigDialogContent_.gameObject.AddComponent<RichTextProcessing>();
        
        BigDialogHint_ = BigDialog_.transform.FindChild("Hint").gameObject;

        // These references are looked up again in SetArrow on every step.
        WorldCamera_ = GameObject.Find("MainCamera");
        UICamera_ = GameObject.Find("UICamera");
        GlobalCamera_ = GameObject.Find("Global/Camera");

        LeftAnchor_ = thisTransform.FindChild("Left_Anchor");
        RightAnchor_ = thisTransform.FindChild("Right_Anchor");
        // ShowExitButton reparents the exit button to the left or right anchor for each step; it
        // starts hidden.
        ExitButton_ = RightAnchor_.FindChild("ExitButton").gameObject;
        ExitButton_.AddComponent<UIEventTrigger>();
        UIElements.UIBase uiBase = new UIElements.UIBase(ExitButton_.transform);
        uiBase.SetClickTrigger(OnExitClick);
        ExitButton_.transform.localPosition = Vector3.zero;
        ExitButton_.SetActive(false);

        // The black background under the big dialog also serves as the click target that dismisses
        // it.
        Transform backgroundTransform = thisTransform.FindChild("Bottom_Anchor/BlackBackground");
        var backgroundSprite = backgroundTransform.GetComponent<UISprite>();
        backgroundSprite.alpha = 255f;
        Global.SetSprite(backgroundSprite, "button_xx",false);
        backgroundTransform.gameObject.AddComponent<UIEventTrigger>();
        uiBase = new UIElements.UIBase(backgroundTransform);
        uiBase.SetClickTrigger(OnBackgroundClick);

        CloseGuide();
    }

    /// <summary>
    /// Drops only the guide type, which stops blocking in CheckCantOperate. Unlike FinishGuide, it
    /// neither records completion nor clears the current step.
    /// </summary>
    public void Reset()
    {
        GuideType_ = NoviceGuideDef.GuideType.None;
    }

    /// <summary>
    /// Skipping counts as finishing: the guide in progress is recorded as complete through
    /// PlayerSys.
    /// </summary>
    void OnExitClick()
    {
        CloseGuide();
        FinishGuide();
    }

    /// <summary>
    /// Ignored until the big dialog's text has fully appeared. It then notifies listeners, hides
    /// the step and asks for the next step whose condition is ("Dialog", BigDialogStep). For
    /// example, BigDialogStep 1202 leads to the ("Dialog", "1202") lookup that the EquipRefining
    /// branch of GetNoviceGuide handles.
    /// </summary>
    void OnBackgroundClick()
    {
        if (CanCloseBigDialog_ == false)
        {
            return;
        }
        if (EventCloseDialog != null)
        {
            EventCloseDialog(NowInfo_.BigDialogStep);
        }
        CloseGuide();
        // NowInfo_ still refers to the dismissed step here, because CloseGuide does not clear it.
        CheckNoviceGuide("Dialog", NowInfo_.BigDialogStep.ToString());
    }

    /// <summary>
    /// Records the current type as complete, then clears the step state and reopens the
    /// background-click gate. When GetNoviceGuide calls this on a list's last step,
    /// CheckNoviceGuide reassigns NowInfo_ right afterwards. That last step is therefore still
    /// shown while GuideType_ is already None.
    /// </summary>
    public void FinishGuide()
    {
        PlayerSys.SetCompleteGuide(GuideType_);
        GuideType_ = NoviceGuideDef.GuideType.None;
        NowStep_ = 0;
        NowInfo_ = null;
        
        CanCloseBigDialog_ = true;
    }

    /// <summary>
    /// The three Set*ArrowPosition methods differ only in the camera that projects the target. The
    /// camera that draws the target turns its position into a viewport point, and GlobalCamera_,
    /// which draws the arrow, turns that point back into world space. Z is then zeroed, and the
    /// Halo child's local offset is subtracted so the halo lands on the target. Example: with the
    /// halo at (20, 0) and the target mapping to (300, 100), the arrow root goes to (280, 100).
    /// </summary>
    void SetSceneArrowPosition(Transform haloTrans)
    {
        Vector3 viewport_pos = WorldCamera_.camera.WorldToViewportPoint(TargetGo_.transform.position);
        GuideArrow_.transform.position = GlobalCamera_.camera.ViewportToWorldPoint(viewport_pos);
        Vector3 temp_pos = GuideArrow_.transform.localPosition;
        temp_pos.z = 0.0f;
        GuideArrow_.transform.localPosition = temp_pos - haloTrans.localPosition;
    }

    /// <summary>
    /// Used for targets in the UI hierarchy, including the first end of a MoveTo pair.
    /// </summary>
    void SetUIArrowPosition(Transform haloTrans)
    {
        Vector3 viewport_pos = UICamera_.camera.WorldToViewportPoint(TargetGo_.transform.position);
        GuideArrow_.transform.position = GlobalCamera_.camera.ViewportToWorldPoint(viewport_pos);
        Vector3 temp_pos = GuideArrow_.transform.localPosition;
        temp_pos.z = 0.0f;
        GuideArrow_.transform.localPosition = temp_pos - haloTrans.localPosition;
    }

    /// <summary>
    /// For targets GlobalCamera_ already draws, the projection round trip gives back the same world
    /// point; only the z and halo adjustments change anything.
    /// </summary>
    void SetGlobalArrowPosition(Transform haloTrans)
    {
        Vector3 viewport_pos = GlobalCamera_.camera.WorldToViewportPoint(TargetGo_.transform.position);
        GuideArrow_.transform.position = GlobalCamera_.camera.ViewportToWorldPoint(viewport_pos);
        Vector3 temp_pos = GuideArrow_.transform.localPosition;
        temp_pos.z = 0.0f;
        GuideArrow_.transform.localPosition = temp_pos - haloTrans.localPosition;
    }

    /// <summary>
    /// Keeps the arrow on a scene object that may move, re-projecting every frame with no end.
    /// SetArrow starts it by name so that its StopCoroutine by name can end it; a coroutine started
    /// from the IEnumerator overload would not be stopped that way.
    /// </summary>
    IEnumerator UpdateSceneArrowPosition()
    {
        Transform haloTrans = GuideArrow_.transform.FindChild("Halo");
        SetSceneArrowPosition(haloTrans);
        
        while (true)
        {
            // Waits one frame between updates; the placement before the loop makes the arrow
            // correct on the frame it appears.
            yield return null;

            if (TargetGo_ == null)
            {
                continue;
            }

            SetSceneArrowPosition(haloTrans);
        }
    }

    /// <summary>
    /// Shows the step's text. It runs after SetArrow because the small bubble is placed relative to
    /// the arrow; empty content shows no dialog at all.
    /// </summary>
    IEnumerator SetDialog(ShowInfo info)
    {
        if (string.IsNullOrEmpty(info.Guide_.Content))
        {
            yield break;
        }

        if (info.Guide_.IsBigDialog)
        {
            BigDialog_.SetActive(true);
            // Background clicks stay ignored until ShowStr finishes; only then does the gate open
            // and the hint appear.
            CanCloseBigDialog_ = false;
            RichTextProcessing processing = BigDialogContent_.gameObject.GetComponent<RichTextProcessing>();
            yield return StartCoroutine(processing.ShowStr(info.Guide_.Content,true));
            CanCloseBigDialog_ = true;
			BigDialogHint_.SetActive(true);
        }
        else
        {
            // The drag hint's arrow sits at a fixed spot, so its bubble gets a fixed position as
            // well.
            if (info.Guide_.ArrowTarget == "DragCamera")
            {
                SmallDialog_.transform.localPosition = new Vector3(-250.0f,0.0f,0.0f);
            }
            else
            {
                // Otherwise the bubble sits at the arrow plus an offset for the chosen side. For
                // Top, with the arrow at (100, 50), it goes to (100, 172); an unlisted position
                // leaves the offset zero, on the arrow itself.
                Vector3 tempVec3 = Vector3.zero;
                if (info.Guide_.SmallDialogPosition == GuideInfo.SmallDialogPositionType.Top)
                {
                    tempVec3.y += 122.0f;
                }
                else if (info.Guide_.SmallDialogPosition == GuideInfo.SmallDialogPositionType.Bottom)
                {
                    tempVec3.y -= 100.0f;
                }
                else if (info.Guide_.SmallDialogPosition == GuideInfo.SmallDialogPositionType.Left)
                {
                    tempVec3.x -= 250.0f;
                }
                else if (info.Guide_.SmallDialogPosition == GuideInfo.SmallDialogPositionType.Right)
                {
                    tempVec3.x += 180.0f;
                }
                SmallDialog_.transform.localPosition = GuideArrow_.transform.localPosition + tempVec3;
            }
            SmallDialog_.SetActive(true);
            // The typewriter is started without being waited on, so the coroutine ends at once for
            // small dialogs.
            StartCoroutine(Global.TypewriterDialog(SmallDialogContent_, info.Guide_.Content, 60));
        }
    }

    /// <summary>
    /// Only forced steps get an exit button, and never the listed guide types, which cannot be
    /// skipped. ExitButtonLeft chooses the anchor, and the local position is reset after
    /// reparenting so the button sits on it.
    /// </summary>
    void ShowExitButton(ShowInfo info)
    {
        if (!info.Guide_.IsForce)
        {
            return;
        }

        if (info.Guide_.GuideType == NoviceGuideDef.GuideType.NormalDungeon1 || 
            info.Guide_.GuideType == NoviceGuideDef.GuideType.NormalDungeon2 ||
            info.Guide_.GuideType == NoviceGuideDef.GuideType.NormalDungeon3 ||
            info.Guide_.GuideType == NoviceGuideDef.GuideType.NormalDungeon4 ||
            info.Guide_.GuideType == NoviceGuideDef.GuideType.Fight1 ||
            info.Guide_.GuideType == NoviceGuideDef.GuideType.Fight2 ||
            info.Guide_.GuideType == NoviceGuideDef.GuideType.Altar ||
            info.Guide_.GuideType == NoviceGuideDef.GuideType.HeroSynthesis ||
            info.Guide_.GuideType == NoviceGuideDef.GuideType.HeroSynthesis2 ||
            info.Guide_.GuideType == NoviceGuideDef.GuideType.Box)
        {
            return;
        }

        ExitButton_.transform.parent = info.Guide_.ExitButtonLeft ? LeftAnchor_ : RightAnchor_;
        ExitButton_.transform.localPosition = Vector3.zero;
        ExitButton_.SetActive(true);
    }

    /// <summary>
    /// Places and animates the pointer in one of three modes chosen by ArrowTarget: the literal
    /// "DragCamera" swipe hint, an "A MoveTo B" drag between two UI paths, or one target path,
    /// optionally prefixed with "Gameobject:" or "Global:". An empty target leaves the arrow
    /// hidden, as CloseGuide left it.
    /// </summary>
    void SetArrow(ShowInfo info)
    {        
        if (string.IsNullOrEmpty(info.Guide_.ArrowTarget))
        {
            return;
        }        

        // Cameras are looked up again on each call, so the objects currently named MainCamera and
        // UICamera are the ones used.
        WorldCamera_ = GameObject.Find("MainCamera");
        UICamera_ = GameObject.Find("UICamera");
        // Clears the previous step's target and tracking coroutine so they can no longer move the
        // arrow.
        TargetGo_ = null;
        StopCoroutine("UpdateSceneArrowPosition");
        Transform haloTrans = GuideArrow_.transform.FindChild("Halo");
        if (info.Guide_.ArrowTarget == "DragCamera")
        {
            // Swipe hint: no halo, the arrow root at (500, 0), and the child image looping from
            // (-150, 0) to (0, 0), restarting at the left each cycle.
            haloTrans.gameObject.SetActive(false);
            GuideArrow_.transform.localPosition = new Vector3(500.0f, 0.0f, 0.0f);
            Transform arrowTrans = GuideArrow_.transform.GetChild(0);            
            TweenPosition arrowImg_Tween = arrowTrans.GetComponent<TweenPosition>();
            arrowImg_Tween.from = new Vector3(-150.0f, 0.0f, 0.0f);
            arrowImg_Tween.to = new Vector3(0.0f, 0.0f, 0.0f);
            arrowImg_Tween.style = UITweener.Style.Loop;
            arrowImg_Tween.ResetToBeginning();
            arrowImg_Tween.PlayForward();
        }
        else if (info.Guide_.ArrowTarget.Contains(" MoveTo "))
        {
            // Splits "A MoveTo B" on the separator including its spaces. A places the arrow root
            // once through SetUIArrowPosition, and both paths are resolved under
            // UIManager.Current.
            string[] tempStrs = info.Guide_.ArrowTarget.Split(new string[] { " MoveTo " }, StringSplitOptions.None);
            string targetPath = tempStrs[0];
            GameObject target = UIManager.Current.transform.FindChild(targetPath).gameObject;
            TargetGo_ = target;
            SetUIArrowPosition(haloTrans);

            targetPath = tempStrs[1];
            target = UIManager.Current.transform.FindChild(targetPath).gameObject;
            Transform arrowTrans = GuideArrow_.transform.GetChild(0);
            // B is projected like the root, but the result goes to the child image, so the child's
            // local position becomes B relative to A. The Loop tween then slides the image from A
            // (zero) to B over and over.
            Vector3 viewport_pos = UICamera_.camera.WorldToViewportPoint(target.transform.position);
            arrowTrans.position = GlobalCamera_.camera.ViewportToWorldPoint(viewport_pos);
            Vector3 temp_pos = arrowTrans.localPosition;
            temp_pos.z = 0.0f;
            arrowTrans.localPosition = temp_pos - haloTrans.localPosition;

            TweenPosition arrowImg_Tween = arrowTrans.GetComponent<TweenPosition>();
            arrowImg_Tween.from = Vector3.zero;
            arrowImg_Tween.to = arrowTrans.localPosition;
            arrowImg_Tween.style = UITweener.Style.Loop;
            arrowImg_Tween.ResetToBeginning();
            arrowImg_Tween.PlayForward();
        }
        else
        {
            // Pointer mode: the child image is rotated and bounced between two local offsets
            // chosen by ArrowPosition; a value outside these cases keeps the previous rotation and
            // offsets.
            TweenPosition arrowImg_Tween = GuideArrow_.transform.GetChild(0).GetComponent<TweenPosition>();
            
            switch (info.Guide_.ArrowPosition)
            {
                case GuideInfo.SmallArrowPosition.Top:
                    arrowImg_Tween.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 135.0f);
                    arrowImg_Tween.from = new Vector3(-35.0f, 95.0f, 0.0f);
                    arrowImg_Tween.to = new Vector3(-35.0f, 80.0f, 0.0f);
                    break;
                case GuideInfo.SmallArrowPosition.Bottom:
                    arrowImg_Tween.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 135.0f);
                    arrowImg_Tween.from = new Vector3(-35.0f, -15.0f, 0.0f);
                    arrowImg_Tween.to = new Vector3(-35.0f, 0.0f, 0.0f);
                    break;
                case GuideInfo.SmallArrowPosition.Left:
                    arrowImg_Tween.transform.localEulerAngles = new Vector3(0.0f, 0.0f, -135.0f);
                    arrowImg_Tween.from = new Vector3(-95.0f, 30.0f, 0.0f);
                    arrowImg_Tween.to = new Vector3(-80.0f, 30.0f, 0.0f);
                    break;
                case GuideInfo.SmallArrowPosition.Right:
                    arrowImg_Tween.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 45.0f);
                    arrowImg_Tween.from = new Vector3(25.0f, 30.0f, 0.0f);
                    arrowImg_Tween.to = new Vector3(10.0f, 30.0f, 0.0f);
                    break;
                case GuideInfo.SmallArrowPosition.TopLeft:
                    arrowImg_Tween.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 180.0f);
                    arrowImg_Tween.from = new Vector3(-85.0f, 75.0f, 0.0f);
                    arrowImg_Tween.to = new Vector3(-70.0f, 60.0f, 0.0f);
                    break;
                case GuideInfo.SmallArrowPosition.TopRight:
                    arrowImg_Tween.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 90.0f);
                    arrowImg_Tween.from = new Vector3(15.0f, 75.0f, 0.0f);
                    arrowImg_Tween.to = new Vector3(0.0f, 60.0f, 0.0f);
                    break;
                case GuideInfo.SmallArrowPosition.BottomLeft:
                    arrowImg_Tween.transform.localEulerAngles = new Vector3(0.0f, 0.0f, -90.0f);
                    arrowImg_Tween.from = new Vector3(-100.0f, -15.0f, 0.0f);
                    arrowImg_Tween.to = new Vector3(-50.0f, 0.0f, 0.0f);
                    break;
                case GuideInfo.SmallArrowPosition.BottomRight:
                    arrowImg_Tween.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
                    arrowImg_Tween.from = new Vector3(15.0f, -15.0f, 0.0f);
                    arrowImg_Tween.to = new Vector3(0.0f, 0.0f, 0.0f);
                    break;
            }
            // PingPong bounces back and forth between from and to, unlike the one-way Loop of the
            // other two modes.
            arrowImg_Tween.style = UITweener.Style.PingPong;
            arrowImg_Tween.ResetToBeginning();
            arrowImg_Tween.PlayForward();
            haloTrans.gameObject.SetActive(true);

            GameObject targetGo = null;
            // AttachArrowUIPath_ is appended as a path suffix, for example the part index "3" set
            // by a refining branch of GetNoviceGuide.
            string fullPath = info.Guide_.ArrowTarget + info.AttachArrowUIPath_;
            // Prefixes are removed by length from the start of the string: 11 characters for
            // "Gameobject:", 7 for "Global:". Prefixed paths are searched with GameObject.Find;
            // plain paths are resolved under UIManager.Current.
            if (fullPath.Contains("Gameobject:"))
            {                
                fullPath = fullPath.Remove(0, 11);
                targetGo = GameObject.Find(fullPath);
            }
            else if (fullPath.Contains("Global:"))
            {
                fullPath = fullPath.Remove(0, 7);                
                targetGo = GameObject.Find(fullPath);
            }
            else
            {
                Transform targetTrans = UIManager.Current.transform.FindChild(fullPath);
                targetGo = targetTrans != null ? targetTrans.gameObject : null;
            }
            // A missing target aborts the step: the error is logged and the overlay hidden, while
            // GuideType_ stays set, so CheckCantOperate keeps blocking.
            if (targetGo == null)
            {
                Debug.LogError("NoviceGuide can not find:" + fullPath);
                CloseGuide();
                return;
            }
            TargetGo_ = targetGo;
            // Scene objects are tracked every frame; Global and UI targets are placed once.
            if (info.Guide_.ArrowTarget.Contains("Gameobject:"))
            {                
                StartCoroutine("UpdateSceneArrowPosition");
            }
            else if (info.Guide_.ArrowTarget.Contains("Global:"))
            {
                SetGlobalArrowPosition(haloTrans);
            }
            else
            {
                SetUIArrowPosition(haloTrans);
            }
        }

        GuideArrow_.SetActive(true);
    }

    /// <summary>
    /// The order matters: the arrow must be placed before SetDialog reads its local position for
    /// the small bubble.
    /// </summary>
    void ShowGuide(ShowInfo info)
    {
        EventReceiver_.SetActive(true);
        ShowExitButton(info);
        SetArrow(info);        
        StartCoroutine(SetDialog(info));
    }

    /// <summary>
    /// Returns the first step list, in Global.GuideList's iteration order, whose type passes
    /// NoviceGuideDef.CheckNoviceType and which holds a step with exactly this condition pair. It
    /// returns the whole list rather than the step, or null when no list matches.
    /// </summary>
    List<GuideInfo> GetNoviceGuideList(string conditionType, string conditionValue)
    {
        foreach (var item in Global.GuideList)
        {
            if (NoviceGuideDef.CheckNoviceType((NoviceGuideDef.GuideType)item.Key) == false)
            {
                continue;
            }
            List<GuideInfo> tempList = item.Value;
            for (int i = 0; i < tempList.Count; ++i)
            {
                if (tempList[i].ConditionType == conditionType && tempList[i].ConditionValue == conditionValue)
                {
                    return item.Value;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Chooses the step to show for a condition pair. The returned ShowInfo is never null; Guide_
    /// is null when nothing fits. A non-empty match sets GuideType_ at once, before any step is
    /// picked. Several guide types jump to a fixed step index depending on game state, and some of
    /// them also set AttachArrowUIPath_. Everything else falls through to the general loop at the
    /// end.
    /// </summary>
    ShowInfo GetNoviceGuide(string conditionType, string conditionValue)
    {
        ShowInfo showInfo = new ShowInfo();
        showInfo.Guide_ = null;
        showInfo.AttachArrowUIPath_ = string.Empty;
        
        List<GuideInfo> tempList = GetNoviceGuideList(conditionType, conditionValue);
        if (tempList == null)
        {
            return showInfo;
        }
        if (tempList.Count <= 0)
        {
            return showInfo;
        }
        GuideType_ = tempList[0].GuideType;

        // NormalDungeon2: opening the formation panel with two or more battle roles jumps to step
        // 8; otherwise the general loop decides.
        if (GuideType_ == NoviceGuideDef.GuideType.NormalDungeon2)
        {
            bool enter = false;
            if (conditionType == "Open" && conditionValue == "FormationPanel")
            {
                enter = true;
            }
            if (enter && PlayerSys.GetBattleRoleNum() >= 2)
            {
                NowStep_ = 8;
                showInfo.Guide_ = tempList[NowStep_];
                return showInfo;
            }
        }
        else if (GuideType_ == NoviceGuideDef.GuideType.EquipRefining)
        {
            // This branch returns even when the role is null or CheckEquipRefining gives a
            // negative value, leaving Guide_ null so nothing is shown. If it returns 2, step 8 is
            // shown with "2" appended to its arrow path.
            if (conditionType == "Dialog" && conditionValue == "1202")
            {
                ClientRole role = HeroDetailsPanel.Instance.GetNowRole();
                if(role != null)
                {
                    int part = NoviceGuideDef.CheckEquipRefining(role);
                    if (part >= 0)
                    {
                        showInfo.Guide_ = tempList[8];
                        showInfo.AttachArrowUIPath_ = part.ToString();
                        NowStep_ = 8;
                    }
                }
                return showInfo;
            }
        }
        else if (GuideType_ == NoviceGuideDef.GuideType.EquipRefining_3)
        {
            // Same pattern as EquipRefining, triggered by ("Check", "EquipRefining") and jumping
            // to step 4; the EquipRefining2 branch below jumps to step 7.
            if (conditionType == "Check" && conditionValue == "EquipRefining")
            {
                ClientRole role = HeroDetailsPanel.Instance.GetNowRole();
                if (role != null)
                {
                    int part = NoviceGuideDef.CheckEquipRefining(role);
                    if (part >= 0)
                    {
                        showInfo.Guide_ = tempList[4];
                        showInfo.AttachArrowUIPath_ = part.ToString();
                        NowStep_ = 4;
                    }
                }
                return showInfo;
            }
        }
        else if (GuideType_ == NoviceGuideDef.GuideType.EquipRefining2)
        {
            if (conditionType == "Check" && conditionValue == "EquipRefining")
            {
                ClientRole role = HeroDetailsPanel.Instance.GetNowRole();
                if (role != null)
                {
                    int part = NoviceGuideDef.CheckEquipRefining(role);
                    if (part >= 0)
                    {
                        showInfo.Guide_ = tempList[7];
                        showInfo.AttachArrowUIPath_ = part.ToString();
                        NowStep_ = 7;
                    }
                }
                return showInfo;
            }
        }
        else if (GuideType_ == NoviceGuideDef.GuideType.NormalDungeon4)
        {
            // NormalDungeon4 has two shortcuts. Opening the formation panel with at least two
            // battle roles goes to step 6, and dialog 502 goes to step 8 when the fourth battle
            // slot (index 3) is filled.
            if (conditionType == "Open" && conditionValue == "FormationPanel")
            {
                if (PlayerSys.GetBattleRoleNum() >= 2)
                {
                    NowStep_ = 6;
                    showInfo.Guide_ = tempList[NowStep_];
                    return showInfo;
                }
            }
            else if (conditionType == "Dialog" && conditionValue == "502")
            {
                ClientRole[] bettleList = PlayerSys.GetBattleList();
                if (bettleList[4 - 1] != null)
                {
                    NowStep_ = 8;
                    showInfo.Guide_ = tempList[NowStep_];
                    return showInfo;
                }
            }
        }
        else if(GuideType_==NoviceGuideDef.GuideType.HoldBoss)
        {
            if (conditionType == "Dialog" && conditionValue== "3801")
            {
                // Step 3, with the first hero name from MyselfHeroInvite appended to the arrow
                // path.
                NowStep_ = 3;
                showInfo.Guide_ = tempList[NowStep_];

                showInfo.AttachArrowUIPath_ = MyselfHeroInvite.instance.GetFirstHeroName();
                return showInfo;
            }
        }
        else if (GuideType_ == NoviceGuideDef.GuideType.Draug)
        {
            if (conditionType == "Open" && conditionValue == "DragRolePanel")
            {
                NewFeaturesInfo info;
                Global.NewFeaturesInfoList.TryGetValue(GuideType_, out info);
                ClientRole[] bettleList = PlayerSys.GetAllRoles();
                int attachIndex = 0;
                // Step 2 with the suffix "0" appended to the arrow path.
                NowStep_ = 2;
                showInfo.Guide_ = tempList[NowStep_];
                showInfo.AttachArrowUIPath_ = attachIndex.ToString();
                return showInfo;
                
            }
        }
		else if (GuideType_ == NoviceGuideDef.GuideType.HeroStarUp)
		{
			if (conditionType == "Open" && conditionValue == "DragRolePanel")
			{
				NewFeaturesInfo info;
				Global.NewFeaturesInfoList.TryGetValue(GuideType_, out info);
				NowStep_ = 2;
				showInfo.Guide_ = tempList[NowStep_];
				// The suffix is the role index returned by Global.CheckAllRolesSoulStone.
				int indexOfRole = Global.CheckAllRolesSoulStone ();
                showInfo.AttachArrowUIPath_ = indexOfRole.ToString();
				return showInfo;
			}
		}
        // General case. The loop has no break, so when several steps share the condition pair, the
        // last one wins and sets NowStep_.
        for (int i = 0; i < tempList.Count; ++i)
        {
            if (tempList[i].ConditionType == conditionType && tempList[i].ConditionValue == conditionValue)
            {
                showInfo.Guide_ = tempList[i];

                // If the function buttons are already open, the step pointing at the button that
                // opens them is skipped in favour of the following step.
                if (showInfo.Guide_.ArrowTarget == "BasePanel/Bottom_Anchor/Tweener/FuncButton")
                {
                    if (UICityPanel.Instance.IsActiveFunctionButtons())
                    {
                        ++i;
                        showInfo.Guide_ = tempList[i];
                    }
                }

                NowStep_ = i;
                // Choosing the last step completes the guide here, before it is shown; in a
                // five-step list that is index 4.
                if (NowStep_ == (tempList.Count - 1))
                {
                    FinishGuide();
                }
            }
        }
        return showInfo;
    }

    public GuideInfo GetNowInfo()
    {
        return NowInfo_;
    }

    /// <summary>
    /// Entry point for other panels. It hides the current step, looks up the next one and, if
    /// found, shows it and returns true. With the default null arguments, only steps whose
    /// condition fields equal null can match. On failure the overlay stays hidden, though the
    /// lookup may already have set GuideType_.
    /// </summary>
    public bool CheckNoviceGuide(string conditionType = null, string conditionValue = null)
    {
        CloseGuide();
        ShowInfo guideInfo = GetNoviceGuide(conditionType, conditionValue);
        if (guideInfo.Guide_ == null)
        {
            Debug.Log("can not find guide " + conditionType + "," + conditionValue);
            return false;
        }
        NowInfo_ = guideInfo.Guide_;
        ShowGuide(guideInfo);
        // The dungeon panel's own arrows are hidden so only the guide's arrow shows while that
        // panel is open.
        if (DungeonPanel.Instance != null && DungeonPanel.Instance.GetActiveSelf())
        {
            DungeonPanel.Instance.HideAllArrows();
        }
        return true;
    }

    /// <summary>
    /// Hides every part of the overlay but keeps GuideType_, NowInfo_ and NowStep_, so a guide in
    /// progress still blocks operations while hidden. SetActive here is the panel's own.
    /// </summary>
    public void CloseGuide()
    {
        SetActive(false);
        SmallDialog_.SetActive(false);
        BigDialog_.SetActive(false);
		BigDialogHint_.SetActive (false);
        GuideArrow_.SetActive(false);
        ExitButton_.SetActive(false);
    }

    /// <summary>
    /// The altar check also counts both hero synthesis guides.
    /// </summary>
    public bool IsAltar()
    {
        return IsGuide(NoviceGuideDef.GuideType.Altar) || IsHeroSynthesis();
    }

    public bool IsHeroSynthesis()
    {
        return IsGuide(NoviceGuideDef.GuideType.HeroSynthesis) || IsGuide(NoviceGuideDef.GuideType.HeroSynthesis2);
    }

    /// <summary>
    /// NormalDungeon4 is not in this set; CheckCantOperate tests it separately wherever it should
    /// block.
    /// </summary>
    public bool IsDungeon()
    {
        return IsGuide(NoviceGuideDef.GuideType.NormalDungeon1) || IsGuide(NoviceGuideDef.GuideType.NormalDungeon2) ||
               IsGuide(NoviceGuideDef.GuideType.NormalDungeon3) || IsGuide(NoviceGuideDef.GuideType.NormalDungeon5) ||
               IsGuide(NoviceGuideDef.GuideType.EliteDungeon) || IsGuide(NoviceGuideDef.GuideType.NormalDungeon6) ||
               IsGuide(NoviceGuideDef.GuideType.NormalDungeon7) || IsGuide(NoviceGuideDef.GuideType.NormalDungeon8) ||
               IsGuide(NoviceGuideDef.GuideType.NormalDungeon9) || IsGuide(NoviceGuideDef.GuideType.NormalDungeon10);
    }

    public bool IsBox()
    {
        return IsGuide(NoviceGuideDef.GuideType.Box);
    }

    public bool IsFight()
    {
        return IsGuide(NoviceGuideDef.GuideType.Fight1) || IsGuide(NoviceGuideDef.GuideType.Fight2);
    }

    public bool IsRune()
    {
        return IsGuide(NoviceGuideDef.GuideType.RuneCompound1) || IsGuide(NoviceGuideDef.GuideType.RuneCompound2) ||
            IsGuide(NoviceGuideDef.GuideType.RuneCompound3) || IsGuide(NoviceGuideDef.GuideType.RuneCompound4) ||
            IsGuide(NoviceGuideDef.GuideType.RuneUpgrade);
    }

    public bool IsTask()
    {
        return IsGuide(NoviceGuideDef.GuideType.MainQuest);
    }

    public bool IsExp()
    {
        return IsGuide(NoviceGuideDef.GuideType.Exp);
    }

    public bool IsSkill()
    {
        return IsGuide(NoviceGuideDef.GuideType.SkillLevelUp ) || IsGuide(NoviceGuideDef.GuideType.SkillLevelUp2 ) 
            || IsGuide(NoviceGuideDef.GuideType.SkillLevelUp3) || IsGuide(NoviceGuideDef.GuideType.SkillLevelUp4);
    }

    public bool IsJJC()
    {
        return IsGuide(NoviceGuideDef.GuideType.Arena);
    }

    public bool IsForest()
    {
        return IsGuide(NoviceGuideDef.GuideType.Forest);
    }

    public bool IsStrongHoldBoss()
    {
        return IsGuide(NoviceGuideDef.GuideType.HoldBoss);
    }

    public bool IsAbysm()
    {
        return IsGuide(NoviceGuideDef.GuideType.Abyss);
    }

    public bool IsDraug()
    {
        return IsGuide(NoviceGuideDef.GuideType.Draug);
    }

    /// <summary>
    /// Every Is* query reduces to this comparison, so all of them turn false once FinishGuide or
    /// Reset clears GuideType_.
    /// </summary>
    public bool IsGuide(NoviceGuideDef.GuideType type)
    {
        return GuideType_ == type;
    }

    public bool IsInGuide()
    {
        return GuideType_ != NoviceGuideDef.GuideType.None;
    }

    /// <summary>
    /// Returns true when the given UI operation must be refused because a guide is running; with no
    /// instance or no guide, everything is allowed. name identifies the exact item touched, and
    /// some names are exempt. For example, during the Abyss guide only difficulty and enemy "0" and
    /// level "1" get through.
    /// </summary>
    public static bool CheckCantOperate(OperateType type, string name = "")
    {
        if(Instance == null)
        {
            return false;
        }
        if (!Instance.IsInGuide())
        {
            return false;
        }
        switch(type)
        {
            case OperateType.AbyssPanelSelectDifficult:
                {
                    if(name != "0" && Instance.IsAbysm())
                    {
                        return true;
                    }
                    break;
                }
            case OperateType.AbyssPanelSelectEnemy:
                {
                    if(name != "0" && Instance.IsAbysm())
                    {
                        return true;
                    }
                    break;
                }
            case OperateType.AbysmPanelSelectLevel:
                {
                    if (name != "1" && Instance.IsAbysm())
                    {
                        return true;
                    }
                    break;
                }
            case OperateType.StrongHoldBoss:
                {
                    if(Instance.IsStrongHoldBoss())
                    {
                        return true;
                    }
                    break;
                }
            case OperateType.DungeonExchange:
                {
                    if(Instance.IsAbysm())
                    {
                        return true;
                    }
                    if(Instance.IsStrongHoldBoss())
                    {
                        return true;
                    }
                    break;
                }
            case OperateType.FogForestSection:
                {
                    if(name != "0" && Instance.IsForest())
                        return true;
                    break;
                }
            case OperateType.FogForest:
                {
                    if(Instance.IsForest())
                        return true;
                    break;
                }
            case OperateType.ChoiceBetweenPanelColosseumClick:
                {
                    if(Instance.IsJJC())
                    {
                        return true;
                    }
                    break;
                }
            case OperateType.ChoiceBetweenPanelClose:
                {
                    if(Instance.IsJJC())
                    {
                        return true;
                    }
                    break;
                }
            // The tests run in order and each concerns one guide type. The exempt names are "2"
            // for JJC and RandomFightting, "6" for Altar and hero synthesis, and "4" for Forest.
            case OperateType.OtherModel:
                {
                    if(Instance.IsJJC() && name != "2")
                    {
                        return true;
                    }
                    else if(Instance.IsAltar() && name != "6")
                    {
                        return true;
                    }
                    else if(Instance.IsDungeon())
                    {
                        return true;
                    }
                    else if(Instance.IsFight())
                    {
                        return true;
                    }
                    else if(Instance.IsBox())
                    {
                        return true;
                    }
                    else if(Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon4))
                    {
                        return true;
                    }
                    else if(Instance.IsGuide(NoviceGuideDef.GuideType.RandomFightting) && name != "2")
                    {
                        return true;
                    }
                    else if(Instance.IsGuide(NoviceGuideDef.GuideType.LookForMaterial_2))
                    {
                        return true;
                    }
                    else if (Instance.IsGuide(NoviceGuideDef.GuideType.Forest) && name != "4")
                    {
                        return true;
                    }
                    break;
                }
            // Map clicks are refused outright during these guides, with no name exemption.
            case OperateType.MapClick:
                {
                    if (Instance.IsAbysm())
                    {
                        return true;
                    }
                    else if(Instance.IsJJC())
                    {
                        return true;
                    }
                    else if(Instance.IsAltar())
                    {
                        return true;
                    }
                    else if(Instance.IsGuide(NoviceGuideDef.GuideType.RandomFightting))
                    {
                        return true;
                    }
                    else if(Instance.IsGuide(NoviceGuideDef.GuideType.Forest))
                    {
                        return true;
                    }
                    break;
                }
            // Module clicks are refused outright during these guides, with no name exemption.
            case OperateType.ModelClick:
                {
                    if(Instance.IsSkill())
                    {
                        return true;
                    }
                    else if(Instance.IsExp())
                    {
                        return true;
                    }
                    else if(Instance.IsRune())
                    {
                        return true;
                    }
                    else if(Instance.IsTask())
                    {
                        return true;
                    }
                    else if(Instance.IsDraug())
                    {
                        return true;
                    }
                    else if(Instance.IsGuide(NoviceGuideDef.GuideType.OpenBox))
                    {
                        return true;
                    }
                    else if(Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining))
                    {
                        return true;
                    }
                    else if(Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining2))
                    {
                        return true;
                    }
                    else if(Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining_3))
                    {
                        return true;
                    }
                    else if (Instance.IsGuide(NoviceGuideDef.GuideType.LookForMaterial))
                    {
                        return true;
                    }
                    break;
                }
            // Some guides let through only FuncButton plus the button leading to their target.
            // That is HeroButton for LookForMaterial, Rune, Exp, Skill, Draug and the three
            // refining guides, TaskButton for MainQuest and PackageButton for OpenBox. The other
            // listed guides block every main UI button.
            case OperateType.MainUIButton:
                {
                    if (Instance.IsGuide(NoviceGuideDef.GuideType.Forest))
                    {
                        return true;
                    }
                    else if (Instance.IsAbysm())
                    {
                        return true;
                    }
                    else if (Instance.IsStrongHoldBoss())
                    {
                        return true;
                    }
                    else if (Instance.IsJJC())
                    {
                        return true;
                    }
                    else if (Instance.IsAltar())
                    {
                        return true;
                    }
                    else if (Instance.IsDungeon())
                    {
                        return true;
                    }
                    else if (Instance.IsFight())
                    {
                        return true;
                    }
                    else if (Instance.IsBox())
                    {
                        return true;
                    }
                    else if (Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon4))
                    {
                        return true;
                    }
                    else if (Instance.IsGuide(NoviceGuideDef.GuideType.LookForMaterial) && name != "HeroButton" && name != "FuncButton")
                    {
                        return true;
                    }
                    else if (Instance.IsGuide(NoviceGuideDef.GuideType.LookForMaterial_2))
                    {
                        return true;
                    }
                    else if ((Instance.IsRune() || Instance.IsExp()) && name != "HeroButton" && name != "FuncButton")
                    {
                        return true;
                    }
                    else if (Instance.IsTask() && name != "TaskButton" && name != "FuncButton")
                    {
                        return true;
                    }
                    else if (Instance.IsSkill() && name != "HeroButton" && name != "FuncButton")
                    {
                        return true;
                    }
                    else if (Instance.IsDraug() && name != "HeroButton" && name != "FuncButton")
                    {
                        return true;
                    }
                    else if (Instance.IsGuide(NoviceGuideDef.GuideType.OpenBox) && name != "PackageButton" && name != "FuncButton")
                    {
                        return true;
                    }
                    else if (Instance.IsGuide(NoviceGuideDef.GuideType.RandomFightting))
                    {
                        return true;
                    }
                    else if (Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining) && name != "HeroButton" && name != "FuncButton")
                    {
                        return true;
                    }
                    else if (Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining2) && name != "HeroButton" && name != "FuncButton")
                    {
                        return true;
                    }
                    else if (Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining_3) && name != "HeroButton" && name != "FuncButton")
                    {
                        return true;
                    }
                    else if (Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining_2))
                    {
                        return true;
                    }
                    else if (Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining_4))
                    {
                        return true;
                    }
                    else if (Instance.IsGuide(NoviceGuideDef.GuideType.SkillLevelUp5))
                    {
                        return true;
                    }
                    break;
                }
            case OperateType.DragQuestCloseClick:
                {
                    if(Instance.IsTask())
                    {
                        return true;
                    }
                    break;
                }
            case OperateType.DragQuest:
                {
                    if(Instance.IsSkill() || Instance.IsJJC())
                    {
                        return true;
                    }
                    break;
                }
            case OperateType.CombatEvaluationRetry:
                {
                    if(Instance.IsTask() || Instance.IsSkill() || Instance.IsJJC())
                    {
                        return true;
                    }
                    break;
                }
            // During the arena guide, only the arena list item named "0" can be confirmed.
            case OperateType.ArenaListItemOK:
                {
                    if(name != "0" && Instance.IsJJC())
                    {
                        return true;
                    }
                    break;
                }
            case OperateType.ArenaListItemHero:
                {
                    if(Instance.IsJJC())
                    {
                        return true;
                    }
                    break;
                }
            case OperateType.ArenaPanel:
                {
                    if(Instance.IsJJC())
                    {
                        return true;
                    }
                    break;
                }
            // Changing chapter is refused during all of these guides.
            case OperateType.DungeonChangeStage:
                {
                    if(Instance.IsAbysm() || Instance.IsStrongHoldBoss() ||
                        Instance.IsExp() || Instance.IsRune() || Instance.IsTask() || Instance.IsSkill() || Instance.IsJJC())
                    {
                        return true;
                    }
                    break;
                }
            case OperateType.DungeonNormalStage:
                {
                    if(Instance.IsAbysm())
                    {
                        return true;
                    }
                    else if(Instance.IsGuide(NoviceGuideDef.GuideType.EliteDungeon))
                    {
                        return true;
                    }
                    break;
                }
            // IsDungeon includes EliteDungeon, so it is excluded here to leave elite stages
            // clickable during that guide; DungeonNormalStage refuses the normal stages for it
            // instead.
            case OperateType.DungeonEliteStage:
                {
                    if(Instance.IsAbysm())
                    {
                        return true;
                    }
                    else if(Instance.IsFight() || Instance.IsBox())
                    {
                        return true;
                    }
                    else if(Instance.IsDungeon() && !Instance.IsGuide(NoviceGuideDef.GuideType.EliteDungeon))
                    {
                        return true;
                    }
                    else if(Instance.IsAltar())
                    {
                        return true;
                    }
                    else if(Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon4))
                    {
                        return true;
                    }
                    break;
                }
            case OperateType.DungeonMapClick:
                {
                    if(Instance.IsAbysm())
                    {
                        return true;
                    }
                    else if(Instance.IsSkill() || Instance.IsExp() || Instance.IsTask() ||
                        Instance.IsRune() || Instance.IsAltar() || Instance.IsJJC())
                    {
                        return true;
                    }
                    else if(Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining))
                    {
                        return true;
                    }
                    else if(Instance.IsGuide(NoviceGuideDef.GuideType.LookForMaterial))
                    {
                        return true;
                    }
                    else if(Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining2))
                    {
                        return true;
                    }
                    break;
                }
            // Closing the dungeon page is refused while any of these guides still needs it open.
            case OperateType.DungeonCloseClick:
                {
                    if(Instance.IsStrongHoldBoss())
                    {
                        return true;
                    }
                    else if(Instance.IsDungeon() || Instance.IsFight() || Instance.IsBox())
                    {
                        return true;
                    }
                    else if(Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon4))
                    {
                        return true;
                    }
                    else if(Instance.IsGuide(NoviceGuideDef.GuideType.LookForMaterial_2))
                    {
                        return true;
                    }
                    break;
                }
        }
        // Operations not listed, and listed ones whose guides are not running, are allowed.
        return false;
    }
}
