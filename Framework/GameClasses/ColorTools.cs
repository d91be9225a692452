/*
 * Holds the quality colours and wraps text in Unity rich-text colour tags. A quality, given as an
 * ItemQuality or an int, goes through QualityColor to HandlerTextAddColor, which writes the
 * colour's red, green and blue as hex.
 */
using UnityEngine;

/// <summary>
/// 文字颜色：品质色与富文本着色（&lt;color=#rrggbb&gt;文字&lt;/color&gt;）
/// </summary>
public static class ColorTools
{
    public static Color Qulity_Green = new Color32(127, 176, 94, 255);
    public static Color Qulity_Blue = new Color32(129, 203, 255, 255);
    public static Color Qulity_Purple = new Color32(194, 130, 239, 255);
    public static Color Qulity_Orange = new Color32(255, 181, 108, 255);
    public static Color Qulity_red = new Color32(250, 78, 78, 255);
    public static Color GemColor_Green = new Color32(112, 247, 141, 255);
    public static Color Color_White = new Color32(219, 219, 219, 255);

    /// <summary>
    /// 给文字加上颜色（富文本，透明度不写入）
    /// </summary>
    public static string HandlerTextAddColor(Color color, string text)
    {
        // Converting to Color32 turns 0..1 floats into bytes. The x2 format writes each byte as
        // two lowercase hex digits, so Qulity_Green (127,176,94) becomes "<color=#7fb05e>".
        Color32 c = color;
        return string.Format("<color=#{0:x2}{1:x2}{2:x2}>{3}</color>", c.r, c.g, c.b, text);
    }

    /// <summary>
    /// 按品质（1绿 2蓝 3紫 4橙 5红，其余白）给文字加颜色
    /// </summary>
    public static string HandlerTextAddColorForquality(int quality, string text)
    {
        return HandlerTextAddColor(QualityColor(quality), text);
    }

    /// <summary>
    /// 品质名，带该品质的颜色（语言包 ItemNameByIntQuality + 品质值）
    /// </summary>
    public static string GetItemQualityColorDesc(ItemQuality quality)
    {
        // The language key is the prefix plus the number, so quality 3 looks up
        // "ItemNameByIntQuality3" and shows it purple.
        return HandlerTextAddColorForquality((int)quality, Lang.get("ItemNameByIntQuality" + (int)quality));
    }

    static Color QualityColor(int quality)
    {
        switch (quality)
        {
            case 1: return Qulity_Green;
            case 2: return Qulity_Blue;
            case 3: return Qulity_Purple;
            case 4: return Qulity_Orange;
            case 5: return Qulity_red;
        }
        // Any other quality, including 0 or a negative number, gets pure Color.white, not the
        // greyer Color_White.
        return Color.white;
    }
}
