/// <summary>
/// 特殊窗体类
/// </summary>
public class SpecialWindowInfo
{
    /// <summary>
    /// 窗体类型
    /// </summary>
    public SpecialWindowType WindowType;
    /// <summary>
    /// 是否需要显示
    /// </summary>
    public bool IsNeedShow;
    /// <summary>
    /// 能否触发的回调
    /// </summary>
    public YoukiaCore.CallbackBool IsCanTriggerCallBack;
    /// <summary>
    /// 触发回调
    /// </summary>
    public YoukiaCore.CallBack TriggerCallBack;

    /// <summary>
    /// IsNeedShow is not set here, so it starts false until something assigns it.
    /// </summary>
    public SpecialWindowInfo(SpecialWindowType _WindowType,
        YoukiaCore.CallbackBool _IsCanTriggerCallBack, YoukiaCore.CallBack _TriggerCallBack)
    {
        WindowType = _WindowType;
        TriggerCallBack = _TriggerCallBack;
        IsCanTriggerCallBack = _IsCanTriggerCallBack;
    }
}
