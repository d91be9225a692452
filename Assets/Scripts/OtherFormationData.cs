/*
 * Stores a snapshot of a player's formation: identity, team, level, fight value, roles keyed by
 * slot, an optional armament and strategy ids. The constructor sets the basic fields and a
 * Garrison state. InitFormationData then fills in the rest from a server array read in a fixed
 * positional order, marks the data as received and clears needRefresh. Soldier count, carrying
 * load and weapon count are sums over every role, so an empty role table yields 0.
 */
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.App;

    /// <summary>
    /// 玩家编队
    /// </summary>
    public class OtherFormationData
    {
        string m_nRoleUid;
        public string RoleUid
        {
            get { return m_nRoleUid; }
        }

        /// <summary>
        /// 队伍ID
        /// </summary>
        int m_nTeamId;
        public int TeamId {
            get { return m_nTeamId; }
        }

        string m_nPlayerName;
        public string PlayerName{
            get { return m_nPlayerName; }
        }

        //当前状态
        FormationState m_nCurState;
        public FormationState CurrentState
        {
            get { return m_nCurState; }
        }

        //当前战力
        int m_nFightValue;
        public int FightValue
        {
            get { return m_nFightValue; }
        }
        public int AllSoliderCount {
            get {
                int allSoliderCount = 0;
                List<int> cacheList = new List<int>(m_nRoleList.Keys);
                for (int i = 0; i < cacheList.Count; ++i)
                {
                    allSoliderCount += m_nRoleList[cacheList[i]].CurrentSoldierCount;
                }
                return allSoliderCount;
            }
        }
        int m_nLv;
        public int Lv {
            get { return m_nLv; }
        }

        Dictionary<int, RoleSimpleData> m_nRoleList = new Dictionary<int, RoleSimpleData>();
        public Dictionary<int, RoleSimpleData> RoleList
        {
            get
            {
                return m_nRoleList;
            }
        }

        ArmamentData m_nArmamentData;
        public ArmamentData CurrentArmamentData
        {
            get
            {
                return m_nArmamentData;
            }
        }

        bool m_bIfGetData;
        public bool IfGetData {
            get { return m_bIfGetData; }
        }

        List<long> m_nStrategyIdList = new List<long>();
        public List<long> StrategyIdList {
            get { return m_nStrategyIdList; }
        }

        public OtherFormationData(string roleUid,string roleName, int teamId, int fightValue = 0)
        {
            m_nRoleUid = roleUid;
            m_nPlayerName = roleName;
            m_nTeamId = teamId;
            m_nFightValue = fightValue;
            m_nCurState = FormationState.Garrison;
        }

        public void InitStrategy(ErlArray array) {
            m_nStrategyIdList.Clear();
            // Entries that convert to 0 are skipped, so the inputs "0" and "1001" leave only 1001.
            for (int i = 0, length = array.Value.Length; i < length; i++) {
                long strategyId = GameUtils.Str2Long(array.Value[i].getValueString());
                if (strategyId != 0) {
                    m_nStrategyIdList.Add(strategyId);
                }
            }
        }

        /// <summary>
        /// 初始化编队数据
        /// </summary>
        public void InitFormationData(ErlArray data)
        {
            // Fields are read by position as name, level, fight value, role array, armament id,
            // armament part and strategy array. nIndex advances once per field, so adding or
            // moving a server field shifts every later read.
            int nIndex = 0;
            m_nPlayerName = data.Value[nIndex++].getValueString();
            m_nLv = GameUtils.Str2Int(data.Value[nIndex++].getValueString());
            m_nFightValue = GameUtils.Str2Int(data.Value[nIndex++].getValueString());

            ErlArray roles = (ErlArray)data.Value[nIndex++];
            m_nRoleList.Clear();
            for (int roleIdx = 0; roleIdx < roles.Value.Length; roleIdx++)
            {
                // Each role entry begins with its slot and hero id, and the whole entry is handed
                // to the role for the remaining fields; roles are keyed by slot, so a repeated
                // slot keeps the last entry.
                ErlArray hero = (ErlArray)roles.Value[roleIdx];


                int heroTeamForRole = GameUtils.Str2Int(hero.Value[0].getValueString());
                int heroid = GameUtils.Str2Int(hero.Value[1].getValueString());

                RoleSimpleData item = new RoleSimpleData(heroid);
                item.InitOtherRoleData(hero);
                m_nRoleList[heroTeamForRole] = item;
            }

            int armamentID = GameUtils.Str2Int(data.Value[nIndex++].getValueString());
            int armaParIdx = GameUtils.Str2Int(data.Value[nIndex++].getValueString()); //兵符部位
            // The armament is replaced only when its config exists; otherwise any earlier armament
            // stays.
            if (ArmamentModel.Instance.GetConfig(armamentID) != null)
            {
                ArmamentData armamentData = new ArmamentData(armamentID,armaParIdx);
                m_nArmamentData = armamentData;
            }

            ErlArray strategyArray = (ErlArray)data.Value[nIndex++];
            InitStrategy(strategyArray);

            // From here on the snapshot counts as loaded and no longer waiting for a refresh.
            m_bIfGetData = true;
            needRefresh = false;
        }

        //刷新状态
        public void UpdateState(FormationState state)
        {
            // Events go out only on a real change, so setting the same state again sends nothing.
            if (state != m_nCurState)
            {
                m_nCurState = state;
                Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationUpdate);
                //通知任务追踪
                YKApplication.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
            }
        }

        public int GetBearLoad()
        {
            int bearLoad = 0;
            List<int> cacheList = new List<int>(m_nRoleList.Keys);
            for (int i = 0; i < cacheList.Count; ++i)
            {
                // Sums each role's load, then adds the armament's load when one is set.
                bearLoad += m_nRoleList[cacheList[i]].BearLoad;
            }
            if (CurrentArmamentData != null)
            {
                bearLoad += CurrentArmamentData.GetBearLoad();
            }
            return bearLoad;
        }

        public int GetWeaponCount()
        {
            int weaponCount = 0;
            List<int> cacheList = new List<int>(m_nRoleList.Keys);
            for (int i = 0; i < cacheList.Count; ++i)
            {
                weaponCount += m_nRoleList[cacheList[i]].CurrentEquipInfo.equip_count;
            }
            return weaponCount;
        }
        /// <summary>
        /// Within this class only InitFormationData touches this flag, setting it to false.
        /// </summary>
        public bool needRefresh;
    }
