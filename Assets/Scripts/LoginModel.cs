/*
 * Holds the login screen's server and notice data in one shared instance. LoadLocalServerList
 * builds the server list from the local config table, and builds the recent list from a '+'-joined
 * history string kept in player prefs. AddLocalHistory moves a chosen server to the front and
 * writes that string back. The two state methods turn a server's open, hot and new flags into a
 * localized label. LoadLocalServerList creates the lists, so it must run before AddLocalHistory or
 * any read of NearList, and Dispose empties them.
 */
using System.Linq;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using Gradient = YoukiaUnity.GUI.AorUI.effects.Gradient;

/// <summary>
/// 各种服务器列表的数据Model
/// </summary>
public class LoginModel
{
    /// <summary>
    /// 最近服务器
    /// </summary>
    public List<SDK_ServerListInfo> NearList;

    /// <summary>
    /// 推荐服务器
    /// </summary>
    public List<SDK_ServerListInfo> ServerList;

    /// <summary>
    /// 公告信息
    /// </summary>
    public List<LoginNotice> NoticeList = new List<LoginNotice>();

    /// <summary>
    /// Single shared instance; ServerChooseItem reads server states through it.
    /// </summary>
    public static LoginModel Inst = new LoginModel();

    /// <summary>
    /// 读取本地服务器列表
    /// </summary>
    public void LoadLocalServerList()
    {
        // Both lists are recreated on each call, so entries from an earlier load are dropped from
        // this model.
        ServerList = new List<SDK_ServerListInfo>();
        NearList = new List<SDK_ServerListInfo>();
        string nearly = PlayerPrefsManager.Instance.GetHistoryServer();
        var data = YoukiaCore.ConfigManager.Instance.GetConfigDic<TempServerConfig>();
        foreach (TempServerConfig s in data)
        {
            SDK_ServerListInfo temp = new SDK_ServerListInfo();
            // Each config row becomes one server entry; the id is cast to int and later compared
            // as text against the stored history ids.
            temp.sid = (int)s.id;
            temp.name = s.ServerName;
            temp.isOpen = s.IsOpen;
            temp.isNew = s.IsNew;
            temp.isHot = s.IsHot;
            temp.ip = s.IP;
            temp.port = s.Port;
            ServerList.Add(temp);
        }



        // Ranks servers that are both new and hot first, then hot only, then new only, then by
        // highest sid. This order only decides which server becomes the fallback recent entry,
        // because ServerList is re-sorted by sid below.
        Inst.ServerList = Inst.ServerList.OrderByDescending(v => v.isNew && v.isHot).ThenByDescending(v => v.isHot).ThenByDescending(v => v.isNew).ThenByDescending(v => v.sid).ToList();

        // History is ids joined by '+', such as "12+7". Each id that matches a loaded server is
        // added in the stored order, and ids with no matching server are skipped.
        string[] aray = nearly.Split('+');
        {
            for (int i = 0; i < aray.Length; i++)
            {
                if (ServerList.Exists(v => v.sid.ToString().Equals(aray[i])))
                {
                    NearList.Add(ServerList.Find(v => v.sid.ToString().Equals(aray[i])));
                }
            }

            // With no usable history, the top-ranked server becomes the only recent entry. For
            // example, an empty string splits into one empty id that matches nothing.
            if (NearList.Count.Equals(0) && ServerList.Count > 0)
            {
                NearList.Add(ServerList[0]);
            }

            // Leaves the final list in ascending sid order.
            ServerList.Sort((a, b) => { return a.sid >= b.sid ? 1 : -1; });
        }
    }

    /// <summary>
    /// 添加到最近服务器记录
    /// </summary>
    /// <param name="info"></param>
    public void AddLocalHistory(SDK_ServerListInfo info)
    {
        // Removing the entry first stops the same server from being listed twice, so choosing it
        // again only moves it to the front.
        if (NearList.Contains(info))
        {
            NearList.Remove(info);
        }

        NearList.Insert(0, info);
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < NearList.Count; i++)
        {
            sb.Append(NearList[i].sid).Append("+");
        }
        // Drops the trailing '+': recent sids 3 then 5 give "3+5+" and are saved as "3+5". The
        // list always holds at least the entry just inserted, so the builder is never empty here.
        sb.Remove(sb.Length - 1, 1);
        PlayerPrefsManager.Instance.SaveHistoryServer(sb.ToString());
    }


    /// <summary>
    /// 得到区服状态
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public string GetServerState(SDK_ServerListInfo data)
    {
        var state = "";

        // The flags are checked in priority order, so a hot and new server reports the recommend
        // label even when closed. The fix label is returned only for closed servers that are
        // neither hot nor new, and an open server with neither flag gets an empty string.
        if (data.isHot && data.isNew)
        {
            return Lang.get("LoginVIew_SeverState_Recommend");
        }

        if (data.isHot)
        {
            return Lang.get("LoginVIew_SeverState_Hot");
        }

        if (data.isNew)
        {
            return Lang.get("LoginVIew_SeverState_New");
        }

        if (!data.isOpen)
        {
            return Lang.get("LoginVIew_SeverState_Fix");
        }
        return state;
    }

    /// <summary>
    /// 得到区服状态 含特效
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public string GetServerStateWithGradient(SDK_ServerListInfo data, Gradient gradient)
    {
        var state = "";
        GradientColorKey[] ck = new GradientColorKey[2];
        GradientAlphaKey[] ak = new GradientAlphaKey[2];

        // Unlike GetServerState, closed is tested first here, so a closed server shows the fix
        // label whatever its hot and new flags. Each branch fills a two-stop color key running
        // from time 0 to 1.
        if (!data.isOpen)
        {
            ck[0].color = new Color(0x65 / 255.0F, 0x65 / 255.0F, 0x65 / 255.0F);
            ck[0].time = 0;
            ck[1].color = new Color(0xC9 / 255.0F, 0xC9 / 255.0F, 0xC9 / 255.0F);
            ck[1].time = 1;
         
            state = Lang.get("LoginVIew_SeverState_Fix");
        }
        else if (data.isHot && data.isNew)
        {
            ck[0].color = new Color(0xA5 / 255.0F, 0x89 / 255.0F, 0x55 / 255.0F);
            ck[0].time = 0;
            ck[1].color = new Color(0xE8 / 255.0F, 0xDF / 255.0F, 0x5C / 255.0F);
            ck[1].time = 1;


            state = Lang.get("LoginVIew_SeverState_Recommend");
        }
        else if (data.isHot)
        {
            ck[0].color = new Color(0xA0 / 255.0F, 0x17 / 255.0F, 0x17 / 255.0F);
            ck[0].time = 0;
            ck[1].color = new Color(0xF5 / 255.0F, 0x3c / 255.0F, 0x3c / 255.0F);
            ck[1].time = 1;

            state = Lang.get("LoginVIew_SeverState_Hot");
        }
        else if (data.isNew)
        {
            ck[0].color = new Color(0x06 / 255.0F, 0x3f / 255.0F, 0x3d / 255.0F);
            ck[0].time = 0;
            ck[1].color = new Color(0x72 / 255.0F, 0xfd / 255.0F, 0xf8 / 255.0F);
            ck[1].time = 1;

            state = Lang.get("LoginVIew_SeverState_New");
        }

        // Alpha stays fully opaque across the whole range.
        ak[0].alpha = 1;
        ak[0].time = 0;
        ak[1].alpha = 1;
        ak[1].time = 1;

        return state;
    }

    /// <summary>
    /// 释放
    /// </summary>
    public void Dispose()
    {
        // The server lists exist only after LoadLocalServerList, hence the null checks; NoticeList
        // is created with its field.
        if (NearList != null)
        {
            NearList.Clear();    
        }

        if (ServerList != null)
        {
            ServerList.Clear();    
        }

        NoticeList.Clear();

    }

}

/// <summary>
/// 公告信息
/// </summary>
public class LoginNotice
{
    public string id; //	公告id	数值	True	True
    public string title; //	标题	数值	True	True
    public string context; //	描述	数值	True	True
    public string url_Texture; //	图片链接	数值	True	True
    public string url_Web; //	网页链接	数值	True	True
    public int hotLv; //	紧急程度	标记	True	True
    public string startTime; //	开始时间	数值	True	True
    public string isTopShow; //	在顶部显示	数值	True	True
    public int sortIndex; //	侧边栏排序
    public LoginNotice(string str)
    {
        // Expects at least eight '~'-separated fields in a fixed order. Extra fields are ignored,
        // while fewer leave every field at its default and only log a warning.
        string[] notices = str.Split('~');
        if (notices.Length >= 8)
        {
            int index = 0;
            id = notices[index++];
            title = notices[index++];
            context = GameUtils.ParseGMSentence(notices[index++]);
            url_Texture = notices[index++];
            url_Web = notices[index++];
            // int.Parse throws if the urgency field is not numeric.
            hotLv = int.Parse(notices[index++]);
            startTime = notices[index++];
            isTopShow = notices[index++];
            // The side-bar order is read from the same field as the top-show flag.
            sortIndex = GameUtils.Str2Int(isTopShow);
        }
        else
        {
            YoukiaCore.Log.Warning("LoginNotice str: " + str + " 格式错误");
        }
    }

    public LoginNotice()
    {

    }
}
