/// <summary>
/// 消息队列 状态类型
/// </summary>
public enum MSGQueueState
{
	/// <summary>
	/// 队列改变
	/// </summary>
	QueueChange,
	/// <summary>
	/// 队列时间结束
	/// </summary>
	QueueTimerOver,
	/// <summary>
	/// 删除队列
	/// </summary>
	QueueDel,
}
