/*
 * Read-only cross-battle collect data: interval and color arrays, a damp rate and a state string.
 */
using YoukiaCore;
using UnityEngine;
using BattleSystem;

public class CrossBattleCollectConfig : Config
{
    public readonly int[] IntervalArray;

    public readonly int DampRate;

    public readonly string State;

    public readonly int[] ColorArray;
}
