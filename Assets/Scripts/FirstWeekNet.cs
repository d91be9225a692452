/*
 * Wraps the first-week activity's task requests. Each public method builds a key-value message on
 * a fixed route and sends it through Access. On an ok reply it reads the "msg" array, logs it and
 * passes it on; any other state drops both the reply and the callback. GetInfo loads the activity
 * model, GetAward shows the award window, and SetFinish and SetProgress forward the array to the
 * caller. TaskChangeForServer subscribes to pushed "task" updates.
 */
using System.Collections.Generic;
using Youkia;
using YoukiaCore;

public class FirstWeekNet : GameNetBase
{	
	public void GetInfo( YoukiaCore.CallBack<ErlArray> callBack = null )
	{
		ErlKVMessage msg = new ErlKVMessage("/game/task/get_tasks");
		
		Access(msg, (Connect connect, object kvmsg, NetDef.ReceiveFunState state) => {
			
			if(NetDef.ReceiveFunState.ok != state){
				return ;
			}
			
			ErlKVMessage returnMessage = kvmsg as ErlKVMessage;
			ErlArray arr = returnMessage.getValue("msg") as ErlArray;
			GameUtils.PrintCmdInfo( returnMessage );
			
			// The model is filled before the callback runs, so callers can read the new data
			// inside it.
			FirstWeekActivityModel.Inst.InitData( arr );
			// 回调函数
			if ( null != callBack )
				callBack(arr);
		});
	}
	
	/// <summary>
	/// 领取任务奖励
	/// </summary>
	public void GetAward( int sid , YoukiaCore.CallBack callBack )
	{
		ErlKVMessage msg = new ErlKVMessage("/game/task/complete");
		msg.addValue( "sid" , new ErlInt(sid));
		
		Access(msg, (Connect connect, object kvmsg, NetDef.ReceiveFunState state) => {
			
			if(NetDef.ReceiveFunState.ok != state){
				return ;
			}
			
			ErlKVMessage returnMessage = kvmsg as ErlKVMessage;
			ErlArray arr = returnMessage.getValue("msg") as ErlArray;
			
			GameUtils.PrintCmdInfo( returnMessage );
			
			// The reply array is turned into award data, and the award window is shown before the
			// caller's callback runs.
			List<AwardData> list = PlayerModel.Inst.ParseAward( arr , 2 );
			GetAwardManager.Instance.ShowGetAwardWindow(list);
			
			if ( null != callBack )
				callBack();
		});
		
	}

	public void SetFinish(List<long> taskSidList , YoukiaCore.CallBack<ErlArray> callBack)
	{
		// An empty list sends no request and never calls back.
		if ( taskSidList.Count <= 0 )
			return;
		
		string sidStr = IdListToStr( taskSidList );
		ErlKVMessage msg = new ErlKVMessage("/game/task/update");
		msg.addValue( "sids" , new ErlString(sidStr));	
		
		Access(msg, (Connect connect, object kvmsg, NetDef.ReceiveFunState state) => {
			
			if(NetDef.ReceiveFunState.ok != state){
				return ;
			}
			
			ErlKVMessage returnMessage = kvmsg as ErlKVMessage;
			ErlArray arr = returnMessage.getValue("msg") as ErlArray;
			
			GameUtils.PrintCmdInfo( returnMessage );
			
			if ( null != callBack )
				callBack(arr);
		});
	}

	public void SetProgress( List<long> _dataList , YoukiaCore.CallBack<ErlArray> callBack )
	{
		// The list is read as pairs, matching the sid_step key. An empty or odd-length list is
		// dropped without a request or a callback; for example, [101, 3, 102, 5] is sent as
		// "101,3,102,5".
		if ( _dataList.Count <= 0 || _dataList.Count % 2 != 0 )
			return;
		
		string idStr = IdListToStr( _dataList );
		ErlKVMessage msg = new ErlKVMessage("/game/task/set_step");
		msg.addValue( "sid_step" , new ErlString(idStr));	
		
		Access(msg, (Connect connect, object kvmsg, NetDef.ReceiveFunState state) => {
			
			if(NetDef.ReceiveFunState.ok != state){
				return ;
			}
			
			ErlKVMessage returnMessage = kvmsg as ErlKVMessage;
			ErlArray arr = returnMessage.getValue("msg") as ErlArray;
			GameUtils.PrintCmdInfo( returnMessage );
			if ( null != callBack )
				callBack(arr);
		});
	}

	public void TaskChangeForServer()
	{
		// Each call adds another handler. A push without a "msg" array is ignored.
		GlobalNet.addEvent( "task" , (ErlKVMessage msg) => 
		{
			GameUtils.PrintCmdInfo( msg , "task" );
			ErlArray array = msg.getValue( "msg" ) as ErlArray;
			if ( null == array )
				return;
			FirstWeekActivityModel.Inst.UpdateProgressForServer( array );
		});
	}
	// 转化字符
	private string IdListToStr( List<long> idList )
	{
		// Joins the ids with commas and no trailing separator: [7, 8, 9] gives "7,8,9", and an
		// empty list gives "".
		string str = "";
		for ( int i = 0 ; i < idList.Count ; i++ )
		{
			str += idList[i].ToString();
			if ( i != idList.Count-1 )
				str += ",";
		}
		return str;
	}
}
