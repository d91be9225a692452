/// <summary>
/// Extends a mini-map town with battle state, battle timing and fight type, and copies Exp from the
/// MapTownModel town stored under the same sid.
/// </summary>
public class SociatyCityData : MiniMapTownData 
{
	public MapCityState state;
	
	public int stateStartTime;  //战斗状态开始时间戳 纯粹为了计算进度条 没其他用
	public int stateEndTime;    //战斗状态结束时间戳 纯粹为了计算进度条 没其他用

    public int FightType = -1; //战斗类型

    public SociatyCityData(long sid)
        : base(sid, 0)
    {
        int exp = MapTownModel.Inst.TownDataS[sid].Exp;//小地图城池结构体里不含exp信息
        Exp = exp;
    }

    public MiniMapTownData GetMiniData() 
    {
        return MapTownModel.Inst.TownDataS[SID];
    }
}
