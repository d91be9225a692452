/*
 * Holds the client-side state of the capital battle for one city and its exchange shop, and offers
 * queries, UI openers and server handlers around it. A lazily created singleton loads the battle
 * and shop configs and the city sid once, and Dispose drops it so the next access rebuilds it.
 * Server data arrives through SendGetImperialCapitalInfo, UpdateImperialCapitailFightInfo and
 * UpdateImperialCapitalOwnerName. These overwrite the shared state, end time and occupier fields,
 * which the time and status queries compare with the current Unix time. Shop exchanges check that
 * state and the player's currency before the buy popup, and setting a red-point flag raises a
 * global event.
 */
using System.Collections.Generic;

using YoukiaCore;
using YoukiaUnity;
using YoukiaUnity.App;
using YoukiaUnity.Event;
using YoukiaUnity.Console;

/// <summary>
/// 京都战模型
/// </summary>
public class ImperialCapitalModel : ModelBase
{
    //------------属性---------
    private static ImperialCapitalModel m_Instance;
    /// <summary>
    /// Created on first read. After Dispose clears it, the next read builds a new model, which
    /// reloads both configs and the city sid.
    /// </summary>
    public static ImperialCapitalModel Instance
    {
        get
        {
            if ( m_Instance == null )
            {
                m_Instance = new ImperialCapitalModel( );
            }
            return m_Instance;
        }
    }

    //------------数据-----------
    //京都战配置信息
    private ImperialCapitalConfig m_nFightConfig;
    //城主状态
    private ImperialCapitalCityState m_nCityState;
    //状态结束时间
    private long m_nStateEndTime;
    //当前占领国家名
    private string m_nOccupyUnionName = "";
    //当前占领国家国家
    private PlayerCountry m_nOccupyUnionCountry;
    //当前京都战城的sid
    private long m_nImperialCapitalSid;

    //------------商店配置---------------
    private ImperialCapitalShopConfig m_nShopConfig;

    //是否显示京都战和商店的红点
    private bool m_bShowRedPoint_Shop;
    /// <summary>
    /// Both red-point flags start false. They change only through SetRedPoint_Fight and
    /// SetRedPoint_Shop, which also broadcast the change.
    /// </summary>
    private bool m_bShowRedPoint_Fight;


    //------------构造---------
    public ImperialCapitalModel( )
    {
        //京都战配置
        this.m_nFightConfig = ConfigManager.Instance.GetConfigFromDic<ImperialCapitalConfig>( 1, null );
        //京都战商店配置
        this.m_nShopConfig = ConfigManager.Instance.GetConfigFromDic<ImperialCapitalShopConfig>( 1, null );
        //城主的相关信息
        MonarchConfig config = MonarchModel.Instance.GetMonarchConfig( PlayerCountry.QunXiong );
        // The capital's sid is the city in the QunXiong monarch config. CheckIsImperialCapital
        // compares against this cached value, while GetImperialCapitalData looks the same config
        // up again.
        m_nImperialCapitalSid = config.city;
    }


    //------------清理---------
    public override void Dispose( )
    {
        base.Dispose( );
        // Clearing the static reference makes Instance create a fresh model instead of returning
        // this disposed one.
        m_Instance = null;
    }


    //---------功能公用--------
    /// <summary>
    /// 检测是否开启京都战
    /// </summary>
    /// <returns></returns>
    public bool CheckImperialCapitalFightIsOpen( )
    {
        // Open means the Fighing or Upgrading state with its end time not yet passed. The end
        // second itself still counts: with an end time of 1000, a check at 1000 returns true and a
        // check at 1001 returns false.
        if ( m_nCityState == ImperialCapitalCityState.Fighing && m_nStateEndTime >= TimeKit.GetNowUnixTime( ) )
            return true;

        if ( m_nCityState == ImperialCapitalCityState.Upgrading && m_nStateEndTime >= TimeKit.GetNowUnixTime( ) )
            return true;

        return false;
    }

    /// <summary>
    /// 打开京都战界面
    /// </summary>
    public void OpenImperialCapitalFightView( )
    {
        //确认请求过国家数据
        MonarchModel.Instance.ConfirmHasGetPolicyData( new CallBack( ( ) =>
        {
            // The window opens only inside the callback, after MonarchModel confirms that its
            // policy data has been fetched.
            ShowWindowManager.Instance.OpenUI( Def.eWindowType.ImperialCapitalView );
        } ) );
    }

    /// <summary>
    /// 显示京都战商店
    /// </summary>
    public void OpenImperialCapitalShopView( )
    {
        ShowWindowManager.Instance.OpenUI( Def.eWindowType.ImperialCapitalShopWindow );
    }



    //--------------------------服务器事件-------------------
    #region 京都战

    //发送获取京都战信息
    public void SendGetImperialCapitalInfo( CallBack back )
    {
        // An empty reply leaves the stored state untouched but still runs the callback, so callers
        // continue either way. Otherwise only the first element of the reply is parsed.
        GameNetBase.getNet<ImperialCapitalNet>( ).SendGetImperialCapitalInfo( new CallBack<ErlArray>( ( array ) => 
        {
            if ( array.Value.Length == 0 )
            {
                if ( back != null )
                    back( );
                return;
            }

            //解析
            ErlArray message = array.Value[0] as ErlArray;
            InitImperialCapitailFightInfo( message );

            if ( back != null )
                back( );
        } ) );
    }

    //初始京都战信息
    void InitImperialCapitailFightInfo( ErlArray array )
    {
        // Expects, in order: city sid, state end time, occupier name, state code and occupier
        // country. Each is read as a string and then converted.
        int index = 0;
        long js_sid = GameUtils.Str2Long( array.Value[index++].getValueString( ) );
        long end_time = GameUtils.Str2Long( array.Value[index++].getValueString( ) );
        string name = array.Value[index++].getValueString( );
        int state = GameUtils.Str2Int( array.Value[index++].getValueString( ) );
        m_nOccupyUnionCountry = ( PlayerCountry )GameUtils.Str2Int( array.Value[index++].getValueString( ) );

        m_nStateEndTime = end_time;
        m_nOccupyUnionName = name;
        m_nCityState = ( ImperialCapitalCityState )state;
    }

    //更新京都战状态
    public void UpdateImperialCapitailFightInfo( ErlArray array )
    {
        // The push layout differs from the initial reply: the state comes before the name, and no
        // country is sent, so the stored country is kept.
        int index = 0;
        long js_sid = GameUtils.Str2Long( array.Value[index++].getValueString( ) );
        long end_time = GameUtils.Str2Long( array.Value[index++].getValueString( ) );
        int state = GameUtils.Str2Int( array.Value[index++].getValueString( ) );
        string name = array.Value[index++].getValueString( );

        m_nStateEndTime = end_time;
        m_nCityState = ( ImperialCapitalCityState )state;

        // The name is applied only when the new state is Fighing, and then both red points are
        // raised. Other states change only the end time and state, but the update event below
        // fires in every case.
        if ( m_nCityState == ImperialCapitalCityState.Fighing )
        {
            m_nOccupyUnionName = name;

            SetRedPoint_Fight( true );
            SetRedPoint_Shop( true );
        }

        //更新界面
        Main.Inst.GlobalEvent.DispatchEvent( eName.ImperialCapitalFight_Update );
    }

    //检测是否是京都战
    public bool CheckIsImperialCapital( long sid )
    {
        return m_nImperialCapitalSid == sid;
    }

    public void UpdateImperialCapitalOwnerName( string unionName, PlayerCountry country )
    {
        // Ownership changes are taken only while the stored state is Fighing, whatever the end
        // time. Otherwise the call is ignored and no update event fires.
        if ( m_nCityState == ImperialCapitalCityState.Fighing )
        {
            if ( SociatySystemModel.Inst.HasSociaty( ) )
            {
                string sociatyName = SociatySystemModel.Inst.MySociatyData.Name;
                // This comparison runs before the name is overwritten below, so the fight red
                // point lights when the player's guild either loses or gains the city.
                if (( m_nOccupyUnionName == sociatyName ) || ( unionName == sociatyName ))
                {
                    SetRedPoint_Fight( true );
                }
            }
            m_nOccupyUnionName = unionName;
            m_nOccupyUnionCountry = country;

            //更新界面
            Main.Inst.GlobalEvent.DispatchEvent( eName.ImperialCapitalFight_Update );
        }
    }

    //获取京都战数据
    public MiniMapTownData GetImperialCapitalData( )
    {
        //京都战就是帝都
        MonarchConfig config = MonarchModel.Instance.GetMonarchConfig( PlayerCountry.QunXiong );
        MiniMapTownData town = MapTownModel.Inst.GetTownData( config.city );
        return town;
    }

    //获取京都战占领方
    public string GetImperialCapitalOccupyUnionName( )
    {
        return m_nOccupyUnionName;
    }

    public PlayerCountry GetImperialCapitalOccupyUnionCountry( )
    {
        return m_nOccupyUnionCountry;
    }

    //检测京都战是否是战斗状态
    public bool CheckImperialCapitalIsFighting( )
    {
        if ( m_nCityState == ImperialCapitalCityState.Fighing && m_nStateEndTime >= TimeKit.GetNowUnixTime( ) )
            return true;
        return false;
    }

    //获取京都战剩余战斗时间
    public long GetImperialCapitalRemainFightingTime( )
    {
        // Not limited to the Fighing state, and the result can go negative: with an end time of
        // 1000 and a current time of 1200 it returns -200.
        return m_nStateEndTime - TimeKit.GetNowUnixTime( );
    }

    //获取已经战斗时间
    public long GetImperialCapitalHasFightedTime( )
    {
        // Elapsed time is the configured fight length minus the time left, floored at zero. With
        // fightTime 3600 and 600 seconds left it is 3000; once the end time has passed, the
        // negative remainder pushes it above 3600.
        long hasFightedTime = GetImperialCapitalFightTime( ) - GetImperialCapitalRemainFightingTime( );
        hasFightedTime = hasFightedTime > 0 ? hasFightedTime : 0;
        return hasFightedTime;
    }

    //检测京都战是否是占领状态
    public bool CheckImperialCapitalIsUpgrading( )
    {
        // Uses a strict comparison, so unlike CheckImperialCapitalFightIsOpen it returns false at
        // the exact end second.
        if ( m_nCityState == ImperialCapitalCityState.Upgrading && m_nStateEndTime > TimeKit.GetNowUnixTime( ) )
            return true;
        return false;
    }

    //获取京都战由战斗状态到占领状态剩余时间
    public long GetImperialCapitalRemainUpgradingTime( )
    {
        long remainUpgradeTime = 0;
        // Returns 0 in any other state. In Upgrading it is the end time minus now, which turns
        // negative once the end time has passed.
        if ( m_nCityState == ImperialCapitalCityState.Upgrading )
        {
            remainUpgradeTime = m_nStateEndTime - TimeKit.GetNowUnixTime( );
        }
        return remainUpgradeTime;
    }

    //获取京都战战斗时间
    public int GetImperialCapitalFightTime( )
    {
        return m_nFightConfig.fightTime;
    }

    //获取京都战升级时间
    public int GetImperialCapitalUpgradingTime( )
    {
        return m_nFightConfig.upgradeTime;
    }

    //获取帝都战斗时间描述
    public string GetImperialCapitalFightTimeDesc( )
    {
        return GameUtils.GetTimeChineseDescWithDay_2( m_nFightConfig.fightTime, true, false );
    }

    //获取帝都升级时间描述
    public string GetImperialCapitalUpgradeTimeDesc( )
    {
        return GameUtils.GetTimeChineseDescWithDay_2( m_nFightConfig.upgradeTime, true, false );
    }

    //获取帝都战占领奖励-银币
    public int GetImperialCapitalOccupyAwrdCoin( )
    {
        // Both coin rewards are looked up for SociatyPositionType.Normal, not for the player's own
        // position.
        return SociatySystemModel.GetOccupyImperialCapitalAwardCoin( SociatyPositionType.Normal );
    }

    //获取帝都战占领奖励每日银币
    public int GetImperialCapitalOccupyAwrdCoinEveryDay( )
    {
        return SociatySystemModel.GetOccupyImperialCapitalAwardCoinEveryDay( SociatyPositionType.Normal );
    }

    //获取帝都战占领奖励描述
    public string GetImperialCapitalOccupyAwrdItemDesc( PlayerCountry country )
    {
        long[][] awardArray = null;
        // Only Wei, Shu and Wu have reward tables here. For any other country, awardArray stays
        // null and null is passed to the description helper.
        if ( country == PlayerCountry.Wei )
        {
            awardArray = SociatySystemModel.GetOccupyNationalCapitalAward_Wei( SociatyPositionType.Normal );
        }
        else if ( country == PlayerCountry.Shu )
        {
            awardArray = SociatySystemModel.GetOccupyNationalCapitalAward_Shu( SociatyPositionType.Normal );
        }
        else if ( country == PlayerCountry.Wu )
        {
            awardArray = SociatySystemModel.GetOccupyNationalCapitalAward_Wu( SociatyPositionType.Normal );
        }

        string awardItemsDesc = GameUtils.GetColorfulItemDescByUids( awardArray, false );
        return awardItemsDesc;
    }

    //获取京都战占领地图Tips的描述
    public string GetImperialCapitalOccpuyAwardItemDesc( PlayerCountry country )
    {
        string awardItemsDesc = GetImperialCapitalOccupyAwrdItemDesc( country );
        string countryName = GameUtils.GetCountryName( country );
        // Fills the localized map-tip template with the country name and the reward description
        // built above.
        return Lang.get( "ImperialCapitalFight_Tips_MapAward", countryName, awardItemsDesc );
    }

    //获取京都战未开启描述
    public string GetImperialCapitalFightNotOpenDesc( )
    {
        // Returns the localized not-open text only while CheckImperialCapitalFightIsOpen is false,
        // and an empty string otherwise, so callers can show the result unconditionally.
        if ( !CheckImperialCapitalFightIsOpen( ) )
        {
            return Lang.get( "ImperialCapitalFight_FreeDesc" );
        }
        return "";
    }

    #endregion

    #region 京都战商店

    //发送京都战商店兑换请求
    public void SendExchangeImperialCapitalShopItem( long itemId, int times, CallBack back )
    {
        //判断京都战是否开启，否则不能兑换
        if ( !CheckImperialCapitalFightIsOpen( ) )
        {
            // Exchanges are allowed only while the battle is fighting or upgrading. Otherwise the
            // request is dropped after the tip.
            PopViewManager.Instance.ShowFloatView( Lang.get( "ImperialCapitalShopWindow_Tips_CanNotExchangeNow" ), 0.5f, 0.0f );
            return;
        }

        // This check also refuses any count other than 1 or 10, logging an error and returning
        // false, which is why the cost branches below need no else.
        if ( !CheckExchangeCoinEnoughAndShopTip( times ) )
            return;

        //现需要货币数量
        ResType costResType = ResType.Null;
        int costCoin = 0;
        if ( times == 1 )
        {
            costResType = GetImperialCapitalShopOnceCostResType( );
            costCoin = GetImperialCapitalShopOnceCost( );
        }
        else if ( times == 10 )
        {
            costResType = GetImperialCapitalShopTenTimesCostResType( );
            costCoin = GetImperialCapitalShopTenTimesCost( );
        }

        // The buy popup shows the cost chosen above. The exchange request is sent only when the
        // player confirms.
        ItemData item = ItemData.GetNewItemData( itemId, null, times );
        PopViewManager.Instance.ShowBuyPopView( item, times, item.baseData.name, BuyPopType.Normal, 1,
            costResType, costCoin, false, Lang.get( "Shop_Exchange" ), new CallBack<int, object[]>( ( int num, object[] arg ) =>
            {
                // The item id is narrowed to int for the request.
                GameNetBase.getNet<ImperialCapitalNet>( ).SendExchangeItem( ( int )itemId, times, new CallBack<ErlArray>( ( ErlArray array ) => 
                {
                    OnReceiveExchangeSucceed( itemId, times, array, back );
                } ) );
            } ) );
    }

    /// <summary>
    /// Runs after the server replies. The cost is deducted locally using the same config values the
    /// popup showed. The reward list is then parsed with type argument 2 and displayed before the
    /// caller's callback runs.
    /// </summary>
    void OnReceiveExchangeSucceed( long itemId, int times, ErlArray array, CallBack back )
    {
        //扣钱
        if ( times == 1 )
        {
            ResType costResType = GetImperialCapitalShopOnceCostResType( );
            int costCoin = GetImperialCapitalShopOnceCost( );
            PlayerModel.Inst.UseCoinResource( costResType, costCoin );
        }
        else if ( times == 10 )
        {
            ResType costResType = GetImperialCapitalShopTenTimesCostResType( );
            int costCoin = GetImperialCapitalShopTenTimesCost( );
            PlayerModel.Inst.UseCoinResource( costResType, costCoin );
        }

        //解析
        List<AwardData> awards = PlayerModel.Inst.ParseAward( array, 2 );
        GetAwardManager.Instance.ShowGetAwardWindow( awards );

        if ( back != null )
            back( );
    }

    //检测兑换货币是否足够-并且做弹出提示
    bool CheckExchangeCoinEnoughAndShopTip( int times )
    {
        if ( times == 1 )
        {
            ResType costResType = GetImperialCapitalShopOnceCostResType( );
            int costCoin = GetImperialCapitalShopOnceCost( );
            if ( PlayerModel.Inst.CheckCoinEnough( costResType, costCoin ) )
                return true;
            //获取货币名字
            ItemConfig itemconfig_ = ConfigManager.Instance.GetConfigFromDic<ItemConfig>( ( int )costResType );
            // The currency's display name comes from the item config keyed by the resource type
            // value.
            PopViewManager.Instance.ShowFloatView( Lang.get( "ImperialCapitalShopWindow_Tips_CoinNotEnough", itemconfig_.name ), 0.5f, 0 );
            return false;
        }
        else if ( times == 10 )
        {
            ResType costResType = GetImperialCapitalShopTenTimesCostResType( );
            int costCoin = GetImperialCapitalShopTenTimesCost( );
            if ( PlayerModel.Inst.CheckCoinEnough( costResType, costCoin ) )
                return true;
            //获取货币名字
            ItemConfig itemconfig_ = ConfigManager.Instance.GetConfigFromDic<ItemConfig>( ( int )costResType );
            PopViewManager.Instance.ShowFloatView( Lang.get( "ImperialCapitalShopWindow_Tips_CoinNotEnough", itemconfig_.name ), 0.5f, 0 );
            return false;
        }
        // Only 1 and 10 are valid counts; any other count is logged and refused.
        Log.Error( "ImperialCapitalShow Exchange Error ----> ExchangeTime:" + times );
        return false;
    }

    public long[] GetImperialCapitalShopItemIds( )
    {
        return m_nShopConfig.itemIds;
    }

    public ResType GetImperialCapitalShopOnceCostResType( )
    {
        // onceCost is a '+'-separated pair of resource type and amount, so "3+100" gives type 3
        // here and 100 from GetImperialCapitalShopOnceCost. The string is split again on every
        // call.
        int[] resArray = GameUtils.Str2IntArray( m_nShopConfig.onceCost, '+' );
        return ( ResType )resArray[0];
    }

    public int GetImperialCapitalShopOnceCost( )
    {
        int[] resArray = GameUtils.Str2IntArray( m_nShopConfig.onceCost, '+' );
        return resArray[1];
    }

    public ResType GetImperialCapitalShopTenTimesCostResType()
    {
        // tenTimesCost uses the same type+amount layout as onceCost.
        int[] resArray = GameUtils.Str2IntArray( m_nShopConfig.tenTimesCost, '+' );
        return ( ResType )resArray[0];
    }

    public int GetImperialCapitalShopTenTimesCost()
    {
        int[] resArray = GameUtils.Str2IntArray( m_nShopConfig.tenTimesCost, '+' );
        return resArray[1];
    }
    #endregion


    #region 红点

    //检测京都战商店是否需要显示红点
    public bool CheckShopNeedShowRedpoint( )
    {
        // The shop red point also shows when ShopModel's imperial shop flag is set, even if the
        // local flag is false.
        return m_bShowRedPoint_Shop || ShopModel.Instance.IsNeedCheckWithImperialShop;
    }

    //检测京都战是否需要显示红点
    public bool CheckFightNeedShowRedPoint( )
    {
        return m_bShowRedPoint_Fight;
    }

    //设置京都战红点
    public void SetRedPoint_Fight( bool value )
    {
        m_bShowRedPoint_Fight = value;
        // The event fires on every call, even when the value is unchanged.
        SendImperialCapitalRedPointUpdate( );
    }

    public void SetRedPoint_Shop( bool value )
    {
        m_bShowRedPoint_Shop = value;
        SendImperialCapitalRedPointUpdate( );
    }

    //发送更新京都战红点
    public void SendImperialCapitalRedPointUpdate( )
    {
        Main.Inst.GlobalEvent.DispatchEvent( eNameUI.ImperialCapital_RedPointUpdate );
    }

    #endregion
}
