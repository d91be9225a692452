/*
 * Keeps the player's learned wisdom entries and their levels on top of the WisdomConfig table,
 * which the constructor loads once. Server replies come in through Init(ErlArray),
 * OnReceiveStudyWisdom and OnReceiveResetWisdom. Each rewrites the learned dictionary and then
 * calls CalcAttrs, which rebuilds the attribute/level pairs and raises the attribute recalculation
 * event. Upgrade checks combine the max level, the point cost and per-level prerequisite strings
 * read from the config. The Send methods check locally before calling the network, and the
 * callbacks deduct the spent resources locally. A lazily created singleton holds all state, and
 * Dispose clears it and drops the instance so the next access rebuilds it from config.
 */
using System;
using System.Collections.Generic;
using System.Text;
using YoukiaCore;
using YoukiaUnity.App;
using ChuMeng;
using UnityEngine;

public class WisdomModel : ModelBase
{
    /// <summary>
    /// Singleton backing field; null until the first Instance access, and set back to null by
    /// Dispose.
    /// </summary>
    private static WisdomModel m_instance;

    /// <summary>
    /// 已学习的悟性列表
    /// </summary>
    private Dictionary<long, WisdomData> m_nWisdomList;

    /// <summary>
    /// 军事和内政类型对应的悟性列表
    /// </summary>
    private Dictionary<WisdomType, List<long>> m_TypeDic;
    
    /// <summary>
    /// 基本数据
    /// </summary>
    private Dictionary<long, WisdomConfig> m_BaseDataDic;

    /// <summary>
    /// 悟性对应属性列表
    /// </summary>
    private List<KeyValuePair<long, int>> m_AttrIdDic;

    /// <summary>
    /// UI的连线列表   UIId <悟性id，uiId>
    /// </summary>
    private Dictionary<int, List<KeyValuePair<long, long>>> m_kUiLineDic = new Dictionary<int, List<KeyValuePair<long, long>>>();

    /// <summary>
    /// 重置价格
    /// </summary>
    private int m_nResetCostGold;

    /// <summary>
    /// 重置道具ID
    /// </summary>
    private long m_nResetCostItemId = 11301;


    public static WisdomModel Instance
    {          
        get 
        {            
            // Created on first access; the constructor reads ConfigManager, so config must already
            // be loaded before anything touches Instance.
            if(m_instance == null)
            {
                m_instance = new WisdomModel();
            }
            return m_instance;
           }      
    }


    /// <summary>
    /// Read live from the player's wisdom coin count on every access; nothing is cached in this
    /// model.
    /// </summary>
    public long RemainPoint
    {
        get { return PlayerModel.Inst.GetCoinCount(ResType.Res_Wisdom); }
    }


    /// <summary>
    /// These getters return the model's own collections, not copies, so a caller that mutates them
    /// changes model state directly.
    /// </summary>
    public Dictionary<long, WisdomData> WisdomList
    {
        get { return m_nWisdomList; }
    }

    public Dictionary<WisdomType, List<long>> TypeDic
    {
        get { return m_TypeDic; }
    }

    public Dictionary<long, WisdomConfig> BaseDataDic
    {
        get { return m_BaseDataDic; }
    }

    public List<KeyValuePair<long, int>> AttrIdDic
    {
        get { return m_AttrIdDic; }
    }

    public Dictionary<int, List<KeyValuePair<long, long>>> UILineDic
    {
        get { return m_kUiLineDic; }
    }

    public int ResetCostGold
    {
        get { return m_nResetCostGold; }
    }

    public long ResetCostItemId
    {
        get { return m_nResetCostItemId; }
    }

    public WisdomModel()
    {
        m_BaseDataDic = new Dictionary<long, WisdomConfig>();
        m_TypeDic = new Dictionary<WisdomType, List<long>>();
        m_nWisdomList = new Dictionary<long, WisdomData>();
        m_AttrIdDic = new List<KeyValuePair<long, int>>();

        // Copies the config entries into a list so they can be walked by index.
        List<WisdomConfig> dataList = new List<WisdomConfig>(ConfigManager.Instance.GetConfigDic<WisdomConfig>());
        for (int i = 0; i < dataList.Count; i++)
        {
            WisdomConfig tmpData = dataList[i];
            
            // Every config entry goes into the base dictionary whatever its type; a repeated id
            // overwrites the earlier entry.
            m_BaseDataDic[tmpData.id] = tmpData;

            WisdomType wisdomType = (WisdomType)tmpData.type;
            // Only Military and Affair entries are grouped by type and contribute UI line data;
            // other types exist only in the base dictionary.
            if(wisdomType == WisdomType.Military || wisdomType == WisdomType.Affair)
            {
                if (!m_TypeDic.ContainsKey(wisdomType))
                {
                    m_TypeDic[wisdomType] = new List<long>();
                }

                m_TypeDic[wisdomType].Add(tmpData.id);

                // 连线信息
                foreach (string lineData in tmpData.lineList)
                {
                    // Empty line strings are skipped, so a config row with no lines adds nothing
                    // to the line dictionary.
                    if (lineData != "")
                    {
                        // Each line string is split on '#' into a prerequisite wisdom id and a
                        // comma list of UI ids. For example, "5#3,4" on wisdom 9 adds the pair (9,
                        // 5) under both UI id 3 and UI id 4.
                        string[] dataArray = GameUtils.Str2StrArray(lineData, '#');
                        long preWisdomId = GameUtils.Str2Long(dataArray[0]);
                        int[] idsArray = GameUtils.Str2IntArray(dataArray[1],',');
                        for (int j = 0; j < idsArray.Length; j++)
                        {
                            if (!m_kUiLineDic.ContainsKey(idsArray[j]))
                            {
                                m_kUiLineDic[idsArray[j]] = new List<KeyValuePair<long, long>>();
                            }
                            // The outer key is the UI id; each pair holds this wisdom's id and
                            // then its prerequisite id, so one UI id can collect lines from
                            // several wisdoms.
                            m_kUiLineDic[idsArray[j]].Add(new KeyValuePair<long, long>(tmpData.id, preWisdomId));
                        }
                    }
                }
            }
        }

        // The reset gold cost is parsed once from the global definitions and stays fixed for the
        // life of this instance.
        m_nResetCostGold = GameUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.Wisdom_ResetCost));
    }
    
    /// <summary>
    /// Parameterless overload; it does nothing, and the learned data only arrives through
    /// Init(ErlArray).
    /// </summary>
    public void Init()
    {
        
    }

    /// <summary>
    /// 请求悟性信息后的回调
    /// </summary>
    /// <param name="data"></param>
    public void Init(ErlArray data)
    {
        // Cleared first so the server list fully replaces any previous state instead of merging
        // with it.
        m_nWisdomList.Clear();
        
        ErlArray array = null;
        for (int i = 0; i < data.Value.Length; ++i)
        {
            // Each element is expected to be an array whose first value is the wisdom id and whose
            // second is its level.
            array = data.Value[i] as ErlArray;

            long id = long.Parse(array.Value[0].getValueString());
            int lv = int.Parse(array.Value[1].getValueString());

            // Ids with no config entry are dropped without a log, so they never reach attributes
            // or level checks.
            if (m_BaseDataDic.ContainsKey(id))
            {
                WisdomData tmpData = new WisdomData(id, lv);

                m_nWisdomList[id] = tmpData;
            }
        }

        // Passing false raises the attribute event without asking for a fight value recalculation
        // on the initial load.
        CalcAttrs(false);
    }

    public override void Dispose()
    {
        // Clears the learned state and the attribute pairs, then nulls the singleton so the next
        // Instance access builds a fresh model from config; the base and type dictionaries are not
        // cleared.
        base.Dispose();

        m_nWisdomList.Clear();
        m_AttrIdDic.Clear();
        m_instance = null;
    }
  
    /// <summary>
    /// 请求学习悟性
    /// </summary>
    /// <param name="id"></param>
    public void SendStudyWisdom(long id)
    {
        // The local check runs with popups on, so the player sees why nothing was sent.
        if (!CheckEnableLevelUp(id))
        {
            return;
        }
        // The id is captured by the lambda, so the callback updates the same wisdom that was
        // requested.
        GameNetBase.getNet<UserInfoNet>().SendWisdomUpgrade(id, (bSucceed) =>
        {
            OnReceiveStudyWisdom(id, bSucceed);
        });
    }

    /// <summary>
    /// 学习后的回调
    /// </summary>
    /// <param name="sid"></param>
    /// <param name="bSucceed"></param>
    public void OnReceiveStudyWisdom(long sid, bool bSucceed)
    {
        // A failed reply changes nothing: no points are spent and no level is raised.
        if (!bSucceed)
        {
            return;
        }
        // 消耗悟性点数
        int cost = GetWisdomCost(sid);
        // The cost is read before UpLevel, while GetLevel still returns the old level, so the
        // deduction matches the price that was checked. Swapping the order would charge the next
        // level's price.
        PlayerModel.Inst.UseCoinResource(ResType.Res_Wisdom, cost);
        // 更新等级
        if (!m_nWisdomList.ContainsKey(sid))
        {
            // A first-time learn creates the entry at level 0 and then goes through the same
            // UpLevel call as an existing entry.
            WisdomData data = new WisdomData(sid, 0);
            m_nWisdomList[sid] = data;
        }
        m_nWisdomList[sid].UpLevel();

        // 更新战斗力
        bool calcFightValue = false;
        // A missing config leaves the flag false, so the attribute event is raised without a fight
        // value recalculation.
        if (m_BaseDataDic.ContainsKey(sid))
        {
            calcFightValue = m_BaseDataDic[sid].ifChangeFightValue;
        }
        CalcAttrs(calcFightValue);

        //提示
        PopViewManager.Instance.ShowFloatView(Lang.get("Wisdom_Tip_StudySucced"), 0.5f, 0, false);

        // UI refresh and red-point update come last, after points, level and attributes are
        // already consistent.
        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.Widom_Update, new object[0]);
        RedPointModel.Instance.OnReceiveWisdomUpdate();
        
    }

    // -------- 重置悟性 ----------

    /// <summary>
    /// 重置悟性
    /// </summary>
    public bool CheckEnableResetWisdom()
    {
        // Nothing learned means nothing to reset; the tip popup is shown and the check fails.
        if (m_nWisdomList.Count == 0)
        {
            PopViewManager.Instance.ShowPopView(Lang.get("Wisdom_Tip_Reset1"));
            return false;
        }

        // Owning the reset item short-circuits the gold check, so the item takes priority over
        // gold.
        if (GetIsResetWisdomByItem())
            {
            return true;
            }

        // Gold is checked only when no reset item is owned; a shortfall opens the
        // not-enough-currency prompt.
        if (PlayerModel.Inst.GetCoinCount(ResType.Res_Rmb) < m_nResetCostGold)
            {
            GameUtils.ShowNoEnoughRmb();
            return false;
        }

        return true;
    }

    public bool GetIsResetWisdomByItem()
    {
        // Returns true when at least one reset item is in the bag; the item id is the field
        // initialised above.
        int itemCount = BagManager.Inst.GetItemDataCountBySid(m_nResetCostItemId);

        if (itemCount > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 请求重置悟性
    /// </summary>
    public void SendResetWisdom()
    {
        // Repeats the rules of CheckEnableResetWisdom but returns silently, with no popups.
        if (m_nWisdomList.Count == 0)
        {
            return ;
        }

        bool bUseItem = false;

        // 判断消耗重洗符 
        int itemCount = BagManager.Inst.GetItemDataCountBySid(m_nResetCostItemId);
        // The payment choice is made here, before the request, using the same item-first rule.
        if (itemCount > 0)
        {
            bUseItem = true;
        }
        else
        {
            if (PlayerModel.Inst.GetCoinCount(ResType.Res_Rmb) < m_nResetCostGold)
            {
                return ;
            }
        }

        // bUseItem is captured when the request is sent, so the callback deducts whichever
        // resource was chosen then, even if the bag changes before the reply arrives.
        GameNetBase.getNet<UserInfoNet>().SendWisdomReset((msg) =>
        {
            OnReceiveResetWisdom(bUseItem, msg);
        });
    }
    
    /// <summary>
    /// 重置后的回调
    /// </summary>
    public void OnReceiveResetWisdom(bool bUseItem, ErlArray array)
    {
        // 是否重算战斗力
        bool calcFightValue = false;
        // The fight value flag is gathered from the learned entries before they are cleared; if
        // any one of them has ifChangeFightValue set, the recalculation is requested.
        List<WisdomData> dataList = new List<WisdomData>(m_nWisdomList.Values);
        for (int i = 0; i < dataList.Count; i++)
        {
            calcFightValue |= dataList[i].BaseData.ifChangeFightValue;
        }

        // Every learned wisdom is removed locally, which leaves all levels at 0 and all wisdoms
        // locked.
        m_nWisdomList.Clear();

        // 获得返还的悟性点
        var AwardList = PlayerModel.Inst.ParseAward(array, 2);

        // 扣除消耗的资源（在此扣除资源，是为了返还点数后显示信息正确）
        if(!bUseItem)
        {
        // Gold path: deducts the fixed reset price read in the constructor.
        PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, m_nResetCostGold);
        }
        else
        {
            // Item path: removes exactly one reset item.
            BagManager.Inst.RemoveItemData(m_nResetCostItemId, 1, true);
        }

        //提示
        PopViewManager.Instance.ShowFloatView(Lang.get("Wisdom_Tip_ResetSucceed"), 0.5f, 0, false);
        
        // 更新属性
        CalcAttrs(calcFightValue);
        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.Widom_Update, new object[0]);
        RedPointModel.Instance.OnReceiveWisdomUpdate();
    }

    /// <summary>
    /// 重算属性并派发属性重算事件
    /// </summary>
    private void CalcAttrs(bool calcFightValue)
    {
        // Rebuilt from scratch each time, so the list always mirrors the current learned
        // dictionary.
        m_AttrIdDic.Clear();
        List<WisdomData> dataList = new List<WisdomData>(m_nWisdomList.Values);
        for (int i = 0; i < dataList.Count; i++)
        {
            // The pair holds the config attribute id and the zero-based level index, so a wisdom
            // at level 3 adds index 2. GetUpgradeDesc uses the same lv - 1 index.
            m_AttrIdDic.Add(new KeyValuePair<long, int>(dataList[i].BaseData.attr, dataList[i].Lv - 1));
        }

        // Listeners receive the source tag and the flag that says whether fight value must be
        // recalculated.
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, new object[] { AddAttrSource.Wisdom, calcFightValue });
    }

    /// <summary>
    /// 得到悟性Config
    /// </summary>
    public WisdomConfig GetConfig(long id)
    {
        WisdomConfig data = null;

        // Returns null for unknown ids; id 0 is treated as "no wisdom" and is not logged.
        if (!m_BaseDataDic.TryGetValue(id, out data))
        {
            if (id != 0)
            {
                Log.Error("WisdomId: " + id + ", is not exist!");
            }
        }

        return data;
    }

    /// <summary>
    /// 是否已解锁
    /// </summary>
    /// <param name="sid"></param>
    /// <returns></returns>
    public bool IsUnlock(long sid)
    {
        // A wisdom counts as unlocked as soon as it has an entry, whatever its level.
        if (m_nWisdomList.ContainsKey(sid))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 当前等级
    /// </summary>
    /// <param name="sid"></param>
    /// <returns></returns>
    public int GetLevel(long sid)
    {
        int lv = 0;
        // Unlearned wisdoms report level 0, which the cost, prerequisite and description methods
        // use as the first-level index.
        if (m_nWisdomList.ContainsKey(sid))
        {
            return m_nWisdomList[sid].Lv;
        }
        return lv;
    }

    /// <summary>
    /// Evaluates every config entry without stopping early and with popups off; it gives the same
    /// answer as CheckAllWisdomEnableOp.
    /// </summary>
    public bool CheckExistWisdomEnableLevelUp()
    {
        bool result = false;

        List<long> wisdomIdList = new List<long>(m_BaseDataDic.Keys);
        for (int i = 0; i < wisdomIdList.Count; i++)
        {
            result |= CheckEnableLevelUp(wisdomIdList[i], false);
        }

        return result;
    }

    /// <summary>
    /// 检查是否可升级
    /// </summary>
    public bool CheckEnableLevelUp(long id, bool needLog = true)
    {

        // An unknown id fails with a warning, and this happens even when needLog is false.
        WisdomConfig tmpData = GetConfig(id);
        if (tmpData == null)
        {
            Log.Warning("The wisdom is not exist,  id: " + id);
            return false;
        }

        // 如果是最高等级，不可升级
        int curlv = GetLevel(id);
        // At or above maxLv there is no next level, so the check fails before cost or
        // prerequisites are read.
        if (curlv >= tmpData.maxLv)
        {
            if (needLog)
            {
                PopViewManager.Instance.ShowPopView(Lang.get("Wisdom_Tip_MaxLevel"));
            }

            return false;
        }

        // 如果悟性点数不足，不可升级
        if (RemainPoint < GetWisdomCost(id))
        {
            if (needLog)
            {
                PopViewManager.Instance.ShowPopView(Lang.get("Wisdom_Tip_RemainPoint"));
            }
            return false;
        }

        // 前置条件类型，无需前置条件，可学习
        PreType preType = GetPreType(id, curlv);
        // PreType.None, which is also the default when the type slot is 0, means the upgrade has
        // no prerequisites.
        if (preType == PreType.None)
        {
            return true;
        }

        // 查询是否符合前置条件（各前置条件依次相与或者相或）
        List<KeyValuePair<long, int>> preCondition = GetPreCondition(tmpData, curlv);
        // And starts true and can only be cleared; Or starts false and only needs one condition
        // met.
        bool preResult = (preType == PreType.And);
        int preWisdomNeedLv = 0;
        int preWisdomCurLv = 0;
        long preWisdomId = 0;
        for (int i = 0; i < preCondition.Count; i++)
        {
            preWisdomId = preCondition[i].Key;
            preWisdomNeedLv = preCondition[i].Value;

            // 如果前置条件表读取不正确，
            if (preWisdomId == 0 || preWisdomNeedLv == 0)
            {
                // An entry with id 0 or required level 0 counts as met: it leaves an And result
                // unchanged and forces an Or result true.
                if (preType == PreType.And)
                {
                    preResult = preResult & true;
                }
                else
                {
                    preResult = true;
                }
            }
            else if (preWisdomNeedLv > 0)
            {
                preWisdomCurLv = GetLevel(preWisdomId);

                // For example, conditions (5,2) and (6,1) with wisdom 5 at level 2 and wisdom 6 at
                // level 0 give false under And and true under Or.
                if (preType == PreType.And)
                {
                    preResult = preResult & (preWisdomNeedLv <= preWisdomCurLv);
                }
                else
                {
                    preResult = preResult | (preWisdomNeedLv <= preWisdomCurLv);
                }
            }
        }

        // The tip lists each prerequisite, coloured by whether it is met, and is built only when
        // the check fails with logging on.
        if (!preResult && needLog)
        {
            string tip = GetPreConditionTip(tmpData, curlv);
            PopViewManager.Instance.ShowPopView(tip);
        }

        return preResult;
    }

    public bool CheckReachMaxLevel(long id)
    {
        // Unknown ids report false, meaning "not maxed", after a warning.
        WisdomConfig tmpData = GetConfig(id);
        if (tmpData == null)
        {
            Log.Warning("The wisdom is not exist,  id: " + id);
            return false;
        }

        // 检查是否已到达最高等级
        int curlv = GetLevel(id);
        if (curlv >= tmpData.maxLv)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Stops at the first upgradable wisdom; popups are off.
    /// </summary>
    public bool CheckAllWisdomEnableOp()
    {
        bool result = false;

        List<long> wisdomIdList = new List<long>(m_BaseDataDic.Keys);
        for (int i = 0; i < wisdomIdList.Count; i++)
        {
            result |= CheckEnableLevelUp(wisdomIdList[i], false);

            if (result)
            {
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Same early-exit scan as above, limited to configs whose int type matches the requested enum
    /// value.
    /// </summary>
    public bool CheckWisdomEnableOpByType(WisdomType type)
    {
        bool result = false;

        List<long> wisdomIdList = new List<long>(m_BaseDataDic.Keys);
        for (int i = 0; i < wisdomIdList.Count; i++)
        {
            WisdomConfig tmpData = GetConfig(wisdomIdList[i]);
            if (tmpData != null && tmpData.type == (int)type)
            {
                result |= CheckEnableLevelUp(wisdomIdList[i], false);

                if (result)
                {
                    break;
                }
            }
            
        }

        return result;
    }

    /// <summary>
    /// 前置条件类型
    /// </summary>
    private PreType GetPreType(long sid, int lv)
    {
        // Defaults to 0 when the config is missing or the wisdom is maxed, which casts to the
        // no-prerequisite type.
        int preType = 0;
        WisdomConfig tmpData = GetConfig(sid);
        if (tmpData != null && lv < tmpData.maxLv)
        {
            // preType is indexed by the current level, so slot lv describes the upgrade from lv to
            // lv + 1.
            preType = tmpData.preType[lv];
        }

        return (PreType)preType;
    }

    /// <summary>
    /// 得到依赖的前置条件等级列表
    /// </summary>
    /// <returns></returns>
    public List<KeyValuePair<long, int>> GetPreCondition(WisdomConfig data, int lv)
    {
        List<KeyValuePair<long, int>> preList = new List<KeyValuePair<long, int>>();
        // Returns null rather than an empty list at max level, and callers must handle that.
        if (lv >= data.maxLv)
        {
            return null;
        }
        
        // Like preType, the condition string is selected by the current level.
        string preCondition = data.preCondition[lv];

        // Entries are separated by '|' and each is "id#level"; for example "5#2|6#1" yields (5,2)
        // and (6,1).
        string[] preArray = preCondition.Split('|');
        foreach (string pre in preArray)
        {
            string[] preConditionArray = pre.Split('#');
            long id = GameUtils.Str2Long(preConditionArray[0]);
            int lvCondition = GameUtils.Str2Int(preConditionArray[1]);
            preList.Add(new KeyValuePair<long, int>(id, lvCondition));
        }

        return preList;
    }


    /// <summary>
    /// 得到前置条件的弹出提示
    /// </summary>
    /// <param name="data"></param>
    /// <param name="lv"></param>
    /// <returns></returns>
    public string GetPreConditionTip(WisdomConfig data, int lv)
    {
        
        // A null list only happens at or above max level; it logs a warning and returns an empty
        // tip.
        List<KeyValuePair<long, int>> preCondition = GetPreCondition(data, lv);
        if (preCondition == null)
        {
            Log.Warning("The wisdom condition is not exist,  wisdomId :" + data.id + ",  lv:" + lv);

            return "";
        }

        StringBuilder builder = new StringBuilder();
        // preType value 1 adds the PreAnd header and 2 adds the PreOr header; any other value adds
        // no header.
        if (1 == data.preType[lv])
        {
            builder.AppendLine(Lang.get("Wisdom_Tip_PreAnd"));
        }
        else if (2 == data.preType[lv])
        {
            builder.AppendLine(Lang.get("Wisdom_Tip_PreOr"));
        }

        // Each prerequisite shows its required level in green when the current level reaches it,
        // and in red otherwise.
        for (int i = 0; i < preCondition.Count; i++)
        {
            long id = preCondition[i].Key;
            int needLv = preCondition[i].Value;
            WisdomConfig preData = GetConfig(id);
            if (preData != null)
            {
                int curLv = GetLevel(id);
                if (curLv >= needLv)
                {
                    builder.Append(Lang.get("Wisdom_Tip_Level", preData.name, string.Format("<color=#00ff00>{0}</color>", needLv)));
                }
                else
                {
                    builder.Append(Lang.get("Wisdom_Tip_Level", preData.name, string.Format("<color=#ff0000>{0}</color>", needLv)));
                }

                // Entries are joined with the Common_Or text, with none after the last. Entries
                // whose config is missing are skipped along with their separator.
                if (i != preCondition.Count - 1)
                {
                    builder.Append(Lang.get("Common_Or"));
                }
            }
        }

        return builder.ToString();
    }

    /// <summary>
    /// 悟性升级消耗的悟性点
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public int GetWisdomCost(long id)
    {
        // Unknown or maxed wisdoms cost 0.
        WisdomConfig tmpData = GetConfig(id);
        if (tmpData == null)
        {
            return 0;
        }
        int curlv = GetLevel(id);
        if (curlv >= tmpData.maxLv)
        {
            return 0;
        }

        // The cost array is indexed by the current level, so a wisdom at level 2 pays cost[2] to
        // reach level 3.
        return tmpData.cost[curlv];
    }

    /// <summary>
    /// 得到升级后的描述
    /// </summary>
    /// <param name="sid"></param>
    /// <returns></returns>
    public string GetUpgradeDesc(long sid, int lv)
    {
        // An unknown id returns the empty string.
        string str = "";
        WisdomConfig baseData = GetConfig(sid);

        if (baseData == null)
        {
            return str;
        }

        int maxLv = baseData.maxLv;
        List<string> descParam = new List<string>();

        List<string> curValueStr = new List<string>();
        // Current values exist only once learned; at level 0 the list stays empty.
        if (lv > 0)
        {
            // Attribute values use the zero-based level index lv - 1, matching CalcAttrs.
            curValueStr = AddAttrModel.Instance.GetValueDesc(baseData.attr, lv - 1 );
        }
        List<string> nextValueStr = AddAttrModel.Instance.GetValueDesc(baseData.attr, lv);

        if (maxLv > lv)
        {
            // An unlearned wisdom shows "0" as each current value, next to the first-level value.
            if (lv == 0)
            {
                for (int i = 0; i < nextValueStr.Count; i++)
                {
                    descParam.Add(string.Format("<color=#00ff00>{0}</color>", "0"));
                    descParam.Add(string.Format("<color=#00ff00>{0}</color>", nextValueStr[i]));
                }
                str = string.Format(baseData.desc, descParam.ToArray());
            }
            else if (maxLv == lv)
            {
                for (int i = 0; i < curValueStr.Count; i++)
                {
                    descParam.Add(string.Format("<color=#00ff00>{0}</color>", curValueStr[i]));
                    descParam.Add(string.Format("<color=#00ff00>{0}</color>", Lang.get("Common_ReachMaxLevel")));
                }
                str = string.Format(baseData.desc, descParam.ToArray());
            }
            else
            {
                // Pads the shorter list with 0 so every slot adds a current/next pair. For
                // example, one current value and two next values give cur0, next0, 0, next1.
                for (int i = 0, endNum = Mathf.Max(curValueStr.Count, nextValueStr.Count); i < endNum; i++)
                {
                    if (curValueStr.Count >= i + 1)
                    {
                        descParam.Add(string.Format("<color=#00ff00>{0}</color>", curValueStr[i]));
                    }
                    else
                    {
                        descParam.Add(string.Format("<color=#00ff00>{0}</color>", 0));
                    }

                    if (nextValueStr.Count >= i + 1)
                    {
                        descParam.Add(string.Format("<color=#00ff00>{0}</color>", nextValueStr[i]));
                    }
                    else
                    {
                        descParam.Add(string.Format("<color=#00ff00>{0}</color>", 0));
                    }
                }
                // desc is expected to take its placeholders in current/next pairs, in the order
                // the parameters were added.
                str = string.Format(baseData.desc, descParam.ToArray());
            }
        }
        else
        {
            // At or above max, the values shown are those of the last level (maxLv - 1), each
            // paired with the reached-max text.
            curValueStr = AddAttrModel.Instance.GetValueDesc(baseData.attr, baseData.maxLv - 1);
            for (int i = 0; i < curValueStr.Count; i++)
            {
                descParam.Add(string.Format("<color=#00ff00>{0}</color>", curValueStr[i]));
                descParam.Add(string.Format("<color=#00ff00>{0}</color>", Lang.get("Common_ReachMaxLevel")));
            }
            str = string.Format(baseData.desc, descParam.ToArray());
        }

        return str;
    }
}
