/*
 * Holds one attribute bonus from a source, as constant plus percent.
 */
using UnityEngine;
using YoukiaCore;

public class MileTileAttr
{
    public AddAttrSource source;
    public double AddConstant;
    public double AddPercent;
}
