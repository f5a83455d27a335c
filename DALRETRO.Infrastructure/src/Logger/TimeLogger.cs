using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace DALRETRO.Infrastructure.Logger
{
    /// <summary>
    /// Times steps of a job: Start gives a running stopwatch, Stop writes the step and its time
    /// into a named log, GetLog returns that log's lines.
    /// </summary>
    public static class TimeLogger
    {
        private static readonly object sync = new object();
        private static readonly Dictionary<string, StringBuilder> logs = new Dictionary<string, StringBuilder>();

        public static Stopwatch Start()
        {
            return Stopwatch.StartNew();
        }

        public static void Stop(Stopwatch stopwatch, string logName, string operation)
        {
            stopwatch.Stop();
            lock (sync)
            {
                StringBuilder log;
                if (!logs.TryGetValue(logName, out log))
                {
                    log = new StringBuilder();
                    logs.Add(logName, log);
                }
                log.AppendLine(string.Format("{0:HH:mm:ss} {1}: {2} мс", DateTime.Now, operation, stopwatch.ElapsedMilliseconds));
            }
        }

        public static string GetLog(string logName)
        {
            lock (sync)
            {
                StringBuilder log;
                return logs.TryGetValue(logName, out log) ? log.ToString() : string.Empty;
            }
        }
    }
}
