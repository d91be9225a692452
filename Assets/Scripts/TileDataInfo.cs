using UnityEngine;

/// <summary>
/// 地图信息
/// </summary>
public class TileDataInfo : MonoBehaviour
{
	/// <summary>
	/// 格子uv坐标
	/// </summary>
	public int u;
	/// <summary>
	/// Together with u, this gives the tile's cell coordinate in the grid.
	/// </summary>
	public int v;
}
