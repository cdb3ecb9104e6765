/*
 * Shows the 32-to-16 player ranking popup in two steps. SetInformation only sends the request.
 * When OnRankGetList fires, the strongest king panel calls OnUpdateThirtyTwoToSixteenPlayers,
 * which rebuilds one list item per player and then shows the root. The close button hides it
 * again.
 */
using System.Collections.Generic;
using UnityEngine;
using proto;

public class StrongestKingRanking
{
    private Transform Root_;
    private UIGrid Grid_;
    private UIElements.UIBase CloseButton_;

    private GameObject Template_;

    public StrongestKingRanking(Transform root)
    {
        Root_ = root;
        Grid_ = root.FindChild("List/Grid").GetComponent<UIGrid>();
        CloseButton_ = new UIElements.UIBase(root.FindChild("CloseButton"));
        CloseButton_.SetClickTrigger(OnCloseClick);

        Template_ = Global.GetUITemplate("StrongestKingRankingListItem");
    }

    public void SetInformation()
    {
        StrongestKingSys.SendSKingRank((int)SKingOp.GetThirtyTwoToSixteenPlayers, StrongestKingSys.Name, StrongestKingSys.time);
    }

    public void OnUpdateThirtyTwoToSixteenPlayers()
    {
        Global.ClearChild(Grid_.gameObject);
        for (int i = 0; i < StrongestKingSys.ThirtyTwoToSixteenPlayers.Count; i++)
        {
            UIStrongestKingRankingListItem item = new UIStrongestKingRankingListItem(NGUITools.AddChild(Grid_.gameObject, Template_));
            // Each item receives only its index into ThirtyTwoToSixteenPlayers.
            item.SetItemInformation(i);
        }

        Grid_.enabled = true;
        Grid_.Reposition();
        SetActive(true);
    }

    public void SetActive(bool active)
    {
        Root_.gameObject.SetActive(active);
    }

    private void OnCloseClick()
    {
        SetActive(false);
    }
}
