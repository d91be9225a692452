/*
 * Row for one big map monster: model, text, level, cost, quality and rank awards. Quality is read
 * through three flags, and the two drop getters load the AwardConfig row named by dropItemRes from
 * ConfigManager and return the first row of its normal or first-time award grid.
 */
using LitJson;
using YoukiaCore;

public class MapMonsterConfig : Config {
    [ConfigCommentAttribute("怪物类型")]
    public readonly int type;

    [ConfigCommentAttribute("怪物大地图模型")]
    public readonly string modelPath;

    [ConfigCommentAttribute("动画名称")]
    public readonly string animName;

    [ConfigCommentAttribute("地图怪名称")]
    public readonly string name;

    [ConfigCommentAttribute("描述")]
    public readonly string desc;

    [ConfigCommentAttribute("图标路径")]
    public readonly string icon;

    [ConfigCommentAttribute("等级")]
    public readonly int Lv;

    [ConfigCommentAttribute("掉落sid")]
    public readonly long dropItemRes;

    [ConfigCommentAttribute("怪物头像")]
    public readonly string HeadPortrait;

    [ConfigCommentAttribute("排序Id")]
    public readonly int sortId;

    [ConfigCommentAttribute("推荐兵力")]
    public readonly int RecommendSoliderNum;

    [ConfigCommentAttribute("攻击消耗")]
    public readonly long[] cost;

    [ConfigCommentAttribute("怪物品质")]
    public readonly int quality;

    [ConfigCommentAttribute("默认排行奖励（暂 世界boss-南蛮入侵使用）")]
    public readonly long[][] RankAward;

    [ConfigCommentAttribute("攻击限制等级")]
    public readonly int AttackLimitLv;

    /// <summary>
    /// quality 1, 2 and 3 set IsCommon, IsElite and IsBoss; any other value makes all three false.
    /// </summary>
    public bool IsCommon {
        get { return quality == 1; }
    }

    public bool IsElite {
        get { return quality == 2; }
    }

    public bool IsBoss {
        get { return quality == 3; }
    }

    public string[] DropItemRes {
        get {
            // 0 means no drop, so the lookup is skipped and null is returned.
            if (dropItemRes == 0) {
                return null;
            }
            AwardConfig cfg = ConfigManager.Instance.GetConfigFromDic<AwardConfig>(dropItemRes, (VaryingExtension)null);
            if (cfg.awards == null || cfg.awards.Length == 0) {
                return null;
            }
            // Only the first row is returned, e.g. for a type 1 award that row is the whole sid
            // list; a null or empty grid gives null.
            return cfg.awards[0];
        }

    }

    /// <summary>
    /// Same steps as DropItemRes, but on FirstAwards.
    /// </summary>
    public string[] FirstDropItemRes {
        get {
            if (dropItemRes == 0) {
                return null;
            }
            AwardConfig cfg = ConfigManager.Instance.GetConfigFromDic<AwardConfig>(dropItemRes, (VaryingExtension)null);
            if (cfg.FirstAwards == null || cfg.FirstAwards.Length == 0) {
                return null;
            }
            return cfg.FirstAwards[0];
        }
    }
} // MapMonsterConfig
