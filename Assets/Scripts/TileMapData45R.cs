/// <summary>
/// 地图数据（new）
/// 转换为菱形坐标系
/// </summary>
public class TileMapData45R
{
	/// <summary>
	/// 格子u坐标
	/// </summary>
	public int u;

	/// <summary>
	/// 格子v坐标
	/// </summary>
	public int v;
	
	/// <summary>
	/// 格子要放置的图片
	/// </summary>
	public int spriteId;

	/// <summary>
	/// 获取位置整形，基于uv坐标系
	/// </summary>
	public int GetPosInt
	{
		// This is recomputed from the current u and v on every read, so it follows later changes
		// to them.
		get{ return MapUtils.UVToInt(u, v);}
	}
}
