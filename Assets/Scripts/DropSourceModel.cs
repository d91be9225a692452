/*
 * Holds one cached role, equipment or item object, as data or as config. It turns that object's
 * configured drop types and drop levels into a sorted list of DropSourceData entries for the
 * drop-source window. ShowDropSourceInfo stores the object and opens the window, and
 * GetDropSourceList later reads that cache, so the store must come first. Functions gated by GM
 * switches are left out, and level-based types expand into one entry per drop level.
 */
using System.Collections.Generic;
using YoukiaCore;

/// <summary>
/// 掉落途径
/// </summary>
public class DropSourceModel
{
    /// <summary>
    /// Creates the single shared instance lazily on first access; nothing here resets it.
    /// </summary>
    public static DropSourceModel Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new DropSourceModel();
            }
            return m_Instance;
        }
    }
    private static DropSourceModel m_Instance;

    private object m_nCacheData;

    /// <summary>
    /// 缓存数据
    /// </summary>
    public object CacheData
    {
        get { return m_nCacheData; }
    }

    /// <summary>
    /// 显示掉落途径弹窗
    /// </summary>
    /// <param name="data"></param>
    public void ShowDropSourceInfo(object data)
    {
        // The object is kept until the next call replaces it, so the list always reflects the last
        // object shown.
        m_nCacheData = data;
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.DropSourceWindow);
    }

    /// <summary>
    /// 获取掉落途径列表
    /// </summary>
    /// <returns></returns>
    public List<DropSourceData> GetDropSourceList()
    {
        List<DropSourceData> dropSourceDataList = new List<DropSourceData>();

        if (m_nCacheData == null)
        {
            return dropSourceDataList;
        }

        int[] dropTypes = null;
        long[] dropLevels = null;
        // Data objects look up their config by sid, while config objects are read directly; any
        // other type leaves dropTypes null and yields an empty list.
        if (m_nCacheData is RoleData)
        {
            RoleData roleData = m_nCacheData as RoleData;
            RoleConfig roleConfig = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(roleData.sid);
            dropTypes = roleConfig.dropTypes;
            dropLevels = roleConfig.dropLevels;
        }
        else if (m_nCacheData is RoleConfig)
        {
            RoleConfig roleConfig = m_nCacheData as RoleConfig;
            dropTypes = roleConfig.dropTypes;
            dropLevels = roleConfig.dropLevels;
        }
        else if (m_nCacheData is EquipData)
        {
            EquipData equipData = m_nCacheData as EquipData;
            EquipConfig equipConfig = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(equipData.sid);
            dropTypes = equipConfig.dropTypes;
            dropLevels = equipConfig.dropLevels;
        }
        else if (m_nCacheData is EquipConfig)
        {
            EquipConfig equipConfig = m_nCacheData as EquipConfig;
            dropTypes = equipConfig.dropTypes;
            dropLevels = equipConfig.dropLevels;
        }
        else if (m_nCacheData is ItemData)
        {
            ItemData itemData = m_nCacheData as ItemData;
            ItemConfig itemConfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(itemData.sid);
            dropTypes = itemConfig.dropTypes;
            dropLevels = itemConfig.dropLevels;
        }
        else if (m_nCacheData is ItemConfig)
        {
            ItemConfig itemConfig = m_nCacheData as ItemConfig;
            dropTypes = itemConfig.dropTypes;
            dropLevels = itemConfig.dropLevels;
        }

        if (dropTypes == null) //没有掉落
        {
            return dropSourceDataList;
        }

        dropSourceDataList = GetDropSourceDataList(dropTypes, dropLevels);
        return dropSourceDataList;
    }

    /// <summary>
    /// 获取掉落途径列表
    /// </summary>
    /// <param name="droptypes"></param>
    /// <param name="dropLevels"></param>
    /// <returns></returns>
    public List<DropSourceData> GetDropSourceDataList(int[] droptypes, long[] dropLevels)
    {
        List<DropSourceData> dropSourceDataList = new List<DropSourceData>();
        List<long> _dropLevels = new List<long>(dropLevels);

        bool addNormalLevel = false;
        // Types 1, 2 and 3 are skipped when any drop level exists and instead set a flag that
        // later adds one NormalLevel entry per level; with no levels they are cast like any other
        // function id. Example: types [1, 5] with levels [101, 102] give entries for function 5,
        // NormalLevel 101 and NormalLevel 102.
        for (int i = 0; i < droptypes.Length; i++)
        {
            //副本类型 掉落表读副本表
            if (3 == droptypes[i] || 2 == droptypes[i] || 1 == droptypes[i])
            {
                if (_dropLevels.Count > 0)
                {
                    addNormalLevel = true;
                    continue;
                }
            }

            FUNCTION_ID functionId = (FUNCTION_ID)droptypes[i];

            //部分functiong需要取gm表
            if (CheckIsLimitByGM(functionId))
            {
                continue;
            }
            var dropSourceData = GetDropSourceData(functionId);
            dropSourceDataList.Add(dropSourceData);
        }

        if (addNormalLevel)
        {
            for (int j = 0; j < _dropLevels.Count; j++)
            {
                long dropLevel = _dropLevels[j];
                DropSourceData dropSourceData = GetDropSourceData(FUNCTION_ID.NormalLevel, dropLevel);
                dropSourceDataList.Add(dropSourceData);
            }
        }

        //根据 是不是未开启，是不是开启了功能 是不是关卡 编号排序集合
        dropSourceDataList.Sort(delegate(DropSourceData a, DropSourceData b)
        {
            // The weights rank the keys: jumpable entries come first (-100), then non-level before
            // level functions (10), then higher DropId first. Example: a jumpable and b not gives
            // 1 * -100 = -100, so a sorts ahead regardless of the other terms, which add at most
            // 11.
            return CheckEnableJump(a).CompareTo(CheckEnableJump(b))*(-100) +
                   CheckIsLevelFunc(a.DropType).CompareTo(CheckIsLevelFunc(b.DropType))*10 +
                   b.DropId.CompareTo(a.DropId);
        });

        return dropSourceDataList;
    }

    //是不是被gm表限制
    private bool CheckIsLimitByGM(FUNCTION_ID funcId)
    {
        // A listed function is hidden when its GM switch is off; every other function passes.
        if (funcId == FUNCTION_ID.TreasureLottery)
        {
            //宝物抽奖卡的 购买
            return !PlayerModel.Inst.IsOpenGM(Def.GMType.WineShop_TreasureCard);
        }
        else if (funcId == FUNCTION_ID.Treasure_Resolve)
        {
            return !PlayerModel.Inst.IsOpenGM(Def.GMType.WineShop_Treasure);
        }
        else if (funcId == FUNCTION_ID.TreasureBluePrint_Resolve)
        {
            return !PlayerModel.Inst.IsOpenGM(Def.GMType.WineShop_Treasure);
        }
        return false;
    }

    /// <summary>
    /// 获取掉落途径实体
    /// </summary>
    /// <param name="type"></param>
    /// <param name="id"></param>
    /// <returns></returns>
    public DropSourceData GetDropSourceData(FUNCTION_ID type, long id = 0)
    {
        DropSourceData dropSourceData = new DropSourceData(type, id);
        return dropSourceData;
    }

    public bool CheckIsLevelFunc(FUNCTION_ID id)
    {
        // Only these three level kinds count as level functions for the sort.
        if (id == FUNCTION_ID.NormalLevel || id == FUNCTION_ID.EleteLevel || id == FUNCTION_ID.PurgatoryLevel)
        {
            return true;
        }
        return false;
    }

    public bool CheckEnableJump(DropSourceData data)
    {
        // An entry is jumpable only when its function is open and, for a nonzero DropId, the level
        // model also allows the jump; function entries built with id 0 skip the level check.
        if (!(FunctionModel.Instance.IsOpen(data.DropType))
        ||(data.DropId != 0 && !LevelModel.Instance.CheckEnableJump(data.DropId)))
        {
            return false;
        }
        return true;
    }
}
