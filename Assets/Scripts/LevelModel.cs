/*
 * Keeps the player's stage progress for three difficulty tracks and answers UI queries about it.
 * The constructor reads every LevelConfig, keeps the PVE ones whose chapter has a style code, and
 * files them into LevelDic by that code: "PT" becomes Normal, "JY" Difficulty and "TZ" purgatory.
 * Server messages then rebuild PassedLevelDic and StarAwardDic and copy fight and star counts onto
 * the matching LevelDic entries. Progress, destination and award checks combine both dictionaries
 * with CurrentDiffcultyType and CurrentChapter, which the show-window methods set before they open
 * any UI. A day-crossing handler clears the counters and asks the server again, and Dispose
 * unhooks that handler and drops the singleton.
 */
using YoukiaUnity.App;
using YoukiaUnity.Asset;
using YoukiaUnity.DefineUnity;
using YoukiaCore;
using System.Collections.Generic;
using System;
using YoukiaUnity;
using YoukiaUnity.UGUI;

/// <summary>
/// A lazily created singleton. All level lists are built once in the constructor and then changed
/// in place by the server-parsing and reset methods.
/// </summary>
public class LevelModel : ModelBase
{
	/// <summary>
	/// The first read runs the constructor, which reads ConfigManager, PlayerPrefsManager and
	/// Main.Inst, so those must be ready before any code touches Instance.
	/// </summary>
	public static LevelModel Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new LevelModel();
			}
			return _instance;
		}
	}

	private static LevelModel _instance;

	public LevelDifficultyType CurrentDiffcultyType
	{
		get { return m_currentDiffcultyType; }
		// Assigning the value it already holds does nothing. Only a real change dispatches
		// FB_LevelDifChange.
		set
		{
			if (m_currentDiffcultyType != value)
			{
				m_currentDiffcultyType = value;
				YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(eName.FB_LevelDifChange);
			}
		}
	}

	/// <summary>
	/// The three Record fields hold one remembered level per track and are reached only through
	/// GetRecordLevelItemData and SetRecordLevelItemData.
	/// </summary>
	LevelDifficultyType m_currentDiffcultyType;
	LevelItemData m_RecordNormalLevelItemData;
	LevelItemData m_RecordDifficultyLevelItemData;
	LevelItemData m_RecordpurgatoryLevelItemData;

	/// <summary>
	/// Finds the first entry of the current track that belongs to CurrentChapter and is Open, then
	/// returns the entry just before it in list order, which may lie in an earlier chapter. It
	/// returns null if that entry is at index 0 or no such entry exists. For example, with [A, B,
	/// C] and C open in the current chapter, the result is B.
	/// </summary>
	public LevelItemData BeforeDestinationItemData
	{
		get
		{
			LevelItemData destinationData = null;
			List<LevelItemData> destinationList = LevelDic[CurrentDiffcultyType];
			for (int i = 0, max = destinationList.Count; i < max; i++)
			{
				if (destinationList[i].config.chapterId == CurrentChapter.id && destinationList[i].state == LevelState.Open)
				{
					if (i <= 0)
					{
						break;
					}
					destinationData = destinationList[i - 1];
					break;
				}
			}
			return destinationData;
		}
	}
	/// <summary>
	/// Level id left out of the Normal list when the constructor builds LevelDic, so lookups in
	/// LevelDic never find it.
	/// </summary>
	public const long GuidLevelSid = 610000L;
	//锁定
	bool m_lock = false;
	public bool IsFromDropMode = false;
	/// <summary>
	/// Index into the purgatory list, chosen by RandomNum and read by RandomChaperSid. It is 0
	/// until RandomNum runs.
	/// </summary>
	int RandomNumPoint = 0;
	public int curusetime =0;
	public int indexPoint =0;
	public int CurrentLevelFormationIndex=0;
	/// <summary>
	/// Seeds YKRandom with the current day of the year and reduces randomInt() modulo the purgatory
	/// count. An empty purgatory list makes the % throw DivideByZeroException.
	/// </summary>
	public void RandomNum()
	{
		int days = TimeKit.GetNowDateTime().DayOfYear;
		List<LevelItemData> GroupList = LevelDic[LevelDifficultyType.purgatory];
		int mountnum = GroupList.Count;
		YKRandom r = new YKRandom(days);
		RandomNumPoint = r.randomInt() % (mountnum);

		RandomChaperSid();
	}
	/// <summary>
	/// Returns every purgatory entry that shares a chapter with the entry at RandomNumPoint, in
	/// list order. For example, with [a(c1), b(c1), c(c2)] and point 0, the result is [a, b].
	/// </summary>
	public List<LevelItemData> RandomChaperSid()
	{
		LevelItemData destinationData = null;
		List<LevelItemData> destinationList = LevelDic[LevelDifficultyType.purgatory];
		destinationData = destinationList[RandomNumPoint];
		List<LevelItemData> Chapter_lg = new List<LevelItemData>();
		for (int i = 0; i < destinationList.Count; i++)
		{
			if (destinationList[i].config.chapterId == destinationData.config.chapterId)
			{
				Chapter_lg.Add(destinationList[i]);
			}
		}
		return Chapter_lg;
	}
	/// <summary>
	/// Reads GlobalConfig entry 64 and parses its text as an int. int.Parse throws FormatException
	/// if the text is not a whole number.
	/// </summary>
	public int alltime()
	{
		string golalnum = ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(64).value;
		return int.Parse(golalnum);
	}
	/// <summary>
	/// Picks one of the five CheckPointId arrays by a 1-based index. Any index outside 1..5 returns
	/// null. WillChellengeHeroData passes GetTZDiffcultIndex() + 1 here.
	/// </summary>
	public int[] GetWillChallengeConfig(long chapetersid, int index)
	{
		WillChallengeConfig config = ConfigManager.Instance.GetConfigFromDic<WillChallengeConfig>(chapetersid);
		int[] indexlist = null;
		switch (index)
		{
			case 1:
				indexlist = config.CheckPointId1;
				break;
			case 2:
				indexlist = config.CheckPointId2;
				break;
			case 3:
				indexlist = config.CheckPointId3;
				break;
			case 4:
				indexlist = config.CheckPointId4;
				break;
			case 5:
				indexlist = config.CheckPointId5;
				break;
		}
		return indexlist;
	}
	/// <summary>
	/// Same 1-based selection as GetWillChallengeConfig, but over the Award1..Award5 arrays. An
	/// index outside 1..5 gives null.
	/// </summary>
	public int[] GetWillChallengeAwardConfig(long chapetersid, int index)
	{
		WillChallengeConfig config = ConfigManager.Instance.GetConfigFromDic<WillChallengeConfig>(chapetersid);
		int[] indexlist = null;
		switch (index)
		{
			case 1:
				indexlist = config.Award1;
				break;
			case 2:
				indexlist = config.Award2;
				break;
			case 3:
				indexlist = config.Award3;
				break;
			case 4:
				indexlist = config.Award4;
				break;
			case 5:
				indexlist = config.Award5;
				break;
		}
		return indexlist;
	}
	/// <summary>
	/// Returns the first Open entry of the current track. It returns null when Difficulty or
	/// purgatory fails IsAbleToFight.
	/// </summary>
	public LevelItemData DestinationItemData
	{
		get
		{
			LevelItemData destinationData = null;
			List<LevelItemData> destinationList = LevelDic[CurrentDiffcultyType];
			//如果是困难位置
			if (CurrentDiffcultyType == LevelDifficultyType.Difficulty && !IsAbleToFight(CurrentDiffcultyType))
			{
				return destinationData;
			}
			//如果是地狱
			if (CurrentDiffcultyType == LevelDifficultyType.purgatory && !IsAbleToFight(CurrentDiffcultyType))
			{
				return destinationData;
			}
			// Purgatory looks only at its first five entries, so that list needs at least five
			// items or the indexing throws.
			int count = destinationList.Count;
			if (CurrentDiffcultyType == LevelDifficultyType.purgatory)
			{
				count = 5;
			}
			for (int i = 0; i < count; i++)
			{
				if (destinationList[i].state == LevelState.Open)
				{
					destinationData = destinationList[i];
					break;
				}
			}
			// If nothing is Open, purgatory falls back to index 4 and the other tracks fall back
			// to their last entry. For example, in a 30-entry Normal list with no Open entry, the
			// result is entry 29. An empty non-purgatory list makes count - 1 equal -1 and throws.
			if (destinationData == null)
			{
				if (CurrentDiffcultyType == LevelDifficultyType.purgatory)
				{
					destinationData = destinationList[4];
				}
				else
				{
					destinationData = destinationList[count - 1];
				}

			}

			return destinationData;
		}
	}

	/// <summary>
	/// Set by OnShowLevelPage and OnShowLevelDetailWindow when a level id is found.
	/// GetTZDiffcultIndex and WillChellengeHeroData dereference it, so it must be set before either
	/// of them is called.
	/// </summary>
	public LevelItemData CurrentLevelItemData
	{
		get
		{
			return m_currentLevelItemData;
		}
		set
		{
			m_currentLevelItemData = value;
		}
	}

	public ChapterConfig CurrentChapter
	{
		get
		{
			return m_currentChapter;
		}
		set
		{
			m_currentChapter = value;
		}
	}
	/// <summary>
	/// Both neighbour lookups dereference m_currentChapter, so CurrentChapter must be set first.
	/// Each returns whatever ConfigManager gives for lastCId or nextCId.
	/// </summary>
	public ChapterConfig LastChapter
	{
		get
		{
			return ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(m_currentChapter.lastCId);
		}
	}
	public ChapterConfig NextChapter
	{
		get
		{
			return ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(m_currentChapter.nextCId);
		}
	}

	/// <summary>
	/// LevelDic holds every qualifying configured level per track, in config order, and gets
	/// exactly three keys from the constructor. PassedLevelDic holds only the levels reported by
	/// the server or added by GameOverPassed, stored as separate LevelItemData objects.
	/// </summary>
	public Dictionary<LevelDifficultyType, List<LevelItemData>> LevelDic = new Dictionary<LevelDifficultyType, List<LevelItemData>>();
	public Dictionary<LevelDifficultyType, List<LevelItemData>> PassedLevelDic = new Dictionary<LevelDifficultyType, List<LevelItemData>>();

	LevelItemData m_currentLevelItemData = null;

	/// <summary>
	/// Starts as the chapter stored for the Normal track. The show-window methods and the
	/// CurrentChapter setter replace it.
	/// </summary>
	ChapterConfig m_currentChapter = null;

	//奖励领取情况
	public Dictionary<long, List<int>> StarAwardDic = new Dictionary<long, List<int>>();


	//首先删除不相干的Level该做的
	public void GetInfoFromServer(ErlArray _msg)
	{
		// Clearing first means each message replaces the whole passed set. Element 1 of the
		// message carries [key, value] status pairs, and element 0 carries the level records.
		this.PassedLevelDic.Clear();
		ErlArray _status = _msg.Value[1] as ErlArray;
		for (int j = 0; j < _status.Value.Length; j++)
		{
			ErlArray status = (ErlArray)_status.Value[j];
			// Only the pair keyed "2" is used, and a later duplicate overwrites an earlier one.
			if (status.Value[0].getValueString() == "2")
			{
				curusetime = int.Parse(status.Value[1].getValueString());
			}
		}
		ErlArray lst = _msg.Value[0] as ErlArray;
		for (int i = 0; i < lst.Value.Length; i++)
		{
			ErlArray KvPlayerInfo = lst.Value[i] as ErlArray;
			int index = 0;
			LevelItemData _data = new LevelItemData();
			// Each record reads [0] level id, [2] AllFightTimes, [3] resetTimes and [4]
			// GotStarCount. Ids with no LevelConfig are skipped before any count is parsed.
			LevelConfig config = ConfigManager.Instance.GetConfigFromDic<LevelConfig>(long.Parse(KvPlayerInfo.Value[index++].getValueString()));
			if (config == null) continue;
			_data.config = config;
			// Field 1 of the record is skipped without being read.
			index++;
			_data.AllFightTimes = int.Parse(KvPlayerInfo.Value[index++].getValueString());
			_data.resetTimes = int.Parse(KvPlayerInfo.Value[index++].getValueString());
			
			_data.GotStarCount = int.Parse(KvPlayerInfo.Value[index++].getValueString());
			ChapterConfig chapterConf = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(_data.config.chapterId);
			// A style that matches none of the three codes leaves the type as end. Such a level is
			// still stored in PassedLevelDic under end, but it never matches in LevelDic because
			// that dictionary has only the three track keys. A missing ChapterConfig throws on the
			// style read.
			LevelDifficultyType type = LevelDifficultyType.end;
			if (chapterConf.style.Equals("PT"))
			{
				type = LevelDifficultyType.Normal;
			}
			else if (chapterConf.style.Equals("JY"))
			{
				type = LevelDifficultyType.Difficulty;
			}
			else if (chapterConf.style.Equals("TZ"))
			{
				type = LevelDifficultyType.purgatory;
			}
			//挑战次数#挑战次数#创建时间#星级）
			if (!Instance.PassedLevelDic.ContainsKey(type))
			{
				Instance.PassedLevelDic.Add(type, new List<LevelItemData>());
			}
			Instance.PassedLevelDic[type].Add(_data);

			//覆盖数据
			if (Instance.LevelDic.ContainsKey(type))
			{
				// Copies the server counts onto the LevelDic entry with the same id, so the
				// LevelDic objects carry live counts while PassedLevelDic keeps its own copies.
				if (Instance.LevelDic[type].Exists((v) => v.config.id.Equals(_data.config.id)))
				{
					LevelItemData DateInlevelDic = Instance.LevelDic[type].Find((v) => v.config.id.Equals(_data.config.id));
					
					DateInlevelDic.AllFightTimes = _data.AllFightTimes;
					DateInlevelDic.resetTimes = _data.resetTimes;
					
					DateInlevelDic.GotStarCount = _data.GotStarCount;

				}
			}
		}
	}
	/// <summary>
	/// Open only while neither the BlackMarket nor the Treasury building reports locked.
	/// </summary>
	public bool CheckPurgatoryLevelIsOpen()
	{
		if (BuildingManager.Inst.IsLock(BuildingSID.BlackMarket) || BuildingManager.Inst.IsLock(BuildingSID.Treasury))
		{
			return false;
		}
		else
		{
			return true;
		}
	}

	/// <summary>
	/// Shows the marker when purgatory is open and the day count since server open is greater than
	/// the day last stored as watched.
	/// </summary>
	public bool CheckShowPurgatoryLevelRedPoint()
	{
		if (!CheckPurgatoryLevelIsOpen())
		{
			return false;
		}
		//是否已经查看过了
		int day = CommonModel.Inst.GetOpenServerPassDay();
		int preday = PlayerPrefsManager.Instance.GetPurgatoryWatchDay();
		if (day > preday)
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// Forwards to LevelNet. The optional callback is passed through unchanged.
	/// </summary>
	public void GetWillHeroInfo(CallBack call = null)
	{
		GameNetBase.getNet<LevelNet>().GetWillChallengeInfo(call);
	}

	/// <summary>
	/// Each element is [chapterId, [claimed tier indices]]. Because the dictionary is cleared first
	/// and then filled with Add, a chapter id repeated within one message throws ArgumentException.
	/// CheckStarAwardCanGet reads any listed index as already claimed.
	/// </summary>
	public void PraseStarAwardInfo(ErlArray _msg)
	{
		StarAwardDic.Clear();
		for (int i = 0; i < _msg.Value.Length; i++)
		{
			ErlArray ar = _msg.Value[i] as ErlArray;
			long chapterId = long.Parse(ar.Value[0].getValueString());
			ErlArray awardInfo = ar.Value[1] as ErlArray;
			List<int> starList = new List<int>();
			for (int j = 0; j < awardInfo.Value.Length; j++)
			{
				starList.Add(int.Parse(awardInfo.Value[j].getValueString()));
			}
			Instance.StarAwardDic.Add(chapterId, starList);
		}
	}

	//是否能进行关卡,判断困难模式和炼狱模式
	public bool IsAbleToFight(LevelDifficultyType type)
	{
		// Value 0 is always fightable. Difficulty counts the Normal entries before the first Open
		// one and needs at least 5. For example, a first Open entry at index 7 gives true and one
		// at index 3 gives false, while no Open entry at all counts the whole list. Purgatory
		// defers to the building check, and every other type gives false.
		bool _result = false;
		//正常关卡肯定可以打

		if ((int)type == 0)
		{
			_result = true;
		}
		//如果是困难，打到正常的和困难的第五章
		else if (type == LevelDifficultyType.Difficulty)
		{
			List<LevelItemData> destinationList = LevelDic[LevelDifficultyType.Normal];
			int count = destinationList.Count;
			int number = 0;
			for (int i = 0; i < count; i++)
			{
				if (destinationList[i].state == LevelState.Open)
				{
					break;
				}
				number++;
			}
			_result = number >= 5;
		}
		else if (type == LevelDifficultyType.purgatory)
		{
			_result = CheckPurgatoryLevelIsOpen();
		}

		return _result;
	}

	public LevelModel()
	{
		// An empty or unknown stored Normal chapter id is replaced with 520100, so
		// OnGetCurrentChapterId can later parse it.
		string roleName = PlayerPrefsManager.Instance.GetNormalLevel();
		if (roleName.Equals(string.Empty))
		{
			PlayerPrefsManager.Instance.SetNormalLevel(520100.ToString());
		}
		else
		{
			int chapterId = GameUtils.Str2Int(roleName);
			ChapterConfig chapterConfig = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(chapterId);
			if (chapterConfig == null)
			{
				PlayerPrefsManager.Instance.SetNormalLevel(520100.ToString());
			}
		}

		string eliteRole = PlayerPrefsManager.Instance.GetEliteLevel();
		if (eliteRole.Equals(string.Empty))
		{
			PlayerPrefsManager.Instance.SetEliteLevel(540100.ToString());
		}
		else
		{
			int chapterId = GameUtils.Str2Int(eliteRole);
			ChapterConfig chapterConfig = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(chapterId);
			if (chapterConfig == null)
			{
				PlayerPrefsManager.Instance.SetEliteLevel(540100.ToString());
			}
		}

		string purgatoryRole = PlayerPrefsManager.Instance.GetEliteLevel();
		if (purgatoryRole.Equals(string.Empty))
		{
			PlayerPrefsManager.Instance.SetEliteLevel(530100.ToString());
		}
		else
		{
			int chapterId = GameUtils.Str2Int(purgatoryRole);
			ChapterConfig chapterConfig = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(chapterId);
			if (chapterConfig == null)
			{
				PlayerPrefsManager.Instance.SetEliteLevel(530100.ToString());
			}
		}

		////// get show chapter//////
		CurrentDiffcultyType = LevelDifficultyType.Normal;
		// Only PVE levels whose chapter exists and has a non-empty style are kept. Order follows
		// the ConfigManager array, which the first/last and index-based lookups rely on.
		List<LevelItemData> normalList = new List<LevelItemData>();
		List<LevelItemData> ElitList = new List<LevelItemData>();
		List<LevelItemData> purgatorylist = new List<LevelItemData>();
		LevelConfig[] levelConfig = ConfigManager.Instance.GetConfigDic<LevelConfig>();
		for (int i = 0; i < levelConfig.Length; i++)
		{
			LevelItemData _data = new LevelItemData(levelConfig[i]);
			if (levelConfig[i].type == eSceneType.PVE)
			{
				ChapterConfig config = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(_data.config.chapterId);
				if (config != null && !string.IsNullOrEmpty(config.style))
				{
					if (config.style.Equals("PT"))
					{
						if (_data.config.id != GuidLevelSid)
						{
							normalList.Add(_data);
						}
					}
					else if (config.style.Equals("JY"))
					{
						ElitList.Add(_data);
					}
					else if (config.style.Equals("TZ"))
					{
						purgatorylist.Add(_data);
					}
				}
			}
		}

		// Each key is added once per instance. A second Add of the same key would throw, which is
		// why the lists are built only in the constructor.
		LevelDic.Add(LevelDifficultyType.Normal, normalList);
		LevelDic.Add(LevelDifficultyType.Difficulty, ElitList);
		LevelDic.Add(LevelDifficultyType.purgatory, purgatorylist);
		// CurrentDiffcultyType was just set to Normal, so the starting chapter comes from the
		// stored Normal chapter id.
		m_currentChapter = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(OnGetCurrentChapterId(CurrentDiffcultyType));
		////// get show chapter//////

		//注册跨天事件
		Main.Inst.GlobalEvent.AddEvent(eName.OnAcrossDay, ResetLevelFightTime);
	}
	/// <summary>
	/// Removes the day-crossing handler registered in the constructor and clears _instance, so the
	/// next Instance read builds a fresh model with new lists.
	/// </summary>
	public override void Dispose()
	{
		base.Dispose();
		//注销跨天事件
		Main.Inst.GlobalEvent.RemoveEvent(eName.OnAcrossDay, ResetLevelFightTime);
		_instance = null;
	}
	/// <summary>
	/// Only "PT" and "JY" chapters are persisted. A "TZ" chapter writes nothing.
	/// </summary>
	public void OnRecordCurrentChapterIdForLocal(ChapterConfig config)
	{

		long chapterId = config.id;
		if (config.style == "PT")
		{
			PlayerPrefsManager.Instance.SetNormalLevel(chapterId.ToString());
		}
		else if (config.style == "JY")
		{
			PlayerPrefsManager.Instance.SetEliteLevel(chapterId.ToString());
		}
	}
	/// <summary>
	/// Returns the stored chapter id for a track, or a fixed default when the stored text is empty.
	/// long.Parse throws FormatException on non-numeric stored text.
	/// </summary>
	public long OnGetCurrentChapterId(LevelDifficultyType type)
	{
		string roleName = "";
		//每次进到大地图默认剧情难度，并且保存本地信息
		if ((int)type == 0)
		{
			roleName = PlayerPrefsManager.Instance.GetNormalLevel();
			if (string.IsNullOrEmpty(roleName))
			{
				return 520100;
			}
		}
		//战役难度
		else if (type == LevelDifficultyType.Difficulty)
		{
			roleName = PlayerPrefsManager.Instance.GetEliteLevel();
			if (string.IsNullOrEmpty(roleName))
			{
				return 530100;
			}
		}
		else if (type == LevelDifficultyType.purgatory)
		{
			roleName = PlayerPrefsManager.Instance.GetPurgatoryLevel();
			if (string.IsNullOrEmpty(roleName))
			{
				return 530100;
			}
		}

		return long.Parse(roleName);
	}
	/// <summary>
	/// Compares against the chapter of the first list entry, so an empty list throws.
	/// </summary>
	public bool IsTheFirstChapter(long chapterId, LevelDifficultyType type)
	{
		bool _is = false;
		List<LevelItemData> destinationList = LevelDic[type];
		_is = chapterId == destinationList[0].config.chapterId;
		return _is;
	}
	/// <summary>
	/// Compares against the chapter of the last list entry, so an empty list throws.
	/// </summary>
	public bool IsTheLastChapter(long chapterId, LevelDifficultyType type)
	{
		bool _is = false;
		List<LevelItemData> destinationList = LevelDic[type];
		_is = chapterId == destinationList[destinationList.Count - 1].config.chapterId;
		return _is;
	}
	/// <summary>
	/// Compares chapter ids numerically against the current destination. For example, a destination
	/// in chapter 12 marks chapters 1..12 as active. A null destination gives false.
	/// </summary>
	public bool IsThisChapterActived(long chapterId)
	{
		bool _is = false;
		LevelItemData destination = DestinationItemData;
		if (destination != null && destination.config.chapterId >= chapterId)
		{
			_is = true;
		}
		return _is;
	}
	/// <summary>
	/// Requires a known level, a player level at or above openLevel, and a passed previous level. A
	/// lastId of 0 counts as passed through OnHasPassed.
	/// </summary>
	public bool OnIsOpen(long id)
	{
		LevelConfig levelconfig = ConfigManager.Instance.GetConfigFromDic<LevelConfig>(id);
		if (levelconfig != null)
		{
			if (PlayerModel.Inst.Lv >= levelconfig.openLevel)
			{
				if (OnHasPassed(levelconfig.lastId))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// True when every configured level of the chapter appears in the passed list of its track.
	/// With the track key present but no configured levels, the loop is skipped and the result is
	/// true.
	/// </summary>
	public bool HasPassedChapterBy(long _ChapterID)
	{
		ChapterConfig chapterConfig = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(_ChapterID);
		LevelDifficultyType type = LevelDifficultyType.end;
		if (chapterConfig.style.Equals("PT"))
		{
			type = LevelDifficultyType.Normal;
		}
		else if (chapterConfig.style.Equals("JY"))
		{
			type = LevelDifficultyType.Difficulty;
		}
		else if (chapterConfig.style.Equals("TZ"))
		{
			type = LevelDifficultyType.purgatory;
		}

		if (!PassedLevelDic.ContainsKey(type))
		{
			return false;
		}

		List<LevelItemData> _FilterLevelItemeData = PassedLevelDic[type];
		List<LevelConfig> _CheckLevelItemData = GetChapterContainLevelItemBy(_ChapterID);

		for (int i = 0; i < _CheckLevelItemData.Count; i++)
		{
			if (!IsInThisLevelItemData(_CheckLevelItemData[i].id, _FilterLevelItemeData))
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Linear search by level id. An empty list gives false.
	/// </summary>
	bool IsInThisLevelItemData(long _CheckLevelID, List<LevelItemData> _FilterLevelItemData)
	{
		for (int i = 0; i < _FilterLevelItemData.Count; i++)
		{
			if (_FilterLevelItemData[i].config.id == _CheckLevelID)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Scans the full LevelConfig array on every call and keeps config order.
	/// </summary>
	List<LevelConfig> GetChapterContainLevelItemBy(long _ChapterID)
	{
		List<LevelConfig> _Arrays = new List<LevelConfig>();
		LevelConfig[] LevelItemAllConfig = ConfigManager.Instance.GetConfigDic<LevelConfig>();
		for (int i = 0; i < LevelItemAllConfig.Length; i++)
		{
			if (LevelItemAllConfig[i].chapterId == _ChapterID)
			{
				_Arrays.Add(LevelItemAllConfig[i]);
			}
		}
		return _Arrays;
	}
	/// <summary>
	/// Level id 0 always counts as passed. Otherwise every track in PassedLevelDic is searched.
	/// </summary>
	public bool OnHasPassed(long levelId)
	{
		if (levelId.Equals(0))
		{
			return true;
		}
		if (PassedLevelDic.Count.Equals(0))
		{
			return false;
		}
		foreach (List<LevelItemData> lis in PassedLevelDic.Values)
		{
			for (int i = 0; i < lis.Count; i++)
			{
				if (lis[i].config.id.Equals(levelId))
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Stores the result under CurrentDiffcultyType, not under the level's own track. An existing
	/// entry only has its star count raised, never lowered, and its fight counts and the LevelDic
	/// entry are left unchanged.
	/// </summary>
	public void GameOverPassed(LevelItemData data)
	{
		//当最大值大于现在有星
		if (PassedLevelDic.ContainsKey(CurrentDiffcultyType))
		{
			if (PassedLevelDic[CurrentDiffcultyType].Exists((v) => v.config.id.Equals(data.config.id)))
			{
				LevelItemData DateInlevelDic = PassedLevelDic[CurrentDiffcultyType].Find((v) => v.config.id.Equals(data.config.id));
				if (data.GotStarCount > DateInlevelDic.GotStarCount)
				{
					DateInlevelDic.GotStarCount = data.GotStarCount;
				}
			}
			else
			{
				PassedLevelDic[CurrentDiffcultyType].Add(data);
			}
		}
		else
		{
			PassedLevelDic.Add(CurrentDiffcultyType, new List<LevelItemData>());
			PassedLevelDic[CurrentDiffcultyType].Add(data);
		}
	}

	/// <summary>
	/// Dereferences the config directly, so an unknown chapter id throws.
	/// </summary>
	public int OnChapterNeedStarCount(long chapterId)
	{
		ChapterConfig c = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(chapterId);
		return c.needStarCount;
	}

	/// <summary>
	/// 计算章节当前获得星星数量
	/// </summary>
	/// <param name="chapterId"></param>
	public int OnGetCurrentChapterStarCount(long chapterId)
	{
		// Sums GotStarCount over the passed levels of that chapter within its track. A track with
		// no passed data gives 0.
		ChapterConfig idConfig = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(chapterId);
		LevelDifficultyType type = LevelDifficultyType.end;
		if (idConfig.style.Equals("PT"))
		{
			type = LevelDifficultyType.Normal;
		}
		else if (idConfig.style.Equals("JY"))
		{
			type = LevelDifficultyType.Difficulty;
		}
		else if (idConfig.style.Equals("TZ"))
		{
			type = LevelDifficultyType.purgatory;
		}

		int star = 0;
		if (!PassedLevelDic.ContainsKey(type))
		{
			return star;
		}
		List<LevelItemData> lis = PassedLevelDic[type];
		for (int i = 0; i < lis.Count; i++)
		{
			if (lis[i].config.chapterId.Equals(chapterId))
			{
				star += lis[i].GotStarCount;
			}
		}
		return star;
	}

	/// <summary>
	/// 计算章节进度 0~100
	/// </summary>
	/// <returns>The chapter progress.</returns>
	/// <param name="chapterId">Chapter identifier.</param>
	public int OnChapterProgress(long chapterId)
	{
		// Six stars map to 33 and nine to 66 regardless of the requirement. Other totals use star
		// / needStarCount * 100, truncated: for example, 12 of 18 gives 66.
		if (PassedLevelDic.Count.Equals(0))
		{
			return 0;
		}
		float pregress = 0;
		int star = OnGetCurrentChapterStarCount(chapterId);
		if (6 == star)
		{
			pregress = 100f / 3.0f;
		}
		else if (9 == star)
		{
			pregress = 100f / 3.0f * 2;
		}
		else
		{
			pregress = star / (float)OnChapterNeedStarCount(chapterId) * 100f;
		}
		return (int)pregress;
	}
	/// <summary>
	/// Filters the given track's list by chapter and keeps list order.
	/// </summary>
	public List<LevelItemData> OnGetLevelesByChapter(LevelDifficultyType type, long chapterId)
	{
		List<LevelItemData> ls = new List<LevelItemData>();
		List<LevelItemData> levelzu = LevelDic[type];
		for (int i = 0; i < levelzu.Count; i++)
		{
			if (levelzu[i].config.chapterId.Equals(chapterId))
			{
				ls.Add(levelzu[i]);
			}
		}
		return ls;
	}
	/// <summary>
	/// Searches only the current track. It returns null when that track has no passed data or the
	/// id is absent.
	/// </summary>
	public LevelItemData OnGetLevelItemDataInPassedDic(long levelId)
	{
		if (!PassedLevelDic.ContainsKey(CurrentDiffcultyType))
		{
			return null;
		}
		List<LevelItemData> originalData = PassedLevelDic[CurrentDiffcultyType];
		for (int i = 0; i < originalData.Count; i++)
		{
			if (originalData[i].config.id.Equals(levelId))
			{
				return originalData[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Derives the track from the level's chapter style. It returns null for levels not in
	/// LevelDic, such as GuidLevelSid. An unknown level id throws in GetLevelDiffcultByLevelId.
	/// </summary>
	public LevelItemData GetLevelItemData(long levelId)
	{
		LevelConfig levelConfig = ConfigManager.Instance.GetConfigFromDic<LevelConfig>(levelId);
		LevelDifficultyType type = GetLevelDiffcultByLevelId(levelConfig);
		List<LevelItemData> originalData = LevelDic[type];
		for (int i = 0; i < originalData.Count; i++)
		{
			if (originalData[i].config.id.Equals(levelId))
			{
				return originalData[i];
			}
		}
		return null;
	}
	/// <summary>
	/// Copied from the showDetailWindow argument when OnShowLevelPage gets an id, and reset to
	/// false by OnShowLevelDetailWindow.
	/// </summary>
	public bool ShowDetailWindow = false;
	/// <summary>
	/// An id of -1 opens the window with the current state untouched. Otherwise the chapter is set
	/// first, then the track, whose setter may dispatch FB_LevelDifChange, and the current level is
	/// replaced only if the id is found in that track.
	/// </summary>
	public void OnShowLevelPage(long id = -1, bool showDetailWindow = false, string jumpName = "LevelView")
	{
		if (id != -1)
		{
			//ShowLevelPage的时候赋值
			ShowDetailWindow = showDetailWindow;
			LevelConfig levelConfig = ConfigManager.Instance.GetConfigFromDic<LevelConfig>(id);
			ChapterConfig config = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(levelConfig.chapterId);
			// An unmatched style falls back to Normal here, unlike GetInfoFromServer, which uses
			// end.
			LevelDifficultyType type = LevelDifficultyType.Normal;
			if (config.style.Equals("PT"))
			{
				type = LevelDifficultyType.Normal;
			}
			else if (config.style.Equals("JY"))
			{
				type = LevelDifficultyType.Difficulty;
			}
			else if (config.style.Equals("TZ"))
			{
				type = LevelDifficultyType.purgatory;
			}
			m_currentChapter = config;
			CurrentDiffcultyType = type;
			List<LevelItemData> originalData = LevelDic[CurrentDiffcultyType];
			int count = originalData.Count;
			for (int i = 0; i < count; i++)
			{
				if (originalData[i].config.id.Equals(id))
				{
					m_currentLevelItemData = originalData[i];
					break;
				}
			}
		}
		ShowWindowManager.Instance.OpenUI(jumpName);
	}
	public bool texttttttt;
	public void OnShowLevelDetailWindow(long id = -1, bool bOnlyShowOneBtn = false)
	{
		// With id -1 the type stays Normal, so the purgatory view is chosen only when an id from a
		// "TZ" chapter is passed.
		LevelDifficultyType type = LevelDifficultyType.Normal;
		if (id != -1)
		{
			LevelConfig levelConfig = ConfigManager.Instance.GetConfigFromDic<LevelConfig>(id);
			ChapterConfig config = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(levelConfig.chapterId);
			type = LevelDifficultyType.Normal;
			if (config.style.Equals("PT"))
			{
				type = LevelDifficultyType.Normal;
			}
			else if (config.style.Equals("JY"))
			{
				type = LevelDifficultyType.Difficulty;
			}
			else if (config.style.Equals("TZ"))
			{
				type = LevelDifficultyType.purgatory;
			}
			m_currentChapter = config;
			CurrentDiffcultyType = type;
			List<LevelItemData> originalData = LevelDic[CurrentDiffcultyType];
			int count = originalData.Count;
			for (int i = 0; i < count; i++)
			{
				if (originalData[i].config.id.Equals(id))
				{
					m_currentLevelItemData = originalData[i];
					break;
				}
			}
		}
		Instance.ShowDetailWindow = false;
		//添加锁定
		m_lock = true;

		// The callback given to GotoUI clears m_lock again once the window call completes it.
		YoukiaCore.CallBack cb = () =>
		{
			//解锁
			m_lock = false;
		};

		//打开地狱模式界面
		if (type == LevelDifficultyType.purgatory)
		{
			ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.LevelDetailHeroView);
			// The purgatory view receives the position within the chapter and the challenge hero
			// for the current level.
			ShowWindowManager.Instance.GotoUI(Def.eWindowType.LevelDetailHeroView, false, null, cb, GetTZDiffcultIndex(), WillChellengeHeroData(), bOnlyShowOneBtn);
		}
		else
		{
			// When the detail window is already open, LevelDetailUpdate is dispatched before
			// GotoUI so the open window can refresh.
			if (ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.LevelDetailWindow))
			{
				YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.LevelDetailUpdate);
			}
			ShowWindowManager.Instance.GotoUI(Def.eWindowType.LevelDetailWindow, false, null, cb, bOnlyShowOneBtn);
		}
	}
	/// <summary>
	/// Returns the position of the current level among the purgatory entries of its chapter, or 0
	/// if it is not found. For example, with chapter entries [p, q, r] and r current, the result is
	/// 2.
	/// </summary>
	public int GetTZDiffcultIndex()
	{
		int index = 0;
		List<LevelItemData> Day_DifNum = new List<LevelItemData>();
		for (int i = 0; i < LevelDic[LevelDifficultyType.purgatory].Count; i++)
		{
			if (m_currentLevelItemData.config.chapterId == LevelDic[LevelDifficultyType.purgatory][i].config.chapterId)
			{
				Day_DifNum.Add(LevelDic[LevelDifficultyType.purgatory][i]);
			}
		}
		for (int j = 0; j < Day_DifNum.Count; j++)
		{
			if (m_currentLevelItemData.config.id == Day_DifNum[j].config.id)
			{
				index = j;
				break;
			}
		}
		return index;
	}
	public RoleData WillChellengeHeroData()
	{
		// The 1-based check-point list for the current position is indexed by the level's own
		// indexPoint to get the hero id. A null list or an index beyond its end throws.
		int[] herolist = GetWillChallengeConfig(m_currentLevelItemData.config.chapterId, GetTZDiffcultIndex() + 1);
		return new RoleData(herolist[m_currentLevelItemData.indexPoint]);
	}
	/// <summary>
	/// An unmatched style returns Normal. A missing chapter throws on the style read.
	/// </summary>
	public LevelDifficultyType GetDifficultType(long chapterId)
	{
		ChapterConfig chapterConfig = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(chapterId);
		if (chapterConfig.style.Equals("PT"))
		{
			return LevelDifficultyType.Normal;
		}
		else if (chapterConfig.style.Equals("JY"))
		{
			return LevelDifficultyType.Difficulty;
		}
		else if (chapterConfig.style.Equals("TZ"))
		{
			return LevelDifficultyType.purgatory;
		}
		return LevelDifficultyType.Normal;
	}

	/// <summary>
	/// Collects distinct chapter ids from the passed list, in first-seen order. A track without
	/// data gives an empty list.
	/// </summary>
	public List<long> GetPassChapterListByDifficultType(LevelDifficultyType type)
	{
		List<long> chapterList = new List<long>();
		if (!PassedLevelDic.ContainsKey(type))
		{
			return chapterList;
		}
		List<LevelItemData> passLevelItemData = PassedLevelDic[type];
		if (passLevelItemData != null)
		{
			for (int i = 0; i < passLevelItemData.Count; i++)
			{
				long chapterId = passLevelItemData[i].config.chapterId;

				if (!chapterList.Contains(chapterId))
				{
					chapterList.Add(chapterId);
				}
			}
		}
		return chapterList;
	}

	/// <summary>
	/// True as soon as any passed chapter of the track has a tier that can be claimed.
	/// </summary>
	public bool CheckHasAwardCanGet(LevelDifficultyType type)
	{
		List<long> chapterLis = GetPassChapterListByDifficultType(type);
		for (int i = 0; i < chapterLis.Count; i++)
		{
			long chapterId = chapterLis[i];
			if (type == GetDifficultType(chapterId))
			{
				if (CheckChapterAwardEnableGet(chapterId))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Checks only passed chapters whose id is numerically lower than the given chapter.
	/// </summary>
	public bool CheckHasAwardCanGetBeforeTheChapter(long chapterId)
	{
		LevelDifficultyType type = GetDifficultType(chapterId);
		List<long> chapterLis = GetPassChapterListByDifficultType(type);
		for (int i = 0; i < chapterLis.Count; i++)
		{
			long id = chapterLis[i];
			if (type == GetDifficultType(chapterId) && id < chapterId)
			{
				if (CheckChapterAwardEnableGet(id))
				{
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Checks only passed chapters whose id is numerically higher than the given chapter.
	/// </summary>
	public bool CheckHasAwardCanGetAfterTheChapter(long chapterId)
	{
		LevelDifficultyType type = GetDifficultType(chapterId);
		List<long> chapterLis = GetPassChapterListByDifficultType(type);
		for (int i = 0; i < chapterLis.Count; i++)
		{
			long id = chapterLis[i];
			if (type == GetDifficultType(chapterId) && id > chapterId)
			{
				if (CheckChapterAwardEnableGet(id))
				{
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// The index is 1-based. A tier already listed in StarAwardDic is refused, and otherwise the
	/// chapter's star total must reach StarCountArray[index - 1].
	/// </summary>
	public bool CheckStarAwardCanGet(long chapterId, int index)
	{

		if (StarAwardDic.ContainsKey(chapterId) && StarAwardDic[chapterId].Contains(index))
		{
			return false;
		}

		int star = OnGetCurrentChapterStarCount(chapterId);
		ChapterConfig chapterConfig = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(chapterId);
		if (star >= chapterConfig.StarCountArray[index - 1])
		{
			return true;
		}

		return false;

	}
	/// <summary>
	/// With fewer than three tiers claimed, each tier is tested through CheckStarAwardCanGet. With
	/// no record at all, any threshold reached is enough. With three or more claimed, the result is
	/// false. For example, with thresholds [6, 12, 18], 13 stars and tier 1 claimed, tier 2
	/// qualifies.
	/// </summary>
	public bool CheckChapterAwardEnableGet(long chapterId)
	{

		if (StarAwardDic.ContainsKey(chapterId) && StarAwardDic[chapterId].Count < 3)
		{
			int star = OnGetCurrentChapterStarCount(chapterId);
			ChapterConfig chapterConfig = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(chapterId);
			for (int i = 0; i < chapterConfig.StarCountArray.Length; i++)
			{
				if (CheckStarAwardCanGet(chapterId, i + 1))
				{
					return true;
				}
			}

		}
		else if (!StarAwardDic.ContainsKey(chapterId))
		{
			int star = OnGetCurrentChapterStarCount(chapterId);
			ChapterConfig chapterConfig = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(chapterId);
			for (int i = 0; i < chapterConfig.StarCountArray.Length; i++)
			{
				if (star >= chapterConfig.StarCountArray[i])
				{
					return true;
				}
			}
		}

		return false;
	}
	/// <summary>
	/// Covers passed chapters of Normal and Difficulty only. Purgatory chapters are not checked.
	/// </summary>
	public bool CheckChapterAwardEnableGet()
	{
		List<long> allChapterLis = new List<long>();
		allChapterLis.AddRange(GetPassChapterListByDifficultType(LevelDifficultyType.Normal));
		allChapterLis.AddRange(GetPassChapterListByDifficultType(LevelDifficultyType.Difficulty));

		for (int i = 0; i < allChapterLis.Count; i++)
		{
			if (CheckChapterAwardEnableGet(allChapterLis[i]))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Value 0 selects the Normal slot. A type that matches no track returns null.
	/// </summary>
	public LevelItemData GetRecordLevelItemData(LevelDifficultyType type)
	{
		if ((int)type == 0)
		{
			return m_RecordNormalLevelItemData;
		}
		else if (type == LevelDifficultyType.Difficulty)
		{
			return m_RecordDifficultyLevelItemData;
		}
		else if (type == LevelDifficultyType.purgatory)
		{
			return m_RecordpurgatoryLevelItemData;
		}
		return null;
	}

	/// <summary>
	/// A type that matches no track stores nothing.
	/// </summary>
	public void SetRecordLevelItemData(LevelDifficultyType type, LevelItemData data)
	{
		if ((int)type == 0)
		{
			m_RecordNormalLevelItemData = data;
		}
		else if (type == LevelDifficultyType.Difficulty)
		{
			m_RecordDifficultyLevelItemData = data;
		}
		else if (type == LevelDifficultyType.purgatory)
		{
			m_RecordpurgatoryLevelItemData = data;
		}
	}
	//根据关卡ID得到普通，困难，地狱，关卡类型
	public LevelDifficultyType GetLevelDiffcultByLevelId(LevelConfig levelConfig)
	{
		// Resolves the track through the level's chapter, so it shares GetDifficultType's Normal
		// fallback.
		long chapterID = levelConfig.chapterId;
		return GetDifficultType(chapterID);
	}

	public bool CheckEnableJump(long levelId)
	{
		LevelItemData item = GetLevelItemData(levelId);
		if (item != null)
		{
			// Jumping is allowed only for levels in LevelDic whose state is Open or Passed.
			return item.state == LevelState.Open || item.state == LevelState.Passed;
		}
		return false;
	}
	public void ResetLevelFightTime(params object[] args)
	{
		// Both dictionaries are zeroed because their LevelItemData objects are separate, so
		// resetting one would leave the other's counts stale.
		foreach (var xx in PassedLevelDic)
		{
			for (int i = 0; i < xx.Value.Count; i++)
			{
				xx.Value[i].AllFightTimes = 0;
				xx.Value[i].resetTimes = 0;
			}
		}

		foreach (var yy in LevelDic)
		{
			for (int i = 0; i < yy.Value.Count; i++)
			{
				yy.Value[i].AllFightTimes = 0;
				yy.Value[i].resetTimes = 0;
			}
		}
		Main.Inst.GlobalEvent.DispatchEvent(eName.LevelTimeUpdate);

		// After the server answers, the purgatory pick is re-rolled for the new day and two UI
		// refresh events follow in that order.
		GameNetBase.getNet<LevelNet>().GetWillChallengeInfo(() =>
		{
			RandomNum();
			YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.LevelDetailHeroUpdateOnAcrossDay);
			YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.LevelDetailHeroOnAcrossDay);
		}
		);

	}

	public eSceneType CurrentLevelType = eSceneType.PVE;
	public bool IsFromMapDrop = false;
}
