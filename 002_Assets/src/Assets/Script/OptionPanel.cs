/*
 * Runs the player options panel: a main page with the player's details, plus sub-panels for
 * changing the head icon, renaming, and redeeming a code. OnAwake finds every widget and binds the
 * click handlers once. OnShow closes all sub-panels and refreshes the main page from PlayerSys and
 * the level-up config. Head icon and name changes go out through PlayerSys and Global.Consumption,
 * and the panel updates when PlayerSys raises its icon-changed or consumption-success events. The
 * music, public notice, phone binding and back-to-login buttons call straight into Global and the
 * platform SDK.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ProtoBuf;
using proto;
using System;
using System.Text;
using UIElements;

public class OptionPanel : UIPanelBehaviour
{
	/// <summary>
	/// Compared with the byte count from Encoding.Default, not the character count, so characters
	/// that take several bytes use up more of the limit.
	/// </summary>
	public const int MAX_NAME_LENGTH = 14;
	/// <summary>
	/// Both ends are inclusive: OnAwake binds one icon for each id in the range, four in all, and
	/// uses each id as the sys-notice key for that icon's sprite name.
	/// </summary>
	public const int NORMAL_HEAD_ICON_BEGIN = 605000;	// 普通头像ID开始
	public const int NORMAL_HEAD_ICON_END = 605003;		// 普通头像ID结束

	/// <summary>
	/// Players at or above this level see the Vip sub-panel with the name input. Lower levels only
	/// see the NotVip sub-panel, whose OK button just closes it.
	/// </summary>
	private const int SHOW_CHANGE_NAME_VIP_LEVEL = 1;	// 如此VIP等级显示改名界面

	private UISprite MusicIcon_;
	private UILabel Account_;
	private UILabel Name_;
	private UILabel Lv_;
	private UILabel Exp_;
	private UILabel Vip_;
	private UILabel Union_;
	private UILabel HighestLv_;
	private UILabel UnionID_;
	private Transform ChangeHeadIconPanel_;
	private Transform ChangeNamePanel_;
	private Transform CDKeyPanel_;
	private UIInput CDKey_;
	private UIGrid Grid_;
	/// <summary>
	/// Role ids of grade 6 or higher, rebuilt each time the head icon panel opens; the grid
	/// children are named by these ids.
	/// </summary>
	private List<int> roleHeadIcon_ = new List<int>();
	private UIRole Icon_;
	/// <summary>
	/// Holds only the last of the fixed icons bound in OnAwake; clicks on every one of them still
	/// go to OnHeadIconClick.
	/// </summary>
	private UIRole NormalIcon_;
	private UIBase CDKeyButton_;
	private UIBase MobileBindButton_;

	private Transform ChangeNamePanelForVip_;
	private Transform ChangeNamePanelForNotVip_;
	private UILabel DiamondConsume_;
	private GameObject FreeLabel_;
	private UIInput NameInput_;
	private UIBase OkForVipChangeNameButton_;
	
	protected override void OnAwake()
	{
		Transform ChangeHeadIcon = EventReceiver_.transform.FindChild("ChangeHeadIcon");
		ChangeHeadIconPanel_ = ChangeHeadIcon;
		ChangeNamePanel_ = EventReceiver_.transform.FindChild("ChangeName");
		ChangeNamePanelForVip_ = ChangeNamePanel_.FindChild("Vip");
		ChangeNamePanelForNotVip_ = ChangeNamePanel_.FindChild("NotVip");
		FreeLabel_ = ChangeNamePanelForVip_.FindChild("Free").gameObject;
		DiamondConsume_ = ChangeNamePanelForVip_.FindChild("Consume").GetComponent<UILabel>();
		NameInput_ = ChangeNamePanelForVip_.FindChild("Input").GetComponent<UIInput>();
		CDKeyPanel_ = EventReceiver_.transform.FindChild("CDKey");
		CDKey_ = CDKeyPanel_.FindChild("Input").GetComponent<UIInput>();
		Grid_ = ChangeHeadIcon.FindChild("HeroHeadIcon/List/Grid").GetComponent<UIGrid>();

		Transform property = EventReceiver_.transform.FindChild("Main/Property");
		Account_ = property.FindChild("Account").GetComponent<UILabel>();
		Lv_ = property.FindChild("Lv").GetComponent<UILabel>();
		Exp_ = property.FindChild("Exp").GetComponent<UILabel>();
		Vip_ = property.FindChild("Vip").GetComponent<UILabel>();
		Union_ = property.FindChild("Union").GetComponent<UILabel>();
		UnionID_ = property.FindChild("UnionID").GetComponent<UILabel>();
		HighestLv_ = property.FindChild("HighestLv").GetComponent<UILabel>();

		Transform main = EventReceiver_.transform.FindChild("Main");
		Icon_ = new UIRole(main.FindChild("Icon"));
		Name_ = main.FindChild("Name").GetComponent<UILabel>();
		MusicIcon_ = main.FindChild("Music/Icon").GetComponent<UISprite>();
		UIBase changeHeadIcon = new UIBase(main.FindChild("ChangePhoto"));
		changeHeadIcon.SetClickTrigger(OnChangeHeadIconClick);
		UIBase Music = new UIBase(main.FindChild("Music"));
		Music.SetClickTrigger(OnMusicClick);
		UIBase publicNotice = new UIBase(main.FindChild("PublicNotice"));
		publicNotice.SetClickTrigger(OnPublicNoticeClick);
		UIBase backLogin = new UIBase(main.FindChild("BackLogin"));
		backLogin.SetClickTrigger(OnBackLoginClick);
		// The background is found under the panel's own transform rather than EventReceiver_, and
		// it closes the panel just as the close button does.
		UIBase background = new UIBase(transform.FindChild("Background"));
		background.SetClickTrigger(OnCloseClick);
		UIBase close = new UIBase(main.FindChild("CloseButton"));
		close.SetClickTrigger(OnCloseClick);
		UIBase closeOfChangeHeadIcon = new UIBase(ChangeHeadIconPanel_.FindChild("CloseButton"));
		closeOfChangeHeadIcon.SetClickTrigger(OnChangeHeadIconCloseButton);
		UIBase changeName = new UIBase(EventReceiver_.transform.FindChild("Main/ChangeName"));
		changeName.SetClickTrigger(OnChangeNameButtonlick);
		UIBase closeOfChangeName = new UIBase(EventReceiver_.transform.FindChild("ChangeName/CloseButton"));
		closeOfChangeName.SetClickTrigger(OnChangeNameCloseButton);
		UIBase okOfChangeNameForNotVip = new UIBase(EventReceiver_.transform.FindChild("ChangeName/NotVip/OK"));
		okOfChangeNameForNotVip.SetClickTrigger(OnChangeNameForNotVipOkClick);
		
		OkForVipChangeNameButton_ = new UIBase(EventReceiver_.transform.FindChild("ChangeName/Vip/OK"));
		OkForVipChangeNameButton_.SetClickTrigger(OnChangeNameForVipOkClick);

		CDKeyButton_ = new UIBase(main.FindChild("CDKey"));
		CDKeyButton_.SetClickTrigger(OnCDKeyClick);
		UIBase OK = new UIBase(CDKeyPanel_.FindChild("OK"));
		OK.SetClickTrigger(OnOKClick);
		UIBase cancel = new UIBase(CDKeyPanel_.FindChild("Cancel"));
		cancel.SetClickTrigger(OnCancelClick);
		UIBase cancelCDKeyPanel = new UIBase(CDKeyPanel_.FindChild("CloseButton"));
		cancelCDKeyPanel.SetClickTrigger(OnCloseCDKeyPanel);
		
		MobileBindButton_ = new UIBase(main.FindChild("MobileBind"));
		MobileBindButton_.SetClickTrigger(OnMobileBindClick);
		
		// Each fixed icon's object is named by its id, so OnHeadIconClick can parse the name into
		// the id sent to PlayerSys.ChangeHeadIcon, the same way it does for grid icons.
		for(int i = NORMAL_HEAD_ICON_BEGIN; i <= NORMAL_HEAD_ICON_END; ++i)
		{
			NormalIcon_ = new UIRole(ChangeHeadIconPanel_.FindChild("NormalHeadIcon/" + i.ToString()));
			NormalIcon_.SetIcon(Global.GetSysNotice(i));
			NormalIcon_.SetClickTrigger(OnHeadIconClick);
		}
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

	protected override void OnShow(params object[] _params)
	{
		// Every show starts with all three sub-panels closed, so a sub-panel left open when the
		// panel closed does not reappear.
		ChangeHeadIconPanel_.gameObject.SetActive(false);
		ChangeNamePanel_.gameObject.SetActive(false);
		CDKeyPanel_.gameObject.SetActive(false);
		CDKeyButton_.SetActive(true);
		Account_.text = PlayerPrefs.GetString("Account");
		Name_.text = PlayerSys.GetName();
		int userLevel = PlayerSys.GetLevel();
		// The next level's entry gives the experience target; when it is missing, for example at
		// the top level, a fixed notice replaces the "exp / target" text. The current level's
		// entry, read afterwards, gives the highest role level.
		proto.LevelupReference userLevelUpReference = GlobalConfig.GetLevelUpReference(userLevel + 1);
		Lv_.text = userLevel.ToString();
		Exp_.text = userLevelUpReference == null ? Global.GetSysNotice(500164) : PlayerSys.GetExp() + " / " + userLevelUpReference.player_exp;
		Vip_.text = "VIP" + PlayerSys.GetVipLevel();
		userLevelUpReference = GlobalConfig.GetLevelUpReference(userLevel);
		HighestLv_.text = userLevelUpReference.role_maxlevel.ToString();
		Icon_.SetIcon(Global.GetHeadIconName());
		// The speaker sprite follows only mPlayMusic; OnMusicClick applies the same rule after
		// toggling.
		Global.SetSprite(MusicIcon_, Global.Instance.mPlayMusic ? "icon_sy-k" : "icon_sy-g");
	}

	protected override void OnReShow()
	{
	}
	
	protected override void OnClose()
	{
	}

	protected override void OnRegEvent()
	{
		PlayerSys.EventOnChangePlayerIcon += new Action(ChangePlayerIcon);
		// Consumption successes of every type arrive here, and the handler only acts on main type
		// 35.
		PlayerSys.EventOnConsumptionSuccess += AccountSys_EventOnConsumptionSuccess;
	}

	protected override void OnUnregEvent()
	{
		PlayerSys.EventOnChangePlayerIcon -= new Action(ChangePlayerIcon);
		PlayerSys.EventOnConsumptionSuccess -= AccountSys_EventOnConsumptionSuccess;
	}

	private void OnCloseClick()
	{
		UIManager.ClosePanel<OptionPanel>();
	}

	private void OnChangeHeadIconClick()
	{
		ShowChangeHeadIconPanel();
	}

	private void OnChangeNameButtonlick()
	{
		// VIP level 1 or above gets the editable name panel; a VIP 0 player sees only the NotVip
		// panel.
		ShowChangeNamePanel(PlayerSys.GetVipLevel() >= SHOW_CHANGE_NAME_VIP_LEVEL);
	}

	private void ShowChangeNamePanel(bool show)
	{
		ChangeNamePanel_.gameObject.SetActive(true);
		ChangeNamePanelForNotVip_.gameObject.SetActive(!show);
		ChangeNamePanelForVip_.gameObject.SetActive(show);
		if (show)
		{
			// A count of zero shows the free label instead of the diamond cost, so the first
			// rename is shown as free and later renames show the cost.
			int count = PlayerSys.GetChangeNameCount();
			if (count == 0)
			{
				FreeLabel_.SetActive(true);
				DiamondConsume_.gameObject.SetActive(false);
			}
			else
			{
				FreeLabel_.SetActive(false);
				DiamondConsume_.gameObject.SetActive(true);
			}
		}
	}

	private void ShowChangeHeadIconPanel()
	{
		ChangeHeadIconPanel_.gameObject.SetActive(true);
		ClientRole[] allRoles = PlayerSys.GetAllRoles();
		roleHeadIcon_.Clear();
		foreach (ClientRole clientRole in allRoles)
		{
			// Only roles of grade 6 or more offer their head icon, and null entries in the role
			// array are skipped.
			if (clientRole != null && clientRole.Grade >= 6)
			{
				roleHeadIcon_.Add(clientRole.Id);
			}
		}

		GameObject copy = Global.GetUITemplate("HeadIcon");
		// Clears the old grid children before adding new ones, so repeated opens do not stack
		// duplicates; Reposition then lays out the new children.
		Global.ClearChild(Grid_.gameObject);
		foreach (int roleID in roleHeadIcon_)
		{
			GameObject go = NGUITools.AddChild(Grid_.gameObject, copy);
			// The child's name carries the role id that OnHeadIconClick parses back.
			go.name = roleID.ToString();
			UIRole role = new UIRole(go.transform);
			role.SetClickTrigger(OnHeadIconClick);
			role.SetIcon(GlobalConfig.GetRoleReference(roleID).icon_res.ToString());
		}
		Grid_.Reposition();
	}

	private void OnHeadIconClick()
	{
		// Works for both fixed icons and grid icons because both name their objects by id. The
		// panel closes right after the request, and Icon_ updates when PlayerSys raises
		// EventOnChangePlayerIcon.
		int roleID = int.Parse(UIEventTrigger.current.gameObject.name);
		PlayerSys.ChangeHeadIcon(roleID);
		ChangeHeadIconPanel_.gameObject.SetActive(false);
	}

	private void OnChangeHeadIconCloseButton()
	{
		ChangeHeadIconPanel_.gameObject.SetActive(false);
	}

	private void ChangePlayerIcon()
	{
		Icon_.SetIcon(Global.GetHeadIconName());
	}

	private void OnMusicClick()
	{
		// One click flips both the music flag and the sound flag, then refreshes the speaker
		// sprite from the music flag.
		Global.Instance.mPlayMusic = !Global.Instance.mPlayMusic;
		Global.Instance.mPlaySound = !Global.Instance.mPlaySound;
		Global.SetSprite(MusicIcon_, Global.Instance.mPlayMusic ? "icon_sy-k" : "icon_sy-g");
	}

	private void OnCDKeyClick()
	{
		CDKeyPanel_.gameObject.SetActive(true);
	}
	
	private void OnMobileBindClick()
	{
		// A player whose phone is already verified gets a notice, and the SDK is not called.
		if (PlayerInfo.Instance.VerifyPhone)
		{
			Global.Instance.SetNotice(Global.GetSysNotice(500375));
			return;
		}
		
		PlatformSDK.CurrentSDK.VerifyPhone();
	}
	
	private void OnOKClick()
	{
		// Empty or whitespace-only input shows a notice and keeps the panel open. Otherwise the
		// trimmed code and the platform id go into the server request, and the panel closes
		// without waiting for a reply.
		string cdKey = CDKey_.value.Trim();
		int platId = 0;
		platId = PlatformSDK.PlatformID;
		
		if (CDKey_.value.Trim().Equals(string.Empty))
		{
			Global.Instance.SetNotice(Global.GetSysNotice(500222));
			return;
		}
		
		PlayerSys.SendC2SGenActive(cdKey, platId);
		
		CDKeyPanel_.gameObject.SetActive(false);
	}
	
	private void OnCancelClick()
	{
		CDKeyPanel_.gameObject.SetActive(false);
	}

	private void OnCloseCDKeyPanel()
	{
		CDKeyPanel_.gameObject.SetActive(false);
	}

	private void OnChangeNameCloseButton()
	{
		ChangeNamePanel_.gameObject.SetActive(false);
	}

	private void OnChangeNameForVipOkClick()
	{
		// Checks run in order, and the first failure shows its notice and stops: the rename count
		// has reached the Count of consumption config 35, the input is empty or equals the 500233
		// notice text, the byte length is over MAX_NAME_LENGTH, the name equals the current name,
		// and finally the word filter.
		if (PlayerSys.GetChangeNameCount() >= GlobalConfig.GetConsumptionConfig(35).Count)
		{
			Global.Instance.SetNotice(Global.GetSysNotice(500232));
			return;
		}

		if (NameInput_.value.Equals(Global.GetSysNotice(500233)) || NameInput_.value.Trim().Equals(string.Empty))
		{
			Global.Instance.SetNotice(Global.GetSysNotice(500233));
			return;
		}
		
		if (Encoding.Default.GetBytes(NameInput_.value).Length > MAX_NAME_LENGTH)
		{
			Global.Instance.SetNotice(Global.GetSysNotice(500235));
			return;
		}

		if (PlayerSys.GetName().Equals(NameInput_.value))
		{
			Global.Instance.SetNotice(Global.GetSysNotice(500234));
			return;
		}
		
		// A true result from CheckFilterWords lets the name through, and false shows a notice. The
		// cost check and the request both use the next rename count, so after two renames they
		// pass 3; the new name travels as the request's text parameter.
		if (Global.CheckFilterWords(NameInput_.value))
		{
			if (!Global.CheckConsumption(proto.C2SConsumption.MainType.ChangeName, PlayerSys.GetChangeNameCount() + 1, 0, 0, 0, 0, true))
			{
				return;
			}
			Global.Consumption(proto.C2SConsumption.MainType.ChangeName, true, PlayerSys.GetChangeNameCount() + 1, 0, 0, 0, 0, NameInput_.value);
		}
		else
		{
			Global.Instance.SetNotice(Global.GetSysNotice(500231));
		}
	}

	private void OnChangeNameForNotVipOkClick()
	{
		OnChangeNameCloseButton();
	}

	private void AccountSys_EventOnConsumptionSuccess(proto.S2CConsumption obj)
	{
		// Only main type 35 is handled, the same type whose config sets the rename limit. A reply
		// with an empty param3 stops after showing the cost label. Otherwise param3 becomes the
		// new name, the local rename count goes up by one, and the free label is hidden.
		if (obj.maintype == 35)
		{
			DiamondConsume_.gameObject.SetActive(true);
			if (obj.param3.Equals(string.Empty))
			{
				return;
			}

			PlayerSys.AddChangeNameCount();
			PlayerSys.SetName(obj.param3);
			Name_.text = PlayerSys.GetName();
			FreeLabel_.SetActive(false);
			DiamondConsume_.gameObject.SetActive(true);
			Global.Instance.SetNotice(Global.GetSysNotice(500203));
		}
	}

	private void OnPublicNoticeClick()
	{
		PublicNotice.Instance.Show();
	}

	/// <summary>
	/// The panel closes and the login scene loads first. Then the platform is told of the logout,
	/// with the last server, the player's id, name, VIP level, experience, level, coins, gold and
	/// deposit total, and finally the SDK logs out.
	/// </summary>
	private void OnBackLoginClick()
	{
		OnCloseClick();
		Global.LoadSceneByName("login");
		//平台退出登陆
		PlatformSDK.CurrentSDK.PlayerLoginOut(Global.GetLastEnterServer().Id, 
		                                      PlayerInfo.Instance.Sn.ToString(), 
		                                      PlayerInfo.Instance.Name, 
		                                      "0", 
		                                      PlayerSys.GetVipLevel().ToString(),
		                                      PlayerInfo.Instance.Exp.ToString(),
		                                      PlayerInfo.Instance.Level,
		                                      PackageSys.GetCoins(),
		                                      PackageSys.GetGold().ToString(),
		                                      PlayerInfo.Instance.total_deposit.ToString());
	    PlatformSDK.CurrentSDK.LoginOut();
	}
}
