/*
 * Wraps one level's config with per-player counters, and derives from it whether the level can be
 * swept, its pass/open/closed state from the shared level model, and its difficulty from its
 * chapter's style code.
 */
using YoukiaCore;

public class LevelItemData
{
    public LevelConfig config;    
    public int AllFightTimes;       //总战斗次数
    public int ChangeHeroTimes;     //交英雄次数
    public int indexPoint;          //关卡索引
    public int resetTimes;
    
    private int m_getStarCount;   //获得的星星

    public int GotStarCount
    {
        set
        {
            m_getStarCount = value;
        }
        get
        {
            return m_getStarCount;
        }
    }

    public bool CanSweep
    {
        get
        {
            // Sweeping needs both the "large" type and exactly 3 stars, so a large level with 2
            // stars returns false.
            var canSweep = config.cType.Equals("large") && GotStarCount.Equals(3);
            return canSweep;
        }
    }

    public LevelState state
    {
        // The passed check runs first, so a level that is both passed and open reports Passed.
        get
        {
            //判断是否通关
            if (LevelModel.Instance.OnHasPassed(config.id))
            {
                return LevelState.Passed;
            }
            //判断是否解锁
            if (LevelModel.Instance.OnIsOpen(config.id))
            {
                return LevelState.Open;
            }
            return LevelState.Closed;
        }
    }

    public LevelItemData(LevelConfig config)
	{
		this.config = config;
	}

    public LevelDifficultyType DifficultyType
    {
        get
        {
            ChapterConfig m_tmpConfig = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(config.chapterId);
            if (null != m_tmpConfig)
            {
                if (m_tmpConfig.style.Equals("PT"))
                {
                    return LevelDifficultyType.Normal;
                }
                else if (m_tmpConfig.style.Equals("JY"))
                {
                    return LevelDifficultyType.Difficulty;
                }
                else if (m_tmpConfig.style.Equals("TZ"))
                {
                    return LevelDifficultyType.purgatory;
                }
            }

            // Reached when the chapter config is missing or its style matches none of the three
            // codes.
            return LevelDifficultyType.end;
        }
    }

    /// <summary>
    /// This leaves config null, and the derived properties read config, so assign it before using
    /// them.
    /// </summary>
    public LevelItemData()
    {
    }
}
