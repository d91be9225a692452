/*
 * Turns one town event (time, type, country, Sociaty, town and level) into a title and a
 * description for display. The constructor casts the raw ints to enums and formats the timestamp
 * once. The town name is looked up lazily and cached, and GetDesc returns the title and
 * description as a pair.
 */
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;

public class TownEventMSG
{
    public int Time;
    public TownEventType EventType;
    public PlayerCountry Country;
    public string SociatyName;
    public int TownSID;
    public int TownLV;

    private string mTimeDesc;
    private MapAreaTownConfig mTownConfig;


    /// <summary>
    /// 事件消息
    /// </summary>
    /// <param name="_TimeStamp">秒为单位的时间戳</param>
    /// <param name="_EventType">事件类型</param>
    /// <param name="_Country">国家</param>
    /// <param name="_SociatyName">城主名称</param>
    /// <param name="_TownSID">城市sid</param>
    /// <param name="_TownLV">城市等级</param>        
    public TownEventMSG(int _TimeStamp, int _EventType, int _Country, string _SociatyName, int _TownSID, int _TownLV)
    {
        Time = _TimeStamp;
        EventType = (TownEventType)_EventType;
        Country = (PlayerCountry)_Country;
        SociatyName = _SociatyName;
        TownSID = _TownSID;
        TownLV = _TownLV;
        // Formatted once here and reused; the date and time are separated by a full-width space.
        mTimeDesc = TimeKit.GetDateTime(Time).ToString("yyyy-MM-dd　HH:mm:ss");
    }

    /// <summary>
    /// 获得城池名称
    /// </summary>        
    public string TownName
    {
        get
        {
            // The config is fetched on first use and cached; an unknown TownSID gives null and
            // reading name then throws.
            if (mTownConfig == null)
            {
                mTownConfig = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(TownSID);
            }

            return mTownConfig.name;
        }
    }

    public KeyValuePair<string, string> GetDesc()
    {
        return new KeyValuePair<string, string>(GetShowTitle(), GetShowInfo());
    }

    private string GetShowTitle()
    {
        //没有归属的城池不知道要算中立
        if (Country == PlayerCountry.None || CrossBattleModel.Inst.IsInServer)
        {
            return "";
        }

        Color32 color = GameUtils.GetColor32ByCountry(Country);
        // The country key is "Country_" followed by the enum name, then colored by country.
        string showTitle = Lang.get("MapMiniWindow_CountryTitle", Lang.get("Country_" + Country));
        showTitle = ColorTools.HandlerTextAddColor(color, showTitle);

        return showTitle;
    }

    private string GetShowInfo()
    {
        string showInfo = "";
        // Event types not listed here give an empty description, and the abandon text leaves out
        // the Sociaty name.
        switch (EventType)
        {
            case TownEventType.BelongChange:
                showInfo = Lang.get("MapMiniWindow_Belong_Desc_1", SociatyName, TownName, TownLV, mTimeDesc);
                break;
            case TownEventType.LVChange:
                showInfo = Lang.get("MapMiniWindow_Belong_Desc_2", SociatyName, TownName, TownLV, mTimeDesc);
                break;
            case TownEventType.AbandonChange:
                showInfo = Lang.get("MapMiniWindow_Belong_Desc_3", TownName, TownLV, mTimeDesc);
                break;
        }

        return showInfo;
    }
}
