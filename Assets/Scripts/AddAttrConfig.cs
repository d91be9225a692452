/*
 * Read-only attribute data: a description and three string tables for constant, percent and final
 * additions.
 */
using YoukiaCore;
using UnityEngine;

public class AddAttrConfig : Config
{
    public readonly string desc;
    public readonly string[][] ConstantAttr;
    public readonly string[][] PercentAttr;
    public readonly string[][] FinalAddAttr;
}
