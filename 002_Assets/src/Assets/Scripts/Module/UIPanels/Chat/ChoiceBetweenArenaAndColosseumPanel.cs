/*
 * Lets the player choose between the arena and the colosseum, opening the matching panel after
 * novice-guide and level checks. The colosseum is refused while the server clock is between 00:00
 * and 01:59, with notice 500025 shown instead. Closing is blocked while the random-fight guide is
 * running or the guide forbids it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class ChoiceBetweenArenaAndColosseumPanel : UIPanelBehaviour
{
    /// <summary>
    /// Reused for all three buttons, so after OnAwake it only refers to the close button; the click
    /// handlers stay attached to each button.
    /// </summary>
    UIElements.UIBase Button_;

    protected override void OnAwake()
    {
        UnityEngine.Transform tf = EventReceiver_.transform;
        Button_ = new UIElements.UIBase(tf.FindChild("Arena/OkButton"));
        Button_.SetClickTrigger(OnArenaClick);
        Button_ = new UIElements.UIBase(tf.FindChild("Colosseum/OkButton"));
        Button_.SetClickTrigger(OnColosseumClick);
        Button_ = new UIElements.UIBase(tf.FindChild("CloseButton"));
        Button_.SetClickTrigger(OnCloseClick);
    }

    void OnArenaClick()
    {
        // While the random-fight guide is running the arena cannot be opened at all, so the guide
        // keeps the player on the colosseum path.
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.RandomFightting))
        {
            return;
        }
        if(!NoviceGuideDef.CheckNoviceLevel(NoviceGuideDef.GuideType.Arena, true))
            return;
        UIManager.ShowPanel<ArenaPanel>();
    }

    void OnColosseumClick()
    {
        if (NoviceGuide.CheckCantOperate(NoviceGuide.OperateType.ChoiceBetweenPanelColosseumClick))
            return;
        if (!NoviceGuideDef.CheckNoviceLevel(NoviceGuideDef.GuideType.RandomFightting, true))
            return;
        DateTime time = Global.GetServerTime();
        // Hours 0 and 1 of server time are closed, e.g. 01:30 is refused and 02:00 opens the
        // panel.
        if (time.Hour >= 0 && time.Hour < 2)
        {
            Global.Instance.SetNotice(Global.GetSysNotice(500025));
            return;
        }
        UIManager.ShowPanel<ColosseumPanel>();
    }

    protected override void OnUpdate()
    {
    }

    protected override IEnumerator OnStart()
    {
        yield break;
    }

    protected override void OnBeginDestroy()
    {
    }

    protected override void OnShow(params object[] args)
    {
    }

    protected override void OnReShow()
    {
    }

    protected void OnCloseClick()
    {
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.RandomFightting))
        {
            return;
        }
        if (NoviceGuide.CheckCantOperate(NoviceGuide.OperateType.ChoiceBetweenPanelClose))
            return;
        UIManager.ClosePanel<ChoiceBetweenArenaAndColosseumPanel>();
    }

    protected override void OnRegEvent()
    {
    }

    protected override void OnUnregEvent()
    {
    }
}
