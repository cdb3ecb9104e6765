/*
 * Builds the in-dungeon PVP quick-chat menu from eight child buttons named "0" to "7". Each button
 * is labelled with the name of the first pvpchatReference in group index + 1. A click picks one
 * reference from that group at random, shows it as the left dialog in UIDungeonPanel, sends its id
 * through PVPManager and hides the menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIDialogInDungeon
{
	private const int DIALOG_COUNT = 8;
	GameObject Root_;
	List<UIElements.UIBase> Buttons_ = new List<UIElements.UIBase>();

	public UIDialogInDungeon(Transform root)
	{
		Root_ = root.gameObject;
		for(int dialogIndex = 0; dialogIndex < DIALOG_COUNT; dialogIndex++)
		{
			UIElements.UIBase e = new UIElements.UIBase(root.FindChild(dialogIndex.ToString()));
			e.SetClickTrigger(new EventDelegate.Callback(OnDialogClick));
            List<proto.pvpchatReference> dialogRefList = GlobalConfig.GetPvpChatReference(dialogIndex + 1);
            e.SetLabel(dialogRefList[0].name);
			Buttons_.Add(e);
		}
	}

	public void SetActive(bool active)
	{
		Root_.SetActive(active);
	}

	public bool GetActiveSelf()
	{
		return Root_.activeSelf;
	}

	/*对话框被选择*/
	void OnDialogClick()
	{
		// The clicked button's object name is its zero-based index, so button "2" reads group 3.
		int dialogIndex = int.Parse(UIEventTrigger.current.name);
        List<proto.pvpchatReference> dialogRefList = GlobalConfig.GetPvpChatReference(dialogIndex + 1); 

        // 按照优先级排序
        dialogRefList.Sort(new PvpChatCompare());

        //按照优先级寻找随机池
        int random = UnityEngine.Random.Range(0, dialogRefList.Count);
        // After the sort by ascending id, one entry is picked by a uniformly random index.
        int dialogID = dialogRefList[random].id; 
		UIDungeonPanel.Instance.SetLeftDialog(dialogID);
		PVPManager.Instance.SendPvpChat(dialogID);
		Root_.SetActive(false);
	}
}
