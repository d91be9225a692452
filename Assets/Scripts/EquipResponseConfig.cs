/*
 * Item row that adds a needed count, a strength level and an attribute grid.
 */
using System;
using YoukiaCore;

public class EquipResponseConfig : ItemConfig {
    public readonly int NeedCount;
    public readonly int StrengthLv;
    public readonly string[][] Attribute;
} // EquipResponseConfig
