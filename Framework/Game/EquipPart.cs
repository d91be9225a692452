// Four equipment slots 1..4 (the callers loop UNKOWN + 1 .. YUJU).
public enum EquipPart
{
    UNKOWN = 0,
    YUJU = 4
}
