using YoukiaCore;
using UnityEngine;
using BattleSystem;

/// <summary>
/// Maps a role property to the images shown when that property rises or falls.
/// </summary>
public class BuffFloatingUIConfig : Config
{
	/// <summary>
	/// 属性
	/// </summary>
	[ConfigComment("属性")]
	public readonly ERoleProperty Property;

	/// <summary>
	/// 增益图片路径
	/// </summary>
	[ConfigComment("增益图片路径")]
	public readonly string UpPath;

	/// <summary>
	/// 减益图片路径
	/// </summary>
	[ConfigComment("减益图片路径")]
	public readonly string DownPath;
}
