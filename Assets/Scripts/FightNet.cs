/*
 * Sends battle requests to the server and listens for a debug battle push. PveFight and
 * SociatyFight both look up the level's config, record its type on LevelModel, send the level and
 * formation ids, and hand the reply's msg array to the caller. FightResult uploads a battle's
 * order buffer with a version string. "auto_fight" pushes are handled only after
 * AddDebugFightListen has been called; each one stores battle data and debug commands on SGGame
 * behind a loading screen, then opens the battle page.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.Stage;

/// <summary>
/// 兵法 网络
/// </summary>
public class FightNet : GameNetBase
{
    #region 发送命令

    /// <summary>
    /// 请求战斗 pve战斗 c2s
    /// </summary>
    /// <param name="formationSid">所选阵型类型ID</param>
    /// <param name="seceneSid">关卡ID</param>
    /// <param name="callback">回调</param>
    public void PveFight(int formationSid, int seceneSid, CallBack<ErlArray> callback)
    {
        LevelConfig config = ConfigManager.Instance.GetConfigFromDic<LevelConfig>(seceneSid);
        // The level type is set before the request is sent, so it is already in place when the
        // reply or the battle that follows reads it.
        LevelModel.Instance.CurrentLevelType = config.type;
        ErlKVMessage msg = new ErlKVMessage("/game/duplicate_port/fight");
        msg.addValue("sid", new ErlInt(seceneSid));
        msg.addValue("gid", new ErlInt(formationSid));
        Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
        {
            ErlKVMessage recvmsg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(recvmsg);

            // A non-ok reply never reaches the caller's callback; only a "garray_error" status
            // makes FormationManager reload formation formationSid from the server.
            if (state != NetDef.ReceiveFunState.ok)
            {
                ErlType sta = recvmsg.getValue("msg") as ErlType;
                if (sta.getValueString().Equals("garray_error"))
                {
                    FormationManager.Instance.UpdateFormationDataForServer(formationSid);
                }
                return;
            }
            if (callback != null)
            {
                callback(recvmsg.getValue("msg") as ErlArray);
            }
        });
    }


    /// <summary>
    /// 军团玩法
    /// </summary>
    /// <param name="formationSid">所选阵型类型ID</param>
    /// <param name="seceneSid">关卡ID</param>
    /// <param name="callback">回调</param>
    public void SociatyFight(int formationSid, int seceneSid, CallBack<ErlArray> callback)
    {
        LevelConfig config = ConfigManager.Instance.GetConfigFromDic<LevelConfig>(seceneSid);
        LevelModel.Instance.CurrentLevelType = config.type;
        ErlKVMessage msg = new ErlKVMessage("/game/corps/dupicate_fight");
        msg.addValue("sid", new ErlInt(seceneSid));
        msg.addValue("gid", new ErlInt(formationSid));
        Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
        {
            ErlKVMessage recvmsg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(recvmsg);

            // No state check here: the callback runs whenever the reply's msg is an ErlArray, and
            // is skipped silently otherwise.
            if (recvmsg.getValue("msg") is ErlArray && (callback != null))
            {
                callback(recvmsg.getValue("msg") as ErlArray);
            }
        });
    }
    /// <summary>
    /// 战斗结果 c2s
    /// </summary>
    /// <param name="orders">战斗指令</param>
    /// <param name="version">版本</param>
    public void FightResult(ByteBuffer orders, string version, CallBack<object> callBack)
    {
        ErlKVMessage msg = new ErlKVMessage("/game/match_port/result");
        msg.addValue("orders", new ErlByteArray(orders));
        msg.addValue("version", new ErlString(version));
        Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
        {
            ErlKVMessage recvmgs = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(recvmgs);
            if (callBack != null)
            {
                // The callback is typed for object but receives msg through an ErlArray cast, so a
                // non-array msg arrives as null; state is not checked.
                callBack(recvmgs.getValue("msg") as ErlArray);
            }
        });
    }
    #endregion

    #region 事件监听
    public void AddDebugFightListen()
    {
        GlobalNet.addEvent("auto_fight", new CallBack<ErlKVMessage>(msg =>
        {
            GameUtils.PrintCmdInfo(msg, "auto_fight", UnityEngine.Color.red);
            ErlArray arr = msg.getValue("msg") as ErlArray;
            ByteBuffer orders = ((ErlByteArray)msg.getValue("orders")).Value;

            // The custom loading image is set just for this loading screen and cleared inside its
            // callback, so later loads use the default again.
            LoadingController.LoadingImage = "Textures/loadingbg";
            YKApplication.Instance.GetManager<StageManager>().CurrentStage.ShowLoading(new CallBack(() =>
            {
                LoadingController.LoadingImage = "";
                SGGame.BattleDataErlArray = arr;
                // orders holds a short count followed by that many strings, read in sequence; a
                // count of 2 means two readString calls. The buffer is only consumed here, after
                // loading has started.
                int count = orders.readShort();
                List<string> cmds = new List<string>();
                for (int i = 0; i < count; i++)
                {
                    cmds.Add(orders.readString());
                }
                SGGame.BattleDebugCmd = cmds;
                // Battle data and debug commands are stored on SGGame first, so they are in place
                // when the battle page opens.
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.TS_BattlePage);
            }), 0, eSceneType.PVE);
        }));
    }
    #endregion
}
