/*
 * Shows a queue of floating gain notices. Show loads the template and, each frame, takes the
 * oldest queued notice, activates it and restarts its tweens with this panel as their event
 * receiver. When more notices are waiting it pauses 0.75 s between them. AddNotice waits for the
 * template, builds a hidden notice for an item, a hero or a currency and queues it, and
 * FloatFinished destroys the notice object when its tween finishes.
 */
using UnityEngine;
using System.Collections;
using proto;
using System.Collections.Generic;

public class FloatNotice : MonoBehaviour
{
    // 飘字的类型：物品、英雄按 PrizeInfo.PrizeType，其余是系统通知 5010 + 类型 的货币名
    public static class Type
    {
        /// <summary>
        /// Values other than item and hero index system notice 5010 + type for the currency name;
        /// for example, GainGold 2 reads notice 5012.
        /// </summary>
        public const int GainItem = (int)PrizeInfo.PrizeType.item, GainGold = 2, GainCoins = 3, GainHeroPoint = 5, GainEnery = 6, GainExp = 7, GainHero = (int)PrizeInfo.PrizeType.hero;
    }
    public static FloatNotice mInstance { get; private set; }
    GameObject mTemplate = null;
    /// <summary>
    /// FIFO queue of built but inactive notices that are waiting for Show.
    /// </summary>
    LinkedList<GameObject> mNoticeList = new LinkedList<GameObject>();

    // Use this for initialization
    void Awake()
    {
        mInstance = this;
        StartCoroutine(Show());
    }
    void FloatFinished(UITweener tweener)
    {

        Destroy(tweener.gameObject);
    }
    public void SetNotice(int type, int id, int count)
    {
    }
    /// <summary>
    /// Yields each frame until Show has loaded mTemplate, so notices added before that are not
    /// lost.
    /// </summary>
    IEnumerator AddNotice(int type, int id, int count)
    {
        while (mTemplate == null)
        {
            yield return null;
        }

        var go = NGUITools.AddChild(gameObject, mTemplate);
        var sprite = go.GetComponentInChildren<UISprite>();
        var label = go.GetComponentInChildren<UILabel>();

        if (type == (int)PrizeInfo.PrizeType.item)
        {
            var refe = GlobalConfig.GetItemReference(id);
            Global.SetSprite(sprite, refe.icon_res);
            label.text = (Global.GetItemName(refe) + "x" + count);
        }
        else if (type == (int)PrizeInfo.PrizeType.hero)
        {
            var refe = GlobalConfig.GetRoleReference(id);
            Global.SetSprite(sprite, refe.icon_res);
            label.text = (Global.GetRoleName(refe) + "x" + count);
            sprite.enabled = true;
        }
        else
        {
            sprite.enabled = false;
            // With the icon hidden, the label is moved left into the icon's space.
            label.gameObject.transform.localPosition = new Vector3(-60, 0, -1);
            label.text = (Global.GetSysNotice(5010 + type) + "x" + count);
        }
        go.SetActive(false);

        mNoticeList.AddLast(go);
    }
    IEnumerator Show()
    {
        mTemplate = Global.GetUITemplate("FloatNotice");
        while (true)
        {
            // Yields before each check, so at most one notice starts per frame.
            yield return null;
            if (mNoticeList.Count > 0)
            {
                var go = mNoticeList.First.Value;
                mNoticeList.RemoveFirst();
                go.SetActive(true);
                var tweeners = go.GetComponentsInChildren<UITweener>();
                foreach (var tween in tweeners)
                {
                    tween.eventReceiver = gameObject;
                    tween.ResetToBeginning();
                    tween.Play(true);
                }
                
                // The 0.75 s gap is applied only when another notice is waiting, so a lone notice
                // adds no delay.
                if (mNoticeList.Count > 0)
                {
                    yield return new WaitForSeconds(0.75f);
                }
            }

        }
    }
}
