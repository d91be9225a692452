/*
 * Record passed along with a named event, holding the sender, the event name and a value, all
 * fixed in the constructor because the fields are readonly.
 */
namespace YoukiaUnity.View
{
    /// <summary>
    /// 表现过程中的事件：来源、事件名与附带的值
    /// </summary>
    public class CallbackEventInfo
    {
        public readonly object Sender;
        public readonly string EventName;
        public readonly object Value;

        public CallbackEventInfo(object sender, string eventName, object value)
        {
            Sender = sender;
            EventName = eventName;
            Value = value;
        }
    }
}
