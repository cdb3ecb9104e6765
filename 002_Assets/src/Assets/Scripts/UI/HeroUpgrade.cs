/*
 * Shows the refine preview for one equipped item: its name and stars, its current effect values
 * beside the values after the next step, and up to three required materials with owned/needed
 * counts. ShowEquip reads the item at ClickIndex_ from the role and looks up its
 * EquipGradeReference. It builds a temporary item for the next step from nextrefid. It then calls
 * SetNextProperty, SetProperty, SetMaterial and SetEquipGradeReference in that order, because
 * SetProperty appends to label text that SetNextProperty has just written. OnRefineClick checks
 * the final step, grade, level and materials, then calls PlayerSys.StrengthenEquip with the
 * inventory index of each material. OnMaterialClick opens the drop view for the clicked material
 * unless a blocking guide is running.
 */
using UnityEngine;
using UIElements;
using proto;
using System.Collections.Generic;
using System.Linq;

public class EquipUpgradePanel
{
    const int PROPERTY_COUNT = 5;															//шгЕхдЗх╝║хМЦч▒╗хЮЛш┐ЫщШ╢х▒ЮцАзцХ░щЗП

    GameObject Root_;																			//цЙАцМВш╜╜шКВчВ╣
    UIItem Equip_;																				//шгЕхдЗ
    UIStars Stars_;
    UILabel Name_;																				//хРНхнЧ
    UILabel Explain_;																			//шп┤цШО
    Transform MaterialTrans_;

    UILabel[] PropertyList_ = new UILabel[PROPERTY_COUNT];										//х▒ЮцАз
    UILabel[] NextPropertyList_ = new UILabel[PROPERTY_COUNT];									//х▒ЮцАз
    GameObject[] ArrowList_ = new GameObject[PROPERTY_COUNT];									//чмжхП╖

    List<ItemProperty> EquipProperty_ = new List<ItemProperty>();								//х╜УхЙНшгЕхдЗх▒ЮцАз
    List<ItemProperty> NextEquipProperty_ = new List<ItemProperty>();							//х╝║хМЦхРОшгЕхдЗх▒ЮцАз

    List<MaterialInfo> Materials_ = new List<MaterialInfo>();									//ц╖╗хКачЪДцЭРцЦЩ
    List<UIElements.UIItem> MaterialList_ = new List<UIElements.UIItem>();						//цЭРцЦЩ

    ClientRole Role_;																			//Role
    int ClickIndex_;																			//шгЕхдЗхЬишзТшЙ▓чЪДч┤вх╝Х

    EquipGradeReference NextEquipGradeReference_;

    /// <summary>
    /// Set by SetMaterial to the list ShowEquip built, or to null at the last step; OnRefineClick
    /// and OnMaterialClick read from it.
    /// </summary>
    public List<MaterialInfo> MaterialInfos = new List<MaterialInfo>();
    /// <summary>
    /// Index of the material slot clicked last, taken from UIBase.Current in OnMaterialClick.
    /// </summary>
    public int MaterialIndex = 0;

    public EquipUpgradePanel(Transform root)
    {
        Root_ = root.gameObject;
        Equip_ = new UIItem(root.FindChild("Equip"));
        Stars_ = new UIStars(root.FindChild("Equip/Stars"), 5);
        Name_ = root.FindChild("Equip/Name").GetComponent<UILabel>();
        Explain_ = root.FindChild("ExplainLabel").GetComponent<UILabel>();
        MaterialTrans_ = root.FindChild("Material");
        // The three material slots get indices 0 to 2, which OnMaterialClick reads back to know
        // which slot was clicked.
        for (int i = 0; i < 3; i++)
        {
            UIItem item = new UIItem(root.FindChild("Material/" + i));
            item.SetIndex(i);
            item.SetClickTrigger(OnMaterialClick);
            MaterialList_.Add(item);
        }
        for (int i = 0; i < PropertyList_.Length; i++)
        {
            PropertyList_[i] = root.FindChild("Property/" + i).GetComponent<UILabel>();
            NextPropertyList_[i] = root.FindChild("NextProperty/" + i).GetComponent<UILabel>();
            ArrowList_[i] = root.FindChild("Arrow/" + i).gameObject;
        }

        UIBase refine = new UIBase(root.FindChild("RefineButton"));
        refine.SetClickTrigger(OnRefineClick);
    }

    //шо╛ч╜оцШпхРжц┤╗ш╖Г
    public void SetActive(bool active)
    {
        Root_.SetActive(active);
    }

    public bool GetActiveSelf()
    {
        return Root_.activeSelf;
    }

    /// <summary>
    /// Stores ClickIndex_ before the checks. If the role or the equip slot is null, it returns and
    /// leaves the display unchanged.
    /// </summary>
    public void ShowEquip(int roleIndex, int clickIndex)
    {
        ClickIndex_ = clickIndex;
        Role_ = PlayerSys.GetRole(roleIndex);
        if (Role_ == null)
        {
            return;
        }
        var equip = Role_.Equips[clickIndex];
        if (equip == null)
        {
            return;
        }

        Equip_.SetItem(equip.Reference, true, false);
        Stars_.SetStar(equip.Level);
        Stars_.SetStarPosition(equip.Level, -50, 10);

        var gradeReference = GlobalConfig.GetEquipGradeReference(equip.Id, equip.Level);
        var itemReference = GlobalConfig.GetItemReference(gradeReference.refid);
        string colorString = Global.SetItemNameColor(itemReference.quality);
        // Config names may carry a +N suffix; when the split gives exactly two parts, the quality
        // color goes before the suffix, so 'Blade+3' becomes 'Blade', the color, then ' +3'.
        string[] itemName = gradeReference.name.Split('+');
        Name_.text = itemName[0] + (itemName.Length == 2 ? colorString + " +" + itemName[1] : string.Empty);

        Explain_.text = equip.Reference.comment;

        var equipGradeReferenceList = GlobalConfig.GetEquipGradeReference(gradeReference.refid);									//х╛ЧхИ░шгЕхдЗхи▓шгЕхдЗх╝║хМЦхРОч┤пхКачЪДх▒ЮцАз

        int[] propertyValueList = new int[(int)_ItemEffectType.Count];
        propertyValueList = Global.GetItemEffectValueList(equip, propertyValueList);
        EquipProperty_.Clear();
        EquipProperty_ = Global.GetPropertyList(propertyValueList);
        for (int i = 0; i < PropertyList_.Length; i++)
        {
            if (i < EquipProperty_.Count)
            {
                PropertyList_[i].gameObject.SetActive(true);
                string str = Global.GetSysNotice(600000 + EquipProperty_[i].Name);
                string[] strList = str.Split('+');
                // Percent-type properties are those whose notice text contains '+'; they show
                // Property / 10000 as a percent, so 1500 shows as 15%.
                PropertyList_[i].text = "[d3bd82]" + strList[0] + "：" +
                    FontColor.TextColorHex.Two + "+" + (strList.Length >= 2 ? string.Format("{0:0%}", EquipProperty_[i].Property / 10000.0f) : EquipProperty_[i].Property.ToString());
            }
            else
            {
                PropertyList_[i].gameObject.SetActive(false);
            }
        }

        //цЛеф╕ОшгЕхдЗх╝║хМЦхРОя╝МцЙАцЬЙх▒ЮцАзчЪДцА╗хТМ
        if (gradeReference.nextrefid != 0)
        {
            // When nextrefid equals refid, the item stays the same and the next step is Level + 1;
            // otherwise it becomes the next item at level 0.
            NextEquipGradeReference_ = GlobalConfig.GetEquipGradeReference(gradeReference.nextrefid, gradeReference.refid == gradeReference.nextrefid ? equip.Level + 1 : 0);
            // A temporary item built from the next reference gives the next-step values through
            // the same GetItemEffectValueList path used for the real item.
            ClientItem tempEquip = new ClientItem(NextEquipGradeReference_.refid);
            tempEquip.Level = gradeReference.refid == gradeReference.nextrefid ? equip.Level + 1 : 0;
            propertyValueList = new int[(int)_ItemEffectType.Count];
            propertyValueList = Global.GetItemEffectValueList(tempEquip, propertyValueList);
            NextEquipProperty_ = Global.GetPropertyList(propertyValueList);

            Materials_ = new List<MaterialInfo>();																					//цЭРцЦЩ
            Materials_.Clear();
            int count = 0;
            // Cost pairs 1 to 3 map to slots 0 to 2. An id of 0 means no material and is skipped,
            // so the list keeps only the nonzero costs, in order.
            for (int i = 0; i < MaterialList_.Count; i++)
            {
                int id = 0;
                int num = 0;
                if (i == 0)
                {
                    id = NextEquipGradeReference_.cost_refid1;
                    num = NextEquipGradeReference_.cost_num1;
                }
                else if (i == 1)
                {
                    id = NextEquipGradeReference_.cost_refid2;
                    num = NextEquipGradeReference_.cost_num2;
                }
                else if (i == 2)
                {
                    id = NextEquipGradeReference_.cost_refid3;
                    num = NextEquipGradeReference_.cost_num3;
                }
                if (id == 0)
                {
                    continue;
                }
                count++;

                var itemRef = GlobalConfig.GetItemReference(id);
                MaterialInfo materialInfo = new MaterialInfo();
                materialInfo.Reference = itemRef;
                materialInfo.Count = num;
                Materials_.Add(materialInfo);
            }
            // When the next step has more properties, zero-value rows are added to EquipProperty_
            // so its rows line up by index with NextEquipProperty_. A name mismatch inserts a row
            // at that index, and next rows past the end are appended.
            if (NextEquipProperty_.Count > EquipProperty_.Count)
            {
                ItemProperty addProperty = new ItemProperty();
                for (int i = 0; i < NextEquipProperty_.Count; i++)
                {
                    if (i < EquipProperty_.Count)
                    {
                        if (NextEquipProperty_[i].Name == EquipProperty_[i].Name)
                        {
                            continue;
                        }
                        addProperty.Name = NextEquipProperty_[i].Name;
                        addProperty.Property = 0;
                        EquipProperty_.Insert(i, addProperty);
                    }
                    else
                    {
                        addProperty.Name = NextEquipProperty_[i].Name;
                        addProperty.Property = 0;
                        EquipProperty_.Add(addProperty);
                    }
                }
            }
        }
        else
        {
            NextEquipProperty_ = null;
            Materials_ = null;
            NextEquipGradeReference_ = null;
        }
        // The order matters: SetNextProperty writes the property names and SetProperty then
        // appends the current values to that text.
        SetNextProperty(NextEquipProperty_);
        SetProperty(EquipProperty_);
        SetMaterial(Materials_);
        SetEquipGradeReference(gradeReference, NextEquipGradeReference_);
    }

    /// <summary>
    /// At the last step it writes the full 'name value' row. Otherwise it appends the current value
    /// after the name SetNextProperty wrote, and appends 0 for rows beyond the current list.
    /// </summary>
    public void SetProperty(List<ItemProperty> equipProperty)
    {
        for (int i = 0; i < PropertyList_.Length; i++)
        {
            if (i < equipProperty.Count)
            {
                string str = Global.GetSysNotice(600000 + equipProperty[i].Name);
                string[] strList = str.Split('+');
                if (NextEquipGradeReference_ == null)
                {
                    PropertyList_[i].text = "[462009]" + strList[0] + " [7f2907]" + (strList.Length >= 2 ? string.Format("{0:0%}", equipProperty[i].Property / 10000.0f) : equipProperty[i].Property.ToString());
                    PropertyList_[i].gameObject.SetActive(true);
                }
                else
                {
                    PropertyList_[i].text += " [7f2907]" + (strList.Length >= 2 ? string.Format("{0:0%}", equipProperty[i].Property / 10000.0f) : equipProperty[i].Property.ToString());
                }
            }
            else
            {
                if (NextEquipGradeReference_ == null)
                {
                    PropertyList_[i].gameObject.SetActive(false);
                }
                else
                {
                    PropertyList_[i].text += " [7f2907]0";
                }
            }
        }
    }

    /// <summary>
    /// A null list hides every next value and arrow. Otherwise, rows below the list count show the
    /// arrow, the name in PropertyList_ and the next value, and the remaining rows are hidden on
    /// both sides.
    /// </summary>
    public void SetNextProperty(List<ItemProperty> nextEquipProperty)
    {
        for (int i = 0; i < NextPropertyList_.Length; i++)
        {
            if (nextEquipProperty == null)
            {
                ArrowList_[i].SetActive(false);
                NextPropertyList_[i].gameObject.SetActive(false);
            }
            else
            {
                if (i < nextEquipProperty.Count)
                {
                    NextPropertyList_[i].gameObject.SetActive(true);
                    PropertyList_[i].gameObject.SetActive(true);
                    ArrowList_[i].SetActive(true);
                    string str = Global.GetSysNotice(600000 + nextEquipProperty[i].Name);
                    string[] strList = str.Split('+');
                    PropertyList_[i].text = "[462009]" + strList[0];
                    NextPropertyList_[i].text = strList.Length >= 2 ? string.Format("{0:0%}", nextEquipProperty[i].Property / 10000.0f) : nextEquipProperty[i].Property.ToString();
                }
                else
                {
                    NextPropertyList_[i].gameObject.SetActive(false);
                    PropertyList_[i].gameObject.SetActive(false);
                    ArrowList_[i].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// A null list hides all three icons. Each shown count reads owned/needed from PackageSys,
    /// brown when enough and red when short; for example, 2 owned of 5 needed shows 2/5 in red.
    /// </summary>
    public void SetMaterial(List<MaterialInfo> materialInfos)
    {
        MaterialInfos = materialInfos;
        for (int i = 0; i < MaterialList_.Count; i++)
        {
            if (materialInfos == null)
            {
                MaterialList_[i].SetIconActive(false);
            }
            else
            {
                var item = MaterialList_[i];
                if (i < materialInfos.Count)
                {
                    item.SetIconActive(true);
                    int id = materialInfos[i].Reference.id;
                    int num = materialInfos[i].Count;
                    item.SetItem(materialInfos[i].Reference, true, false);
                    item.SetItemNum(id > 0 ? PackageSys.GetCount(id) + "/" + num : string.Empty);
                    item.SetNumColor(id > 0 ? (PackageSys.GetCount(id) >= num ? FontColor.Brown : FontColor.Red) : new Color(0, 0, 0));
                }
                else
                {
                    item.SetIconActive(false);
                }
            }
        }

        if (materialInfos != null)
        {
            int len = materialInfos.Count;
            // The row moves right by 65 for each unused slot; for example, one material gives x =
            // 24 + 2 × 65 = 154, and three give 24.
            MaterialTrans_.localPosition = new Vector3(24f + (3 - len) * 65, -123);
        }
    }

    /// <summary>
    /// Rewrites Name_ from the current reference only and drops the quality color ShowEquip put
    /// before the +N suffix.
    /// </summary>
    public void SetEquipGradeReference(EquipGradeReference equipGradeReference, EquipGradeReference nextEquipGradeReference)
    {
        string[] itemName = equipGradeReference.name.Split('+');
        Name_.text = itemName[0] + (itemName.Length == 2 ? " +" + itemName[1] : string.Empty);
    }

    /// <summary>
    /// Uses Role_ and ClickIndex_ from the last ShowEquip. The checks run in order and stop at the
    /// first failure with a notice: last step, role grade below gradelimit, role level below
    /// levellimit, then materials.
    /// </summary>
    private void OnRefineClick()
    {
        List<int> lockIndex = new List<int>();
        var equip = Role_.Equips[ClickIndex_];																								//шгЕхдЗ															
        var gradeReference = GlobalConfig.GetEquipGradeReference(equip.Reference.id, equip.Level);												//шгЕхдЗчЪДEquipUpgradeф┐бцБп
        if (gradeReference.nextrefid == 0)
        {
            UINotice.Instance.ShowNotice(Global.GetSysNotice(500172), true, UIWidget.Pivot.Center);
            return;
        }
        if (Role_.Grade < NextEquipGradeReference_.gradelimit)																					//члЛхН│х╝║хМЦчЪДчкБча┤цЭбф╗╢
        {
            Global.Instance.SetNotice(string.Format(Global.GetSysNotice(500370), Global.GetGradeColorString(NextEquipGradeReference_.gradelimit)));
            return;
        }
        if (Role_.Level < NextEquipGradeReference_.levellimit)
        {
            Global.Instance.SetNotice(Global.GetSysNotice(500111) + NextEquipGradeReference_.levellimit);
            return;
        }

        bool canRefine = true;
        // Each short material shows its own notice before the method returns. lockIndex collects
        // the first inventory index of each material that is in stock.
        for (int i = 0; i < MaterialInfos.Count; i++)
        {
            if (MaterialInfos[i].Reference != null)
            {
                int index = PackageSys.GetFirstIndex(MaterialInfos[i].Reference.id);
                if (index < 0 || PackageSys.GetCount(MaterialInfos[i].Reference.id) < MaterialInfos[i].Count)
                {
                    canRefine = false;
                    Global.Instance.SetNotice(string.Format(Global.GetSysNotice(500179), MaterialInfos[i].Reference.name));
                }
                else
                {
                    lockIndex.Add(index);
                }
            }
        }
        if (canRefine == false)
        {
            return;
        }

        // The equip slot is passed one-based, as ClickIndex_ + 1.
        PlayerSys.StrengthenEquip(Role_.RoleIndex, ClickIndex_ + 1, lockIndex);

        // All three branches test the same refine condition and differ only in which guide type is
        // still unfinished; whichever matches fires the same Finish trigger.
        if (NoviceGuideDef.CheckEquipRefining(equip, Role_.Level) && PlayerSys.IsCompleteGuide(NoviceGuideDef.GuideType.EquipRefining) == false)
        {
            NoviceGuide.Instance.CheckNoviceGuide("Finish", "EquipRefining");
        }
        else if (NoviceGuideDef.CheckEquipRefining(equip, Role_.Level) && PlayerSys.IsCompleteGuide(NoviceGuideDef.GuideType.EquipRefining_3) == false)
        {
            NoviceGuide.Instance.CheckNoviceGuide("Finish", "EquipRefining");
        }
        else if (NoviceGuideDef.CheckEquipRefining(equip, Role_.Level) && PlayerSys.IsCompleteGuide(NoviceGuideDef.GuideType.EquipRefining2) == false)
        {
            NoviceGuide.Instance.CheckNoviceGuide("Finish", "EquipRefining");
        }
    }

    private void OnMaterialClick()
    {
        // Clicks are ignored while the Altar guide or any of the five refine guide types is
        // running.
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.Altar) == true)
        {
            return;
        }
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining) == true)
        {
            return;
        }
        else if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining_2) == true)
        {
            return;
        }
        else if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining_3) == true)
        {
            return;
        }
        else if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining_4) == true)
        {
            return;
        }
        else if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining2) == true)
        {

            return;
        }
        // The slot index selects from MaterialInfos, which holds only nonzero costs, so slot i
        // shows the i-th listed material.
        MaterialIndex = UIBase.Current.Index;
        HeroDetailsPanel.Instance.Show(_HeroDetailsType.Dropout, Role_, false);
        HeroDetailsPanel.Instance.MaterialDropoutPanel.ShowMaterial(MaterialInfos[MaterialIndex], _HeroDetailsType.EquipUpgrade);
        NoviceGuide.Instance.CheckNoviceGuide("Open", "MaterialDropoutPanel");
    }

    /// <summary>
    /// Plays the refine effect at the item icon's position, together with a fixed sound.
    /// </summary>
    public void PlayUpgradeEffect()
    {
        Global.PlayUIEffect(GlobalEffectPath.UIQiangHua, Equip_.Root.transform.position);
        Global.PlaySound("res/audio/sounds/xiaofaskill.audio", Vector3.zero, false);
    }
}
