/*
 * Row for one resource spot on the map: name, map and UI icons, output values, text, level, the
 * sid of its monster, a portrait, a lord level limit, sort order, type, recommended soldier count
 * and a cross-server view radius.
 */
using LitJson;
using YoukiaCore;

public class MapResourseConfig : Config {
     [ConfigCommentAttribute("名称")]
     public readonly string name;

     [ConfigCommentAttribute("地图显示")]
     public readonly string icon;

     [ConfigCommentAttribute("UI图标")]
     public readonly string UIIcon;

     [ConfigCommentAttribute("产量")]
     public readonly long[] output;

     [ConfigCommentAttribute("描述")]
     public readonly string desc;

     [ConfigCommentAttribute("等级")]
     public readonly int Lv;

     [ConfigCommentAttribute("怪的sid")]
     public readonly long monsterId;

     [ConfigCommentAttribute("头像")]
     public readonly string HeadPortrait;

     [ConfigCommentAttribute("等级限制（主公）")]
     public readonly int LvLimit;

     [ConfigCommentAttribute("排序")]
     public readonly int sortId;

     /// <summary>
     /// The only field here without a comment attribute.
     /// </summary>
     public readonly int type;

     [ConfigCommentAttribute("推荐兵力")]
     public readonly int RecommendSoliderNum;
     [ConfigCommentAttribute("跨服视野半径")]
     public readonly int viewAreaSize;

} // MapResourseConfig
