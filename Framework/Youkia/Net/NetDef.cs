/// <summary>
/// 网络定义
/// </summary>
public class NetDef
{
    /// <summary>
    /// 发送方式
    /// </summary>
    public enum SendType
    {
        /// <summary>等待回复：期间显示网络遮罩（eYKNetEvent.ReqMsg / SucceedMsg）</summary>
        block,
        /// <summary>不显示遮罩</summary>
        nonblock,
    }

    /// <summary>
    /// 回复状态
    /// </summary>
    public enum ReceiveFunState
    {
        ok,
        /// <summary>服务器拒绝，"msg" 为错误码</summary>
        TIP_WORDS_ERROR,
    }
}

/// <summary>
/// 请求的回调：连接、回复消息、回复状态
/// </summary>
public delegate void ReceiveFun(Connect c, object obj, NetDef.ReceiveFunState state);

/// <summary>
/// 网络事件（ConnectManager.manager().NetEvent 与 YKApplication.GlobalEvent 上派发）
/// </summary>
public enum eYKNetEvent
{
    /// <summary>发出一条消息，参数为该消息</summary>
    Access,
    /// <summary>心跳回复，参数为服务器时间（long）</summary>
    UpdatePingValue,
    /// <summary>发出一条需等待的请求，参数为该消息</summary>
    ReqMsg,
    /// <summary>收到需等待的请求的回复</summary>
    SucceedMsg,
    /// <summary>请求失败需提示，参数为错误码</summary>
    ReceiveMsgError,
    /// <summary>连上服务器</summary>
    Connect,
    /// <summary>断线重连并重发未回复的请求之后</summary>
    ReConnected,
}
