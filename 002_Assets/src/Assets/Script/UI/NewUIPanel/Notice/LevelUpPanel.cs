/*
 * Shows the level-up result panel. OnAwake binds the level, energy and level-limit before/after
 * rows, the unlock marker and a second new-features section, and hooks the background and button
 * clicks. OnShow calls Show, which fills the rows from PlayerSys and GlobalConfig and then stores
 * the current level as the new "before" level. A background tap either switches to the
 * new-features section or closes the panel, and the new-features button then closes it. Closing
 * notifies NoviceGuide under conditions set by the combat evaluation screen or the main-quest
 * guide.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UIElements;

public class LevelUpPanel : UIPanelBehaviour
{
    GameObject LevelUpGo_;
    UILevelup Level_;
    UILevelup Energy_;
    UILevelup LevelLimit_;
    GameObject UnLock_;

    GameObject NewFeaturesGo_;
    UILabel NewFeaturesLabel_;

    protected override void OnAwake()
    {
        Transform Nav = transform;

        Transform tLevelUp = Nav.FindChild("LevelUp");
        LevelUpGo_ = tLevelUp.gameObject;
        Level_ = new UILevelup(tLevelUp.FindChild("Level"));
        Energy_ = new UILevelup(tLevelUp.FindChild("Energy"));
        LevelLimit_ = new UILevelup(tLevelUp.FindChild("LevelLimit"));
        UnLock_ = tLevelUp.FindChild("Unlock").gameObject;

        Transform tNewFeatures = Nav.FindChild("NewFeatures");
        NewFeaturesGo_ = tNewFeatures.gameObject;
        NewFeaturesLabel_ = tNewFeatures.FindChild("Label").GetComponent<UILabel>();
        // The new-features section starts hidden. Only OnBackClick reveals it.
        NewFeaturesGo_.SetActive(false);

        UIBase background = new UIBase(Nav.FindChild("Background"));
        background.SetClickTrigger(OnBackClick);

        UIBase Button = new UIBase(tNewFeatures.FindChild("Button"));
        Button.SetClickTrigger(OnButtonClick);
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
        Show();
    }

    protected override void OnUpdate()
    {
    }

    protected override void OnReShow()
    {

    }

    protected override void OnClose()
    {
        // On close the guide is told only when a combat evaluation screen exists and is active.
        if (CombatEvaluation.Instance != null && CombatEvaluation.Instance.GetActiveSelf())
        {
            NoviceGuide.Instance.CheckNoviceGuide("Close", "LevelUpPanel");
        }
    }

    protected override void OnRegEvent()
    {

    }

    protected override void OnUnregEvent()
    {

    }

    void OnBackClick()
    {
        // While the new-features section is up, background taps do nothing. That section's own
        // button handles closing.
        if (NewFeaturesGo_.activeSelf)
        {
            return;
        }

        // When CheckNewFeatures returns true for the label, the first tap swaps the level-up
        // section for the new-features section instead of closing the panel. The panel then closes
        // only through OnButtonClick.
        if (NoviceGuideDef.CheckNewFeatures(NewFeaturesLabel_))
        {
            LevelUpGo_.SetActive(false);
            NewFeaturesGo_.SetActive(true);
        }
        else
        {
            UIManager.ClosePanel<LevelUpPanel>();
            // The close is reported to the guide only while the main-quest guide is running.
            if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.MainQuest))
                NoviceGuide.Instance.CheckNoviceGuide("Close", "LevelUpPanel");
        }
    }

    void OnButtonClick()
    {
        // The button only acts while its new-features section is visible.
        if (!NewFeaturesGo_.activeSelf)
        {
            return;
        }
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.MainQuest))
            NoviceGuide.Instance.CheckNoviceGuide("Close", "LevelUpPanel");
        UIManager.ClosePanel<LevelUpPanel>();
    }

    public void Show()
    {
        Global.PlayUISound("levelup_01", Vector3.zero, false);
        int beforeLevel = PlayerSys.GetBeforeLevel();
        int afterLevel = PlayerSys.GetLevel();

        DCAccount.setLevel(afterLevel);

        Level_.SetContent(beforeLevel, afterLevel);
        Energy_.SetContent(PlayerSys.GetBeforeMaxEnergy(), PlayerSys.GetMaxEnergy());

        // The level-limit row compares the role max level allowed at the old player level with the
        // one allowed at the new player level.
        proto.LevelupReference beforeRef = GlobalConfig.GetLevelUpReference(beforeLevel);
        proto.LevelupReference afterRef = GlobalConfig.GetLevelUpReference(afterLevel);

        LevelLimit_.SetContent(beforeRef.role_maxlevel, afterRef.role_maxlevel);

        UnLock_.SetActive(false);


        LevelUpGo_.SetActive(true);
        // Both sections are reset here, because a panel closed from the new-features view would
        // otherwise reopen showing it.
        NewFeaturesGo_.SetActive(false);

        // The current level becomes the stored "before" level. The next level-up then compares
        // against this level, and calling Show again shows the same level on both sides.
        PlayerSys.SetBeforeLevel(PlayerSys.GetLevel());
    }

}
