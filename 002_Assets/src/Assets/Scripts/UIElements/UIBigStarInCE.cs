using System.Collections;
using UnityEngine;

namespace UIElements
{
    /// <summary>
    /// 战斗评价界面的大星星: 按得分一颗颗亮起(每颗0.35秒)
    /// </summary>
    public class UIBigStarInCE : UIBase
    {
        private const int MAX_STAR = 3;
        private const float STAR_INTERVAL = 0.35f;

        private readonly GameObject[] Stars_ = new GameObject[MAX_STAR];

        public UIBigStarInCE(Transform root) : base(root)
        {
            for (int i = 0; i < MAX_STAR; i++)
            {
                Stars_[i] = root.FindChild(i + "/Star").gameObject;
                Stars_[i].SetActive(false);
            }
        }

        public IEnumerator Play(int score)
        {
            for (int i = 0; i < MAX_STAR; i++)
            {
                Stars_[i].SetActive(false);
            }
            for (int i = 0; i < score && i < MAX_STAR; i++)
            {
                yield return new WaitForSeconds(STAR_INTERVAL);
                Stars_[i].SetActive(true);
                foreach (UITweener tweener in Stars_[i].GetComponents<UITweener>())
                {
                    tweener.ResetToBeginning();
                    tweener.PlayForward();
                }
            }
        }
    }
}
