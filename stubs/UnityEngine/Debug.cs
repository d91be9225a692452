// Stand-in for Unity: Debug, writing log lines to the console.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        /// <summary>
        /// The context is ignored here; Unity uses it to highlight that object.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Write(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogWarning(object message, Object context)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void LogError(object message, Object context)
        {
            Write(LogType.Error, message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception);
        }

        public static void LogException(Exception exception, Object context)
        {
            Write(LogType.Exception, exception);
        }

        /// <summary>
        /// Always checked in this stub; Unity compiles Debug.Assert calls out unless
        /// UNITY_ASSERTIONS is defined.
        /// </summary>
        public static void Assert(bool condition, object message)
        {
            if (!condition)
            {
                Write(LogType.Assert, message);
            }
        }

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            if (type == LogType.Log)
            {
                Console.Out.WriteLine(text);
            }
            else
            {
                Console.Error.WriteLine(type + ": " + text);
            }
        }
    }
}
