/// <summary>
/// Parses a time-limited gift activity. InitActivityInfo reads config element [0][1] as [role path,
/// delay time, package info] and passes the package info, together with the base class's startTime,
/// to LimitTimeGiftModel. InitActivityUserInfo passes user element [1] to that model as purchase
/// data.
/// </summary>
public class ActivityData_TimeLimitGift : ActivityDataBase
{
    public string m_strRolePath;
    public int m_nDelayTime;
    public ActivityData_TimeLimitGift()
    {
    }
    public override void InitActivityInfo(ErlArray _erlArray)
    {
        base.InitActivityInfo(_erlArray);

        ErlArray Erlarray_config = _erlArray.Value[0] as ErlArray;
        ErlArray Erlarray_config_1 = Erlarray_config.Value[1] as ErlArray;
        int __index = 0;
        m_strRolePath = Erlarray_config_1.Value[__index++].getValueString();
        m_nDelayTime = GameUtils.Str2Int(Erlarray_config_1.Value[__index++].getValueString());

        ErlArray Erlarray_packageInfo = Erlarray_config_1.Value[__index++] as ErlArray;
        LimitTimeGiftModel.Instance.InitActivtyData(Erlarray_packageInfo, startTime);
    }

    public override void InitActivityUserInfo(ErlArray _erlArray)
    {
        base.InitActivityUserInfo(_erlArray);

        ErlArray Erlarray_config = _erlArray.Value[1] as ErlArray;
        LimitTimeGiftModel.Instance.InitActivtyBuyTime(Erlarray_config);
    }
}
