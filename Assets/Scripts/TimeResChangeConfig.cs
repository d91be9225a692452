/*
 * Time coefficient record that maps a quantity to a value by piecewise linear interpolation over
 * the factorInterval breakpoints and their matching factor values.
 */
using System;
using YoukiaCore;

[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH)]
public class TimeResChangeConfig : Config
{
    [ConfigComment("类型")]
    public readonly int type;
    [ConfigComment("计算系数")]                //不需要加世界和帮会等级加成的各种时间计算系数
    public readonly float[] factor;
    [ConfigComment("系数区间")]
    public readonly Int64[] factorInterval;

    /// <summary>
    /// Returns the index of the first breakpoint at or above num, clamped to the last index when
    /// num exceeds every breakpoint.
    /// </summary>
    int GetN(Int64 num)
    {
        int res = 0;

        for (int i = 0; i < factorInterval.Length; ++i)
        {
            if (num <= factorInterval[i])
                break;
            res = res + 1;
        }

        if (res == factorInterval.Length)
        {
            res = res - 1;
        }

        return res;
    }

    double GetA_n(int n)
    {
        Int64 diff = factorInterval[n] - factorInterval[n - 1];
        if (diff == 0)
            return 0;
        return (factor[n] - factor[n - 1]) / diff;
    }

    /// <summary>
    /// 传进具体数
    /// 返回新的结果
    /// </summary>
    /// <param name="num">数量</param>
    /// <returns></returns>
    public double GetCostCount(Int64 num)
    {
        if (num == 0)
            return 0;

        int n = GetN(num);

        // Interpolates from breakpoint n-1 using the segment slope. With breakpoints {0,100,200}
        // and factors {1,3,5}, num 150 gives n = 2, slope 0.02 and result 4; num 300 extends the
        // last segment to give 7.
        double result = GetA_n(n) * (num - factorInterval[n - 1]) + factor[n - 1];

        return result;
    }
}
