/*
 * Sends ranking queries. GetRankListData fetches ranks of one type from _StartIndex to _EndIndex,
 * and SearchSociatyRank searches the corps ranking by name. Both pass the reply's "msg" array to
 * the callback only on an ok state; any other state gives no callback.
 */
using Youkia;
using YoukiaCore;
using YoukiaUnity.App;

public class RankNet : GameNetBase
{
	public void GetRankListData( int _Type , int _StartIndex , int _EndIndex , YoukiaCore.CallBack<ErlArray> _CallBack )
	{
		ErlKVMessage msg = new ErlKVMessage("/game/rank/get_rank");
		
		// The type and both indices are sent as given, with no range check here.
		msg.addValue( "type" , new ErlInt(_Type));
		msg.addValue( "start_rank" , new ErlInt(_StartIndex));
		msg.addValue( "end_rank" , new ErlInt(_EndIndex));
		
		Access(msg, (Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState) => {
			   
			if(NetDef.ReceiveFunState.ok != _ReceiveState){
				return ;
			}
			
			ErlKVMessage returnMessage = _ReturnMessage as ErlKVMessage;

			ErlArray arr = returnMessage.getValue("msg") as ErlArray;
			GameUtils.PrintCmdInfo( returnMessage );

			if ( null != _CallBack )
				_CallBack(arr);
		}
		);
	}
    /// <summary>
    /// 搜索帮派排行榜.
    /// </summary>
    public void SearchSociatyRank(string name,CallBack<ErlArray> callback)
    {
        ErlKVMessage msg = new ErlKVMessage("/game/corps/search_rank");
        msg.addValue("name",new ErlString(name));
        Access(msg, (Connect c, object kvmsg, NetDef.ReceiveFunState state) =>
        {
            // Failures return without calling back, so a caller waiting on the callback gets no
            // signal.
            if(state != NetDef.ReceiveFunState.ok)
            {
                return ;
            }
            ErlKVMessage returnMessage = kvmsg as ErlKVMessage;
            
            ErlArray arr = returnMessage.getValue("msg") as ErlArray;
            GameUtils.PrintCmdInfo( returnMessage );
            if(callback != null)
            {
                callback(arr);
            }
        });
    }
}
