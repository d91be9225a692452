/*
 * Parses a buff activity's payload, taking a type string and a value from the second element of
 * the first payload entry. The raw value is scaled by 0.0001, so 2500 becomes 0.25. The type is
 * also stored as scriptChildName, which changes the config lookup key if config has not been
 * cached yet.
 */
using YoukiaCore;

public class ActivityDataBuff : ActivityDataBase
{
    public string Type;
    public float Value;
    public ActivityDataBuff() : base()
    {
    }
    public override void InitActivityInfo(ErlArray erlArray)
    {
        base.InitActivityInfo(erlArray);
        Log.Warning("erlArray = " + erlArray.getValueString());
        ErlArray erlArrayMain = erlArray.Value[0] as ErlArray;
        ErlArray erlArray1000 = erlArrayMain.Value[1] as ErlArray;
        Type = erlArray1000.Value[0].getValueString();
        Value = GameUtils.Str2Float(erlArray1000.Value[1].getValueString()) * 0.0001f;
        scriptChildName = Type;
    }
}
