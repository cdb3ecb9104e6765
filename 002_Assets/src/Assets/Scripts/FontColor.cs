using UnityEngine;

/// <summary>
/// 文字颜色。Hex 为 NGUI 文本中的颜色代码 [rrggbb]。
/// </summary>
public static class FontColor
{
    public static readonly Color Red = new Color(253f / 255f, 0f / 255f, 2f / 255f);
    public static readonly Color Green = new Color(10f / 255f, 182f / 255f, 22f / 255f);
    public static readonly Color BlackGreen = new Color(21f / 255f, 122f / 255f, 11f / 255f);
    public static readonly Color Brown = new Color(70f / 255f, 32f / 255f, 9f / 255f);

    // 价格够/不够
    public static readonly Color Enough = new Color(255f / 255f, 255f / 255f, 255f / 255f);
    public static readonly Color NotEnough = Red;

    public const string BlackBrownHex = "[462009]";
    public const string BlackGreenHex = "[157a0b]";

    // 物品品质 1~5：白、绿、蓝、紫、橙
    public const string Normal = TextColorHex.One;
    public const string WhiteItem = TextColorHex.One;
    public const string GreenItem = TextColorHex.Two;
    public const string BlueItem = TextColorHex.Three;
    public const string PurpleItem = TextColorHex.Four;
    public const string OrangeItem = TextColorHex.Five;

    // 品质颜色
    public static class TextColor
    {
        public static readonly Color One = new Color(255f / 255f, 255f / 255f, 255f / 255f);
        public static readonly Color Two = new Color(30f / 255f, 200f / 255f, 30f / 255f);
        public static readonly Color Three = new Color(30f / 255f, 140f / 255f, 255f / 255f);
        public static readonly Color Four = new Color(200f / 255f, 60f / 255f, 255f / 255f);
        public static readonly Color Five = new Color(255f / 255f, 140f / 255f, 0f / 255f);
    }

    public static class TextColorHex
    {
        public const string One = "[ffffff]";
        public const string Two = "[1ec81e]";
        public const string Three = "[1e8cff]";
        public const string Four = "[c83cff]";
        public const string Five = "[ff8c00]";
    }

    // 页签(选中/未选中)的文字与描边
    public static class Tab
    {
        public static readonly Color Checked = new Color(255f / 255f, 240f / 255f, 200f / 255f);
        public static readonly Color CheckedEffect = new Color(110f / 255f, 50f / 255f, 10f / 255f);
        public static readonly Color Unchecked = new Color(150f / 255f, 120f / 255f, 90f / 255f);
        public static readonly Color UnCheckedEffect = new Color(40f / 255f, 25f / 255f, 10f / 255f);
    }

    // 领取按钮(可领/不可领)的文字与描边
    public static class ReceiveLabelColor
    {
        public static readonly Color CanReceive = Tab.Checked;
        public static readonly Color CanReceiveEffect = Tab.CheckedEffect;
        public static readonly Color CannotReceive = new Color(200f / 255f, 200f / 255f, 200f / 255f);
        public static readonly Color CannotReceiveEffect = new Color(60f / 255f, 60f / 255f, 60f / 255f);
    }

    // 按钮文字(可点/不可点)
    public static class Click
    {
        public static readonly Color Active = Tab.Checked;
        public static readonly Color Inactive = ReceiveLabelColor.CannotReceive;
    }

    // 限购时间(可买/不可买)
    public static class Buy
    {
        public static readonly Color Active = BlackGreen;
        public static readonly Color Inactive = Red;
    }
}
