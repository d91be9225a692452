/*
 * Item data for a hero piece, with base data built from sid and the role configuration looked up
 * by roleId on each access.
 */
using YoukiaCore;

public class HeroPieceData : ItemData
{
    public RoleConfig baseConfig
    {
        get
        {
            RoleConfig config = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(this.baseData.roleId);
            return config;
        }
    }

    public HeroPieceData(long sid, string uid, int count = 1)
    {
        count = 1;
        this.baseData = NewBasdData(sid);
        sid = baseData.id;
        this.uid = uid;
    }
}
