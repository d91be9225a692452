/*
 * Describes another player and works out, from the local player's data, how that player relates to
 * them: self, sociaty member or ally, same country, or protected. Chamberlain and city-skin
 * configs are cached and fetched again when their id changes. GetNameColor ranks those relations
 * to choose a name colour.
 */
using YoukiaCore;
using UnityEngine;

public class OtherPlayerInfoData
{
    public string uid;
    public string Nickname;
    public int iconid;
    public string GetIcon
    {
        get
        {
            return UserIconModel.Instance.GetIcon(iconid);
        }
    }
    public string fightPower;

    /// <summary>
    /// 2 when the player is under protection, otherwise 1.
    /// </summary>
    public int state
    {
        get
        {
            int count = 1;
            if (IsProtect)
            {
                count = 2;
            }
            return count;
        }
    }

    public int cityLv;

    public string armyChiefName;//军团长名称

    public string armyGroupUid="";//军团id

    public int armyGroupflag;

    public PlayerCountry Country;

    public byte sex;
    public int Lv;
    public int VipLv;

    public string armyGroupName;

    public string outPut;
    public long OfficialLv;

    public long chamberlainId;
    private ChamberlainConfig chamberlainConfig;
    public ChamberlainConfig ChamberlainConfig
    {
        get
        {
            // An id of 0 means no chamberlain: the property returns null without a lookup.
            if (chamberlainId == 0)
            {
                chamberlainConfig = null;
            }
            else if (chamberlainConfig == null || chamberlainConfig.id != chamberlainId)
            {
                chamberlainConfig = MonarchModel.Instance.GetChamberlainConfig(chamberlainId);
            }
            return chamberlainConfig;
        }
    }

    public long mpaCitySkinId;
    private ResSkinConfig mpaCitySkinConfig;
    public ResSkinConfig MpaCitySkinConfig
    {
        get
        {
            // Reloaded when the cache is empty or holds a different skin id.
            if (mpaCitySkinConfig == null || mpaCitySkinConfig.id != mpaCitySkinId)
            {
                mpaCitySkinConfig = ResSkinModel.Inst.GetConfig(ResSkinType.MapCity, mpaCitySkinId);
            }
            return mpaCitySkinConfig;
        }
    }



    #region 关系判定

    public bool IsMe
    {
        get
        {
            return uid == PlayerModel.Inst.Uid;
        }
    }
    public bool IsFriend
    {
        get
        {
            SociatyMemberData data = SociatySystemModel.Inst.MySociatyData.GetMemberByUid(this.uid);

            // True when the local sociaty's ally uid equals this player's armyGroupUid; otherwise
            // membership in the player's own sociaty decides.
            if (SociatyAllyModel.Instance.AllyState == SociatyAllyModel.EAllyState.Have && SociatyAllyModel.Instance.AllyData.Uid == this.armyGroupUid.ToString())
            {
                return true;
            }

            return data != null;
        }
    }
    public bool IsSameCounty
    {
        get
        {
            return Country == PlayerModel.Inst.Country;
        }
    }

    public bool IsProtect
    {
        get
        {
            if (uid == null)
            {
                return false;
            }

            // Protection is read from the Protect message queue, keyed by the uid converted to a
            // long.
            MSGQueueItemData protectItemData = MSGQuequeManager.Inst.GetMSGQueue(GameUtils.Str2Long(uid), MSGQueueType.Protect);
            return (protectItemData != null);
        }
    }
    #endregion

    /// <summary>
    /// The first matching relation wins, so a friend from the same country gets the friend colour,
    /// not the country colour.
    /// </summary>
    public Color32 GetNameColor()
    {
        if (IsMe)
        {
            return new Color32(179, 247, 112, 255);
        }
        else if (IsFriend)
        {
            return new Color32(112, 247, 141, 255);
        }
        else if (IsSameCounty)
        {
            return new Color32(129, 203, 255, 255);
        }
        else
        {
            return new Color32(250, 78, 78, 255);
        }
    }


}
