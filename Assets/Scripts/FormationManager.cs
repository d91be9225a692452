/*
 * Keeps the client's copy of the player's own formations (keyed by team index) and a list of
 * allied friends' garrisoned teams, and keeps both in step with the server. Server payloads arrive
 * as nested ErlArray values through the Init and OnReceive methods, which rebuild or patch the
 * collections and then dispatch global events so formation views and task tracking refresh. Send
 * methods call FormationNet and change local state only inside the reply callback, then invoke the
 * caller's callback. Most queries copy the dictionary values and scan each formation's role list,
 * so results follow dictionary enumeration order. The one-key allocation chain shares a running
 * index and a final callback between calls, so only one chain can run at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using YoukiaUnity.App;
using YoukiaCore;
using System.Linq;
using BattleSystem;
using YoukiaGame;
using System.Text;

//阵型管理器
public class FormationManager : ModelBase
{
    public const string InfoErrorString = "garray_error";

    //阵型数据
    private Dictionary<int, FormationData> m_FormationDic = new Dictionary<int, FormationData>();
    
    //好友军
    private List<OtherFormationData> m_FriendFormationDic = new List<OtherFormationData>();
    /// <summary>
    /// Backing flag for whether the friend-army arrival animation should play; write it through
    /// IfNeedShowFriendArmyCome so listeners are told of changes.
    /// </summary>
    private bool m_bIfNeedShowFriendArmyCome = false;

    public int flightPower;
    public int MonsterPower;
    public MapTileMonsterData curChoosedata;

    // 是否需要显示驻扎联盟好友
    public bool IfNeedShowFriendArmyCome
    {
        get { return m_bIfNeedShowFriendArmyCome; }
        set
        {
            // The event fires only on a real change, so setting the same value twice dispatches
            // Garrison_FriendUpdate once; callers that set it to true repeatedly cause no extra
            // refreshes.
            if (value != m_bIfNeedShowFriendArmyCome)
            {
                m_bIfNeedShowFriendArmyCome = value;

                YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.Garrison_FriendUpdate);
            }
        }
    }

    /// <summary>
    /// Created when the class is first used; the class also reads Instance on itself in several
    /// methods, so every call goes to this same object.
    /// </summary>
    public static readonly FormationManager Instance = new FormationManager();
    //阵型管理器
    public Dictionary<int, FormationData> FormationDic
    {
        get { return m_FormationDic; }
    }

    public List<OtherFormationData> FriendFormationDic
    {
        get { return m_FriendFormationDic; }
    }

    /// <summary>
    /// 初始化阵型
    /// </summary>
    public void InitFormationData(ErlArray array)
    {
        // Clearing first makes a repeat login or resync replace every formation instead of merging
        // with stale teams.
        m_FormationDic.Clear();

        FormationConfig[] Configs = ConfigManager.Instance.GetConfigDic<FormationConfig>();
        // One placeholder per formation config row is added first, with keys 1 to N, so every
        // configured slot exists even when the server sends nothing for it. With 4 config rows,
        // keys 1, 2, 3 and 4 each hold new FormationData(k).
        for (int i = 0; i < Configs.Length; i++)
        {
            AddFormationData(i + 1, new FormationData(i + 1));
        }

        int length = array.Value.Length;
        for (int i = 0; i < length; ++i)
        {
            // Each server entry carries its own id, which becomes the dictionary key; an entry
            // with id 2 replaces the placeholder at key 2, and an id above the config count adds a
            // new key.
            FormationData info = new FormationData(array.Value[i] as ErlArray);
            int iTeamIndex = (int)info.id;

            // The existing entry at this key, normally the placeholder made above, is dropped so
            // the parsed server data takes its place.
            if (m_FormationDic.ContainsKey(iTeamIndex))
            {
                m_FormationDic.Remove(iTeamIndex);
            }

            AddFormationData(iTeamIndex, info);
        }

        // Subscribes PlayerLevelUp so each stored formation reacts when the player's level
        // changes.
        YKApplication.Instance.GlobalEvent.AddEvent(eName.OnLvUpdate, PlayerLevelUp);
        // Dispatched only after the dictionary is fully built, so listeners never see a
        // half-filled set of teams.
        Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationUpdate);
    }

    /// <summary>
    /// 角色升级事件响应
    /// </summary>
    /// <param name="args"></param>
    private void PlayerLevelUp(params object[] args)
    {
        // Forwards the level-up to every stored formation, placeholders included; the event
        // arguments are not used.
        foreach (var v in m_FormationDic.Values)
        {
            v.PlayerLevelUp();
        }
    }

    /// <summary>
    /// 添加阵型
    /// </summary>
    public void AddFormationData(int index, FormationData formationData)
    {
        // Indexer assignment replaces any entry already at this index instead of throwing, so
        // adding twice to the same index keeps the last one.
        m_FormationDic[index] = formationData;
    }

    /// <summary>
    /// 向服务器提交阵型编辑的数据
    /// </summary>
    /// <param name="gid"></param>
    public void UpdateFormationDataForServer(int gid)
    {
        // Passes a null callback, so nothing in this class updates local data when the server
        // answers this submit.
        GameNetBase.getNet<FormationNet>().UpdateGarray(gid, null);
    }

    /// <summary>
    /// 根据武将Sid 返回一个可用的阵型Index
    /// </summary>
    public int GetFormationIndexByRoleSid(long sid)
    {
        // The values are copied into an array so the scan works on a snapshot of the formations in
        // dictionary enumeration order.
        int Count = m_FormationDic.Count;
        FormationData[] info = new FormationData[Count];
        m_FormationDic.Values.CopyTo(info, 0);

        for (int i = 0; i < Count; ++i)
        {
            // Matches on the role's baseData.id; the first formation in enumeration order holding
            // such a role gives the result, even if a later one holds it too.
            if (info[i].GetRoleList().Exists(v => v.baseData.id.Equals(sid)))
            {
                return (int)(info[i].id);
            }
        }

        // -1 marks that no formation holds the role; valid results are formation ids read from the
        // data, not dictionary keys.
        return -1;
    }

    /// <summary>
    /// 武将Sid是否已经上阵
    /// </summary>
    public bool IsRoleInFormationWithSid(long sid)
    {
        bool bInFormation = false;

        // Returns true as soon as any formation holds a role whose baseData.id equals sid; false
        // when no formation does or the dictionary is empty.
        int Count = m_FormationDic.Count;
        FormationData[] info = new FormationData[Count];
        m_FormationDic.Values.CopyTo(info, 0);

        for (int i = 0; i < Count; ++i)
        {
            if (info[i].GetRoleList().Exists(v => v.baseData.id.Equals(sid)))
            {
                bInFormation = true; break;
            }
        }

        return bInFormation;
    }

    /// <summary>
    /// 检测一个角色是否需要显示阵型提示框 -- 点击小兵头像
    /// </summary>
    /// <param name="uid"></param>
    /// <returns></returns>
    public bool IsRoleInFormationWithUid(string uid)
    {
        // The string form is turned into a long by Str2Long and then checked by the long overload
        // below.
        return IsRoleInFormationWithUid(uid.Str2Long());
    }

    /// <summary>
    /// 检测一个角色是否需要显示阵型提示框 -- 点击小兵头像
    /// </summary>
    /// <param name="uid"></param>
    /// <returns></returns>
    public bool IsRoleInFormationWithUid(long uid)
    {
        bool bInFormation = false;

        int Count = m_FormationDic.Count;
        FormationData[] info = new FormationData[Count];
        m_FormationDic.Values.CopyTo(info, 0);

        for (int i = 0; i < Count; ++i)
        {
            // The long uid is turned back into text with ToString and compared with each role's
            // uid string, so the match is on the decimal text of the number.
            if (info[i].GetRoleList().Exists(v => v.uid.Equals(uid.ToString())))
            {
                bInFormation = true; break;
            }
        }

        return bInFormation;
    }

    /// <summary>
    /// 武将Sid是否已经上阵
    /// </summary>
    public bool IsRoleInFormation(long sid, int formationIndex)
    {
        bool bInFormation = false;

        int Count = m_FormationDic.Count;
        // Reads the dictionary by index directly, so an index with no formation throws
        // KeyNotFoundException instead of returning false.
        FormationData info = m_FormationDic[formationIndex];

        if (info.GetRoleList().Exists(v => v.baseData.id.Equals(sid)))
        {
            bInFormation = true;
        }

        return bInFormation;
    }

    /// <summary>
    /// 角色Uid是否已经上阵
    /// </summary>
    /// <param name="uid"></param>
    /// <returns></returns>
    public bool IsRoleInFormation(string uid)
    {
        bool bInFormation = false;

        int Count = m_FormationDic.Count;
        FormationData[] info = new FormationData[Count];
        m_FormationDic.Values.CopyTo(info, 0);

        for (int i = 0; i < Count; ++i)
        {
            // Compares uid strings exactly, with no numeric conversion, unlike
            // IsRoleInFormationWithUid.
            if (info[i].GetRoleList().Exists(v => v.uid.Equals(uid)))
            {
                bInFormation = true; break;
            }
        }

        return bInFormation;
    }

    /// <summary>
    /// 判断两个武将是否在同一阵型中
    /// </summary>
    /// <param name="sid"></param>
    /// <param name="targetSid"></param>
    /// <returns></returns>
    public bool IsRoleInTheSameFormation(long sid, long targetSid)
    {
        bool bInFormation = false;

        int Count = m_FormationDic.Count;
        FormationData[] info = new FormationData[Count];
        m_FormationDic.Values.CopyTo(info, 0);

        for (int i = 0; i < Count; ++i)
        {
            // Both roles must sit in one and the same formation; a formation holding only one of
            // them does not count. When sid equals targetSid the result is simply whether that
            // role is in any formation.
            if (info[i].GetRoleList().Exists(v => v.baseData.id.Equals(sid)))
            {
                if (info[i].GetRoleList().Exists(v => v.baseData.id.Equals(targetSid)))
                {
                    bInFormation = true; break;
                }
            }
        }

        return bInFormation;
    }

    /// <summary>
    /// 返回阵型某个部位是否为空
    /// </summary>
    public bool IsEmpty(int formationIndex, int postionIndex)
    {
        // Throws on an unknown formation index and on a position outside PositionDataArray; a slot
        // counts as empty only when its roleData is null.
        return m_FormationDic[formationIndex].PositionDataArray[postionIndex].roleData == null ? true : false;
    }

    /// <summary>
    /// 设置某个位置的上的卡牌在指定阵型中
    /// </summary>
    public void SetRoleInFormation(int index, int positionIndex, RoleData roleData)
    {
        FormationData pack = m_FormationDic[index];
        // The formation's AddRole places the role at the position; this method itself checks
        // neither the index nor whether the slot is taken.
        pack.AddRole(positionIndex, roleData);
        UpdateRoleFetterAttibution(1, roleData, pack.GetRoleList());

        // The update event carries the formation index and the placed role so listeners can
        // refresh just that team.
        Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationUpdate, index, roleData);

        YKApplication.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
        return;
    }

    /// <summary>
    /// 设置某个位置的上的卡牌在指定阵型中
    /// </summary>
    public void SetRoleOutFormation(int index, int positionIndex, bool bNeedCheckGarrisonState = true)
    {
        // An unknown formation index is ignored without any event.
        if (m_FormationDic.ContainsKey(index))
        {
            // The role is read before RemoveRole so the removed role can still be passed on in the
            // event below.
            RoleData OutRoleData = m_FormationDic[index].PositionDataArray[positionIndex].roleData;

            

            // Removing from an empty slot does nothing and fires no events.
            if (OutRoleData != null)
            {
                m_FormationDic[index].RemoveRole(positionIndex, bNeedCheckGarrisonState);

                //检测是否满足驻守条件
                if (bNeedCheckGarrisonState && m_FormationDic[index].GetRoleList().Count == 0)
                {
                    // Runs only when garrison checking is on and the removal left the team with no
                    // roles: the formation re-checks its NotEdited state and automatic resupply is
                    // switched off, since an empty team has nobody to resupply.
                    m_FormationDic[index].CheckAndUpdateNotEdited();
                    m_FormationDic[index].IsAutoSupply = false;
                }

                UpdateRoleFetterAttibution(0, OutRoleData, m_FormationDic[index].GetRoleList());

                // Listeners receive the formation index and the role that left, which lets them
                // refresh both the team and the role's own display.
                Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationUpdate, index, OutRoleData);

                YKApplication.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
            }
        }
    }

    /// <summary>
    /// 在同一阵型中移动武将
    /// </summary>
    public void ExchangeCardInSameFormation(int formationIndex, int nowPostionIndex, int targetPositionIndex)
    {
        // An unknown formation index is ignored; the source slot must hold a role, because nowRole
        // is used without a null check.
        if (m_FormationDic.ContainsKey(formationIndex))
        {
            RoleData nowRole = m_FormationDic[formationIndex].PositionDataArray[nowPostionIndex].roleData;
            RoleData targetRole = m_FormationDic[formationIndex].PositionDataArray[targetPositionIndex].roleData;

            // The PositionData objects are taken by reference, so the assignments below change the
            // formation's slots in place.
            PositionData nowData = m_FormationDic[formationIndex].PositionDataArray[nowPostionIndex];
            PositionData targetData = m_FormationDic[formationIndex].PositionDataArray[targetPositionIndex];

            // Move into an empty slot: the role and its CurrentPositionIndex go to the target,
            // which is marked State 1, and the source is cleared to null with State 0. With a role
            // at slot 0 and slot 2 empty, the role ends at 2 and slot 0 is empty.
            if (targetRole == null)
            {
                nowRole.CurrentPositionIndex = targetPositionIndex;
                targetData.roleData = nowRole;
                targetData.State = 1;

                nowData.roleData = null;
                nowData.State = 0;
            }
            else
            {
                // Swap: both roles trade slots and their CurrentPositionIndex values, and both
                // slots stay marked State 1 because each is still occupied.
                nowRole.CurrentPositionIndex = targetPositionIndex;
                targetRole.CurrentPositionIndex = nowPostionIndex;

                nowData.roleData = targetRole;

                targetData.roleData = nowRole;

                targetData.State = 1;
                nowData.State = 1;
            }

            // Unlike placing or removing a role, this event carries only the formation index, with
            // no role.
            Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationUpdate, formationIndex);
            YKApplication.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
        }
    }

    //刷新羁绊属性
    private void UpdateRoleFetterAttibution(int type, RoleData roleData, List<RoleData> list)
    {
    }

    /// <summary>
    /// 根据名将Id返回名将RoleData
    /// </summary>
    public RoleData GetRoleData(long id)
    {
        // The search uses baseConfig.id, not baseData.id as the membership checks above do.
        RoleData data = null;

        int Count = m_FormationDic.Count;
        FormationData[] info = new FormationData[Count];
        m_FormationDic.Values.CopyTo(info, 0);

        for (int i = 0; i < Count; ++i)
        {
            for (int j = 0; j < info[i].GetRoleList().Count; ++j)
            {
                // The break leaves only the inner loop, so the outer loop keeps going and a match
                // in a later formation overwrites an earlier one; the last match in enumeration
                // order is returned.
                if (info[i].GetRoleList()[j].baseConfig.id.Equals(id))
                {
                    data = info[i].GetRoleList()[j]; break;
                }
            }
        }

        // A negative FormationFighting is taken to mean the role's figures are not yet computed,
        // so all its properties are refreshed before it is returned; null is returned when no role
        // matches.
        if (data != null && data.FormationFighting < 0)
        {
            data.OnUpdateProp(RoleData.PropModelType.All, true);
        }

        return data;
    }

    /// <summary>
    /// 返回所有上阵的卡牌（以小队为单位，没有卡牌的小队不计数）
    /// </summary>
    public List<RoleData> GetAllRoleInFormation()
    {
        // Flattens all role lists in formation enumeration order, then slot order within each; a
        // role found in two formations appears twice.
        List<RoleData> l = new List<RoleData>();

        int Count = m_FormationDic.Count;
        FormationData[] info = new FormationData[Count];
        m_FormationDic.Values.CopyTo(info, 0);

        for (int i = 0; i < Count; ++i)
        {
            for (int j = 0; j < info[i].GetRoleList().Count; ++j)
            {
                l.Add(info[i].GetRoleList()[j]);
            }
        }

        return l;
    }

    /// <summary>
    /// 返回所有阵型战力总和
    /// </summary>
    public int GetAllFightingInFormation()
    {
        int fighting = 0;

        List<RoleData> l = new List<RoleData>();

        int Count = m_FormationDic.Count;
        FormationData[] info = new FormationData[Count];
        m_FormationDic.Values.CopyTo(info, 0);

        for (int i = 0; i < Count; ++i)
        {
            for (int j = 0; j < info[i].GetRoleList().Count; ++j)
            {
                // Adds up each placed role's FormationFighting as stored, with no refresh, so a
                // role whose figures are still negative lowers the total.
                fighting += info[i].GetRoleList()[j].FormationFighting;
            }
        }

        return fighting;
    }

    /// <summary>
    /// 返回某收阵型的战力
    /// </summary>
    /// <param name="index">1~4</param>
    /// <returns></returns>
    public int GetTheFightingOfForamtion(int index)
    {
        int fighting = 0;

        // An unknown index gives 0, the same result as a formation with no roles.
        if (m_FormationDic.ContainsKey(index))
        {
            FormationData l = m_FormationDic[index];

            for (int j = 0; j < l.GetRoleList().Count; ++j)
            {
                fighting += l.GetRoleList()[j].FormationFighting;
            }
        }

        return fighting;
    }

    /// <summary>
    /// 是否有同样Sid的武将在上阵(目前是 布阵用)
    /// </summary>
    /// <returns></returns>
    public bool HasSameSIDHeroInFormation(long _RoleSID)
    {
        int Count = m_FormationDic.Count;
        FormationData[] info = new FormationData[Count];
        m_FormationDic.Values.CopyTo(info, 0);

        for (int i = 0; i < Count; ++i)
        {
            for (int j = 0; j < info[i].GetRoleList().Count; ++j)
            {
                // Compares RoleData.sid; returns true on the first match, false when no placed
                // role has that sid.
                if (info[i].GetRoleList()[j].sid == _RoleSID)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// 返回所有正常状态的编队 -- 未上阵、未被占用、已开启
    /// </summary>
    /// <returns></returns>
    public List<FormationData> GetAllQuickQueueShowFormations()
    {
        List<FormationData> results = new List<FormationData>();
        List<FormationData> allTeamData = new List<FormationData>(FormationDic.Values);

        for (int iCurIndex = 0; iCurIndex < allTeamData.Count; iCurIndex++)
        {
            FormationData curTeam = allTeamData[iCurIndex];
            // A team is listed when it is unlocked, not in NotEdited state and has at least one
            // role; its other states are not checked here.
            if(!curTeam.IsLocked() 
                && curTeam.CurrentState != FormationState.NotEdited 
                && curTeam.GetRoleList().Count != 0)
            {
                results.Add(allTeamData[iCurIndex]);
            }
        }
        return results;
    }

    /// <summary>
    /// 阵型内所有上阵的卡牌数量
    /// </summary>
    /// <returns></returns>
    public int GetAllRoleCountInFormation()
    {
        // Total number of placed roles across all formations, 0 when the dictionary is empty.
        int Num = 0;

        int Count = m_FormationDic.Count;
        FormationData[] info = new FormationData[Count];
        m_FormationDic.Values.CopyTo(info, 0);

        for (int i = 0; i < Count; ++i)
        {
            Num += info[i].GetRoleList().Count;
        }

        return Num;
    }

    /// <summary>
    /// 通过条件获取扫荡阵型
    /// </summary>
    /// <returns></returns>
    public FormationData GetCanSweepFormationData()
    {
        foreach (FormationData value in m_FormationDic.Values)
        {
            // Returns the first formation in enumeration order that CanGoOutToBattle(false)
            // accepts, or null when none does.
            if (value.CanGoOutToBattle(false))
            {
                return value;
            }
        }

        return null;
    }

    /// <summary>
    /// 获得满足战力要求的阵营数量
    /// </summary>
    /// <param name="_ReachFightCapacity">战力要求</param>
    /// <returns></returns>
    public int GetReachFightCapacityFormationCount(int _ReachFightCapacity)
    {
        int _ReachFightCapacityFormationCount = 0;
        List<FormationData> allTeamData = new List<FormationData>(FormationDic.Values);

        for (int i = 0; i < allTeamData.Count; i++)
        {
            // The comparison is inclusive: with team fighting values 500, 1200 and 1200 and a
            // requirement of 1200, the count is 2.
            if (allTeamData[i].GetFighting() >= _ReachFightCapacity)
            {
                _ReachFightCapacityFormationCount++;
            }
        }

        return _ReachFightCapacityFormationCount;
    }

    /// <summary>
    /// 获得满足兵力要求的阵营数量
    /// </summary>
    /// <param name="_ReachSoldierCapacity">兵力要求</param>
    /// <returns></returns>
    public int GetReachSoldierCapacityFormationCount(int _ReachSoldierCapacity)
    {
        int _ReachSoldierCapcityCount = 0;
        List<FormationData> allTeamData = new List<FormationData>(FormationDic.Values);

        for (int i = 0; i < allTeamData.Count; i++)
        {
            // Same inclusive count as the fighting version above, using each formation's
            // GetMaxSoilderCount.
            if (allTeamData[i].GetMaxSoilderCount() >= _ReachSoldierCapacity)
            {
                _ReachSoldierCapcityCount++;
            }
        }
        return _ReachSoldierCapcityCount;
    }

    //========== 驻守联盟好友相关

    /// <summary>
    /// 初始化联盟好友驻守数据
    /// </summary>
    /// <param name="array"></param>
    public void InitGarrisonData(ErlArray array)
    {
        // The friend list is rebuilt from scratch; the previous list is not kept, so the animation
        // check below compares against the record saved in PlayerPrefs instead.
        m_FriendFormationDic.Clear();

        // Payload layout: element 0 is the own team id currently garrisoned, element 1 is the list
        // of friend teams read below.
        int _index = 0;

        // 有驻扎阵型的编队id
        int curTeamId = GameUtils.Str2Int(array.Value[_index++].getValueString());

        // 驻扎联盟好友数据
        ErlArray friendArmyArr = array.Value[_index++] as ErlArray;
        // Each friend entry is [role uid, role name, team index, combat value], parsed in that
        // order into an OtherFormationData.
        for (int i = 0; i < friendArmyArr.Value.Length; i++)
        {
            ErlArray temp = friendArmyArr.Value[i] as ErlArray;
            string roleUid = temp.Value[0].getValueString();
            string roleName = temp.Value[1].getValueString();
            int index = GameUtils.Str2Int(temp.Value[2].getValueString());
            int combat = GameUtils.Str2Int(temp.Value[3].getValueString());

            OtherFormationData friendData = new OtherFormationData(roleUid, roleName, index, combat);
            m_FriendFormationDic.Add(friendData);
        }

        //对比旧数据，检测是否需要动画
        CheckNeedShopFriendTeamComing();

        // Marks the own team given by the server as garrisoned and returns any other garrisoned
        // team to Idle; an id that matches no key leaves no own team garrisoned.
        SetCurGarrisonData(curTeamId);


    }

    //联盟驻守主队交换
    public void SendChangeTeamPos(int originPos,int resultPos, CallBack back)
    {
        // Friend positions are 1-based (see GetFriendData), and the list changes only after the
        // server confirms the move.
        GameNetBase.getNet<FormationNet>().SendChangeGarrisonTeamPos(originPos, resultPos, () => 
        {
            OtherFormationData originData = GetFriendData(originPos);
            OtherFormationData resultData = GetFriendData(resultPos);
            int originIndex = m_FriendFormationDic.IndexOf(originData);
            int resultIndex = m_FriendFormationDic.IndexOf(resultData);
            // Both slots filled: the two entries trade places. With friends [A, B, C], moving 1 to
            // 3 gives [C, B, A].
            if (originData != null && resultData != null)
            {
                m_FriendFormationDic[originIndex] = resultData;
                m_FriendFormationDic[resultIndex] = originData;

            }
            else if (originData != null)
            {
                // Target slot empty: the origin entry is moved to the end of the list. With [A, B,
                // C], moving 1 to 5 gives [B, C, A].
                m_FriendFormationDic.RemoveAt(originIndex);
                m_FriendFormationDic.Add(originData);

            }
            else
            {
                // With no team at the origin position nothing changes and the caller's callback is
                // not invoked.
                Log.Warning("error at : ChangeFreindDataPos!");
                return;
            }
            
            if (back != null)
            {
                back();
            }
        }
        );
    }

    public bool IsExistFriendTeam(int teamIndex)
    {
        int _index = teamIndex - m_FormationDic.Count - 1;
        // Returns true when the friend list holds more entries than teamIndex.
        if (m_FriendFormationDic.Count > teamIndex)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 比较数据 判定是否需要播放联盟好友阵容入场动画
    /// </summary>
    public void CheckNeedShopFriendTeamComing()
    {
        // An empty friend list goes to the else branch, which turns the arrival animation off.
        if (m_FriendFormationDic.Count > 0)
        {
            // 上次打开阵型页面的友军阵容UID
            List<KeyValuePair<string, int>> lastTimeOpenFormation = PlayerPrefsManager.Instance.GetGarrisonOpenLastTime();
            // Stays true once any friend team has matched a saved (uid, team id) pair; it is not
            // reset for later teams in the scan.
            bool isMatch = false;

            for (int j = 0; j < m_FriendFormationDic.Count; j++)
            {
                // 本次打开阵型页面的
                OtherFormationData curTeamInfo = m_FriendFormationDic[j];

                for (int i = 0; i < lastTimeOpenFormation.Count; i++)
                {
                    // A saved pair matches only when both the role uid and the team id equal the
                    // current friend team's values.
                    if (lastTimeOpenFormation[i].Key == curTeamInfo.RoleUid)
                    {
                        if (lastTimeOpenFormation[i].Value == curTeamInfo.TeamId)
                        {
                            isMatch = true;
                        }
                    }
                }

                // 如果这里有一个不匹配的 则需要整个编队都执行Enter动画
                if (!isMatch)
                {
                    // The first team with no matching saved pair turns the animation on for the
                    // whole list and ends the scan.
                    IfNeedShowFriendArmyCome = true;
                    break;
                }
            }

            // 因为data是数组 返回true必然要求遍历之后总是能匹配到
            if (isMatch&&IfNeedShowFriendArmyCome)
            {
                IfNeedShowFriendArmyCome = false;
                return;
            }
        }
        else
        {
            // No friend teams means nothing can arrive, so the flag is cleared, which notifies
            // listeners if it was set.
            IfNeedShowFriendArmyCome = false;
        }
    }

    /// <summary>
    /// 缓存或重新获取驻守联盟好友详情
    /// </summary>
    /// <param name="teamIndex"></param>
    /// <param name="back"></param>
    public void GetGarrisonFriendArmy(int teamIndex, CallBack<object> back)
    {
        // teamIndex is 1-based; team 1 reads list entry 0.
        int arrayIndex = teamIndex - 1;
        if (m_FriendFormationDic.Count > arrayIndex)
        {
            // The same OtherFormationData object is returned from the cache or filled by the
            // server reply, so later calls see the loaded details.
            OtherFormationData data = m_FriendFormationDic[arrayIndex];

            // 如果已经有数据
            if (data.IfGetData && !data.needRefresh)
            {
                if (back != null)
                {
                    back(data);
                }
            }
            else
            {
                // Details are fetched when they were never loaded or are marked for refresh; the
                // reply is parsed into the cached object before the callback runs.
                GameNetBase.getNet<FormationNet>().SendGetOtherGarry(data.RoleUid, data.TeamId, delegate(object args)
                {
                    ErlArray array = args as ErlArray;
                    data.InitFormationData(array);

                    if (back != null)
                    {
                        back(data);
                    }
                });
            }
        }
        else
        {
            // For an index past the list end the callback receives null; here back is invoked
            // without a null check, so callers must pass one.
            back(null);
        }
    }

    public OtherFormationData GetFriendData(int teamIndex)
    {
        // Valid indexes run from 1 to Count: with 3 friends, 3 gives entry 2, while 0 or 4 give
        // null.
        if (m_FriendFormationDic.Count >= teamIndex && teamIndex > 0)
        {
            return m_FriendFormationDic[teamIndex-1];
        }
        return null;
    }

    // 获取无数据对象的side
    public OtherFormationData GetFriendData(string roleUid, int teamIndex)
    {
        for (int i = 0; i < m_FriendFormationDic.Count; ++i)
        {
            // Returns the first friend team matching both uid and team id, or null when none does.
            if (m_FriendFormationDic[i].RoleUid == roleUid && m_FriendFormationDic[i].TeamId == teamIndex)
            {
                return m_FriendFormationDic[i];
            }
        }

        return null;
    }

    // -----------相关UI

    public bool IsBusy(int formationIndex)
    {
        bool bBusy = false;

        // An unknown index throws; busy here means any state other than NotEdited or Idle, so a
        // garrisoned team counts as busy, unlike in BusyFormationCount.
        FormationData curFormationInfo = m_FormationDic[formationIndex];

        if (curFormationInfo.CurrentState != FormationState.NotEdited &&
            curFormationInfo.CurrentState != FormationState.Idle)
        {
            bBusy = true;
        }

        return bBusy;
    }

    /// <summary>
    /// 是否有驻守阵型
    /// </summary>
    /// <returns></returns>
    public bool IsHasGarrison()
    {
        // Relies on GetGarrisonTeamPos returning 0 for none, which holds while formation keys
        // start at 1.
        return GetGarrisonTeamPos() > 0;
    }

    /// <summary>
    /// 获取 驻守阵型的编队i
    /// </summary>
    /// <returns> 0 or 1~4</returns>
    public int GetGarrisonTeamPos()
    {
        foreach (var item in m_FormationDic)
        {
            // Returns the key of the first garrisoned team in enumeration order;
            // SetCurGarrisonData keeps at most one team garrisoned.
            if (item.Value.CurrentState == FormationState.Garrison)
            {
                return item.Key;
            }
        }

        // 0 means no own team is garrisoned.
        return 0;
    }

    /// <summary>
    /// 设置当前的驻守数据
    /// </summary>
    /// <param name="teamId"></param>
    private void SetCurGarrisonData(int teamId)
    {
        // Single pass over all teams so that at most one own team, the one whose key equals
        // teamId, ends up garrisoned.
        foreach (KeyValuePair<int, FormationData> pair in m_FormationDic)
        {
            // 当前驻扎
            if (pair.Key == teamId)
            {
                // UpdateState is called even when the team is already garrisoned.
                pair.Value.UpdateState(FormationState.Garrison);
            }
            // 曾驻扎
            else if(pair.Value.CurrentState == FormationState.Garrison)
            {
                // Any other team still marked Garrison is returned to Idle; teams in other states
                // are left alone.
                pair.Value.UpdateState(FormationState.Idle);
            }
        }
    }

    /// <summary>
    /// 检测是否有驻守阵型 本地
    /// </summary>
    /// <returns></returns>
    public bool CheckHasGarrisonTeam()
    {
        // Checks own teams first, then friend teams, returning true on the first garrisoned one in
        // either list.
        foreach (var pair in m_FormationDic)
        {
            if (pair.Value.CurrentState == FormationState.Garrison)
            {
                return true;
            }
        }

        for (int i = 0; i < m_FriendFormationDic.Count; i++)
        {
            if (m_FriendFormationDic[i].CurrentState == FormationState.Garrison)
            {
                return true;
            }
        }

        return false;
    }

    // 设置联盟驻守编队
    public void SendGarrisonSetTeam(long formatSid, CallBack back)
    {
        // The long id is cast to int for the request; the local state changes only when the server
        // replies.
        GameNetBase.getNet<FormationNet>().SendSetGarrisonTeam((int)formatSid, delegate
        {
            // 暴力调用顺序 等客户端数据刷新之后 再处理其他信息
            OnReceiveGarrisonSetTeamBack(formatSid, back);
        });
    }

    // 接受设置联盟驻守编队消息 
    public void OnReceiveGarrisonSetTeamBack(long formatSid,CallBack back)
    {
        // The same key update as on login: the chosen team becomes Garrison and any previous one
        // returns to Idle.
        SetCurGarrisonData((int)formatSid);

        PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Tip4"));

        // Invoked without a null check, so callers must pass a callback.
        back();
    }

    public void SendGarrisonCancelTeam(CallBack back)
    {
        // Local garrison state is cleared only after the server confirms the cancel.
        GameNetBase.getNet<FormationNet>().SendCancelGarrisonTeam(delegate
        {
            OnReceiveGarrisonCancelTeamBack(back);
        });
    }

    // 接受取消联盟驻守
    public void OnReceiveGarrisonCancelTeamBack(CallBack back)
    {
        // Every own team in Garrison returns to Idle; friend teams are not touched.
        foreach (var pair in m_FormationDic.Values)
        {
            if (pair.CurrentState == FormationState.Garrison)
            {
                pair.UpdateState(FormationState.Idle);
            }
        }

        PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Tip5"));

        back();
    }

    // 部队回撤消息
    public void OnReceiveGarrisonDownArmyListener(ErlArray array)
    {
        // Payload is [role uid, team index]; only the uid decides whether this method does
        // anything.
        string roleUid = array.Value[0].getValueString();
        int index = GameUtils.Str2Int(array.Value[1].getValueString());

        // 如果是本人
        if(roleUid == PlayerModel.Inst.Uid)
        {
            // 驻扎部队回撤 -- 取消正在驻扎的阵型
            foreach (var pair in m_FormationDic.Values)
            {
                if (pair.CurrentState == FormationState.Garrison)
                {
                    pair.UpdateState(FormationState.Idle);
                }
            }
            
            // These events go out only on the local-player path; other players' notices change
            // nothing and send no events.
            YKApplication.Instance.GlobalEvent.DispatchEvent(eName.OnFormationUpdate);
            YKApplication.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
        }
    }

    public void RemoveAllFriendTeam()
    {
        // Clears every friend team and the arrival flag before telling listeners, so handlers of
        // Garrison_RemoveFriend see the emptied list.
        m_FriendFormationDic.Clear();

        IfNeedShowFriendArmyCome = false;

        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.Garrison_RemoveFriend);
    }

    // 召回联盟部队
    public void SendGarrisonSendBackTeam(string roleUid, int teamId, string pos, CallBack back)
    {
        // The pos string is passed only to the server; the local removal happens in the reply
        // handler.
        GameNetBase.getNet<FormationNet>().SendRepatriateGarrisonTeam(roleUid, teamId, pos, delegate
        {
            OnReceiveGarrisonSendBackTeamBack(roleUid, teamId,back);
        });
    }

     // 如果Team所属玩家撤销 那么必然也会收到撤销的push
    public void OnReceiveGarrisonSendBackTeamBack(string roleUid, int teamIndex,CallBack back)
    {
        // Looks up by uid and team id; if nothing matches, Remove gets null and the list is left
        // unchanged, while the tip is still shown.
        OtherFormationData targetDara = GetFriendData(roleUid, teamIndex);
        
        int dataIndex = m_FriendFormationDic.IndexOf(targetDara);

        m_FriendFormationDic.Remove(targetDara);

        PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Tip8"));

        if (back != null)
            back();
    }

    // 自动补兵
    public void SendGarraySetAutoSUpplyArmy(int formationID, bool bAuto, CallBack back)
    {
        GameNetBase.getNet<FormationNet>().SendGarraySetAutoSupply(formationID, bAuto, delegate
        {
            OnReceiveGarrisonSetAutoSupplyArmy(formationID, bAuto, back);
        });
    }

    // 接受自动补兵开关
    public void OnReceiveGarrisonSetAutoSupplyArmy(int formationID, bool bAuto, CallBack back)
    {
        // Indexes FormationDic directly, so an unknown formation id throws before the tip or the
        // callback.
        FormationDic[formationID].IsAutoSupply = bAuto;

        if (bAuto)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Tip6"));
        }
        else
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Tip7"));
        }

        if (back != null)
            back();
    }

    // 增加联盟军
    public void OnReceiveGarrisonAddFriend(ErlArray arr)
    {
        // Each entry uses the same [uid, name, team index, combat] layout as InitGarrisonData and
        // is appended after the existing friends.
        int length = arr.Value.Length;
        for (int i = 0; i < length; i++)
        {
            ErlArray temp = arr.Value[i] as ErlArray;
            string roleUid = temp.Value[0].getValueString();
            string roleName = temp.Value[1].getValueString();
            int index = GameUtils.Str2Int(temp.Value[2].getValueString());
            int combat = GameUtils.Str2Int(temp.Value[3].getValueString());

            OtherFormationData friendData = new OtherFormationData(roleUid, roleName, index, combat);

            m_FriendFormationDic.Add(friendData);
        }

        // New friends always turn the arrival animation on, firing Garrison_FriendUpdate if it was
        // off.
        IfNeedShowFriendArmyCome = true;


        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.Garrison_AddFriend);
    }

    // 移除联盟军
    public void OnReceiveGarrisonRemoveFriend(ErlArray arr)
    {
        // (uid ,index)
        string roleUid = arr.Value[0].getValueString();
        // Payload is [role uid, team index], the same pair GetFriendData(string, int) matches on.
        int index = GameUtils.Str2Int(arr.Value[1].getValueString());

        OtherFormationData data = GetFriendData(roleUid, index);
        int dataIndex = m_FriendFormationDic.IndexOf(data);

        m_FriendFormationDic.Remove(data);

        // The arrival check is re-run only while an animation is pending, so removing a friend
        // cannot turn the animation on by itself.
        if (m_bIfNeedShowFriendArmyCome)
        {
            CheckNeedShopFriendTeamComing();
        }

        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.Garrison_RemoveFriend);
    }

    // 补兵的返回
    public void OnReceiveGarrisonAutoAddSoilder(ErlArray arr)
    {
        // Payload layout: [0] team id, [1] soldier list of [role uid, count], [2] idle soldier
        // count, [3] card use count, [4] equipment list aligned with formation positions, [5]
        // station troops or weapon data.
        int gId = GameUtils.Str2Int(arr.Value[0].getValueString());

        if (FormationDic.ContainsKey(gId))
        {
            FormationData data = FormationDic[gId];

            ErlArray ArrSoldier = arr.Value[1] as ErlArray;
            // --更新对应武将的兵力信息
            for (int i = 0; i < ArrSoldier.Value.Length; i++)
            {
                ErlArray ArrSoldierItem = ArrSoldier.Value[i] as ErlArray;
                string _soldierRoleUID = ArrSoldierItem.Value[0].getValueString();
                int _soldierRoleSoldierCount = GameUtils.Str2Int(ArrSoldierItem.Value[1].getValueString());

                // An entry with uid "0" is skipped; every other entry updates that role's soldier
                // count.
                if (_soldierRoleUID != "0")
                {
                    data.UpdateRoleSoilderNum(_soldierRoleUID, _soldierRoleSoldierCount);
                }
            }

            ErlArray ArrEquip = arr.Value[4] as ErlArray;
            // --更新对应武将的装备信息
            for (int i = 0; i < data.PositionDataArray.Length; ++i)
            {
                if (data.PositionDataArray[i].roleData != null)
                {
                    // The equipment list is read by position index, and only for occupied
                    // positions, so it must have an entry for each slot up to the last occupied
                    // one.
                    ErlArray ArrEquipItem = ArrEquip.Value[i] as ErlArray;
                    int equipSid = GameUtils.Str2Int((ArrEquipItem.Value[0]).getValueString()); // 装备sid,
                    int equipCount = GameUtils.Str2Int((ArrEquipItem.Value[1]).getValueString()); // 装备数量 
                    data.PositionDataArray[i].roleData.UpdateWeaponInfo(equipSid, equipCount);
                }
            }
        }

        // --士兵配置(自己的)
        int IdleSoldierCount = GameUtils.Str2Int(arr.Value[2].getValueString());
        // Read after the formation block and used even when the team id is unknown here.
        int cardUseCount = GameUtils.Str2Int(arr.Value[3].getValueString());

        // --补兵的时候看看是否是驻扎补兵返回
        if (MapRoleStationModel.Instance.RoleStationPointDic.ContainsKey(gId))
        {
            // When the team id is a role station point, element 5 is its troop list of [monster
            // id, count] pairs and the idle count goes to that station instead of the barracks.
            ErlArray ArrTroopList = arr.Value[5] as ErlArray;
            List<int> monsterIdList = new List<int>();
            List<int> monsterCountList = new List<int>();
            for (int i = 0; i < ArrTroopList.Value.Length; i++)
            {
                ErlArray ArrTroopListItem = ArrTroopList.Value[i] as ErlArray;
                monsterIdList.Add(GameUtils.Str2Int(ArrTroopListItem.Value[0].getValueString()));
                monsterCountList.Add(GameUtils.Str2Int(ArrTroopListItem.Value[1].getValueString()));
            }
           
            MapRoleStationModel.Instance.SetRoleStationSoldierInfoData(gId, IdleSoldierCount, monsterIdList, monsterCountList);
        }
        else
        {
            // Otherwise element 5 is weapon data for the weapon model, and the idle count goes to
            // the barracks.
            ErlArray ArrWeapon = arr.Value[5] as ErlArray;
            WeaponModel.Inst.InitServerData(ArrWeapon);
            BarracksModel.Inst.Data.IdleSoldierCount = IdleSoldierCount;
        }
        BarracksModel.Inst.Data.cardUseCount = cardUseCount;
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.OnFormationUpdate);

        YKApplication.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);

        // -- 刷新玩家资源
          GameNetBase.getNet<UserInfoNet>().GetUserResInfoWithGM(false);
    }

    // 自己的改变的武器兵力
    public void OnReceiveGarrisonChange(ErlArray arr)
    {
        // Payload layout: [0] list of [formation id, [soldier list, equipment list]], [1] idle
        // soldiers, [2] card use count, [3] station list, [4] weapon data.
        ErlArray armyList = arr.Value[0] as ErlArray;
        for (int k = 0; k < armyList.Value.Length; ++k)
        {
            ErlArray data = armyList.Value[k] as ErlArray;
            int formationID = GameUtils.Str2Int(data.Value[0].getValueString());
            // For each formation, soldier entries and equipment entries are paired by the same
            // list index.
            ErlArray armyArr = data.Value[1] as ErlArray;

            if (m_FormationDic.ContainsKey(formationID))
            {
                FormationData formationdata = m_FormationDic[formationID];

                ErlArray ArrSoldier = armyArr.Value[0] as ErlArray;
                // --更新对应武将的兵力信息
                ErlArray ArrEquip = armyArr.Value[1] as ErlArray;
                for (int i = 0; i < ArrSoldier.Value.Length; i++)
                {
                    ErlArray ArrSoldierItem = ArrSoldier.Value[i] as ErlArray;
                    string _soldierRoleUID = ArrSoldierItem.Value[0].getValueString();
                    int _soldierRoleSoldierCount = GameUtils.Str2Int(ArrSoldierItem.Value[1].getValueString());
                    // Skipping uid "0" skips that entry's equipment too, since both are read in
                    // one step.
                    if (_soldierRoleUID != "0")
                    {
                        // -- 装备数据
                        ErlArray ArrEquipItem = ArrEquip.Value[i] as ErlArray;
                        int equipSid = GameUtils.Str2Int((ArrEquipItem.Value[0]).getValueString()); // 装备sid,
                        int equipCount = GameUtils.Str2Int((ArrEquipItem.Value[1]).getValueString()); // 装备数量 
                        formationdata.UpdateRoleSoilderAndWeapon(_soldierRoleUID, _soldierRoleSoldierCount, equipSid, equipCount);
                    }
                }
            }
        }

        // The barracks figures are set after all formation updates, whatever the formation list
        // held.
        int IdleSoldierCount = GameUtils.Str2Int(arr.Value[1].getValueString());
        int cardUseCount = GameUtils.Str2Int(arr.Value[2].getValueString());
        BarracksModel.Inst.Data.cardUseCount = cardUseCount;
        BarracksModel.Inst.Data.IdleSoldierCount = IdleSoldierCount;

        // --士兵配置(自己的
        ErlArray ArrStationListArr = arr.Value[3] as ErlArray;
        // Each station entry is [station id, idle soldier count, troop list of [monster id,
        // count]] and replaces that station's soldier info.
        for (int m = 0; m < ArrStationListArr.Value.Length; ++m)
        {
            ErlArray ArrStationListArrItem = ArrStationListArr.Value[m] as ErlArray;
            int gId = GameUtils.Str2Int(ArrStationListArrItem.Value[0].getValueString());
            int _IdleSoldierCount = GameUtils.Str2Int(ArrStationListArrItem.Value[1].getValueString());

            // -- 更新驻扎怪物队伍信息
            ErlArray StationTroopListArr = ArrStationListArrItem.Value[2] as ErlArray;
            List<int> monsterIdList = new List<int>();
            List<int> monsterCountList = new List<int>();
            for (int i = 0; i < StationTroopListArr.Value.Length; i++)
            {
                ErlArray StationTroopListItem = StationTroopListArr.Value[i] as ErlArray;
                monsterIdList.Add(GameUtils.Str2Int(StationTroopListItem.Value[0].getValueString()));
                monsterCountList.Add(GameUtils.Str2Int(StationTroopListItem.Value[1].getValueString()));
            }
            MapRoleStationModel.Instance.SetRoleStationSoldierInfoData(gId, _IdleSoldierCount, monsterIdList, monsterCountList);
        }

        // 武器数据
        ErlArray ArrWeapon2 = arr.Value[4] as ErlArray;
        // Weapon data is applied after formations and stations, before the events that tell
        // listeners to refresh.
        WeaponModel.Inst.InitServerData(ArrWeapon2);

        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.OnFormationUpdate);
        YKApplication.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
    }

    // 进入驻守阵营页面 记录数据
    public void SetOpenGarrisonRecord()
    {
        // Clears the pending animation and saves the current friend list as the baseline that the
        // next arrival check compares against.
        IfNeedShowFriendArmyCome = false;
        PlayerPrefsManager.Instance.SetGarrisonOpenLastTime(m_FriendFormationDic);
    }

    /// <summary>
    /// 为TeamGid编队中的武将增加经验值
    /// </summary>
    /// <param name="gid"></param>
    /// <param name="exp"></param>
    public void AddRolesExpInFormation(int gid, int exp)
    {
        // Zero or negative experience is ignored.
        if (exp <= 0)
        {
            return ;
        }
        // An unknown team id is logged as an error and nothing changes.
        if (!m_FormationDic.ContainsKey(gid))
        {
            Log.Error("未找到需要增加队伍:" + gid);
            return ;
        }
        List<RoleData> array = m_FormationDic[gid].GetRoleList();
        for (int i = 0; i < array.Count; ++ i)
        {
            // Null entries in the role list are skipped; every other role gains the full amount.
            if (null != array[i])
            {
                array[i].Exp += exp;
            }
        }
    }

    /// <summary>
    /// 大型获取需要迁城 阵型状态的验证
    /// </summary>
    /// <param name="callback"></param>
    public void CanMoveCityWithFormation(CallBack callback)
    {
        // Any friend team garrisoned here asks for confirmation first; the callback then runs only
        // if the player confirms.
        if(FriendFormationDic.Count > 0)
        {
            // 单纯的驻扎不需要显示整个信息
            PopViewManager.Instance.ShowConfirmView(Lang.get("Map_CityMove_Tip1")
                                                     , string.Empty
                                                     , string.Empty
                                                     , delegate { callback(); });
            return;
        }

        // With no friends, confirmation is needed only when some unlocked team is busy, meaning
        // its state is not NotEdited, Idle or Garrison; if no team is, the callback runs at once.
        List<FormationData> allTeamData = new List<FormationData>(Instance.FormationDic.Values);
        for (int iCurIndex = 0; iCurIndex < allTeamData.Count; iCurIndex++)
        {
            FormationData curFormationData = allTeamData[iCurIndex];

            // 锁定的不需要判定
            if (!curFormationData.IsLocked()
            && curFormationData.CurrentState != FormationState.NotEdited
                && curFormationData.CurrentState != FormationState.Idle
                    && curFormationData.CurrentState != FormationState.Garrison) // 忙碌
            {
                PopViewManager.Instance.ShowConfirmView(Lang.get("Map_CityMove_Tip1")
                                                     , string.Empty
                                                     , string.Empty
                                                     , delegate { callback(); });
                return;
            }
        }

        // 检测无忙碌的状态
        callback();
    }

    /// <summary>
    /// 忙碌的阵型数量
    /// </summary>
    public int BusyFormationCount
    {
        get
        {
            // Uses the same busy rule as the city-move check: unlocked teams whose state is not
            // Idle, Garrison or NotEdited.
            int _busyFormationCount = 0;
            List<FormationData> allTeamData = new List<FormationData>(Instance.FormationDic.Values);
            for (int iCurIndex = 0; iCurIndex < allTeamData.Count; iCurIndex++)
            {
                FormationData curFormationData = allTeamData[iCurIndex];

                if (!curFormationData.IsLocked()
                    && curFormationData.CurrentState != FormationState.Idle
                    && curFormationData.CurrentState != FormationState.Garrison
                    && curFormationData.CurrentState != FormationState.NotEdited) // 忙碌
                {
                    _busyFormationCount++;
                }
            }

            return _busyFormationCount;
        }
    }

    /// <summary>
    /// 检测可操作的编队
    /// 零时数据停留在客户端
    /// </summary>
    public bool CheckHasFormationToOperate()
    {
        // True as soon as one formation reports CheckEnableOpeartion, false when none does or the
        // dictionary is empty.
        List<FormationData> allTeamData = new List<FormationData>(m_FormationDic.Values);
        for (int iCurIndex = 0; iCurIndex < allTeamData.Count; iCurIndex++)
        {
            if (allTeamData[iCurIndex].CheckEnableOpeartion())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 通过编队锁定状态获取编队i
    /// </summary>
    public List<int> GetFormationTeamByLockState(bool bLock)
    {
        List<int> teamIndexList = new List<int>();
        List<FormationData> allTeamData = new List<FormationData>(m_FormationDic.Values);
        for (int iCurIndex = 0; iCurIndex < allTeamData.Count; iCurIndex++)
        {
            // The condition is IsLocked() equal to bLock; the result holds each formation's own
            // id, not its dictionary key.
            if ((bLock && allTeamData[iCurIndex].IsLocked())
                || (!bLock && !allTeamData[iCurIndex].IsLocked()))
            {
                teamIndexList.Add((int)allTeamData[iCurIndex].id);
            }
        }

        return teamIndexList;
    }

    /// <summary>
    /// 一键编队,包含判定打开的参数
    /// </summary>
    /// <param name="formationIndex"></param>
    /// <param name="callBack"></param>
    /// <param name="_IsAutoSupply"></param>
    public void OneKeyAllocate(int formationIndex,CallBack callBack,bool _IsAutoSupply = false)
    {
        // Throws on an unknown index. In automatic mode each path below ends in callBack, which
        // keeps the ServerOneKeyAllocateIterator chain moving; in manual mode the early exits only
        // show a tip and never call it.
        FormationData curInfo = Instance.FormationDic[formationIndex];

        // -- 自动补兵模式下未开启自动补兵，直接返回
        if (_IsAutoSupply && !curInfo.IsAutoSupply)
        {
            // Automatic mode skips teams whose own automatic resupply is off and moves on at once.
            if (callBack != null)
            {
                callBack();
            }
            return;
        }

        // Checks run in order: team can be edited, has roles, can get soldiers, and is not already
        // full; only then is the server asked to allocate.
        if (curInfo.CanEdite())
        {
            //是否武器工坊开启
            bool _IsWeaponFactory = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.WeaponFactory).IsUnLock();

            // 上阵武将的数量
            if (curInfo.GetRoleList().Count.Equals(0))
            {
                // 自动补兵模式下 不显示tip 返回空 保证开发调用安全
                if (!_IsAutoSupply)
                {
                    // In manual mode a team with no roles only shows a tip.
                    PopViewManager.Instance.ShowFloatView(Lang.get("AllocateSoldierCountWindow_1"));
                }
                else
                {
                    if (callBack != null)
                        callBack();
                }
                return;
            }

            // 空闲兵力的检测
            else if (!curInfo.CanGoOutToBattle(false) && BarracksModel.Inst.Data.IdleSoldierCount <= 0)
            {
                // Stops when the team cannot go out to battle and the barracks has no idle
                // soldiers, since nothing can be added.
                if (!_IsAutoSupply)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Tip13"));
                }
                else
                {
                    if (callBack != null)
                        callBack();
                }
                return;
            }

            // 士兵 武器全满且无武器
            else if (curInfo.IsFullSoldier())
            {
                // A team full of soldiers stops here only when weapons cannot improve either; with
                // weapons that are not yet full it goes on to the allocation request.
                if (!curInfo.IsHaveWeapon() || curInfo.IsFullWeapon() || curInfo.IsNotWeapon())
                {
                    if (!_IsAutoSupply)
                    {
                        // In the cross-server state the general full tip is shown; otherwise the
                        // weapon factory state picks a more specific tip.
                        if (CrossBattleModel.Inst.IsInServer)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("AllocateSoldierCountWindow_3"));
                        }
                        else
                        {
                            if (_IsWeaponFactory && !curInfo.IsHaveWeapon())
                            {
                                PopViewManager.Instance.ShowFloatView(Lang.get("ArmoryEquipWindow_1"));
                            }
                            else if (_IsWeaponFactory && curInfo.IsFullWeapon())
                            {
                                PopViewManager.Instance.ShowFloatView(Lang.get("ArmoryEquipWindow_2"));
                            }
                            else
                            {
                                PopViewManager.Instance.ShowFloatView(Lang.get("AllocateSoldierCountWindow_3"));
                            }
                        }
                    }
                    else
                    {
                        if (callBack != null)
                            callBack();
                    }
                    return;
                }
            }

            // ----------- 执行编队计算
            {
                // The role list and soldier counts are captured before the request so the reply
                // can be compared with them.
                List<RoleData> _roleDataList = curInfo.GetRoleList();
                Dictionary<long, RoleSoldierInfo> _oldRoleSoldierStateDic = curInfo.NowSoldierInfoDic();

                // --记录原有武器--
                List<RoleWeaponInfo> oldWeapon = new List<RoleWeaponInfo>();
                // Weapon snapshots are stored in the same order as the role list, so oldWeapon[i]
                // belongs to role i in the comparison.
                for (int i = 0; i < _roleDataList.Count; i++)
                {
                    RoleWeaponInfo stateInfo = new RoleWeaponInfo(_roleDataList[i].CurrentEquipInfo.equip_sid, _roleDataList[i].CurrentEquipInfo.equip_lv, _roleDataList[i].CurrentEquipInfo.equip_count);
                    oldWeapon.Add(stateInfo);
                }

                // The summary is built in the reply callback from the roles' values at that time
                // compared with the snapshots.
                GameNetBase.getNet<FormationNet>().SetSoldiersOneKey(formationIndex, 1, 1, delegate
                {
                    StringBuilder resultStr = new StringBuilder();
                    resultStr.AppendLine(Lang.get("FormationEnsure"));
                    int totalCountChange = 0;

                    for (int i = 0; i < _roleDataList.Count; ++i)
                    {
                        RoleSoldierInfo soldierInfo;

                        // Roles missing from the snapshot dictionary are left out of the summary.
                        if (_oldRoleSoldierStateDic.TryGetValue(_roleDataList[i].sid, out soldierInfo))
                        {
                            // -- 士兵变化
                            string content = string.Empty;
                            // The change is new count minus old count: 300 before and 500 after
                            // gives " +200" in the up colour, followed by the new total of 500.
                            int addOrSubAmount = _roleDataList[i].CurrentSoldierCount - soldierInfo.count;
                            totalCountChange += addOrSubAmount;

                            if (addOrSubAmount != 0)
                            {
                                if (addOrSubAmount > 0)
                                {
                                    content = ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(_roleDataList[i].baseConfig.quality), _roleDataList[i].name) + Lang.get("AllocateSoldierCountWindow_6") + ColorTools.HandlerTextAddColor(Def.PropertyUpColor, (" +" + addOrSubAmount)) + Lang.get("AllocateSoldierCountWindow_7") + " " + _roleDataList[i].CurrentSoldierCount;
                                }
                                else if (addOrSubAmount < 0)
                                {
                                    content = ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(_roleDataList[i].baseConfig.quality), _roleDataList[i].name) + Lang.get("AllocateSoldierCountWindow_6") + ColorTools.HandlerTextAddColor(Def.PropertyDownColor, " "+addOrSubAmount) + Lang.get("AllocateSoldierCountWindow_7") + " " + _roleDataList[i].CurrentSoldierCount;
                                }

                                resultStr.AppendLine(content);
                            }

                            // 武器变化
                            RoleWeaponInfo nowWeapon = _roleDataList[i].CurrentEquipInfo;
                            if (oldWeapon[i].equip_sid != nowWeapon.equip_sid || oldWeapon[i].equip_count != nowWeapon.equip_count)
                            {
                                string weaponName = ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(_roleDataList[i].baseConfig.quality), _roleDataList[i].name);
                                resultStr.Append(weaponName);
                                resultStr.Append(Lang.get("WeaponFactory_Tip14"));

                                int numChange = 0;
                                // A different weapon sid counts the whole new stack as the change;
                                // the same sid counts only the difference, so 10 going to 14 shows
                                // +4.
                                if (nowWeapon.equip_sid != oldWeapon[i].equip_sid)
                                {
                                    numChange = nowWeapon.equip_count;
                                }
                                else
                                {
                                    numChange = nowWeapon.equip_count - oldWeapon[i].equip_count;
                                }

                                if (numChange > 0)
                                {
                                    resultStr.Append(ColorTools.HandlerTextAddColor(Def.PropertyUpColor, " +"+numChange));
                                }
                                else
                                {
                                    resultStr.Append(ColorTools.HandlerTextAddColor(Def.PropertyDownColor, " " + numChange));
                                }

                                resultStr.AppendLine(Lang.get("WeaponFactory_Tip15", new object[] { " " + nowWeapon.equip_count }));
                            }
                        }
                    }

                    string resultContent = resultStr.ToString();
                    // Drops the last character so the text does not end with the line break added
                    // by the final AppendLine.
                    resultContent = resultContent.Substring(0, resultContent.Length - 1);
                    // Automatic mode builds the summary but shows nothing, so batch resupply stays
                    // silent.
                    if (!_IsAutoSupply)
                    {
                        PopViewManager.Instance.ShowFloatView_Alone(resultContent);
                    }

                    if (callBack != null)
                    {
                        callBack();
                    }
                });

            }
        }
        else
        {
            if (!_IsAutoSupply)
            {
                ShowFormationStateTip(curInfo);
            }
            else
            {
                if (callBack != null)
                {
                    callBack();
                }
            }
        }
    }

    /// <summary>
    /// Position in the key list of the running automatic chain; -1 before the first step.
    /// </summary>
    int curAutoIndex;
    /// <summary>
    /// Callback for the end of the running chain; starting a new chain replaces it and resets the
    /// index.
    /// </summary>
    CallBack mOnekeyCallBack;
    public void ServerOneKeyAllocateAllFormation(CallBack _CallBack)
    {
        // Starting at -1 lets the first increment in the iterator land on key list index 0.
        curAutoIndex = -1;
        mOnekeyCallBack = _CallBack;
        ServerOneKeyAllocateIterator();
    }

    public void ServerOneKeyAllocateIterator()
    {
        curAutoIndex++;

        // The key list is rebuilt at each step, so the step index addresses the keys in their
        // current order.
        List<int> allTeamData = new List<int>(FormationDic.Keys);

        if (curAutoIndex < allTeamData.Count)
        {
            // OneKeyAllocate runs in automatic mode with this method as its callback, so each team
            // is handled only after the previous team's path has finished. With 4 keys, steps 0 to
            // 3 allocate and step 4 ends the chain.
            OneKeyAllocate(allTeamData[curAutoIndex],
                ServerOneKeyAllocateIterator,true);
        }
        else
        {
            // Invoked without a null check, so the caller must supply a callback.
            mOnekeyCallBack();
        }
    }

    /// <summary>
    /// 只有自动补兵的编队才去进行一键编队
    /// </summary>
    /// <param name="formationData"></param>
    /// <param name="_CallBack"></param>
    public void ServerOneKeyAllocate(FormationData formationData, CallBack _CallBack)
    {
        FormationData curInfo = formationData;

        // --- 自动补兵未打开
        if (!curInfo.IsAutoSupply)
        {
            // Teams without automatic resupply are skipped, and the callback still runs so callers
            // can keep going.
            if (_CallBack != null)
            {
                _CallBack();
            }
            return;
        }

        if (curInfo.CanEdite() && curInfo.IsAutoSupply)
        {
            // -- 武将未上阵
            int heroNum = curInfo.GetRoleList().Count;
            // A team with no roles is skipped.
            if (heroNum.Equals(0))
            {
                if (_CallBack != null)
                {
                    _CallBack();
                }
                return;
            }
            // -- 无空闲兵力
            heroNum = BarracksModel.Inst.Data.IdleSoldierCount;
            // heroNum is reused to hold the barracks idle soldier count; an exact count of 0 skips
            // the team.
            if (heroNum.Equals(0))
            {
                if (_CallBack != null)
                {
                    _CallBack();
                }
                return;
            }

            // -- 已经满兵
            if (curInfo.IsFullSoldier())
            {
                if (_CallBack != null)
                {
                    _CallBack();
                }
                return;
            }

            //  ------ 执行编队计算
            {
                List<RoleData> _roleDataList = curInfo.GetRoleList();
                Dictionary<long, RoleSoldierInfo> _oldRoleSoldierStateDic = curInfo.NowSoldierInfoDic();
                // New soldier counts are worked out locally from the current ones, then applied to
                // the roles before the server is told.
                Dictionary<long, RoleSoldierInfo> _newRoleSoldierInfoDic = curInfo.AutoAllocateSoldier(_oldRoleSoldierStateDic);

                //---设置服务器兵力
                GameUtils.SetRoleCurrentSoldierCount(_roleDataList, _newRoleSoldierInfoDic);

                int _useIdleSoldierCount = 0;

                for (int i = 0; i < _roleDataList.Count; i++)
                {
                    // Only roles whose count changed add to the total; old counts are read by
                    // direct lookup, so every role in the new dictionary must also be in the old
                    // one. Old {A:100, B:200} and new {A:300, B:200} give 200 used.
                    if (_newRoleSoldierInfoDic.ContainsKey(_roleDataList[i].sid) && false == _newRoleSoldierInfoDic[_roleDataList[i].sid].count.Equals(_oldRoleSoldierStateDic[_roleDataList[i].sid].count))
                    {
                        int addOrSubAmount = _newRoleSoldierInfoDic[_roleDataList[i].sid].count - _oldRoleSoldierStateDic[_roleDataList[i].sid].count; ;
                        _useIdleSoldierCount += addOrSubAmount;

                   

                    }
                }

                // The local idle soldier pool is reduced by that total only after the server
                // accepts the new counts.
                GameNetBase.getNet<FormationNet>().SetSoldier((int)curInfo.id, curInfo.GetSoldierInfo(),()=> {

                    //---本地更新空闲士兵资源
                    BarracksModel.Inst.Data.UseIdleSoldierForFormation(_useIdleSoldierCount);


                    if (_CallBack != null)
                    {
                        _CallBack();
                    }
                });
            }
        }
        else
        {
            if (_CallBack != null)
            {
                _CallBack();
            }
        }
    }

    public bool GetIsAutoSupply(int _FormationID)
    {
        // An unknown formation id reads as resupply off.
        if (!Instance.FormationDic.ContainsKey(_FormationID))
        {
            return false;
        }
        FormationData info = Instance.FormationDic[_FormationID];

        return info.IsAutoSupply;
    }


    /// <summary>
    /// 编队
    /// </summary>
    /// <param name="formationIndex"></param>
    /// <param name="callBack"></param>
    public void Allocate(int formationIndex, CallBack callBack)
    {
        FormationData info = Instance.FormationDic[formationIndex];

        // An editable team with automatic resupply on only shows a tip, since its soldiers are
        // handled automatically; an editable team without it opens the allocation window.
        if (info.CanEdite())
        {
            if (info.IsAutoSupply)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Busy_Tip10"));
            }
            else
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.AllocateSoldierCountWindow, formationIndex, callBack);
            }
        }
        else
        {
            ShowFormationStateTip(info);
            return;
        }
    }

    /// <summary>
    /// 装备
    /// </summary>
    /// <param name="formationIndex"></param>
    /// <param name="callBack"></param>
    public void Equip(int formationIndex, CallBack callBack)
    {
        FormationData info = Instance.FormationDic[formationIndex];

        if (info.CanEdite())
        {
            if (info.IsAutoSupply)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Busy_Tip12"));
            }
            else
            {
                // Equipping needs the weapon factory unlocked; otherwise only a tip is shown.
                if (BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.WeaponFactory).IsUnLock())
                {
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.ArmoryEquipWindow, formationIndex, callBack);
                }
                else
                {
                    BuildingConfig config = ConfigManager.Instance.GetConfigFromDic<BuildingConfig>((long)BuildingSID.WeaponFactory);
                    PopViewManager.Instance.ShowFloatView(Lang.get("WeaponFactory_Tip20"));
                }

            }

        }
        else
        {
            ShowFormationStateTip(info);
            return;
        }
    }

    public int GetWearArmamentCount()
    {
        int count = 0;
        List<FormationData> allTeamData = new List<FormationData>(m_FormationDic.Values);
        for (int iCurIndex = 0; iCurIndex < allTeamData.Count; iCurIndex++)
        {
            // Counts formations whose ArmamentSid is nonzero.
            if (allTeamData[iCurIndex].ArmamentSid != 0)
            {
                count++;
            }
        }
        return count;
    }

    public int GetWearStrategyCount()
    {
        int count = 0;
        List<FormationData> allTeamData = new List<FormationData>(m_FormationDic.Values);
        for (int iCurIndex = 0; iCurIndex < allTeamData.Count; iCurIndex++)
        {
            // Counts nonzero entries in the first two SkillArray slots, so each formation adds 0
            // to 2: [5, 0] and [3, 7] give 3. SkillArray must hold at least two entries.
            if (allTeamData[iCurIndex].SkillArray[0] != 0)
            {
                count++;
            }
            if (allTeamData[iCurIndex].SkillArray[1] != 0)
            {
                count++;
            }
        }
        return count;
    }

    public void ShowFormationStateTip(FormationData data)
    {
        // Shows a tip naming why a team is unavailable; Garrison and MapBuidingDefense share one
        // tip, and Idle, NotEdited and any other unlisted state show nothing.
        FormationState StateValue = data.CurrentState;
        switch (StateValue)
        {
            case FormationState.March:
                PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Busy_Tip1"));
                break;
            case FormationState.March_GoBack:
                PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Busy_Tip2"));
                break;
            case FormationState.Garrison:
            case FormationState.MapBuidingDefense:
                PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Busy_Tip3"));
                break;
            case FormationState.HelpDefense:
                // For help-defense the tip depends on whether the army's destination tile holds a
                // role station army; with no army data the plain help-defense tip is used.
                MapArmyData _MapArmyData = GameUtils.GetArmyData(data);
                //判断当前格子是否已存在资源点
                bool _HasMapRoleStationPoint = _MapArmyData != null && MapRoleStationModel.Instance.HasArmyInRoleStation(MapUtils.UVToInt(_MapArmyData.endPos));
                if (_HasMapRoleStationPoint)
                    PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Busy_Tip13"));
                else
                    PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Busy_Tip4"));
                break;
            case FormationState.Collect:
                PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Busy_Tip5"));
                break;
            case FormationState.Mapcity_Defense:
                PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Busy_Tip7"));
                break;
            case FormationState.Map_Explore:
                PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Busy_Tip8"));
                break;
            case FormationState.Collect_Def:
                PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Busy_Tip9"));
                break;
            case FormationState.RoleStation:
                PopViewManager.Instance.ShowFloatView(Lang.get("Formation_Busy_Tip11"));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 根据数据状态转化为编队状态
    /// </summary>
    /// <param name="_state"></param>
    /// <returns></returns>
    public FormationState ServerStateToFormationState(FormationServerState _state)
    {
        // Idle is the fallback, so Idle, end and any server state not listed below all map to
        // Idle.
        FormationState _resultState = FormationState.Idle;
        switch (_state)
        {
            case FormationServerState.March:
            case FormationServerState.March_Res_Fight:
            case FormationServerState.March_Res_Defense:
            case FormationServerState.Map_Explore_March:
            case FormationServerState.HelpDefense_March:
            case FormationServerState.Map_City_March:
            case FormationServerState.Map_Station_March:
            case FormationServerState.MapBuilding_Def_March:
            case FormationServerState.MapBuilding_Atk_March:
            case FormationServerState.Sociaty_Armament_March:
            case FormationServerState.Map_Event_Station_March:
            case FormationServerState.Patrol_March:
            case FormationServerState.YS_Atk_March:
            case FormationServerState.Spy_March:
            case FormationServerState.ArmyToSpyStation_Def_March:
            case FormationServerState.ArmyToSpyStation_Atk_March:
                // All listed march variants, including spy and patrol marches, collapse into the
                // single March state.
                _resultState = FormationState.March;
                break;
            case FormationServerState.March_GoBack:
            case FormationServerState.Collect_GoBack:
            case FormationServerState.Map_Explore_GoBack1:
            case FormationServerState.Map_Explore_GoBack2:
            case FormationServerState.Map_Explore_GoBack3:
            case FormationServerState.Map_Explore_GoBack4:
            case FormationServerState.Map_Explore_GoBack5:
            case FormationServerState.HelpDefense_GoBack:
            case FormationServerState.Map_Explore_GoBack6:
            case FormationServerState.Map_City_GoBack:
            case FormationServerState.Map_Explore_GoBack7:
            case FormationServerState.Map_Explore_GoBack8:
            case FormationServerState.Map_Station_GoBack:
            case FormationServerState.Spy_Goback:
                _resultState = FormationState.March_GoBack;
                break;
            case FormationServerState.Garrison:
                _resultState = FormationState.Garrison;
                break;
            // Plain help-defense and the arrived spy-station defence both map to HelpDefense,
            // while its march form maps to March.
            case FormationServerState.HelpDefense:
            case FormationServerState.ArmyToSpyStation_Def: //前往侦查 -- 也转变成联盟驻守状态
                _resultState = FormationState.HelpDefense;
                break;
            case FormationServerState.Collect:
                _resultState = FormationState.Collect;
                break;
            case FormationServerState.Mapcity_Defense:
                _resultState = FormationState.Mapcity_Defense;
                break;
            case FormationServerState.Map_Explore1:
            case FormationServerState.Map_Explore2:
            case FormationServerState.Map_Explore3:
                // All three explore variants map to Map_Explore, while their go-back forms map to
                // March_GoBack above.
                _resultState = FormationState.Map_Explore;
                break;
            case FormationServerState.Collect_Def:
                _resultState = FormationState.Collect_Def;
                break;
            case FormationServerState.Map_Station:
                _resultState = FormationState.RoleStation;
                break;
            case FormationServerState.MapBuilding_HelpDefense:
                _resultState = FormationState.MapBuidingDefense;
                break;
            case FormationServerState.Idle:
            case FormationServerState.end:
            default:
                break;
        }

        return _resultState;
    }

    public override void Dispose()
    {
        // Base cleanup runs first, then both collections are emptied.
        base.Dispose();
        m_FormationDic.Clear();
        m_FriendFormationDic.Clear();
    }
}
