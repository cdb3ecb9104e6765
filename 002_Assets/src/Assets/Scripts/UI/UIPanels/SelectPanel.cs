using UnityEngine;
using UIElements;

/// <summary>
/// 序章剧情战斗(开场CG后的 3001 图)打完后弹出: 确认后告诉服务器CG已看过, 回主城开始游戏
/// </summary>
public class SelectPanel : UIPanelBehaviour
{
	UIBase OkButton_;

	protected override void OnAwake()
	{
		OkButton_ = new UIBase(EventReceiver_.transform.FindChild("OKButton"));
		OkButton_.SetClickTrigger(OnOkClick);
	}

	protected override void OnShow(params object[] args)
	{
		OkButton_.SetBoxCollider(true);
	}

	protected override void OnRegEvent()
	{
		PlayerSys.EventPlayCGSucess += PlayerSys_EventPlayCGSucess;
	}

	protected override void OnUnregEvent()
	{
		PlayerSys.EventPlayCGSucess -= PlayerSys_EventPlayCGSucess;
	}

	void OnOkClick()
	{
		OkButton_.SetBoxCollider(false);
		PlayerSys.SendPlayCG();
	}

	void PlayerSys_EventPlayCGSucess()
	{
		UIManager.ClosePanel<SelectPanel>();
		Global.LoadMainTown();
	}
}
