/*
 * Shows skill-targeting hints in the scene: a caster marker, plus either up to five target markers
 * with a line from the caster to each, or one group marker with a single line to the team center.
 * Callers Reset, then set the caster, team center, target type and targets, and then call Show.
 * Targets accumulate in Targets_ until the next Reset, and Show only switches objects on.
 */
using System.Collections.Generic;
using UnityEngine;

// 目标提示
public class TargetingEffect : MonoBehaviour
{
    // 最大攻击目标数量
    private const int MAX_TARGET = 5;
    // 几条连线
    private LineRenderer[] LinesFx_ = new LineRenderer[MAX_TARGET];
    // 几个攻击目标
    private Transform[] TargetFx_ = new Transform[MAX_TARGET];
    // 群体目标效果
    private Transform AllFx_;
    // 发射点效果
    private Transform Caster_;
    // 目标类型（8：群体）
    private int TargetType_;
    // 目标位置列表
    private List<Vector3> Targets_ = new List<Vector3>();
    // 目标团队中心
    private Vector3 TargetTeamCenter_ = Vector3.zero;

    public static TargetingEffect Instance { get; private set; }

    void Awake()
    {
        // The last instance to wake becomes the global one.
        Instance = this;
        Transform trans = base.transform;
        for (int i = 0; i < MAX_TARGET; ++i)
        {
            // Child objects must be named l0/line to l4/line and t0 to t4; a missing child makes
            // Awake or the Reset call after it throw.
            LinesFx_[i] = trans.FindChild(string.Format("l{0}/line", i)).GetComponent<LineRenderer>();
            TargetFx_[i] = trans.FindChild(string.Format("t{0}", i));
        }
        Caster_ = trans.FindChild("caster");
        AllFx_ = trans.FindChild("all");
        Reset();
    }

    // 重置提示效果
    public void Reset()
    {
        for (int i = 0; i < MAX_TARGET; ++i)
        {
            LinesFx_[i].gameObject.SetActive(false);
            TargetFx_[i].gameObject.SetActive(false);
        }
        // Only the target list and type are cleared here; TargetTeamCenter_ and the caster
        // position keep their last values.
        TargetType_ = 0;
        Caster_.gameObject.SetActive(false);
        AllFx_.gameObject.SetActive(false);
        Targets_.Clear();
    }

    // 设置目标团队中心位置
    public void SetTargetTeamCenter(Vector3 center)
    {
        TargetTeamCenter_ = center;
    }

    // 设置技能发射点
    public void SetCaster(Vector3 caster)
    {
        Caster_.position = caster;
    }

    // 设置攻击目标类型
    public void SetTargetType(int t)
    {
        TargetType_ = t;
    }

    // 添加攻击目标
    public void AddTarget(Vector3 t)
    {
        Targets_.Add(t);
    }

    // 显示效果
    public void Show()
    {
        Caster_.gameObject.SetActive(true);
        //群体目标或者目标达到5个时显示群体效果
        if (Targets_.Count >= MAX_TARGET || TargetType_ == 8)
        {
            AllFx_.gameObject.SetActive(true);
            AllFx_.position = TargetTeamCenter_;
            LinesFx_[0].gameObject.SetActive(true);
            // Caster_ must already be placed by SetCaster, since both display modes read its
            // position.
            LinesFx_[0].SetPosition(0, Caster_.position);
            LinesFx_[0].SetPosition(1, TargetTeamCenter_);
        }
        else
        {
            // This branch runs only with fewer than MAX_TARGET targets, so i stays within the five
            // slots; for example, three targets light l0 to l2 and t0 to t2.
            for (int i = 0; i < Targets_.Count; ++i)
            {
                TargetFx_[i].position = Targets_[i];
                TargetFx_[i].gameObject.SetActive(true);
                LinesFx_[i].SetPosition(0, Caster_.position);
                LinesFx_[i].SetPosition(1, Targets_[i]);
                LinesFx_[i].gameObject.SetActive(true);
            }
        }
    }
}
