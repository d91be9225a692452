/// <summary>
/// Holds one level's config and current progress. AllProgress looks up the total from a progress
/// config keyed by the level id, and State asks the shared SociatyLevelModel whether the level is
/// passed, then open, else closed.
/// </summary>
public class SociatyLevelData
{
    public LevelConfig config;
	public float CurrentProgress;

    public float AllProgress
    {
        get 
        {
			float _allProgress = 0.0f;
			SociatyLevelProgressConfig _config = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<SociatyLevelProgressConfig>(config.id);
			_allProgress = _config.AllProgress;
			return _allProgress; 
        }
    }

	public LevelState State
	{
		get
		{
			if(SociatyLevelModel.Instance.OnHasPassed(config.id))
			{
				return LevelState.Passed;
			}
			
			if(SociatyLevelModel.Instance.OnIsOpen(config.id))
			{
				return LevelState.Open;
			}
			
			return LevelState.Closed;
		}
	}

    public SociatyLevelData(LevelConfig config)
    {
        this.config = config;
    }

    public SociatyLevelData()
    {
    }
}
