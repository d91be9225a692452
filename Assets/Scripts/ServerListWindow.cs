/*
 * Lets the player pick a login server and hands the choice back through a callback passed in the
 * window's StartArgs[0]. Up to two recent servers are built as fixed rows. The full server list is
 * built on demand by the scroll list through RefreshServerItem. Clicking a row moves one shared
 * highlight onto it, stores its server data, and fills the info panel. Ensure sends the chosen
 * server to the callback, if one was chosen, and closes the window, while the close button only
 * closes it.
 */
using System;
using YoukiaCore;
using YoukiaUnity.GUI.AorUI.layout;
using UInt64 = System.UInt64;
using UMM;
using YoukiaUnity.GUI.AorUI.Components;
using UnityEngine;

using UnityEngine.Events;
using UnityEngine.UI;
using YK_MSG.LoginMsg.Resolver;
using YoukiaUnity.App;

public class ServerListWindow : MonoSwitch
{
    #region ----UI fields----
    AorButton mEnsure;
    AorButton mBtnServerHide;
    Transform mRecentlyContent;
    Transform mAllContent;
    Transform mSelectEffect;
    Text mHintTalk, IntroducePanel;
    GameObject ServerItemPref;
    /// <summary>
    /// -1 means no scroll row is selected. Recent rows store -(i+1), that is -1 or -2, and scroll
    /// rows store their list index, so only scroll rows can match in RefreshServerItem.
    /// </summary>
    int current_SelectedIndex = -1;
    //chooseInfo为空时，用户没有选择任何东西。
    SDK_ServerListInfo current_chooseInfo;
    CallBack<SDK_ServerListInfo> func;
    ServerChooseItem mDefaultChoose;
    MyScrollList mAllServerMyScrollList;
    AorWindowBase m_AorWindowBase;
    #endregion

    #region ----public methods----
    public override void OnAwake()
    {
        //Awake()自动匹配机型 
        base.OnAwake();

        // On devices that need adaptation, these six panels get a centred pivot through
        // CommonModel.
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Background").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("InfoBg").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("LeftBounding").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("RightBounding").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Ensure").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("closeBtn").GetComponent<RectTransform>());
        }
    }
    
    #endregion

    #region ----private methods----

    protected override void Initialization()
    {
        base.Initialization();
        mRecentlyContent = transform.Find("LeftBounding/RecentlyServer/Content");
        mAllContent = transform.Find("LeftBounding/AllServer/Content");
        mAllServerMyScrollList = transform.Find("LeftBounding/AllServer").GetComponent<MyScrollList>();
        mSelectEffect = transform.Find("SelectEffect");
        mHintTalk = transform.Find("SelectEffect/Writing").GetComponent<Text>();
        IntroducePanel = transform.Find("RightBounding/Content").GetComponent<Text>();
        ServerItemPref = transform.Find("ServerItem").gameObject;
        m_AorWindowBase = transform.GetComponent<AorWindowBase>();
        var args = m_AorWindowBase.StartArgs;
        // The window must be opened with a CallBack<SDK_ServerListInfo> as its first start
        // argument. Ensure calls it only when a server has been chosen.
        func = args[0] as CallBack<SDK_ServerListInfo>;
        mEnsure = this.transform.Find("Ensure").GetComponent<AorButton>();
        mEnsure.onClick.RemoveAllListeners();
        mEnsure.onClick.AddListener(delegate
        {
            if (current_chooseInfo != null)
            {
                func(current_chooseInfo);
            }

            ShowWindowManager.Instance.CloseUI(Def.eWindowType.ServerListWindow);
        });

        mBtnServerHide = this.transform.Find("closeBtn").GetComponent<AorButton>();
        mBtnServerHide.onClick.RemoveAllListeners();
        mBtnServerHide.onClick.AddListener(delegate
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.ServerListWindow);
        });

        InitServers();
    }
    void InitServers()
    {
        mDefaultChoose = null;
        // The loop index is copied into SubstitudeIndex so each button handler keeps its own value
        // rather than the loop variable.
        for (int i = 0; i < Mathf.Min(2, LoginModel.Inst.NearList.Count); i++)
        {
            int SubstitudeIndex = i;
            GameObject obj = GameUtils.addChild(ServerItemPref, mRecentlyContent, true);
            ServerChooseItem item = obj.AddComponent<ServerChooseItem>();
            item.InitData(LoginModel.Inst.NearList[i]);
            AorButton button = item.GetComponent<AorButton>();
            GameUtils.JustAddOneButtonEvent(button, () =>
            {
                OnClickServer(item);
                current_SelectedIndex = -(SubstitudeIndex + 1);
            });

            // The first recent server becomes the default choice and is selected after the scroll
            // list starts.
            if (mDefaultChoose == null)
            {
                mDefaultChoose = item;
            }
        }
        // If there is no recent server, mDefaultChoose is null, OnClickServer returns at once, and
        // the first scroll row refreshed becomes the default instead.
        mAllServerMyScrollList.StartUpdataDragInfo(LoginModel.Inst.ServerList.Count, RefreshServerItem);
        OnClickServer(mDefaultChoose);
    }

    void RefreshServerItem(Transform _Transform, int _Index)
    {
        // Rows are reused while scrolling, so the component is added only once and then refilled
        // with the server at the new index.
        ServerChooseItem item = _Transform.GetComponent<ServerChooseItem>();
        if (item == null)
        {
            item = _Transform.gameObject.AddComponent<ServerChooseItem>();
        }
        item.InitData(LoginModel.Inst.ServerList[_Index]);

        AorButton button = item.GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(button, () =>
        {
            OnClickServer(item);
            current_SelectedIndex = _Index;
        });

        if (_Index == current_SelectedIndex)
        {
            mSelectEffect.SetParent(_Transform);
            mSelectEffect.localPosition = Vector3.zero;
        }
        // The highlight stays visible if this row holds the selected index, or if it sits on
        // another row and was already active. A reused row that held it but now shows another
        // index hides it.
        mSelectEffect.gameObject.SetActive((_Index == current_SelectedIndex) || ((mSelectEffect.parent != _Transform) && mSelectEffect.gameObject.activeSelf));

        if (mDefaultChoose == null)
        {
            mDefaultChoose = item;
            OnClickServer(mDefaultChoose);
        }
    }

    void OnClickServer(ServerChooseItem item)
    {
        if (item == null) { return; }
        current_chooseInfo = item.mServerData;
        //复制选中框
        mSelectEffect.gameObject.SetActive(true);
        mSelectEffect.SetParent(item.transform);
        mSelectEffect.localPosition = Vector3.zero;
        mHintTalk.text = "";
       SDK_ServerListInfo info = current_chooseInfo;
       // openTime is taken as seconds since the Unix epoch: multiplying by 10^7 gives ticks, which
       // are added to the epoch converted to local time. For example, 86400 gives one day after
       // that epoch.
       DateTime st = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
       long t = info.openTime * 10000000L;
       var ttt = new TimeSpan(t);
       DateTime aimTime3 = st.Add(ttt);
       string open_Time = Lang.get("Login_server_notice2", aimTime3.ToString("yyyy.MM.dd HH:mm"));
       string record_Time = "";
       // The player's name on that server is shown if set; otherwise the Login_server_notice3 text
       // is used.
       if (string.IsNullOrEmpty(info.userInfo.name))
       {
           record_Time = Lang.get("Login_server_notice3");
       }
       else
       {
           record_Time = info.userInfo.name;
       }
       string lang_appname;
        if (Main.Inst.IsSDK && SDKHandler.inst.AppInfo != null)
        {
            lang_appname = Lang.get("AppName"); 
        }
        else
        {
            lang_appname = Lang.get("AppName");
        }
       IntroducePanel.text = Lang.get("Login_server_notice1", lang_appname, open_Time, record_Time);
    }
    #endregion

    #region ----UI Events----

    #endregion

    #region ----Interface methods----

    #endregion
}
