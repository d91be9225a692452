/*
 * Describes a map area centred on cell (u, v). It stores the area size, the centre packed into one
 * int by MapUtils.UVToInt, and the list of covered cell keys, which is either computed by MapUtils
 * or supplied by the caller.
 */
using YoukiaUnity;
using YoukiaUnity.App;
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class MapViewAreaData
{
    public readonly int u;
    public readonly int v;
    public readonly int GetPosInt;
    public readonly int areaSize;
    public readonly List<int> ViewAreaPointList;
    public MapViewAreaData(int _u, int _v, int _areaSize)
    {
        u = _u;
        v = _v;
        areaSize= _areaSize;
        // The covered cells are computed from the centre and size. The other constructor skips
        // this work by taking a list the caller already has.
        ViewAreaPointList = MapUtils.GetMapInfoAreaPosList(u, v, areaSize, 1,true);
        GetPosInt = MapUtils.UVToInt(u, v);
    }
    public MapViewAreaData(int _u, int _v, int _areaSize, List<int> _pointList)
    {
        u = _u;
        v = _v;
        areaSize = _areaSize;
        // The caller's list reference is stored as is, so later edits to that list show through
        // here.
        ViewAreaPointList = _pointList;
        GetPosInt = MapUtils.UVToInt(u, v);
    }
}
