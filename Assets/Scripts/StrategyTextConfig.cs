/*
 * Presentation record for casting a strategy. It holds four character texture paths, the fall time
 * of the icon halo, a camera path, and a show effect with its sound id and sound delay. It also
 * holds the show method name, the total camera duration, a troop entry flag, an edge effect, and
 * camera shake strength and interval.
 */
using System;
using YoukiaCore;

[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员辛", false)]
public class StrategyTextConfig : Config
{
    [ConfigComment("第一个字贴图路径")]
    public readonly string Char1;
    [ConfigComment("第二个字贴图路径")]
    public readonly string Char2;
    [ConfigComment("第三个字贴图路径")]
    public readonly string Char3;
    [ConfigComment("第四个字贴图路径")]
    public readonly string Char4;
    [ConfigComment("图标光圈特效下降时间")]
    public readonly float IconEffectDuration;
    [ConfigComment("切换的镜头路径")]
    public readonly string CameraPath;
    [ConfigComment("镜头展示特效")]
    public readonly string ShowEffect;
    [ConfigComment("镜头展示特效声音id")]
    public readonly Int64 ShowAudioId;
    [ConfigComment("镜头展示特效声音延迟播放时间")]
    public readonly float ShowAudioDelayTime;
    [ConfigComment("镜头展示方法类型")]
    public readonly string ShowMethodType;
    [ConfigComment("镜头持续时间,包含切镜头的时间和镜头特效播放时间")]
    public readonly float CameraDuration;
    [ConfigComment("是否需要小兵进场，针对需要小兵的计策")]
    public readonly bool IsReleaseTroop;
    
    
    [ConfigComment("镜头边缘特效")]
    public readonly string CameraEffect;
    [ConfigComment("镜头抖动强度，为0则不抖动")]
    public readonly float CameraShakeIntensity;
    [ConfigComment("镜头抖动间隔，为0每帧抖动，且当镜头抖动强度不为0有效")]
    public readonly int CameraShakeInterval;
}
