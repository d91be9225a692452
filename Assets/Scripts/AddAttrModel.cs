/*
 * Builds, stores and formats the game's attribute bonuses. The constructor loads the bonus and
 * translation config tables and subscribes CalcSumAttr to the AddAttrRecalculate event. Each
 * recalculation collects (config sid, level) pairs and ready-made AttrData from many other models,
 * expands the pairs through GetSumCalcAttrData's id:value cells, and sums the constant, percent
 * and final-constant parts per AddAttrType into m_FinalAttrDic. Sources named in the event
 * arguments also get a per-source list in m_AddAttrSourceDic, which the town and
 * resource-collection methods read. Bonuses are applied as (x + constant) * (1 + percent) + final
 * constant, for queue times, hero stats and collect rates. The remaining methods turn AttrData
 * into localized, optionally colored text, including town, Sociaty and office bonuses.
 */
using EventDefine;
using SPieces;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using YoukiaCore;
using YoukiaUnity.App;

public class AddAttrModel : ModelBase
{
    /// <summary>
    /// Created eagerly by the static initializer. Dispose sets it back to null, so the next
    /// Instance read builds a new model, which rereads both config tables and subscribes to the
    /// recalculation event again.
    /// </summary>
    private static AddAttrModel m_Instance = new AddAttrModel();

    public static AddAttrModel Instance
    {
        get
        {
            // Only reached after Dispose has cleared the field; the recreated model starts with
            // empty totals until Init or an AddAttrRecalculate event runs.
            if (m_Instance == null)
            {
                m_Instance = new AddAttrModel();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Hands out the live per-source dictionary rather than a copy. It only holds sources that some
    /// CalcSumAttr call named in its arguments, and UpdateAttrDicType replaces each list wholesale.
    /// </summary>
    public Dictionary<AddAttrSource, List<AttrData>> AddAttrSouceDic
    {
        get
        {
            return m_AddAttrSourceDic;
        }
    }

    /// <summary>
    /// AddAttrConfig rows keyed by id. GetConfig and GetSumCalcAttrData read from here, and an
    /// unknown id yields null.
    /// </summary>
    private Dictionary<long, AddAttrConfig> m_BaseDataDic = new Dictionary<long, AddAttrConfig>();
    /// <summary>
    /// AttrTranslateConfig rows keyed by serverAttrName. GetAttrDataByActivityBuff uses them to
    /// turn a server-side name into a client AddAttrType and a percent flag.
    /// </summary>
    private Dictionary<string, AttrTranslateConfig> m_TranslateDataDic = new Dictionary<string, AttrTranslateConfig>();
    /// <summary>
    /// Totals over every source, one AttrData per AddAttrType, rebuilt from scratch by each
    /// CalcSumAttr. The GetSumAttrByType_* helpers, GetFinalValueAfterAttrInfluence and
    /// GetAllAttrToDescDic read it.
    /// </summary>
    private Dictionary<AddAttrType, AttrData> m_FinalAttrDic = new Dictionary<AddAttrType, AttrData>();
    /// <summary>
    /// Per-source totals: for each AddAttrSource, one AttrData per type. UpdateAttrDicType fills
    /// it, and GetFinalAttrListBySource and the town collection methods read it.
    /// </summary>
    private Dictionary<AddAttrSource, List<AttrData>> m_AddAttrSourceDic = new Dictionary<AddAttrSource, List<AttrData>>();

    public AddAttrModel()
    {
        // The config collection is copied into a list so the loop can index it. If two rows share
        // an id, the later row overwrites the earlier one.
        List<AddAttrConfig> cfgList = new List<AddAttrConfig>(ConfigManager.Instance.GetConfigDic<AddAttrConfig>());
        for (int i = 0; i < cfgList.Count; i++)
        {
            m_BaseDataDic[cfgList[i].id] = cfgList[i];
        }

        // Translation rows are keyed by serverAttrName in the same way; a duplicate name keeps the
        // last row seen.
        List<AttrTranslateConfig> lstTranslateData = new List<AttrTranslateConfig>(ConfigManager.Instance.GetConfigDic<AttrTranslateConfig>());
        for (int i = 0; i < lstTranslateData.Count; i++)
        {
            m_TranslateDataDic[lstTranslateData[i].serverAttrName] = lstTranslateData[i];
        }

        // After this, every dispatch of AddAttrRecalculate rebuilds the totals. Dispose removes
        // this same handler.
        YKApplication.Instance.GlobalEvent.AddEvent(eName.AddAttrRecalculate, CalcSumAttr, false, false);
    }

    /// <summary>
    /// 需要在PlayerModelInst之后执行Init方法
    /// </summary>
    public void Init()
    {
        // Passing null means no AddAttrSource and no bool are found. So only m_FinalAttrDic is
        // filled and the Flourish update is dispatched; no per-source list is built and heroes are
        // not recalculated.
        CalcSumAttr(null);
    }

    public override void Dispose()
    {
        base.Dispose();
        // Only the totals are cleared here. The configs and per-source lists go away with the
        // instance once m_Instance is nulled.
        m_FinalAttrDic.Clear();
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.AddAttrRecalculate, CalcSumAttr);

        m_Instance = null;
    }

    /// <summary>
    ///  多参数：AddAttrSource 重新计算加成项(多个叠加) bool param 是否重算武将属性
    /// </summary>
    private void CalcSumAttr(params object[] obj)
    {
        // Arguments are scanned by type. Each AddAttrSource is queued for a per-source rebuild, a
        // bool decides whether heroes are recalculated (if several bools are passed, the last one
        // wins), and any other argument is ignored. For example, arguments (AddAttrSource.Vip,
        // true) rebuild all totals, recalculate every hero, and rebuild only the Vip list.
        bool canRecalHeroProp = false;
        List<AddAttrSource> targetSource = new List<AddAttrSource>();
        if (obj != null && obj.Length > 0)
        {
            for (int i = 0; i < obj.Length; i++)
            {
                if (obj[i] is AddAttrSource)
                {
                    targetSource.Add((AddAttrSource)obj[i]);
                }
                else if (obj[i] is bool)
                {
                    canRecalHeroProp = (bool)obj[i];
                }
            }
        }
        // Totals are rebuilt from nothing on every call, so a source that stops granting an
        // attribute drops out instead of leaving a stale value behind.
        m_FinalAttrDic.Clear();
        // Two kinds of input are gathered. Config (sid, level) pairs still need expanding through
        // GetSumCalcAttrData; AttrData already built by their owners in attrDatas are summed as
        // they are.
        List<KeyValuePair<long, int>> targetAttrIdLst = new List<KeyValuePair<long, int>>();
        List<AttrData> attrDatas = new List<AttrData>();
        // The order of the source lists does not change the result, because every part is added
        // and every display flag is ORed.
        targetAttrIdLst.AddRange(TechnologyModel.Instance.AttrIdDic); 
        targetAttrIdLst.AddRange(WisdomModel.Instance.AttrIdDic);
        targetAttrIdLst.AddRange(FlourishModel.Instance.AttrIdDic_Cur);
        // Flourish contributes twice: config pairs for its current value, and ready-made debuff
        // AttrData.
        attrDatas.AddRange(FlourishModel.Instance.DebuffAttrs);
        targetAttrIdLst.AddRange(OfficialModel.Instance.AttrIdDic);
        targetAttrIdLst.AddRange(SeasonModel.Instance.AttrIdDic);
        targetAttrIdLst.AddRange(VIPModel.Inst.AttrIdDic);
        // Sociaty city bonuses are computed from the Sociaty's city list. Main towns are taken
        // from that same list, so a town gains a country buff only from a main town the Sociaty
        // also owns.
        attrDatas.AddRange(GetSociatyAddAttrDataByTownSids(SociatySystemModel.Inst.CityIdList));
        targetAttrIdLst.AddRange(MapTownModel.Inst.GetMineTownsActiveTechDic());
        targetAttrIdLst.AddRange(ResSkinModel.Inst.GetMineSkinAttrList());
        targetAttrIdLst.AddRange(DayAndNightModel.Inst.GetCurrDayAndNightAttrList());
        targetAttrIdLst.AddRange(BuffModel.Instance.AttrIdDic);
        // Activity buffs are stored as finished AttrData, so only their values are copied in.
        var buffList = new List<AttrData>(BuffModel.Instance.ActivityBuffList.Values);
        attrDatas.AddRange(buffList);
        // lordModel is used without a check, so the lord mansion building model must be available
        // before any recalculation.
        LordMansionItemData lordModel = BuildingManager.Inst.GetMatchBuildingModel<LordMansionItemData>(BuildingSID.LordMansion);
        targetAttrIdLst.AddRange(lordModel.AttrIdDic);

        for (int i = 0; i < targetAttrIdLst.Count; i++)
        {
            // Each pair's level is the index into the config's per-level arrays. A sid with no
            // config returns null and is skipped.
            List<AttrData> calcRes = GetSumCalcAttrData(targetAttrIdLst[i].Key, targetAttrIdLst[i].Value);
            if (calcRes == null)
            {
                continue;
            }

            for (int j = 0; j < calcRes.Count; j++)
            {
                // Entries typed None are skipped, so None never becomes a key in the totals.
                if (calcRes[j].m_nType == AddAttrType.None)
                {
                    continue;
                }

                AddAttrType type = calcRes[j].m_nType;
                if (!m_FinalAttrDic.ContainsKey(type))
                {
                    m_FinalAttrDic[type] = new AttrData(type);
                }
                // Numeric parts add up across sources, and each display flag becomes true if any
                // contributor set it. For example, a Technology constant of 50 and a Vip constant
                // of 30 on the same type give 80.
                m_FinalAttrDic[type].m_nConstant += calcRes[j].m_nConstant;
                m_FinalAttrDic[type].m_nPercent += calcRes[j].m_nPercent;
                m_FinalAttrDic[type].m_nFinalConstant += calcRes[j].m_nFinalConstant;
                m_FinalAttrDic[type].m_bShowPercent_Constant = m_FinalAttrDic[type].m_bShowPercent_Constant || calcRes[j].m_bShowPercent_Constant;
                m_FinalAttrDic[type].m_bShowPercent_Percent = m_FinalAttrDic[type].m_bShowPercent_Percent || calcRes[j].m_bShowPercent_Percent;
                m_FinalAttrDic[type].m_bShowPercent_FinalConstant = m_FinalAttrDic[type].m_bShowPercent_FinalConstant || calcRes[j].m_bShowPercent_FinalConstant;
            }
        }
        for(int i = 0; i < attrDatas.Count; i++)
        {
            // Ready-made AttrData are merged with the same sum-and-OR rule used for the expanded
            // config entries above.
            if (attrDatas[i].m_nType == AddAttrType.None) continue;
            AddAttrType type = attrDatas[i].m_nType;
            AttrData attr = attrDatas[i];
            if (!m_FinalAttrDic.ContainsKey(type))
            {
                m_FinalAttrDic[type] = new AttrData(type);
            }
            m_FinalAttrDic[type].m_nConstant += attr.m_nConstant;
            m_FinalAttrDic[type].m_nPercent += attr.m_nPercent;
            m_FinalAttrDic[type].m_nFinalConstant += attr.m_nFinalConstant;
            m_FinalAttrDic[type].m_bShowPercent_Constant = m_FinalAttrDic[type].m_bShowPercent_Constant || attr.m_bShowPercent_Constant;
            m_FinalAttrDic[type].m_bShowPercent_Percent = m_FinalAttrDic[type].m_bShowPercent_Percent || attr.m_bShowPercent_Percent;
            m_FinalAttrDic[type].m_bShowPercent_FinalConstant = m_FinalAttrDic[type].m_bShowPercent_FinalConstant || attr.m_bShowPercent_FinalConstant;
        }

        // Dispatched only after m_FinalAttrDic is complete, so listeners read the new totals.
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.Flourish_Internal_Update);
        // Runs only when a true bool was passed, and only after the totals are final.
        if (canRecalHeroProp)
        {
            BagManager.Inst.UpdateAllHeroAttr();
        }


        // Per-source lists are rebuilt last, and only for the sources passed in. A source passed
        // twice is simply rebuilt twice with the same result.
        for (int i = 0; i < targetSource.Count; i++)
        {
            //重新计算View那边属性
            this.UpdateAttrDicType(targetSource[i]);

        }

    }

    /// <summary>
    /// 计算任意类型AddAttrSource的属性加成
    /// </summary>
    /// <param name="source"></param>
    private void UpdateAttrDicType(AddAttrSource source)
    {
        // None carries no data, so nothing is written for it.
        if (source == AddAttrSource.None)
        {
            return;
        }
        // Each branch below fills one of two inputs: a (sid, level) list to expand, or a ready
        // AttrData list. A source that matches no branch leaves both empty and stores an empty
        // list.
        List<KeyValuePair<long, int>> targetAttrIdLst = new List<KeyValuePair<long, int>>();
        List<AttrData> calcResults = new List<AttrData>();
        if (source == AddAttrSource.Technology)
        {
            // The source model's list is only read below, never modified.
            targetAttrIdLst = TechnologyModel.Instance.AttrIdDic;
        }
        else if (source == AddAttrSource.Wisdom)
        {
            targetAttrIdLst = WisdomModel.Instance.AttrIdDic;
        }
        else if (source == AddAttrSource.Flourish_CurValue)
        {
            targetAttrIdLst = FlourishModel.Instance.AttrIdDic_Cur;
        }
        else if(source == AddAttrSource.Flourish_Debuff)
        {
            // Flourish debuffs, Sociaty cities and activity buffs arrive as finished AttrData, so
            // they go straight into calcResults and skip the config expansion.
            calcResults = FlourishModel.Instance.DebuffAttrs;
        }
        else if (source == AddAttrSource.Official)
        {
            targetAttrIdLst = OfficialModel.Instance.AttrIdDic;
        }
        else if (source == AddAttrSource.Season)
        {
            targetAttrIdLst = SeasonModel.Instance.AttrIdDic;
        }
        else if (source == AddAttrSource.Vip)
        {
            targetAttrIdLst = VIPModel.Inst.AttrIdDic;
        }
        else if (source == AddAttrSource.SocialCity)
        {
            calcResults = GetSociatyAddAttrDataByTownSids(SociatySystemModel.Inst.CityIdList);
        }
        else if (source == AddAttrSource.Buff)
        {
            targetAttrIdLst = BuffModel.Instance.AttrIdDic;
        }
        else if (source == AddAttrSource.ActivityBuff)
        {
            calcResults = new List<AttrData>(BuffModel.Instance.ActivityBuffList.Values);
        }
        else if (source == AddAttrSource.InternalAffair)
        {
            // InternalAffair reads the lord mansion building's pairs, the same ones CalcSumAttr
            // appends last to the overall totals.
            LordMansionItemData lordModel = BuildingManager.Inst.GetMatchBuildingModel<LordMansionItemData>(BuildingSID.LordMansion);
            targetAttrIdLst = lordModel.AttrIdDic;
        }
        else if (source == AddAttrSource.CityTech)
        {
            targetAttrIdLst = MapTownModel.Inst.GetMineTownsActiveTechDic();
        }
        else if (source == AddAttrSource.ResSkin)
        {
            targetAttrIdLst = ResSkinModel.Inst.GetMineSkinAttrList();
        }
        else if (source == AddAttrSource.DayAndNightBuff)
        {
            targetAttrIdLst = DayAndNightModel.Inst.GetCurrDayAndNightAttrList();
        }
        // Expanded entries are appended to any ready ones. Null results from missing configs are
        // dropped.
        for (int i = 0; i < targetAttrIdLst.Count; i++)
        {
            List<AttrData> calcRes = GetSumCalcAttrData(targetAttrIdLst[i].Key, targetAttrIdLst[i].Value);
            if (calcRes == null)
            {
                continue;
            }
            calcResults.AddRange(calcRes);
        }
        // Summing per type into a fresh dictionary gives one AttrData per AddAttrType for this
        // source, with flags ORed as in CalcSumAttr.
        Dictionary<AddAttrType, AttrData> tmpDic = new Dictionary<AddAttrType, AttrData>();
        for (int i = 0; i < calcResults.Count; i++)
        {
            if (calcResults[i].m_nType == AddAttrType.None)
            {
                continue;
            }
            AddAttrType type = calcResults[i].m_nType;
            AttrData attr = calcResults[i];
            // Within one source, the same type from different config ids is merged into a single
            // entry.
            if (!tmpDic.ContainsKey(type))
            {
                tmpDic[type] = new AttrData(type);
            }
            tmpDic[type].m_nConstant += attr.m_nConstant;
            tmpDic[type].m_nPercent += attr.m_nPercent;
            tmpDic[type].m_nFinalConstant += attr.m_nFinalConstant;
            tmpDic[type].m_bShowPercent_Constant = tmpDic[type].m_bShowPercent_Constant || attr.m_bShowPercent_Constant;
            tmpDic[type].m_bShowPercent_Percent = tmpDic[type].m_bShowPercent_Percent || attr.m_bShowPercent_Percent;
            tmpDic[type].m_bShowPercent_FinalConstant = tmpDic[type].m_bShowPercent_FinalConstant || attr.m_bShowPercent_FinalConstant;
        }

        // The new list replaces any earlier list for this source, so repeated recalculations do
        // not pile values up.
        m_AddAttrSourceDic[source] = new List<AttrData>(tmpDic.Values);
    }

    #region Inner

    /// <summary>
    /// Returns the total constant for a type, or 0 when no source grants it. The percent and
    /// final-constant helpers below follow the same pattern.
    /// </summary>
    private double GetSumAttrByType_Constant(AddAttrType type)
    {
        if (m_FinalAttrDic.ContainsKey(type))
        {
            return m_FinalAttrDic[type].m_nConstant;
        }
        return 0;
    }

    private double GetSumAttrByType_Percent(AddAttrType type)
    {
        if (m_FinalAttrDic.ContainsKey(type))
        {
            return m_FinalAttrDic[type].m_nPercent;
        }
        return 0;
    }

    private double GetSumAttrByType_FinalConstant(AddAttrType type)
    {
        if (m_FinalAttrDic.ContainsKey(type))
        {
            return m_FinalAttrDic[type].m_nFinalConstant;
        }
        return 0;
    }

    #endregion


    #region 用来计算加成：
    /// <summary>
    /// 传入一个原始数值，顺着一系列的属性值去改变，最终得出一个新的数值
    /// </summary>
    /// <param name="originValue">原始数值</param>
    /// <param name="attr">影响原始数值的属性类型</param>
    /// <returns></returns>
    public double GetFinalValueAfterAttrInfluence(double originValue, AddAttrType attr)
    {
        // The single type is wrapped in a list so both overloads share one formula.
        List<AddAttrType> attrList = new List<AddAttrType>();
        attrList.Add(attr);
        return GetFinalValueAfterAttrInfluence(originValue,attrList);
    }

    /// <summary>
    /// Parts of all requested types are summed first and then applied once: (origin + constants) *
    /// (1 + percents) + finals. For example, origin 100 with constant 20, percent 0.1 and final 5
    /// gives 120 * 1.1 + 5 = 137. Types missing from the totals add nothing, and an empty list
    /// returns the origin unchanged.
    /// </summary>
    public double GetFinalValueAfterAttrInfluence(double originValue, List<AddAttrType> attrList)
    {
        double fValue = 0;
        double fPercent = 0;
        double fFinalValue = 0;
        for (int i = 0; i < attrList.Count; i++)
        {
            // Reads the overall totals, so the result reflects the last CalcSumAttr run.
            if (m_FinalAttrDic.ContainsKey(attrList[i]))
            {
                AttrData attr = m_FinalAttrDic[attrList[i]];
                fValue += attr.m_nConstant;
                fPercent += attr.m_nPercent;
                fFinalValue += attr.m_nFinalConstant;
            }
        }
        return GameUtils.DoubleMul(originValue + fValue, GameUtils.DoubleAdd(1, fPercent)) + fFinalValue;
    }

    /// <summary>
    /// Unlike the overload above, this ignores the overall totals. It builds its own values from
    /// the given config sids at level 0, keeps only entries of attrType, and then applies the same
    /// formula.
    /// </summary>
    public double GetFinalValueAfterAttrInfluence(double originValue, AddAttrType attrType, List<long> attrIdS)
    {
        double fValue = 0;
        double fPercent = 0;
        double fFinalValue = 0;
        // Entries are already merged per type across the sids, so at most one of them matches
        // attrType.
        List<AttrData> attrDatas = GetSumCalcAttrDataBySidList(attrIdS);
        for (int i = 0; i < attrDatas.Count; i++)
        {
            if (attrDatas[i].m_nType == attrType)
            {
                AttrData attr = attrDatas[i];
                fValue += attr.m_nConstant;
                fPercent += attr.m_nPercent;
                fFinalValue += attr.m_nFinalConstant;
            }
        }
        return GameUtils.DoubleMul(originValue + fValue, GameUtils.DoubleAdd(1, fPercent)) + fFinalValue;

    }

    #endregion

    
    #region ui display

    /// <summary>
    /// 获得属性效果的描述字符串
    /// </summary>
    /// <param name="sid"></param>
    /// <param name="index"></param>
    /// <param name="colorText">不含#的颜色值</param>
    /// <returns></returns>
    public List<string> GetAttrDesc(long sid, int index = 0, bool changeColor = false, bool GetHeroAttrName = false, bool bShowAttrName = true, string colorText = "")
    {
        // Each AttrData can yield up to three lines, one per nonzero part (constant, percent,
        // final constant), each formatted by GetSingleAttrDesc with that part's own percent flag.
        // A sid without config yields an empty list.
        List<string> attrList = new List<string>();
        List<AttrData> list = this.GetSumCalcAttrData(sid, index);
        if(list != null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                AttrData attr = list[i];
                if (attr.m_nConstant != 0)
                {
                    // Name coloring is off in every call here; only the value is colored when
                    // changeColor is set.
                    attrList.Add(GetSingleAttrDesc(attr.m_nType, attr.m_nConstant, attr.m_bShowPercent_Constant, changeColor, GetHeroAttrName, bShowAttrName,false, colorText));
                }

                if (attr.m_nPercent != 0)
                {

                    attrList.Add(GetSingleAttrDesc(attr.m_nType, attr.m_nPercent, attr.m_bShowPercent_Percent, changeColor, GetHeroAttrName, bShowAttrName, false, colorText));

                }

                if (attr.m_nFinalConstant != 0)
                {
                    attrList.Add(GetSingleAttrDesc(attr.m_nType, attr.m_nFinalConstant, attr.m_bShowPercent_FinalConstant, changeColor, GetHeroAttrName, bShowAttrName, false, colorText));
                }
            }
        }
        

        return attrList;

    }

    /// <summary>
    /// Each sid is read at level 0 and merged per type across all sids first. So two sids granting
    /// the same type produce one summed line per part, not two.
    /// </summary>
    public List<string> GetAttrDesc(List<long> sids, bool changeColor = false, bool GetHeroAttrName = false, bool bShowAttrName = true, string colorText = "")
    {
        List<string> attrList = new List<string>();
        List<AttrData> list = this.GetSumCalcAttrDataBySidList(sids);
        for (int i = 0; i < list.Count; i++)
        {
            AttrData attr = list[i];
            if (attr.m_nConstant != 0)
            {
                attrList.Add(GetSingleAttrDesc(attr.m_nType, attr.m_nConstant, attr.m_bShowPercent_Constant, changeColor, GetHeroAttrName,bShowAttrName,false, colorText));

            }
            if (attr.m_nPercent != 0)
            {
                attrList.Add(GetSingleAttrDesc(attr.m_nType, attr.m_nPercent, attr.m_bShowPercent_Percent, changeColor, GetHeroAttrName, bShowAttrName, false, colorText));

            }
            if (attr.m_nFinalConstant != 0)
            {
                attrList.Add(GetSingleAttrDesc(attr.m_nType, attr.m_nFinalConstant, attr.m_bShowPercent_FinalConstant, changeColor, GetHeroAttrName, bShowAttrName, false, colorText));

            }

        }
        return attrList;
    }
    /// <summary>
    /// Each sid is read at its paired level and merged per type before its nonzero parts are
    /// formatted, the same as the pair overload of GetAttrDesc below.
    /// </summary>
    public List<string> GetAttrDescBySidAndLv(List<KeyValuePair<long, int>> sids, bool changeColor = false, bool GetHeroAttrName = false, bool bShowAttrName = true, string colorText = "")
    {
        List<string> attrList = new List<string>();
        List<AttrData> list = this.GetSumCalcAttrDataBySidList(sids);
        for (int i = 0; i < list.Count; i++)
        {
            AttrData attr = list[i];
            if (attr.m_nConstant != 0)
            {
                attrList.Add(GetSingleAttrDesc(attr.m_nType, attr.m_nConstant, attr.m_bShowPercent_Constant, changeColor, GetHeroAttrName, bShowAttrName, false, colorText));

            }
            if (attr.m_nPercent != 0)
            {
                attrList.Add(GetSingleAttrDesc(attr.m_nType, attr.m_nPercent, attr.m_bShowPercent_Percent, changeColor, GetHeroAttrName, bShowAttrName, false, colorText));

            }
            if (attr.m_nFinalConstant != 0)
            {
                attrList.Add(GetSingleAttrDesc(attr.m_nType, attr.m_nFinalConstant, attr.m_bShowPercent_FinalConstant, changeColor, GetHeroAttrName, bShowAttrName, false, colorText));

            }

        }
        return attrList;
    }

    /// <summary>
    /// Each pair is (config sid, level index). Merging and formatting match the list-of-sids
    /// overload above.
    /// </summary>
    public List<string> GetAttrDesc(List<KeyValuePair<long, int>> sids, bool changeColor = false, bool GetHeroAttrName = false, bool bShowAttrName = true, string colorText = "")
    {
        List<string> attrList = new List<string>();
        List<AttrData> list = this.GetSumCalcAttrDataBySidList(sids);
        for (int i = 0; i < list.Count; i++)
        {
            AttrData attr = list[i];
            if (attr.m_nConstant != 0)
            {
                attrList.Add(GetSingleAttrDesc(attr.m_nType, attr.m_nConstant, attr.m_bShowPercent_Constant, changeColor, GetHeroAttrName, bShowAttrName, false, colorText));

            }
            if (attr.m_nPercent != 0)
            {
                attrList.Add(GetSingleAttrDesc(attr.m_nType, attr.m_nPercent, attr.m_bShowPercent_Percent, changeColor, GetHeroAttrName, bShowAttrName, false, colorText));

            }
            if (attr.m_nFinalConstant != 0)
            {
                attrList.Add(GetSingleAttrDesc(attr.m_nType, attr.m_nFinalConstant, attr.m_bShowPercent_FinalConstant, changeColor, GetHeroAttrName, bShowAttrName, false, colorText));

            }

        }
        return attrList;
    }

    /// <summary>
    /// Returns (name, value text) pairs instead of finished lines, one per nonzero part, so callers
    /// can lay out names and values separately. The config is read at index without merging across
    /// sids.
    /// </summary>
    public List<KeyValuePair<string, string>> GetAttrTypeAndValueDesc(long attr, int index, bool changeColor = false, bool GetHeroAttrName = false,string colorText = "")
    {
        List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
        List<AttrData> attrDataList = this.GetSumCalcAttrData(attr, index);
        for (int i = 0; i < attrDataList.Count; i++)
        {
            AttrData attrData = attrDataList[i];
            if(attrData.m_nConstant != 0)
                list.Add(GetSingleAttrTypeAndDesc(attrData.m_nType, attrData.m_nConstant, attrData.m_bShowPercent_Constant, changeColor, GetHeroAttrName,colorText));
            if(attrData.m_nPercent != 0)
                list.Add(GetSingleAttrTypeAndDesc(attrData.m_nType, attrData.m_nPercent, attrData.m_bShowPercent_Percent, changeColor, GetHeroAttrName, colorText));
            if(attrData.m_nFinalConstant != 0)
                list.Add(GetSingleAttrTypeAndDesc(attrData.m_nType, attrData.m_nFinalConstant, attrData.m_bShowPercent_FinalConstant, changeColor, GetHeroAttrName,colorText));

        }
        return list;
    }

    /// <summary>
    /// Builds one line from a name and a value. The name comes from GetHeroAttrNameByAddAttr when
    /// GetHeroAttrName is set, otherwise from Lang by the enum name. Plain values print as they
    /// are, e.g. Name +20. Percent values are multiplied by 100 first, so 0.15 gives Name +15%.
    /// </summary>
    public string GetSingleAttrDesc(AddAttrType _type, double _value,bool bShowPercent, bool changeColor = false, bool GetHeroAttrName = false, bool bShowAttrName = true, bool bChangeAttrNameColor = false, string colorText = "")
    {
       
        string attrDes = "";
        string _targetName = "";
        if (GetHeroAttrName)
        {
            _targetName = GetHeroAttrNameByAddAttr(_type);
        }
        else
        {
            _targetName = Lang.get(_type.ToString());
        }
        // With changeColor, the value is wrapped in a rich-text color tag. With
        // bChangeAttrNameColor as well, the name and value are wrapped together.
        if (bShowPercent == false)
        {
            if (!changeColor)
            {
                if (bShowAttrName)
                {
                    attrDes = string.Format("{0} +{1}", _targetName, _value);
                }
                else {
                    attrDes = string.Format("{0}", _value);
                }
            }
            else
            {

                // colorText is a hex value without the leading #, which the format strings add. An
                // empty value falls back to the fixed default used throughout this class.
                if (colorText.Equals(string.Empty))
                {
                    colorText = "7fb05e";
                }

                if (bShowAttrName)
                {
                    if (!bChangeAttrNameColor)
                    {
                        attrDes = string.Format("{0}<color=#{2}> +{1}</color>", _targetName, _value, colorText);
                    }
                    else { 
                        attrDes = string.Format("<color=#{2}>{0} +{1}</color>", _targetName, _value, colorText);
                    }
                }
                else {
                    attrDes = string.Format("<color=#{1}>{0}</color>", _value, colorText);
                }
            }
        }
        else
        {
            // The percent branch mirrors the plain one, except that the value is scaled by 100 and
            // followed by a % sign.
            if (!changeColor)
            {
                if (bShowAttrName)
                {
                    attrDes = string.Format("{0} +{1}%", _targetName, GameUtils.DoubleMul(_value, 100));
                }
                else {
                    attrDes = string.Format("{0}%", GameUtils.DoubleMul(_value, 100));
                }
            }
            else
            {
                if (colorText.Equals(string.Empty))
                {
                    colorText = "7fb05e";
                }
                if (bShowAttrName)
                {
                    if (!bChangeAttrNameColor)
                    {
                        attrDes = string.Format("{0} +<color=#{2} >{1}%</color>", _targetName, GameUtils.DoubleMul(_value, 100), colorText);
                    }
                    else { 
                        attrDes = string.Format("<color=#{2}>{0} +{1}%</color>", _targetName, GameUtils.DoubleMul(_value, 100), colorText);
                    }
                }
                else {
                    attrDes = string.Format("<color=#{1} >{0}%</color>", GameUtils.DoubleMul(_value, 100),colorText);
                }
            }
        }
        return attrDes;
    }
    /// <summary>
    /// Uses the same naming and percent rules as GetSingleAttrDesc, but returns the name and the
    /// signed value text as a pair, and never colors the name.
    /// </summary>
    public KeyValuePair<string, string> GetSingleAttrTypeAndDesc(AddAttrType _type, double _value,bool bShowPercent, bool changeColor = false, bool GetHeroAttrName = false,string colorText = "")
    {
        string attrDes = "";
        string _targetName = "";
        if (GetHeroAttrName)
        {
            _targetName = GetHeroAttrNameByAddAttr(_type);
        }
        else
        {
            _targetName = Lang.get(_type.ToString());
        }
        // The value text starts with a space and a plus sign, e.g. " +20" or " +15%", so it can be
        // appended directly after the name.
        if (bShowPercent == false)
        {
            if (!changeColor)
            {
                attrDes = string.Format(" +{0}", _value);
            }
            else
            {
                if (colorText.Equals(string.Empty))
                {
                    colorText = "7fb05e";
                }
                attrDes = string.Format("<color=#{1}> +{0}</color>", _value, colorText);
            }
        }
        else
        {
            if (!changeColor)
            {
                attrDes = string.Format(" +{0}%", GameUtils.DoubleMul(_value, 100));
            }
            else
            {
                if (colorText.Equals(string.Empty))
                {
                    colorText = "7fb05e";
                }
                attrDes = string.Format("<color=#{1}> +{0}%</color>", GameUtils.DoubleMul(_value, 100), colorText);
            }
        }
        // Key is the localized name and value is the value text.
        KeyValuePair<string, string> pair = new KeyValuePair<string, string>(_targetName, attrDes);
        return pair;
    }

    /// <summary>
    /// Joins the lines from GetAttrDesc with symbol between them and none after the last. For
    /// example, lines A and B with ',' give A,B.
    /// </summary>
    public string GetAllAttrDesc(long sid, int index = 0, char symbol = ',', bool changeColor = false, bool GetHeroAttrName = false)
    {
        List<string> attrs = GetAttrDesc(sid, index,changeColor,GetHeroAttrName);
        if (attrs != null)
        {
            StringBuilder bd = new StringBuilder();
            for (int i = 0; i < attrs.Count; i++)
            {
                bd.Append(attrs [i]);
                if (i != attrs.Count - 1) {
                    bd.Append (symbol);
                }
            }
            return bd.ToString();
        }
        return "";
    }

    /// <summary>
    /// Same joining, but over (sid, level) pairs merged per type, with names always shown.
    /// </summary>
    public string GetAllAttrDescBySidAndLv(List<KeyValuePair<long, int>> attr, char symbol = ',', bool changeColor = false, bool GetHeroAttrName = false, string colorText = "")
    {
        List<string> attrs = GetAttrDesc(attr, changeColor, GetHeroAttrName,true, colorText);
        if (attrs != null)
        {
            StringBuilder bd = new StringBuilder();
            for (int i = 0; i < attrs.Count; i++)
            {
                bd.Append(attrs[i]);
                if (i != attrs.Count - 1)
                {
                    bd.Append(symbol);
                }
            }
            return bd.ToString();
        }
        return "";
    }
    /// <summary>
    /// Passes false for bShowAttrName, so each entry is only the value text, such as +20 or a
    /// colored 15%.
    /// </summary>
    public List<string> GetValueDesc(long sid, int index = 0, bool changeColor = false, bool GetHeroAttrName = false, string colorText = "")
    {
        List<string> attrs = GetAttrDesc(sid, index, changeColor, GetHeroAttrName,false,colorText);
       
        return attrs;
        
    }
    #endregion

    #region 解析配表：

    /// <summary>
    /// 生成表格中的数据
    /// </summary>
    public List<AttrData> GetSumCalcAttrData(long sid, int index = 0,bool ignoreZero = false)
    {
        // A config holds three per-level arrays: constant, percent and final constant. Index picks
        // the level row, and each cell reads as id:value, with the id cast to AddAttrType. For
        // example, a constant cell 3:50 sets type 3's m_nConstant to 50. Returns null only when
        // the sid has no config; an out-of-range or negative index just leaves that part empty.
        AddAttrConfig config = GetConfig(sid);
        if (config == null)
        {
            return null;
        }
        Dictionary<AddAttrType, AttrData> attrs = new  Dictionary<AddAttrType, AttrData>();
        if (config.ConstantAttr.Length > index && index >= 0)
        {
            // All cells in this level row are for the constant part of their types.
            string[] aConstants = config.ConstantAttr[index];
            for (int i = 0; i < aConstants.Length; i++)
            {
                // Cells equal to 0 are placeholders and are skipped before splitting.
                if(aConstants[i] == "0")
                {
                    continue;
                }
                string[] attrs6 = GameUtils.Str2StrArray(aConstants[i], ':');
                // Cells that do not split into at least an id and a value are ignored.
                if (attrs6 != null && attrs6.Length >= 2)
                {
                    double value = GameUtils.GetValue (attrs6 [1]);
                    int id = GameUtils.Str2Int(attrs6[0]);
                    // Zero values are dropped unless ignoreZero is set; GetOfficeDesc sets it so
                    // that every slot keeps an entry.
                    if (ignoreZero || value != 0)
                    {
                        AddAttrType type = (AddAttrType)id;
                        if(!attrs.ContainsKey(type))
                        {
                            attrs[type] = new AttrData(type);
                        }
                        // The value is assigned, not added, so a type repeated within the same row
                        // keeps the last cell's value. The percent flag comes from
                        // GameUtils.CheckIsPercentAttr applied to the raw value text.
                        attrs[type].m_nConstant = value;
                        attrs[type].m_bShowPercent_Constant = GameUtils.CheckIsPercentAttr(attrs6[1]);
                    }

                }
            }
        }

        if (config.PercentAttr.Length > index && index >= 0)
        {
            string[] aPercent = config.PercentAttr[index];
            for (int i = 0; i < aPercent.Length; i++)
            {
                if(aPercent[i] == "0")
                {
                    continue;
                }
                string[] attrs6 = GameUtils.Str2StrArray(aPercent[i], ':');
                if (attrs6 != null && attrs6.Length >= 2)
                {
                    double value = GameUtils.GetValue (attrs6 [1]);
                    int id = GameUtils.Str2Int(attrs6[0]);
                    if (ignoreZero || value != 0)
                    {
                        AddAttrType type = (AddAttrType)id;
                        if (!attrs.ContainsKey(type))
                        {
                            attrs[type] = new AttrData(type);
                        }
                        // The percent row fills the same per-type AttrData, so one type can carry
                        // constant, percent and final parts together.
                        attrs[type].m_nPercent = value;
                        attrs[type].m_bShowPercent_Percent = GameUtils.CheckIsPercentAttr(attrs6[1]);
                    }

                }
            }
        }

        if (config.FinalAddAttr.Length > index && index >= 0)
        {
            string[] aFinalAdd = config.FinalAddAttr[index];
            for (int i = 0; i < aFinalAdd.Length; i++)
            {
                if (aFinalAdd[i] == "0")
                {
                    continue;
                }
                string[] attrs6 = GameUtils.Str2StrArray(aFinalAdd[i], ':');
                if (attrs6 != null && attrs6.Length >= 2)
                {
                    double value = GameUtils.GetValue(attrs6[1]);
                    int id = GameUtils.Str2Int(attrs6[0]);

                    if (ignoreZero || value != 0)
                    {
                        AddAttrType type = (AddAttrType)id;
                        if (!attrs.ContainsKey(type))
                        {
                            attrs[type] = new AttrData(type);
                        }
                        // The final-constant part follows the same parsing, zero and
                        // last-cell-wins rules.
                        attrs[type].m_nFinalConstant = value;
                        attrs[type].m_bShowPercent_FinalConstant = GameUtils.CheckIsPercentAttr(attrs6[1]);

                    }
                }
            }
        }

        return new List<AttrData>(attrs.Values);
    }

    /// <summary>
    /// Treats each sid as level 0 and delegates to the pair overload.
    /// </summary>
    public List<AttrData> GetSumCalcAttrDataBySidList(List<long> sids)
    {
        List<KeyValuePair<long, int>> sidsAndLv = new List<KeyValuePair<long, int>>();
        for (int i = 0; i < sids.Count; i++)
        {
            sidsAndLv.Add(new KeyValuePair<long, int>(sids[i], 0));
        }

        return GetSumCalcAttrDataBySidList(sidsAndLv);
    }

    /// <summary>
    /// Expands each (sid, level) pair, skips missing configs and None types, and sums the parts per
    /// type with ORed flags, giving one AttrData per type.
    /// </summary>
    public List<AttrData> GetSumCalcAttrDataBySidList(List<KeyValuePair<long,int>> sids)
    {
        Dictionary<AddAttrType, AttrData> retVal = new Dictionary<AddAttrType, AttrData>();
        for (int i = 0; i < sids.Count; i++)
        {
            List<AttrData> ls = GetSumCalcAttrData(sids[i].Key, sids[i].Value);
            if (ls == null)
            {
                continue;
            }
            for (int j = 0; j < ls.Count; j++)
            {
                if (ls[j].m_nType == AddAttrType.None)
                {
                    continue;
                }
                AddAttrType type = ls[j].m_nType;
                if (!retVal.ContainsKey(type))
                {
                    retVal[type] = new AttrData(type);
                }
                retVal[type].m_nConstant += ls[j].m_nConstant;
                retVal[type].m_nPercent += ls[j].m_nPercent;
                retVal[type].m_nFinalConstant += ls[j].m_nFinalConstant;
                retVal[type].m_bShowPercent_Constant = retVal[type].m_bShowPercent_Constant || ls[j].m_bShowPercent_Constant;
                retVal[type].m_bShowPercent_Percent = retVal[type].m_bShowPercent_Percent || ls[j].m_bShowPercent_Percent;
                retVal[type].m_bShowPercent_FinalConstant = retVal[type].m_bShowPercent_FinalConstant || ls[j].m_bShowPercent_FinalConstant;
            }
        }
        return new List<AttrData>(retVal.Values);
    }
    #endregion

    /// <summary>
    /// 根据队列类型和原始时间，返回加速后的时间
    /// </summary>
    /// <param name="type"></param>
    /// <param name="originTime"></param>
    /// <returns></returns>
    public int GetTimeAfterSpeed(MSGQueueType type, int originTime)
    {
        // Converts a queue's base duration into the sped-up duration. Most building queues take
        // the building's speed at its current level, boost it through the matching attribute and
        // the linked role, and scale against the level-0 speed: time = ceil(origin / speed *
        // baseSpeed). Queue types without a case return the origin time.
        double finalTime = originTime;
        double nSpeed = 0;
        int oringSpeed = 10000;
        int originSpeed = 0;
        BuildingItemData buildingData = null;

        switch (type)
        {
            case MSGQueueType.BuildingUpgrade:
                // Building upgrades use 10000 as both the unboosted speed and the reference speed.
                // With a 0.25 percent total, speed becomes 12500, and 100 seconds becomes ceil(100
                // / 12500 * 10000) = 80.
                nSpeed = GetFinalValueAfterAttrInfluence(10000, AddAttrType.UpgradeSpeed_Building);
                finalTime = Math.Ceiling((double)originTime / nSpeed * oringSpeed);
                break;
            case MSGQueueType.Barrack:
                buildingData = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.Barrack);
                originSpeed = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.Barrack, buildingData.LV);
                oringSpeed = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.Barrack, 0);
                // The linked role's share is added on top of the attribute-boosted speed and is
                // computed from the unboosted level speed. Example: level speed 120, base 100,
                // percent 0.1 and no role share give speed 132, so 1000 seconds becomes ceil(1000
                // / 132 * 100) = 758.
                nSpeed = GetFinalValueAfterAttrInfluence(originSpeed, AddAttrType.Summon_Speed) + originSpeed * buildingData.GetLinkRoleAddSpeedPercent();

                finalTime = Math.Ceiling((double)originTime / nSpeed * oringSpeed);
                break;
            case MSGQueueType.Invalides:
                buildingData = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.Invalides);
                originSpeed = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.Invalides, buildingData.LV);
                oringSpeed = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.Invalides, 0);
                nSpeed = GetFinalValueAfterAttrInfluence(originSpeed, AddAttrType.WoundedSoilder_RecoverSpeed) + originSpeed * buildingData.GetLinkRoleAddSpeedPercent();

                finalTime = Math.Ceiling((double)originTime / nSpeed * oringSpeed);
                break;
            case MSGQueueType.Technology:
                buildingData = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.TechnologyAcademy);
                originSpeed = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.TechnologyAcademy, buildingData.LV);
                oringSpeed = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.TechnologyAcademy, 0);
                nSpeed = GetFinalValueAfterAttrInfluence(originSpeed, AddAttrType.UpgradeSpeed_Technology) + originSpeed* buildingData.GetLinkRoleAddSpeedPercent();

                finalTime = Math.Ceiling((double)originTime / nSpeed * oringSpeed);
                break;
            case MSGQueueType.StrategyAcademy:
                buildingData = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.StrategyAcademy);
                originSpeed = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.StrategyAcademy, buildingData.LV);
                oringSpeed = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.StrategyAcademy, 0);
                nSpeed = GetFinalValueAfterAttrInfluence(originSpeed, AddAttrType.UpgradeSpeed_Strategy) + originSpeed * buildingData.GetLinkRoleAddSpeedPercent();
                finalTime = Math.Ceiling((double)originTime / nSpeed * oringSpeed);
                break;
            case MSGQueueType.Armoury:
                buildingData = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.Armoury);
                originSpeed = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.Armoury, buildingData.LV);
                oringSpeed = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.Armoury, 0);
                nSpeed = GetFinalValueAfterAttrInfluence(originSpeed, AddAttrType.UpgradeSpeed_Armament) + originSpeed * buildingData.GetLinkRoleAddSpeedPercent();

                finalTime = Math.Ceiling((double)originTime / nSpeed * oringSpeed);
                break;
            case MSGQueueType.DefensiveWall:
                buildingData = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.DefensiveWall);
                originSpeed = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.DefensiveWall, buildingData.LV);
                oringSpeed = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.DefensiveWall, 0);
                nSpeed = GetFinalValueAfterAttrInfluence(originSpeed, AddAttrType.UpgradeSpeed_CityDefence) + originSpeed * buildingData.GetLinkRoleAddSpeedPercent();

                finalTime = Math.Ceiling((double)originTime / nSpeed * oringSpeed);
                break;
            case MSGQueueType.TreasureMaterial:
                buildingData = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.BlackMarket);
                // These two queues use a multiplier near 1 instead of building speeds: the role
                // share plus the attribute-boosted value of 1. For example, 0.1 + 1.2 = 1.3, so
                // 130 seconds becomes 100.
                nSpeed = buildingData.GetLinkRoleAddSpeedPercent() + GetFinalValueAfterAttrInfluence(1, AddAttrType.UpgradeSpeed_TreasureMaterial);
                finalTime = Math.Ceiling((double)originTime / nSpeed);
                break;
            case MSGQueueType.MakeTreasure:
                buildingData = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.Treasury);
                nSpeed = buildingData.GetLinkRoleAddSpeedPercent() + GetFinalValueAfterAttrInfluence(1, AddAttrType.UpgradeSpeed_MakeTreasure);
                // There is no rounding up here, so the final int cast truncates: 100 / 1.3 gives
                // 76.
                finalTime = originTime /nSpeed;
                break;
            case MSGQueueType.WeaponFactory:
                buildingData = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.WeaponFactory);
                originSpeed = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.WeaponFactory, buildingData.LV);
                oringSpeed = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.WeaponFactory, 0);
                nSpeed = GetFinalValueAfterAttrInfluence(originSpeed, AddAttrType.UpgradeSpeed_WeaponMake) + originSpeed* buildingData.GetLinkRoleAddSpeedPercent();

                finalTime = Math.Ceiling((double)originTime / nSpeed * oringSpeed);
                break;
            case MSGQueueType.Formation:
                // Formation, Shop and any other type leave finalTime at the origin.
                break;
            case MSGQueueType.Shop:
                break;
            default:
                break;
        }
        // The cast truncates; the ceiled cases are already whole numbers.
        return (int)finalTime;
    }

    /// <summary>
    /// 只包括HeroAttr类型的，限定给武将属性加成用的方法
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public double GetHeroAttrConstantByType(PropType type, RoleConfig config)
    {
        // Only hero-stat AddAttrTypes are read. Attack and defence add the all-heroes bonus plus a
        // front-row or back-row bonus chosen from the hero's attack distance in config. For
        // example, attack-all 30 and front-row 10 give 40 for a Near hero. Types not listed return
        // 0.
        double num = 0;
        if (type == PropType.Force)
        {
            num = GetSumAttrByType_Constant(AddAttrType.HeroAttr_Force_All);
        }
        else if (type == PropType.Intelligence)
        {

            num = GetSumAttrByType_Constant(AddAttrType.HeroAttr_Intelligence_All);
        }
        else if (type == PropType.CommanderValue)
        {
            num = GetSumAttrByType_Constant(AddAttrType.HeroAttr_CommandValue_All);
        }
        else if (type == PropType.RoleAttack)
        {
            num = GetSumAttrByType_Constant(AddAttrType.HeroAttr_Attack_All);
            // A distance other than Near or Far adds no row bonus.
            AttackDistance dist = GameUtils.GetAttackDistance(config);
            if(dist == AttackDistance.Near)
            {
                num += GetSumAttrByType_Constant(AddAttrType.HeroAttr_Attack_FrontRow);
            }
            else if(dist == AttackDistance.Far){
                num += GetSumAttrByType_Constant(AddAttrType.HeroAttr_Attack_BackRow);
            }
        }
        else if (type == PropType.RoleDefence)
        {
            num = GetSumAttrByType_Constant(AddAttrType.HeroAttr_Defence_All);
            AttackDistance dist = GameUtils.GetAttackDistance(config);
            if (dist == AttackDistance.Near)
            {
                num += GetSumAttrByType_Constant(AddAttrType.HeroAttr_Defence_FrontRow);
            }
            else if (dist == AttackDistance.Far)
            {

                num += GetSumAttrByType_Constant(AddAttrType.HeroAttr_Defence_BackRow);
            }
        }
        else if (type == PropType.Crit)
        {
            num = GetSumAttrByType_Constant(AddAttrType.HeroAttr_Crit);
        }
        else if (type == PropType.Tenacity)
        {
            num = GetSumAttrByType_Constant(AddAttrType.HeroAttr_Tough);
        }
        else if (type == PropType.MaxSoldierCount)
        {
            num = GetSumAttrByType_Constant(AddAttrType.HeroAttr_SoilderNum);
        }
      
        return num;
    }

    public double GetHeroAttrPercentByType(PropType type)
    {
        double num = 0;
        // Crit and Tenacity return 0 early, and MaxSoldierCount also falls through to 0. Only
        // force, intelligence, command, attack and defence read a percent total, and only the
        // all-heroes types, with no row split.
        if(type == PropType.Crit || type == PropType.Tenacity)
        {
            return num;
        }
        if (type == PropType.Force)
        {
            num = GetSumAttrByType_Percent(AddAttrType.HeroAttr_Force_All);
        }
        else if (type == PropType.Intelligence)
        {

            num = GetSumAttrByType_Percent(AddAttrType.HeroAttr_Intelligence_All);
        }
        else if (type == PropType.CommanderValue)
        {
            num = GetSumAttrByType_Percent(AddAttrType.HeroAttr_CommandValue_All);
        }
        else if (type == PropType.RoleAttack)
        {
            num = GetSumAttrByType_Percent(AddAttrType.HeroAttr_Attack_All);
        }
        else if (type == PropType.RoleDefence)
        {
            num = GetSumAttrByType_Percent(AddAttrType.HeroAttr_Defence_All);
        }
        return num;
    }

    /// <summary>
    /// 将枚举类型属性名改成中文名
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public string GetHeroAttrNameByAddAttr(AddAttrType type)
    {
        // Only types whose enum name starts with HeroAttr_ are mapped onto the shared hero-stat
        // language keys.
        string attrName = "";
        if (type.ToString().StartsWith("HeroAttr_"))
        {
            switch (type)
            {
                case AddAttrType.HeroAttr_Force_All:
                    attrName = Lang.get("Force");
                    break;
                case AddAttrType.HeroAttr_Intelligence_All:
                    attrName = Lang.get("Intelligence");
                    break;
                case AddAttrType.HeroAttr_CommandValue_All:
                    attrName = Lang.get("CommanderValue");
                    break;
                case AddAttrType.HeroAttr_Attack_All:
                    attrName = Lang.get("RoleAttack");
                    break;
                case AddAttrType.HeroAttr_Defence_All:
                    attrName = Lang.get("RoleDefence");
                    break;
                case AddAttrType.HeroAttr_AddPhysicHarm_All:
                    attrName = Lang.get("AddPhyDamage");
                    break;
                case AddAttrType.HeroAttr_AddMagicHarm_All:
                    attrName = Lang.get("AddMagDamage");
                    break;
                case AddAttrType.HeroAttr_SubPhysicHarm_All:
                    attrName = Lang.get("SubPhyDamage");
                    break;
                case AddAttrType.HeroAttr_SubMagicHarm_All:
                    attrName = Lang.get("SubMagDamage");
                    break;
                case AddAttrType.HeroAttr_SoilderNum:
                    attrName = Lang.get("MaxSoldierCount");
                    break;
                case AddAttrType.HeroAttr_Crit:
                    attrName = Lang.get("Crit");
                    break;
                case AddAttrType.HeroAttr_Tough:
                    attrName = Lang.get("Tenacity");
                    break;
                default:
                    break;
            }
        }
        // Any other type, an unmapped HeroAttr_ type, or a mapped key whose text comes back empty
        // falls back to a Lang lookup by the enum name.
        if(attrName == "")
        {
            attrName = Lang.get(type.ToString());
        }
        return attrName;
    }
    #region 泉州城加成相关
    /// <summary>
    /// Formats one town's bonuses separated by spaces, or returns the Common_NotAddAttr text when
    /// there are none.
    /// </summary>
    public string GetAddAttrByTownSid(long sid)
    {
        StringBuilder bd = new StringBuilder();
        List<long> sids = new List<long>();
        sids.Add(sid);
        List<string> attrs = GetAddAttrByTownSids(sids);
        for (int i = 0; i < attrs.Count; i++)
        {
            bd.Append(attrs[i]);
            if (i != attrs.Count - 1)
            {
                bd.Append(" ");
            }
        }
        string temp = bd.ToString();
        if (temp.Equals(string.Empty))
        {
            temp = Lang.get("Common_NotAddAttr");
        }
        return temp;
    }
    /// <summary>
    /// Same as above for several towns, whose bonuses are first merged per type.
    /// </summary>
    public string GetAddAttrByTownSidList(List<long> sids)
    {
        StringBuilder bd = new StringBuilder();
        List<string> attrs = GetAddAttrByTownSids(sids, AddAttrType.None);
        for (int i = 0; i < attrs.Count; i++)
        {
            bd.Append(attrs[i]);
            if (i != attrs.Count - 1)
            {
                bd.Append(" ");
            }
        }
        string temp = bd.ToString();
        if (temp.Equals(string.Empty))
        {
            temp = Lang.get("Common_NotAddAttr"); 
        }
        return temp;
    }

    /// <summary>
    /// Produces lines for the merged town bonuses, filtered to a single type unless type is None.
    /// Lines are uncolored and named through Lang.
    /// </summary>
    public List<string> GetAddAttrByTownSids(List<long> townSids, AddAttrType type = AddAttrType.None)
    {
        List<string> retVal = new List<string>();
        List<AttrData> result = GetAddAttrDataByTownSids(townSids);
        for (int i = 0; i < result.Count; i++)
        {
            AttrData attr = result[i];
            if (type == AddAttrType.None || attr.m_nType == type)
            {
                if (attr.m_nConstant != 0)
                {
                    retVal.Add(GetSingleAttrDesc(attr.m_nType, attr.m_nConstant, attr.m_bShowPercent_Constant,false,false,true,false,""));

                }

                if (attr.m_nPercent != 0)
                {
                    retVal.Add(GetSingleAttrDesc(attr.m_nType, attr.m_nPercent, attr.m_bShowPercent_Percent, false, false, true, false, ""));

                }

                if (attr.m_nFinalConstant != 0)
                {
                    retVal.Add(GetSingleAttrDesc(attr.m_nType, attr.m_nFinalConstant, attr.m_bShowPercent_FinalConstant, false, false, true, false, ""));
                }
            }
        }

        return retVal;
    }

    /// <summary>
    /// Returns the merged entry for type, or a new zero AttrData of that type when no town grants
    /// it.
    /// </summary>
    public AttrData GetTargetAddAttrDataByTownSids(List<long> townSid, AddAttrType type)
    {
        AttrData retVal = new AttrData(type);
        List<AttrData> allLst = GetAddAttrDataByTownSids(townSid);
        for (int i = 0; i < allLst.Count; i++)
        {
            if (allLst[i].m_nType == type)
            {
                retVal = allLst[i];
            }
        }

        return retVal;
    }

    /// <summary>
    /// Merges town configs. A town's own attribute adds its attrConstant to the final constant.
    /// Country town buff, coin and collect-speed benefits are stored in ten-thousandths and scaled
    /// by 0.0001 into percent entries, so 500 gives 0.05, shown as 5%.
    /// </summary>
    public List<AttrData> GetAddAttrDataByTownSids(List<long> townSids)
    {
        List<AttrData> retVal = new List<AttrData>();
        Dictionary<AddAttrType, AttrData> dic = new Dictionary<AddAttrType, AttrData>();
        AddAttrType countryTownBuffType = AddAttrType.ColBenefit_Country_Town;
        AddAttrType coinOutputType = AddAttrType.Coin_Output;
        AddAttrType colBenefit_Country_ResorceType = AddAttrType.ColBenefit_Country_Resorce;
        for (int i = 0; i < townSids.Count; i++)
        {
            // Towns without a config contribute nothing.
            MapAreaTownConfig config = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(townSids[i]);
            if (config != null)
            {
                if (config.attrType != (int)AddAttrType.None)
                {
                    if (!dic.ContainsKey((AddAttrType)config.attrType))
                    {
                        dic[(AddAttrType)config.attrType] = new AttrData((AddAttrType)config.attrType);
                    }
                    // Several towns with the same attribute type add up into one flat bonus.
                    dic[(AddAttrType)config.attrType].m_nFinalConstant += config.attrConstant;
                }
                if (config.countryTownBuff > 0)
                {
                    if (!dic.ContainsKey(countryTownBuffType))
                    {
                        dic[countryTownBuffType] = new AttrData(countryTownBuffType);
                    }
                    double percent = GameUtils.DoubleMul(config.countryTownBuff, 0.0001);
                    dic[countryTownBuffType].m_nPercent += percent;
                    dic[countryTownBuffType].m_bShowPercent_Percent = true;
                }
                if (config.coinBenefit > 0)
                {
                    if (!dic.ContainsKey(coinOutputType))
                    {
                        dic[coinOutputType] = new AttrData(coinOutputType);
                    }
                    double percent = GameUtils.DoubleMul(config.coinBenefit, 0.0001);
                    dic[coinOutputType].m_nPercent += percent;
                    dic[coinOutputType].m_bShowPercent_Percent = true;
                }
                if (config.colSpeedBenefit > 0)
                {
                    if (!dic.ContainsKey(colBenefit_Country_ResorceType))
                    {
                        dic[colBenefit_Country_ResorceType] = new AttrData(colBenefit_Country_ResorceType);
                    }
                    double percent = GameUtils.DoubleMul(config.colSpeedBenefit, 0.0001);
                    dic[colBenefit_Country_ResorceType].m_nPercent = GameUtils.DoubleAdd(dic[colBenefit_Country_ResorceType].m_nPercent, percent);
                    dic[colBenefit_Country_ResorceType].m_bShowPercent_Percent = true;
                }
            }
        }
        retVal.AddRange(dic.Values);
        // When any country town buff is present, each remaining flat bonus is scaled by one plus
        // the summed buff percent and marked m_bEffectByBuff. For example, attrConstant 200 with
        // buff 1000 (0.1) becomes 220.
        if (dic.ContainsKey(countryTownBuffType))
        {
            for (int i = 0; i < retVal.Count; i++) //国都buff不对金钱收集 减产 资源收集起效
            {
                AddAttrType tempType = retVal[i].m_nType;
                if (tempType != countryTownBuffType && tempType != coinOutputType && tempType != colBenefit_Country_ResorceType)
                {
                    retVal[i].m_nFinalConstant = GameUtils.DoubleMul(retVal[i].m_nFinalConstant, 1 + dic[countryTownBuffType].m_nPercent);
                    retVal[i].m_bEffectByBuff = true;
                }
            }

        }
        return retVal;
    }
    #endregion



    #region 社团加成相关

    public string GetSociatyAddAttrByTownSid(long sid)
    {
        StringBuilder bd = new StringBuilder();
        List<long> sids = new List<long>();
        sids.Add(sid);
        // Main towns are the Sociaty's own cities of town types 4 and 5. A town's bonus is raised
        // by its main town's country buff only if that main town is among them.
        List<long> mainTowns = GetTownsByTownType(SociatySystemModel.Inst.CityIdList, 4);
        mainTowns.AddRange(GetTownsByTownType(SociatySystemModel.Inst.CityIdList, 5));
        List<string> attrs = GetSociatyAddAttrByTownSids(sids, mainTowns);
        for (int i = 0; i < attrs.Count; i++)
        {
            bd.Append(attrs[i]);
            if (i != attrs.Count - 1)
            {
                bd.Append(" ");
            }
        }
        string temp = bd.ToString();
        if (temp.Equals(string.Empty))
        {
            temp = Lang.get("Common_NotAddAttr");
        }
        return temp;
    }
    /// <summary>
    /// Same as above for several towns, summed per type before formatting.
    /// </summary>
    public string GetSociatyAddAttrByTownSidList(List<long> sids)
    {
        List<long> mainTowns = GetTownsByTownType(SociatySystemModel.Inst.CityIdList, 4);
        mainTowns.AddRange(GetTownsByTownType(SociatySystemModel.Inst.CityIdList, 5));
        StringBuilder bd = new StringBuilder();
        List<string> attrs = GetSociatyAddAttrByTownSids(sids, mainTowns);
        for (int i = 0; i < attrs.Count; i++)
        {
            bd.Append(attrs[i]);
            if (i != attrs.Count - 1)
            {
                bd.Append(" ");
            }
        }
        string temp = bd.ToString();
        if (temp.Equals(string.Empty))
        {
            temp = Lang.get("Common_NotAddAttr");
        }
        return temp;
    }
    /// <summary>
    /// Builds the resource output panel: town bonuses summed per type, plus a zero entry for each
    /// of the five output types that the towns lack.
    /// </summary>
    public List<string> GetSociatyAddAttrByTownSids(List<long> townSids)
    {
        List<long> mainTowns = GetTownsByTownType(SociatySystemModel.Inst.CityIdList, 4);
        mainTowns.AddRange(GetTownsByTownType(SociatySystemModel.Inst.CityIdList, 5));
        List<AddAttrType> outputAttrTypes = new List<AddAttrType>();
        outputAttrTypes.Add(AddAttrType.Coin_Output);
        outputAttrTypes.Add(AddAttrType.Forage_Output);
        outputAttrTypes.Add(AddAttrType.Wood_Output);
        outputAttrTypes.Add(AddAttrType.Mineral_Output);
        outputAttrTypes.Add(AddAttrType.Iron_Output);
        List<string> retVal = new List<string>();
        List<AttrData> temp = new List<AttrData>();
        Dictionary<AddAttrType, AttrData> map = new Dictionary<AddAttrType, AttrData>();

        for (int i = 0; i < townSids.Count; i++)
        {
            // Each town yields at most one AttrData, either its own flat bonus or a Coin_Output
            // percent.
            AttrData result = GetSociatyAddAttrDataByTownSid(townSids[i], mainTowns);
            if (result != null)
            {
                if (!map.ContainsKey(result.m_nType))
                {
                    map[result.m_nType] = new AttrData(result.m_nType);
                }
                map[result.m_nType].m_nPercent += result.m_nPercent;
                map[result.m_nType].m_bShowPercent_Percent = map[result.m_nType].m_bShowPercent_Percent || result.m_bShowPercent_Percent;
                map[result.m_nType].m_nFinalConstant += result.m_nFinalConstant;
                map[result.m_nType].m_bEffectByBuff = map[result.m_nType].m_bEffectByBuff || result.m_bEffectByBuff;
            }
        }
        temp.AddRange(new List<AttrData>(map.Values));
        for (int i = 0; i < outputAttrTypes.Count; i++)
        {
            if (!map.ContainsKey(outputAttrTypes[i]))
            {
                AttrData defaultZero = new AttrData(outputAttrTypes[i]);
                temp.Add(defaultZero);
            }
        }
        // Output types sort after all other types and, among themselves, follow the order of
        // outputAttrTypes. Non-output entries compare as equal to each other.
        temp.Sort((AttrData a, AttrData b) => {
            if (outputAttrTypes.Contains(a.m_nType) && !outputAttrTypes.Contains(b.m_nType))
            {
                return 1;
            }
            if (!outputAttrTypes.Contains(a.m_nType) && outputAttrTypes.Contains(b.m_nType))
            {
                return -1;
            }
            if (outputAttrTypes.Contains(a.m_nType) && outputAttrTypes.Contains(b.m_nType))
            {
                return outputAttrTypes.IndexOf(a.m_nType).CompareTo(outputAttrTypes.IndexOf(b.m_nType));
            }
            return 0;
        });
        // Only the five output types are formatted, so the result has exactly one line each: coin
        // first, then forage, wood, mineral and iron. Other types are dropped.
        for (int i = 0; i < temp.Count; i++)
        {
            AttrData attr = temp[i];
            AddAttrType type = temp[i].m_nType;
            if (type == AddAttrType.Forage_Output)
            {
                // Resource lines show constant plus final constant with the GameUtils_6 text as
                // the unit; a zero placeholder prints +0.
                retVal.Add(string.Format("{0}：{1}<color=#7fb05e> +{2}/{3}</color>",
                    Lang.get("BuildingType_Cropland"),BriefTextPicHandler.GetPicString(ResType.Res_Forage), attr.m_nConstant + attr.m_nFinalConstant,Lang.get("GameUtils_6")));

            }


            else if (type == AddAttrType.Wood_Output)
            {
                retVal.Add(string.Format("{0}：{1}<color=#7fb05e> +{2}/{3}</color>",
                    Lang.get("BuildingType_Sawmill"), BriefTextPicHandler.GetPicString(ResType.Res_Wood), attr.m_nConstant + attr.m_nFinalConstant, Lang.get("GameUtils_6")));
            }

            else if (type == AddAttrType.Mineral_Output)
            {
                retVal.Add(string.Format("{0}：{1}<color=#7fb05e> +{2}/{3}</color>",
                    Lang.get("BuildingType_StonePit"), BriefTextPicHandler.GetPicString(ResType.Res_Mineral), attr.m_nConstant + attr.m_nFinalConstant, Lang.get("GameUtils_6")));
            }
            else if (type == AddAttrType.Iron_Output)
            {
                retVal.Add(string.Format("{0}：{1}<color=#7fb05e> +{2}/{3}</color>",
                    Lang.get("BuildingType_IronMine"), BriefTextPicHandler.GetPicString(ResType.Res_Iron), attr.m_nConstant + attr.m_nFinalConstant, Lang.get("GameUtils_6")));
            }
            else if (type == AddAttrType.Coin_Output)
            {
                // The coin line shows its percent times 100 instead of a flat amount.
                retVal.Add(string.Format("{0}：{1}<color=#7fb05e> +{2}%</color>",
                   Lang.get("BuildingType_House"), BriefTextPicHandler.GetPicString(ResType.Res_Money), GameUtils.DoubleMul(attr.m_nPercent, 100)));
            }
        }

        return retVal;
    }

    /// <summary>
    /// Formats the summed town bonuses, except the two country types. Parts affected by a country
    /// buff are colored, name included, in the default color, since colorText is empty.
    /// </summary>
    public List<string> GetSociatyAddAttrByTownSids(List<long> townSids, List<long> mainCitySids)
    {
        List<string> retVal = new List<string>();
        List<AttrData> temp = new List<AttrData>();
        Dictionary<AddAttrType, AttrData> map = new Dictionary<AddAttrType, AttrData>();

        for (int i = 0; i < townSids.Count; i++)
        {
            AttrData result = GetSociatyAddAttrDataByTownSid(townSids[i], mainCitySids);
            if (result != null)
            {
                if (!map.ContainsKey(result.m_nType))
                {
                    map[result.m_nType] = new AttrData(result.m_nType);
                }
                map[result.m_nType].m_nPercent += result.m_nPercent;
                map[result.m_nType].m_bShowPercent_Percent = map[result.m_nType].m_bShowPercent_Percent || result.m_bShowPercent_Percent;
                map[result.m_nType].m_nFinalConstant += result.m_nFinalConstant;
                map[result.m_nType].m_bEffectByBuff = map[result.m_nType].m_bEffectByBuff || result.m_bEffectByBuff;
            }
        }
        temp.AddRange(new List<AttrData>(map.Values));
        AddAttrType countryTownBuffType = AddAttrType.ColBenefit_Country_Town;
        AddAttrType countrySpeedBenefitType = AddAttrType.ColBenefit_Country_Resorce;

        for (int i = 0; i < temp.Count; i++)
        {
            AttrData attr = temp[i];
            AddAttrType type = temp[i].m_nType;
            if (type != countryTownBuffType && type != countrySpeedBenefitType)
            {
                if (attr.m_nConstant != 0)
                {
                    retVal.Add(GetSingleAttrDesc(attr.m_nType, attr.m_nConstant, attr.m_bShowPercent_Constant, attr.m_bEffectByBuff, false, true, true, ""));
                }

                if (attr.m_nPercent != 0)
                {
                    retVal.Add(GetSingleAttrDesc(attr.m_nType, attr.m_nPercent, attr.m_bShowPercent_Percent, attr.m_bEffectByBuff, false, true, true, ""));
                }

                if (attr.m_nFinalConstant != 0)
                {
                    retVal.Add(GetSingleAttrDesc(attr.m_nType, attr.m_nFinalConstant, attr.m_bShowPercent_FinalConstant, attr.m_bEffectByBuff, false, true, true, ""));
                }
            }
        }

        return retVal;
    }

    /// <summary>
    /// Main towns are picked from townSids itself. With calcOutput false, each town gives at most
    /// one AttrData from GetSociatyAddAttrDataByTownSid. With calcOutput true, each town
    /// contributes its main town's whole bonus list, as adjusted by
    /// GetSociatyAddAttrDataByTownSid_2.
    /// </summary>
    public List<AttrData> GetSociatyAddAttrDataByTownSids(List<long> townSids,bool calcOutput = false)
    {
        List<AttrData> retVal = new List<AttrData>();
        List<long> mainTowns = GetTownsByTownType(townSids, 4);
        mainTowns.AddRange(GetTownsByTownType(townSids, 5));
        for (int i = 0; i < townSids.Count; i++)
        {
            if (!calcOutput)
            {
                AttrData result = GetSociatyAddAttrDataByTownSid(townSids[i], mainTowns);
                if (result != null)
                {
                    retVal.Add(result);
                }
            }
            else { 
                List<AttrData> result = GetSociatyAddAttrDataByTownSid_2(townSids[i], mainTowns);
                if (result != null)
                {
                    retVal.AddRange(result);
                }
            }
        }


        return retVal;
    }

    /// <summary>
    /// Like the overload above, but main towns come from sociatySids. So a town can receive a buff
    /// from a main town that is not in townSids; the town collection methods pass the Sociaty city
    /// list here.
    /// </summary>
    public List<AttrData> GetSociatyAddAttrDataByTownSids(List<long> townSids, List<long> sociatySids,bool calcOutput = false)
    {
        List<AttrData> retVal = new List<AttrData>();
        List<long> mainTowns = new List<long>();
        mainTowns.AddRange(GetTownsByTownType(sociatySids, 4));
        mainTowns.AddRange(GetTownsByTownType(sociatySids, 5));

        for (int i = 0; i < townSids.Count; i++)
        {
            if (!calcOutput)
            {
                AttrData result = GetSociatyAddAttrDataByTownSid(townSids[i], mainTowns);
                if (result != null)
                {
                    retVal.Add(result);
                }
                          
            }
            else {
                List<AttrData> result = GetSociatyAddAttrDataByTownSid_2(townSids[i], mainTowns);
                if (result != null)
                {
                    retVal.AddRange(result);
                }
            }
            
        }


        return retVal;
    }

    /// <summary>
    /// Returns a copy, so callers may change it freely. It is empty when no CalcSumAttr call has
    /// yet named this source.
    /// </summary>
    public List<AttrData> GetFinalAttrListBySource(AddAttrSource source)
    {
        List<AttrData> retVal = new List<AttrData>();
        if (m_AddAttrSourceDic != null && m_AddAttrSourceDic.ContainsKey(source))
        {
            retVal.AddRange(m_AddAttrSourceDic[source]);

        }
        return retVal;
    }

    /// <summary>
    /// Keeps the towns whose MapAreaTownConfig type equals type. config.type is read without a
    /// check, so every id needs a config.
    /// </summary>
    private List<long> GetTownsByTownType(List<long> towns,int type)
    {
        List<long> retVal = new List<long>();
        for (int i = 0; i < towns.Count; i++)
        {
            MapAreaTownConfig config = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(towns[i]);
            if (config.type == type)
            {
                retVal.Add(towns[i]);
            }

        }

        return retVal;
    }
    /// <summary>
    /// Gives one bonus for one town. The country buff applies only when MapModel reports a nonzero
    /// main town that is in mainCitySids, and it equals that main town's ColBenefit_Country_Town
    /// percent. A town with its own attribute returns that flat bonus scaled by the buff (200 with
    /// 0.1 gives 220). A town without one returns a Coin_Output percent from coinBenefit. A town
    /// with no config returns null.
    /// </summary>
    public AttrData GetSociatyAddAttrDataByTownSid(long townSid, List<long> mainCitySids)
    {
        List<AttrData> retVal = new List<AttrData>();
        double countrybuff = 0;
        long mainTown = MapModel.Inst.GetMainTownByChildTown(townSid);
        if (mainTown != 0 && mainCitySids.Contains(mainTown))
        {
            List<long> lst = new List<long>();
            lst.Add(mainTown);
            List<AttrData> countryBuffLst = GetAddAttrDataByTownSids(lst);
            for (int i = 0; i < countryBuffLst.Count; i++)
            {
                AddAttrType type = countryBuffLst[i].m_nType;
                if (type == AddAttrType.ColBenefit_Country_Town)
                {
                    countrybuff = countryBuffLst[i].m_nPercent;
                }
            }
        }
        MapAreaTownConfig config = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(townSid);
        if (config != null)
        {
            if (config.attrType != (int)AddAttrType.None)
            {
                AttrData attrData = new AttrData((AddAttrType)config.attrType);
                attrData.m_nFinalConstant += config.attrConstant;
                if (countrybuff > 0)
                {
                    attrData.m_nFinalConstant = GameUtils.DoubleMul(attrData.m_nFinalConstant, (1 + countrybuff));
                    attrData.m_bEffectByBuff = true;
                }
                return attrData;
            }
            else
            {
                // The town's coinBenefit is in ten-thousandths, so 300 becomes 0.03, shown as 3%.
                AttrData attr = new AttrData(AddAttrType.Coin_Output);
                double percent = GameUtils.DoubleMul(config.coinBenefit, 0.0001);
                attr.m_nPercent += percent;
                attr.m_bShowPercent_Percent = true;
                return attr;

            }
        }
        return null;
    }

    /// <summary>
    /// Starts from the main town's merged bonus list. It then adds this town's attrConstant to the
    /// entry of the town's attribute type, scaled by the country buff if positive, and adds its
    /// coinBenefit to the Coin_Output entry.
    /// </summary>
    public List<AttrData> GetSociatyAddAttrDataByTownSid_2(long townSid, List<long> mainCitySids)
    {
        List<AttrData> retVal =  new List<AttrData>();
        double countrybuff = 0;
        long mainTown = MapModel.Inst.GetMainTownByChildTown(townSid);
        if (mainTown != 0 && mainCitySids.Contains(mainTown))
        {
            List<long> lst = new List<long>();
            lst.Add(mainTown);
            List<AttrData> countryBuffLst = GetAddAttrDataByTownSids(lst);
            for (int i = 0; i < countryBuffLst.Count; i++)
            {
                AddAttrType type = countryBuffLst[i].m_nType;
                if (type == AddAttrType.ColBenefit_Country_Town)
                {
                    countrybuff = countryBuffLst[i].m_nPercent;
                }
            }
            retVal.AddRange(countryBuffLst);
        }
        MapAreaTownConfig config = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(townSid);
        if (config != null)
        {
            // Only entries already present in the main town's list are changed. When the main town
            // does not qualify, the list is empty and an empty list comes back.
            for(int m = 0; m < retVal.Count; m++)
            {
                if((int)retVal[m].m_nType == config.attrType)
                {
                    retVal[m].m_nFinalConstant += config.attrConstant;
                    if (countrybuff > 0)
                    {
                        retVal[m].m_nFinalConstant = GameUtils.DoubleMul(retVal[m].m_nFinalConstant, (1 + countrybuff));
                        retVal[m].m_bEffectByBuff = true;
                    }
                   
                }
                else if (retVal[m].m_nType == AddAttrType.Coin_Output)
                {
                    double percent = GameUtils.DoubleMul(config.coinBenefit, 0.0001);
                    retVal[m].m_nPercent += percent;
                    retVal[m].m_bShowPercent_Percent = true;
                }
            }
        }
        return retVal;
    }
    #endregion

    #region ActivityBuff Attr
    /// <summary>
    /// Maps a server attribute name through the translation table. Percent attributes arrive in
    /// ten-thousandths, so 1500 becomes m_nPercent 0.15, shown as 15%. Other attributes set the
    /// constant as given. Unknown names return null.
    /// </summary>
    public AttrData GetAttrDataByActivityBuff(string attrName, double value)
    {
        if (m_TranslateDataDic.ContainsKey(attrName))
        {
            AttrTranslateConfig config = m_TranslateDataDic[attrName];
            AttrData attr = new AttrData((AddAttrType)config.clientAttrId);
            bool isPercent = config.isPercentAttr;
            if (isPercent)
            {
                value = GameUtils.DoubleMul(value, 0.0001);
                attr.m_nPercent = value;
                attr.m_bShowPercent_Percent = true;
            }
            else
            {
                attr.m_nConstant = value;
            }
            return attr;

        }
        return null;
    }
    #endregion 

    #region  资源收集
    /// <summary>
    /// Only the per-source lists for sourceList count here, plus the town-specific Sociaty data.
    /// With isAddtion, origin 100 and a 0.2 percent total give 120, returned as 20.
    /// </summary>
    public double GetFinalCollectRateAfterInfluence(double originValue, ResType resType, long townSid, List<AddAttrSource> sourceList, bool isAddtion)
    {
        List<AddAttrType> attrList = GetAttrTypesWhichInfluenceResOutput(resType);
        double finalVal = GetFinalValueAfterAttrInfluenceBySource(originValue, townSid, attrList, sourceList);
        if (isAddtion) //只返回多增加的产量(计算收集速度的时候 直接加原来的收集值)
        {
            finalVal = finalVal - originValue;
        }
        return finalVal;

    }

    /// <summary>
    /// Uses the overall totals instead of per-source lists, with no town-specific Sociaty bonus.
    /// </summary>
    public double GetFinalCollectRateAfterInfluence(double originValue, ResType resType)
    {
        List<AddAttrType> attrList = GetAttrTypesWhichInfluenceResOutput(resType);
        return GetFinalValueAfterAttrInfluence(originValue, attrList);

    }

    /// <summary>
    /// The four basic resources each pair their own type with ColBenefit_All and the country
    /// resource bonus. The two cross-battle resources use one type each. Any other resource gets an
    /// empty list, which leaves the origin value unchanged.
    /// </summary>
    private List<AddAttrType> GetAttrTypesWhichInfluenceResOutput(ResType resType)
    {
        List<AddAttrType> retVal = new List<AddAttrType>();
        if (resType == ResType.Res_Wood)
        {
            retVal.Add(AddAttrType.ColBenefit_Wood);
            retVal.Add(AddAttrType.ColBenefit_All);
            retVal.Add(AddAttrType.ColBenefit_Country_Resorce);
        }
        else if (resType == ResType.Res_Forage)
        {
            retVal.Add(AddAttrType.ColBenefit_Forage);
            retVal.Add(AddAttrType.ColBenefit_All);
            retVal.Add(AddAttrType.ColBenefit_Country_Resorce);
        }
        else if (resType == ResType.Res_Mineral)
        {
            retVal.Add(AddAttrType.ColBenefit_Mineral);
            retVal.Add(AddAttrType.ColBenefit_All);
            retVal.Add(AddAttrType.ColBenefit_Country_Resorce);
        }
        else if (resType == ResType.Res_Iron)
        {
            retVal.Add(AddAttrType.ColBenefit_Iron);
            retVal.Add(AddAttrType.ColBenefit_All);
            retVal.Add(AddAttrType.ColBenefit_Country_Resorce);
        }
        else if (resType == ResType.Res_cb_forage)
        {
            retVal.Add(AddAttrType.CrossBattle_Resource_Forage_OutputRate);
        }
        else if (resType == ResType.Res_cb_mineral)
        {
            retVal.Add(AddAttrType.CrossBattle_Resource_Material_CollectRate);
        }
        return retVal;
    }
    /// <summary>
    /// 得到整个游戏进行加成的源头
    /// </summary>
    /// <returns></returns>
    public List<AddAttrSource> GetAllfluenceListForSource(List<AddAttrSource> ignoreList = null)
    {
        // Lists every AddAttrSource enum value except None and those in ignoreList, in the order
        // Enum.GetValues returns them.
        List<AddAttrSource> retVal = new List<AddAttrSource>();
        Array allItems = System.Enum.GetValues(typeof(AddAttrSource));
        for (int i = 0; i < allItems.Length; i++)
        {
            AddAttrSource temp = (AddAttrSource)(allItems.GetValue(i));
            if (temp == AddAttrSource.None)
            {
                continue;
            }
            if (ignoreList == null || ignoreList.IndexOf(temp) == -1)
            {
                retVal.Add(temp);
            }
        }
        return retVal;
    }
    /// <summary>
    /// 例如：资源点达到2级，能够占领可以获得荆州城的国都buff，是否获得永久属性加成
    /// </summary>
    /// <param name="townSid"></param>
    /// <param name="mainCitySids"></param>
    /// <returns></returns>
    public List<AttrData> GetAddAttrDataByTownSidAndMainTown(long townSid, List<long> mainCitySids)
    {
        // Returns the main town's merged bonuses when that main town qualifies, otherwise an empty
        // list. The town's own bonus is not included.
        List<AttrData> retVal = new List<AttrData>();
        long mainTown = MapModel.Inst.GetMainTownByChildTown(townSid);
        if (mainTown != 0 && mainCitySids.Contains(mainTown))
        {
            List<long> lst = new List<long>();
            lst.Add(mainTown);
            retVal.AddRange(GetAddAttrDataByTownSids(lst));
        }
        return retVal;
    }
    /// <summary>
    /// 得到跟原来不一样的数值 ： 包括了国都buff加成和工匠精神
    /// </summary>
    /// <param name="originValue"></param>
    /// <param name="townSid"></param>
    /// <param name="attrTypesList"></param>
    /// <param name="source"></param>
    /// <returns></returns>
    public double GetFinalValueAfterAttrInfluenceBySource(double originValue, long townSid, List<AddAttrType> attrTypesList, List<AddAttrSource> source)
    {
        // Gathers AttrData from the named sources, keeps those whose type is in attrTypesList, and
        // applies (origin + constants) * (1 + percents) + finals. A null source list returns the
        // origin.
        double fValue = 0;
        double fPercent = 0;
        double fFinalValue = 0;
        List<AttrData> datasInTown = new List<AttrData>();
        List<long> towns = new List<long>();
        towns.Add(townSid);
        if (source != null)
        {
            for (int k = 0; k < source.Count; k++)
            {
                // A source counts only if it already has an entry in m_AddAttrSourceDic. This also
                // holds for SocialCity, whose cached list is then replaced by town-specific data.
                if (m_AddAttrSourceDic.ContainsKey(source[k]))
                {
                    // SocialCity adds data only when the player has a Sociaty that owns townSid.
                    // That town's full output data is computed with calcOutput set, so main-town
                    // bonuses are included.
                    if (source[k] == AddAttrSource.SocialCity)
                    {
                        if (SociatySystemModel.Inst.HasSociaty() && SociatySystemModel.Inst.CityIdList.Contains(townSid)) //在社团城，社团有城
                        {
                            List<AttrData> result = GetSociatyAddAttrDataByTownSids(towns, SociatySystemModel.Inst.CityIdList,true);
                            if (result != null)
                            {
                                datasInTown.AddRange(result);
                            }
                        }
                    }
                    else
                    {
                        List<AttrData> result = GetFinalAttrListBySource(source[k]);
                        if (result != null)
                        {
                            datasInTown.AddRange(result);
                        }
                    }
                }
            }
        }
        for (int i = 0; i < datasInTown.Count; i++)
        {
            // Only types the caller asked for are summed, so unrelated bonuses from the same
            // source do not leak in.
            if (attrTypesList.Contains(datasInTown[i].m_nType))
            {
                AttrData attr = datasInTown[i];
                fValue += attr.m_nConstant;
                fPercent += attr.m_nPercent;
                fFinalValue += attr.m_nFinalConstant;
            }
        }
        double finalVal = GameUtils.DoubleMul(originValue + fValue, GameUtils.DoubleAdd(1, fPercent)) + fFinalValue;

        return finalVal;
    }

    /// <summary>
    /// 得到某个对象加成的具体数值
    /// </summary>
    /// <param name="resType"></param>
    /// <param name="townSid"></param>
    /// <param name="sourceList"></param>
    /// <returns></returns>
    public KeyValuePair<double, double> GetAddAttrInTown(ResType resType, long townSid, List<AddAttrSource> sourceList)
    {
        // Sums the resource's own collect type plus ColBenefit_All and the country resource bonus.
        // Resources not listed get only the two shared types.
        List<AddAttrType> attrTypesList = new List<AddAttrType>();
        if (resType == ResType.Res_Wood)
        {
            attrTypesList.Add(AddAttrType.ColBenefit_Wood);
        }
        else if (resType == ResType.Res_Forage)
        {
            attrTypesList.Add(AddAttrType.ColBenefit_Forage);
        }
        else if (resType == ResType.Res_Mineral)
        {
            attrTypesList.Add(AddAttrType.ColBenefit_Mineral);
        }
        else if (resType == ResType.Res_Iron)
        {
            attrTypesList.Add(AddAttrType.ColBenefit_Iron);
        }
        else if (resType == ResType.Res_Money)
        {
            attrTypesList.Add(AddAttrType.ColBenefit_Coin);
        }
        attrTypesList.Add(AddAttrType.ColBenefit_All);
        attrTypesList.Add(AddAttrType.ColBenefit_Country_Resorce);

        return GetAddAttrInTown(townSid, attrTypesList, sourceList);


    }

    /// <summary>
    /// Gathers data like GetFinalValueAfterAttrInfluenceBySource but returns the sums without
    /// applying them. source is used without a null check here, so it must be a list.
    /// </summary>
    public KeyValuePair<double, double> GetAddAttrInTown(long townSid, List<AddAttrType> attrTypesList, List<AddAttrSource> source)
    {
        double fValue = 0;
        double fPercent = 0;
        double fFinalValue = 0;
        List<AttrData> datasInTown = new List<AttrData>();
        List<long> towns = new List<long>();
        towns.Add(townSid);
        for (int k = 0; k < source.Count; k++)
        {
            if (m_AddAttrSourceDic.ContainsKey(source[k]))
            {
                if (source[k] == AddAttrSource.SocialCity)
                {
                    if (SociatySystemModel.Inst.HasSociaty() && SociatySystemModel.Inst.CityIdList.Contains(townSid)) //在社团城，社团有城
                    {
                        List<AttrData> result = GetSociatyAddAttrDataByTownSids(towns, SociatySystemModel.Inst.CityIdList,true);
                        if (result != null)
                        {
                            datasInTown.AddRange(result);
                        }
                    }
                }
                else
                {
                    List<AttrData> result = GetFinalAttrListBySource(source[k]);
                    if (result != null)
                    {
                        datasInTown.AddRange(result);
                    }
                }
            }


        }
        for (int i = 0; i < datasInTown.Count; i++)
        {
            if (attrTypesList.Contains(datasInTown[i].m_nType))
            {
                AttrData attr = datasInTown[i];
                fValue += attr.m_nConstant;
                fPercent += attr.m_nPercent;
                fFinalValue += attr.m_nFinalConstant;
            }
        }
        // The key is constants plus finals and the value is the total percent. For example,
        // constant 10, final 5 and percent 0.2 give (15, 0.2).
        return new KeyValuePair<double, double>(fValue + fFinalValue, fPercent);
    }
    #endregion

    #region lord mansion
    /// <summary>
    /// Reads the office config at level 0 with zeros kept, and fills three fixed slots: soldier
    /// count as a plain number, and attack and defence as percent times 100.
    /// </summary>
    public List<KeyValuePair<string, string>> GetOfficeDesc(long attr, bool changeColor = false, bool GetHeroAttrName = false, string colorText = "")
    {

        string[] name = new string[3];
        string[] attrValue = new string[3];
        List<KeyValuePair<string, string>> retVal = new List<KeyValuePair<string, string>>();
        List<AttrData> list = this.GetSumCalcAttrData(attr, 0,true);
        list.Sort((AttrData a, AttrData b) => {
            return a.m_nType.CompareTo(b.m_nType);
        });
        for (int i = 0; i < list.Count; i++)
        {
            AttrData attrC = list[i];
            if (attrC.m_nType == AddAttrType.HeroAttr_SoilderNum)
            {
                name[0] = Lang.get("Office_Attr_1");
                attrValue[0] = attrC.m_nConstant.ToString();
            }
            else if(attrC.m_nType == AddAttrType.HeroAttr_Attack_All)
            {
                name[1] = Lang.get("Office_Attr_2");
                attrValue[1] = string.Format(" +{0}%", GameUtils.DoubleMul(attrC.m_nPercent, 100));
            }
            else if(attrC.m_nType == AddAttrType.HeroAttr_Defence_All)
            {
                name[2] = Lang.get("Office_Attr_3");
                attrValue[2] = string.Format(" +{0}%", GameUtils.DoubleMul(attrC.m_nPercent, 100));
            }
        }
        // The result always holds three pairs. A slot with no matching type keeps a null name and
        // value.
        for (int i = 0; i < 3; i++) 
        {
            retVal.Add(new KeyValuePair<string, string>(name[i],attrValue[i]));
        }


        return retVal;

    }
    #endregion

    /// <summary>
    /// Returns null for an unknown sid instead of throwing.
    /// </summary>
    public AddAttrConfig GetConfig(long sid)
    {
        if (!m_BaseDataDic.ContainsKey(sid))
        {
            return null;
        }
        return m_BaseDataDic[sid];
    }

    /// <summary>
    /// Compares a config at level curLv with level curLv + 1, part by part. For each type present
    /// after the upgrade, a part that changes yields (old, new) as plain numbers. Percent parts
    /// yield (old times 100 %, increase times 100 %), so 0.05 to 0.08 gives ( 5%, 3%).
    /// </summary>
    public List<KeyValuePair<string, string>> GetPromotion(long attrId, int curLv)
    {

        var attrList = new List<KeyValuePair<string, string>>();
        //升级后属性
        List<AttrData> newAttrList = GetSumCalcAttrData(attrId, curLv + 1);
        //升级前属性
        List<AttrData> oldAttr = GetSumCalcAttrData(attrId, curLv);
        if (newAttrList != null)
        {
            for (int i = 0; i < newAttrList.Count; i++)
            {
                double newValue = 0;
                double oldValue = 0;
                // A type that first appears at the next level is compared against a zero entry
                // that copies the new entry's percent flags.
                AttrData data = oldAttr.Find((AttrData old) => { return old.m_nType == newAttrList[i].m_nType; });
                if (data == null)
                {
                    data = new AttrData(newAttrList[i].m_nType);
                    data.m_bShowPercent_Constant = newAttrList[i].m_bShowPercent_Constant;
                    data.m_bShowPercent_Percent = newAttrList[i].m_bShowPercent_Percent;
                    data.m_bShowPercent_FinalConstant = newAttrList[i].m_bShowPercent_FinalConstant;
                }
                newValue = newAttrList[i].m_nConstant;
                oldValue = data.m_nConstant;
                if (newValue != oldValue)
                {
                    if (!data.m_bShowPercent_Constant)
                    {
                        attrList.Add(new KeyValuePair<string, string>(oldValue.ToString(), newValue.ToString()));
                    }
                    else
                    {
                        attrList.Add(new KeyValuePair<string, string>(string.Format(" {0}%", GameUtils.DoubleMul(oldValue, 100)), string.Format(" {0}%", GameUtils.DoubleMul(GameUtils.DoubleSub(newValue,oldValue), 100))));
                    }

                }
                newValue = newAttrList[i].m_nPercent;
                oldValue = data.m_nPercent;
                if (newValue != oldValue)
                {
                    if (!data.m_bShowPercent_Percent)
                    {
                        attrList.Add(new KeyValuePair<string, string>(oldValue.ToString(), newValue.ToString()));
                    }
                    else
                    {
                        attrList.Add(new KeyValuePair<string, string>(string.Format(" {0}%", GameUtils.DoubleMul(oldValue, 100)), string.Format(" {0}%", GameUtils.DoubleMul(GameUtils.DoubleSub(newValue, oldValue), 100))));
                    }
                }
                newValue = newAttrList[i].m_nFinalConstant;
                oldValue = data.m_nFinalConstant;
                if (newValue != oldValue)
                {

                    if (!data.m_bShowPercent_FinalConstant)
                    {
                        attrList.Add(new KeyValuePair<string, string>(oldValue.ToString(), newValue.ToString()));
                    }
                    else
                    {
                        attrList.Add(new KeyValuePair<string, string>(string.Format(" {0}%", GameUtils.DoubleMul(oldValue, 100)), string.Format(" {0}%", GameUtils.DoubleMul(GameUtils.DoubleSub(newValue, oldValue), 100))));
                    }
                }
            }
        }
        else
        {
            // Lists each nonzero part of the current level on its own, with an empty second
            // string.
            for (int i = 0; i < oldAttr.Count; i++)
            {
                double dVal = 0;
                var attr = oldAttr[i];
                dVal = oldAttr[i].m_nConstant;
                if (dVal != 0)
                {
                    if (!attr.m_bShowPercent_Constant)
                    {
                        attrList.Add(new KeyValuePair<string, string>(dVal.ToString(), ""));
                    }
                    else
                    {
                        attrList.Add(new KeyValuePair<string, string>(string.Format(" {0}%", GameUtils.DoubleMul(dVal, 100)), ""));

                    }
                }
                dVal = oldAttr[i].m_nPercent;
                if (dVal != 0)
                {
                    if (!attr.m_bShowPercent_Percent)
                    {
                        attrList.Add(new KeyValuePair<string, string>(dVal.ToString(), ""));
                    }
                    else
                    {
                        attrList.Add(new KeyValuePair<string, string>(string.Format(" {0}%", GameUtils.DoubleMul(dVal, 100)), ""));

                    }
                }
                dVal = oldAttr[i].m_nFinalConstant;
                if (dVal != 0)
                {
                    if (!attr.m_bShowPercent_FinalConstant)
                    {
                        attrList.Add(new KeyValuePair<string, string>(dVal.ToString(), ""));
                    }
                    else
                    {
                        attrList.Add(new KeyValuePair<string, string>(string.Format(" {0}%", GameUtils.DoubleMul(dVal, 100)), ""));
                    }
                }
            }
        }
        return attrList;
    }

    /// <summary>
    /// Lists every overall total as the formula text (x + constant) * (1 + percent) + final, with
    /// percent-flagged parts shown times 100.
    /// </summary>
    public Dictionary<string, string> GetAllAttrToDescDic()
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        List<AddAttrType> attrList = new List<AddAttrType>(Instance.m_FinalAttrDic.Keys);
        for (int i = 0; i < attrList.Count; i++)
        {
            AddAttrType type = attrList[i];
            AttrData aDt = m_FinalAttrDic[type];

            // Each key is prefixed with its position, so keys stay unique even when two types
            // share a language name.
            string strKey = string.Format("{0}{1}", i, Lang.get(type.ToString()));
            string constantStr = "";
            if (!aDt.m_bShowPercent_Constant)
            {
                constantStr = aDt.m_nConstant.ToString();
            }
            else
            {
                constantStr = string.Format("{0}%", GameUtils.DoubleMul(aDt.m_nConstant, 100));
            }

            string PercentStr = "";
            if (!aDt.m_bShowPercent_Percent)
            {
                PercentStr = aDt.m_nPercent.ToString();
            }
            else
            {
                PercentStr = string.Format("{0}%", GameUtils.DoubleMul(aDt.m_nPercent, 100));
            }

            string FinalStr = "";
            if (!aDt.m_bShowPercent_FinalConstant)
            {
                FinalStr = aDt.m_nFinalConstant.ToString();

            }
            else
            {
                FinalStr = string.Format("{0}%", GameUtils.DoubleMul(aDt.m_nFinalConstant, 100));
            }

            string strValue = string.Format("(x + {0}) * (1 + {1}) + {2}", constantStr, PercentStr, FinalStr);
            dictionary[strKey] = strValue;


        }
        // 加速队列剩余保护时间
        if (PlayerModel.Inst.Uid != null)
        {
            // When the player has a Protect queue, its remaining time is added under the next
            // position index after the totals.
            MSGQueueItemData msgQData = MSGQuequeManager.Inst.GetMSGQueue(GameUtils.Str2Long(PlayerModel.Inst.Uid), MSGQueueType.Protect);
            if (msgQData != null)
            {
                dictionary.Add(string.Format("{0}{1}", attrList.Count, Lang.get("MSGQueue_DenyBattleTime")), GameUtils.GetTimeChineseDesc(msgQData.LeftTime));
            }
        }
        return dictionary;
    }


    /// <summary>
    /// Per-source version: one group per source with a nonempty list, named by
    /// GameUtils.GetAddAttrSouceName.
    /// </summary>
    public List<KeyValuePair<string, List<KeyValuePair<string, string>>>> GetAllAttrSourceToDescDic()
    {
        //string key--->AddAttrSouce name
        //List<KeyValuePair<string, string>> -- key-->属性类型 value -->公式
        List<KeyValuePair<string, List<KeyValuePair<string, string>>>> retVal = new  List<KeyValuePair<string, List<KeyValuePair<string, string>>>>();
        string attrsName = "";
        string name_2 = "";
        string name_3 = "";

        AttrData dt = null;
        List<AddAttrSource> attrList = new List<AddAttrSource>(AddAttrSouceDic.Keys);
        for (int i = 0; i < attrList.Count; i++)
        {
            List<KeyValuePair<string, string>> attrInnerList = new List<KeyValuePair<string, string>>();
            List<AttrData> attrsDic = this.m_AddAttrSourceDic[attrList[i]];
            // Sources whose list is empty are left out entirely.
            if (attrsDic.Count > 0)
            {
                attrsName = GameUtils.GetAddAttrSouceName(attrList[i]);
                for (int j = 0; j < attrsDic.Count; j++)
                {
                    dt = attrsDic[j];
                    string constantStr = "";
                    if (!dt.m_bShowPercent_Constant)
                    {
                        constantStr = dt.m_nConstant.ToString();
                    }
                    else
                    {
                        constantStr = string.Format("{0}%", GameUtils.DoubleMul(dt.m_nConstant, 100));
                    }

                    string PercentStr = "";
                    if (!dt.m_bShowPercent_Percent)
                    {
                        PercentStr = dt.m_nPercent.ToString();
                    }
                    else
                    {
                        PercentStr = string.Format("{0}%", GameUtils.DoubleMul(dt.m_nPercent, 100));
                    }

                    string FinalStr = "";
                    if (!dt.m_bShowPercent_FinalConstant)
                    {
                        FinalStr = dt.m_nFinalConstant.ToString();
                    }
                    else
                    {
                        FinalStr = string.Format("{0}%", GameUtils.DoubleMul(dt.m_nFinalConstant, 100));
                    }


                    name_2 = Lang.get(dt.m_nType.ToString());
                    // Each pair uses the same formula text as GetAllAttrToDescDic.
                    name_3 = string.Format("(x + {0}) * (1 + {1}) + {2}", constantStr, PercentStr, FinalStr);
                    attrInnerList.Add(new KeyValuePair<string, string>(name_2, name_3));

                }
                retVal.Add(new KeyValuePair<string, List<KeyValuePair<string, string>>>(attrsName, attrInnerList));
            }

        }

        return retVal;
    }
}
