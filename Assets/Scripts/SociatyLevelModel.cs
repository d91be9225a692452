/*
 * A single shared model that rebuilds the level list from a server array. ParseData reads the
 * current chapter id, a list of level id and progress pairs, and the fight count. It then walks
 * every chapter config's levels in order and builds one entry per configured level, marking some
 * of them as finished. OnIsOpen, OnHasPassed and OnGetLevelesByChapter look levels up by id in
 * LevelList, so they depend on ParseData having run first. SociatyLevelData.State reads its answer
 * through the first two.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

public class SociatyLevelModel : ModelBase
{
	public static readonly SociatyLevelModel Instance = new SociatyLevelModel();

	public List<SociatyLevelData> LevelList = new List<SociatyLevelData>();

	public SociatyChapterConfig CurrentSociatyChapterConfig;

    //当前选中的城寨关卡
    public SociatyLevelData CurrentSociatyLevelData;

    //当前攻击城寨的次数
    public int FightCount;

	public Int64 ResetTime
	{
		get
		{
			Int64 _resetTime = 24 * 3600;
			return _resetTime;
		}
	}

    //当前可打城寨的剩余次数
    public int RemainFightCount
    {
        get
        {
            // With MaxFightCount fixed at 2, a FightCount of 1 leaves 1.
            return MaxFightCount - FightCount;
        }
    }

    //当前可攻打城寨的最大值
    public int MaxFightCount
    {
        get
        {
            return 2;
        }
    }

    public int ChapterIndex = 1;

    /// <summary>
    /// Expects erlArray to hold, in order, the chapter id, an array of [level id, progress] pairs
    /// and the fight count; index advances through these positions.
    /// </summary>
    public void ParseData(ErlArray erlArray)
	{
		// Cleared first so that a repeated parse replaces the previous list instead of appending
		// to it.
		LevelList.Clear();
		int index = 0;

        //解析城寨列表
		Int64 chapter_id = GameUtils.Str2Long(erlArray.Value[index++].getValueString());
        CurrentSociatyChapterConfig = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<SociatyChapterConfig>(chapter_id);

        ErlArray configArray = (ErlArray)erlArray.Value[index++];
        List<SociatyLevelData> completeList = new List<SociatyLevelData>();

        for (int i = 0; i < configArray.Value.Length; i++)
        {
            SociatyLevelData data = new SociatyLevelData();
            ErlArray array = (ErlArray)configArray.Value[i];
            data.config = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<LevelConfig>(GameUtils.Str2Long(array.Value[0].getValueString()));
            int progress = GameUtils.Str2Int(array.Value[1].getValueString());
            // A progress of -1 is turned into the level's total progress, so that level reads as
            // passed.
            if (progress.Equals(-1))
            {
                data.CurrentProgress = data.AllProgress;
            }
            else
            {
                data.CurrentProgress = progress;
            }

            completeList.Add(data);
        }
		
		FightCount = GameUtils.Str2Int(erlArray.Value[index++].getValueString());

        #region 计算得到 城寨列表

        SociatyLevelData lastPassedCity = null;//最后打通的城寨

        if (completeList.Count > 0)
        {
            // The first parsed entry is the reference point for the earlier-chapter check below.
            lastPassedCity = completeList[0];
        }

        SociatyChapterConfig[] configsChapter = YoukiaCore.ConfigManager.Instance.GetConfigDic<SociatyChapterConfig>();

        for (int i = 0; i < configsChapter.Length; i++)
        {
            for (int j = 0; j < configsChapter[i].levels.Length; j++)
            {
                Int64 _lvId = configsChapter[i].levels[j];
                LevelConfig config = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<LevelConfig>(_lvId);
                SociatyLevelData data = new SociatyLevelData();
                data.config = config;
                // A parsed entry replaces the fresh one only if its progress has reached the
                // total. For example, a parsed level with progress 5 of 10 is not used, so the
                // list gets a new entry with CurrentProgress 0.
                for (int k = 0; k < completeList.Count; k++)
                {
                    if (_lvId.Equals(completeList[k].config.id) && completeList[k].CurrentProgress >= completeList[k].AllProgress)
                    {
                        data = null;
                        data = completeList[k];
                        break;
                    }
                }

                //没有开始攻打，但由于后面的城寨开启，则前面全部打通		
                if (null != lastPassedCity
                && _lvId < lastPassedCity.config.id
                && configsChapter[i].id < CurrentSociatyChapterConfig.id)
                {
                    data.CurrentProgress = data.AllProgress;
                }

                // LevelList follows chapter-config order, then each chapter's level order.
                LevelList.Add(data);
            }
        }

        #endregion
    }

    /// <summary>
    /// 是否是当前可打的章节
    /// </summary>
	public bool OnIsOpen(Int64 id) 
	{
		// Only levels listed in the current chapter can be open; such a level is open while its
		// progress is below the total.
		for (int i = 0; i < CurrentSociatyChapterConfig.levels.Length; i++) 
		{
			if (id.Equals(CurrentSociatyChapterConfig.levels[i])) 
			{
				SociatyLevelData level = LevelList.Find(v => v.config.id.Equals(id));
				return level.CurrentProgress < level.AllProgress;
			}
		}
		return false;
	}
	
	public bool OnHasPassed(Int64 id) 
	{
		// Unlike OnIsOpen, this checks a level from any chapter.
		SociatyLevelData level = LevelList.Find(v => v.config.id.Equals(id));
		return level.CurrentProgress >= level.AllProgress;
	}

    /// <summary>
    /// 根据章节获取城寨列表
    /// </summary>
    public List<SociatyLevelData> OnGetLevelesByChapter(SociatyChapterConfig config)
    {
        // Keeps the chapter's level order; List.Find yields null for an id not in LevelList, so
        // such a slot holds null.
        List<SociatyLevelData> list = new List<SociatyLevelData>();
        for (int i = 0; i < config.levels.Length; i++)
        {
            Int64 _id = config.levels[i];
            SociatyLevelData data = LevelList.Find(v => v.config.id.Equals(_id));
            list.Add(data);
        }

        return list;
    }
	
	public override void Dispose ()
	{
		base.Dispose ();
		LevelList.Clear ();
	}
}
