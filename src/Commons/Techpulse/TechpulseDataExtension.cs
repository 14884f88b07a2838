/*
 * Reads the device's tenant id from the TenantID value under the client's HKLM key. When the key
 * or the value is missing or empty, it logs a warning, writes TENANT_ID_NOT_FOUND as an error to
 * the event log and returns an empty string.
 */
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using Microsoft.Win32;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Techpulse
{
    public static class TechpulseDataExtension
    {
        private const string CLIENT_KEY = @"SOFTWARE\IXVEVO\TouchpointAnalyticsClient";

        /// <summary>
        /// The device's tenant id from the registry, or an empty string when it is not there.
        /// </summary>
        public static string GetTenantID(this ITechpulseData techpulseData, ILog log, IEventLog eventLog)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(CLIENT_KEY))
            {
                // A value that is not a string reads as null here and so counts as missing.
                var tenantId = key?.GetValue("TenantID") as string;
                if (string.IsNullOrEmpty(tenantId))
                {
                    log?.Warn("TenantID is not found in the registry.");
                    eventLog?.LogWindowsEventError("TenantID is not found in the registry.", WindowsEventCodes.TENANT_ID_NOT_FOUND);
                    return string.Empty;
                }
                return tenantId;
            }
        }
    }
}
