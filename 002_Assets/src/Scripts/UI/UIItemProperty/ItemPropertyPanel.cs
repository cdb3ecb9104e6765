/*
 * Fills the item or rune detail panel from an object array passed to SetContent. Awake caches
 * every child widget by path into fields and lists and publishes the panel through the static
 * mInstance. SetContent reads the show type and source flag, builds or casts a ClientItem, toggles
 * the Item or Rune section, and hands off to SetItem. SetItem writes the name, stars, icon,
 * comment lines and up to four effect rows; the rune path reuses it with raw effect strings.
 */
using UnityEngine;
using System.Collections.Generic;
using proto;

public class ItemPropertyPanel : MonoBehaviour
{
    public enum ShowType
    {
        Item,
        Rune,
    }

    private UILabel mItemNameLabel;
    private List<GameObject> mStarList = new List<GameObject>();
    private UISprite mColorSprite;
    private UISprite mItemiconSprite;
    private UILabel mPromptLabel;

    private UILabel mLevelLabel;
    private List<UILabel> mPropertyTypeList = new List<UILabel>();
    private List<UILabel> mPropertyValueList = new List<UILabel>();

    private GameObject mItem;
    private GameObject mRune;

    private UILabel mItemCommentLabel;
    //宝石UILabel列表
    private UILabel mRuneCommentLabel;
    private List<UILabel> mLabelList = new List<UILabel>();

    private List<UILabel> mItemContent = new List<UILabel>();
    private List<UILabel> mRuneContent = new List<UILabel>();

    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened panel.
    /// </summary>
    public static ItemPropertyPanel mInstance { get; private set; }

    void Awake()
    {
        mInstance = this;

        // All child paths must exist, or the GetComponent lookups fail.
        mItemNameLabel = transform.FindChild("Item/NameLabel").GetComponent<UILabel>();

        //将星星组件加入星星列表
        Transform trans = transform.FindChild("Item/StarList");
        foreach (Transform item in trans)
        {
            mStarList.Add(item.gameObject);
        }

        mColorSprite = transform.FindChild("Item/Color").GetComponent<UISprite>();
        mItemiconSprite = transform.FindChild("Item/Icon").GetComponent<UISprite>();
        mLevelLabel = transform.FindChild("Item/LevelLabel").GetComponent<UILabel>();
        mPromptLabel = transform.FindChild("Item/PromptLabel").GetComponent<UILabel>();
        // Four type/value label pairs named PropertyType1-4 and PropertyValue1-4. SetItem fills
        // them in order.
        for (int i = 1; i <= 4; i++)
        {
            mPropertyTypeList.Add(transform.FindChild("Item/PropertyType" + i).GetComponent<UILabel>());
            mPropertyValueList.Add(transform.FindChild("Item/PropertyValue" + i).GetComponent<UILabel>());
        }


        mItem = transform.FindChild("Property/Item").gameObject;
        mRune = transform.FindChild("Property/Rune").gameObject;

        mItemCommentLabel = transform.FindChild("Property/Item/Comment").GetComponent<UILabel>();
        mRuneCommentLabel = transform.FindChild("Property/Rune/Comment").GetComponent<UILabel>();

        // Ten comment-line labels for each section, named Label1-Label10.
        for (int i = 1; i <= 10; i++)
        {
            mItemContent.Add(transform.FindChild("Property/Item/Label" + i.ToString()).GetComponent<UILabel>());
            mRuneContent.Add(transform.FindChild("Property/Rune/Label" + i.ToString()).GetComponent<UILabel>());
        }

        mLabelList.Add(transform.FindChild("Property/Item/Label").GetComponent<UILabel>());
        mLabelList.Add(transform.FindChild("Property/Rune/Label").GetComponent<UILabel>());
    }

    void OnCloseClick()
    {
    }

    void ResetProperty()
    {
        for (int i = 0; i < mPropertyTypeList.Count; i++)
        {
            mPropertyTypeList[i].text = string.Empty;
            mPropertyValueList[i].text = string.Empty;
        }
    }

    public void SetContent(object[] src)
    {
        //object[]
        //0:ShowType
        //1:bBag
        //2:clientItem/proto.ItemReference
        //3:clientRole/null

        if (src.Length < 3)
        {
            // Element 3 is read only when element 1 is true.
            return;
        }

        // Element 0 is cast through int, so it may be either a boxed ShowType or a plain int.
        ShowType showType = (ShowType)(int)src[0];
        bool bBag = (bool)src[1];
        ResetProperty();

        mItem.SetActive(showType == ShowType.Item);
        mRune.SetActive(showType == ShowType.Rune);
        
        if (showType == ShowType.Item)
        {
            ClientItem item = null;
            if (bBag)
            {
                // From the bag, element 2 is already a ClientItem and element 3 is its owner.
                // Otherwise a new ClientItem is built from the reference's id, with no role.
                item = (ClientItem)src[2];
            }
            else
            {
                ItemReference itemRef = (ItemReference)src[2];
                item = new ClientItem(itemRef.id);
            }            
            ClientRole role = bBag ? (ClientRole)src[3] : null;

            SetItem(item, role);
        }
        else
        {
            ClientItem rune = null;
            if (bBag)
            {
               rune = (ClientItem)src[2];
            }
            else
            {
                ItemReference itemRef = (ItemReference)src[2];
                rune = new ClientItem(itemRef.id);
            }
            ClientRole role = bBag ? (ClientRole)src[3] : null; 
            
            SetRune(rune, role);
        }
    }

    void SetItem(ClientItem item, ClientRole role, bool bShowGrade=true)
    {
        // The header widgets and the star count come from the item's reference, using its quality.
        mItemNameLabel.text = Global.GetItemName(item, false);
        Global.SetStarPosition(mStarList, 30, 0f, item.Reference.quality);
        Global.SetSprite(mItemiconSprite, item.Reference.icon_res, false);
        Global.SetSprite(mColorSprite,Global.GetItemColorSpriteName (item.Reference),false);
 
        // The extra labels are shown only for runes or equipment.
        for (int i = 0; i < mLabelList.Count; i++)
        {
            mLabelList[i].enabled = item.IsRune || item.IsEquip;
        }

        // With a role, system notice 10000 is formatted with the role's name; without one, the
        // prompt is cleared.
        mPromptLabel.text = role != null ? string.Format(Global.GetSysNotice(10000), Global.GetRoleName(role, false)) : string.Empty;
        
        mItemCommentLabel.fontSize = 20;
        mRuneCommentLabel.fontSize = 20;
        // The description goes to whichever section matches the item kind, and the other section's
        // comment is cleared.
        mItemCommentLabel.text = item.IsRune ? string.Empty : item.Reference.desc;
        mRuneCommentLabel.text = item.IsRune ? item.Reference.desc : string.Empty;
        // The comment is split on ';', one piece per label. Both label sets are hidden first, then
        // the first ten pieces are written into both, so lines beyond ten are dropped.
        string[] commentSet = item.Reference.comment.Split(';');
        for (int i = 0; i < mItemContent.Count; i++)
        {
            mItemContent[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < mRuneContent.Count; i++)
        {
            mRuneContent[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < commentSet.Length; i++)
        {
            if (i < mItemContent.Count)
            {
                mItemContent[i].text = commentSet[i];
                mItemContent[i].gameObject.SetActive(true);
            }
            if (i < mRuneContent.Count)
            {
                mRuneContent[i].text = commentSet[i];
                mRuneContent[i].gameObject.SetActive(true);                
            }                                                       
        }

        mLevelLabel.text = item.Level.ToString();

        for (int i = 0; i < mPropertyTypeList.Count; i++)
        {
            mPropertyTypeList[i].text = string.Empty;
            mPropertyValueList[i].text = string.Empty;
        }

        // Scans effect slots 0-4 and packs the present ones into the first free rows. For example,
        // effects in slots 0, 2 and 3 fill rows 0, 1 and 2, and at most four are shown.
        for (int i = 0, j = 0; i < 5 && j < mPropertyTypeList.Count; i++)
        {
            if (item.HasEffect(i))
            {
                string value = bShowGrade ? item.GetEffectString(i) : item.GetRawEffectString(i);
                mPropertyTypeList[j].text = Global.GetItemEffect(item.Effects[i]);
                mPropertyValueList[j].text = value;
                j++;
            }
        }
    }

    void SetRune(ClientItem rune, ClientRole role)
    {       
        // Runes use the same layout but show raw effect strings instead of graded ones.
        SetItem(rune, role, false);

    }
    
}
