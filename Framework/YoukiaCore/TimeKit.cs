/*
 * Estimates the current server time from the latest sync point plus the real time the client has
 * run since then. CurrentTimeMillis prefers the last sync, then the login estimate, then the
 * device clock measured from _initTime. The other getters derive seconds and dates from it.
 * SetInitTime sets the epoch and timezone offset that the date conversions add.
 */
using System;
using UnityEngine;

namespace YoukiaCore
{
    /// <summary>
    /// 服务器时间：登录和对时记下服务器秒数与当时的客户端运行时间，此后按客户端流逝的真实时间推算
    /// </summary>
    public static class TimeKit
    {
        /// <summary>
        /// 登录时推得的客户端启动时刻的服务器时间（秒）
        /// </summary>
        public static int loginServerTime;

        /// <summary>
        /// 最近一次对时得到的服务器时间（秒）
        /// </summary>
        public static long LastModifyServerTime;

        /// <summary>
        /// 最近一次对时时的客户端运行时间（Time.realtimeSinceStartup）
        /// </summary>
        public static float LastModifyClientTime;

        private static DateTime _initTime = new DateTime(1970, 1, 1);

        private static int _timeZoneOffset;

        /// <summary>
        /// 设置时间起点与服务器时区（相对UTC的秒数）
        /// </summary>
        public static void SetInitTime(DateTime initTime, int timeZoneOffset)
        {
            _initTime = initTime;
            _timeZoneOffset = timeZoneOffset;
        }

        /// <summary>
        /// 当前服务器时间（毫秒）
        /// </summary>
        public static long CurrentTimeMillis()
        {
            // realtimeSinceStartup keeps running regardless of Time.timeScale, so the estimate
            // follows wall time.
            double now = Time.realtimeSinceStartup;
            if (LastModifyServerTime > 0)
            {
                // Example: synced at server 1000 s when the client clock read 50 s; at client 80 s
                // this gives (1000 + 30) * 1000 = 1030000 ms.
                return (long)((LastModifyServerTime + (now - LastModifyClientTime)) * 1000);
            }
            if (loginServerTime > 0)
            {
                // loginServerTime stands for the server time at client startup, so adding seconds
                // since startup gives the present.
                return (long)((loginServerTime + now) * 1000);
            }
            // With no sync at all, the device's UTC clock is measured from _initTime, which
            // defaults to 1970-01-01.
            return (long)(DateTime.UtcNow - _initTime).TotalMilliseconds;
        }

        /// <summary>
        /// 当前服务器时间（秒）
        /// </summary>
        public static long GetNowUnixTime()
        {
            return CurrentTimeMillis() / 1000;
        }

        public static int GetSecondTime()
        {
            return (int)GetNowUnixTime();
        }

        /// <summary>
        /// 服务器时间（秒）在服务器时区的日期
        /// </summary>
        public static DateTime GetDateTime(long time)
        {
            // Example: with the default epoch and an offset of 28800, time 0 becomes 1970-01-01
            // 08:00.
            return _initTime.AddSeconds(time + _timeZoneOffset);
        }

        public static DateTime GetDateTimeMillis(long timeMillis)
        {
            // The offset is widened to long before it is scaled to milliseconds.
            return _initTime.AddMilliseconds(timeMillis + _timeZoneOffset * 1000L);
        }

        public static DateTime GetNowDateTime()
        {
            return GetDateTimeMillis(CurrentTimeMillis());
        }
    }
}
