/// <summary>
/// 袁绍活动模型
/// </summary>

using YoukiaCore;
using YoukiaUnity;

public class YuanShaoActivityModel : ModelBase {

    /// <summary>
    /// 袁绍活动状态
    /// </summary>
    public enum YuanShaoState
    {
        /// <summary>
        /// Close is the starting state, set by the constructor.
        /// </summary>
        Close = 0,          //关闭
        Begin = 1,          //开始
        end = 2,            //结束
    }

    //实例
    private static YuanShaoActivityModel m_Instance;
    /// <summary>
    /// Created on first access; Dispose clears it so the next access builds a new model in the
    /// Close state.
    /// </summary>
    public static YuanShaoActivityModel Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new YuanShaoActivityModel();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// 组队开始时间配置
    /// </summary>
    public float ContinueBeginTime
    {
        get
        {
            // Parsed from the GlobalConfig value string on every access; a non-numeric value makes
            // float.Parse throw FormatException.
            return (float.Parse(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>((long)GlobalDef.ywzdStart).value));
        }
    }

    /// <summary>
    /// 组队活动持续时间配置
    /// </summary>
    public float ContinueActivityTime
    {
        get
        {
            // Same parsing as ContinueBeginTime, reading the end entry instead.
            return (float.Parse(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>((long)GlobalDef.ywzdEnd).value));
        }
    }

    private YuanShaoState m_State;  //袁绍活动状态

    public YuanShaoState State
    {
        get { return m_State; }
        set { m_State = value; }
    }

    /// <summary>
    /// Only stored and returned; nothing here sets it.
    /// </summary>
    private int m_StateTime;  

    public int StateTime
    {
        get { return m_StateTime; }
        set { m_StateTime = value; }
    }

    public YuanShaoActivityModel()
    {
        m_State = YuanShaoState.Close;
    }

    public override void Dispose()
    {
        base.Dispose();
        m_Instance = null;
    }
}
