/*
 * Read-only activity data: text, visibility, order, script types, time settings, score, help and
 * award tables. FinalOpenTime returns a copy of OpenTime in which every entry is shifted by the
 * whole-hour gap between local time of day and UTC minus five hours, then wrapped into one day of
 * seconds.
 */
using YoukiaCore;
using System;
using UnityEngine;


public class ActivityConfig : Config
{

    public readonly string icon;

    /// <summary>
    /// 活动名称文字
    /// </summary>
    public readonly string tittle;

    /// <summary>
    /// 活动名称文字
    /// </summary>
    public readonly string name;
    
    public readonly string desc;

    /// <summary>
    /// 活动是否开启
    /// </summary>
    public readonly int visible;
    
    public readonly int serialNumber;
    
    public readonly string ScripeType;
    
    public readonly string ScripeChildType;
    
    /// <summary>
    /// //活动时间类型
    /// </summary>
    public readonly int TimeType;

    public readonly int[][] OpenTime;

    public int[][] FinalOpenTime
    {
        get
        {
            DateTime setTime = DateTime.UtcNow.AddHours(-5);
            TimeSpan localSpan = DateTime.Now.TimeOfDay;
            TimeSpan serverSpan = setTime.TimeOfDay;
            var deltaSecond = GameUtils.DoubleSub(localSpan.TotalSeconds, serverSpan.TotalSeconds);
            // Whole hours, rounded down: if DoubleSub yields 25200.0, floorHour is 25200, and
            // -1800 becomes -3600. An OpenTime entry of 72000 then gives 97200, which wraps to
            // 10800.
            var floorHour = (int)Math.Floor(deltaSecond / 3600) * 3600;
            // Each get builds a new array, so callers can change the result without changing
            // OpenTime.
            var copyOpenTime = new int[OpenTime.Length][];
            for (var i = 0; i < OpenTime.Length; i++)
            {
                copyOpenTime[i] = new int[OpenTime[i].Length];
                for (var j = 0; j < OpenTime[i].Length; j++)
                {
                    copyOpenTime[i][j] = OpenTime[i][j];
                    copyOpenTime[i][j] += floorHour;
                    // At most one day is added or removed, and a sum of exactly 86400 is kept.
                    if (copyOpenTime[i][j] < 0)
                    {
                        copyOpenTime[i][j] += 86400;
                    }
                    else if (copyOpenTime[i][j] > 86400)
                    {
                        copyOpenTime[i][j] -= 86400;
                    }

                }
            }
            return copyOpenTime;
        }
    }

    /// <summary>
    /// 榜奖池用的分数
    /// </summary>
    public readonly int[] ScoreArray;

    /// <summary>
    /// 帮助弹出文字
    /// </summary>
    public readonly string[] HelpInfo;

    /// <summary>
    /// 排名奖励
    /// </summary>
    public readonly long[][] RankAward;
    
    /// <summary>
    /// 提示文字
    /// </summary>
    public readonly string Tip;
}
