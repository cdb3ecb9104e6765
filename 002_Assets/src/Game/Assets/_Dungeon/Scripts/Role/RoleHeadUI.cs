using System.Collections;
using UnityEngine;

/// <summary>
/// 战斗中角色头顶的UI(模板 PlayerHeadUI): 名字, 血条(我方/敌方两种), 怒气条, 对话气泡, 伤害数字与buff文字;
/// 每帧跟随角色模型的头顶位置
/// </summary>
public class RoleHeadUI : MonoBehaviour
{
	private const int MAX_RAGE = 300;
	private const float SHOW_TIME = 1f;

	private Transform Target_;
	private float Height_;

	private UISlider PlayerHp_;
	private UISlider EnemyHp_;
	private UISlider Hp_;
	private UISlider Rage_;
	private GameObject Dialog_;
	private UILabel Damage_;
	private GameObject Crit_;
	private GameObject Miss_;
	private GameObject Imu_;
	private UILabel Buff_;
	private GameObject RandomTarget_;
	private bool HpBarShown_ = true;

	public static RoleHeadUI Create(GameObject role, GameObject template, GameObject parent, string name, int hp, int maxHp, int rage, float radius)
	{
		GameObject go = NGUITools.AddChild(parent, template);
		go.name = "HeadUI_" + role.name;
		RoleHeadUI headUI = go.AddComponent<RoleHeadUI>();
		headUI.Target_ = role.transform;
		headUI.Height_ = radius * 2;
		headUI.transform.FindChild("Name").GetComponent<UILabel>().text = name;
		headUI.ModifyHp(hp, maxHp);
		headUI.ModifyRage(rage);
		return headUI;
	}

	void Awake()
	{
		PlayerHp_ = transform.FindChild("PlayerHp").GetComponent<UISlider>();
		EnemyHp_ = transform.FindChild("EnemyHp").GetComponent<UISlider>();
		Hp_ = PlayerHp_;
		Rage_ = transform.FindChild("RageBar").GetComponent<UISlider>();
		Dialog_ = transform.FindChild("Dialog").gameObject;
		Damage_ = transform.FindChild("Damage").GetComponent<UILabel>();
		Crit_ = transform.FindChild("Crit").gameObject;
		Miss_ = transform.FindChild("Miss").gameObject;
		Imu_ = transform.FindChild("Imu").gameObject;
		Buff_ = transform.FindChild("Buff").GetComponent<UILabel>();
		RandomTarget_ = transform.FindChild("RandomTarget").gameObject;

		EnemyHp_.gameObject.SetActive(false);
		Dialog_.SetActive(false);
		Damage_.gameObject.SetActive(false);
		Crit_.SetActive(false);
		Miss_.SetActive(false);
		Imu_.SetActive(false);
		Buff_.gameObject.SetActive(false);
		RandomTarget_.SetActive(false);
	}

	void LateUpdate()
	{
		if (Target_ == null)
			return;

		Vector3 viewport = Camera.main.WorldToViewportPoint(Target_.position + new Vector3(0, Height_, 0));
		transform.position = UIManager.Current.UICamera.ViewportToWorldPoint(viewport);
		Vector3 local = transform.localPosition;
		local.z = 0f;
		transform.localPosition = local;
	}

	/// <summary>
	/// 敌方用红色血条
	/// </summary>
	public void SetHpBarType(bool enemy)
	{
		float value = Hp_.value;
		Hp_ = enemy ? EnemyHp_ : PlayerHp_;
		Hp_.value = value;
		PlayerHp_.gameObject.SetActive(!enemy && HpBarShown_);
		EnemyHp_.gameObject.SetActive(enemy && HpBarShown_);
	}

	public void ShowHpBar()
	{
		HpBarShown_ = true;
		Hp_.gameObject.SetActive(true);
		Rage_.gameObject.SetActive(true);
	}

	public void HideHpBar()
	{
		HpBarShown_ = false;
		Hp_.gameObject.SetActive(false);
		Rage_.gameObject.SetActive(false);
	}

	public void ModifyHp(int hp, int maxHp)
	{
		Hp_.value = maxHp > 0 ? (float)hp / maxHp : 0f;
	}

	public void ModifyRage(int rage)
	{
		Rage_.value = (float)rage / MAX_RAGE;
	}

	public void ShowDialog(bool show)
	{
		Dialog_.SetActive(show);
	}

	public void ShowDamage(int damage, bool imu, bool miss, bool crit)
	{
		if (imu)
		{
			StartCoroutine(ShowForAWhile(Imu_));
		}
		else if (miss)
		{
			StartCoroutine(ShowForAWhile(Miss_));
		}
		else
		{
			// 正数为伤害, 负数为治疗
			Damage_.text = damage >= 0 ? "-" + damage : "+" + (-damage);
			StartCoroutine(ShowForAWhile(Damage_.gameObject));
			if (crit)
			{
				StartCoroutine(ShowForAWhile(Crit_));
			}
		}
	}

	public void ShowBuff(string buff)
	{
		Buff_.text = buff;
		StartCoroutine(ShowForAWhile(Buff_.gameObject));
	}

	public void ShowBuffImu()
	{
		StartCoroutine(ShowForAWhile(Imu_));
	}

	/// <summary>
	/// 随机目标的技能: 标出可能被打到的角色
	/// </summary>
	public void SetRandomTarget()
	{
		StartCoroutine(ShowForAWhile(RandomTarget_));
	}

	IEnumerator ShowForAWhile(GameObject go)
	{
		go.SetActive(true);
		foreach (UITweener tweener in go.GetComponents<UITweener>())
		{
			tweener.ResetToBeginning();
			tweener.PlayForward();
		}
		yield return new WaitForSeconds(SHOW_TIME);
		go.SetActive(false);
	}
}
