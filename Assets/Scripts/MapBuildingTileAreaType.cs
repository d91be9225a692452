using UnityEngine;

/// <summary>
/// 建筑轮廓据西塔
/// </summary>
public enum MapBuildingTileAreaType
{
	/// <summary>
	/// Piont is 0 and Middle is 9, so declaration order sets each value.
	/// </summary>
	Piont,
	Top,//上
	RightTop,//右上
	Right,//右
	RightDown,//右下
	Down,//下
	LeftDown,//左下
	Left,//左
	LeftTop,//左上
	Middle,//中心

}
