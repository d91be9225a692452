/*
 * Singleton model for the limited-time push gift. It holds one LimitTimeHelpGiftData that server
 * pushes fill through InitData, GetPushGiftData and PushGiftActiveNextItem. It matches that data's
 * good IDs against the SDK goods list gathered by SendGetSdkGoodList. The red point rises when the
 * shown gift count grows and clears when the panel opens; opening the panel also records the
 * viewing day that CheckTodayHasWatch reads.
 */
using System.Collections.Generic;
using YoukiaUnity.App;
using YoukiaUnity;
using YoukiaCore;

public class LimitTimeGiftHelpModel : LimitTimeGiftModelBase
{

    private static LimitTimeGiftHelpModel m_Instance;

    public static LimitTimeGiftHelpModel Instance
    {
        get
        {
            if ( m_Instance == null )
            {
                m_Instance = new LimitTimeGiftHelpModel( );
            }
            return m_Instance;
        }
    }
    private LimitTimeHelpGiftData m_data = new LimitTimeHelpGiftData();

    public LimitTimeHelpGiftData Data
    {
        get { return m_data; }
        set
        {
            m_data = value;
        }
    }

    public string ActivityID
    {
        get { return m_data.ActivityID; }
    }

    public Json_Goods Good
    {
        get
        {
            // The outer loop follows the server's ID order, so the first ID with a matching SDK
            // good wins. When nothing matches, including before the SDK list has arrived, the miss
            // is logged and null is returned.
            for (int i = 0; i < m_data.GoodIDList.Count; i++)
            {
                for (int j = 0; j < nGoodList.Count; j++)
                {
                    if (nGoodList[j].ID == m_data.GoodIDList[i])
                    {
                        return nGoodList[j];
                    }
                }
            }
            Log.Debug("limittimehelpgiftmodel goodlist is error");
            return null;
        }
    }

    public int NeedMoney()
    {
        return Data.NeenMoney;
    }

    public bool IsOpen()
    {
        // Closed when the server state is off or the end time is already behind the current
        // seconds. The end second itself still counts as open.
        if( !m_data.State ) return false;

        if (m_data.EndTime < YoukiaCore.TimeKit.GetSecondTime())
        {
            return false;
        }
        return true;
    }

    public void InitData(ErlArray _erl)
    {
        m_data.Init(_erl);
    }

    public void GetPushGiftData(ErlArray _erl)
    {
        m_data.GetPushGiftData(_erl);
    }

    public void PushGiftActiveNextItem(ErlArray _erl)
    {
        m_data.PushGiftActiveNextItem(_erl);
    }

    public override void SendGetSdkGoodList()
    {
        // The listener is added before the SDK request so the reply cannot arrive unheard.
        // OnReceiveSdkGoodList removes it again, so each listen handles one reply.
        Main.Inst.GlobalEvent.AddEvent(eSDKEvent.GetLimitTimeHelpGoodsSuccess, OnReceiveSdkGoodList, false);
        SDKHandler.inst.SendSDKMsg( "getGoodsList_pro" );
    }

    public override void OnReceiveSdkGoodList(params object[] args)
    {
        List<Json_Goods> goodsList = args[0] as List<Json_Goods>;
        for (int i = 0; i < goodsList.Count; i++)
        {
            // Goods whose ID IsExist already reports are skipped.
            if (!IsExist(goodsList[i].ID))
            {
                nGoodList.Add(goodsList[i]);
            }
        }
        Main.Inst.GlobalEvent.RemoveEvent(eSDKEvent.GetLimitTimeHelpGoodsSuccess, OnReceiveSdkGoodList);
    }

    public override void OpenPanel()
    {
        PlayerPrefsManager.Instance.SetLimitTimeHelpGiftWatchDay( );
        ShowWindowManager.Instance.OpenUI( Def.eWindowType.LimitTimeGiftView );
        NeedShowRedPoint = false;
        YKApplication.Instance.GlobalEvent.DispatchEvent( eNameUI.LimitTimeGift_Update );
    }

    public override void UpdateCurGiftNum( int num, bool updateRedpoint = true )
    {
        // Only an increase counts: with 2 shown, a value of 3 raises the count and the red point,
        // while 2 or less does nothing.
        if ( num > NCurShowGiftNum )
        {
            NCurShowGiftNum = num;
            NeedShowRedPoint = true;
            YKApplication.Instance.GlobalEvent.DispatchEvent( eNameUI.LimitTimeGift_Update );
        }
    }


    public bool CheckTodayHasWatch( )
    {
        //上一次打开的日期
        int lastOpenDay = PlayerPrefsManager.Instance.GetLimitTimeHelpGiftWatchDay( );
        int callApartDay = CommonModel.Inst.GetOpenServerPassDay( );
        // Counts as seen when the stored day is at least the current open-server day. A stored 5
        // with a current day of 5 gives true; a current day of 6 gives false.
        return callApartDay <= lastOpenDay;
    }
}
