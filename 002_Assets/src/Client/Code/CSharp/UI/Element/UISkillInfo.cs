/*
 * Shows a skill's icon, level, lock and rage cost, all filled by SetContent from a ClientSkill.
 * The base element wraps the Icon child, not the root.
 */
using proto;
using UnityEngine;

namespace UIElements
{
	public class UISkillInfo : UIBase  //技能的说明, 包括图标,怒气值,锁定图标,技能等级
	{
		private UISkill2 UISkill_ = null;

		private UISlider RageSlider_ = null;

		private GameObject Lock_ = null;

		private UILabel Level_ = null;

		public ClientSkill CurSkill;

		public UISkillInfo(Transform root) //初始化控件Icon RageBar Lock Level
			: base(root.FindChild("Icon"))
		{
			UISkill_ = new UISkill2(root.FindChild("Icon"));
			RageSlider_ = root.FindChild("RageBar").GetComponent<UISlider>();
			Lock_ = root.FindChild("Icon/Lock").gameObject;
			Level_ = root.FindChild("Icon/Level").GetComponent<UILabel>();
		}

		public void SetContent(ClientSkill skill)
		{
			CurSkill = skill;
			// A locked skill shows the lock and an empty level text.
			if (skill.Lock)
			{
				Lock_.SetActive(true);
				Level_.text = string.Empty;
			}
			else
			{
				Lock_.SetActive(false);
				Level_.text = "Lv." + skill.Level;
			}
			UISkill_.SetContent(skill.Reference.icon_res);
			// The bar is hidden when the cost is zero; a cost of 60 gives 0.2.
			RageSlider_.gameObject.SetActive(skill.Reference.cost_rage > 0);
			RageSlider_.value = (float)skill.Reference.cost_rage / 300f;
		}
	}
}
