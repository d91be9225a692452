/// <summary>
/// 地图类型
/// </summary>
public enum MapType
{
	//本服地图
	Local,
	//跨服地图
	CrossServer
}
