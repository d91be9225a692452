/*
 * Network calls for the push gift. GetPushGiftActive sends a blocking claim request with the item
 * id and passes the reply to the model. RegistActivityBroadcast subscribes to two server pushes.
 * 'push_gift_active' fills the model through InitData and raises the open event.
 * 'push_gift_active_award' moves the model to the next item and raises the bought event.
 */
using System;

using YoukiaCore;
using YoukiaUnity;
using YoukiaUnity.Console;

public class LimitTimeHelpGiftNet : GameNetBase
{
    //-----------获取推送
    public void GetPushGiftActive( String id, EventCallBack callBack )
    {
        ErlKVMessage erl = new ErlKVMessage( "/game/push_gift_active_port/get_push_gift_active_award" );
        erl.addValue( "item_id", new ErlString( id ) );

        Access( erl, delegate( Connect connect, Object kvmsg, NetDef.ReceiveFunState state ) {
            // On any non-ok state the model is not updated and the callback does not run.
            if ( state != NetDef.ReceiveFunState.ok ) return;

            ErlKVMessage msg = kvmsg as ErlKVMessage;
            ErlArray MsgArray = msg.getValue( "msg" ) as ErlArray;

            GameUtils.PrintCmdInfo( msg );
            LimitTimeGiftHelpModel.Instance.GetPushGiftData( MsgArray );
            if ( callBack != null ) callBack( );
        }, NetDef.SendType.block );
    }

    public void RegistActivityBroadcast( )
    {
        //领取成功后，推送下一个推送礼包
        PushGiftActiveAward( );
        //开启活动，推送第一个礼包
        PushGiftActive( );
    }

    //领取后得到下一个推送商品的信息
    public void PushGiftActiveAward( )
    {
        // The award push reuses the same parser as the claim reply and also shows the awards it
        // carries.
        GlobalNet.addEvent( "push_gift_active_award", delegate( ErlKVMessage _msg )
        {
            ErlKVMessage msg = _msg;
            ErlArray array = msg.getValue( "msg" ) as ErlArray;
            GameUtils.PrintCmdInfo( msg );
            LimitTimeGiftHelpModel.Instance.PushGiftActiveNextItem( array );

            Main.Inst.GlobalEvent.DispatchEvent( eName.BuyLimitTimeHelpGiftSucceed );
        } );
    }

    //开启活动后推送得信息
    public void PushGiftActive( )
    {
        GlobalNet.addEvent( "push_gift_active", delegate( ErlKVMessage _msg )
        {
            ErlKVMessage msg = _msg;
            ErlArray array = msg.getValue( "msg" ) as ErlArray;

            GameUtils.PrintCmdInfo( msg );
            LimitTimeGiftHelpModel.Instance.InitData( array );

            Main.Inst.GlobalEvent.DispatchEvent( eName.BuyLimitTimeHelpGiftOpen );
        } );
    }
}
