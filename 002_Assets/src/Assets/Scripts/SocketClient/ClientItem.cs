/*
 * Holds one inventory item's state together with its config reference looked up by id. It converts
 * to and from proto.Item, and computes and formats effect values. Effect slots are filled from the
 * reference in the constructor, while ReadFromProto updates only count, level, grade and exp.
 */
using System;

public class ClientItem
{
    public int Id;
    public int Count;
    public int Level;
    public int Grade;
    public int Exp;

    public int Index;
    /// <summary>
    /// Five slots, of which the constructor fills the first three; unfilled slots stay 0, so
    /// HasEffect reports them as absent.
    /// </summary>
    public int[] Effects = new int[5]; //此道具拥有的属性
    public int[] RawEffectValues = new int[5]; //属性初始数值
    public int[] RawEffectValueGrows = new int[5]; //属性初始数值

    public ClientItem(int id)
    {
        this.Id = id;
        this.Level = 0;
        this.Count = 1;
        this.Grade = 0;
        this.Exp = 0;

        // A negative id, or an id with no reference, leaves every effect slot at 0.
        this.Reference = id < 0 ? null : GlobalConfig.GetItemReference(id);
        if (this.Reference == null)
            return;

        this.Effects[0] = this.Reference.effect1;
        this.Effects[1] = this.Reference.effect2;
        this.Effects[2] = this.Reference.effect3;

        this.RawEffectValues[0] = this.Reference.effect1_value;
        this.RawEffectValues[1] = this.Reference.effect2_value;
        this.RawEffectValues[2] = this.Reference.effect3_value;

        this.RawEffectValueGrows[0] = this.Reference.effect1_grow;
        this.RawEffectValueGrows[1] = this.Reference.effect2_grow;
        this.RawEffectValueGrows[2] = this.Reference.effect3_grow;
    }

    public proto.ItemReference Reference { get; set; }

    //从数据库读出的装备
    public void ReadFromProto(proto.Item protoItem)
    {
        if (protoItem == null)
            return;

        this.Count = protoItem.count;
        this.Level = protoItem.level;
        this.Grade = protoItem.grade;
        this.Exp = protoItem.exp;
    }

    //将装备信息保存到数据库
    public proto.Item SyncToProto()
    {
        proto.Item item = new proto.Item();
        // Needs a non-null Reference.
        item.refid = this.Reference.id;
        item.count = this.Count;
        item.level = this.Level;
        item.grade = this.Grade;
        item.exp = this.Exp;
        return item;
    }

    //是否为装备
    public bool IsEquip
    {
        get
        {
            return this.Reference != null && this.Reference.item_type == (int)eItemType.Equip;
        }
    }

    //是否为符文
    public bool IsRune
    {
        get
        {
            return this.Reference != null && this.Reference.item_type == (int)eItemType.Rune;
        }
    }

    public bool HasEffect(int index)
    {
        if (index < 0 || index >= this.Effects.Length)
            return false;

        return this.Effects[index] > 0;
    }

    public int GetEffectValue(int index)
    {
        if (index < 0 || index >= this.RawEffectValues.Length)
            return 0;

        // The rate starts at 10000; for equipment with a grade above 0, the grade's increase from
        // GlobalConfig is added.
        int rate = 10000;
        if (this.IsEquip && this.Grade > 0)
        {
            rate += GlobalConfig.GetEquipGradeIncRate(this.Grade);
        }

        // Runes scale with Grade and other items with Level. Example: a raw value of 100, growth
        // of 10 and level 5 give 150 before the rate is applied.
        int level = this.IsRune ? this.Grade : this.Level;
        int value = this.RawEffectValues[index] + level * this.RawEffectValueGrows[index];
        value = Utility.GetValueByRate(value, rate);
        return value;
    }

    public string GetEffectString(int index)
    {
        if (!this.HasEffect(index))
            return string.Empty;

        int value = this.GetEffectValue(index);
        // Attack and armor show as whole numbers. Other effects are divided by 100 and shown with
        // a percent sign, so 250 becomes 2.5%.
        switch (this.Effects[index])
        {
            case (int)eEffectType.Attack:
            case (int)eEffectType.Armor:
                return value.ToString();
            default:
                return (value / 100.0f).ToString() + "%";
        }
    }

    public string GetRawEffectString(int index)
    {
        if (!this.HasEffect(index))
            return string.Empty;

        // Uses the raw value, without level growth or grade rate.
        int value = this.RawEffectValues[index];
        switch (this.Effects[index])
        {
            case (int)eEffectType.Attack:
            case (int)eEffectType.Armor:
                return value.ToString();
            default:
                return (value / 100.0f).ToString() + "%";
        }
    }

    public bool NeedUseInPackage()
    {
        // Needs a non-null Reference; returns true for bag and fragment items and for materials.
        if (this.Reference.item_func == (int)eItemFunc.Bag
            || this.Reference.item_func == (int)eItemFunc.Fragment
            || this.Reference.item_type == (int)eItemType.Material)
            return true;
        return false;
    }
}
