using YoukiaCore;
using System;
using UnityEngine;


/// <summary>
/// Config row for an AR hero. It holds the model to load and the actions to play on it.
/// </summary>
public class ArHeroConfig : Config
{
	/// <summary>
	/// 模型地址
	/// </summary>
    [ConfigComment("模型地址")]
	public readonly string ModelPath;

	/// <summary>
	/// 需要展示动作
	/// </summary>
    [ConfigComment("需要展示动作")]
	public readonly string[] Action;
}
