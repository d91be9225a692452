using YoukiaCore;
using UnityEngine;


/// <summary>
/// Data-only config row: a description plus jagged float arrays for the positions and rotations of
/// two sides.
/// </summary>
public class FormationViewConfig: Config
{
	/// <summary>
	/// 描述
	/// </summary>
	[ConfigComment("描述")]
	public readonly string text;

	/// <summary>
	/// 队伍1位置
	/// </summary>
	[ConfigComment("队伍1位置")]
	public readonly float[][] side1pos;

	/// <summary>
	/// 队伍1旋转
	/// </summary>
	[ConfigComment("队伍1旋转")]
	public readonly float[][] side1rot;

	/// <summary>
	/// 队伍2位置
	/// </summary>
	[ConfigComment("队伍2位置")]
	public readonly float[][] side2pos;

	/// <summary>
	/// 队伍2旋转
	/// </summary>
	[ConfigComment("队伍2旋转")]
	public readonly float[][] side2rot;

}
