/*
 * Tracks one map building type within a city: its config, the buildings already placed and the
 * donation pool. Donations are spent at a fixed cost per build, taken from the config's first
 * upLvCost entry. From that it works out how many can be built, the leftover value and the next
 * target. The cap comes from the town data for town buildings, or from the player's guild data
 * otherwise.
 */
using System.Collections.Generic;

using YoukiaCore;


public class MapBuildingData
{
    public readonly int sid;//建筑物的sid,1101 1102
    public readonly int tsid;//建筑物所在的城池的sid
    private MapBuildingConfig config;
    public List<MapTileBuildingData> mapBuildList;//已建造的地图建筑 根据建筑sid 来判断
    public int currDonateValue;//当前捐献值 玩家捐献的总值

    public MapBuildingData(int _sid,int _townsid)
    {
        this.sid = _sid;
        this.tsid = _townsid;
        this.mapBuildList = new List<MapTileBuildingData>();
    }

    public MapBuildingConfig Config 
    {
        get
        {
            // Loaded on first access and cached for later reads.
            if (config == null)
            {
                config = ConfigManager.Instance.GetConfigFromDic<MapBuildingConfig>(sid);
            } 
            return config;
        }
    }

    public MiniMapTownData GetTownData()
    {
        if ((Config.IsTownBuilding))
        {
            return MapTownModel.Inst.TownDataS[tsid];   
        }

        return null;
    }

    public int currBuildNum
    {
        get { return mapBuildList.Count; }
    }

    //逻辑 投入捐献值 消耗到0 就建造结束
    //返回当前可建造的数量 
    public int GetCanBuildNum()
    {
        int num = currBuildNum;
        int currDV = currDonateValue;
        int needV = GetNeedNumByIndex( num );
        // The cost per build is constant, so with 2 built, 250 donated and a cost of 100 the loop
        // yields 4. The result is not capped by GetBuildMaxNum.
        while( currDV >= needV )
        {
            num++;
            currDV -= needV;
            needV = GetNeedNumByIndex( num );
        }
        return num;
    }

    //当前时间可建造的数值
    public int GetCurrMaxValue()
    {
        int canBuildNum = GetCanBuildNum( );
        // Returns 0 once the cap is reached; otherwise returns the cost of the next build.
        if ( canBuildNum >= GetBuildMaxNum( ) )
            return 0;
        return GetNeedNumByIndex( canBuildNum );
    }

    public int GetCurrValue()
    {
        int num = currBuildNum;
        int currDV = currDonateValue;
        int needV = GetNeedNumByIndex( num );
        int maxNum = GetBuildMaxNum( );
        while( currDV >= needV )
        {
            num++;
            currDV -= needV;
            // Stops at the cap: with 2 built, 250 donated, a cost of 100 and a cap of 3 it returns
            // 150, where the uncapped loop would leave 50.
            if ( num == maxNum )
            {
                break;
            }
            needV = GetNeedNumByIndex( num );
        }
        return currDV;
    }

    public int GetNeedNumByIndex( int num )
    {
        return Config.upLvCost[0];
    }

    //每座城的最大建造数目在服务器设置
    public int GetBuildMaxNum()
    {
        int buildMaxNum = 0;

        MiniMapTownData townData = GetTownData( );
        if ( townData != null )
        {
            buildMaxNum = townData.GetCurrLvCanBuildNumBySid( sid );
        }
        else
        {
            // Non-town buildings take their limit from the player's own guild data rather than
            // from the city.
            buildMaxNum = SociatySystemModel.Inst.MySociatyData.GetCurrLvCanBuildNumBySid( sid );
        }
        return buildMaxNum;
    }

}
