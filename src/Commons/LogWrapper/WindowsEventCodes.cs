namespace IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper
{
    /// <summary>
    /// Event ids of the entries the client writes to the Windows event log.
    /// </summary>
    public enum WindowsEventCodes
    {
        OS_NOT_WINDOWS_10 = 1001,
        TENANT_ID_NOT_FOUND = 1002,
        SYSTEM_SLEEP_DIAGNOSTICS_PROVIDER_DEFAULT_ERROR = 7700,
        SYSTEM_SLEEP_DIAGNOSTICS_PROVIDER_ERROR = 7701,
        SYSTEM_SLEEP_DIAGNOSTICS_REPORT_NOT_GENERATED = 7702
    }
}
