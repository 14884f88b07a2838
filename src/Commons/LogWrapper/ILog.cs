namespace IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper
{
    /// <summary>
    /// The client's logger, as the providers use it.
    /// </summary>
    public interface ILog
    {
        void Debug(string message);
        void Info(string message);
        void Warn(string message);
        void Error(string message);
        void DebugFormat(string format, params object[] args);
        void WarnFormat(string format, params object[] args);
    }
}
