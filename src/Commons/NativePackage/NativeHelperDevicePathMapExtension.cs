using System;
using System.Runtime.InteropServices;
using System.Text;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.NativePackage
{
    public static class NativeHelperDevicePathMapExtension
    {
        private const string DEVICE_PATH_PREFIX = @"\Device\";

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern uint QueryDosDevice(string lpDeviceName, StringBuilder lpTargetPath, int ucchMax);

        /// <summary>
        /// Turns a device path such as \Device\HarddiskVolume3\x\y.exe into the drive path C:\x\y.exe.
        /// A path that is not in device form, or whose device is no logical drive's, comes back as it is.
        /// </summary>
        public static string FromDevicePath(this string devicePath)
        {
            if (devicePath == null || !devicePath.StartsWith(DEVICE_PATH_PREFIX, StringComparison.OrdinalIgnoreCase))
            {
                return devicePath;
            }
            foreach (var drive in Environment.GetLogicalDrives())
            {
                var driveName = drive.TrimEnd('\\');
                var deviceName = new StringBuilder(1024);
                if (QueryDosDevice(driveName, deviceName, deviceName.Capacity) == 0)
                {
                    continue;
                }
                var devicePrefix = deviceName.ToString() + @"\";
                if (devicePath.StartsWith(devicePrefix, StringComparison.OrdinalIgnoreCase))
                {
                    return driveName + devicePath.Substring(devicePrefix.Length - 1);
                }
            }
            return devicePath;
        }
    }
}
