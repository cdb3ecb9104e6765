/*
 * Fills one row of the recharge list from a RechargeItem. Awake caches the row's labels and
 * sprites, and SetContent switches between a card layout and a diamond layout. The card layout
 * shows the days left before the month-card expiry, or a quest reward text once the card has
 * expired. The diamond layout shows the coin count and any bonus coins, and it shows the double
 * mark only for ids the player has not recharged yet.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using proto;

public class RechargeListItem : MonoBehaviour
{
	private UILabel Name_;
	private UILabel Price_;
	private UILabel Explain_;
	private UISprite Double_;
	private UILabel Num_;
	private UISprite Icon_;
	private UISprite TitleDiamond_;

	void Awake()
	{
		Name_ = transform.FindChild("Name").GetComponent<UILabel>();
		Price_ = transform.FindChild("Price").GetComponent<UILabel>();
		Explain_ = transform.FindChild("Explain").GetComponent<UILabel>();
		Double_ = transform.FindChild("Double").GetComponent<UISprite>();
		Num_ = transform.FindChild("Num").GetComponent<UILabel>();
		Icon_ = transform.FindChild("Icon/Icon").GetComponent<UISprite>();
		TitleDiamond_ = transform.FindChild("TitleDiamond").GetComponent<UISprite>();
	}

	public void SetContent(RechargeItem item, int index)
	{
        if (item.iscard)
        {
            Name_.text = Global.GetSysNotice(500077);
            Num_.gameObject.SetActive(false);
            // Both branches set Name_'s position and visibility, so switching a row from one kind
            // to the other always repositions it.
            Name_.transform.localPosition = new Vector3(-30, 40, 0);
            Price_.text = item.cost + Global.GetSysNotice(500350);
            Global.SetSprite(Icon_, "icon_yk");
            // TimeSpan.Days counts whole days only, so 1 day and 23 hours left shows 1. At or past
            // expiry, the ib value of quest 7 fills the explain text instead.
            if (Global.GetServerTime().Ticks < PlayerSys.GetMonthCardExpireTime().Ticks)
            {
                TimeSpan day = PlayerSys.GetMonthCardExpireTime() - Global.GetServerTime();
                Explain_.text = string.Format(Global.GetSysNotice(500076), day.Days);
            }
            else
            {
                QuestReference qRef = GlobalConfig.GetQuestReference(7);
                Explain_.text = string.Format(Global.GetSysNotice(500303), qRef.ib);
            }
            Global.SetSprite(Double_, "art_tj");
            Name_.gameObject.SetActive(true);
            TitleDiamond_.gameObject.SetActive(false);
        }
        else
        {
            Name_.text = Global.GetSysNotice(3002);
            Name_.transform.localPosition = new Vector3(27, 40, 0);
            Num_.gameObject.SetActive(true);
            Num_.text = item.coins.ToString();
            Price_.text = item.cost + Global.GetSysNotice(500350);
            // Bonus coins of zero leave the explain text empty.
            Explain_.text = item.ecoins == 0 ? string.Empty : string.Format(Global.GetSysNotice(500304), item.ecoins);
            Name_.gameObject.SetActive(false);
            TitleDiamond_.gameObject.SetActive(true);
            List<string> rechargeIDs = PlayerSys.GetRechargeIds();
            // The mark shows for any id absent from the player's recharge ids. The index picks the
            // icon, so index 2 gives "icon_zs_02".
            Double_.gameObject.SetActive(!rechargeIDs.Contains(item.id));
            Global.SetSprite(Double_, "art_sb");
            Global.SetSprite(Icon_, "icon_zs_0" + index);
        }
	}
}
