// Four equipment slots 1..4 (the callers loop UNKOWN + 1 .. YUJU); a slot's name is its LanguagePackage key (GameUtils.GetEquipTypeName).
public enum EquipPart
{
    /// <summary>
    /// A default-initialised EquipPart reads UNKOWN, which is not a slot.
    /// </summary>
    UNKOWN = 0,
    WUQI = 1,
    KAIJIA = 2,
    TOUKUI = 3,
    YUJU = 4
}
