/*
 * Row giving the user level at which a function unlocks, keyed by type and sub type, plus the icon
 * and text to show.
 */
using YoukiaCore;


public class FuncUnlockByUserLvConfig : Config {
     [ConfigCommentAttribute("类型")]
     public readonly int type;

     [ConfigCommentAttribute("子类型")]
     public readonly int valueType;

     [ConfigCommentAttribute("解锁等级")]
     public readonly int userlv;

     [ConfigCommentAttribute("显示图标")]
     public readonly string showIcon;

     [ConfigCommentAttribute("解锁描述")]
     public readonly string unlockDesc;

} // FuncUnlockByUserLvConfig
