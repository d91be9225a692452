/// <summary>
/// Plain holder for one office holder read from server rank data: uid, name, icon, feat (the sort
/// key), union name and fight value.
/// </summary>
public class OfficialData  
{
    public string name;
    public string icon;
    public int feat;
    public string uid;
    public string unionName;
    public int fightValue;

    public OfficialData(string _uid,string _name, string _icon, int _feat, string _unionName, int _fightValue)
    {
        uid = _uid;
        name = _name;
        icon = _icon;
        feat = _feat;
        unionName = _unionName;
        fightValue = _fightValue;
    }
}
