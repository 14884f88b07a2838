/*
 * Tells whether the device runs Windows 10 or later, judging from the CurrentMajorVersionNumber
 * registry value.
 */
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using Microsoft.Win32;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Wrapper
{
    public static class OSHelper
    {
        private const string CURRENT_VERSION_KEY = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        /// <summary>
        /// True on Windows 10 or later: CurrentMajorVersionNumber exists from Windows 10 on.
        /// </summary>
        public static bool GetOsWindows10OrHigher(this IDeviceOperatingSystem deviceOperatingSystem, ILog log)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(CURRENT_VERSION_KEY))
            {
                // A missing key or value, or one that is not a DWORD, gives null; null >= 10 is
                // false, so such systems count as older.
                var majorVersion = key?.GetValue("CurrentMajorVersionNumber") as int?;
                log?.Debug("CurrentMajorVersionNumber = " + majorVersion);
                return majorVersion >= 10;
            }
        }
    }
}
