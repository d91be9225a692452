/*
 * Keeps the client-side state for cross-server spies: the spy stations the player holds, the spy
 * soldier total, and the spy recruitment queue. Station data arrives from the server through
 * InitSpyDic and OnSpyStationChange. Both methods mirror each station into MSGQuequeManager as a
 * timed queue item, and that item's expiry callback removes the station from SpyStationgDic.
 * Limits, durations and costs are read from PlayerModel's current city config, with fallbacks when
 * that config is null. Recruitment is started by OnMapSpyRecruitQueueAdd; when that queue item
 * runs out, OnRecruitOver asks the server to finish it and raises TotalSpyNum from the reply.
 */
using UnityEngine;
using System;
using YoukiaCore;
using Obnorio;
using YoukiaUnity;
using System.Collections.Generic;
using System.Linq;

public class MapCrossServerSpyModel:ModelBase
{
	/// <summary>
	/// Created on first access to Inst and cleared by Dispose, so the next access after Dispose
	/// builds a fresh model with empty state.
	/// </summary>
	private static MapCrossServerSpyModel instance;
	public static MapCrossServerSpyModel Inst
	{
		get
		{
			if (instance == null)
			{
				instance = new MapCrossServerSpyModel();
			}
			return instance;
		}
	}
	//侦查局
	public Dictionary<int,int> SpyStationgDic
	{
		get;
		private set;
	}

	public const int SpyOnceCost = 1000;

	/// <summary>
	/// Replaces SpyStationgDic from a server list whose entries are [position, end time in
	/// seconds]. Each station also gets a MapSpyStationQueue item keyed by position, with StartTime
	/// set to endTime minus GetMaxSpyTime and NeedTime set to GetMaxSpyTime, so StartTime +
	/// NeedTime equals endTime. For example, endTime 5000 with a 600-second spy time gives
	/// StartTime 4400.
	/// </summary>
	public void InitSpyDic(ErlArray arr)
	{
		SpyStationgDic = new Dictionary<int, int> ();
		for (int i = 0; i < arr.Value.Length; i++) {
			ErlArray c = arr.Value[i] as ErlArray;
			int pos = GameUtils.Str2Int(c.Value[0].getValueString());
			int endTime = GameUtils.Str2Int (c.Value [1].getValueString ());
			SpyStationgDic[pos] = endTime;
			MSGQueueItemData _queData = new MSGQueueItemData();
			_queData.QueueType = MSGQueueType.MapSpyStationQueue;
			_queData.SID = pos;
			_queData.StartTime = endTime - GetMaxSpyTime();
			_queData.NeedTime = GetMaxSpyTime();
			// _queData is declared inside the loop, so each expiry callback captures its own item
			// and removes only its own position. The ContainsKey check makes the callback do
			// nothing if the station is already gone.
			_queData.TimeOverDo = delegate() {
				Log.Warning(string.Format("侦查点消失:当前时间:{0}/{1}",TimeKit.GetSecondTime(),(_queData.StartTime+_queData.NeedTime)));
				if(SpyStationgDic.ContainsKey((int)_queData.SID))
				{
					SpyStationgDic.Remove((int)_queData.SID);
				}
			};
			MSGQuequeManager.Inst.AddToMSGQueue(_queData);
		}
	}
	/// <summary>
	/// Applies one server update for a station. An endTime of -1 means the station is gone, so it
	/// leaves the dictionary and its queue item is dropped. Any other value stores the new end time
	/// and updates the existing queue item for that position, adding a new item only when
	/// UpdateMSGQueueData returns false.
	/// </summary>
	public void OnSpyStationChange(int pos,int endTime)
	{
		if (endTime == -1) {
			if(SpyStationgDic.ContainsKey(pos))
			{
				SpyStationgDic.Remove(pos);
			}
			MSGQuequeManager.Inst.RemoveFromMSGQueue(pos, MSGQueueType.MapSpyStationQueue);
		} else {
			SpyStationgDic[pos] = endTime;
			MSGQueueItemData _queData = new MSGQueueItemData();
			_queData.QueueType = MSGQueueType.MapSpyStationQueue;
			_queData.SID = pos;
			_queData.StartTime = endTime - GetMaxSpyTime();
			_queData.NeedTime = GetMaxSpyTime();
			_queData.TimeOverDo = delegate() {
				if(SpyStationgDic.ContainsKey((int)_queData.SID))
				{
					SpyStationgDic.Remove((int)_queData.SID);
				}
			};
			if (!MSGQuequeManager.Inst.UpdateMSGQueueData (MSGQueueType.MapSpyStationQueue, _queData.SID, _queData)) {
				MSGQuequeManager.Inst.AddToMSGQueue(_queData);
			}
		}
	}
	/// <summary>
	/// Spy soldier total; OnRecruitOver raises it from the server reply, and the limit checks
	/// compare it against GetSpyMaxNum.
	/// </summary>
	public int TotalSpyNum
	{
		get;
		set;
	}

	/// <summary>
	/// The cap is the smaller of 4000 and the city config's SpyMaxNum, or 4000 when no config is
	/// loaded: a city value of 2500 gives 2500, while 6000 gives 4000.
	/// </summary>
	public int GetSpyMaxNum()
	{
		int maxNum = 4000;
		if (PlayerModel.Inst.GetMineCityConfig == null) {
			return maxNum;
		}
		int cityMaxNum = PlayerModel.Inst.GetMineCityConfig.SpyMaxNum;
		return Mathf.Min(maxNum,cityMaxNum);
	}
	public int GetSpyLeftNum()
	{
		// Goes negative if TotalSpyNum is already above the cap.
		return GetSpyMaxNum () - TotalSpyNum;
	}
	public int GetMaxQueueMaxNum()
	{
		if (PlayerModel.Inst.GetMineCityConfig == null) {
			return 0;
		}
		return PlayerModel.Inst.GetMineCityConfig.SpyMaxQueueNum;
	}
	public int GetMaxSpyTime()
	{
		// Without a city config this returns 0, and station queue items then get NeedTime 0 and a
		// StartTime equal to their end time.
		if (PlayerModel.Inst.GetMineCityConfig == null) {
			return 0;
		}
		return PlayerModel.Inst.GetMineCityConfig.SpyOnceTime;
	}
	public int GetSpyRecruitOnceLimit()
	{
		if (PlayerModel.Inst.GetMineCityConfig == null) {
			return 0;
		}
		return PlayerModel.Inst.GetMineCityConfig.SpyRecruitOnceLimit;
	}
	public MSGQueueItemData GetCurrSpyRecruitQueueData()
	{
		// Only the first MapSpyRecruitQueue item counts as the current recruitment; null means
		// none is running, which is what InRecruit checks.
		List<MSGQueueItemData> arg = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.MapSpyRecruitQueue);
		if(arg.Count != 0)
		{
			return arg[0];
		}
		return null;
	}
	public List<MSGQueueItemData> GetCurrSpyQueueData()
	{
		// Each MapSpyQueue item's Arg is cast to MapArmyData for sorting, so the list comes back
		// with the oldest startTime first.
		List<MSGQueueItemData> arg = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.MapSpyQueue);

		//排序
		arg =arg.OrderBy(v => (v.Arg as MapArmyData).startTime).ToList();

		return arg;
	}
	public bool InRecruit()
	{
		return GetCurrSpyRecruitQueueData() != null;
	}
	public bool IsFullSpySoldierlNum()
	{
		return TotalSpyNum >= GetSpyMaxNum ();
	}
	/*
	 * 当前数量=未到期的驻扎数量+在队列侦查/返回的数量
	 * */
	public int GetCurrSpyNum()
	{
		// Creates an empty dictionary if called before InitSpyDic, in which case the count is only
		// the queued spies. Stations count only while their end time is later than now: end times
		// 900 and 1100 at time 1000 count as one station.
		if (SpyStationgDic == null) {
			SpyStationgDic = new Dictionary<int, int>();
		}
		List<int> list = new List<int> (SpyStationgDic.Values);
		int nowTime = TimeKit.GetSecondTime ();
		int stationNum = list.FindAll (delegate(int value) {
						return value > nowTime;
				}).Count;
		List<MSGQueueItemData> aList = GetCurrSpyQueueData ();
		return stationNum+aList.Count;
	}

	/// <summary>
	/// Row 0 of RecruitOnceCost holds the time cost (see CalcCostTimeWithNum), so item costs start
	/// at row 1, each stored as [item sid, amount]. The amount goes through the Summon_Cost
	/// attribute, is scaled by 1/10000 per soldier, multiplied by num and rounded up: an adjusted
	/// 5000 with num 3 gives 1.5, so 2 items. A negative num is clamped to 0, which gives zero
	/// counts.
	/// </summary>
	public List<ItemData> CalcCostItemWithNum(int num = 1)
	{
		List<ItemData> result = new List<ItemData> ();
		num = Mathf.Max (0, num);
		long[][] cost = PlayerModel.Inst.GetMineCityConfig.RecruitOnceCost;
		for (int i = 1; i < cost.Length; i++) {
			ItemData itemData = ItemData.GetNewItemData(cost[i][0]);
			int uses = (int)cost[i][1];
			double val = AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(uses,AddAttrType.Summon_Cost);
			itemData.count = (int)System.Math.Ceiling(val/ 10000d * num);
			result.Add(itemData);
		}
		return result;
	}
	//当前货币可用多少兵力
	public int GetCurrentUseItemCanRecruitCount()
	{
		//假定int.MaxValue个兵力
		int num = int.MaxValue;
		List<ItemData> itemDatas = CalcCostItemWithNum (1);
		// Takes the smallest whole number of single-soldier costs the bag can pay across all cost
		// items; for example, 25 of an item costing 2 each allows 12. With no cost rows the result
		// stays int.MaxValue.
		for (int i = 0; i < itemDatas.Count; i++) {
			int itemNum = BagManager.Inst.GetItemDataCountBySid(itemDatas[i].baseData.id);
			int moreNum = itemNum/itemDatas[i].count;
			num  = num>moreNum?moreNum:num;
		}
		return num;
	}
	public int GetCanRecruitCountByNumCount(int forageNum)
	{
		//假定int.MaxValue个兵力
		int num = int.MaxValue;
		// Uses only the first item cost row and ignores any others: 250 against a per-soldier cost
		// of 2 gives 125.
		ItemData itemData = CalcCostItemWithNum (1)[0];
		num = forageNum/itemData.count;
		return num;
	}
	/**
		返回时间以秒记
	*/
	public long CalcCostTimeWithNum(int num = 1)
	{
		// Any num below 1 costs no time.
		if (num < 1)
		{
			return 0;
		}

		// Base seconds are RecruitOnceCost[0][0] / 10000 per soldier times num, rounded up, before
		// the MapSpyRecruitQueue speed attribute is applied: 3000 for 5 soldiers gives 1.5, so 2
		// seconds.
		int seconds = Mathf.CeilToInt(PlayerModel.Inst.GetMineCityConfig.RecruitOnceCost[0][0]/10000f * num);
		seconds = AddAttrModel.Instance.GetTimeAfterSpeed(MSGQueueType.MapSpyRecruitQueue,seconds);
		return seconds;
	}

	public override void Dispose ()
	{
		base.Dispose ();
		instance = null;
	}
	public void OnMapSpyRecruitQueueAdd(int _startTime,int _needTime,int num)
	{
		MSGQueueItemData _queData = new MSGQueueItemData();
		_queData.QueueType = MSGQueueType.MapSpyRecruitQueue;
		// SID here carries the recruited count, not a position; when this item expires it calls
		// OnRecruitOver.
		_queData.SID = num;
		_queData.StartTime = _startTime;
		_queData.NeedTime = _needTime;
		_queData.TimeOverDo = OnRecruitOver;
		MSGQuequeManager.Inst.AddToMSGQueue(_queData);
	}
	public void OnRecruitOver()
	{
		// The server reply is [soldiers actually added, amount returned]. The first value is added
		// to TotalSpyNum, and a positive second value is passed to PlayerModel.UseCoinResource as
		// Res_Rmb; the spy window is then told to refresh.
		GameNetBase.getNet<MapCrossServerNet> ().RecruitSpyFinish (0, delegate(object msg) 
		                                         {
			ErlArray arr = msg as ErlArray;
			int realTotalCount = GameUtils.Str2Int(arr.Value[0].getValueString());
			TotalSpyNum += realTotalCount;
			int backForagCount = GameUtils.Str2Int(arr.Value[1].getValueString());
			if(backForagCount > 0)
			{
				PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb,backForagCount);
			}
			Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshCrossServerSpyWindow);
		                                         });
	}

	//驻扎信息查询
	public void GetSpyStationInfo(int pos,int sindex,CallBack<List<MapFormationInfoData>> callBack)
	{
		// The reply layout is [total defenders, current page, list of [role uid, name, max
		// power]]. The counts and the list are also written onto the tile's MapTileSpyStationData
		// from MapModel, after which the callback, if one was given, receives the same list.
		GameNetBase.getNet<MapCrossServerNet> ().GetPointOccInfo (pos, sindex, delegate(ErlArray arr) 
		{
			int index = 0;
			int total = GameUtils.Str2Int(arr.Value[index++].getValueString());
			int cur = GameUtils.Str2Int(arr.Value[index++].getValueString());
			MapTileSpyStationData data = MapModel.Inst.GetMapTileData(pos, true) as MapTileSpyStationData;
			data.defArmyNum = total;
			data.defArmyPageNum = cur;
			List<MapFormationInfoData> datas = new List<MapFormationInfoData>();
			ErlArray dataArr = arr.Value[index++] as ErlArray;
			for (int i = 0; i < dataArr.Value.Length; i++) {
			
				ErlArray arr2 = dataArr.Value[i] as ErlArray;
				MapFormationInfoData info = new MapFormationInfoData();
				info.RoleUid = arr2.Value[0].getValueString();
				info.RoleName = arr2.Value[1].getValueString();
				info.MaxPower = GameUtils.Str2Int(arr2.Value[2].getValueString());
				datas.Add(info);
			}
			data.mapDefArmyDataList = datas;
			if (callBack != null) {
				callBack(datas);
			}
		});
	}
}
