/*
 * Tracks one edict slot, identified by sid: the guild holding it, that guild's country, the slot's
 * queue state and when that state began. When no config is passed in, the config is looked up by
 * sid on first use and cached.
 */
using YoukiaCore;

public class ImperialEdictData
{
    public readonly long sid;
    private ImperialEdictConfig config;

    public string sociatyUid;
    public string sociatyName;
    public PlayerCountry country;

    public MonarchQueueState state;
    public int stateStartTime;

    public ImperialEdictData(long _sid)
    {
        sid = _sid;
        Init();
    }

    public ImperialEdictData(ImperialEdictConfig _conf)
    {
        sid = _conf.id;
        config = _conf;
        Init();
    }

    public ImperialEdictConfig Config
    {
        get
        {
            if(config == null)
            {
                config = ConfigManager.Instance.GetConfigFromDic<ImperialEdictConfig>(sid, null);
            }
            return config;
        }
    }

    public void Init()
    {
        sociatyUid = "";
        sociatyName = "";
        country = PlayerCountry.None;
        state = MonarchQueueState.Free;
        stateStartTime = 0;
    }

    public long GetStateEndTime()
    {
        long _t = 0;

        // Only Prepare and ColdDown have an end time. For example, a start of 1000 with readyTime
        // 60 gives 1060; any other state returns 0.
        if (state == MonarchQueueState.Prepare)
        {
            _t = stateStartTime + Config.readyTime;
        }else if(state == MonarchQueueState.ColdDown)
        {
            _t = stateStartTime + Config.cd;
        }

        return _t;
    }
}
