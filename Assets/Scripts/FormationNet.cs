/*
 * Sends formation (garray) and garrison requests to the server and registers listeners for
 * garrison pushes. Most formation requests build an ErlKVMessage, call Access with a lambda, and
 * run the caller's callback only when the reply's msg reads "ok"; UpdateGarray and
 * SetSoldiersOneKey first store the returned data in FormationManager. The garrison requests
 * instead keep the caller's callback in a field read by a named reply handler. m_callBack1 is
 * shared by cancel, repatriate and auto-supply, so a later call in that group replaces the
 * callback an earlier pending reply will run. Each listener method registers one event name whose
 * handler passes the pushed msg array to a FormationManager method.
 */
using System;
using YoukiaCore;

/// <summary>
/// 阵列 网络 监听
/// </summary>
public class FormationNet : GameNetBase
{
    #region 阵列网络请求
    /// <summary>
    /// 请求改变系统阵法
    /// </summary>
    /// <param name="gid">阵型索引</param>
    public void UpdateGarray(int gid, CallBack<object> callback)
    {
        // Each element of the reply array becomes a FormationData added under gid before the
        // callback receives the whole array, so the callback sees FormationManager already
        // updated.
        var msg = new ErlKVMessage("/game/garray_port/get_garray_by_gid");
        msg.addValue("gid", new ErlInt(gid));
        Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
        {
            ErlKVMessage recvmsg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(recvmsg);
            // On a non-ok reply nothing is added and the callback is not run.
            if (state != NetDef.ReceiveFunState.ok) return;
            ErlArray ret = recvmsg.getValue("msg") as ErlArray;
            int len = ret.Value.Length;
            for (int i = 0; i < len; i++)
            {
                // Every element is cast to ErlArray and wrapped with the same three flags, true,
                // false, false.
                FormationManager.Instance.AddFormationData(gid, new FormationData(ret.Value[i] as ErlArray, true, false, false));
            }
            if (callback != null)
            {
                callback(ret);
            }
        });
    }

    /// <summary>
    /// 相同阵型内，上阵/下场武将
    /// </summary>
    /// <param name="formationIndex">阵型索引</param>
    /// <param name="pos1">守方阵列位置从0算起</param>
    /// <param name="pos2">守方阵列位置从0算起</param>
    /// <param name="callback"></param>
    public void ExchangeCardInSameFormation(int formationIndex, int pos1, int pos2, CallBack callback)
    {
        // formationIndex is sent as gid; pos1 and pos2 are the two positions within that one
        // formation.
        var msg = new ErlKVMessage("/game/garray_port/exchange_garray_pos");
        msg.addValue("gid", new ErlInt(formationIndex));
        msg.addValue("pos1", new ErlInt(pos1));
        msg.addValue("pos2", new ErlInt(pos2));
        Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
        {
            ErlKVMessage recvmsg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(recvmsg);
            // This route's msg is read as an ErlAtom, while the change_card and change_seat
            // replies are read as ErlString; the callback runs only on "ok".
            var st = recvmsg.getValue("msg") as ErlAtom;
            string str = st.getValueString();
            if (str.Equals("ok") && callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// 相同阵地，上阵/下场武将,用于战前调整，改变阵位
    /// </summary>
    /// <param name="roleUid">武将唯一ID</param>
    /// <param name="gid">所属阵列号（<=4）</param>
    /// <param name="index">阵列位置</param>
    /// <param name="callback">回调</param>
    public void ChangeCardInSameFormation(string roleUid, int gid, int index, CallBack callback)
    {
        // The same route serves ChangeCardInDifferentFormation; this call sends no already_gid,
        // only the card, target gid and position.
        var msg = new ErlKVMessage("/game/garray_port/change_card");
        msg.addValue("card_uid", new ErlString(roleUid));
        msg.addValue("gid", new ErlInt(gid));
        msg.addValue("index", new ErlInt(index));
        Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
        {
            ErlKVMessage recvmsg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(recvmsg);
            var str = (recvmsg.getValue("msg") as ErlString).getValueString();
            if (str.Equals("ok") && callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// 不同阵地间，上阵/下场武将,用于战前调整，改变阵位 gid->nowGid时有发兵和发ani出征问题
    /// </summary>
    /// <param name="roleUid">武将唯一ID</param>
    /// <param name="nowGid">当前所属阵列号（<=4）</param>
    /// <param name="targetGid">目标阵列（<=4）</param>
    /// <param name="index">阵列位置</param>
    /// <param name="callback">回调</param>
    public void ChangeCardInDifferentFormation(string roleUid, int nowGid, int targetGid, int index, CallBack callback)
    {
        var msg = new ErlKVMessage("/game/garray_port/change_card");
        msg.addValue("card_uid", new ErlString(roleUid));
        // already_gid carries the card's current formation, which is what separates this request
        // from the same-formation one on the same route.
        msg.addValue("already_gid", new ErlInt(nowGid));
        msg.addValue("gid", new ErlInt(targetGid));
        msg.addValue("index", new ErlInt(index));
        Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
        {
            ErlKVMessage recvmsg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(recvmsg);
            var str = (recvmsg.getValue("msg") as ErlString).getValueString();
            if (str.Equals("ok") && callback != null)
            {
                callback();
            }
        });
    }


    /// <summary>
    /// 都是上阵武将的位置调整 ,用于战前调整，改变阵位 
    /// </summary>
    /// <param name="gid">当前阵型</param>
    /// <param name="index">当前位置</param>
    /// <param name="tgid">目标阵型</param>
    /// <param name="to_index">目标位置</param>
    public void ChangeSeat(int gid, int index, int tgid, int to_index, CallBack callback)
    {
        // Both ends are sent as a formation and position pair each; the reply counts as success
        // only when msg is the string "ok".
        var msg = new ErlKVMessage("/game/garray_port/change_seat");
        msg.addValue("gid", new ErlInt(gid));
        msg.addValue("index", new ErlInt(index));
        msg.addValue("tgid", new ErlInt(tgid));
        msg.addValue("to_index", new ErlInt(to_index));
        Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
        {
            ErlKVMessage recvmsg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(recvmsg);
            var str = (recvmsg.getValue("msg") as ErlString).getValueString();
            if (str.Equals("ok") && callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// 战前改变兵种
    /// </summary>
    /// <param name="sid"></param>
    /// <param name="gid"></param>
    /// <param name="callback"></param>
    public void ChangeArmament(int sid, int gid, CallBack callback)
    {
        // Unlike most neighbours this handler does not log the reply; state is not checked and
        // only an "ok" msg runs the callback.
        var msg = new ErlKVMessage("/game/garray_port/change_ordnance");
        msg.addValue("sid", new ErlInt(sid));
        msg.addValue("gid", new ErlInt(gid));
        Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
        {
            ErlKVMessage recvmsg = obj as ErlKVMessage;
            var str = (recvmsg.getValue("msg") as ErlString).getValueString();
            if (str.Equals("ok") && callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// 战前改变士兵
    /// </summary>
    /// <param name="gid">阵型槽位</param>
    /// <param name="uidNums">武将uid与兵士数量</param>
    public void SetSoldier(int gid,  string uidNums, CallBack callback)
    {
        var msg = new ErlKVMessage("/game/garray_port/set_soldiers");
        msg.addValue("gid", new ErlInt(gid));
        // uidNums goes to the server as one string; its layout is built by the caller.
        msg.addValue("uid_nums", new ErlString(uidNums));
        Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
        {
            ErlKVMessage recvmsg = obj as ErlKVMessage;
            var str = (recvmsg.getValue("msg") as ErlString).getValueString();
            if (str.Equals("ok") && callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// 战前一键设置士兵
    /// </summary>
    /// <param name="gid">阵型槽位</param>
    /// <param name="isSoldier">是否补充兵士</param>
    /// <param name="isWeapon">是否补充兵器</param>
    public void SetSoldiersOneKey(int gid, int isSoldier, int isWeapon, CallBack callback)
    {
        var msg = new ErlKVMessage("/game/garray_port/set_soldiers_one_key");
        // isSoldier and isWeapon are sent as integers under is_add_soldiers and is_add_weapon.
        msg.addValue("gid", new ErlInt(gid));
        msg.addValue("is_add_soldiers", new ErlInt(isSoldier));
        msg.addValue("is_add_weapon", new ErlInt(isWeapon));
        Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
        {
            ErlKVMessage recvmsg = obj as ErlKVMessage;        
            ErlArray ret = recvmsg.getValue("msg") as ErlArray;
            GameUtils.PrintCmdInfo(recvmsg, "Onkey_+++++++++++++++");
            // A non-ok reply still runs the callback, but FormationManager is not updated, so the
            // caller is notified either way.
            if (state != NetDef.ReceiveFunState.ok)
            {
                if (callback != null)
                {
                    callback();
                }
                return;
            }
            //接受到数据处理
            //本地刷新并发送属性刷新
            FormationManager.Instance.OnReceiveGarrisonAutoAddSoilder(ret);
            if (callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// 战前改阵型开启 36技能
    /// </summary>
    /// <param name="sid"></param>
    /// <param name="gid"></param>
    /// <param name="callback"></param>
    public void SetSkill36(int sid, int gid, int index, CallBack callback)
    {
        var msg = new ErlKVMessage("/game/garray_port/set_skill36");
        msg.addValue("sid", new ErlInt(sid));
        msg.addValue("gid", new ErlInt(gid));
        // index is sent along with sid and gid; only an "ok" msg runs the callback.
        msg.addValue("index", new ErlInt(index));
        Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
        {
            ErlKVMessage recvmsg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(recvmsg);
            var str = (recvmsg.getValue("msg") as ErlString).getValueString();
            if (str.Equals("ok") && callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// 查看其他玩家阵型
    /// </summary>
    /// <param name="uid"></param>
    /// <param name="teamId"></param>
    /// <param name="callback"></param>
    public void SendGetOtherGarry(string uid, int teamId, CallBack<object> callback)
    {
        var msg = new ErlKVMessage("/game/garray_port/get_other_garray");
        msg.addValue("ruid", new ErlString(uid));
        msg.addValue("gid", new ErlInt(teamId));

        Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
        {
            ErlKVMessage recvmsg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(recvmsg);
            // Errors are dropped silently: the callback runs only when a reply arrived and its msg
            // is an ErlArray.
            if (recvmsg != null && recvmsg.getValue("msg") is ErlArray)
            {
                ErlArray ret = recvmsg.getValue("msg") as ErlArray;
                if (callback != null)
                {
                    callback(ret);
                }
            }
        });
    }
    #endregion

    #region 驻防
    //-----------驻防--------------
    CallBack m_callBack1;
    /// <summary>
    /// m_callBack2 holds only the callback of the latest SendGetGarrisonInfo call and is read by
    /// OnGetGarrisonInfoBack.
    /// </summary>
    CallBack m_callBack2;
    /// <summary>
    /// m_callBack3 is used only by SendChangeGarrisonTeamPos and its reply handler.
    /// </summary>
    CallBack m_callBack3;
    /// <summary>
    /// 请求信息
    /// </summary>
    public void SendGetGarrisonInfo(CallBack callBack = null)
    {
        // Passing no callback clears any earlier one, since the field is overwritten on every
        // call.
        m_callBack2 = callBack;
        var msg = new ErlKVMessage("/game/garrison_port/get_garrison");
        Access(msg, OnGetGarrisonInfoBack);
    }
    /// <summary>
    /// Logs first, then ignores state and relies on msg being an ErlArray to recognise success.
    /// </summary>
    private void OnGetGarrisonInfoBack(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        ErlKVMessage recvmsg = obj as ErlKVMessage;
        GameUtils.PrintCmdInfo(recvmsg);
        if (recvmsg != null && recvmsg.getValue("msg") is ErlArray)
        {
            ErlArray ret = recvmsg.getValue("msg") as ErlArray;
            // Garrison data is initialised before the callback runs, so the callback can read it;
            // a reply without an array runs neither.
            FormationManager.Instance.InitGarrisonData(ret);
            if (null != m_callBack2)
            {
                m_callBack2();
            }
        }
    }
    //------------驻防-------------
    /// <summary>
    /// 设置驻防阵型
    /// </summary>
    /// <param name="teamIndex"></param>
    /// <param name="back"></param>
    public void SendSetGarrisonTeam(int teamIndex, CallBack back)
    {
        // teamIndex is sent as gid; the same value is used to reload the formation on a
        // "garray_error".
        var msg = new ErlKVMessage("/game/garrison_port/up_garray");
        msg.addValue("gid", new ErlInt(teamIndex));
        Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
        {
            ErlKVMessage recvmsg = obj as ErlKVMessage;
            // Same failure handling as PveFight: a "garray_error" status reloads formation
            // teamIndex from the server and the callback is skipped.
            if (state != NetDef.ReceiveFunState.ok)
            {
                ErlType sta = recvmsg.getValue("msg") as ErlType;
                if (sta.getValueString().Equals("garray_error"))
                {
                    FormationManager.Instance.UpdateFormationDataForServer(teamIndex);
                }
                return;
            }
            GameUtils.PrintCmdInfo(recvmsg);
            if (recvmsg != null && back != null)
            {
                back();
            }
        });
    }

    /// <summary>
    /// 撤销驻防阵型
    /// </summary>
    /// <param name="back"></param>
    public void SendCancelGarrisonTeam(CallBack back)
    {
        var msg = new ErlKVMessage("/game/garrison_port/down_garray");
        // Stored in the shared m_callBack1; a repatriate or auto-supply call made before this
        // reply arrives replaces it.
        m_callBack1 = back;
        Access(msg, OnReceiveCancelGarrisonTeamBack);
    }
    private void OnReceiveCancelGarrisonTeamBack(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        // Non-ok replies return before logging, so failures leave no trace here and the callback
        // is not run.
        if (state != NetDef.ReceiveFunState.ok)
        {
            return;
        }
        ErlKVMessage recvmsg = obj as ErlKVMessage;
        GameUtils.PrintCmdInfo(recvmsg);
        if (recvmsg != null && m_callBack1 != null)
        {
            m_callBack1();
        }
    }

    /// <summary>
    /// 遣返驻防阵型
    /// </summary>
    /// <param name="uid"></param>
    /// <param name="teamIndex"></param>
    /// <param name="pos"></param>
    /// <param name="back"></param>
    public void SendRepatriateGarrisonTeam(string uid, int teamIndex, string pos, CallBack back)
    {
        var msg = new ErlKVMessage("/game/garrison_port/repatriate");
        // uid goes as ruid and pos as puid, a string rather than a numeric index.
        msg.addValue("ruid", new ErlString(uid));
        msg.addValue("gid", new ErlInt(teamIndex));
        msg.addValue("puid", new ErlString(pos));
        // Also stored in m_callBack1, so it replaces a pending cancel or auto-supply callback.
        m_callBack1 = back;
        Access(msg, OnReceiveRepatriatelGarrisonTeamBack);
    }
    private void OnReceiveRepatriatelGarrisonTeamBack(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        if (state != NetDef.ReceiveFunState.ok)
        {
            return;
        }
        ErlKVMessage recvmsg = obj as ErlKVMessage;
        GameUtils.PrintCmdInfo(recvmsg);
        if (recvmsg != null && m_callBack1 != null)
        {
            m_callBack1();
        }
    }

    /// <summary>
    /// 修改阵型位置
    /// </summary>
    /// <param name="pos1">位置1</param>
    /// <param name="pos2">位置2</param>
    /// <param name="back">回调</param>
    public void SendChangeGarrisonTeamPos(int pos1, int pos2, CallBack back)
    {
        var msg = new ErlKVMessage("/game/garrison_port/change_pos");
        // pos1 and pos2 are sent without any formation id, unlike the garray exchange request.
        msg.addValue("pos1", new ErlInt(pos1));
        msg.addValue("pos2", new ErlInt(pos2));
        // m_callBack3 belongs to this request alone, so only another position change can replace
        // it before the reply.
        m_callBack3 = back;
        Access(msg, OnReceiveChangeGarrisonTeamPos);
    }
    private void OnReceiveChangeGarrisonTeamPos(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        if (state != NetDef.ReceiveFunState.ok)
        {
            return;
        }
        ErlKVMessage recvmsg = obj as ErlKVMessage;
        GameUtils.PrintCmdInfo(recvmsg);
        if (recvmsg != null && m_callBack3 != null)
        {
            m_callBack3();
        }
    }

    /// <summary>
    /// 设置自动补兵
    /// </summary>
    /// <param name="formationID">阵型编号</param>
    /// <param name="bAuto">是否打开自动补兵</param>
    /// <param name="back">回调</param>
    public void SendGarraySetAutoSupply(int formationID, bool bAuto, CallBack back)
    {
        var msg = new ErlKVMessage("/game/garray_port/set_auto_add_soldier");
        // The flag is sent as the integer 1 for on and 0 for off under key "v".
        msg.addValue("v", new ErlInt(bAuto ? 1 : 0));
        msg.addValue("gid", new ErlInt(formationID));
        m_callBack1 = back;
        Access(msg, OnReceiveGarrisonSetAutoSupplyBack);
    }
    private void OnReceiveGarrisonSetAutoSupplyBack(Connect c, object obj, NetDef.ReceiveFunState state)
    {
        if (state != NetDef.ReceiveFunState.ok)
        {
            return;
        }
        ErlKVMessage recvmsg = obj as ErlKVMessage;
        GameUtils.PrintCmdInfo(recvmsg);
        if (recvmsg != null && m_callBack1 != null)
        {
            m_callBack1();
        }
    }

    #endregion

    #region 监听监听监听
    /// <summary>
    /// 产出一方派遣出去支援阵列
    /// </summary>
    public void GarrisonAddFriendArmyListen()
    {
        // msg is cast directly to ErlArray, so a push whose msg is another type throws an
        // InvalidCastException inside the handler.
        GlobalNet.addEvent("garrison_add_friend_garray", new CallBack<ErlKVMessage>(msg =>
        {
            GameUtils.PrintCmdInfo(msg);
            var retmsg = (ErlArray)msg.getValue("msg");

            FormationManager.Instance.OnReceiveGarrisonAddFriend(retmsg);
        }));
    }

    /// <summary>
    /// 产出一方的支援阵列部队遣返
    /// </summary>
    public void GarrisonRemoveFriendArmyListen()
    {
        // Handled like the add push: the pushed array goes straight to FormationManager with no
        // local processing.
        GlobalNet.addEvent("garrison_remove_friend_garray", new CallBack<ErlKVMessage>(msg =>
        {
            GameUtils.PrintCmdInfo(msg);
            var retmsg = (ErlArray)msg.getValue("msg");
            FormationManager.Instance.OnReceiveGarrisonRemoveFriend(retmsg);
        }));
    }

    /// <summary>
    /// 产出一方的驻防阵列撤回
    /// </summary>
    public void GarrisonDownArmyListen()
    {
        // Logged under the label "GarrisonDownArmyListen" before FormationManager handles the
        // array.
        GlobalNet.addEvent("garrison_down_garray", new CallBack<ErlKVMessage>(msg =>
        {
            GameUtils.PrintCmdInfo(msg, "GarrisonDownArmyListen");
            var retmsg = (ErlArray)msg.getValue("msg");
            FormationManager.Instance.OnReceiveGarrisonDownArmyListener(retmsg);
        }));
    }

    /// <summary>
    /// 产出方自动补兵监听
    /// </summary>
    public void GarrisonAutoAddSoilder()
    {
        // Shares OnReceiveGarrisonAutoAddSoilder with SetSoldiersOneKey's reply, so server-driven
        // and requested refills update the same way.
        GlobalNet.addEvent("garray_auto_add_soldiers", new CallBack<ErlKVMessage>(msg =>
        {
            GameUtils.PrintCmdInfo(msg, "GarrisonAutoAddSoilder");
            var retmsg = (ErlArray)msg.getValue("msg");
            FormationManager.Instance.OnReceiveGarrisonAutoAddSoilder(retmsg);
        }));
    }

    /// <summary>
    /// 产出方属性监听
    /// </summary>
    public void GarrisonChange()
    {
        GlobalNet.addEvent("garray_change", new CallBack<ErlKVMessage>(msg =>
        {
            GameUtils.PrintCmdInfo(msg, "GARRISON_CHANGE");
            var retmsg = (ErlArray)msg.getValue("msg");
            // Each "garray_change" push is forwarded whole to OnReceiveGarrisonChange.
            FormationManager.Instance.OnReceiveGarrisonChange(retmsg);
        }));
    }

    #endregion
}
