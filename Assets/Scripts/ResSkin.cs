/*
 * Describes one skin by name, resource type, paths, unlock requirement, attribute and sort data,
 * and turns its value string into chat layout data. ChatSkinValueData parses a '|'-separated
 * string of eight '+'-separated groups into offsets, a color and a background rect. ResSkinConfig
 * builds it on first access and caches it, except for hair skins.
 */
using YoukiaCore;
using System;
using UnityEngine;

/// <summary>
/// 皮肤切换
/// </summary>
public class ResSkinConfig : Config
{
    /// <summary>
    /// 名称
    /// </summary>
    [ConfigComment("名称")]
    public readonly string name;

    /// <summary>
    /// 资源类型
    /// </summary>
    [ConfigComment("资源类型")]
    public readonly int type;

    /// <summary>
    /// 资源路径
    /// </summary>
    [ConfigComment("资源路径")]
    public readonly string[] path;

    /// <summary>
    /// 资源参数
    /// </summary>
    [ConfigComment("资源参数")]
    public readonly string value;

    /// <summary>
    /// 提示
    /// </summary>
    [ConfigComment("提示")]
    public readonly string tip;

    /// <summary>
    /// 默认(未解锁)是否显示
    /// </summary>
    [ConfigComment("默认(未解锁)是否显示")]
    public readonly bool dedefaultShow;

    /// <summary>
    /// 图标
    /// </summary>
    [ConfigComment("图标")]
    public readonly string icon;

    /// <summary>
    /// 解锁需求
    /// </summary>
    [ConfigComment("解锁需求")]
    public readonly long[] unclock;

    /// <summary>
    /// 解锁需求描述
    /// </summary>
    [ConfigComment("解锁需求描述")]
    public readonly string unclockTip;

    /// <summary>
    /// 皮肤属性Id
    /// </summary>
    [ConfigComment("皮肤属性Id")]
    public readonly long attrId;
    
    /// <summary>
    /// 是否影响战斗力
    /// </summary>
    [ConfigComment("是否影响战斗力")]
    public readonly bool affectfightvalue;

    /// <summary>
    /// 排序
    /// </summary>
    [ConfigComment("排序")]
    public readonly int sortId;

    public readonly bool showOutLine;

    /// <summary>
    /// Cache for the parsed value. It stays null until the property is first read for a non-hair
    /// skin.
    /// </summary>
    private ChatSkinValueData chatSkinValueData;

    public bool IsDefaultSkin
    {
        // A skin is the default when its first unlock requirement is 0, so unclock needs at least
        // one element.
        get { return unclock[0] == 0; }
    }

    public ChatSkinValueData ChatSkinValueData
    {
        get
        {
            // Hair skins never parse value and always return null, so callers must handle null.
            if (type == (int)ResSkinType.HAIR)
                return null;
            if (chatSkinValueData == null)
            {
                chatSkinValueData = new ChatSkinValueData(this.value);
            }
            return chatSkinValueData;
        }
    }
}

/// <summary>
/// Chat bubble layout parsed from a skin's value string, with _L and _R variants of each offset.
/// </summary>
public class ChatSkinValueData
{
    public readonly Vector2 ImageOffect_L;
    public readonly Vector2 ImageOffect_R;
    public readonly Vector2 TextOffect_L;
    public readonly Vector2 TextOffect_R;
    public readonly Vector2 TalkOffect_L;
    public readonly Vector2 TalkOffect_R;

    public readonly Color TextColor;
    public readonly Rect BgRect;

    public ChatSkinValueData(string _info)
    {
        // Groups 0 to 5 give six x+y pairs in field order, group 6 an r+g+b+a color in 0 to 255,
        // and group 7 an x+y+width+height rect. Fewer groups or parts make the indexing throw.
        string[] valueStr = _info.Split('|');
        string[] tempStr = valueStr[0].Split('+');
        this.ImageOffect_L = new Vector2(GameUtils.Str2Int(tempStr[0]), GameUtils.Str2Int(tempStr[1]));

        tempStr = valueStr[1].Split('+');
        this.ImageOffect_R = new Vector2(GameUtils.Str2Int(tempStr[0]), GameUtils.Str2Int(tempStr[1]));

        tempStr = valueStr[2].Split('+');
        this.TextOffect_L = new Vector2(GameUtils.Str2Int(tempStr[0]), GameUtils.Str2Int(tempStr[1]));

        tempStr = valueStr[3].Split('+');
        this.TextOffect_R = new Vector2(GameUtils.Str2Int(tempStr[0]), GameUtils.Str2Int(tempStr[1]));

        tempStr = valueStr[4].Split('+');
        this.TalkOffect_L = new Vector2(GameUtils.Str2Int(tempStr[0]), GameUtils.Str2Int(tempStr[1]));

        tempStr = valueStr[5].Split('+');
        this.TalkOffect_R = new Vector2(GameUtils.Str2Int(tempStr[0]), GameUtils.Str2Int(tempStr[1]));

        tempStr = valueStr[6].Split('+');
        // Each channel is divided by 255 to fit Unity's 0 to 1 Color range, so "255+128+0+255"
        // gives (1, about 0.502, 0, 1).
        this.TextColor = new Color((float)GameUtils.Str2Int(tempStr[0]) / 255, (float)GameUtils.Str2Int(tempStr[1]) / 255, (float)GameUtils.Str2Int(tempStr[2]) / 255, (float)GameUtils.Str2Int(tempStr[3]) / 255);

        tempStr = valueStr[7].Split('+');
        this.BgRect = new Rect(GameUtils.Str2Int(tempStr[0]), GameUtils.Str2Int(tempStr[1]), GameUtils.Str2Int(tempStr[2]), GameUtils.Str2Int(tempStr[3]));
    }
}
