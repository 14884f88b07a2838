/*
 * Adapts log4net to the client's ILog so that providers depend only on that interface. Every call
 * is forwarded unchanged, and log4net expands the format strings.
 */
using System;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper
{
    /// <summary>
    /// Hands out loggers that pass everything on to log4net's logger of the same type.
    /// </summary>
    public static class LogManager
    {
        public static ILog GetLogger(Type type)
        {
            // Each call builds a new wrapper around the log4net logger named after the type.
            return new Log4NetLog(log4net.LogManager.GetLogger(type));
        }

        private sealed class Log4NetLog : ILog
        {
            private readonly log4net.ILog _log;

            public Log4NetLog(log4net.ILog log)
            {
                _log = log;
            }

            public void Debug(string message) => _log.Debug(message);
            public void Info(string message) => _log.Info(message);
            public void Warn(string message) => _log.Warn(message);
            public void Error(string message) => _log.Error(message);
            public void DebugFormat(string format, params object[] args) => _log.DebugFormat(format, args);
            public void WarnFormat(string format, params object[] args) => _log.WarnFormat(format, args);
        }
    }
}
