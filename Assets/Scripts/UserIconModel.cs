/*
 * Holds avatar configs by id and the ids of the player's unlocked avatars, and wraps the network
 * requests for listing, switching and unlocking them. The constructor loads the configs, and
 * Init(ErlArray) replaces the unlocked list with the server's ids. An unlock runs SendUnlockIcon,
 * then the condition check, then the request, then OnReceiveUnlockIcon, which appends the id and
 * removes the config cost. A switch sets the player's icon id and dispatches OnIconUpdate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using YoukiaUnity;
using YoukiaCore;
using YoukiaUnity.App;

/// <summary>
/// 玩家头像数据
/// </summary>
public class UserIconModel : ModelBase
{

    /// <summary>
    /// Created on first access and set to null by Dispose, so the next access rebuilds the configs.
    /// </summary>
    private static UserIconModel m_Instance;

    //---基础数据---
    private Dictionary<long, UserIconConfig> m_BaseDataDic = null; //头像基础数据
    //---------------

    private List<long> m_nIconList = null;     //玩家已解锁头像列表

    public static UserIconModel Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new UserIconModel();
            }
            return m_Instance;
        }
    }

    public Dictionary<long, UserIconConfig> BaseDataDic
    {
        get { return m_BaseDataDic; }
    }

    public List<long> IconList
    {
        get { return m_nIconList; }
    }

    /// <summary>
    /// 构造函数
    /// </summary>
    public UserIconModel()
    {
        Init();
    }


    /// <summary>
    /// 清除数据
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();

        // Only the unlocked list is cleared. The whole instance is then dropped.
        m_nIconList.Clear();
        m_Instance = null;
    }

    /// <summary>
    /// 初始化基础数据
    /// </summary>
    private void Init()
    {
        m_nIconList = new List<long>();
        m_BaseDataDic = new Dictionary<long, UserIconConfig>();

        UserIconConfig[] list = YoukiaCore.ConfigManager.Instance.GetConfigDic<UserIconConfig>();
        for (int i = 0; i < list.Length; i++)
        {
            // A later config with the same id overwrites the earlier one.
            m_BaseDataDic[list[i].id] = list[i];
        }
    }

    /// <summary>
    /// 收到头像列表回应
    /// </summary>
    public void Init(ErlArray array)
    {
        // Each element's string value is converted with GameUtils.Str2Long, and the server list
        // replaces the local one.
        m_nIconList.Clear();
        int iNum = array.Value.Length;
        for (int i = 0; i < iNum; i++)
        {
            long iconId = GameUtils.Str2Long(array.Value[i].getValueString());
            m_nIconList.Add(iconId);
        }
    }

    /// <summary>
    /// 添加头像
    /// </summary>
    public void AddIcon(long id)
    {
        m_nIconList.Add(id);
    }

    #region 发送数据
    /// <summary>
    /// 头像列表
    /// </summary>
    public void SendGetIconList(YoukiaCore.CallBack back)
    {
        // The reply does not touch the list in this method; it only forwards to back.
        GameNetBase.getNet<UserInfoNet>().SendGetUserIconList(
            delegate()
            {
                if (back != null)
                {
                    back();
                }
            });
    }

    /// <summary>
    /// 发送切换头像
    /// </summary>
    public void SendChangeIcon(long iconId, YoukiaCore.CallBack back)
    {
        GameNetBase.getNet<UserInfoNet>().SendUpdateUserIcon(iconId,
           delegate()
           {
               // The local icon is updated before the caller's callback, so back sees the new
               // icon. The long id is narrowed to int.
               OnReceiveChangeIcon(iconId);
               if (back != null)
               {
                   back();
               }
           });
    }

    public void OnReceiveChangeIcon(long iconId)
    {
        PlayerModel.Inst.IconId = (int)iconId;
        Main.Inst.GlobalEvent.DispatchEvent(eName.OnIconUpdate);
    }

    /// <summary>
    /// 发送解锁头像
    /// </summary>
    public void SendUnlockIcon(long iconId, YoukiaCore.CallBack back)
    {
        // The request is sent only when the conditions pass; otherwise a tip is shown.
        if (!CheckIconEnableUnlock(iconId))
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_UserIconUnableUnlock"), 0.5f, 0f, false);
            return;
        }

        GameNetBase.getNet<UserInfoNet>().SendUnlockUserIcon(iconId,
             delegate()
             {
                 OnReceiveUnlockIcon(iconId);
                 if (back != null)
                 {
                     back();
                 }
             });
    }

    /// <summary>
    /// 收到解锁
    /// </summary>
    public void OnReceiveUnlockIcon(long iconId)
    {
        // The cost is removed at index 0 of the config's resource cost, the same index
        // CheckIconEnableUnlock checks.
        m_nIconList.Add(iconId);

        UserIconConfig config = m_BaseDataDic[iconId];
        ResourceCostModel.Instance.RemoveItemDataForConfig(config.cost, 0);
    }

    #endregion

    /// <summary>
    /// 判断是否满足解锁条件
    /// </summary>
    public bool CheckIconEnableUnlock(long iconId)
    {
        // An avatar already unlocked passes before any other check. Unknown ids fail, then player
        // level, VIP level and cost are checked; a cost of 0 means there is nothing to pay.
        if (m_nIconList.Contains(iconId))
        {
            return true;
        }
        if (!m_BaseDataDic.ContainsKey(iconId))
        {
            return false;
        }
        UserIconConfig config = m_BaseDataDic[iconId];
        if (PlayerModel.Inst.Lv < config.unlockLv)
        {
            return false;
        }
        if (PlayerModel.Inst.VipLv < config.vipLv)
        {
            return false;
        }
        for (int i = 0; i < config.condition.Length; i++)
        {
        }
        if (config.cost != 0
            && !ResourceCostModel.Instance.CheckResouceIsEnough(config.cost, 0))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 获得等级条件列表
    /// </summary>
    public List<string> GetConditionList(long id)
    {
        // Only level and VIP requirements above 0 are listed. The indexer needs an id that is in
        // the configs.
        UserIconConfig config = BaseDataDic[id];
        List<string> conditionlist = new List<string>();
        int lv = config.unlockLv;
        if (lv > 0)
        {
            conditionlist.Add(Lang.get("PlayerInfo_UnlockLv", lv));
        }
        int vipLv = config.vipLv;
        if (vipLv > 0)
        {
            conditionlist.Add(Lang.get("PlayerInfo_UnlockVipLv", vipLv));
        }
        return conditionlist;
    }

    /// <summary>
    /// 按ID获得头像配置
    /// </summary>
    public UserIconConfig GetConfig(long id)
    {
        if (!m_BaseDataDic.ContainsKey(id))
        {
            return null;
        }
        return m_BaseDataDic[id];
    }


    /// <summary>
    /// 获得指定ID头像图片
    /// </summary>
    public string GetIcon(long id)
    {
        // Returns an empty string for an unknown id, as GetMiniIcon does.
        if (!m_BaseDataDic.ContainsKey(id))
        {
            return "";
        }
        return m_BaseDataDic[id].icon;
    }
    /// <summary>
    /// 获得指定ID头像小icon图片
    /// </summary>
    public string GetMiniIcon(long id)
    {
        if (!m_BaseDataDic.ContainsKey(id))
        {
            return "";
        }
        return m_BaseDataDic[id].miniIcon;
    }
}
