/*
 * Extends the role card for the post-battle result screen with an exp gain label, an exp bar, a
 * level-up tween with a light, a death mask and an MVP badge. SetRole fills the base card, sets
 * the bar to the current level's fraction, moves the stars and decides the MVP badge. AddExp is a
 * coroutine started afterwards to show the gain and animate the bar through any level-ups. The
 * constructor clears all of these so a reused card starts blank.
 */
using proto;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UIElements
{
    public class UIRoleCE : UIRole
    {
        private UILabel Exp_;  //角色的经验
        private UISlider ExpBar_;
        private UITweener Levelup_;
        private GameObject Mask_;
        /// <summary>
        /// Separate from the base class's private Light_, though both are looked up from the same
        /// "Light" child.
        /// </summary>
        private GameObject Light_;
        private GameObject MVP_;
        public UIRoleCE(Transform root) : base(root)
        {
            Exp_ = root.FindChild("Exp").GetComponent<UILabel>();
            // Looked up as TweenPosition, so the "Levelup" child must carry that tween type and
            // not another UITweener.
            Levelup_ = root.FindChild("Levelup").GetComponent<TweenPosition>();
            ExpBar_ = root.FindChild("ExpBar").GetComponent<UISlider>();
            Mask_ = root.FindChild("Mask").gameObject;
            Mask_.SetActive(false);
            Light_ = root.FindChild("Light").gameObject;
            MVP_ = root.FindChild("MVP").gameObject;

            Exp_.text = string.Empty;
            Levelup_.gameObject.SetActive(false);
            Light_.SetActive(false);
            ExpBar_.value = 0;
        }

        public override void SetRole(ClientRole role)
        {
            base.SetRole(role);
            UpdateRoleExp(role.Exp, role.Level);
            SetStarPosition(role, -35, 10);
            SetMVP(role.BattleIndex);
        }

        /// <summary>
        /// The badge shows only in online PVP of type 1, when this role's battle index equals the
        /// recorder's MVP index.
        /// </summary>
        private void SetMVP(int index)
        {
            if (BattleSys.CurrentMap.IsOnlinePVP() && PVPManager.Instance.PvPType == 1)
            {
                if (index == FightRecorder.Instance.GetMVP())
                {
                    MVP_.SetActive(true);
                }
                else
                {
                    MVP_.SetActive(false);
                }
            }
            else
            {
                MVP_.SetActive(false);
            }
        }

        /// <summary>
        /// A next-level requirement of 0 or less fills the bar completely. Otherwise exp 30 of 120
        /// gives 0.25.
        /// </summary>
        private void UpdateRoleExp(int exp, int level)
        {
            int nextExp = GlobalConfig.GetRoleNextLevelExp(level);
            if (nextExp > 0)
            {
                UpdateExpBar(exp, nextExp);
            }
            else
            {
                UpdateExpBar(1, 1);
            }
        }

        public IEnumerator AddExp(ClientRole role, int exp, int nowExp, int nowLevel)
        {
            // The mask marks dead roles only in Absysm battles. In every other battle type it is
            // cleared.
            Mask_.SetActive(BattleSys.CurBattleType == BattleType.Absysm && role.IsDead());

            if (BattleSys.CurBattleType == BattleType.FogForest)
            {
                SectionReference section = GlobalConfig.GetSectionReference(BattleSys.CurrentMap.section);
                SpecialSectionReference specialSection = GlobalConfig.GetSpecialSectionReference(section.special);

                Exp_.text = specialSection.awardtype == (int)(ContantParam.SpecialAwardType.SAT_GOLD) ? string.Empty : "+" + exp + " EXP";

            }
            else
            {
                // Arena and online PVP show no text. An exp of -1 shows a system notice, and any
                // other value shows "+exp EXP".
                Exp_.text = BattleSys.CurBattleType == BattleType.Arena || BattleSys.IsOnLinePVP() ? string.Empty : exp == -1 ? Global.GetSysNotice(500352) : "+" + exp + " EXP";
            }
            int levelupCount = 0;
            int nextExp = 0;
            // A gain of 0 or less, including -1, stops after the label is set, so the bar keeps
            // its SetRole value.
            if (exp <= 0)
            {
                yield break;
            }

            while (exp > 0)
            {
                yield return null;
                // Adds a frame-rate-scaled share of what is left, so the bar eases out. With 100
                // left and deltaTime 0.02, 2 is added and 98 remain. CeilToInt makes each step at
                // least 1, so the loop always finishes.
                int expToAdd = Mathf.CeilToInt(exp * Time.deltaTime);
                expToAdd = expToAdd > exp ? exp : expToAdd;
                exp -= expToAdd;
                while (expToAdd > 0)
                {
                    nextExp = GlobalConfig.GetRoleNextLevelExp(nowLevel);
                    // A negative requirement means there is no further level. The rest of this
                    // step's gain is dropped.
                    if (nextExp < 0)
                    {
                        break;
                    }
                    // needExp is the negative amount still missing for this level. Example: nowExp
                    // 80, nextExp 100 and 30 added gives -20 and leaves 10, which is a level-up
                    // carrying 10 forward. If the next level needs 150, then 10 - 150 = -140 and
                    // nowExp becomes 150 - 140 = 10.
                    int needExp = nowExp - nextExp;
                    expToAdd += needExp;
                    if (expToAdd >= 0)
                    {
                        nowLevel++;
                        levelupCount++;
                        nowExp = 0;
                    }
                    else
                    {
                        nowExp = nextExp + expToAdd;
                    }
                }
            }

            // Uses the requirement from the last lookup. At the level cap the bar is shown full
            // and the coroutine ends here, so the level-up effect is not played on this path.
            if (nextExp < 0)
            {
                UpdateExpBar(1, 1);
                yield break;
            }

            // Steps the nested enumerator by hand and yields each value it produces, so the slider
            // animation runs inside this coroutine's frames.
            IEnumerator ie = Global.LerpSlider(ExpBar_, levelupCount, nowExp, nextExp);
            while (ie.MoveNext())
            {
                yield return ie.Current;
            }

            //升级
            if (levelupCount > 0)
            {
                Global.PlayUISound("fighting_levelup", Vector3.zero, false);
                Levelup_.gameObject.SetActive(true);
                Light_.SetActive(true);
                Levelup_.ResetToBeginning();
                // The tween is rewound and then disabled, so it holds its start pose through the
                // half-second wait before it plays.
                Levelup_.enabled = false;
                yield return new WaitForSeconds(0.5f);
                Levelup_.enabled = true;
                Levelup_.PlayForward();
            }
        }

        private void UpdateExpBar(int now, int max)
        {
            // The float cast keeps the fraction from truncating to 0 under integer division.
            ExpBar_.value = (float)now / max;
        }
	}
}
