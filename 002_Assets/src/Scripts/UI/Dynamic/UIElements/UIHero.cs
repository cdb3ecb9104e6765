/*
 * Shows one hero card: the constructor looks up the card's child widgets by path once, and the
 * setters then write a role's values into them. Equipment and rune slots are four fixed child
 * transforms each, filled from a ClientRole. Rune slots at or beyond the size of the next grade's
 * reference list have their icon hidden. The hint marker is set either from combined checks on a
 * role or directly by the caller.
 */
using System.Collections.Generic;
using proto;
using UnityEngine;

namespace UIElements
{
    public class UIHero
    {
        private GameObject RuneGo_;
        public int Index { get; private set; }
        private UISprite Occupation_;
        private UISlider SoulNumBar_;
        private UILabel SoulNum_;
        private UILabel Name_;
        private UILabel Grade_;
        private UILabel LevelLabel_;
        private UILabel FightLabel_;
        private GameObject Shade_;
        private BoxCollider BoxCollider_;
        private GameObject HeroPanel_;
        private GameObject Hint_;

        private List<Transform> Equips_ = new List<Transform>();
        private List<Transform> Runes_ = new List<Transform>();

        /// <summary>
        /// Expects the root to contain every child path named below and a BoxCollider on the root
        /// itself.
        /// </summary>
        public UIHero(Transform root)
        {
            HeroPanel_ = root.gameObject;
            Occupation_ = root.FindChild("Fighting/OccupationIcon").GetComponent<UISprite>();
            SoulNumBar_ = root.FindChild("SoulNumBar").GetComponent<UISlider>();
            SoulNum_ = root.FindChild("SoulNumBar/NumLabel").GetComponent<UILabel>();
            Name_ = root.FindChild("Name").GetComponent<UILabel>();
            Grade_ = root.FindChild("Grade").GetComponent<UILabel>();
            LevelLabel_ = root.FindChild("RoleIcon/Level").GetComponent<UILabel>();
            FightLabel_ = root.FindChild("Fighting/Label").GetComponent<UILabel>();
            Shade_ = root.FindChild("Shade").gameObject;
            Hint_ = root.FindChild("Hint").gameObject;
            BoxCollider_ = root.GetComponent<BoxCollider>();
            RuneGo_ = root.FindChild("Runes").gameObject;

            // Creates exactly four rune and four equip slots, named "0" to "3". SetEquips and
            // SetRunes index them by array position, so a role's arrays are expected to hold at
            // most four entries.
            for (var i = 0; i < 4; i++)
            {
                Runes_.Add(root.FindChild("Runes/" + i));
                Equips_.Add(root.FindChild("Equips/" + i));
            }
        }

        public void SetEnabled(bool active)
        {
            BoxCollider_.enabled = active;
        }
        
        public void SetOccupation(int occupation)
        {
            Global.SetOccupation(Occupation_,occupation);
        }

        public void SetOccupationLocalPositon(Vector3 vector3)
        {
            Occupation_.transform.localPosition = vector3;
        }

        public void SetName(string name)
        {
            Name_.text = name;
        }

        public void SetLevel(int level)
        {
            LevelLabel_.text = "Lv " + level;
        }

        public void SetRunesActive(bool active)
        {
            RuneGo_.SetActive(active);
        }

        /// <summary>
        /// The label shows the raw pair and the slider shows the ratio. For example, 30 and 60 give
        /// "30/60" and a value of 0.5.
        /// </summary>
        public void SetBar(float soulNum, float count)
        {
            SoulNum_.text = soulNum + "/" + count;
            SoulNumBar_.value = soulNum / count;
        }

        public void SetLevelActive(bool active)
        {
            LevelLabel_.gameObject.SetActive(active);
        }

        public void SetFight(int fight)
        {
            // The value follows a system notice string looked up by id, with four spaces between
            // them.
            FightLabel_.text = Global.GetSysNotice(400001) + "    " + fight;
        }

        public void SetFightActive(bool active)
        {
            FightLabel_.gameObject.SetActive(active);
        }

        public void SetShadeActive(bool active)
        {
            Shade_.SetActive(active);
        }

        public void SetEquips(ClientRole role)
        {
            var equips = role.Equips;
            for (var i = 0; i < equips.Length;i++ )
            {
                // An empty equip position is skipped, so that slot is not written on this call.
                if(equips[i] == null)
                    continue;
                // A new UIItem wrapper is built over the slot transform on every call.
                var item = new UIItem(Equips_[i]);
                item.SetItem(equips[i].Reference, false);
            }
        }

        public void SetRunes(ClientRole role)
        {
            var runes = role.Runes;

            // The grade reference list for the grade above the role's current one is sorted. Its
            // count sets how many rune slots stay visible.
            var gradeReferenceList = GlobalConfig.GetGradeReference(role.Grade + 1);
            gradeReferenceList.Sort(new GradeReferenceCompare());

            for (var i = 0; i < runes.Length; i++)
            {
                var item = new UIItem(Runes_[i]);
                // For example, with three entries, slots 0 to 2 show the rune or a placeholder
                // icon for that position, and slot 3 has its icon hidden.
                if (i < gradeReferenceList.Count)
                {
                    if (runes[i] == null)
                    {
                        var runePath = Global.GetRuneIcon(i);
                        item.SetItem((ItemReference)null, false, false, runePath);
                    }
                    else
                    {
                        item.SetItem(runes[i].Reference, false);
                    }
                }
                else
                {
                    item.SetIconActive(false);
                }
            }
        }

        public void SetActive(bool active)
        {
            // Inverted: passing true hides the soul bar.
            SoulNumBar_.gameObject.SetActive(!active);
        }

        public void SetHidden(bool active)
        {
            // Passing true shows the whole card.
            HeroPanel_.SetActive(active);
        }

        public void CheckHeroHint(ClientRole role)
        {
            // The hint shows if any of the five checks passes. Evaluation stops at the first check
            // that passes.
            Hint_.SetActive(Global.CheckHintEquip(role) || Global.CheckHintRune(role) || Global.CheckHintSoulStone(role) || Global.CheckHintAdvance(role) || Global.CheckHintDraug(role));
        }

        public void CheckHeroSoulHint(bool active)
        {
            Hint_.SetActive(active);
        }

        public void SetGrade(string grade)
        {
            Grade_.text = grade;
        }
    }
}
