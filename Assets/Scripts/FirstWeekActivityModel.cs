/*
 * Keeps the first-week activity tasks sent by the server and decides which are completed locally.
 * It reports completions, progress and reward claims back through FirstWeekNet. InitData replaces
 * the task lists and the half-price shop; ReFreshAllTask, which UpdateProgressForServer also
 * calls, sends newly finished tasks to the server. Tasks awaiting a reward, together with buyable
 * half-price goods, answer the pending-reward checks. NeedInit is set by the day-change event and
 * cleared after InitData, telling callers when to request data again.
 */
using UnityEngine;
using System.Collections.Generic;
using YoukiaUnity.Graphics;
using YoukiaUnity.App;
using YoukiaCore;

public class FirstWeekActivityModel : ModelBase
{
	private static FirstWeekActivityModel instance;
	private FirstWeekActivityConfig[] FirstWeekConfigs;
		
	public List<TaskItemData> allTaskDataForServer = new List<TaskItemData> ();
	private List<TaskItemData> onFinishButNotAwardTaskDatas = new List<TaskItemData> ();

	public bool NeedInit = true;                       //for optimize Request data

	public static FirstWeekActivityModel Inst
	{
		get {
			if (instance == null)
				instance = new FirstWeekActivityModel ();
			return instance;
		}
	}

	public FirstWeekActivityModel ()
	{
		FirstWeekConfigs = ConfigManager.Instance.GetConfigDic<FirstWeekActivityConfig> ();

		YKApplication.Instance.GlobalEvent.AddEvent (eName.OnAcrossDay, delegate(object[] param) {	
			NeedInit = true;
		},false,false);
	}

	/// <summary>
	/// Holds SIDs already sent in a SetFinish request that has had no reply yet, so repeated
	/// refreshes do not resend them; the reply clears it.
	/// </summary>
	private List<long> deferentListOnSend = new List<long>();
	
	//解析服务器数据
	public void InitData(ErlArray arr){		
		allTaskDataForServer = new List<TaskItemData>();
		onFinishButNotAwardTaskDatas = new List<TaskItemData>();
		
		// arr.Value[0] is the task list, each entry being [sid, progress, state] with an optional
		// fourth progress value; arr.Value[1] is the half-price shop data.
		ErlArray firstWeekData = arr.Value[0] as ErlArray;
		for (int i = 0; i < firstWeekData.Value.Length; i++) {
			ErlArray singleTaskData = firstWeekData.Value[i] as ErlArray;
			TaskItemData data = new TaskItemData();
			data.SID = GameUtils.Str2Long(singleTaskData.Value[0].getValueString());
			data.Step = 0;
			data.ServerProgress = GameUtils.Str2Int(singleTaskData.Value[1].getValueString());
			data.StateForServer = (TaskState)GameUtils.Str2Int(singleTaskData.Value[2].getValueString());
			if(singleTaskData.Value.Length > 3){
				data.ServerProgress2 = GameUtils.Str2Int(singleTaskData.Value[3].getValueString());
			}
			data.State = data.StateForServer;
			
			data.RefreshTaskProgressAndState();
			allTaskDataForServer.Add(data);
			
			// Only started tasks that the server already marks as finished but unclaimed enter the
			// pending-award list.
			if(TaskState.FinishButNotAward == data.StateForServer && data.IsTaskStart()){
				onFinishButNotAwardTaskDatas.Add(data);
			}
		}

		ReFreshAllTask();


		ShopData halfPriceData = new ShopData (Def.ShopType.HalfPrice);
		halfPriceData.ParseHalfPriceShopData (arr.Value[1] as ErlArray);
		ShopModel.Instance.ShopDic[Def.ShopType.HalfPrice] = halfPriceData;
			
		NeedInit = false;
	}
	
	/// <summary>
	/// True while the day count since account creation falls inside any config's window from
	/// startTime to getAwardEndTime, both ends included.
	/// </summary>
	public bool NeedFirstWeekTaskData(){
		int dayFromCreat = CommonModel.Inst.GetCreatPlayerPassDay ();
		for (int i =0; i < FirstWeekConfigs.Length; i++) {
			FirstWeekActivityConfig config = FirstWeekConfigs[i];
			if(config.startTime <= dayFromCreat && config.getAwardEndTime >= dayFromCreat){
				return true;
			}
		}
		return false;
	}
	
	public void ReFreshAllTask(){
		if(allTaskDataForServer == null || allTaskDataForServer.Count <= 0) return;
		
		List<long> taskSIDList = new List<long>();
		List<long> progressList = new List<long>();
		for (int i = 0; i < allTaskDataForServer.Count; i++) {
			TaskItemData data = allTaskDataForServer[i];
			//更新所有未领取奖励的任务，看有没有完成
			if(TaskState.UnFinish == data.StateForServer){
				data.RefreshTaskProgressAndState();
				// A task that finished locally while both server values show an untouched start
				// (-1 and 0) has its current progress queued as a sid, value pair in the flat
				// progressList. ServerProgress2 is then set so the task is reported once.
				if(data.IsTaskEnd()){
					//特殊任务初始进度为0
					if(data.ServerProgress2 == -1 && data.ServerProgress == 0){
						progressList.Add(data.SID);
						progressList.Add(data.CurrentProgressValue);
						data.ServerProgress2 = data.CurrentProgressValue;
					}
				}
				
				// A task is reported as finished when its local state differs from the server
				// state and its SID is not already waiting on a reply.
				if(data.State != data.StateForServer && deferentListOnSend.IndexOf(data.SID) == -1){
					taskSIDList.Add(data.SID);
				}
			}
		}

		if(taskSIDList.Count > 0){
			deferentListOnSend.AddRange(taskSIDList);
			//请求服务器   某个子任务达成 
			GameNetBase.getNet<FirstWeekNet>().SetFinish (taskSIDList,(ErlArray arr) => {
				
				// The reply lists accepted SIDs; each matching task becomes FinishButNotAward and
				// joins the pending list, and unknown SIDs are skipped.
				deferentListOnSend.Clear();
				for (int j = 0; j < arr.Value.Length; j++) {
					long id = GameUtils.Str2Long (arr.Value[j].getValueString());
					for (int i = 0; i < allTaskDataForServer.Count; i++)
					{
						TaskItemData data = allTaskDataForServer[i];
						if(data.SID == id){
							data.StateForServer = TaskState.FinishButNotAward;
							data.State = TaskState.FinishButNotAward;
							onFinishButNotAwardTaskDatas.Add(data);
							break;
						}
					}
				}
				
				Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshFirstWeeksTaskPanel);
			});
		}else
		{
			Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshFirstWeeksTaskPanel);
		}

		if(progressList.Count > 0){
			GameNetBase.getNet<FirstWeekNet>().SetProgress(progressList, (ErlArray arr) => {});
		}
	}

	//领取奖励
	public void GetTaskAward(TaskItemData _data){
		// The task's state and its pending-list entry change only inside the callback passed to
		// GetAward.
		GameNetBase.getNet<FirstWeekNet>().GetAward ((int)_data.SID, () => {
			_data.StateForServer = TaskState.FinishAndGetAward;
			_data.State = _data.StateForServer;
			
			//移除已经领取奖励的任务
			onFinishButNotAwardTaskDatas.Remove(_data);
			
			Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshFirstWeeksTaskPanel);
		});
	}

	//检测是不是有待领取奖励的 
	public bool HasFinishButNotAwardTask(){
		if(!NeedFirstWeekTaskData()){
			return false;
		}

		int dayFromCreat = CommonModel.Inst.GetCreatPlayerPassDay ();
		for (int i =0; i < dayFromCreat; i++) {
			if(GoodsCanBuyForDay(i + 1)){
				return true;
			}
		}

		if(onFinishButNotAwardTaskDatas != null && onFinishButNotAwardTaskDatas.Count > 0){
			return true;
		}
		return false;
	}

	//检测某个类型任务是不是有待领取奖励的
	public bool HasFinishButNotAwardTaskForType(ShowPanelType type, int day){
		// Every panel type except ZheKouQiangGou is answered from pending tasks with a matching
		// TaskChildType; that one type is answered by the day's half-price goods.
		if (type != ShowPanelType.ZheKouQiangGou) {
			TaskItemData data = onFinishButNotAwardTaskDatas.Find (delegate (TaskItemData data1) {
				return data1.BaseData.TaskChildType == (int)type;
			});
			return data != null;
		} 
		return GoodsCanBuyForDay (day);
	}

	public bool HasFinishButNotAwardTaskForType(int day){
		int[] dayShowTypes = GetConfig (day).ShowPanelTypes;
		TaskItemData data = onFinishButNotAwardTaskDatas.Find (delegate (TaskItemData data1) {
			for(int i = 0; i < dayShowTypes.Length; i++){
				if(data1.BaseData.TaskChildType == dayShowTypes[i]){
					return true;
				}
			}
			return false;
		});
		// True if any pending task belongs to one of the day's panel types, or if the day's
		// half-price goods can still be bought.
		return data != null || GoodsCanBuyForDay (day);
	}

	public bool GoodsCanBuyForDay(int day){
		FirstWeekActivityConfig config = GetConfig(day);
		if (config == null) {
			return false;
		}
		// The start bound is strict here, unlike in NeedFirstWeekTaskData: with startTime 2 the
		// goods become buyable on day count 3 and stay so through endTime.
		bool flag = config.startTime < CommonModel.Inst.GetCreatPlayerPassDay () && config.endTime >= CommonModel.Inst.GetCreatPlayerPassDay ();
		if (!flag) {
			return false;
		}
		ShopData shopData = ShopModel.Instance.ShopDic[Def.ShopType.HalfPrice];
		if (shopData == null) {
			return false;
		}
		return shopData.IsAbleToBuy (config.goodsId, false, "");
	}
		

	//服务器更新进度
	public void UpdateProgressForServer(ErlArray arr){
		// Each entry is [sid, progress]; SIDs not in the task list are ignored, and the refresh
		// afterwards reports any task that now counts as finished.
		for (int i = 0; i < arr.Value.Length; i++) {
			ErlArray firstWeekData = arr.Value[i] as ErlArray;
			long sid = GameUtils.Str2Long(firstWeekData.Value[0].getValueString());
			int progress = GameUtils.Str2Int(firstWeekData.Value[1].getValueString());
			
			//更新任务数据
			for (int j = 0; j < allTaskDataForServer.Count; j++) {
				TaskItemData data = allTaskDataForServer[j];
				if(data.SID == sid){
					data.ServerProgress = progress;
					break;
				}
			}
		}
		
		ReFreshAllTask();
	}
		
	//获取开服活动某一天的配置
	public FirstWeekActivityConfig GetConfig(long day){
		for (int i =0; i < FirstWeekConfigs.Length; i++) {
			if(FirstWeekConfigs[i].id == day){
				return FirstWeekConfigs[i];
			}
		}
		return null;
	}
	
	public List<string> GetTitleList(){
		List<string> titleList = new List<string>();
		for (int i =0; i < FirstWeekConfigs.Length; i++) {
			titleList.Add(FirstWeekConfigs[i].title);
		}
		return titleList;
	}
	
	public string GetShowPanelName(ShowPanelType type){
		return Lang.get ("FirstWeek_TypeName" + type.GetHashCode());
	}
	
	/// <summary>
	/// Returns the seconds between now and midnight of the date that lies day days after account
	/// creation. The value is positive while that midnight is ahead and negative once it has
	/// passed. Example: a midnight 3 hours away gives 10800, and 2 hours after it gives -7200.
	/// </summary>
	public int GetNowTimeWithTargetTime(int day){
		int daySeconds = 24 * 60 * 60;
		int createTime = PlayerModel.Inst.createTime;
		int targetTime = createTime + day * daySeconds;
		
		System.DateTime serverDateTime = TimeKit.GetDateTime (targetTime);
		System.DateTime serverDate = new System.DateTime (serverDateTime.Year, serverDateTime.Month, serverDateTime.Day);
		
		System.DateTime nowDateTime = TimeKit.GetNowDateTime ();
		System.TimeSpan diff = serverDate.Subtract(nowDateTime).Duration();
		
		int diffSecond = (int)diff.TotalSeconds;
		if (serverDate < nowDateTime) {
			//已经完成这天
			diffSecond = -diffSecond;
		}
		return diffSecond;
	}
		
	public override void Dispose ()
	{
		instance = null;
	}
}
