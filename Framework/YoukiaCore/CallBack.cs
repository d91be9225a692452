/*
 * Delegate shapes for void callbacks with zero to four typed arguments, a callback returning a
 * bool, and event handlers that receive their arguments as an object array.
 */
namespace YoukiaCore
{
    public delegate void CallBack();

    public delegate void CallBack<T1>(T1 arg1);

    public delegate void CallBack<T1, T2>(T1 arg1, T2 arg2);

    public delegate void CallBack<T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3);

    public delegate void CallBack<T1, T2, T3, T4>(T1 arg1, T2 arg2, T3 arg3, T4 arg4);

    public delegate bool CallbackBool();

    /// <summary>
    /// 事件回调：事件派发时的参数
    /// </summary>
    public delegate void EventCallBack(params object[] args);
}
