/*
 * Helpers for reading network values and working with lists. The Get methods read by index from a
 * value array. GetInt and GetLong parse the text form, and the array and list getters cast.
 * CombineMask ORs flag values together, and the two list methods sort or shuffle in place.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

/// <summary>
/// 从网络数据里取值，以及掩码与排序
/// </summary>
public static class YKUtils
{
    public static int GetInt(ErlType[] values, int index)
    {
        // Parsing the text form means an ErlInt, an ErlByte or a digit-only ErlString all work;
        // anything else throws FormatException.
        return int.Parse(values[index].getValueString());
    }

    public static long GetLong(ErlType[] values, int index)
    {
        return long.Parse(values[index].getValueString());
    }

    public static string GetString(ErlType[] values, int index)
    {
        return values[index].getValueString();
    }

    public static string GetAtom(ErlType[] values, int index)
    {
        return values[index].getValueString();
    }

    public static ErlArray GetErlArray(ErlType[] values, int index)
    {
        // Returns null when the item is not a tuple; an ErlList also gives null here.
        return values[index] as ErlArray;
    }

    public static ErlList GetErlList(ErlType[] values, int index)
    {
        return values[index] as ErlList;
    }

    /// <summary>
    /// 标志位枚举值合成一个掩码
    /// </summary>
    public static uint CombineMask<T>(T[] flags) where T : struct
    {
        uint mask = 0;
        foreach (T f in flags)
        {
            // Each flag converts through its underlying value; for example, flags worth 1 and 4
            // give mask 5.
            mask |= Convert.ToUInt32(f);
        }
        return mask;
    }

    /// <summary>
    /// 冒泡排序（稳定），compare 小于 0 的排在前
    /// </summary>
    public static void BubbleSort<T>(List<T> list, Comparison<T> compare)
    {
        // Each pass moves the largest remaining element to index i. Elements are swapped only when
        // compare is above 0, so equal elements keep their order.
        for (int i = list.Count - 1; i > 0; i--)
        {
            for (int j = 0; j < i; j++)
            {
                if (compare(list[j], list[j + 1]) > 0)
                {
                    T t = list[j];
                    list[j] = list[j + 1];
                    list[j + 1] = t;
                }
            }
        }
    }

    /// <summary>
    /// 用给定的随机源打乱
    /// </summary>
    public static void RamdomSort<T>(List<T> list, RandomBase random)
    {
        // Walks from the last index down and swaps each element with the index the random source
        // returns for the range 0 to i + 1. Using the same source with the same state gives the
        // same order.
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = random.randomValue(0, i + 1);
            T t = list[i];
            list[i] = list[j];
            list[j] = t;
        }
    }
}
