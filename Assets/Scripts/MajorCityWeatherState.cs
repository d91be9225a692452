using UnityEngine;
/// <summary>
/// 天气状态
/// </summary>
public enum MajorCityWeatherState
{
    /// <summary>
    /// 雨天
    /// </summary>
    Rain,
    /// <summary>
    /// 晴天
    /// </summary>
    Sunshine,
}
