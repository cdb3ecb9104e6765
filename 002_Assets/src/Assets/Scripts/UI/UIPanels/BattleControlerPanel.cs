using UnityEngine;
using UIElements;

/// <summary>
/// 战斗界面底部的控制按钮: 自动战斗, 播放速度, 暂停(打开放弃战斗的说明面板)
/// </summary>
public class BattleControlerPanel
{
	private GameObject Root_;
	private GameObject AutoLight_;
	private UILabel Speed_;

	public BattleControlerPanel(Transform root)
	{
		Root_ = root.FindChild("Controler").gameObject;

		UIBase button = new UIBase(Root_.transform.FindChild("AutoButton"));
		button.SetClickTrigger(OnAutoClick);
		AutoLight_ = button.RootTransform.FindChild("Light").gameObject;

		button = new UIBase(Root_.transform.FindChild("SpeedButton"));
		button.SetClickTrigger(OnSpeedClick);
		Speed_ = button.RootTransform.FindChild("Label").GetComponent<UILabel>();

		button = new UIBase(Root_.transform.FindChild("PauseButton"));
		button.SetClickTrigger(OnPauseClick);
	}

	public void SetActive(bool active)
	{
		Root_.SetActive(active);
		if (active)
		{
			AutoLight_.SetActive(DungeonSceneDisplay.Instance.AutoFight);
			ShowSpeed();
		}
	}

	void ShowSpeed()
	{
		Speed_.text = "x" + PlayerPrefs.GetFloat("playspeed", 1.2f);
	}

	void OnAutoClick()
	{
		if (!NoviceGuideDef.CheckNoviceLevel(NoviceGuideDef.GuideType.AutoFight, true))
			return;

		DungeonSceneDisplay.Instance.AutoFight = !DungeonSceneDisplay.Instance.AutoFight;
		AutoLight_.SetActive(DungeonSceneDisplay.Instance.AutoFight);
	}

	void OnSpeedClick()
	{
		DungeonSceneDisplay.Instance.ChangePlaySpeed();
		ShowSpeed();
	}

	void OnPauseClick()
	{
		UIDungeonPanel.Instance.ShowExplainPanle();
	}
}
