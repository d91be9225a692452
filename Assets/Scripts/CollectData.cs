/// <summary>
/// Pairs a hero id with a flag marking whether that hero is newly collected.
/// </summary>
public class CollectData
{
    public int Sid;
    public bool IsNew;

    public CollectData(int _sid,bool _IsNew)
    {
        this.Sid = _sid;
        this.IsNew = _IsNew;
    }
}
