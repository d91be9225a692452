/*
 * Keeps the client-side record of which heroes hold which offices in the mansion building. Office
 * configs load once in the constructor into a map by config id and a map from unlock level to ids.
 * OfficeData then holds one entry per occupied position: Init fills it from the server,
 * SendChangeHero and SendExchangeHeroPos change it inside their server-reply callbacks, and
 * RemoveHero and the bag-removal handler change it directly. Most changes also update the hero's
 * RoleData flag and props and dispatch LordMansionOfficeUpdate so views refresh. Lookups are
 * linear scans by position, uid or sid.
 */
using UnityEngine;
using System.Collections.Generic;
using YoukiaCore;
using System.Linq;
using Client.Common;

/// <summary>
/// One occupied office: the position (also the office config id, since GetConfig looks positions up
/// in BaseDataDic), the hero's uid string and the hero's sid.
/// </summary>
public class LordMansionHero
{
    public long m_nPos;
    public string m_nUid;
    public long m_nSid;

    public LordMansionHero(long pos, string uid, long sid)
    {
        this.m_nPos = pos;
        this.m_nUid = uid;
        this.m_nSid = sid;
    }
}

public class LordMansionModel : ModelBase
{
    private static LordMansionModel m_instance;
    /// <summary>
    /// Created lazily on first access; Dispose clears the field, so the next access builds a new
    /// model and reloads the configs.
    /// </summary>
    public static LordMansionModel Instance
    {
        get
        {
            if (m_instance == null)
                m_instance = new LordMansionModel();

            return m_instance;
        }
    }

    private Dictionary<long, LordMansionConfig> m_BaseDataDic;
    /// <summary>
    /// Maps an unlock level to the ids of offices that open at that level;
    /// CheckHasOfficeHasNotAssign and GetPromotion read it to count open positions.
    /// </summary>
    private Dictionary<int, List<long>> m_LvDic;
    /// <summary>
    /// GetHero(int) returns the first match, so one entry per position is expected.
    /// </summary>
    private List<LordMansionHero> m_kOfficeData;

    /// <summary>
    /// 官职数据
    /// </summary>
    public Dictionary<long, LordMansionConfig> BaseDataDic
    {
        get { return m_BaseDataDic; }
    }
    /// <summary>
    /// 解锁条件数据（Lv / List<Pos>）
    /// </summary>
    public Dictionary<int, List<long>> LvDic
    {
        get { return m_LvDic; }
    }
    /// <summary>
    /// 上阵英雄数据
    /// </summary>
    public List<LordMansionHero> OfficeData
    {
        get { return m_kOfficeData; }
    }


    public LordMansionModel()
    {
        m_BaseDataDic = new Dictionary<long, LordMansionConfig>();
        m_LvDic = new Dictionary<int, List<long>>();
        m_kOfficeData = new List<LordMansionHero>();

        // Copies the config collection before iterating. A later config with a repeated id
        // overwrites the earlier one in BaseDataDic but is still added again to its level list.
        List<LordMansionConfig> list = new List<LordMansionConfig>(ConfigManager.Instance.GetConfigDic<LordMansionConfig>());
        for (int i = 0; i < list.Count; i++)
        {
            BaseDataDic[list[i].id] = list[i];
            int lv = list[i].unlockLv;
            if (!LvDic.ContainsKey(lv))
            {
                LvDic[lv] = new List<long>();
            }
            LvDic[lv].Add(list[i].id);
        }

        // Registered here and removed in Dispose; the handler drops offices whose heroes have left
        // the bag.
        Main.Inst.GlobalEvent.AddEvent(eName.OnBagItemDelOutBagList, OnReceiveItemUpdate);
    }

    /// <summary>
    /// 武将数据更改
    /// </summary>
    void OnReceiveItemUpdate(params object[] args)
    {
        // Reacts only when the removed bag types include card. It walks OfficeData backwards so
        // RemoveAt does not shift entries still to be checked, drops every entry whose uid no
        // longer resolves to a role, and dispatches the update event only if something was
        // removed.
        if (args != null && args.Length > 0)
        {
            bool isUpdate = false;
            List<ItemBagType> list = args[0] as List<ItemBagType>;
            if (list.Contains(ItemBagType.card))
            {
                for (int i = OfficeData.Count - 1; i >= 0; i--)
                {
                    if (BagManager.Inst.GetRoleDataByUid(OfficeData[i].m_nUid) == null)
                    {
                        isUpdate = true;
                        OfficeData.RemoveAt(i);
                    }
                }

                if (isUpdate)
                {
                    Main.Inst.GlobalEvent.DispatchEvent(eName.LordMansionOfficeUpdate);
                }
            }
        }
    }

    /// <summary>
    /// 初始化已分配官职的武将
    /// </summary>
    /// <param name="array"></param>
    public void Init(ErlArray array)
    {
        // Replaces all entries. Each element is a triple of position, role uid and sid strings,
        // and each referenced role is flagged as assigned.
        OfficeData.Clear();
        int length = array.Value.Length;
        ErlArray item = null;
        for (int i = 0; i < length; i++)
        {
            item = array.Value[i] as ErlArray;
            int pos = GameUtils.Str2Int(item.Value[0].getValueString());
            string roleId = item.Value[1].getValueString();
            long sid = GameUtils.Str2Long(item.Value[2].getValueString());
            OfficeData.Add(new LordMansionHero(pos, roleId, sid));
            RoleData roleData = BagManager.Inst.GetRoleDataByUid(roleId);
            roleData.IsAssignInLordMansion = true;
        }
        Main.Inst.GlobalEvent.DispatchEvent(eName.LordMansionOfficeUpdate);
    }

    /// <summary>
    /// 发送官职改变
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="sid"></param>
    /// <param name="uid"></param>
    public void SendChangeHero(int pos, long sid, string uid, CallBack back = null)
    {
        // A uid of "0" means clearing the position, so the incoming-hero check is skipped for it.
        if (!uid.Equals("0"))
        {
            RoleData roleData = BagManager.Inst.GetRoleDataByUid(uid);
            if (roleData != null)
            {
                // The new hero cannot take the office while its formation is in any state other
                // than Idle or Garrison.
                int index = (int)roleData.CurrentFormationIndex;
                if (FormationManager.Instance.FormationDic.ContainsKey(index))
                {
                    FormationData formationData = FormationManager.Instance.FormationDic[index];
                    if (formationData.CurrentState != FormationState.Idle && formationData.CurrentState != FormationState.Garrison)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("LordMansion_Tips_3"));
                        return;
                    }
                }
            }
        }

        // The hero already at this position is checked the same way, because the change takes it
        // off its office.
        LordMansionHero originLordData = GetHero(pos);
        if (originLordData != null)
        {
            RoleData roleData = BagManager.Inst.GetRoleDataByUid(originLordData.m_nUid);
            if (roleData != null)
            {
                int index = (int)roleData.CurrentFormationIndex;
                if (FormationManager.Instance.FormationDic.ContainsKey(index))
                {
                    FormationData formationData = FormationManager.Instance.FormationDic[index];
                    if (formationData.CurrentState != FormationState.Idle && formationData.CurrentState != FormationState.Garrison)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("LordMansion_Tips_4"));
                        return;
                    }
                }
            }
        }

        // If the sid already holds an office but the uid is not found, the local record is out of
        // step with the server (see the inline note). The request goes ahead only when that office
        // is this same position.
        if (!CheckHeroIsAssigned(uid) && CheckHeroIsAssigned(sid))
        {
            LordMansionHero hero = GetHero(sid);
            if (hero.m_nPos != (long)pos)//可能客户端没有收到武将分配官职的消息，请重试
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("LordMansion_Tips_2"));
                return;
            }
        }

        // Local state changes only when the server reply arrives. The incoming hero's old entry is
        // dropped first, so a hero moving between positions never has two entries. Then the
        // current occupant is removed and reset, the new entry is added, and the caller's callback
        // runs before the refresh event.
        GameNetBase.getNet<BuildingNet>().SendLordMansionExchangeHero(pos, uid, () =>
        {
            //武将更换位置
            if (CheckHeroIsAssigned(uid))
            {
                LordMansionHero roleData = GetHero(uid);
                OfficeData.Remove(roleData);
            }

            //原武将下官职
            if (originLordData != null)
            {
                OfficeData.Remove(originLordData);
                RoleData originRole = BagManager.Inst.GetRoleDataByUid(originLordData.m_nUid);
                originRole.OnUpdateProp(RoleData.PropModelType.LordMansion, true);
                originRole.IsAssignInLordMansion = false;
            }

            if (!uid.Equals("0"))
            {
                RoleData roleData = BagManager.Inst.GetRoleDataByUid(uid);
                if (roleData != null)
                {
                    //武将加官职
                    OfficeData.Add(new LordMansionHero(pos, uid, sid));

                    roleData.OnUpdateProp(RoleData.PropModelType.LordMansion, true);
                    roleData.IsAssignInLordMansion = true;
                    PopViewManager.Instance.ShowFloatView(Lang.get("LordMansion_UpSucceed"));
                }
            }
            else
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("LordMansion_RemoveSucceed"));
            }

            if (back != null)
                back();

            Main.Inst.GlobalEvent.DispatchEvent(eName.LordMansionOfficeUpdate);
        });
    }

    /// <summary>
    /// 发送官职位置交换
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="pos2"></param>
    /// <param name="back"></param>
    public void SendExchangeHeroPos(int pos, int pos2, CallBack back = null)
    {
        // Either position may be empty or hold "0", so a hero is checked only when present. If
        // either hero's formation is not Idle or Garrison, the swap is cancelled before anything
        // is sent.
        LordMansionHero originLordData = GetHero(pos);
        RoleData role_data_1 = null;
        if (originLordData != null && !originLordData.m_nUid.Equals("0"))
        {
            role_data_1 = BagManager.Inst.GetRoleDataByUid(originLordData.m_nUid);
            if (role_data_1 != null)
            {
                int index = (int)role_data_1.CurrentFormationIndex;
                if (FormationManager.Instance.FormationDic.ContainsKey(index))
                {
                    FormationData formationData = FormationManager.Instance.FormationDic[index];
                    if (formationData.CurrentState != FormationState.Idle && formationData.CurrentState != FormationState.Garrison)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("LordMansion_Tips_3"));
                        return;
                    }
                }
            }
        }
        LordMansionHero replaceHero = GetHero(pos2);

        RoleData role_data_2 = null;

        if (replaceHero != null && !replaceHero.m_nUid.Equals("0"))
        {
            role_data_2 = BagManager.Inst.GetRoleDataByUid(replaceHero.m_nUid);
            if (role_data_2 != null)
            {
                int index = (int)role_data_2.CurrentFormationIndex;
                if (FormationManager.Instance.FormationDic.ContainsKey(index))
                {
                    FormationData formationData = FormationManager.Instance.FormationDic[index];
                    if (formationData.CurrentState != FormationState.Idle && formationData.CurrentState != FormationState.Garrison)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("LordMansion_Tips_3"));
                        return;
                    }
                }
            }
        }

        // In the reply, both old entries are removed and rebuilt at swapped positions from the
        // role data's uid and sid, so a move into an empty slot also works. Example: pos 2 holds A
        // and pos 5 is empty, so only A is re-added, at 5.
        GameNetBase.getNet<BuildingNet>().SendLordMansionExchangeHeroPosition(pos, pos2, () =>
        {
            LordMansionHero originReplaceLordData = null;
            LordMansionHero originLordData2 = null;
            if (originLordData != null)
            {
                OfficeData.Remove(originLordData);
                if (role_data_1 != null)
                    originLordData2 = new LordMansionHero(pos2, role_data_1.uid, role_data_1.sid);
            }

            if (replaceHero != null)
            {
                OfficeData.Remove(replaceHero);
                if (role_data_2 != null)
                    originReplaceLordData = new LordMansionHero(pos, role_data_2.uid, role_data_2.sid);
            }

            if (originReplaceLordData != null)
            {
                OfficeData.Add(originReplaceLordData);
                role_data_2.OnUpdateProp(RoleData.PropModelType.LordMansion, true);
                role_data_2.IsAssignInLordMansion = true;
            }

            if (originLordData2 != null)
            {
                OfficeData.Add(originLordData2);
                role_data_1.OnUpdateProp(RoleData.PropModelType.LordMansion, true);
                role_data_1.IsAssignInLordMansion = true;
            }

            PopViewManager.Instance.ShowFloatView(Lang.get("LordMansion_UpSucceed"));

            if (back != null)
                back();

            Main.Inst.GlobalEvent.DispatchEvent(eName.LordMansionOfficeUpdate);
        });
    }


    /// <summary>
    /// 发送官职取消
    /// </summary>
    /// <param name="uid"></param>
    public void RemoveHero(string uid)
    {
        // Works on local state only: drops the entry found by uid, refreshes that role's
        // LordMansion props and clears its flag. The success toast is shown whether or not an
        // entry was found.
        LordMansionHero currentLordData = GetHero(uid);
        if (currentLordData != null)
        {
            OfficeData.Remove(currentLordData);
            RoleData currentRole = BagManager.Inst.GetRoleDataByUid(uid);
            currentRole.OnUpdateProp(RoleData.PropModelType.LordMansion, true);
            currentRole.IsAssignInLordMansion = false;
        }
        PopViewManager.Instance.ShowFloatView(Lang.get("LordMansion_RemoveSucceed"));
    }


    /// <summary>
    /// Returns 0 for heroes without an office. Otherwise reads the office config's attr array
    /// through GameUtils, passing a multiplier of 2 for Crit and Tenacity and 1 for every other
    /// attribute name.
    /// </summary>
    public double GetAddAttributeValue(string uid, string attrName)
    {
        double val = 0;
        LordMansionHero hero = GetHero(uid);
        if (hero != null)
        {
            LordMansionConfig config = GetConfig((int)hero.m_nPos);

            int mul = 1;
            if (attrName.Equals(PropType.Crit.ToString()) || attrName.Equals(PropType.Tenacity.ToString()))
                mul = 2;

            val = GameUtils.GetArrAttributeValue(config.attr, attrName,mul);
        }

        return val;
    }


    /// <summary>
    /// 检查是否有职位能分配
    /// </summary>
    /// <returns></returns>
    public bool CheckHasOfficeHasNotAssign()
    {
        // Counts the positions unlocked at the current building level and compares that with the
        // occupied ones. Example: LvDic {1:[a,b], 3:[c]} at level 2 gives 2; with one entry in
        // OfficeData the result is true.
        int totalCount = 0;

        int lv = BuildingManager.Inst.GetBuildingLv(BuildingSID.LordMansion);
        List<KeyValuePair<int, List<long>>> list = new List<KeyValuePair<int, List<long>>>(LvDic);
        for (int i = 0; i < list.Count; i++)
        {
            if (lv >= list[i].Key)
            {
                totalCount += list[i].Value.Count;
            }
        }

        if (totalCount > OfficeData.Count)
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// 武将按类型排序
    /// </summary>
    public List<RoleData> HeroSortOrder(List<RoleData> list, RoleSortOrder order)
    {
        // Every order first puts heroes without an office ahead (false sorts before true), then
        // heroes in a formation, then higher formation index, before its own keys; SoldierType
        // sorts commanderType ascending. Any other order returns the input list itself, unsorted.
        List<RoleData> roleDics = list;
        if (order == RoleSortOrder.Quality)
        {
            roleDics = roleDics.OrderBy(v => v.IsAssignInLordMansion).ThenByDescending(v => v.IsInFormation).ThenByDescending(v => v.CurrentFormationIndex).ThenByDescending(v => v.baseConfig.quality).ThenByDescending(v => v.Lv).ThenByDescending(v => v.Exp).ToList();
        }
        else if (order == RoleSortOrder.Level)
        {
            roleDics = roleDics.OrderBy(v => v.IsAssignInLordMansion).ThenByDescending(v => v.IsInFormation).ThenByDescending(v => v.CurrentFormationIndex).ThenByDescending(v => v.Lv).ThenByDescending(v => v.Exp).ThenByDescending(v => v.baseConfig.quality).ToList();
        }
        else if (order == RoleSortOrder.SoldierType)
        {
            roleDics = roleDics.OrderBy(v => v.IsAssignInLordMansion).ThenByDescending(v => v.IsInFormation).ThenByDescending(v => v.CurrentFormationIndex).ThenBy(v => v.baseConfig.commanderType).ThenByDescending(v => v.Lv).ThenByDescending(v => v.Exp).ToList();
        }
        return roleDics;
    }

    /// <summary>
    /// 大屋配置
    /// </summary>
    public LordMansionConfig GetConfig(int pos)
    {
        // The int position widens to the long key, matching config ids.
        if (BaseDataDic.ContainsKey(pos))
        {
            return BaseDataDic[pos];
        }
        return null;
    }

    /// <summary>
    /// 获取大屋数据
    /// </summary>
    public LordMansionHero GetHero(int pos)
    {
        // Called with an int, this overload searches by position. A long argument selects the sid
        // overload below, so callers must pass the right numeric type.
        for (int i = 0; i < OfficeData.Count; i++)
        {
            if (OfficeData[i].m_nPos == pos)
            {
                return OfficeData[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 通过UID获取大屋数据
    /// </summary>
    public LordMansionHero GetHero(string uid)
    {
        for (int i = 0; i < OfficeData.Count; i++)
        {
            // Uids compare as strings by value.
            if (OfficeData[i].m_nUid == uid)
            {
                return OfficeData[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 通过Sid获取大屋数据
    /// </summary>
    /// <param name="sid"></param>
    /// <returns></returns>
    public LordMansionHero GetHero(long sid)
    {
        for (int i = 0; i < OfficeData.Count; i++)
        {
            if (OfficeData[i].m_nSid == sid)
            {
                return OfficeData[i];
            }
        }
        return null;
    }


    /// <summary>
    /// 武将是否有分配大屋官职
    /// </summary>
    public bool CheckHeroIsAssigned(string uid)
    {
        return GetHero(uid) != null;
    }

    /// <summary>
    /// 武将是否有分配大屋官职
    /// </summary>
    public bool CheckHeroIsAssigned(long sid)
    {
        return GetHero(sid) != null;
    }

    /// <summary>
    /// 大屋位置是否被武将占用
    /// </summary>
    public bool CheckPosIsAssigned(int pos)
    {
        return GetHero(pos) != null;
    }

    /// <summary>
    /// 检查大屋官职是否已解锁
    /// </summary>
    public bool CheckIsLocked(LordMansionConfig config)
    {
        int needLv = config.unlockLv;
        int curLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.LordMansion);
        // An office stays locked while the building level is below its unlockLv; an equal level
        // counts as unlocked.
        return curLv < needLv;
    }

    /// <summary>
    /// 武将分配的大屋位置
    /// </summary>
    public int GetRoleAssignPos(string uid)
    {
        LordMansionHero hero = GetHero(uid);
        if (hero != null)
        {
            // Returns -1 when the hero holds no office.
            return (int)hero.m_nPos;
        }
        return -1;
    }


    /// <summary>
    /// Builds a one-line preview of the office-count gain at the next building level, or returns an
    /// empty list when there is no gain. Example: LvDic {1:[two ids], 3:[one id]} with curLv 2
    /// gives totalCount 2 and nextTotalCount 3, producing "2" followed by a coloured "+1".
    /// </summary>
    public List<KeyValuePair<string, string>> GetPromotion(int curLv)
    {
        List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
        int totalCount = 0;
        int nextTotalCount = 0;

        List<KeyValuePair<int, List<long>>> vList = new List<KeyValuePair<int, List<long>>>(LvDic);
        for (int i = 0; i < vList.Count; i++)
        {
            if (curLv >= vList[i].Key)
            {
                totalCount += vList[i].Value.Count;
            }
            if (curLv + 1 >= vList[i].Key)
            {
                nextTotalCount += vList[i].Value.Count;
            }
        }
        if (nextTotalCount > totalCount)
        {
            string attrDes = Lang.get("LordMansion_OfficeNum");
            string attrNum = string.Format("{0}<color=#7fb05e>+{1}</color>", totalCount, nextTotalCount - totalCount);
            var item = new KeyValuePair<string, string>(attrDes, attrNum);
            list.Add(item);
        }

        return list;
    }

    /// <summary>
    /// Unsubscribes the bag handler so a disposed model stops pruning, then clears the singleton.
    /// </summary>
    public override void Dispose()
    {
        LvDic.Clear();
        BaseDataDic.Clear();
        OfficeData.Clear();

        Main.Inst.GlobalEvent.RemoveEvent(eName.OnBagItemDelOutBagList, OnReceiveItemUpdate);
        m_instance = null;
        base.Dispose();
    }
}
