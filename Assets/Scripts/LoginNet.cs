/*
 * Carries the login-phase traffic: server login (normal or "trust" route), clock sync, role
 * creation and country selection. DoLogin picks the route and parameters from the app mode and the
 * cross-battle state, sends a blocking request and stores the caller's callback in mCallback2 for
 * the reply handler. A successful login sets the inherited connection flags, derives
 * TimeKit.loginServerTime and compares the server's resource version with the local config before
 * reporting. The callback fields each hold only the latest caller for their request kind.
 * UserInfoForMyCityMapPos registers a server push that updates the player's city map position.
 */
using FrameWork;
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;

public class LoginNet : GameNetBase
{
    /// <summary>
    /// Shared by GetAwardCountry and SelectCountry. Each call overwrites it, so whichever reply
    /// handler runs next notifies only the most recent caller.
    /// </summary>
    private CallBack<bool> mCallback;
    /// <summary>
    /// Set by GetTime and read by OnGetTimeCallBack.
    /// </summary>
    private CallBack mCallback1;
    /// <summary>
    /// Set by DoLogin and read by both login reply handlers.
    /// </summary>
    private CallBack<bool, bool, object[], string> mCallback2;

    public void DoLogin(bool isReConnect, CallBack<bool, bool, object[], string> callback)
    {
        ErlKVMessage msg = null;
        // The trust route is used only when the app flag is set and the client is not on a
        // cross-battle server, so a cross-battle login always uses "/game/user_login".
        bool isTuoguan = (YKApplication.Instance as Main).IsTuoGuan && !CrossBattleModel.Inst.IsInServer;
        if(isTuoguan)
        {
            msg = new ErlKVMessage("/game/trust");
        }
        else
        {
            msg = new ErlKVMessage("/game/user_login");
        }

        // A cross-battle login sends the stored userid, url and deviceId. Otherwise an SDK build
        // sends the user name as "url" together with the SDK device id, and a non-SDK build sends
        // it as "userid".
        if (CrossBattleModel.Inst.IsInServer)
        {
            msg.addValue("userid", new ErlString(CrossBattleModel.Inst.userid));
            msg.addValue("url", new ErlString(CrossBattleModel.Inst.url));
            msg.addValue("deviceId", new ErlString(CrossBattleModel.Inst.deviceId));
            msg.addValue("timestamp", new ErlString(Time.realtimeSinceStartup.ToString()));
        }
        else
        {
            if ((YKApplication.Instance as Main).IsSDK)
            {
                msg.addValue("url", new ErlString(PlayerModel.UserName));
                msg.addValue("deviceId", new ErlString(SDKHandler.inst.AppInfo.deviceId));
            }
            else
            {
                msg.addValue("userid", new ErlString(PlayerModel.UserName));
            }
            // The client's seconds since startup, as text. OnLoginCallBack subtracts reply element
            // 3 from the current startup time to get the delay.
            msg.addValue("timestamp", new ErlString(Time.realtimeSinceStartup.ToString()));
        }
        // Sends 1 for a reconnect and 0 for a fresh login.
        msg.addValue("login_type", new ErlInt(isReConnect ? 1 : 0));

        if (isTuoguan)
        {
            Access(msg, new ReceiveFun(OnTrustLoginCallBack), NetDef.SendType.block);
        }
        else
        {
            Access(msg, new ReceiveFun(OnLoginCallBack), NetDef.SendType.block);
        }

        // The handlers read this field when the reply arrives; a later DoLogin call replaces it.
        mCallback2 = callback;
    }
    
    private void OnLoginCallBack(Connect c, object obj, NetDef.ReceiveFunState state)
    {

        ErlKVMessage m = obj as ErlKVMessage;
        GameUtils.PrintCmdInfo(m);
        // On failure a BI step is reported, and a "pid_disable" message marks the client as banned
        // in player prefs. mCallback2 is not called.
        if (state != NetDef.ReceiveFunState.ok)
        {
            SDKHandler.inst.SendBIStep(eBIStep.LoginGameServerFailed);
            if (m != null && m.getValue("msg") is ErlString)
            {
                string value = (m.getValue("msg") as ErlString).getValueString();
                if (value == "pid_disable")
                {
                    PlayerPrefsManager.Instance.SetClientBanded(true);
                }
            }
            
            return;
        }

        // These inherited flags are set before the version check. A mismatch later clears
        // isCounectEd and isLogin but leaves isUidOk true.
        isUidOk = true;
        isCounectEd = true;
        isLogin = true;
        SDKHandler.inst.SendBIStep(eBIStep.LoginGameServerSuccess);
        if (m != null && m.getValue("msg") is ErlArray)
        {
            ErlArray arr = m.getValue("msg") as ErlArray;

            object[] objects = null;

            // Despite its name, isNew is true whenever element 0 is anything other than "no_role".
            bool isNew = (arr.Value[0].getValueString() != "no_role");

            bool needAward = false;
            // Element 4 is optional. When isNew is true it is an int flag where 1 sets needAward;
            // otherwise each of its inner arrays becomes a List<string> in objects.
            if (arr.Value.Length > 4)
            {
                if (isNew)
                {
                    needAward = GameUtils.Str2Int(arr.Value[4].getValueString()) == 1;
                }
                else
                {
                    //战力前五名 mvp
                    ErlArray power_count = arr.Value[4] as ErlArray;
                    objects = new object[power_count.Value.Length];
                    for (int i = 0; i < power_count.Value.Length; i++)
                    {
                        ErlArray client = power_count.Value[i] as ErlArray;
                        List<string> lst = new List<string>();
                        for (int j = 0; j < client.Value.Length; j++)
                        {
                            lst.Add(client.Value[j].getValueString());
                        }
                        objects[i] = lst;

                    }
                }
            }

            //do server time compute.计算与服务器的通信延迟
            float deltaTime = Time.realtimeSinceStartup - float.Parse(arr.Value[3].getValueString());
            // Subtracts the client clock at send time, truncated to whole seconds. With server
            // 1000000, now 10.4 and delta 0.4, the result is 1000000 - 10 = 999990.
            TimeKit.loginServerTime = int.Parse(arr.Value[1].getValueString()) - (int)(Time.realtimeSinceStartup - deltaTime);
            
            Main.Inst.ModifyTime();
            
            Log.Warning("通信延时:" + (deltaTime * 1000) + "ms");
            Log.Warning("Server:" + arr.Value[1].getValueString());
            Log.Warning("Client:" + TimeKit.GetSecondTime());

            //版号校验
            string resVersion = arr.Value[2].getValueString();
            string localVersion = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(36L).value;
            // The versions match if they are equal or if the local value equals the server value
            // wrapped in double quotes.
            if (localVersion != resVersion && localVersion != "\"" + resVersion + "\"")
            {
                //close all connects
                ConnectManager.manager().factory.closeAllConnects();

                // After every connection is closed, the login flags are cleared and a popup is
                // shown whose confirm handler does nothing. mCallback2 is not called on this path.
                isCounectEd = false;
                isLogin = false;
                SDKHandler.inst.SendBIStep(eBIStep.LoginServerVersionFailed);
                string tip = Lang.get("Common_Net_Tips4", resVersion, localVersion);
                PopViewManager.Instance.ShowPopView(tip, "", "", Lang.get("Common_Sure"), (object[] o) =>{
                });

                return;
            }

            // Reached only on a matching version. objects stays null unless element 4 held the
            // array form.
            mCallback2(isNew, needAward, objects, resVersion);
        }
    }

    private void OnTrustLoginCallBack(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        if (state != NetDef.ReceiveFunState.ok)
        {
            return;
        }
        ErlKVMessage m = obj as ErlKVMessage;
        if (m != null && m.getValue("msg") is ErlArray)
        {
            ErlArray arr = m.getValue("msg") as ErlArray;
            isUidOk = true;
            // A trust login reports needAward false with null objects and version. It skips the
            // delay correction and the version check, and it calls back before loginServerTime is
            // set.
            mCallback2((arr.Value[0].getValueString() != "no_role"), false, null, null);
            TimeKit.loginServerTime = int.Parse(arr.Value[1].getValueString()) - (int)Time.realtimeSinceStartup;

        }
    }


    /// <summary>
    /// 获取服务器对频
    /// </summary>
    public void ModifyTime(CallBack callBack)
    {
        float _accessTime = Time.realtimeSinceStartup;

        ErlKVMessage msg = new ErlKVMessage("/game/get_time");
        Access(msg, (c, obj, state) =>
        {
            ErlKVMessage m = obj as ErlKVMessage;
            if (state != NetDef.ReceiveFunState.ok) return;
            ErlArray arr = m.getValue("msg") as ErlArray;
            TimeKit.LastModifyServerTime = GameUtils.Str2Long(arr.Value[0].getValueString());
            // The client time is the midpoint of the send and receive times, which assumes the
            // delay is equal both ways: sent at 20.0 and received at 20.6 gives 20.3.
            TimeKit.LastModifyClientTime =( _accessTime+ Time.realtimeSinceStartup)*0.5f;

            if (callBack != null)
            {
                callBack();
            }
        }, NetDef.SendType.nonblock);

    }
    /// <summary>
    /// 请求服务器时间
    /// </summary>
    public void GetTime(CallBack callBack)
    {
        ErlKVMessage msg = new ErlKVMessage("/game/get_time");
        // OnGetTimeCallBack reads element 1 of this reply, while ModifyTime reads element 0.
        Access(msg, OnGetTimeCallBack, NetDef.SendType.nonblock);
        mCallback1 = callBack;
    }

    public void GetTimeTest(CallBack<long> callBack)
    {
        ErlKVMessage msg = new ErlKVMessage("/game/get_time");
        Access(msg, (c, obj, state) =>
        {
            ErlKVMessage m = obj as ErlKVMessage;

            if (state != NetDef.ReceiveFunState.ok) return;
            long time = 0;

            if (m != null && m.getValue("msg") is ErlArray)
            {
                ErlArray arr = m.getValue("msg") as ErlArray;
                // The value is parsed as an int and widened to long, so a value beyond int range
                // throws. time stays 0 when msg is not an array.
                time = int.Parse(arr.Value[0].getValueString());
            }

            if (callBack != null)
            {
                callBack(time); 
            }
        },NetDef.SendType.nonblock);
    }


    public void OnGetTimeCallBack(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        if (state != NetDef.ReceiveFunState.ok)
            return;

        ErlKVMessage m = obj as ErlKVMessage;

        if (m != null && m.getValue("msg") is ErlArray)
        {
            ErlArray arr = m.getValue("msg") as ErlArray;

            // ServerStartTime must be set before InitAcrossDayEvent runs. mCallback1 fires only
            // when the reply carries an array.
            CommonModel.Inst.ServerStartTime = int.Parse(arr.Value[1].getValueString());
            CommonModel.Inst.InitAcrossDayEvent();

            if (mCallback1 != null)
            {
                mCallback1();
            }
        }
    }

    /// <summary>
    /// 请求创建角色
    /// </summary>
    public void CreateRole(int styleSid, int sex, string name, CallBack<bool> callback)
    {
        ErlKVMessage msg = new ErlKVMessage("/game/create_role");
        msg.addValue("style", new ErlInt(styleSid));
        msg.addValue("sex", new ErlInt(sex));
        msg.addValue("name", new ErlString(name));
        Access(msg, (c, obj, state) =>
        {
            // On failure only four error strings give false with an error tip. "exist" suppresses
            // the tip and gives true, so the flow continues as though the role was created. Any
            // other message produces no callback.
            if (state == NetDef.ReceiveFunState.ok)
            {
                callback(true);
            }
            else
            {
                ErlKVMessage m = obj as ErlKVMessage;
                ErlString str = m.getValue("msg") as ErlString;
                if (callback != null && str != null)
                {
                    string value = str.getValueString();
                    if (value == "same_name" || value == "sex_error" || value == "trust_no_create" || value == "input_error")
                    {
                        m.IsErrorTips = true;
                        callback(false);
                        return;
                    }
                    else if (value == "exist")
                    {
                        m.IsErrorTips = false;
                        callback(true);
                        return;
                    }
                }
            }
        }, NetDef.SendType.block);
    }

    /// <summary>
    /// 获取所有国度城池出生奖励
    /// </summary>
    public void GetAwardCountry(CallBack<bool> callback)
    {
        ErlKVMessage msg = new ErlKVMessage("/game/role/get_award_country");
        mCallback = callback;
        Access(msg, OnAwardCountryCallBack, NetDef.SendType.nonblock);
    }

    private void OnAwardCountryCallBack(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        // A failed request reports false to the stored callback.
        if (state != NetDef.ReceiveFunState.ok)
        {
            mCallback(false);
            return;
        }
        ErlKVMessage m = obj as ErlKVMessage;
        GameUtils.PrintCmdInfo(m, "OnAwardCountryCallBack");
        if (m != null && m.getValue("msg") is ErlArray)
        {
            ErlArray arr = m.getValue("msg") as ErlArray;

            // Element 0 is cast to the PlayerCountry enum. None skips storing awards but still
            // reports true below.
            PlayerCountry country = (PlayerCountry)int.Parse(arr.Value[0].getValueString());
            //0初始化中立 1暗夜 2光明,4龙沼
            if (country != PlayerCountry.None)
            {
                // Award type 1 tells ParseAward how to read element 1.
                List<AwardData> datas = PlayerModel.Inst.ParseAward(arr.Value[1] as ErlArray, 1);//award_type   1 list
                RoleCreateModel.Instance.SetCountryAward(country, datas);
            }
        }
        mCallback(true);
    }

    public void SelectCountry(int country, CallBack<bool> callback)
    {
        ErlKVMessage msg = new ErlKVMessage("/game/role/get_castle_point");
        msg.addValue("country", new ErlInt(country));
        Access(msg, OnSelectCountryBack, NetDef.SendType.nonblock);
        mCallback = callback;
    }

    private void OnSelectCountryBack(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        // On failure, "born_point_error" gives false with a tip, "have_country" gives true without
        // one, and the relogin marker triggers a reconnect and then false. Any other string
        // produces no callback.
        if (state != NetDef.ReceiveFunState.ok)
        {
            if (mCallback != null)
            {
                ErlKVMessage m = obj as ErlKVMessage;
                ErlString str = m.getValue("msg") as ErlString;
                string value = str.getValueString();

                if (value == "born_point_error")
                {
                    m.IsErrorTips = true;
                    mCallback(false);
                    return;
                }
                else if (value == "have_country")
                {
                    m.IsErrorTips = false;
                    mCallback(true);
                    return;
                }
                else if (value == CommonModel.NET_ERROR_TIP_NEED_RELOGIN)
                {
                    Main.Inst.ReConnect();
                    mCallback(false);
                    return;
                }
            }
        }
        else
        {
            ErlKVMessage m = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(m);
            if (m != null && m.getValue("msg") is ErlArray)
            {
                ErlArray arr = m.getValue("msg") as ErlArray;

                // These awards are parsed with type 2 but not stored here. Element 1 is the
                // position string that is converted to map coordinates.
                List<AwardData> datas = PlayerModel.Inst.ParseAward(arr.Value[0] as ErlArray, 2);
                string pointStr = arr.Value[1].getValueString();
                MapModel.Inst.myCityMapPos = MapUtils.StrToUV(pointStr);
                mCallback(true);
            }
        }
    }

    public void UserInfoForMyCityMapPos()
    {
        // A "new_castle_point" push is read as an ErlInt, and its string form is converted to the
        // map position. It also sets IsNoOffline.
        GlobalNet.addEvent("new_castle_point", (ErlKVMessage msg) =>
        {
            GameUtils.PrintCmdInfo(msg);
            ErlInt arr = msg.getValue("msg") as ErlInt;
            MapModel.Inst.myCityMapPos = MapUtils.StrToUV(arr.getValueString());
            MapModel.Inst.IsNoOffline = true;
        },false);
    }

}
