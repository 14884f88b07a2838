namespace IXVEVO.TouchpointAnalyticsClient.Commons.PowerCfg
{
    /// <summary>
    /// The SleepState numbers of the sessions in powercfg's sleep diagnostics report.
    /// </summary>
    public enum PredefinedSleepState
    {
        Standby_S0 = 0
    }
}
