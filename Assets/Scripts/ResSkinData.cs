/*
 * Holds one skin's config and its unlock state. The config is looked up by Sid on first access
 * unless the constructor already stored it. Server-reported unlocks arrive through
 * SetClockTagForServer, and IsUnClock adds the unlocks the client can work out for itself from
 * default status, VIP level or player level. CanUnClock then decides whether an item-cost unlock
 * may be attempted, using the cost item built in the constructor.
 */
using YoukiaCore;

public class ResSkinData
{
    public readonly long Sid;

    ResSkinConfig config;

    public ResSkinType SkinType { get { return (ResSkinType)Config.type; } }

    public ResSkinConfig Config
    {
        get
        {
            if (null == config)
            {
                config = ConfigManager.Instance.GetConfigFromDic<ResSkinConfig>(Sid);
            }

            return config;
        }
    }

    public readonly ItemData unClockCostData;

    public ResSkinData(ResSkinConfig _config)
    {
        this.Sid = _config.id;
        this.config = _config;


        // Only Prop and Cost unlock kinds build cost data, passing unclock[1] and unclock[2] (cast
        // to int) to GetNewItemData. Every other kind leaves unClockCostData null, which
        // UnclockSkin checks before removing items.
        if (Config.unclock[0] == (int)ResSkinUnclockType.Prop || Config.unclock[0] == (int)ResSkinUnclockType.Cost)
        {
            unClockCostData = ItemData.GetNewItemData(Config.unclock[1], null, (int)Config.unclock[2]);
        }
    }

    /// <summary>
    /// Cached unlock flag. IsUnClock re-evaluates only while it is false, so once set it stays true
    /// unless the server setter writes false.
    /// </summary>
    bool clockTag;

    #region 网络

    #region 后端数据

    public void SetClockTagForServer(bool _value)
    {
        clockTag = _value;
    }
    #endregion

    #region 解锁
    public bool IsUnClock()
    {
        // While the skin is locked, Default unlocks at once, and VipLv or UserLv compare the
        // player's level with unclock[1] on each call; for example, unclock {VipLv, 5} unlocks
        // when the VIP level reaches 5. Cost, Other and Prop (which falls to default) depend only
        // on the server flag.
        if (!clockTag)
        {
            ResSkinUnclockType type = (ResSkinUnclockType)(int)Config.unclock[0];
            switch (type)
            {
                case ResSkinUnclockType.Cost:
                case ResSkinUnclockType.Other:
                    break;
                case ResSkinUnclockType.Default:
                    clockTag = true;
                    break;
                case ResSkinUnclockType.VipLv:
                    {
                        long value = config.unclock[1];
                        clockTag = PlayerModel.Inst.VipLv >= value;
                    }
                    break;
                case ResSkinUnclockType.UserLv:
                    {
                        long value = config.unclock[1];
                        clockTag = PlayerModel.Inst.Lv >= value;
                    }
                    break;
                default:
                    break;
            }
        }
        return clockTag;
    }

    public bool CanUnClock(bool _needNotice = false)
    {
        // An already unlocked skin shows a float notice and returns false, so a false result never
        // means the request may be sent.
        if (IsUnClock())
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("ResSkinModel_1"), 0.5f, 0f);
            return false;
        }

        // Prop and Cost pass only if the bag holds enough of unClockCostData, and _needNotice goes
        // through to that bag check. Other and any unlisted kind always return false.
        switch ((ResSkinUnclockType)(int)Config.unclock[0])
        {
            case ResSkinUnclockType.Prop:
            case ResSkinUnclockType.Cost:
                {
                    return BagManager.Inst.CheckItemCountEoungh(unClockCostData, _needNotice);
                }
            case ResSkinUnclockType.Other:
            default:
                {
                    return false;
                }
        }
    }
    #endregion
    #endregion

    public bool IsDefaultSkin
    {
        get
        {
            return Config.IsDefaultSkin;
        }
    }
}
