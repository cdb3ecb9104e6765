/*
 * Shows the marker above one stronghold section, picked by index from the section table. The
 * constructor decides whether the section is a boss section and sets the reward icon. onUpdate,
 * called repeatedly, then shows, hides or restyles the marker from StrongHoldSys state.
 * ShowAwardNum makes the reward number rise and fade above the marker.
 */
using UnityEngine;

namespace UIElements
{
    /// <summary>
    /// Not a UIBase: Root is the "UI" child, so SetActive toggles that child and leaves the reward
    /// number alone.
    /// </summary>
    public class UIStrongHold
    {
        public Transform Root;
        public UISprite Icon;
        public UILabel CountDown;
        private proto.SectionReference SectionReference_;
        private UILabel RewardNum_;

        public UIStrongHold(Transform root, int i)
        {
            Root = root.FindChild("UI");
            RewardNum_ = root.FindChild("RewardNum").GetComponent<UILabel>();
            // The tweens are added here so ShowAwardNum can fetch them later.
            RewardNum_.gameObject.AddComponent<TweenPosition>();
            RewardNum_.gameObject.AddComponent<TweenAlpha>();
            RewardNum_.gameObject.SetActive(false);
            Icon = root.FindChild("UI/Tweener/Icon").GetComponent<UISprite>();
            CountDown = root.FindChild("UI/Tweener/Time").GetComponent<UILabel>();
            // Index 0 maps to section id 1.
            SectionReference_ = GlobalConfig.GetSectionReference(i + 1);//ID从1开始
            // Boss sections start with the countdown shown, the others with the icon.
            if (SectionReference_.sh_boss)
            {
                Icon.gameObject.SetActive(false);
                CountDown.gameObject.SetActive(true);
            }
            else
            {
                Icon.gameObject.SetActive(true);
                CountDown.gameObject.SetActive(false);
            }
            //判断是否是显示奖励图片
            int mapId = StrongHoldSys.GetCurStrongHoldMapId(SectionReference_.id);
            var reward = GlobalConfig.GetStrongHoldRewardReferenceByMapID(mapId, (int)SHReceiveType.msrt_victory);
            if (reward == null)
            {
                return;
            }
            // Prize types 1, 2 and 3 pick an icon; any other type keeps the icon's current sprite.
            switch (reward.prize_type)
            {
                case 1:
                    Global.SetSprite(Icon, "res_ico_exp2");
                    break;
                case 3:
                    Global.SetSprite(Icon, "zs_judian");
                    break;
                case 2:
                    Global.SetSprite(Icon, "gold_judian");
                    break;
            }
        }
        /// <summary>
        /// For a boss section the hold state picks the styling. A non-boss marker is visible only
        /// while its reward can be received.
        /// </summary>
        public void onUpdate()
        {
            if (SectionReference_.sh_boss)
            {
                SetActive(true);
                //此据点是boss据点
                int holdStatus = StrongHoldSys.GetBossHoldState(SectionReference_.id);
                // The state is compared as an int with both SectionHoldStatus and BossCardStatus
                // values; an unmatched state hides the marker.
                switch (holdStatus)
                {
                    case (int)SectionHoldStatus.Unlock:
                        Icon.gameObject.SetActive(true);
                        // Unlock shows the icon centered at 68 by 68. Dead and CanConquer use 40
                        // by 40 with their own sprites.
                        Icon.height = 68;
                        Icon.width = 68;
                        Icon.transform.localPosition = new Vector3(0, 0, 0);
                        CountDown.gameObject.SetActive(false);
                        break;
                    case (int)SectionHoldStatus.Lock:
                        Icon.gameObject.SetActive(false);
                        CountDown.gameObject.SetActive(true);
                        System.TimeSpan time = StrongHoldSys.CanReceiveTime(SectionReference_);
                        // The parts are joined without padding, so 1 h 5 min 3 s reads 1:5:3.
                        CountDown.text = time.Hours + ":" + time.Minutes + ":" + time.Seconds;
                        break;
                    case (int)SectionHoldStatus.Close:
                        SetActive(false);
                        break;
                    case (int)GlobalValue.BossCardStatus.Dead:
                        Icon.gameObject.SetActive(true);
                        Global.SetSprite(Icon, "kulou_head01");
                        Icon.height = 40;
                        Icon.width = 40;
                        Icon.transform.localPosition = new Vector3(0, 0, 0);
                        CountDown.gameObject.SetActive(false);
                        break;
                    case (int)GlobalValue.BossCardStatus.CanConquer:
                        Icon.gameObject.SetActive(true);
                        Global.SetSprite(Icon, "icon_hssj02");
                        Icon.height = 40;
                        Icon.width = 40;
                        Icon.transform.localPosition = new Vector3(0, -3, 0);
                        CountDown.gameObject.SetActive(false);
                        break;
                    default:
                        SetActive(false);
                        break;
                }
            }
            else
            {
                bool canReceive = StrongHoldSys.CanReceive(SectionReference_.id);
                SetActive(canReceive);
            }
        }
        public void SetActive(bool active)
        {
            Root.gameObject.SetActive(active);
        }
        /// <summary>
        /// The number starts at the marker's world position and rises 0.15 world units over 2 s,
        /// while its alpha runs from 1 to 0 over 3 s. Each call resets the start point to the
        /// marker's current position.
        /// </summary>
        public void ShowAwardNum(int num)//领取奖励飘出数字
        {
            RewardNum_.gameObject.SetActive(true);
            TweenPosition tween = RewardNum_.GetComponent<TweenPosition>();
            RewardNum_.transform.position = Root.transform.position;
            tween.from = Root.transform.position;
            tween.value = Root.transform.position;
            tween.worldSpace = true;
            tween.duration = 2f;
            tween.to = new Vector3(Root.transform.position.x, Root.transform.position.y + 0.15f,
                Root.transform.position.z);
            tween.PlayForward();
            //透明度渐变的TweenAlpha
            TweenAlpha alphaTween = RewardNum_.GetComponent<TweenAlpha>();
            alphaTween.value = 1;
            TweenAlpha.Begin(RewardNum_.gameObject, 3f, 0);
            RewardNum_.text = num.ToString();
        }
    }
}
