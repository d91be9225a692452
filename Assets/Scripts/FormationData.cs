/*
 * Holds one numbered troop formation: six position slots, the roles placed in them, one armament,
 * two strategy skills and the formation's state. Server arrays reach it through the constructors
 * and the Handler methods; these rebuild the role list and slots, then set soldier, wounded and
 * weapon counts on each RoleData. AddRole and RemoveRole move soldiers and weapons between the
 * barracks and weapon pools and the roles, and change the state. The state decides editing,
 * wounded counting and carry load. Most level checks read FormationConfig under key id - 1, so
 * formation 1 uses config entry 0.
 */
using System;
using YoukiaUnity.App;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using YoukiaCore;

public class FormationData
{
    public long id;
    /// <summary>
    /// Starts as NotEdited. It changes through AddRole, RemoveRole, UpdateState,
    /// UpdateStateBySoldier and the server constructor, and CanEdite, IsOutsideCity and
    /// WoundedSoldierCount all read it.
    /// </summary>
    FormationState m_currentState = FormationState.NotEdited;
    /// <summary>
    /// The roles actually placed, in placement order, not slot order. Each one also sits in
    /// PositionDataArray at its CurrentPositionIndex. AutoAllocateSoldier replaces this list with a
    /// sorted copy.
    /// </summary>
    List<RoleData> m_roleDataList = new List<RoleData>();
    /// <summary>
    /// Slot State is -1 when the player level is below the slot's PositionLv, 0 when open and
    /// empty, and 1 when a role is in it. AddRole only accepts slots at 0.
    /// </summary>
    public PositionData[] PositionDataArray = new PositionData[6];
    private bool mIsAutoSupply;
    /// <summary>
    /// Two strategy sids. A value of 0 counts as an empty slot in CheckEnableUpStrategyByIndex.
    /// </summary>
    public long[] SkillArray = new long[2];
    private long m_nArmamentSid;
    public bool IsAutoSupply
    {
        get { return mIsAutoSupply; }
        set { mIsAutoSupply = value; }
    }
    public FormationState CurrentState
    {
        get { return m_currentState; }
    }
    public long ArmamentSid
    {
        get { return m_nArmamentSid; }
        // Fires OnFormationUpdate only when the value really changes. Setting the same sid again
        // is silent. A value of 0 means no armament is equipped, as CheckEnableUpArmament shows.
        set
        {
            if (value != m_nArmamentSid)
            {
                m_nArmamentSid = value;
                Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationUpdate);
            }
        }
    }
    public ArmamentData CurrentArmamentData
    {
        get
        {
            // Returns null when ArmamentSid, including 0, has no entry in the armament list.
            ArmamentData data = null;
            ArmamentModel.Instance.ArmamentList.TryGetValue(ArmamentSid, out data);
            return data;
        }
    }
    public int WoundedSoldierCount
    {
        get
        {
            // Wounded soldiers count only while returning. In every other state this is 0, even if
            // roles still hold injured counts.
            if (m_currentState != FormationState.March_GoBack)
            {
                return 0;
            }
            else
            {
                int count = 0;
                for (int i = 0; i < m_roleDataList.Count; i++)
                    count += m_roleDataList[i].CurrentInjureSoldierCount;

                return count;
            }
        }
    }
    /// <summary>
    /// Builds an empty formation. Each of the six slots becomes locked (-1) or open (0) by
    /// comparing the player level to that slot's PositionLv.
    /// </summary>
    public FormationData(long id)
    {
        this.id = id;

        for (int i = 0; i < PositionDataArray.Length; i++)
        {
            FormationConfig fc = ConfigManager.Instance.GetConfigFromDic<FormationConfig>(id - 1);
            PositionDataArray[i] = new PositionData()
            {
                State = PlayerModel.Inst.Lv < fc.PositionLv[i] ? -1 : 0,
                Index = i
            };
        }
    }

    /// <summary>
    /// Reads the server array by position. [0] is the id, [1] is the queue block, [2] the server
    /// state, [3]/[4] the start and end positions, [5] the speed, [6]/[7] the start and end times,
    /// [8] the speed items used, [9]/[10] the target type and info, and [12] the carried load. Any
    /// army outside the city is also registered on the map.
    /// </summary>
    public FormationData(ErlArray array, bool updateArmament = true, bool updateAutoSupply = false, bool updateWeapon = false)
    {
        int index = 0;
        id = GameUtils.Str2Long(array.Value[index++].getValueString());
        // A server id above the configured formation count stops construction here. The object
        // keeps its default NotEdited state and its unfilled slot array.
        if (id > ConfigManager.Instance.GetConfigDic<FormationConfig>().Length)
        {
            YoukiaCore.Log.Error("此帐号后台配置阵型数大于配置数：" + id);
            return;
        }
        ErlArray ValueArray = (ErlArray)array.Value[index++];

        FormationServerState state = (FormationServerState)GameUtils.Str2Int(array.Value[2].getValueString());
        m_currentState = FormationManager.Instance.ServerStateToFormationState(state);
        // Passes true for wounded soldiers, so the queue block must carry the wounded entry when
        // updateArmament is set.
        HandlerFormationQuequeInfo(ValueArray, updateArmament, true, updateAutoSupply, updateWeapon);
        Log.Info("队伍：" + id + "/" + m_currentState);
        // Formations at home have no map army, so the march fields are not read.
        if (m_currentState == FormationState.Idle || m_currentState == FormationState.NotEdited)
            return;

        MapArmyData data = new MapArmyData();
        data.userUid = PlayerModel.Inst.Uid;
        data.ServerState = state;
        data.armySid = (int)id;

        // Defence states march out from the player's own city. They have no end time (-1) and no
        // speed items.
        if (data.State == FormationState.HelpDefense
            || data.State == FormationState.Mapcity_Defense
            || data.State == FormationState.Collect_Def)
        {
            data.startPos = MapModel.Inst.myCityMapPos;
            data.endPos = MapUtils.StrToUV(array.Value[4].getValueString());
            data.startTime = GameUtils.Str2Int(array.Value[6].getValueString());
            data.endTime = -1;
            data.UseSpeedItemCount = 0;
        }
        else if (data.State == FormationState.Garrison)//防守状态存储
        {
            data.startPos = MapModel.Inst.myCityMapPos;
            data.endPos = MapModel.Inst.myCityMapPos;
            data.startTime = GameUtils.Str2Int(array.Value[6].getValueString());
            data.endTime = -1;
            data.UseSpeedItemCount = 0;
        }
        else if (data.State == FormationState.RoleStation)
        {
            data.startPos = MapUtils.StrToUV(array.Value[3].getValueString());
            data.endPos = MapUtils.StrToUV(array.Value[4].getValueString());
            data.startTime = GameUtils.Str2Int(array.Value[6].getValueString());
            data.endTime = -1;
            data.UseSpeedItemCount = 0;
        }
        else
        {
            data.startPos = MapUtils.StrToUV(array.Value[3].getValueString()); ;
            data.endPos = MapUtils.StrToUV(array.Value[4].getValueString());
            data.BaseSpeed = GameUtils.Str2Int(array.Value[5].getValueString());
            data.startTime = GameUtils.Str2Int(array.Value[6].getValueString());
            data.endTime = GameUtils.Str2Int(array.Value[7].getValueString());
            data.UseSpeedItemCount = GameUtils.Str2Int(array.Value[8].getValueString());
        }

        data.endPosype = (MapInfoType)GameUtils.Str2Int(array.Value[9].getValueString());
        data.endPosInfo = GameUtils.Str2Long(array.Value[10].getValueString());
        data.bear = GameUtils.Str2Int(array.Value[12].getValueString());

        // The server sends a return march in outward order. Swapping the ends makes the army
        // travel from the target back toward the start.
        if (data.State == FormationState.March_GoBack)
        {
            UnityEngine.Vector2 temp = data.startPos;
            data.startPos = data.endPos;
            data.endPos = temp;
        }

        MapModel.Inst.UpdataMapArmyData(data);
        MapNet.LocalPushGorArmy(data);
    }

    /// <summary>
    /// The array holds [0] per-slot (roleUid, soldierCount) pairs. Next come the armament sid and
    /// strategy array when updateArmament is set. Then one skipped element and the wounded array
    /// when updateWoundedSoldierCount is set. Then the auto-supply flag, and then per-slot weapon
    /// pairs. The flags must match what the server sent, because index only advances for enabled
    /// parts.
    /// </summary>
    public void HandlerFormationQuequeInfo(ErlArray array, bool updateArmament, bool updateWoundedSoldierCount, bool updateAutoSupply, bool updateWeapon = false)
    {
        if (array == null || array.Value.Length == 0)
            return;
        // The role list is rebuilt from scratch. Slots are only overwritten for entries present in
        // the array.
        m_roleDataList.Clear();
        int index = 0;
        ErlArray ValueArray = (ErlArray)array.Value[index++];
        for (int i = 0; i < ValueArray.Value.Length; i++)
        {
            ErlArray valueArray = (ErlArray)ValueArray.Value[i];
            long roleUid = GameUtils.Str2Long(valueArray.Value[0].getValueString());
            int count = GameUtils.Str2Int(valueArray.Value[1].getValueString());
            // A (0, 0) pair marks an empty slot. It is reset to open or locked by the current
            // player level.
            if (roleUid.Equals(0) && count.Equals(0))
            {
                FormationConfig formationConfig = ConfigManager.Instance.GetConfigFromDic<FormationConfig>(id - 1);
                PositionDataArray[i] = new PositionData()
                {
                    State = PlayerModel.Inst.Lv >= formationConfig.PositionLv[i] ? 0 : -1,
                    Index = i,
                };
            }
            else
            {
                RoleData roleData = BagManager.Inst.GetRoleDataByUid(roleUid.ToString());
                // If the bag has no such role, the slot keeps whatever PositionData it held
                // before, and the role is not listed.
                if (roleData == null)
                {
                    Log.Warning("The role in formation is not exist, roleUid: " + roleUid + "   formationId :" + id);
                    continue;
                }
                // The role records its soldiers, its formation and its slot. RemoveRole and the
                // wounded/weapon handlers rely on CurrentPositionIndex.
                roleData.CurrentSoldierCount = count;
                roleData.CurrentFormationIndex = id;
                roleData.CurrentPositionIndex = i;

                PositionDataArray[i] = new PositionData()
                {
                    State = 1,
                    roleData = roleData,
                    Index = i
                };
                m_roleDataList.Add(roleData);


            }

        }

        if (updateArmament)
        {
            ArmamentSid = GameUtils.Str2Long(array.Value[index++].getValueString());
            ArmamentData data = null;
            ArmamentModel.Instance.ArmamentList.TryGetValue(ArmamentSid, out data);
            if (data != null)
            {
                // The equipped armament points back to this formation id.
                data.FormationID = (int)id;
            }
            ErlArray strategyArray = (ErlArray)array.Value[index++];
            if (strategyArray != null && strategyArray.Value.Length != 0)
            for (int i = 0; i < strategyArray.Value.Length; i++)
            {
                // Strategy entries fill SkillArray in order, starting at slot 0.
                SkillArray[i] = GameUtils.Str2Long(strategyArray.Value[i].getValueString());
            }
        }

        if (updateWoundedSoldierCount)
        {
            // One element before the wounded array is skipped without being read.
            index++;
            // If the array ends before the wounded block, the method returns here. Auto-supply,
            // weapons and the CheckAndUpdateNotEdited call are then all skipped.
            if (array.Value.Length <= index)
                return;

            ErlArray wArray = (ErlArray)array.Value[index++];
            HandlerWoundedSoldier(wArray);
        }

        if (updateAutoSupply)
        {
            // Only the value "1" turns auto-supply on. Any other number turns it off.
            IsAutoSupply = GameUtils.Str2Int(array.Value[index++].getValueString()) == 1;
        }

        if (updateWeapon)
        {
            ErlArray equipArray = (ErlArray)array.Value[index];
            for (int i = 0; i < m_roleDataList.Count; i++)
            {
                // Weapon pairs are indexed by slot, not by list order. The role's
                // CurrentPositionIndex picks its entry.
                ErlArray singleEquipArray = (ErlArray)equipArray.Value[m_roleDataList[i].CurrentPositionIndex];
                int _WeaponKey = GameUtils.Str2Int(singleEquipArray.Value[0].getValueString());
                int _WeaponCount = GameUtils.Str2Int(singleEquipArray.Value[1].getValueString());
                // The last three digits of the key become the database sid. For example, key 3012
                // gives 12.
                int _WeaponDataBaseSid = _WeaponKey % 1000;
                m_roleDataList[i].SetEquipInfo(_WeaponKey, _WeaponDataBaseSid, _WeaponCount);
            }
        }
        // An unlocked formation left with no roles drops to NotEdited.
        CheckAndUpdateNotEdited();
    }


    //直接从服务器获得数据(阵型数据和士兵数据)
    public void HandlerFormationSoldierAndWeapon(ErlArray array)
    {
        // Same slot parsing as the queue handler. Here [0] holds the role pairs and [1] holds the
        // per-slot weapon pairs. The weapons are read in the same pass at slot index i. State is
        // not touched.
        if (array == null || array.Value.Length == 0)
            return;
        m_roleDataList.Clear();
        ErlArray _RoleArrayInfo = (ErlArray)array.Value[0];
        ErlArray _TrapInfoArray = (ErlArray)array.Value[1];
        for (int i = 0; i < _RoleArrayInfo.Value.Length; i++)
        {
            ErlArray valueArray = (ErlArray)_RoleArrayInfo.Value[i];
            long roleUid = GameUtils.Str2Long(valueArray.Value[0].getValueString());
            int count = GameUtils.Str2Int(valueArray.Value[1].getValueString());
            if (roleUid.Equals(0) && count.Equals(0))
            {
                FormationConfig formationConfig = ConfigManager.Instance.GetConfigFromDic<FormationConfig>(id - 1);
                PositionDataArray[i] = new PositionData()
                {
                    State = PlayerModel.Inst.Lv >= formationConfig.PositionLv[i] ? 0 : -1,
                    Index = i,
                };
            }
            else
            {
                RoleData roleData = BagManager.Inst.GetRoleDataByUid(roleUid.ToString());
                if (roleData == null)
                {
                    Log.Warning("The role in formation is not exist, roleUid: " + roleUid + "   formationId :" + id);
                    continue;
                }
                roleData.CurrentSoldierCount = count;
                roleData.CurrentFormationIndex = id;
                roleData.CurrentPositionIndex = i;
                PositionDataArray[i] = new PositionData()
                {
                    State = 1,
                    roleData = roleData,
                    Index = i
                };

                //Init武器
                ErlArray _EquipInArray = (ErlArray)_TrapInfoArray.Value[i];
                int _WeaponKey = GameUtils.Str2Int(_EquipInArray.Value[0].getValueString());
                int _WeaponCount = GameUtils.Str2Int(_EquipInArray.Value[1].getValueString());
                int _WeaponDataBaseSid = _WeaponKey % 1000;
                roleData.SetEquipInfo(_WeaponKey, _WeaponDataBaseSid, _WeaponCount);

                m_roleDataList.Add(roleData);

            }
        }
    }
    //服务器同步的信息
    public void HandlerFormationQuequeInfo(ErlArray array, bool _IsLocal)
    {
        // Uses element [0] for roles and weapons and element [3] for wounded soldiers and leftover
        // weapons. Elements [1] and [2] are not read here.
        if (array == null || array.Value.Length == 0)
            return;
        ErlArray infoArry = (ErlArray)array.Value[0];
        HandlerFormationSoldierAndWeapon(infoArry);

        ErlArray _SuphyInfo = (ErlArray)array.Value[3];
        HandlerWoundedSoldierAndWeapon(_SuphyInfo, _IsLocal);
    }

    /// <summary>
    /// 阵型回家后的武器操作
    /// </summary>
    public void FormationReachHomeHandleWeapon()
    {
        // Each role's unused weapons go back to the weapon stock under its equip sid. The idle
        // count is then zeroed so they cannot be returned twice.
        for (int i = 0; i < m_roleDataList.Count; i++)
        {
            WeaponModel.Inst.AddKeyWeapons(m_roleDataList[i].CurrentEquipInfo.equip_sid, m_roleDataList[i].CurrentEquipInfo.equip_idleCount);
            m_roleDataList[i].CurrentEquipInfo.equip_idleCount = 0;
        }
    }
    /// <summary>
    /// 阵型驻扎后的武器操作
    /// </summary>
    public void FormationReachStationeHandleWeapon()
    {
        // Requires a RoleStationDic entry for this formation id, since the dictionary indexer
        // throws otherwise. Idle weapons are added to the station entry with the matching weapon
        // sid. A role with no matching sid keeps its idle count.
        for (int i = 0; i < m_roleDataList.Count; i++)
        {
            List<int> list = MapRoleStationModel.Instance.RoleStationDic[(int)id].WeaponSids;
            List<int> listnum = MapRoleStationModel.Instance.RoleStationDic[(int)id].WeaponNums;
            for (int j = 0; j < list.Count; j++)
            {
                if (list[j] == m_roleDataList[i].CurrentEquipInfo.equip_sid)
                {
                    listnum[j] += m_roleDataList[i].CurrentEquipInfo.equip_idleCount;
                    m_roleDataList[i].CurrentEquipInfo.equip_idleCount = 0;
                    break;
                }
            }
        }
    }
    ///处理阵型中的伤兵数量和武器
    public void HandlerWoundedSoldierAndWeapon(ErlArray arr, bool _IsLocal)
    {
        // Entries are picked by each role's slot index. Each entry is (injured soldiers, weapons
        // left), and the weapons left are stored as the idle weapon count.
        for (int i = 0; i < m_roleDataList.Count; i++)
        {
            ErlArray valueArray = (ErlArray)arr.Value[m_roleDataList[i].CurrentPositionIndex];
            int HurtSoldierCount = GameUtils.Str2Int(valueArray.Value[0].getValueString());
            int LeftWepNum = GameUtils.Str2Int(valueArray.Value[1].getValueString());
            m_roleDataList[i].CurrentInjureSoldierCount = HurtSoldierCount;
            m_roleDataList[i].CurrentEquipInfo.equip_idleCount = LeftWepNum;
        }
        // A local return hands the leftover weapons straight back to the stock, after the idle
        // counts above have been set.
        if (_IsLocal)
        {
            FormationReachHomeHandleWeapon();
        }
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshSoliderNum);
    }

    public void HandlerWoundedSoldier(ErlArray arr)
    {
        // Entries are (roleUid, count) pairs. A uid not in this formation is ignored by
        // UpdateRoleWoundedSoldierNum. The refresh event fires even for an empty array.
        for (int i = 0; i < arr.Value.Length; i++)
        {
            ErlArray valueArray = (ErlArray)arr.Value[i];
            string uid = valueArray.Value[0].getValueString();
            int num = GameUtils.Str2Int(valueArray.Value[1].getValueString());
            UpdateRoleWoundedSoldierNum(uid, num);
        }
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshSoliderNum);
    }
    public void UpdateRoleWoundedSoldierNum(string uid, int num)
    {
        for (int i = 0; i < m_roleDataList.Count; i++)
        {
            // Stops at the first role with a matching uid.
            if (m_roleDataList[i].uid.Equals(uid))
            {
                m_roleDataList[i].CurrentInjureSoldierCount = num;
                return;
            }
        }
    }
    public void ClearRoleWoundedSoldierNum()
    {
        for (int i = 0; i < m_roleDataList.Count; i++)
        {
            m_roleDataList[i].CurrentInjureSoldierCount = 0;
        }
    }
    public List<RoleData> GetRoleList()
    {
        return m_roleDataList;
    }

    /// <summary>
    /// 获取阵型中具有属性最高的角色
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public RoleData GetRoleWithAtrri(PropType type)
    {
        // Keeps the role with the highest GetFinalStage2Value for the given type. On a tie the
        // earlier role wins, and an empty list gives null.
        RoleData roleData = null;
        for (int i = 0; i < m_roleDataList.Count; i++)
        {
            if (m_roleDataList[i] != null)
            {
                if (roleData == null)
                {
                    roleData = m_roleDataList[i];
                }
                else if (roleData.GetFinalStage2Value(type) < m_roleDataList[i].GetFinalStage2Value(type))
                {
                    roleData = m_roleDataList[i];
                }
            }
        }
        return roleData;
    }

    public void AddRole(int positionIndex, RoleData roleData)
    {
        // The role is refused if it already sits in a formation, if the slot is not open (State
        // 0), or if the formation cannot be edited.
        if (roleData.IsInFormation) return;
        if (PositionDataArray[positionIndex].State != 0) return;
        if (!CanEdite()) return;

        m_roleDataList.Add(roleData);
        PositionDataArray[positionIndex].roleData = roleData;
        PositionDataArray[positionIndex].State = 1;
        // Soldiers taken are the smaller of the role's maximum and the barracks' idle pool. For
        // example, 300 idle and a maximum of 500 gives 300.
        if (BarracksModel.Inst.Data.IdleSoldierCount >= roleData.MaxSoldierCount)
        {
            roleData.CurrentSoldierCount = roleData.MaxSoldierCount;
        }
        else
        {
            roleData.CurrentSoldierCount = BarracksModel.Inst.Data.IdleSoldierCount;
        }
        // Picks a weapon key for the role's commander type. If that key has no stock entry, the
        // count stays 0.
        int WeaponKey = WeaponModel.Inst.GetMaxWeaponNum((SoldierType)roleData.baseConfig.commanderType, true);
        int count = 0;
        if (WeaponModel.Inst.GetAllWeapons.ContainsKey(WeaponKey))
        {
            count = WeaponModel.Inst.GetAllWeapons[WeaponKey];
        }
        // Weapons are capped at the soldier count. For example, 800 in stock with 300 soldiers
        // equips 300, and those 300 leave the stock on the next lines.
        if (count >= roleData.CurrentSoldierCount)
            count = roleData.CurrentSoldierCount;
        int dataBaseSid = WeaponKey % 1000;
        roleData.SetEquipInfo(WeaponKey, dataBaseSid, count);
        WeaponModel.Inst.RemoveKeyWeapons(WeaponKey, count);
        // Takes the role's soldiers out of the barracks' idle pool. RemoveRole gives them back
        // with a negative amount.
        BarracksModel.Inst.Data.UseIdleSoldierForFormation(roleData.CurrentSoldierCount);
        roleData.CurrentFormationIndex = this.id;
        roleData.CurrentPositionIndex = positionIndex;
        // Adding a role makes the formation Idle, except a garrison, which stays Garrison.
        if (m_currentState != FormationState.Garrison)
        {
            m_currentState = FormationState.Idle;
        }
    }

    public void RemoveRole(int positionIndex, bool bNeedCheckGarrisonState = true)
    {
        // An empty slot skips the cleanup, but the state checks below still run.
        RoleData roleData = PositionDataArray[positionIndex].roleData;
        if (roleData != null)
        {
            m_roleDataList.Remove(roleData);
            roleData.CurrentFormationIndex = 0;
            roleData.CurrentPositionIndex = -1;
            PositionDataArray[positionIndex].State = 0;
            // Returns the role's soldiers to the idle pool before its count is zeroed. The order
            // matters, because the count would otherwise read 0.
            BarracksModel.Inst.Data.UseIdleSoldierForFormation(-1 * roleData.CurrentSoldierCount);
            roleData.CurrentSoldierCount = 0;
            PositionDataArray[positionIndex].roleData = null;
        }

        // The formation drops to NotEdited only when no roles remain, the last slot is not
        // occupied, and the caller allows the check.
        if (m_roleDataList.Count.Equals(0) && PositionDataArray[PositionDataArray.Length - 1].State != 1 && bNeedCheckGarrisonState)
        {
            m_currentState = FormationState.NotEdited;
        }

        // A garrison that has lost all its soldiers leaves Garrison through UpdateStateBySoldier.
        if (m_currentState == FormationState.Garrison && bNeedCheckGarrisonState)
        {
            UpdateStateBySoldier();
        }
    }

    public RoleData GetRole(int positionIndex)
    {
        return PositionDataArray[positionIndex].roleData;
    }

    public int GetBearLoad()
    {
        int sum;
        // Outside the city, a queued collect march or a march whose target type is role_show
        // reports the server's load from the map army data. It does not use the computed sum.
        bool isSupplying = IsOutsideCity();
        if (isSupplying)
        {
            MSGQueueItemData itemData = MSGQuequeManager.Inst.GetMSGQueue(id, MSGQueueType.Formation);//目前不需要判断 attack ，因为采集已经存在mData.bear中
            MapArmyData mapArmyData = null;
            if (itemData != null && itemData.Arg is MapArmyData)
            {
                mapArmyData = itemData.Arg as MapArmyData;
                if (mapArmyData.State == FormationState.Collect || mapArmyData.endPosype == MapInfoType.role_show)
                {
                    return mapArmyData.bear;
                }
            }
        }
        // Otherwise the load is every role's BearLoad plus the armament's load.
        sum = 0;
        List<RoleData> roles = GetRoleList();
        for (int i = 0; i < roles.Count; i++)
        {
            sum += roles[i].BearLoad;
        }
        if (CurrentArmamentData != null)
        {
            sum += CurrentArmamentData.GetBearLoad();
        }
        // In cross-server play the sum is divided by a GlobalConfig value and floored. For
        // example, 1000 with a factor of 2 gives 500.
        if (CrossBattleModel.Inst.IsInServer)
            sum = (int)Math.Floor((sum / GameUtils.Str2Float(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(73).value)));
        return sum;
    }

    public bool IsOutsideCity()
    {
        // Any state other than Idle, Garrison, end and NotEdited counts as outside the city.
        return CurrentState != FormationState.Idle && CurrentState != FormationState.Garrison &&
                  CurrentState != FormationState.end && CurrentState != FormationState.NotEdited;
    }

    public RoleData GetRole(string roleUid)
    {
        for (int i = 0; i < PositionDataArray.Length; i++)
        {
            if (PositionDataArray[i].roleData != null && PositionDataArray[i].roleData.uid == roleUid)
            {
                return PositionDataArray[i].roleData;
            }
        }
        return null;
    }

    public bool CanEdite()
    {
        // Editing is allowed only in Idle, NotEdited or Garrison.
        if (m_currentState == FormationState.HelpDefense)
        {
            return false;
        }
        return m_currentState == FormationState.Idle
               || m_currentState == FormationState.NotEdited
               || m_currentState == FormationState.Garrison;
    }
    /// <summary>
    /// 判断带兵能否出城战斗（如果队伍中有将领带兵为0的将领，返回false）
    /// </summary>
    /// <returns></returns>
    public bool CanGoOutToBattle(bool needNotice = false)
    {
        // Returns false at the first role with zero soldiers, then false again for an empty
        // formation. Each case shows its own float text when needNotice is set.
        bool ok = true;
        for (int i = 0; i < m_roleDataList.Count; i++)
        {
            if (m_roleDataList[i].CurrentSoldierCount.Equals(0))
            {
                ok = false;
                if (needNotice)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("FormationData_1"), 0.5f);
                }
                return ok;
            }
        }
        if (m_roleDataList.Count.Equals(0))
        {
            if (needNotice)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("FormationData_2"), 0.5f);
            }
            ok = false;
        }
        return ok;
    }

    public bool IsLocked()
    {
        FormationConfig formationConfig = ConfigManager.Instance.GetConfigFromDic<FormationConfig>(id - 1);
        // A missing config counts as unlocked. Otherwise the formation is locked while the player
        // level is below FormationLv.
        return formationConfig != null && (PlayerModel.Inst.Lv < formationConfig.FormationLv);
    }

    public int GetOpenLv()
    {
        FormationConfig formationConfig = ConfigManager.Instance.GetConfigFromDic<FormationConfig>(id - 1);
        if (formationConfig != null)
        {
            return formationConfig.FormationLv;
        }
        // Returns 0 when there is no config.
        return 0;
    }

    public bool IsPositionLocked(int index)
    {
        return PositionDataArray[index].State == -1;
    }

    public void PlayerLevelUp()
    {
        FormationConfig formationConfig = ConfigManager.Instance.GetConfigFromDic<FormationConfig>(id - 1);
        for (int i = 0; i < PositionDataArray.Length; i++)
        {
            // Only locked slots whose PositionLv is now reached open up. Occupied and already open
            // slots are left alone.
            if (PositionDataArray[i].State == -1 && PlayerModel.Inst.Lv >= formationConfig.PositionLv[i])
            {
                PositionDataArray[i].State = 0;
                // The guide window is flagged only for slot 0 of formation 1, when the
                // TROOPPOSTIONOPEN guide flag is still false and the bag has an idle near-attack
                // role.
                if (!SpecialWindowModel.Inst.mGuideDataDics[GuideDataType.TROOPPOSTIONOPEN] && id == 1 && i == 0 && BagManager.Inst.HasIdleAttackNearRole())
                {
                    SpecialWindowModel.Inst.SetNeedShowWindow(SpecialWindowType.TROOPPOSTIONOPEN, true);
                }
            }
        }
    }

    public bool IsArmymentPositionLocked()
    {
        FormationConfig formationConfig = ConfigManager.Instance.GetConfigFromDic<FormationConfig>(id - 1);

        // The armament slot stays locked while the Armoury level is below the config's ArmamentLv.
        return BuildingManager.Inst.GetBuildingLv(BuildingSID.Armoury) < formationConfig.ArmamentLv;

    }

    public bool IsSkillPositionOpen(int _SkillIndex)
    {
        FormationConfig formationConfig = ConfigManager.Instance.GetConfigFromDic<FormationConfig>(id - 1);
        // Takes a 1-based index. Skill 1 reads SkillLv[0].
        return BuildingManager.Inst.GetBuildingLv(BuildingSID.StrategyAcademy) >= formationConfig.SkillLv[_SkillIndex - 1];
    }
    public bool IsSkillPositionLocked(int index)
    {
        FormationConfig formationConfig = ConfigManager.Instance.GetConfigFromDic<FormationConfig>(id - 1);
        // Takes a 0-based index. It returns true once the StrategyAcademy level reaches
        // SkillLv[index], so a true result means that level is met.
        int buildLevel = formationConfig.SkillLv[index];
        bool isLock = BuildingManager.Inst.GetBuildingLv(BuildingSID.StrategyAcademy) >= buildLevel;
        return isLock;
    }

    public int GetFighting()
    {
        int fighting = 0;
        for (int i = 0; i < m_roleDataList.Count; i++)
        {
            fighting += m_roleDataList[i].FormationFighting;
        }
        return fighting;
    }

    public int GetMaxSoilderCount()
    {
		int ret = 0;
        for(int i = 0; i < m_roleDataList.Count; i++)
		{
			ret += m_roleDataList[i].MaxSoldierCount;
		}
        return ret;
    }

    public int GetCurrentSoilderCount()
    {
        return GetSoldierInFormation();
    }


    /// <summary>
    /// The parameter shadows the field id and is compared against both strategy sids.
    /// </summary>
    public bool ExistSkill(long id)
    {
        for (int i = 0; i < SkillArray.Length; i++)
        {
            if (SkillArray[i].Equals(id))
            {
                return true;
            }
        }
        return false;
    }

    public bool IsFullSoldier()
    {
        // Returns true for an empty formation and false at the first role below its
        // MaxSoldierCount.
        bool ok = true;
        for (int i = 0; i < m_roleDataList.Count; i++)
        {
            if (m_roleDataList[i].CurrentSoldierCount < m_roleDataList[i].MaxSoldierCount)
            {
                ok = false;
                break;
            }
        }
        return ok;
    }
    /// <summary>
    /// 判断是否带够武器（大于等于带兵数量才算带够）
    /// </summary>
    /// <returns></returns>
    public bool IsFullWeapon()
    {
        // Returns true for an empty formation and false when any role has fewer weapons than
        // soldiers.
        for (int i = 0; i < m_roleDataList.Count; i++)
        {
            if (m_roleDataList[i].CurrentEquipInfo.equip_count < m_roleDataList[i].CurrentSoldierCount)
                return false;
        }
        return true;
    }
    /// <summary>
    /// 队伍中所有将领都没带武器返回true
    /// </summary>
    /// <returns></returns>
    public bool IsNotWeapon()
    {
        // Counts the roles without a weapon sid (<= 0). An empty formation also gives true, since
        // 0 equals 0.
        int num = 0;
        for (int i = 0; i < m_roleDataList.Count; i++)
        {
            if (m_roleDataList[i].CurrentEquipInfo.equip_sid <= 0)
            {
                num += 1;
            }
        }
        if (num == m_roleDataList.Count)
            return true;
        else
            return false;
    }
    /// <summary>
    /// 判断是否带兵不足（带了部分武器不算）
    /// </summary>
    /// <returns></returns>
    public bool IsHaveWeapon()
    {
        // Keys for commander type t lie in t*1000+1 to t*1000+999. For example, type 2 scans 2001
        // to 2999.
        int second = 0;
        int maxWeaponType = 0;
        int curWeaponType = 0;
        for (int i = 0; i < m_roleDataList.Count; i++)
        {
            if (m_roleDataList[i].CurrentEquipInfo.equip_sid > 0)
            {
                second = m_roleDataList[i].baseConfig.commanderType;
                maxWeaponType = second * 1000 + 1;
                for (int j = maxWeaponType; j < (second + 1) * 1000; j++)
                {
                    if (WeaponModel.Inst.GetAllWeapons.ContainsKey(j) && WeaponModel.Inst.GetAllWeapons[j] > 0)
                    {
                        // Gives true when any stocked key in the role's range is at or above its
                        // equipped sid. For example, equipped 2003 with 2005 in stock gives true.
                        // Roles without a weapon are skipped.
                        if (j >= m_roleDataList[i].CurrentEquipInfo.equip_sid)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 是否需要调兵，解决部分分配问题
    /// </summary>
    /// <returns></returns>
    public bool IsNecessaryAllocateSoldier()
    {
        // With no idle soldiers there is nothing to allocate. Otherwise any role below its maximum
        // makes this true.
        if (BarracksModel.Inst.Data.IdleSoldierCount.Equals(0))
        {
            return false;
        }
        bool result = false;
        for (int i = 0; i < m_roleDataList.Count; i++)
        {
            if (m_roleDataList[i].CurrentSoldierCount < m_roleDataList[i].MaxSoldierCount)
            {
                result = true;
                break;
            }
        }

        return result;
    }

    public Dictionary<long, RoleSoldierInfo> NowSoldierInfoDic()
    {
        // Keyed by role sid. Dictionary.Add throws if two roles share a sid.
        Dictionary<long, RoleSoldierInfo> dic = new Dictionary<long, RoleSoldierInfo>();
        List<RoleData> roleList = GetRoleList();
        for (int i = 0; i < roleList.Count; i++)
        {
            dic.Add(roleList[i].sid, new RoleSoldierInfo(roleList[i].sid, roleList[i].CurrentSoldierCount, roleList[i].MaxSoldierCount));
        }
        return dic;
    }

    /// <summary>
    /// 阵型士兵自动分配
    /// </summary>
    /// <returns>Key:将领sid value：分配后的带兵信息</returns>
    public Dictionary<long, RoleSoldierInfo> AutoAllocateSoldier(Dictionary<long, RoleSoldierInfo> dic)
    {
        // Reassigns the field to a new list sorted by slot. Callers holding the list from an
        // earlier GetRoleList keep the old order.
        m_roleDataList = m_roleDataList.OrderBy(v => v.CurrentPositionIndex).ToList();

        int idleSoldierCount = BarracksModel.Inst.Data.IdleSoldierCount;//当前士兵池士兵数量
        int count = 0;//当前选出来的士兵数量
        int needCount = 0;//记录一下队伍中的士兵数量

        //保证当前兵贩子有足够的兵,只有这样才能让兵贩者分配兵力
        for (int i = 0; i < m_roleDataList.Count; i++)
        {
            needCount += m_roleDataList[i].CurrentSoldierCount;
        }
        
        Dictionary<long, RoleSoldierInfo> realDic = new Dictionary<long, RoleSoldierInfo>();//实际得到的兵和将的信息

        RoleSoldierInfo[] roleSoldierInfoArray = new RoleSoldierInfo[dic.Values.Count];
        int roleCount = dic.Values.Count;
        dic.Values.CopyTo(roleSoldierInfoArray, 0);

        //实际需要的士兵数量，需要的士兵不足，则兵贩有多少兵几分配多少兵，兵多的话，就加上需要的兵分配
        idleSoldierCount += needCount;

        //第一轮分配
        for (int i = 0; i < roleSoldierInfoArray.Length; i++)
        {
            realDic.Add(roleSoldierInfoArray[i].sid, new RoleSoldierInfo(roleSoldierInfoArray[i].sid, 0, roleSoldierInfoArray[i].maxCount));
            if (idleSoldierCount > 0)
            {
                //每个英雄至少分配一个兵
                realDic[roleSoldierInfoArray[i].sid].count += 1;
                idleSoldierCount -= 1;
            }
        }

        //第二轮分配
        for (int i = 0; i < roleSoldierInfoArray.Length; i++)
        {
            if ((realDic[roleSoldierInfoArray[i].sid].maxCount - realDic[roleSoldierInfoArray[i].sid].count) <= idleSoldierCount)
            {
                count = realDic[roleSoldierInfoArray[i].sid].maxCount - realDic[roleSoldierInfoArray[i].sid].count;
            }
            else
            {
                count = idleSoldierCount;
            }
            idleSoldierCount -= count;
            idleSoldierCount = idleSoldierCount < 0 ? 0 : idleSoldierCount;
            realDic[roleSoldierInfoArray[i].sid].count += count;
        }

        // Only the returned dictionary holds the result. No role or barracks count is changed.
        return realDic;
    }

    public string GetSoldierInfo()
    {
        StringBuilder builder = new StringBuilder();
        // weaponInfos is read by the same index as m_roleDataList, so the two lists are paired by
        // position.
        List<RoleWeaponInfo> weaponInfos = WeaponModel.Inst.AllWeaponEnsure(m_roleDataList, null);
        for (int i = 0; i < m_roleDataList.Count; i++)
        {
            builder.Append(m_roleDataList[i].uid);
            builder.Append(",");
            builder.Append(m_roleDataList[i].CurrentSoldierCount);
            builder.Append(",");

            RoleWeaponInfo _info = weaponInfos[i];
            builder.Append(_info.equip_sid.ToString());
            builder.Append(",");
            builder.Append(_info.equip_count.ToString());
            builder.Append(",");
        }
        // Each role adds "uid,soldiers,weaponSid,weaponCount,". Dropping the trailing comma
        // leaves, for example, "u1,100,2003,100,u2,50,0,0".
        builder.Remove(builder.Length - 1, 1);
        return builder.ToString();
    }

    /// <summary>
    /// 获得配置信息
    /// </summary>
    /// <returns></returns>
    public FormationConfig GetConfig()
    {
        return ConfigManager.Instance.GetConfigFromDic<FormationConfig>(id - 1);
    }
    /// <summary>
    /// 获得配置信息的开放等级
    /// </summary>
    /// <returns></returns>
    public int GetFormationOpenLv()
    {
        FormationConfig formationConfig = GetConfig();
        if (formationConfig != null)
        {
            return formationConfig.FormationLv;
        }
        return 0;
    }

    public void UpdateState(FormationState state)
    {
        // Setting the same state is a no-op with no events. Any real change notifies the formation
        // and task listeners.
        if (m_currentState == state)
        {
            return;
        }
        m_currentState = state;
        Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationUpdate, id);
        YKApplication.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
    }

    public bool CheckEnableOpeartion()
    {
        if (IsLocked())
            return false;
        if (!CanEdite())
            return false;

        for (int i = 0; i < PositionDataArray.Length; i++)
        {
            // An open slot helps only if the bag holds more roles than all formations together
            // have placed.
            if (PositionDataArray[i].State == 0 &&
                BagManager.Inst.GetAllRoleCount() > FormationManager.Instance.GetAllRoleCountInFormation())
                return true;
        }

        if (CheckEnableUpArmament())
            return true;

        if (CheckEnableUpStrategy())
            return true;

        return false;
    }

    public bool CheckEnableUpArmament()
    {
        // True only when the armoury slot is open, no armament is equipped, and fewer armaments
        // are worn across formations than are owned.
        if (IsArmymentPositionLocked())
            return false;

        if (ArmamentSid != 0)
            return false;

        if (FormationManager.Instance.GetWearArmamentCount() < ArmamentModel.Instance.ArmamentList.Count)
            return true;

        return false;
    }

    public bool CheckEnableUpStrategy()
    {
        return CheckEnableUpStrategyByIndex(0) || CheckEnableUpStrategyByIndex(1);
    }

    public bool CheckEnableUpStrategyByIndex(int index)
    {
        if (SkillArray[index] != 0)
            return false;

        // Using the inverse here means a slot whose StrategyAcademy level is not yet met returns
        // false.
        if (!IsSkillPositionLocked(index))
            return false;

        // A free slot is worth filling only while owned strategies outnumber those worn across all
        // formations.
        if (FormationManager.Instance.GetWearStrategyCount() < StrategyModel.Instance.GetStratgyCount())//战法书个数大于阵型中的个数
            return true;

        return false;
    }

    public bool HasArmyNotAssignSoilder()
    {
        List<RoleData> roleDatas = GetRoleList();
        for (int i = 0; i < roleDatas.Count; i++)
        {
            if (roleDatas[i].CurrentSoldierCount <= 0)
            {
                return true;
            }
        }
        return false;
    }

    public int GetSoldierInFormation(bool calcWoundedSoldier = false)
    {
        int count = 0;
        for (int i = 0; i < m_roleDataList.Count; i++)
        {
            count += m_roleDataList[i].CurrentSoldierCount;
        }
        // Wounded soldiers are added only while returning, since WoundedSoldierCount is 0 in every
        // other state.
        if (calcWoundedSoldier)
            count += WoundedSoldierCount;
        return count;
    }

    public int GetCurrentWeaponCount()
    {
        int count = 0;
        for (int i = 0; i < m_roleDataList.Count; i++)
        {
            count += m_roleDataList[i].CurrentEquipInfo.equip_count;
        }
        return count;
    }

    public void UpdateStateBySoldier()
    {
        List<RoleData> roleDataList = GetRoleList();
        //屯田
        if (GetSoldierInFormation() == 0 && m_currentState == FormationState.Garrison)
        {
            if (roleDataList.Count > 0)
            {
                m_currentState = FormationState.Idle;
            }
            else
            {
                m_currentState = FormationState.NotEdited;
            }
            Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationUpdate);
            YKApplication.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
        }
    }

    public void UpdateRoleSoilderAndWeapon(string roleUid, int soilderNum, int _WeaponKey, int _WeaponCount)
    {
        RoleData roleData = GetRole(roleUid);
        if (roleData != null)
        {
            roleData.CurrentSoldierCount = soilderNum;
            SoldierType _WeaponType; int _WeaponLv;
            // Unlike the server handlers, the second SetEquipInfo argument here is the level from
            // KeyConvertBack, not key % 1000.
            WeaponModel.Inst.KeyConvertBack(_WeaponKey, out _WeaponType, out _WeaponLv);
            roleData.SetEquipInfo(_WeaponKey, _WeaponLv, _WeaponCount);
            // Fresh server values replace the leftover weapons, so none stay marked idle.
            roleData.CurrentEquipInfo.equip_idleCount = 0;
        }
        else
        {
            Log.Warning("The role is not exist in the formation, roleUid: " + roleUid + "   formationId " + id);
        }
    }

    public void UpdateRoleSoilderNum(string roleUid, int soilderNum)
    {
        RoleData roleData = GetRole(roleUid);
        if (roleData != null)
        {
            roleData.CurrentSoldierCount = soilderNum;
        }
        else
        {
            Log.Warning("The role is not exist in the formation, roleUid: " + roleUid + "   formationId " + id);
        }
    }

    public double GetNowBaseSpeed()
    {
        // The configured base speed is passed through the army speed attribute to get the final
        // speed.
        int baseSpeed = GameUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.FormationBaseSpeed));
        double speed = AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(baseSpeed, AddAttrType.ArmyAttr_Speed);
        return speed;
    }

    public void CheckAndUpdateNotEdited()
    {
        // Locked formations keep their state. An unlocked one with no roles moves to NotEdited
        // through UpdateState, which fires events only on a change.
        if (IsLocked())
            return;
        if (m_roleDataList == null || m_roleDataList.Count == 0)
        {
            UpdateState(FormationState.NotEdited);
        }

    }
}
