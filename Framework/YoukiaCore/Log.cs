/*
 * Static logging wrappers that join their arguments into one string and send it to Unity's console
 * at log, warning or error level. Debug and Info both write at the normal log level.
 */
namespace YoukiaCore
{
    /// <summary>
    /// 日志：参数依次拼接后写到 UnityEngine.Debug
    /// </summary>
    public static class Log
    {
        public static void Debug(params object[] args)
        {
            UnityEngine.Debug.Log(Join(args));
        }

        public static void Info(params object[] args)
        {
            UnityEngine.Debug.Log(Join(args));
        }

        public static void Warning(params object[] args)
        {
            UnityEngine.Debug.LogWarning(Join(args));
        }

        public static void Error(params object[] args)
        {
            UnityEngine.Debug.LogError(Join(args));
        }

        public static void Assert(bool condition, string message)
        {
            // Assert only logs an error; it neither throws nor stops execution.
            if (!condition)
            {
                UnityEngine.Debug.LogError("Assertion failed: " + message);
            }
        }

        private static string Join(object[] args)
        {
            // string.Concat writes null elements as nothing, so (1, null, "a") logs "1a". Only a
            // null array itself logs "null".
            return args == null ? "null" : string.Concat(args);
        }
    }
}
