/*
 * Holds the client-side state of the player's own guild in a lazily created singleton. That state
 * covers the guild data, pending invitations, applied guild uids, notice timestamps, cached
 * city-fight counters and daily donation counts. Nearly every query first calls HasSociaty, which
 * treats a null MySociatyData or a uid of "0" as having no guild. OnShowRedPoint combines these
 * checks with other singleton models to decide the red-dot hint, and a set m_bShowRedPoint forces
 * it to true. Changes to invitations, notice times and city counters dispatch global events so
 * views can refresh. Dispose clears the lists and drops the singleton, so the next Inst access
 * builds a fresh model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using YoukiaCore;
using YoukiaBridge;
using YoukiaBridge.Task;
using UnityEngine;
	
public class SociatySystemModel : ModelBase ,IShowRedPoint
{
	#region singleton code
	/// <summary>
	/// Set back to null by Dispose, so Inst then builds a new instance.
	/// </summary>
	private static SociatySystemModel _inst;
	public static SociatySystemModel Inst
	{
		get
		{
			// Created on first access, and again after Dispose has reset it.
			if(_inst == null)
			{
				_inst = new SociatySystemModel();
			}
			return _inst;
		}
	}
	#endregion
	
	#region 构造函数
	public SociatySystemModel()
	{
		// Position names are kept in this fixed order of three entries.
		PositionNameList = new List<string>()
		{
			Lang.get("RankType_ArmyGroupEphor"),
			Lang.get("SociatySystemModel_1"),
			Lang.get("SociatySystemModel_2"),
		};
		
		SociatyRecommendList = new List<SociatyData>(); 
		m_SociatyInvitationList = new List<SociatyData>();
		RecommendUidList = new List<string>();
		currDonateCountDic = new Dictionary<ResType, int>();
		maxDonateCountDic = new Dictionary<int, Dictionary<ResType, int>>();
	}
	#endregion
	
	#region 成员变量
	/// <summary>
	/// 仅Spp用,代表当前有势力信息是否有变化、需要刷新红点(比如时间一到,领取奖励了,或之前没势力,通知要提醒去申请次数到达了要删除之类的)
	/// </summary>
	public bool m_bShowRedPoint = false;
	
	public SociatyData MySociatyData;
	/// <summary>
	/// Finds the local player by a linear search of the member list on the current PlayerModel uid.
	/// It returns null when the player is not among the loaded members and requires MySociatyData
	/// to be set.
	/// </summary>
	public SociatyMemberData MySelf {
		get {
			SociatyMemberData data = null;
			for(int i=0;i<MySociatyData.MemberList.Count;i++)
			{
				if(MySociatyData.MemberList[i].Uid.Equals(PlayerModel.Inst.Uid))
				{
					data = MySociatyData.MemberList[i];
					break;
				}
			}
			return data;
		}
	}
	
	public List<SociatyData> SociatyRecommendList;
	private List<SociatyData> m_SociatyInvitationList;
	public List<string> RecommendUidList;
	
	public bool HasCheckApply;
	
	#region Notice相关
	long m_nSociatyNoticeTime_Public;
    long m_nSociatyNoticeTime_Private;
	#endregion
	
	#region 军团城池相关(红点用)
	int m_nCity_DefenceNum=0;
	int m_nCity_AttackNum=0;
	#endregion
	
	public List<string> PositionNameList;
	
	Dictionary<ResType,int> currDonateCountDic;
	Dictionary<int,Dictionary<ResType,int>> maxDonateCountDic;
	#endregion
	
	#region 方法
	/// <summary>
	/// The uid "0" means the same as no guild, matching the default that GetMySociatyUid returns.
	/// </summary>
	public bool HasSociaty(){ return MySociatyData != null && MySociatyData.Uid != "0"; }
	
	public string GetMySociatyUid()
	{
		return MySociatyData != null ? MySociatyData.Uid : "0";
	}
	
	public bool HasAppliedSociaty(string uid)
	{
		return RecommendUidList.Contains(uid);
	}
	
	public void AddExp(int value)
	{
		// Requires MySociatyData to be non-null, because no HasSociaty check guards it here.
		MySociatyData.Exp += value;
	}
	
	public void AddContribution(int value)
	{
		// When the player is missing from the loaded member list, the contribution is silently
		// dropped.
		if(MySelf!=null)
			MySelf.Contribution += value;
	}
	
	public static int GetMaxMemberCount(int level)
	{
		// The row is looked up by guild level.
		var _levelCfg = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<SociatySystemConfig>(level);
		return _levelCfg.maxMember;
	}
	
	#region 属性相关
	/// <summary>
	/// 军团科技属性值List
	/// </summary>
	public List<KeyValuePair<long,int>> TechAddAttrDic
	{
		get
		{
			List<KeyValuePair<long,int>> _dic = new List<KeyValuePair<long, int>>();
			
			if(!HasSociaty())
				return _dic;
			
			for(int i=0;i<MySociatyData.SociatyTecDataList.Count;i++)
			{
				int _level = MySociatyData.SociatyTecDataList[i].CurrentLevel;	//军团属性科技需-1
				
				// Techs at level 0 are skipped. For example, a tech at CurrentLevel 3 yields the
				// pair (config.attr, 2).
				if(_level>0)
				{
					_dic.Add(new KeyValuePair<long, int>(MySociatyData.SociatyTecDataList[i].config.attr, _level-1));
				}
			}

			return _dic;
		}
	}
	public List<long> CityIdList
	{
		get{
			List<long> _list = new List<long>();
			
			if(!HasSociaty())
				return _list;
			
			for(int i=0;i<MySociatyData.m_OccupatedCitySidList.Count;i++)
			{
					// Collects the config ids of occupied cities, which
					// GetSelfSociatyAbandoningCityNum matches against queue SIDs.
					_list.Add(MySociatyData.m_OccupatedCitySidList[i].config.id);
			}
			return _list;
		}
	}
	#endregion
	
	#region 邀请中相关
	public bool CheckHasInvitation()
	{
		if(m_bShowRedPoint) return true;
		// Invitations only raise the hint while the player has no guild.
		return !HasSociaty() && ( GetSociatyInvitationList().Count > 0);
	}
	#endregion
	#region 申请相关
	public bool CheckHasUntreatedApply()
	{
		bool _result = false;
		
		if(HasSociaty())
		{
			if(m_bShowRedPoint) return true;
			
			// In a full guild, the apply hint shows only until HasCheckApply is set. In a guild
			// that is not full, it shows whenever applications exist.
			if(MySociatyData.IsFullOfMember)
			{
				if(!HasCheckApply && MySelf != null)
				{
					if( MySelf.Position <= SociatyPositionType.Vice_President)
					_result = MySociatyData.GetApplyList().Count > 0;
				}
			}
			else
			{
				if(MySelf != null)
				{
					//0是军团长,1是副军团长,只有这两种职位有审批权
					if( MySelf.Position <= SociatyPositionType.Vice_President )
						_result = MySociatyData.GetApplyList().Count > 0;
				}
			}
		}
		return _result;
	}
	#endregion
	public bool CheckHeaderOfflineTime()
	{
		bool flag = false;
		
		if(HasSociaty() && MySociatyData.President != null && !MySociatyData.President.LastLoginTime.Equals(0))
		{
			// The threshold is 3 days, or 259200 seconds, since the president's last login. A
			// LastLoginTime of 0 is excluded by the condition above.
			flag = TimeKit.GetNowUnixTime() - MySociatyData.President.LastLoginTime >= 3 * 24 * 60 * 60;
		}
		
		return flag;
	}
	
	public override void Dispose ()
	{
		base.Dispose ();
		
		SociatyRecommendList.Clear();
		m_SociatyInvitationList.Clear ();
		RecommendUidList.Clear();
		
		// The donation dictionaries are not cleared here, but they go away with the dropped
		// instance.
		_inst = null;
	}
	
	#region 军团红点
	public bool OnShowRedPoint()
	{
		// On a cross server, only a subset of the checks runs, without the invitation,
		// application, president-offline, task and salary checks.
		if (!CrossBattleModel.Inst.IsInServer)
		{
			if(m_bShowRedPoint) return true;
			// The || chain short-circuits, so the checks after the first true one are not
			// evaluated.
			return CheckHasInvitation() || CheckHasUntreatedApply() || CheckHeaderOfflineTime() || TaskSystemModel.Inst.GetFinishButNotAwardCountBy(TaskType.SociatyTask) > 0 || CheckSociatyNotice_Public() || CheckSociatyNotice_Private() || CheckHasFightingCity()
				|| MapBuildingModel.Inst.CheckHasFightingBuilding() || SociatySupportModel.Inst.HasOtherSociatySpeed
                || CheckSociatyHasNotGetSalary()
                || Inst.CheckHasDefenceCityOrMapBuilding() || Inst.CheckHasAttackCityOrMapBuilding();
		}else
		{
			if(m_bShowRedPoint) return true;
			return CheckSociatyNotice_Public() || CheckSociatyNotice_Private() || CheckHasFightingCity()
				|| MapBuildingModel.Inst.CheckHasFightingBuilding() || SociatySupportModel.Inst.HasOtherSociatySpeed
				|| Inst.CheckHasDefenceCityOrMapBuilding() || Inst.CheckHasAttackCityOrMapBuilding();
		}
	}
	#endregion
	
	#region 势力邀请列表
	
	/// <summary>
	/// 获取势力邀请列表
	/// </summary>
	public List<SociatyData> GetSociatyInvitationList()
	{
		return m_SociatyInvitationList;
	}
	/// <summary>
	/// 移除多次邀请data(引导用)
	/// </summary>
	public void RemoveInvitationList(List<SociatyData> dataList)
	{
		// List.Remove drops only the first matching occurrence of each item and ignores items that
		// are absent. One event is dispatched after the whole batch.
		for(int i=0;i<dataList.Count;i++)
		{
			m_SociatyInvitationList.Remove( dataList[i] );
		}

		((YKEvent)Main.Inst.GlobalEvent).DispatchEvent(eNameUI.SociatySystem_Invatation);
	}
	/// <summary>
	/// 移除单条邀请data
	/// </summary>
	public void RemoveInvitationData(SociatyData data)
	{
		// Wraps the single item so the list path dispatches its event once.
		List<SociatyData> _list = new List<SociatyData>();
		
		_list.Add(data);
		
		RemoveInvitationList(_list);
	}
	/// <summary>
	/// 添加多条邀请data(引导用)
	/// </summary>
	public void AddInvitationList(List<SociatyData> dataList)
	{
		// Duplicates are not filtered, so the same guild can appear twice.
		m_SociatyInvitationList.AddRange(dataList);
		// Clearing the manual flag lets the hint follow the invitation list again.
		m_bShowRedPoint = false;

		((YKEvent)Main.Inst.GlobalEvent).DispatchEvent(eNameUI.SociatySystem_Invatation);
	}
	/// <summary>
	/// 添加单条邀请data
	/// </summary>
	public void AddInvitationData(SociatyData data)
	{
		List<SociatyData> _list = new List<SociatyData>();
		
		_list.Add(data);
		
		AddInvitationList(_list);
	}
	/// <summary>
	/// 清空邀请data(加入势力/邀请超时自动清空)
	/// </summary>
	public void ClearInvitationData()
	{
		m_SociatyInvitationList.Clear();

		((YKEvent)Main.Inst.GlobalEvent).DispatchEvent(eNameUI.SociatySystem_Invatation);
	}
	#endregion
	
	#region 势力Notice红点相关
	/// <summary>
	/// 设置公共最新时间
	/// </summary>
	public void SetSociatyNoticeChangeTime_Public(long publicTime)
	{
		// Stores the server's latest change time, which CheckSociatyNotice_Public compares with
		// the stored watch time.
		m_nSociatyNoticeTime_Public = publicTime;
		
		((YKEvent)Main.Inst.GlobalEvent).DispatchEvent(eName.SociatyNoticeUpdate);
	}
	/// <summary>
	/// 设置私有最新时间
	/// </summary>
	public void SetSociatyNoticeChangeTime_Private(long privateTime)
	{
		m_nSociatyNoticeTime_Private = privateTime;
		
		((YKEvent)Main.Inst.GlobalEvent).DispatchEvent(eName.SociatyNoticeUpdate);
	}
	/// <summary>
	/// 设置公共查看时间
	/// </summary>
	public void SetSociatyNoticeWatchTime_Public(long publicTime)
	{
		if(HasSociaty())
		{
			// The watch time is stored in player prefs under the guild uid, so another guild
			// starts with its own stored value.
			PlayerPrefsManager.Instance.SetSociatyNoticeWatchTime_Public(MySociatyData.Uid,publicTime);
			
			((YKEvent)Main.Inst.GlobalEvent).DispatchEvent(eName.SociatyNoticeUpdate);
		}
	}
	/// <summary>
	/// 设置私有查看时间
	/// </summary>
	public void SetSociatyNoticeWatchTime_Private(long privateTime)
	{
		if(HasSociaty())
		{
			PlayerPrefsManager.Instance.SetSociatyNoticeWatchTime_Private(MySociatyData.Uid,privateTime);
			
			((YKEvent)Main.Inst.GlobalEvent).DispatchEvent(eName.SociatyNoticeUpdate);
		}
	}
	
	public bool CheckSociatyNotice_Public()
	{
		if(HasSociaty() && MySelf != null)
		{
			// The public notice hint applies only to the president and the vice president.
			if(MySelf.Position == SociatyPositionType.President || MySelf.Position == SociatyPositionType.Vice_President)
			{
				long _watchTime = PlayerPrefsManager.Instance.GetSociatyNoticeWatchTime_Public(MySociatyData.Uid);
				
				return m_nSociatyNoticeTime_Public > _watchTime;
			}
		}
		
		return false;
	}
	public bool CheckSociatyNotice_Private()
	{
		if(HasSociaty())
		{
			long _watchTime = PlayerPrefsManager.Instance.GetSociatyNoticeWatchTime_Private(MySociatyData.Uid);
			
			// The hint shows while the latest change is newer than the last watched time.
			return m_nSociatyNoticeTime_Private > _watchTime;
		}
		
		return false;
	}

	//首页界面红点文字显示 势力工资
	public bool CheckSociatyHasNotGetSalary()
	{
        if (!CrossBattleModel.Inst.IsInServer && HasSociaty())
		{
			// A count of zero or below reports true. Cross-server play and having no guild both
			// report false.
			int _count = MySociatyData.GetPositionAwardCount;
			
			return _count <= 0;
		}

		return false;
	}
	#endregion

	#region 军团城池相关 for 红点提示
	/// <summary>
	/// 进攻/防御城池红点清零
	/// </summary>
	public void ClearFightCityDefenceRedPoint()
	{
		if(HasSociaty())
		{
			// Only resets the counter. Unlike the attack variant, no update event is dispatched.
			m_nCity_DefenceNum = 0;
		}
	}

	public void ClearFightCityAttackRedPoint()
	{
		if(HasSociaty())
		{
			m_nCity_AttackNum = 0;
			((YKEvent)Main.Inst.GlobalEvent).DispatchEvent(eName.SociatyDefenceCityUpdate);
		}
	}
	/// <summary>
	/// 通用
	/// </summary>
	public void UpdateFightingCityData()
	{
		if(HasSociaty())
		{
			// Fight type 0 feeds the defence counter and type 1 feeds the attack counter.
			// CheckHasDefenceCity and CheckHasAttackCity read these cached values until the next
			// update or clear.
			m_nCity_DefenceNum = MySociatyData.GetCityListByFightType(0).Count;
			m_nCity_AttackNum = MySociatyData.GetCityListByFightType(1).Count;
			((YKEvent)Main.Inst.GlobalEvent).DispatchEvent(eName.SociatyDefenceCityUpdate);
		}
	}
	/// <summary>
	/// 通用
	/// </summary>
	public bool CheckHasFightingCity()
	{
		if(HasSociaty())
		{
			// Recomputed from live city lists on each call rather than from the cached counters.
			int count = MySociatyData.GetCityListByFightType(0).Count+MySociatyData.GetCityListByFightType(1).Count;
			
			return count > 0;
		}
		
		return false;
	}
	/// <summary>
	/// 活动使用
	/// </summary>
	public bool CheckHasDefenceCityOrMapBuilding()
	{
		if(HasSociaty())
		{
			int count = MySociatyData.GetCityListByFightType(0).Count;
			
			// Also true when MapBuildingModel reports a defence in progress, even with no defended
			// city.
			return count > 0 || MapBuildingModel.Inst.CheckIsDefencing();
		}
		
		return false;
	}
    public bool CheckHasAttackCityOrMapBuilding()
    {
        if (HasSociaty())
        {
			int count = MySociatyData.GetCityListByFightType(1).Count;
			
			// Only the attacked-city count is considered here.
			return count > 0; 
        }

        return false;
    }
	/// <summary>
	/// 军团巡城用
	/// </summary>
	public bool CheckHasDefenceCity()
	{
		if(HasSociaty())
		{
			// Reads the cached counter from UpdateFightingCityData, so a clear hides the hint even
			// while fights continue.
			return m_nCity_DefenceNum > 0; 
		}
		
		return false;
	}
	/// <summary>
	/// 攻打军团用
	/// </summary>
	public bool CheckHasAttackCity()
	{
		if(HasSociaty())
		{
			return m_nCity_AttackNum > 0;
		}
		
		return false;
	}
	#endregion

	public void SociatyButton()
	{
		if(FunctionModel.Instance.IsOpen(FUNCTION_ID.SociatySystem,true))
		{
            if (SociatySystemModel.Inst.HasSociaty())
            {
				// With an empty member list, the members are fetched first and the view opens in
				// the callback, so MySelf can then resolve the player.
				if ( SociatySystemModel.Inst.MySociatyData.MemberList.Count.Equals(0) )
				{
					GameNetBase.getNet<SociatySystemNet> ().GetMember (() =>
						{
			                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatySystemView);
						}
					);
				}else{
                	ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatySystemView);
				}
            }
            else
            {
                // Players without a guild are sent to the join window instead.
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.JoinSociatyWindow);
            }
		}
	}

	public static string GetPositionName(long position)
	{
		// This overload takes a raw long key, while the next one casts the enum to int.
		return ConfigManager.Instance.GetConfigFromDic<SociatySystemPositionConfig>((long)position).name;
	}

	public static string GetPositionName(SociatyPositionType position)
	{
		return ConfigManager.Instance.GetConfigFromDic<SociatySystemPositionConfig>((int)position).name;
	}
	
	/// <summary>
	/// 占领国都奖励(铜钱)
	/// </summary>
	public static int GetOccupyImperialCapitalAwardCoin(SociatyPositionType position)
	{
		return YoukiaCore.ConfigManager.Instance.GetConfigFromDic<SociatySystemPositionConfig>((int)position).occupyImperialCapitalAwardCoin;
	}
	
	public static int GetOccupyImperialCapitalAwardCoinEveryDay(SociatyPositionType position)
	{
		return ConfigManager.Instance.GetConfigFromDic<SociatySystemPositionConfig>((int)position).occupyAwardCoinEveryDay;
	}
	
	public static long[][] GetOccupyNationalCapitalAward_Wei(SociatyPositionType position)
	{
		return YoukiaCore.ConfigManager.Instance.GetConfigFromDic<SociatySystemPositionConfig>((int)position).occupyAwardWei;
	}
	
	public static long[][] GetOccupyNationalCapitalAward_Shu(SociatyPositionType position)
	{
		return YoukiaCore.ConfigManager.Instance.GetConfigFromDic<SociatySystemPositionConfig>((int)position).occupyAwardShu;
	}
	
	public static long[][] GetOccupyNationalCapitalAward_Wu(SociatyPositionType position)
	{
		return YoukiaCore.ConfigManager.Instance.GetConfigFromDic<SociatySystemPositionConfig>((int)position).occupyAwardWu;
	}
	
	public int GetSelfSociatyAbandoningCityNum()
	{
		if (!HasSociaty())
		{
			return 0;
		}
		int num = 0;
		List<long> cityIds = CityIdList;
		// Counts abandon-city queue entries whose SID is one of this guild's occupied city ids.
		List<MSGQueueItemData> dataList = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.GivingUpCity);
		for(int i = 0; i < dataList.Count; i ++)
		{
			if(cityIds.Contains(dataList[i].SID))
				++num;
		}
		return num;
	}
	
	public void PraseCurrDonateNum(ErlArray _arr)
	{
		// Index 0 of the server array is the money count and index 1 is the rmb count.
		ChangeDonateNum(ResType.Res_Money, GameUtils.Str2Int(_arr.Value[0].getValueString()));
		ChangeDonateNum(ResType.Res_Rmb, GameUtils.Str2Int(_arr.Value[1].getValueString()));
		
		((YKEvent)Main.Inst.GlobalEvent).AddEvent(eName.OnAcrossDay,ClearDonateCount);
	}

	void ClearDonateCount(params object[] args)
	{
		currDonateCountDic.Clear();

		((YKEvent)Main.Inst.GlobalEvent).RemoveEvent(eName.OnAcrossDay,ClearDonateCount);
	}
	
	public int CurrDonateNum(ResType type)
	{
		// A type with no recorded donations counts as zero.
		if(!currDonateCountDic.ContainsKey(type))
			return 0;

		return currDonateCountDic[type];
	}
	
	public void ChangeDonateNum(ResType type,int num)
	{
		currDonateCountDic[type] = num;
	}
	
	public int MaxDonateCount(ResType type)
	{
		// Limits are cached per guild level and built once from the config's maxDonateTime pairs
		// of [resource type, count].
		if(!maxDonateCountDic.ContainsKey(MySociatyData.Level))
		{
			maxDonateCountDic.Add(MySociatyData.Level, new Dictionary<ResType, int>());
			
			foreach(long[] item in MySociatyData.config.maxDonateTime)
			{
				maxDonateCountDic[MySociatyData.Level][(ResType)item[0]] = (int)item[1];
			}
		}
		
		// The indexer throws when the type is missing from that level's config.
		return maxDonateCountDic[MySociatyData.Level][type];
	}
	
	public int CurrLeftDonateNum(ResType type)
	{
		// Clamped at zero. For example, a max of 5 with 2 done leaves 3, while a max of 5 with 7
		// done leaves 0.
		return Mathf.Max(0, MaxDonateCount(type) - CurrDonateNum(type));
	}

	public void OnMineSociatyNameChange(string uid,string _newName)
	{
		if(!HasSociaty())
			return;
		
		// Only renames when the uid is the player's own guild, and other guilds' renames are
		// ignored.
		if(MySociatyData.Uid == uid)
		{
			MySociatyData.Name = _newName;
		}
	}
	#endregion
}
