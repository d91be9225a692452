/*
 * Holds one map area's SID, its owning country number and its area configuration row.
 */
using YoukiaUnity;
using YoukiaCore;
using UnityEngine;

public class MiniMapAreaData
{
    public long SID;
    public int Country;
    public MapAreaConfig MapAreaData;
}
