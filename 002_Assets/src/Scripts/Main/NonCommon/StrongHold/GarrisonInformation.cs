using System;
using System.Collections.Generic;
using UnityEngine;
using proto;

/// <summary>
/// Boss据点镇守中的信息: 镇守的英雄, 剩余时间, 已产出的资源, 快速收获
/// </summary>
public class GarrisonInformation : MonoBehaviour
{
    public static GarrisonInformation instance { get; private set; }

    private const int MAX_GARRISON_NUM = 5;

    private readonly UIElements.UIRole[] Roles_ = new UIElements.UIRole[MAX_GARRISON_NUM];
    private UILabel Time_;
    private UILabel Num_;
    private SectionReference Section_;

    void Awake()
    {
        instance = this;

        for (int i = 0; i < MAX_GARRISON_NUM; i++)
        {
            Roles_[i] = new UIElements.UIRole(transform.FindChild("Roles/" + i));
        }
        Time_ = transform.FindChild("Time").GetComponent<UILabel>();
        Num_ = transform.FindChild("Num").GetComponent<UILabel>();

        UIElements.UIBase button = new UIElements.UIBase(transform.FindChild("FastButton"));
        button.SetClickTrigger(OnFastHarvestClick);
        button = new UIElements.UIBase(transform.FindChild("CloseButton"));
        button.SetClickTrigger(OnCloseClick);
    }

    void OnDestroy()
    {
        instance = null;
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    /// <summary>
    /// 切换到某章节的Boss据点
    /// </summary>
    public void GarrisonInformationChanged(SectionReference section)
    {
        Section_ = section;

        List<RefsRole> heroes = StrongHoldSys.GetBossStrongHoldGarrisonHeroes(section.id);
        for (int i = 0; i < MAX_GARRISON_NUM; i++)
        {
            ClientRole role = i < heroes.Count ? PlayerSys.GetRoleByRefid(heroes[i].refid) : null;
            Roles_[i].SetActive(role != null);
            if (role != null)
            {
                Roles_[i].SetRole(role);
                Roles_[i].SetStarPosition(role, -36, 8f);
            }
        }
        SetGarrisonInformation();
    }

    /// <summary>
    /// 刷新剩余时间与已产出的资源(每秒)
    /// </summary>
    public void SetGarrisonInformation()
    {
        StrongHoldState state = StrongHoldSys.GetBossStrongHoldStatus(Section_.id);
        TimeSpan remain = StrongHoldSys.CanReceiveTime(Section_);
        if (state == null || state.hour == 0 || remain.TotalSeconds <= 0)
        {
            Time_.text = "00:00:00";
        }
        else
        {
            Time_.text = remain.Hours.ToString("00") + ":" + remain.Minutes.ToString("00") + ":" + remain.Seconds.ToString("00");
        }

        int amount = 0;
        if (state != null && state.hour > 0)
        {
            float cooling = state.hour * 60 * 60;
            float passed = Mathf.Clamp01((cooling - (float)remain.TotalSeconds) / cooling);
            amount = (int)(passed * StrongHoldSys.GetAllAwardNum(Section_, state.hour));
        }
        Num_.text = amount.ToString();
    }

    private void OnFastHarvestClick()
    {
        UINotice.Instance.SetHarvestNotice(C2SConsumption.MainType.FastHarvest_SH, StrongHoldSys.GetCurStrongHoldCount(Section_.id) + 1, 0,
            StrongHoldSys.GetCurStrongHoldMapId(Section_.id), 0, 0);
    }

    private void OnCloseClick()
    {
        SetActive(false);
    }
}
