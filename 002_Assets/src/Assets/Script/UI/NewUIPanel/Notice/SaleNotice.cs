/*
 * Shows an auto-sale summary popup. Awake binds the price and count labels, four preview slots and
 * the OK and close triggers, hides the object and subscribes to the sale result. Each time the
 * object is enabled, ShowContent rescans the package for auto-sale items. OK sends every matched
 * item to PlayerSys.SaleItem, and a successful sale reply hides the popup.
 */
using System.Collections.Generic;
using UIElements;
using UnityEngine;
using System.Collections;

public class SaleNotice : MonoBehaviour
{
    const int ITEM_COUNT = 4;

    UILabel Price_;
    UILabel Num_;
    List<UIItem> Items_ = new List<UIItem>();
    /// <summary>
    /// Holds every matched item, not only the four previewed, and this full list is what OK sends
    /// for sale.
    /// </summary>
    List<ClientItem> ClientItems_ = new List<ClientItem>();

    public static SaleNotice Instance { get; private set; }

    void Awake()
    {
        Instance = this;

        Price_ = transform.FindChild("Gold/PriceLabel").GetComponent<UILabel>();
        Num_ = transform.FindChild("Num").GetComponent<UILabel>();

        for (int i = 0; i < ITEM_COUNT; i++)
        {
            UIItem item = new UIItem(transform.FindChild("Items/" + i));
            Items_.Add(item);
        }

        UIBase ok = new UIBase(transform.FindChild("Ok"));
        ok.SetClickTrigger(OnOkClick);

        UIBase closeButton = new UIBase(transform.FindChild("CloseButton"));
        closeButton.SetClickTrigger(OnCloseClick);

        gameObject.SetActive(false);

        PlayerSys.EventOnSaleItem += PlayerSys_EventOnSaleItem;
    }

    void PlayerSys_EventOnSaleItem(proto.S2CSaleItem msg)
    {
        // On a failed sale the popup stays open.
        if (!msg.success)
            return;
        gameObject.SetActive(false);
    }

    void OnEnable()
    {
        // The content is rebuilt on every enable, so it always reflects the package as it is at
        // that moment.
        ShowContent();
    }

    void OnDestroy()
    {
        PlayerSys.EventOnSaleItem -= PlayerSys_EventOnSaleItem;
    }

    void ShowContent()
    {
        ClientItem[] items = PackageSys.Items;
        ClientItems_.Clear();

        int price = 0;
        int num = 0;

        for (int i = 0; i < items.Length; i++)
        {
            if (items[i] != null)
            {
                if (items[i].Reference.auto_sale)
                {
                    // The totals count whole stacks. For example, stacks of 3 at a price of 10 and
                    // 2 at a price of 5 give a price of 40 and a count of 5.
                    price += items[i].Reference.sale_price * items[i].Count;
                    num += items[i].Count;

                    // Each matched item is stamped with its position in the package array.
                    items[i].Index = i;
                    ClientItems_.Add(items[i]);
                }
            }
        }

        for (int i = 0; i < ITEM_COUNT; i++)
        {
            // Only the first four matches get a slot, and the rest count only toward the totals.
            if (i < ClientItems_.Count)
            {
                Items_[i].SetItem(ClientItems_[i]);
                Items_[i].SetName(ClientItems_[i].Reference.name + "X" + ClientItems_[i].Count);
                Items_[i].SetActive(true);
            }
            else
            {
                Items_[i].SetActive(false);
            }
        }

        Price_.text = price.ToString();
        Num_.text = string.Format(Global.GetSysNotice(500318), num);
    }

    /// <summary>
    /// This is a coroutine, so the caller must start it with StartCoroutine. It changes visibility
    /// after a 0.5 second delay, and showing the popup triggers OnEnable.
    /// </summary>
    public IEnumerator Show(bool active)
    {
        yield return new WaitForSeconds(0.5f);
        gameObject.SetActive(active);
    }

    void OnOkClick()
    {
        Global.PlayUISound("gold_shouge", Vector3.zero, false);
        PlayerSys.SaleItem(ClientItems_);
    }

    void OnCloseClick()
    {
        gameObject.SetActive(false);
    }
}
