/*
 * Two plain weapon holders. RoleWeaponInfo stores a weapon's sid, level and counts and looks up
 * its WeaponConfig on every access, while WeaponData is an ItemData whose base data is the
 * WeaponConfig for its sid.
 */
using YoukiaCore;

public class RoleWeaponInfo
{
    public int equip_sid;
    public int equip_lv = 1;
    public int equip_count;
    public int equip_idleCount;

    public RoleWeaponInfo(int sid, int lv, int count)
    {
        equip_sid = sid;
        equip_lv = lv;
        equip_count = count;
    }

    public WeaponConfig config
    {
        get
        {
            // A sid of 0 returns null without doing a lookup.
            if (equip_sid != 0)
            {
                return ConfigManager.Instance.GetConfigFromDic<WeaponConfig>(equip_sid);
            }
            else return null;
        }
    }
}

public class WeaponData : ItemData
{
    public int Level = 1;
    public WeaponData(long sid, string uid = null, int count = 1)
    {
        this.sid = sid;
        this.uid = uid;
        this.count = count;
        this.baseData = ConfigManager.Instance.GetConfigFromDic<WeaponConfig>(sid);
    }
}
