/*
 * Holds position, Euler-angle and scale offsets for an effect keyed by file path. GetConfig builds
 * a static path-to-config dictionary from all loaded rows on its first call, and CheckConfig reads
 * that same dictionary.
 */
using YoukiaCore;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 特效调整配置
/// </summary>
public class EffectOffsetConfig:Config

{
    /// <summary>
    /// 文件路径
    /// </summary>
	[ConfigComment("文件路径")]
	public readonly string Path;

    /// <summary>
    /// X坐标偏移量
    /// </summary>
	[ConfigComment("X坐标偏移量")]
	public readonly float XPosOffset;

    /// <summary>
    /// Y坐标偏移量
    /// </summary>
	[ConfigComment("Y坐标偏移量")]
	public readonly float YPosOffset;

    /// <summary>
    /// Z坐标偏移量
    /// </summary>
	[ConfigComment("Z坐标偏移量")]
	public readonly float ZPosOffset;

    /// <summary>
    /// X欧拉角偏移量
    /// </summary>
	[ConfigComment("X欧拉角偏移量")]
	public readonly float XEulerAngleOffset;

    /// <summary>
    /// Y欧拉角偏移量
    /// </summary>
	[ConfigComment("Y欧拉角偏移量")]
	public readonly float YEulerAngleOffset;

    /// <summary>
    /// Z欧拉角偏移量
    /// </summary>
	[ConfigComment("Z欧拉角偏移量")]
	public readonly float ZEulerAngleOffset;

    /// <summary>
    /// X缩放偏移量
    /// </summary>
	[ConfigComment("X缩放偏移量")]
	public readonly float XScaleOffset;

    /// <summary>
    /// Y缩放偏移量
    /// </summary>
	[ConfigComment("Y缩放偏移量")]
	public readonly float YScaleOffset;

    /// <summary>
    /// Z缩放偏移量
    /// </summary>
	[ConfigComment("Z缩放偏移量")]
	public readonly float ZScaleOffset;




    /// <summary>
    /// Filled once by GetConfig and never rebuilt, so rows loaded after the first call are not
    /// seen.
    /// </summary>
    private static Dictionary<string, EffectOffsetConfig> _effectPathDic;

    #region method
    /// <summary>
    /// 通过path获取
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static EffectOffsetConfig GetConfig(string path)
    {
        if (_effectPathDic == null)
        {
            _effectPathDic = new Dictionary<string, EffectOffsetConfig>();
            var list = ConfigManager.Instance.GetConfigDic<EffectOffsetConfig>();
            for (int i = 0; i < list.Length; i++)
            {
                // Add throws if two rows share a Path, leaving the dictionary non-null but only
                // partly filled.
                _effectPathDic.Add(list[i].Path, list[i]);
            }
        }
        // A path with no row gives null rather than an exception.
        if (CheckConfig(path))
        {
            return _effectPathDic[path];
        }
        return null;
    }

    /// <summary>
    /// Reads _effectPathDic directly, so GetConfig must have run at least once before this is
    /// called.
    /// </summary>
    public static bool CheckConfig(string path)
    {
        return _effectPathDic.ContainsKey(path);
    }


    #endregion
}
