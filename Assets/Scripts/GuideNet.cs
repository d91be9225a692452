/*
 * Sends the newbie-guide requests: SetStep saves a guide id, GetStep reads the saved step into the
 * player model, and GetGuideAward claims the guide reward. The two reading calls keep their
 * callback in a field and reply through named handlers. A second call made before the first reply
 * therefore replaces the callback that the first reply will use.
 */
using System.Collections.Generic;
using Youkia;
using YoukiaCore;

public class GuideNet : GameNetBase
{
    /// <summary>
    /// Stored by GetStep and invoked by OnGetStepCallBack without a null check.
    /// </summary>
    CallBack callBack0;
    CallBack<List<AwardData>> callBack1;
	public void SetStep( long id )
	{
        ErlKVMessage msg = new ErlKVMessage("/game/drama/set_newbie_guide");
        msg.addValue("save", new ErlString(id.ToString()));
        Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) => 
        {
            ErlKVMessage kvmsg = obj as ErlKVMessage;
            // Only failures are handled here. If the error text equals the relogin marker, the
            // game reconnects; a successful reply is ignored.
            if (state != NetDef.ReceiveFunState.ok)
            {
                ErlType msgBack = kvmsg.getValue("msg") as ErlType;
                if (msgBack.getValueString().Equals(CommonModel.NET_ERROR_TIP_NEED_RELOGIN))
                {
                    Main.Inst.ReConnect();
                }
            }
		});
	}
    public void GetStep(YoukiaCore.CallBack callBack)
	{
        ErlKVMessage msg = new ErlKVMessage("/game/drama/get_newbie_guide");
        Access(msg, OnGetStepCallBack);
        callBack0 = callBack;
	}

    private void OnGetStepCallBack(Connect c, object obj, NetDef.ReceiveFunState state) 
    {
        if (state != NetDef.ReceiveFunState.ok)
        {
            return;
        }
        ErlKVMessage kvmsg = obj as ErlKVMessage;
        if (kvmsg != null && kvmsg.getValue("msg") is ErlArray)
        {
            ErlArray array = kvmsg.getValue("msg") as ErlArray;
            // The first array element is parsed as the step. An empty array or unparsable text
            // keeps the previous guideStep but still invokes the callback. A failed state or a
            // non-array reply skips the callback entirely.
            if (array.Value.Length > 0)
            {
                long guideId = 0;
                if(long.TryParse(array.Value[0].getValueString(),out guideId))
                {
                    PlayerModel.Inst.guideStep = guideId;
                }
            }
            callBack0();
        }
    }
    /// <summary>
    /// 拿取新手奖励
    /// </summary>
    public void GetGuideAward(CallBack<List<AwardData>> callback)
    {
        ErlKVMessage msg = new ErlKVMessage("/game/drama/get_award");
        Access(msg, OnGuideAward);
        callBack1 = callback;
      
    }
    /// <summary>
    /// 拿取新手奖励 返回
    /// </summary>
    private void OnGuideAward(Connect c, object obj, NetDef.ReceiveFunState state) 
    {
        // A failed request reports null, the same value as a reply that holds no awards.
        if (state != NetDef.ReceiveFunState.ok)
        {
            if (callBack1 != null)
            {
                callBack1(null);
            }
            return;
        }
        ErlKVMessage kvmsg = obj as ErlKVMessage;
        GameUtils.PrintCmdInfo(kvmsg);
        if (kvmsg != null && kvmsg.getValue("msg") is ErlArray)
        {
            ErlArray array = kvmsg.getValue("msg") as ErlArray;

            List<AwardData> awardData = PlayerModel.Inst.ParseAward(array, 2);
            // An empty award list is passed on as null rather than as an empty list.
            if (awardData.Count > 0)
            {
                callBack1(awardData);
            }
            else
            {
                callBack1(null);
            }
        }

    }
}
