/*
 * Requests the online-time gift. GetOnlineGift claims it and GetOnlineGiftInfo only reads its
 * state; both push the returned time and gift state into the online gift model before calling
 * back. The isOnGetGift flag ignores a second claim while one is waiting for its reply.
 */
using Youkia;
using YoukiaCore;
using YoukiaUnity.App;

public class OnlineGiftNet : GameNetBase
{
	private bool isOnGetGift = false;
	public void GetOnlineGift(YoukiaCore.CallBack callback = null)
	{
		if(isOnGetGift)
			return;

		ErlKVMessage msg = new ErlKVMessage("/game/online_award/award");
		
		isOnGetGift = true;
		Access(msg, (Connect c, object kvmsg, NetDef.ReceiveFunState state) =>
		        {
					// Cleared on every reply, ok or not, so a failed claim can be retried.
					isOnGetGift = false;
			if(NetDef.ReceiveFunState.ok != state){
				// A tip-words error triggers a fresh info request to resync the model. Other
				// failures just return.
				if(state == NetDef.ReceiveFunState.TIP_WORDS_ERROR)
				{
					GetOnlineGiftInfo();
				}
				return ;
			}

			ErlKVMessage returnMessage = kvmsg as ErlKVMessage;
			GameUtils.PrintCmdInfo( returnMessage );

			ErlArray arr = returnMessage.getValue("msg") as ErlArray;
			// In the claim reply, the [time, state] pair is the first element and the award list
			// is the second. The info reply is the flat pair itself.
			long time = GameUtils.Str2Long(((ErlArray)arr.Value[0]).Value[0].getValueString());
			int giftState = GameUtils.Str2Int(((ErlArray)arr.Value[0]).Value[1].getValueString());

			OnlineGiftModel.Inst.InitGift(time, giftState);
			System.Collections.Generic.List<AwardData> datas = PlayerModel.Inst.ParseAward(arr.Value[1] as ErlArray, 2);
			
			GetAwardManager.Instance.ShowGetAwardWindow(datas);
			
		    if (callback != null) {
				callback();
			}
		});
	}

	public void GetOnlineGiftInfo(YoukiaCore.CallBack callback = null)
	{
		ErlKVMessage msg = new ErlKVMessage("/game/online_award/get");
		
		Access(msg, (Connect c, object kvmsg, NetDef.ReceiveFunState state) =>
		       {
			if(NetDef.ReceiveFunState.ok != state){
				return ;
			}
			
			ErlKVMessage returnMessage = kvmsg as ErlKVMessage;
			GameUtils.PrintCmdInfo( returnMessage );
			ErlArray arr = returnMessage.getValue("msg") as ErlArray;
			long time = GameUtils.Str2Long(arr.Value[0].getValueString());
			int giftState = GameUtils.Str2Int(arr.Value[1].getValueString());
			
			OnlineGiftModel.Inst.InitGift(time, giftState);
			if (callback != null) {
				callback();
			}
		});
	}
	
}
