using System;
using LorbebexCore;

public class EquipResponseConfig : ItemConfig {
    public readonly int NeedCount;
    public readonly int StrengthLv;
    public readonly string[][] Attribute;
} // EquipResponseConfig
