/*
 * Sends the client's duplicate (level) requests to the server and handles the replies. Each public
 * method builds an ErlKVMessage for one "/game/duplicate_port/..." route, adds integer parameters
 * and passes it to the inherited Access with a nonblocking reply lambda. A reply whose state is
 * not ok is dropped, and the caller's callback is not invoked. Some replies are parsed into
 * LevelModel.Instance; others pass the raw "msg" array or a derived int to the caller.
 * GetWillChallengeInfo looks up entries in LevelModel.Instance.LevelDic, so that dictionary must
 * already hold the purgatory entries when its reply arrives.
 */
using YoukiaCore;
using UnityEngine;


public class LevelNet : GameNetBase
{

    /// <summary>
    /// 客户端：获取各类副本初始化信息（进入副本界面时调用）　（Init！！！！）
    /// 从服务器获取各类副本的充值信息【一般、精英、炼狱】
    /// </summary>
    public void GetDuplicateInfo(CallBack callback )
    {
        ErlKVMessage msg = new ErlKVMessage("/game/duplicate_port/get_duplicate_info");
        Access(msg, (c, obj, state) =>
        {
            // A failed reply returns here, so the model is left as it was and the callback never
            // fires.
            if (state != NetDef.ReceiveFunState.ok) return;
            ErlKVMessage m = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(m);
            ErlArray arr = m.getValue("msg") as ErlArray;

            // LevelModel parses the array before the callback runs, so listeners see the updated
            // model.
            LevelModel.Instance.GetInfoFromServer(arr);
            if (callback != null) callback();
            return;
        }, NetDef.SendType.nonblock);
    }

    //根据关卡id获取对应的等级数据
    private LevelItemData GetLevelData(int pointid)
    {
        LevelItemData data = null;
        // Only the purgatory list is searched, in a linear scan with no break. If two entries
        // share an id the last one wins, and null comes back when none matches.
        for (int j = 0; j < LevelModel.Instance.LevelDic[LevelDifficultyType.purgatory].Count; j++)
        {
            if (pointid == LevelModel.Instance.LevelDic[LevelDifficultyType.purgatory][j].config.id)
            {
                data = LevelModel.Instance.LevelDic[LevelDifficultyType.purgatory][j];
            }
        }

        return data;
    }
    /// <summary>
    /// 客户端：名城关卡,每天指定时间从服务器获取的名城id(onLogin)
    /// </summary>
    public void GetWillChallengeInfo(CallBack callback = null)
    {
        // Declared outside the lambda and captured by it, then reassigned for each element of the
        // reply.
        LevelItemData data = null;
        ErlKVMessage msg = new ErlKVMessage("/game/duplicate_port/get_famous_duplicate_info");
        Access(msg, (c, obj, state) =>
        {
            if (state != NetDef.ReceiveFunState.ok) return;
            ErlKVMessage m = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(m);
            ErlArray arr = m.getValue("msg") as ErlArray;
            int pointid = 0;
            // Each element is an array [pointId, index, changeHeroTimes] parsed with int.Parse, so
            // a non-numeric value throws.
            for (int i = 0; i < arr.Value.Length; i++)
            {
                ErlArray bodyarr = (ErlArray)arr.Value[i];
                pointid = int.Parse(bodyarr.Value[0].getValueString());
                data = GetLevelData(pointid);

                // The server's index is 1-based and is stored 0-based: a 3 from the server becomes
                // 2.
                data.indexPoint = int.Parse(bodyarr.Value[1].getValueString())-1;
                data.ChangeHeroTimes = int.Parse(bodyarr.Value[2].getValueString());
            }
            if(callback !=null)
            callback();
        }, NetDef.SendType.nonblock);
    }
    public void GetChangeHeroInfo(int levelId, CallBack<int> callBack = null)
    {
        ErlKVMessage msg = new ErlKVMessage("/game/duplicate_port/famous_duplicate_change_card");
        // The level id is sent under the key "sid", as in Sweep and ResetNum.
        msg.addValue("sid", new ErlInt(levelId));
        Access(msg, (c, obj, state) =>
        {
            if (state != NetDef.ReceiveFunState.ok) return;
            ErlKVMessage m = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(m);
            ErlInt arr = m.getValue("msg") as ErlInt;
            // The reply has the same 1-based to 0-based shift: a server value of 1 reaches the
            // callback as 0.
            int num = int.Parse(arr.getValueString()) - 1;
            if(callBack !=null)
            {
                callBack(num);
            }
        }, NetDef.SendType.nonblock);
    }
    /// <summary>
    /// 客户端：获取星级奖励信息
    /// </summary>
    public void GetStarAward(CallBack callBack = null)
    {
        ErlKVMessage msg = new ErlKVMessage("/game/duplicate_port/get_star_award");
        Access(msg, (c, obj, state) =>
        {
            ErlKVMessage m = obj as ErlKVMessage;
            // The message is cast before the state check but is only read on success.
            if (state != NetDef.ReceiveFunState.ok) return;
            ErlArray arr = m.getValue("msg") as ErlArray;
            LevelModel.Instance.PraseStarAwardInfo(arr);
            if (callBack != null) callBack();
            return;
        }, NetDef.SendType.nonblock);
    }
    public void StarAward(int chapterId, int index, CallBack<object> callBack)
    {
        ErlKVMessage msg = new ErlKVMessage("/game/duplicate_port/star_award");
        msg.addValue("chapter", new ErlInt(chapterId));
        msg.addValue("index", new ErlInt(index));
        Access(msg, (c, obj, state) =>
        {
            ErlKVMessage m = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(m);
            if (state != NetDef.ReceiveFunState.ok) return;
            // Only an array reply is forwarded. A string reply, or a null callback, skips the
            // call.
            if (!(m.getValue("msg") is ErlString) && m.getValue("msg") is ErlArray && callBack != null)
            {
                callBack(m.getValue("msg") as ErlArray);
            }
        }, NetDef.SendType.nonblock);
    }
    /// <summary>
    /// 扫荡关卡
    /// </summary>
    public void Sweep(int levelId, int gid, int number, CallBack<object> callBack)
    {
        ErlKVMessage msg = new ErlKVMessage("/game/duplicate_port/sweep");
        msg.addValue("sid", new ErlInt(levelId));
        msg.addValue("gid", new ErlInt(gid));
        // The three integers are sent exactly as given and are not checked here.
        msg.addValue("number", new ErlInt(number));
        Access(msg, (c, obj, state) =>
        {
            ErlKVMessage m = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(m);
            if (state != NetDef.ReceiveFunState.ok) return;
            // The callback receives the raw array; a non-array reply produces no callback.
            if (m.getValue("msg") is ErlArray && callBack != null)
            {
                callBack(m.getValue("msg") as ErlArray);
            }
            return;
        }, NetDef.SendType.nonblock);
    }

    /// <summary>
    /// 积分兑换挑战次数
    /// </summary>
    public void ResetNum(int levelId, CallBack callBack)
    {
        ErlKVMessage msg = new ErlKVMessage("/game/duplicate_port/reset_num");
        msg.addValue("sid", new ErlInt(levelId));

        Access(msg, (c, obj, state) =>
        {
            ErlKVMessage m = obj as ErlKVMessage;
            if (state != NetDef.ReceiveFunState.ok) return;
            // Success is judged by the reply state alone, and the reply body is never read.
            if (callBack != null)
            {
                callBack();
            }
        }, NetDef.SendType.nonblock);
    }
}
