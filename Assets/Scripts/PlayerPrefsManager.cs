/*
 * Wraps Unity's PlayerPrefs store in typed get/set pairs for client settings, login fields, seen
 * flags, chat read times and small saved UI choices. Most keys join PlayerModel.Inst.Uid, a comma
 * and a constant name, so several players on one device keep separate values. Device-wide settings
 * such as sound, language and account use the bare constant. Values PlayerPrefs cannot hold
 * directly, such as 64-bit times, bools and lists, are written as strings and parsed back through
 * GameUtils. Each getter returns a fixed default when its key is absent, and a setter and its
 * getter must build the key the same way, including any day or season part. One list of suppressed
 * popups lives only in memory on the instance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The public constructor allows other instances, but the in-memory popup list is per instance, so
/// popup suppression is shared only through Instance.
/// </summary>
public class PlayerPrefsManager
{
    /// <summary>
    /// Lazily creates the single shared instance on first access and returns that same object
    /// afterwards.
    /// </summary>
    public static PlayerPrefsManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new PlayerPrefsManager();
            }
            return m_Instance;
        }
    }

    public int GetNearestNoticeUpdateTimeStamp()
    {
        // Returns -1 when nothing has been stored, so callers can tell "never recorded" apart from
        // any real timestamp.
        return PlayerPrefs.GetInt(PREF_KEY_NEARESTNOTICE_TIME, -1);
    }

    public void SetNearestNoticeUpdateTimeStamp(int _NoticeStartTime)
    {
        PlayerPrefs.SetInt(PREF_KEY_NEARESTNOTICE_TIME, _NoticeStartTime);
    }

    /// <summary>
    /// Global key, not per player; pairs with GetNoticeDayOfYear, which returns -1 until this is
    /// first called.
    /// </summary>
    public void SetNoticeDayOfYear(int _DayOfYear)
    {
        PlayerPrefs.SetInt(PREF_KEY_NOTICE_DAYOFYEAR, _DayOfYear);
    }

    public int GetNoticeDayOfYear()
    {
        return PlayerPrefs.GetInt(PREF_KEY_NOTICE_DAYOFYEAR, -1);
    }

    /// <summary>
    /// Saves three per-player, per-sort-type values under keys made by plain concatenation with no
    /// separator. For example, Uid 1001 and type X give "Sort_Index1001X" for the sort index.
    /// </summary>
    public void SetThingsAround(UISortType type, UISortData sortData)
    {
        PlayerPrefs.SetInt(PREF_KEY_SORT_INDEX + PlayerModel.Inst.Uid + type.ToString(), sortData.m_nSortIndex);
        // Select-all is stored as 1 or -1 rather than 0, because GetThingsAround only treats -1 as
        // "not all".
        if (sortData.m_bSelctAll)
        {
            PlayerPrefs.SetInt(PREF_KEY_SORT_ALL + PlayerModel.Inst.Uid + type.ToString(), 1);
        }
        else
        {
            PlayerPrefs.SetInt(PREF_KEY_SORT_ALL + PlayerModel.Inst.Uid + type.ToString(), -1);
        }

        // Serialises the selected indices as a '|'-joined string, e.g. [3, 5, 7] becomes "3|5|7".
        StringBuilder str = new StringBuilder();
        int length = sortData.m_nSelectIndex.Count;
        for (int i = 0; i < length; i++)
        {
            str.Append(sortData.m_nSelectIndex[i].ToString()).Append("|");
        }
        // Drops the trailing '|' left by the loop. An empty list skips this and stores "", which
        // GetThingsAround reads back as an empty list.
        if (length > 0)
        {
            str.Remove(str.ToString().Length - 1, 1);
        }

        PlayerPrefs.SetString(PREF_KEY_SELECT_LIST + PlayerModel.Inst.Uid + type.ToString(), str.ToString());
    }

    /// <summary>
    /// Rebuilds a UISortData from the three keys written by SetThingsAround, building each key the
    /// same way: constant + Uid + type name.
    /// </summary>
    public UISortData GetThingsAround(UISortType type)
    {
        UISortData sortData = null;
        sortData = new UISortData();
        // An absent key reads as 0, so a sort type never saved starts at sort index 0.
        sortData.m_nSortIndex = PlayerPrefs.GetInt(PREF_KEY_SORT_INDEX + PlayerModel.Inst.Uid + type.ToString());
        int SelectAll = PlayerPrefs.GetInt(PREF_KEY_SORT_ALL + PlayerModel.Inst.Uid + type.ToString());
        // Only an explicit -1 means "not all"; a missing key reads as 0 and therefore yields
        // m_bSelctAll = true.
        if (SelectAll == -1)
        {
            sortData.m_bSelctAll = false;
        }
        else
        {
            sortData.m_bSelctAll = true;
        }

        List<int> _IndexList = new List<int>();
        string str = PlayerPrefs.GetString(PREF_KEY_SELECT_LIST + PlayerModel.Inst.Uid + type.ToString());
        // An empty or missing list string leaves _IndexList empty rather than splitting "" into
        // one bogus entry.
        if (!string.IsNullOrEmpty(str))
        {
            string[] arrStr = str.Split('|');

            for (int i = 0; i < arrStr.Length; i++)
            {
                // Each '|'-separated piece is converted with GameUtils.Str2Int, so "3|5|7" becomes
                // [3, 5, 7].
                _IndexList.Add(GameUtils.Str2Int(arrStr[i]));
            }
        }
        sortData.m_nSelectIndex = _IndexList;

        return sortData;
    }

    //读写音乐开关
    public int GetMusic()
    {
        // Music defaults to 1 when never set.
        return PlayerPrefs.GetInt(PREF_KEY_MUSIC, 1);
    }

    public void SetMusic(int index)
    {
        PlayerPrefs.SetInt(PREF_KEY_MUSIC, index);
    }


    //读写音效开关
    public int GetSound()
    {
        // Sound defaults to 1 when never set, matching music.
        return PlayerPrefs.GetInt(PREF_KEY_SOUND, 1);
    }

    public void SetSound(int index)
    {
        PlayerPrefs.SetInt(PREF_KEY_SOUND, index);
    }


    //读写画质开关
    public PicQuality GetPicQuality()
    {
        // Stored as the enum's int value; with no saved value the quality is Quality_High.
        return (PicQuality)PlayerPrefs.GetInt(PREF_KEY_PICQUALITY, (int)(PicQuality.Quality_High));
    }

    public void SetPicQuality(PicQuality _Quality)
    {
        PlayerPrefs.SetInt(PREF_KEY_PICQUALITY, (int)_Quality);
    }


    // 读写首次点击选择.马战判断
    public void SetFirstClick(EFirstHorseClick _select)
    {
        PlayerPrefs.SetInt(PREF_KEY_FIRSTHORSECLICK, (int)_select);
    }

    public EFirstHorseClick GetFirstClick()
    {
        // Defaults to FIRST_YES until SetFirstClick stores another value.
        return (EFirstHorseClick)PlayerPrefs.GetInt(PREF_KEY_FIRSTHORSECLICK, (int)(EFirstHorseClick.FIRST_YES));
    }

    // 读写部队隐藏
    public void SetTroopsHide(ETroopsHide _select)
    {
        PlayerPrefs.SetInt(PREF_KEY_TROOPSHIDE, (int)_select);
    }

    public ETroopsHide GetTroopsHide()
    {
        // Defaults to HIDE_NO until SetTroopsHide stores another value.
        return (ETroopsHide)PlayerPrefs.GetInt(PREF_KEY_TROOPSHIDE, (int)(ETroopsHide.HIDE_NO));
    }
    #region 语言
    public void SetLanguage(ELanguage set)
    {
        PlayerPrefs.SetInt(PREF_KEY_LANGUAGE, (int)set);
    }

    public ELanguage GetLanguage()
    {
        // Stored as the enum's int value, falling back to ELanguage.DEFAULT when unset.
        return (ELanguage)PlayerPrefs.GetInt(PREF_KEY_LANGUAGE,(int)(ELanguage.DEFAULT));
    } 
    #endregion

    public string GetAccount()
    {
        // Device-wide key; returns an empty string when no account has been stored.
        return PlayerPrefs.GetString(PREF_KEY_ACCOUNT);
    }

    public void SetAccount(string account)
    {
        PlayerPrefs.SetString(PREF_KEY_ACCOUNT, account);
    }

    public string GetPassword()
    {
        // Read back from the same device-wide store as the account, with an empty string when
        // unset.
        return PlayerPrefs.GetString(PREF_KEY_PASSWORD);
    }
    public void SetPassword(string pwd)
    {
        PlayerPrefs.SetString(PREF_KEY_PASSWORD, pwd);
    }

    public string GetTrusteeshipAddress()
    {
        // The trusteeship address and name are two independent device-wide strings, each empty
        // until set.
        return PlayerPrefs.GetString(PREF_KEY_TRUSTEESHIP_ADDRESS);
    }

    public void SetTrusteeshipAddress(string address)
    {
        PlayerPrefs.SetString(PREF_KEY_TRUSTEESHIP_ADDRESS, address);
    }

    public string GetTrusteeshipName()
    {
        return PlayerPrefs.GetString(PREF_KEY_TRUSTEESHIP_NAME);
    }

    public void SetTrusteeshipName(string name)
    {
        PlayerPrefs.SetString(PREF_KEY_TRUSTEESHIP_NAME, name);
    }

    public string GetHistoryServer()
    {
        // Holds whatever string the caller saved as the recent server data; no parsing is done
        // here.
        return PlayerPrefs.GetString(PREF_KEY_RECENTLY_SERVER);
    }

    public void SaveHistoryServer(string name)
    {
        PlayerPrefs.SetString(PREF_KEY_RECENTLY_SERVER, name);
    }

    public string GetLoginNotice()
    {
        // Returns the last saved login notice text, or an empty string when none was saved.
        return PlayerPrefs.GetString(PREF_KEY_LOGIN_NOTICE);
    }

    public void SaveLoginNotice(string value)
    {
        PlayerPrefs.SetString(PREF_KEY_LOGIN_NOTICE, value);
    }

    public void SetClientBanded(bool banded)
    {
        // Stored as 1 or 0, and PlayerPrefs.Save is called at once so the value reaches disk now
        // instead of at the store's next flush.
        PlayerPrefs.SetInt(PREF_KEY_BANDED_CLIENT, banded ? 1 : 0);
        PlayerPrefs.Save();
    }

    public bool GetIsClientBanded()
    {
        // Only an exact 1 counts as banded; an absent key reads as 0 and returns false.
        return PlayerPrefs.GetInt(PREF_KEY_BANDED_CLIENT) == 1;
    }

    #region 副本相关
    /// <summary>
    /// 普通副本
    /// </summary>
    /// <param name="level"></param>
    public void SetNormalLevel(string level)
    {
        // Key is the player's Uid followed by ",PT"; it must match GetNormalLevel exactly for the
        // value to round-trip.
        string key = PlayerModel.Inst.Uid + ",PT";
        PlayerPrefs.SetString(key, level);
    }

    public string GetNormalLevel()
    {
        string key = PlayerModel.Inst.Uid + ",PT";
        // Returns an empty string when this player has no saved normal level.
        return PlayerPrefs.GetString(key);
    }
    /// <summary>
    /// 精英副本
    /// </summary>
    /// <param name="level"></param>
    public void SetEliteLevel(string level)
    {
        // Same scheme as the normal level, using the ",JY" suffix.
        string key = PlayerModel.Inst.Uid + ",JY";
        PlayerPrefs.SetString(key, level);
    }

    public string GetEliteLevel()
    {
        string key = PlayerModel.Inst.Uid + ",JY";
        return PlayerPrefs.GetString(key);
    }

    /// <summary>
    /// 炼狱
    /// </summary>
    /// <returns></returns>
    public string GetPurgatoryLevel()
    {
        // Reads the string under Uid + ",TZ", or an empty string when nothing is stored there.
        string key = PlayerModel.Inst.Uid + ",TZ";
        return PlayerPrefs.GetString(key);
    }
    #endregion

    /// <summary>
    /// Packs each entry as "RoleUid+TeamId" and joins entries with ','. For example, (A, 1) and (B,
    /// 2) become "A+1,B+2"; an empty list stores "".
    /// </summary>
    public void SetGarrisonOpenLastTime(List<OtherFormationData> friendGarrisonData)
    {
        StringBuilder data = new StringBuilder();
        for (int i = 0; i < friendGarrisonData.Count; i++)
        {
            data.Append(string.Format("{0}+{1}", friendGarrisonData[i].RoleUid, friendGarrisonData[i].TeamId));
            // The comma is written only between entries, so no trailing separator has to be
            // removed afterwards.
            if (i != friendGarrisonData.Count - 1)
            {
                data.Append(',');
            }
        }
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_GARRISON_OPEN_LAST_TIME);
        string value = data.ToString();
        PlayerPrefs.SetString(key, value);
    }

    /// <summary>
    /// Reverses SetGarrisonOpenLastTime, splitting on ',' and then '+', and pairs arr[0] with
    /// arr[1] parsed as int. "A+1,B+2" yields [(A, 1), (B, 2)].
    /// </summary>
    public List<KeyValuePair<string, int>> GetGarrisonOpenLastTime()
    {
        List<KeyValuePair<string, int>> data = new List<KeyValuePair<string, int>>();
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_GARRISON_OPEN_LAST_TIME);
        string value = PlayerPrefs.GetString(key);
        // An empty or absent value returns an empty list without any parsing.
        if (!string.IsNullOrEmpty(value))
        {
            string[] tempList = GameUtils.Str2StrArray(value, ',');
            foreach (string temp in tempList)
            {
                string[] arr = GameUtils.Str2StrArray(temp, '+');
                data.Add(new KeyValuePair<string, int>(arr[0], GameUtils.Str2Int(arr[1])));
            }
        }
        return data;
    }

    #region 聊天
    /// <summary>
    /// 64-bit times are saved as decimal strings because PlayerPrefs only offers int, float and
    /// string setters.
    /// </summary>
    public void SetChatWorldLastTime(Int64 time)
    {
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_CHAT_WORLD_LAST_TIME);
        string value = time.ToString();
        PlayerPrefs.SetString(key, value);
    }

    public Int64 GetChatWorldLastTime()
    {
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_CHAT_WORLD_LAST_TIME);
        string value = PlayerPrefs.GetString(key);
        // An absent time reads as 0, so every stored time compares as later than "never".
        if (!string.IsNullOrEmpty(value))
        {
            return GameUtils.Str2Long(value);
        }
        return 0;
    }

    /// <summary>
    /// Unlike most keys here, Uid and the constant are joined with no comma; GetLastDay must use
    /// the same format.
    /// </summary>
    public void SetCurrentDay(int day)
    {
        string key = string.Format("{0}{1}", PlayerModel.Inst.Uid, PREF_KEY_CURRENTDAY);
        int value = day;
        PlayerPrefs.SetInt(key, value);
    }

    public int GetLastDay()
    {
        string key = string.Format("{0}{1}", PlayerModel.Inst.Uid, PREF_KEY_CURRENTDAY);
        // Returns -1 before SetCurrentDay has stored a day for this player.
        return PlayerPrefs.GetInt(key, -1);
    }

    public void SetChatCrossLastTime(Int64 time)
    {
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_CHAT_CROSS_LAST_TIME);
        string value = time.ToString();
        PlayerPrefs.SetString(key, value);
    }

    public Int64 GetChatCrossLastTime()
    {
        // Same string-encoded 64-bit scheme as the world channel, with 0 when unset.
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_CHAT_CROSS_LAST_TIME);
        string value = PlayerPrefs.GetString(key);
        if (!string.IsNullOrEmpty(value))
        {
            return GameUtils.Str2Long(value);
        }
        return 0;
    }

    public void SetChatCountryLastTime(Int64 time)
    {
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_CHAT_COUNTRY_LAST_TIME);
        string value = time.ToString();
        PlayerPrefs.SetString(key, value);
    }

    public Int64 GetChatCountryLastTime()
    {
        // Country channel read time; 0 when this player has none stored.
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_CHAT_COUNTRY_LAST_TIME);
        string value = PlayerPrefs.GetString(key);
        if (!string.IsNullOrEmpty(value))
        {
            return GameUtils.Str2Long(value);
        }
        return 0;
    }

    public void SetChatUnionLastTime(Int64 time)
    {
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_CHAT_UNION_LAST_TIME);
        string value = time.ToString();
        PlayerPrefs.SetString(key, value);
    }

    public Int64 GetChatUnionLastTime()
    {
        // Union channel read time; 0 when this player has none stored.
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_CHAT_UNION_LAST_TIME);
        string value = PlayerPrefs.GetString(key);
        if (!string.IsNullOrEmpty(value))
        {
            return GameUtils.Str2Long(value);
        }
        return 0;
    }

    /// <summary>
    /// Stores a caller-built string as is. GetChatPrivateLastTime expects the form
    /// "name+time,name+time".
    /// </summary>
    public void SetChatPrivateLastTime(string data)
    {
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_CHAT_PRIVATE_LAST_TIME);
        PlayerPrefs.SetString(key, data);
    }

    public List<KeyValuePair<string, Int64>> GetChatPrivateLastTime()
    {
        List<KeyValuePair<string, Int64>> data = new List<KeyValuePair<string, Int64>>();
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_CHAT_PRIVATE_LAST_TIME);
        string value = PlayerPrefs.GetString(key);
        if (!string.IsNullOrEmpty(value))
        {
            // Splits into entries on ',' and each entry into name and time on '+'.
            string[] tempList = value.Split(',');
            foreach (string temp in tempList)
            {
                string[] arr = temp.Split('+');
                // Entries without a '+' are skipped; "X+" keeps X with time 0 because its time
                // part is empty.
                if (arr.Length >= 2)
                {
                    Int64 time = 0;
                    if (!string.IsNullOrEmpty(arr[1]))
                    {
                        time = GameUtils.Str2Long(arr[1]);
                    }
                    data.Add(new KeyValuePair<string, Int64>(arr[0], time));
                }
            }
        }
        return data;
    }

    public void SetChatWelcomeMsgIsShow()
    {
        // Global flag, not per player: once set, every account on the device reads it as shown.
        string key = PREF_KEY_CHAT_WEL_MSG;
        PlayerPrefs.SetInt(key, 1);
    }

    public bool GetChatWelcomeMsgIsShow()
    {
        string key = PREF_KEY_CHAT_WEL_MSG;
        int value = PlayerPrefs.GetInt(key);
        // Any non-zero value counts as shown; an absent key reads as 0 and returns false.
        return value != 0;
    }
    #endregion

    #region 图鉴

    #region 宝物图鉴是否看过
    public void SetTreasureIllstrateHasLooked()
    {
        // Marks the treasure illustration as looked at for this player by storing 1.
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_TREASURE_ILLUSTRATE_LOOKED);
        PlayerPrefs.SetInt(key,1);
    }

    public bool GetIfTreasureIllstrateHasLooked()
    {
        var key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_TREASURE_ILLUSTRATE_LOOKED);
        int value = PlayerPrefs.GetInt(key);
        // Only the value 1 written by the setter counts; an unset key returns false.
        return value == 1;
    }
    #endregion

    #region 名将图鉴是否看过
    public void SetGeneralIllustrateHasLooked()
    {
        // Same per-player looked flag as the treasure one, under its own constant.
        var key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_GENERAL_ILLUSTRATE_LOOKED);
        PlayerPrefs.SetInt(key, 1);
    }

    public bool GetGeneralIllustrateHasLooked()
    {
        var key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_GENERAL_ILLUSTRATE_LOOKED);
        int value = PlayerPrefs.GetInt(key);
        return value == 1;
    }

    #endregion
    #endregion

    #region 活动获取时期
    public void SetActivtyGetDataTerm(string activityName,int activtyId,int term)
    {
        // The server's pass-day is part of the key, so a term saved today is not found tomorrow.
        int passDay = CommonModel.Inst.GetOpenServerPassDay();

        // Example key: Uid 1001, pass-day 5, name "Foo", id 3 gives
        // "1001,Activity_Get_Info,5,Foo,3".
        string key = string.Format("{0},{1},{2},{3},{4}", PlayerModel.Inst.Uid, PREF_KEY_ACTIVTY_GET_DATA, passDay,activityName,activtyId);
        PlayerPrefs.SetInt(key, term);
    }

    public int GetActivtyGetDataTerm(string activityName, int activtyId)
    {
        int passDay = CommonModel.Inst.GetOpenServerPassDay();
        // Builds the key with the current pass-day, so after the day changes this returns 0 until
        // the setter runs again.
        string key = string.Format("{0},{1},{2},{3},{4}", PlayerModel.Inst.Uid, PREF_KEY_ACTIVTY_GET_DATA, passDay, activityName, activtyId);
        var value = PlayerPrefs.GetInt(key);
        return value;
    }
    #endregion

    #region 限时折扣活动的信息

    public void SetLimitTimeHelpGiftWatchDay()
    {
        // Records the current server pass-day as the day the help gift was viewed; callers compare
        // it with the current day.
        int passDay = CommonModel.Inst.GetOpenServerPassDay();
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_LIMIT_TIME_HELP_GIFT_TIME);
        PlayerPrefs.SetInt(key, passDay);
    }

    public int GetLimitTimeHelpGiftWatchDay()
    {
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_LIMIT_TIME_HELP_GIFT_TIME);
        // Returns 0 when no day has been recorded for this player.
        int value = PlayerPrefs.GetInt(key);
        return value;
    }


    #endregion


    public void SetShopOpenLastTime(long time)
    {
        // Stored as a decimal string so the full long survives PlayerPrefs.
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_SHOP_OPEN_LAST_TIME);
        string value = time.ToString();
        PlayerPrefs.SetString(key, value);
    }
    public long GetShopOpenLastTime()
    {
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_SHOP_OPEN_LAST_TIME);
        string value = PlayerPrefs.GetString(key);
        if (!string.IsNullOrEmpty(value))
        {
            // Parses the stored string with GameUtils.Str2Long; 0 when this player never opened
            // the shop.
            return GameUtils.Str2Long(value);
        }
        return 0;
    }

    #region 京城商店红点提示
    public void SetImperialCapitalShopOpenLastTime(long time)
    {
        // Separate per-player key from the general shop, stored the same way as a decimal string.
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_IMPERIAL_CAPITAL_SHOP_OPEN_LAST_TIME);
        string value = time.ToString();
        PlayerPrefs.SetString(key, value);
    }
    public long GetImperialCapitalShopOpenLastTime()
    {
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_IMPERIAL_CAPITAL_SHOP_OPEN_LAST_TIME);
        string value = PlayerPrefs.GetString(key);
        if (!string.IsNullOrEmpty(value))
        {
            // Parses the stored time, or returns 0 below when none exists.
            return GameUtils.Str2Long(value);
        }
        return 0;
    }
    #endregion

    public int GetSDKPushState()
    {
        // Defaults to int.MaxValue, so every bit of the mask is set when no preference has been
        // saved.
        return PlayerPrefs.GetInt(PREF_KEY_PUSH_ENABLED_MASK, int.MaxValue);
    }

    public void SetSDKPushState(int mask)
    {
        // The mask is flushed to disk right away with PlayerPrefs.Save.
        PlayerPrefs.SetInt(PREF_KEY_PUSH_ENABLED_MASK, mask);
        PlayerPrefs.Save();
    }

    public bool GetLevelModeLastTime()
    {
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_LEVEL_MODE);
        // The mode is kept as bool.ToString text ("True" or "False") and parsed with
        // GameUtils.Str2Bool.
        string value = PlayerPrefs.GetString(key);
        if (!string.IsNullOrEmpty(value))
        {
            return GameUtils.Str2Bool(value);
        }
        // With nothing stored, the mode reads as false.
        return false;
    }

    public void SetLevelModeLastTime(bool isManual)
    {
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_LEVEL_MODE);
        string value = isManual.ToString();
        PlayerPrefs.SetString(key, value);
    }

    public void SetLevelSpeedLastTime(float speed)
    {
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_LEVEL_SPEED);
        // Speed is saved as the float's string form and parsed back with GameUtils.Str2Float.
        string value = speed.ToString();
        PlayerPrefs.SetString(key, value);
    }

    public float GetLevelSpeedLastTime()
    {
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_LEVEL_SPEED);
        string value = PlayerPrefs.GetString(key);
        if (!string.IsNullOrEmpty(value))
        {
            return GameUtils.Str2Float(value);
        }
        // Falls back to a speed of 1 when this player has no saved speed.
        return 1;
    }

    public void SetPurgatoryWatchDay()
    {
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_PURGATORY_OPEN_DAY);
        // Stores the server pass-day at the moment of viewing, not a timestamp.
        int value = CommonModel.Inst.GetOpenServerPassDay();
        PlayerPrefs.SetInt(key, value);
    }

    public int GetPurgatoryWatchDay()
    {
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_PURGATORY_OPEN_DAY);
        // Returns 0 when the player has never viewed it.
        int value = PlayerPrefs.GetInt(key);
        return value;
    }

    #region 斗蛐蛐

    public void SetDuelSceneIdLastTime(Int64 id)
    {
        // Duel keys are device-wide with no Uid part, so all accounts on the device share them.
        PlayerPrefs.SetString(PREF_KEY_DUEL_SCENE_ID, id.ToString());
    }

    public Int64 GetDuelSceneIdLastTime()
    {
        string value = PlayerPrefs.GetString(PREF_KEY_DUEL_SCENE_ID);
        if (!string.IsNullOrEmpty(value))
        {
            return GameUtils.Str2Long(value);
        }
        // Returns -1 when no scene id has been saved.
        return -1;
    }

    public void SetDuelLeftRoleIdLastTime(Int64 id)
    {
        PlayerPrefs.SetString(PREF_KEY_DUEL_LEFT_ROLE_ID, id.ToString());
    }

    public Int64 GetDuelLeftRoleIdLastTime()
    {
        string value = PlayerPrefs.GetString(PREF_KEY_DUEL_LEFT_ROLE_ID);
        if (!string.IsNullOrEmpty(value))
        {
            return GameUtils.Str2Long(value);
        }
        // Returns -1 when no left-side role id has been saved.
        return -1;
    }

    public void SetDuelRightRoleIdLastTime(Int64 id)
    {
        PlayerPrefs.SetString(PREF_KEY_DUEL_RIGHT_ROLE_ID, id.ToString());
    }

    public Int64 GetDuelRightRoleIdLastTime()
    {
        string value = PlayerPrefs.GetString(PREF_KEY_DUEL_RIGHT_ROLE_ID);
        if (!string.IsNullOrEmpty(value))
        {
            return GameUtils.Str2Long(value);
        }
        // Returns -1 when no right-side role id has been saved.
        return -1;
    }

    public void SetDuelResultLastTime(bool result)
    {
        // Saved as the text "True" or "False" under a device-wide key.
        PlayerPrefs.SetString(PREF_KEY_DUEL_RESULT, result.ToString());
    }

    public bool GetDuelResultLastTime()
    {
        string value = PlayerPrefs.GetString(PREF_KEY_DUEL_RESULT);
        // A missing value short-circuits to false before Str2Bool is called.
        return !string.IsNullOrEmpty(value) && GameUtils.Str2Bool(value);
    }

    #endregion

    public void SetGuideMap_1(bool value)
    {
        // Saved per player as bool text.
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_GUIDE_MAP_1);
        string valueStr = value.ToString();
        PlayerPrefs.SetString(key, valueStr);
    }
    public bool GetGuideMap_1()
    {
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_GUIDE_MAP_1);
        string value = PlayerPrefs.GetString(key);
        if (!string.IsNullOrEmpty(value))
        {
            return GameUtils.Str2Bool(value);
        }
        // Returns false until the setter has stored a value for this player.
        return false;
    }

    public void SetCityExlieInfo(string _nowPos, string _atkPos, string _atkname, string _atkUid, string type)
    {
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_CITY_EXLIE);
        // With an empty _nowPos nothing is written, and any record already stored stays as it was.
        // _nowPos itself is not part of the stored value.
        if (string.IsNullOrEmpty(_nowPos))
        {
            return;
        }
        // Joins the four fields with '+', e.g. "p1+Name+77+t".
        string value = string.Format("{0}+{1}+{2}+{3}", _atkPos, _atkname, _atkUid, type);
        // The joined text is URL-escaped before storing; GetCityExlieInfo unescapes it, so callers
        // see the plain '+'-joined form.
        value = WWW.EscapeURL(value);
        PlayerPrefs.SetString(key, value);
    }

    public bool HasCityExlieInfo()
    {
        // True when the unescaped stored string is non-empty.
        string value = GetCityExlieInfo();
        return !string.IsNullOrEmpty(value);
    }

    public string GetCityExlieInfo()
    {
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_CITY_EXLIE);
        // Reads with a null default and URL-unescapes, reversing the escaping done in
        // SetCityExlieInfo.
        string value = PlayerPrefs.GetString(key, null);
        value = WWW.UnEscapeURL(value);
        return value;
    }

    public void ClearCityExlieInfo()
    {
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_CITY_EXLIE);
        // Deletes the key outright, so HasCityExlieInfo returns false afterwards.
        PlayerPrefs.DeleteKey(key);
    }

    #region 领地显示装饰物开启提示
    public void SetNeedShowBuildingAreaOpen(long _BuildingAreaSID)
    {
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_NEED_SHOW_BUILDINGAREAOPEN);
        // The long id is narrowed to int before storing, because PlayerPrefs holds only 32-bit
        // ints.
        PlayerPrefs.SetInt(key, (int)_BuildingAreaSID);
    }

    public int GetNeedShowBuildingAreaOpen()
    {
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_NEED_SHOW_BUILDINGAREAOPEN);
        // Returns 0 when no building area id is pending.
        int _BuildingAreaSID = PlayerPrefs.GetInt(key, 0);
        return _BuildingAreaSID;
    }
    #endregion

    #region 推送时间 公会信息是否已读
    public void SetSociatyNoticeWatchTime_Private(string sociatyUid, long time)
    {
        // The key includes the sociaty uid, so each sociaty keeps its own private notice watch
        // time.
        string key = string.Format("{0},{1},{2}", PlayerModel.Inst.Uid, PREF_KEY_SOCIATY_NOTICE_TIME_PRIVATE, sociatyUid);
        PlayerPrefs.SetString(key, time.ToString());
    }

    public Int64 GetSociatyNoticeWatchTime_Private(string sociatyUid)
    {
        string key = string.Format("{0},{1},{2}", PlayerModel.Inst.Uid, PREF_KEY_SOCIATY_NOTICE_TIME_PRIVATE, sociatyUid);
        string value = PlayerPrefs.GetString(key);
        // Returns 0 for a sociaty whose notice time has never been stored.
        if (string.IsNullOrEmpty(value))
        {
            return 0;
        }
        long time = GameUtils.Str2Long(value);
        return time;
    }

    public void SetSociatyNoticeWatchTime_Public(string sociatyUid, long time)
    {
        // Public-notice counterpart, using a key separate from the private one for the same
        // sociaty.
        string key = string.Format("{0},{1},{2}", PlayerModel.Inst.Uid, PREF_KEY_SOCIATY_NOTICE_TIME_PUBLIC, sociatyUid);
        PlayerPrefs.SetString(key, time.ToString());
    }

    public Int64 GetSociatyNoticeWatchTime_Public(string sociatyUid)
    {
        string key = string.Format("{0},{1},{2}", PlayerModel.Inst.Uid, PREF_KEY_SOCIATY_NOTICE_TIME_PUBLIC, sociatyUid);
        string value = PlayerPrefs.GetString(key);
        // Returns 0 when this sociaty has no public notice time stored.
        if (string.IsNullOrEmpty(value))
        {
            return 0;
        }
        long time = GameUtils.Str2Long(value);
        return time;
    }

    #endregion

    public void SetDropDuplicateSweep(int _FormationIndex)
    {
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_DROP_DUPLICATE_SWEEP);
        // Stores a formation index per player; the getter defaults to 0.
        PlayerPrefs.SetInt(key, _FormationIndex);
    }

    public int GetDropDuplicateSweep()
    {
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_DROP_DUPLICATE_SWEEP);
        return PlayerPrefs.GetInt(key, 0);
    }

    public void SetMarketHasShowTip(int _DayOfYear)
    {
        // Saves a day-of-year value; the getter returns -1 when unset, so any real day differs
        // from "never".
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_MARKET_COUT_OUT);
        PlayerPrefs.SetInt(key, _DayOfYear);
    }

    public int GetMarketHasShowTip()
    {
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_MARKET_COUT_OUT);
        return PlayerPrefs.GetInt(key, -1);
    }

    public void SetGuideFirstStory(bool _HasShow)
    {
        // Device-wide flag stored as 1 or 0.
        string key = PREF_KEY_GUIDE_FIRST_STORY;
        int value = _HasShow ? 1 : 0;
        PlayerPrefs.SetInt(key, value);
    }

    public bool GetGuideFirstStory()
    {
        string key = PREF_KEY_GUIDE_FIRST_STORY;
        int value = PlayerPrefs.GetInt(key, 0);
        // Only 1 counts as shown; unset reads as 0 and returns false.
        return value == 1;
    }
    #region 领取物品是否掉落提示
    /// <summary>
    /// 临时屏蔽某个弹出框
    /// </summary>
    public void SetNotPopState(POP_TYPE popType)
    {
        // NONE is ignored and never added to the list.
        if (popType == POP_TYPE.NONE)
            return;

        // The Contains check keeps each popup type in the list at most once.
        if (!m_NotNeedPopTypeList.Contains(popType))
            m_NotNeedPopTypeList.Add(popType);
    }

    /// <summary>
    /// 移除所有不需要的弹出框列表
    /// </summary>
    public void SetRemovePopState()
    {
        // Clears the in-memory list so every popup type reports as needed again; nothing here is
        // persisted.
        if (m_NotNeedPopTypeList != null)
            m_NotNeedPopTypeList.Clear();
    }

    /// <summary>
    /// 是否需要弹出某个POP状态
    /// </summary>
    public bool IsNeedPop(POP_TYPE popType)
    {
        // A type needs popping unless SetNotPopState has listed it since the last clear.
        return !m_NotNeedPopTypeList.Contains(popType);
    }
    #endregion

    #region 公会联盟是否看过红点
    public void SetSociatyAllyHasLooked()
    {
        // Per-player flag stored as 1 once the ally red dot has been looked at.
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, SOCIATY_ALLY_HASLOOKED);
        PlayerPrefs.SetInt(key, 1);
    }

    public bool GetSociatyAllyHasLooked()
    {
        var key = string.Format("{0},{1}", PlayerModel.Inst.Uid, SOCIATY_ALLY_HASLOOKED);
        int value = PlayerPrefs.GetInt(key);
        return value == 1;
    }
    #endregion

    #region 公会历练是否看过红点
    public void SetSociatyAllySeedHasLooked()
    {
        // Same looked flag pattern as the ally one, under its own constant.
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, SOCIATY_ALLY_SEED_HASLOOKED);
        PlayerPrefs.SetInt(key, 1);
    }

    public bool GetSociatyAllySeedHasLooked()
    {
        var key = string.Format("{0},{1}", PlayerModel.Inst.Uid, SOCIATY_ALLY_SEED_HASLOOKED);
        int value = PlayerPrefs.GetInt(key);
        return value == 1;
    }
    #endregion

    #region 改国家红点显示
    public void SetChangeCountryOpenDay()
    {
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_CHANGE_COUNTRY_OPEN_DAY);
        // Stores today's server pass-day, which callers compare with the current day.
        int value = CommonModel.Inst.GetOpenServerPassDay();
        PlayerPrefs.SetInt(key, value);
    }

    public int GetChangeCountryOpenDay()
    {
        string key = string.Format("{0},{1}", PlayerModel.Inst.Uid, PREF_KEY_CHANGE_COUNTRY_OPEN_DAY);
        // Returns 0 when this player has never opened the view.
        return PlayerPrefs.GetInt(key);
    }
    #endregion

    #region 斗气神秘商店红点显示
    public void SetMysteriousShopHasLooked()
    {
        // The current cross-battle season order is part of the key, so each new season starts
        // unlooked.
        int iPeriod = CrossBattleModel.Inst.CurSeasonOrder;
        string key = string.Format("{0},{1},{2}", PlayerModel.Inst.Uid, PREF_KEY_CHANGE_MYSTERIOUS_SHOP, iPeriod);
        PlayerPrefs.SetInt(key, 1);
    }

    public bool GetMysteriousShopHasLooked()
    {
        // Must read the same season order as the setter, or a flag from another season is checked.
        int iPeriod = CrossBattleModel.Inst.CurSeasonOrder;
        string key = string.Format("{0},{1},{2}", PlayerModel.Inst.Uid, PREF_KEY_CHANGE_MYSTERIOUS_SHOP, iPeriod);
        var value = PlayerPrefs.GetInt(key);
        return value == 1;
    }
    #endregion

    #region 战区内玄度季战力榜显示
    public void SetMoneyTitle4BuyBtnHasLooked()
    {
        // Season-scoped flag, using the same key pattern as the mysterious shop.
        int iPeriod = CrossBattleModel.Inst.CurSeasonOrder;
        string key = string.Format("{0},{1},{2}", PlayerModel.Inst.Uid, PREF_KEY_DOLLARS_ALLOCATED, iPeriod);
        PlayerPrefs.SetInt(key, 1);
    }

    public bool GetMoneyTitle4BuyBtnHasLooked()
    {
        int iPeriod = CrossBattleModel.Inst.CurSeasonOrder;
        string key = string.Format("{0},{1},{2}", PlayerModel.Inst.Uid, PREF_KEY_DOLLARS_ALLOCATED, iPeriod);
        var value = PlayerPrefs.GetInt(key);
        return value == 1;
    }
    #endregion

    #region 战区内斗气季战力榜显示
    public void SetCrossBattleRankWindowHasLooked()
    {
        // Season-scoped flag for the cross-battle rank window.
        int iPeriod = CrossBattleModel.Inst.CurSeasonOrder;
        string key = string.Format("{0},{1},{2}", PlayerModel.Inst.Uid, PREF_KEY_CHANGE_CROSS_BATTLE, iPeriod);
        PlayerPrefs.SetInt(key, 1);
    }

    public bool GetCrossBattleRankWindowHasLooked()
    {
        int iPeriod = CrossBattleModel.Inst.CurSeasonOrder;
        string key = string.Format("{0},{1},{2}", PlayerModel.Inst.Uid, PREF_KEY_CHANGE_CROSS_BATTLE, iPeriod);
        var value = PlayerPrefs.GetInt(key);
        return value == 1;
    }
    #endregion

    #region 战区内斗气季详情界面显示
    public void SetCrossBattleViewHasLooked()
    {
        // Season-scoped flag for the cross-battle detail view.
        int iPeriod = CrossBattleModel.Inst.CurSeasonOrder;
        string key = string.Format("{0},{1},{2}", PlayerModel.Inst.Uid, PREF_KEY_CHANGE_CROSS_BATTLE_VIEW, iPeriod);
        PlayerPrefs.SetInt(key, 1);
    }

    public bool GetCrossBattleViewHasLooked()
    {
        int iPeriod = CrossBattleModel.Inst.CurSeasonOrder;
        string key = string.Format("{0},{1},{2}", PlayerModel.Inst.Uid, PREF_KEY_CHANGE_CROSS_BATTLE_VIEW, iPeriod);
        var value = PlayerPrefs.GetInt(key);
        return value == 1;
    }
    #endregion

    #region 用户协议版本
    public void SetAgreeMentVersion(int version)
    {
        // Device-wide key, not per player.
        string key = PREF_KEY_AGREEMENT;
        PlayerPrefs.SetInt(key, version);
    }

    public int GetAgreeMentVersion()
    {
        string key = PREF_KEY_AGREEMENT;
        // Returns -1 when no agreement version has been stored, so any real version compares as
        // different.
        return PlayerPrefs.GetInt(key,-1);
    }
    #endregion

    	#region Preference楠__K
	private const string PREF_KEY_SOUND						= "Sound";
	private const string PREF_KEY_MUSIC						= "Music";
	private const string PREF_KEY_PICQUALITY					= "PICQuality";//画质
	private const string PREF_KEY_FIRSTHORSECLICK				= "FirstHorseClick";//马战
	private const string PREF_KEY_TROOPSHIDE					= "TroopsHide";//部队隐藏
	private const string PREF_KEY_LANGUAGE						= "Language";//语言
	private const string PREF_KEY_ACCOUNT						= "LoginName";
	private const string PREF_KEY_LOGIN_NOTICE					= "LoginNotice";
	private const string PREF_KEY_PASSWORD						= "AccountPassword";
	private const string PREF_KEY_TRUSTEESHIP_ADDRESS			= "TrusteeshipAddress";
	private const string PREF_KEY_TRUSTEESHIP_NAME				= "TrusteeshipName";
	private const string PREF_KEY_RECENTLY_SERVER				= "RecentlyServerData";
	private const string PREF_KEY_BANDED_CLIENT					= "ClientBanded";

	/// <summary>
	/// The keys below are the constant parts of PlayerPrefs keys. Changing a value's text makes
	/// existing saved data unreachable under the new key.
	/// </summary>
	private const string PREF_KEY_GARRISON_AUTO_SUPPLY			= "GarrisonAutoSupply";
	private const string PREF_KEY_GARRISON_OPEN_LAST_TIME		= "GarrisonOpenLastTime";

	private const string PREF_KEY_FORMATION_AUTO_SUPPLY			= "FormationAutoSupply";

	private const string PREF_KEY_CHAT_WORLD_LAST_TIME			= "ChatWorldTime";
	private const string PREF_KEY_CHAT_COUNTRY_LAST_TIME		= "ChatCountyTime";
	private const string PREF_KEY_CHAT_CROSS_LAST_TIME			= "ChatCrossTime";
	private const string PREF_KEY_CHAT_UNION_LAST_TIME			= "ChatUnionTime";
	private const string PREF_KEY_CHAT_PRIVATE_LAST_TIME		= "ChatPrivateTime";
	private const string PREF_KEY_CHAT_WEL_MSG					= "ChatWelcomeMsg";

	private const string PREF_KEY_LIMIT_TIME_HELP_GIFT_TIME		= "LimitTimeHelpGiftTime";

    /// <summary>
    /// The value is a bitmask; see GetSDKPushState for its all-bits default.
    /// </summary>
    private const string PREF_KEY_PUSH_ENABLED_MASK = "PushEnabledMask";

	private const string PREF_KEY_SHOP_OPEN_LAST_TIME			= "ShopOpenLastTime";
    private const string PREF_KEY_IMPERIAL_CAPITAL_SHOP_OPEN_LAST_TIME = "ImperialCapitalShopOpenLastTime";
	private const string PREF_KEY_LEVEL_MODE					= "LevelMode";
	private const string PREF_KEY_LEVEL_SPEED					= "LevelSpeed";
    private const string PREF_KEY_PURGATORY_OPEN_DAY = "PurgatoryOpenDay";
	private const string PREF_KEY_GUIDE_MAP_1					= "Guide_Map_1";
    private const string PREF_KEY_ACTIVTY_GET_DATA				= "Activity_Get_Info";
    private const string PREF_KEY_SOCIATY_NOTICE_TIME_PUBLIC = "Sociaty_Notice_Time_Public";
    private const string PREF_KEY_SOCIATY_NOTICE_TIME_PRIVATE = "Sociaty_Notice_Time_Private";
    /// <summary>
    /// The key text contains a space; it is used as is in both notice getter and setter.
    /// </summary>
    private const string PREF_KEY_NEARESTNOTICE_TIME = "Notice Nearest_Start_Time";
    private const string PREF_KEY_NOTICE_DAYOFYEAR					= "Notice_DayOfYear";

    //攻打城池城催赶
    private const string PREF_KEY_CITY_EXLIE = "City_exlie";

    //展示领地显示装饰挂架开启提示
    private const string  PREF_KEY_NEED_SHOW_BUILDINGAREAOPEN = "BuildingOpenGuide";

    //扫荡界面,当对象副本没有掉落，将是否重复扫荡，和minIDx 保存，关闭扫荡界面作废
    private const string PREF_KEY_DROP_DUPLICATE_SWEEP = "Drop_Duplicate_Sweep";
    //切国家市场已经弹出过提示
    private const string PREF_KEY_MARKET_COUT_OUT = "Market_Count_Out";
    //引导剧情界面是否已经弹出过（如果引导跳出跳过，自动弹出）
    private const string PREF_KEY_GUIDE_FIRST_STORY = "Guide_First_Story";

    #region 图鉴系列
    private const string PREF_KEY_TREASURE_ILLUSTRATE_LOOKED = "Treasure_Illustrate_HasLooked";
    private const string PREF_KEY_GENERAL_ILLUSTRATE_LOOKED = "General_Illustrate_HasLooked";
    #endregion
    //公会联盟是否已查看过红点
    private const string SOCIATY_ALLY_HASLOOKED = "Sociaty_Ally_HasLooked";

    //公会历练是否已查看过红点
    private const string SOCIATY_ALLY_SEED_HASLOOKED = "Sociaty_Ally_Seed_HasLooked";

    #region 掉落特效
    //领取物品是否飞向左下角
    private List<POP_TYPE> m_NotNeedPopTypeList = new List<POP_TYPE>();
    #endregion

    /// <summary>
    /// Both PREF_KEY_SELECT_ALL and PREF_KEY_SORT_ALL hold the text "Select_All".
    /// </summary>
    private const string PREF_KEY_LEVEL_ORDER = "Level_Order";
    private const string PREF_KEY_SELECT_ALL  = "Select_All";
    private const string PREF_KEY_THINGS_AROUND    = "Things_Around";
    private const string PREF_KEY_SORT_INDEX       = "Sort_Index";
    /// <summary>
    /// Used by SetThingsAround and GetThingsAround with Uid and sort type appended directly.
    /// </summary>
    private const string PREF_KEY_SORT_ALL         = "Select_All";
    private const string PREF_KEY_SELECT_LIST      = "Select_List";

    //改国家红点显示
    private const string PREF_KEY_CHANGE_COUNTRY_OPEN_DAY = "ChangeCountryOpenDay";
    //斗气神秘武将红点
    private const string PREF_KEY_CHANGE_MYSTERIOUS_SHOP = "MysteriousShop";
    //玄度战力榜战力总和显示
    private const string PREF_KEY_DOLLARS_ALLOCATED = "DollarsAllocated";
    //斗气战力榜显示
    private const string PREF_KEY_CHANGE_CROSS_BATTLE = "CrossBattle";
    //斗气历练协议
    private const string PREF_KEY_CHANGE_CROSS_BATTLE_VIEW = "CrossBattleView";
    //用户协议
    private const string PREF_KEY_AGREEMENT = "Agreement";

    #endregion
    #region 娴佸星游戏对接
    /// <summary>
    /// Joined to Uid with no comma by SetCurrentDay and GetLastDay.
    /// </summary>
    private const string PREF_KEY_CURRENTDAY = "CurrentDay";
    #endregion

    #region 斗蛐蛐 斗蛐蛐 斗蛐蛐 斗蛐蛐 斗蛐蛐

    /// <summary>
    /// Keys in this group are used without a Uid part, so they are shared across accounts on the
    /// device.
    /// </summary>
    private const string PREF_KEY_DUEL_SCENE_ID      = "DuelSceneId";

    //当前左边的唯一id
    private const string PREF_KEY_DUEL_LEFT_ROLE_ID = "DuelLeftRoleId";

    //当前右边的唯一id
    private const string PREF_KEY_DUEL_RIGHT_ROLE_ID = "DuelRightRoleId";

    //当前斗蛐蛐的结果 true 为左边赢了，false 为右边赢了
    private const string PREF_KEY_DUEL_RESULT        = "DuelResult";

    #endregion
	public PlayerPrefsManager() { }
	/// <summary>
	/// Backing field for Instance; stays null until the first access.
	/// </summary>
	private static PlayerPrefsManager m_Instance = null;
}
