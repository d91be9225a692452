/*
 * Tracks the daily sign-in calendar: ParseData takes the sign-in day count and a signed flag from
 * the server and builds one SignInData per day of the current 28-day round, marking earlier days
 * done, and today too when signed. The Instance getter creates the model and registers for
 * day-change and VIP-change events; Dispose removes them and clears the instance, so the next
 * access registers again. A day change refetches from the server, and a VIP change re-raises the
 * update events when a second sign-in is possible.
 */
using System.Collections.Generic;
using workspace.cbexcel.bean;
using YoukiaCore;
using YoukiaUnity.App;


public class SignInData : System.ICloneable
{
    public SignInConfig mSignInConfig = null;
    public ItemData Data = null;
    public bool Signed = false;
    public bool CanKeepOn = false;
    public bool Double = false;
    public object Clone()
    {
        return this.MemberwiseClone();
    }
}


public class SignInModel : ModelBase
{
    private static SignInModel m_Instance;
    public static SignInModel Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new SignInModel();
                m_Instance.Regist();
            }
            return m_Instance;
        }
    }

    public SignInData TodaySignInData;
    public int SignedFlag = 0;                      //签到标记，0未签到、1签到未续签、2签到并续签 
    public bool TodaySigned
    {
        get
        {
            return SignedFlag >= 1;
        }
        // Setting collapses the flag to 0 or 1, so assigning true overwrites a stored 2, and
        // notifies the UI.
        set
        {
            SignedFlag = value ? 1 : 0;
            YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.SignIn_Update);
        }
    }
    //是否续签
    public bool CanKeepOn
    {
        get
        {
            // Requires today's entry, a config allowing more than one sign-in, the flag exactly 1,
            // and a VIP level not below the config's.
            return TodaySignInData != null &&
                TodaySignInData.mSignInConfig.Times > 1 && 1 == SignedFlag &&
                !(PlayerModel.Inst.VipLv < TodaySignInData.mSignInConfig.VipLevel);
        }
    }
    public List<SignInData> SignInDataList = new List<SignInData>();
    private int m_signInDay;
    public int Index;
    private const int LoopCount = 28;
    private bool m_firstLoop
    {
        get
        {
            return m_signInDay <= LoopCount;
        }
    }
    public int SignInDay
    {
        get
        {
            return m_signInDay;
        }
    }

    public void ParseData(ErlArray erlArray)
    {
        m_signInDay = GameUtils.Str2Int(erlArray.Value[0].getValueString());
        SignedFlag = GameUtils.Str2Int(erlArray.Value[1].getValueString());
        //目前开放到28天，分两轮
        Index = m_signInDay % LoopCount;
        //整除
        if (Index == 0)
        {
            Index = LoopCount;
        }
        // E.g. day 30 gives 30 % 28 = 2, and past the first round it becomes 30, with the list
        // covering 29 to 56. Day 28 gives 0, corrected to 28, in round one covering 1 to 28. Later
        // days keep mapping into 29 to 56.
        Index = m_firstLoop ? Index : Index + LoopCount;

        var index = m_firstLoop ? 1 : LoopCount + 1;
        var scope = m_firstLoop ? LoopCount : LoopCount * 2;
        SignInDataList.Clear();
        for (int i = index; i <= scope; ++i)
        {
            SignInData temp = new SignInData();
            SignInConfig configGameData = ConfigManager.Instance.GetConfigFromDic<SignInConfig>(i);
            temp.mSignInConfig = configGameData;
            // Set whenever the VIP level meets the entry's requirement, whether or not the day is
            // signed.
            temp.Double = PlayerModel.Inst.VipLv >= configGameData.VipLevel;
            if (configGameData.IsRelatedToCountry)
            {
                // Country-related rewards index the config arrays by the country value minus one.
                temp.Data = ItemData.GetNewItemData(configGameData.propId[(int)PlayerModel.Inst.Country - 1], "", configGameData.Count[(int)PlayerModel.Inst.Country - 1]);
            }
            else
            {
                temp.Data = ItemData.GetNewItemData(configGameData.propId[0], "", configGameData.Count[0]);
            }
            // Earlier days count as signed; today counts only when the flag says so.
            if (i < Index || (i == Index && TodaySigned))
            {
                temp.Signed = true;
            }
            else
            {
                temp.Signed = false;
            }
            // Today's entry is matched by config id against the raw day count, not against Index.
            if (SignInDay == temp.mSignInConfig.id)
            {
                TodaySignInData = temp;
            }
            SignInDataList.Add(temp);
        }
    }

    public override void Dispose()
    {
        base.Dispose();
        SignInDataList.Clear();
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnAcrossDay, OnAcrossDay);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.VipLVChange, VipLVChange);
        m_Instance = null;
    }

    private void Regist()
    {
        YKApplication.Instance.GlobalEvent.AddEvent(eName.OnAcrossDay, OnAcrossDay);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.VipLVChange, VipLVChange);
    }

    private void OnAcrossDay(params object[] args)
    {
        //向服务器请求最新数据
        GameNetBase.getNet<ActivityNet>().GetSignInInfo(() =>
        {
            YKApplication.Instance.GlobalEvent.DispatchEvent(eName.SignInDataUpdate);
        });
    }

    private void VipLVChange(params object[] args)
    {
        if (CanKeepOn)
        {
            YKApplication.Instance.GlobalEvent.DispatchEvent(eName.SignInDataUpdate);
            YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.SignIn_Update);
        }
    }
}
