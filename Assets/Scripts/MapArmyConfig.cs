/*
 * Army model path and animation name format strings.
 */
using YoukiaCore;
using UnityEngine;

/// <summary>
/// 军队模型相关配置
/// </summary>
public class MapArmyConfig : Config
{
    public readonly string modelPath;
    public readonly string[] animNameFormatStr;
}
