/*
 * Fills one store entry from a StoreItem. The item table supplies price, currency and name, and
 * the item reference supplies the icon and display name. A mask covers entries that cannot be
 * bought.
 */
using proto;
using UnityEngine;

namespace UIElements
{
    public class UIStoreItem : UIBase  //定义MiaoPort的商品
    {
        private UISprite PriceIcon_ = null;
        private UILabel Price_ = null;
        private UILabel Title_ = null;
        private GameObject Mask_ = null;
        private UIProp Item_ = null;
        /// <summary>
        /// Stays -1 until a StoreItem with table data has been set.
        /// </summary>
        public int StoreItemIndex = -1;

        public UIStoreItem(Transform root)
            : base(root)
        {
            PriceIcon_ = root.FindChild("PriceIcon").GetComponent<UISprite>();  //价格的图标类型
            Price_ = root.FindChild("Price").GetComponent<UILabel>();  //商品价格
            Title_ = root.FindChild("Title").GetComponent<UILabel>();  //商品名称
            Mask_ = root.FindChild("Mask").gameObject;
            Item_ = new UIProp(root.FindChild("Item")); //商品图标
        }

        public void SetStoreItem(StoreItem storeItem)
        {
            var itemTableData = GlobalConfig.GetItemTableReference(storeItem.item_table_id);
            // Without table data the element keeps its previous content, StoreItemIndex included.
            if (itemTableData == null)
            {
                return;
            }
            Price_.text = itemTableData.price.ToString();
            Global.SetPriceColor(Price_, itemTableData.price, itemTableData.currency_type);
            StoreItemIndex = storeItem.index;
            Global.SetCurrency(PriceIcon_, itemTableData.currency_type);  //货币的类型，钻石，金币等，转化为各种图标的名字
            var itemReferenceData = GlobalConfig.GetItemReference(itemTableData.refid);
            // Without an item reference only the title changes; the prop icon keeps what it showed
            // before.
            if (itemReferenceData == null)
            {
                Title_.text = itemTableData.name;
            }
            else
            {
                Item_.SetProp(itemReferenceData, itemTableData.amount); //如果是物品，则加载物品图标
                // The amount is appended directly, so a name "Potion" with amount 3 reads
                // "Potionx3"; amount 0 shows the name alone.
                Title_.text = itemTableData.amount > 0 ? itemReferenceData.name + "x" + itemTableData.amount : itemReferenceData.name;
            }
            Mask_.SetActive(!storeItem.can_buy);
        }
    }
}
