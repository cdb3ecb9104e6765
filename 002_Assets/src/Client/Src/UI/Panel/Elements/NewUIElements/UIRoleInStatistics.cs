/*
 * Row on a battle statistics screen. SetRole fills the base role, then looks up the role's damage
 * in FightRecorder under a team-prefixed fight id. It animates the damage number and a bar sized
 * against the top damage over one second with coroutines run on Global.Instance. The MVP marker
 * appears only for the own team's MVP in an online Apse PVP match.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using proto;
using Services.Notify;
using UIElements;

namespace UIElements
{
    public class UIRoleInStatistics : UIRole
    {
        /// <summary>
        /// Bar width for the highest damage; width = damage * 280 / max, so 500 of 1000 gives 140.
        /// </summary>
        const int MAX_PX = 280;
		
        UILabel DamageLabel_;
        UISprite Damage_;
        private GameObject MVP_;
		
        public UIRoleInStatistics(Transform root)
            : base(root)
        {
            DamageLabel_ = root.FindChild("DamageLabel").GetComponent<UILabel>();
            Damage_ = root.FindChild("Damage").GetComponent<UISprite>();
            MVP_ = root.FindChild("MVP").gameObject;
        }
		
        public void SetRole(ClientRole role, bool isEnemy)
        {
            base.SetRole(role);
			
            // Adding the team prefix to the battle index keeps the same slot index on the two
            // teams apart in the recorder.
            int damage = FightRecorder.Instance.GetDamageByFightID(role.BattleIndex + (isEnemy ? BattleSys.EnemyTeamPrefix : BattleSys.MyTeamPrefix));

            Global.Instance.StartCoroutine(DamageLabelAnimation(DamageLabel_, 0, damage, 1));
			
            if (BattleSys.CurrentMap.IsOnlinePVP() && PVPManager.Instance.PvPType == (int)PVPType.Apse && isEnemy == false && role.BattleIndex == FightRecorder.Instance.GetMVP())
            {
                MVP_.SetActive(true);
            }
            else
            {
                MVP_.SetActive(false);
            }
			
            // With no recorded damage the bar is set to zero width instead of dividing by zero.
            if (FightRecorder.Instance.GetMaxDamage() <= 0)
            {
                Damage_.width = 0;
            }
            else
            {
                int width = FightRecorder.Instance.GetDamageByFightID(role.BattleIndex + (isEnemy ? BattleSys.EnemyTeamPrefix : BattleSys.MyTeamPrefix)) * MAX_PX / FightRecorder.Instance.GetMaxDamage();
                Global.Instance.StartCoroutine(DamageAnimation(Damage_, 0, width, 1));
            }
        }
		
        /// <summary>
        /// Shows start, waits one frame, then each frame shows (end - start) times the elapsed
        /// fraction; callers pass start 0. When start equals end, the unformatted end is shown
        /// throughout.
        /// </summary>
        public static IEnumerator DamageLabelAnimation(UILabel label, int start, int end, float elapse)
        {
            float startTime = 0;
            label.text = start.ToString();
            yield return null;
            while (startTime < elapse)
            {
                startTime += Time.deltaTime;
                label.text = start == end ? end.ToString() : ((end - start) * (startTime / elapse)).ToString("##,###");
                yield return null;
            }
            // The last loop frame can overshoot elapse, so the exact end value is written after
            // the loop.
            label.text = start == end ? end.ToString() : end.ToString("##,###");
        }
		
        /// <summary>
        /// Grows the sprite width from 0 toward end over elapse seconds, one step per frame; 140
        /// over 1 second is about 70 at the half-second mark.
        /// </summary>
        public static IEnumerator DamageAnimation(UISprite sprite, int start, int end, float elapse)
        {
            float startTime = 0;
            yield return null;
            while (startTime < elapse)
            {
                startTime += Time.deltaTime;
                sprite.width = (int)(start == end ? end : (end - start) * (startTime / elapse));
                yield return null;
            }
            // Sets the exact target width, since the last loop step can overshoot when the elapsed
            // time passes elapse.
            sprite.width = start == end ? end : end;
        }
    }
}
