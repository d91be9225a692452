/*
 * Read-only day-and-night talent data: icon and progress icon paths, name, description and
 * attribute id.
 */
using YoukiaCore;
using UnityEngine;

/// <summary>
/// 昼夜天赋配置
/// </summary>
public class DayAndNightConfig:Config

{
    public readonly string[] icon;
    public readonly string[] progressIcon;
    public readonly string name;
    public readonly string desc;
    public readonly long attrId;
}
