using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Xml;
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.PowerCfg
{
    public static class PowerCfgHelperExtention
    {
        /// <summary>
        /// powercfg's own default lookback, used when no report was made before.
        /// </summary>
        private const int DEFAULT_DURATION_IN_DAYS = 3;
        /// <summary>
        /// The longest lookback powercfg accepts.
        /// </summary>
        private const int MAX_DURATION_IN_DAYS = 28;

        /// <summary>
        /// Runs cmd with the given arguments, without a window, and waits for it. True when it exits 0.
        /// </summary>
        public static bool CreateReport(this IPowerCfg powerCfg, ILog log, string args)
        {
            try
            {
                var startInfo = new ProcessStartInfo("cmd", args)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true
                };
                using (var process = Process.Start(startInfo))
                {
                    var output = process.StandardOutput.ReadToEnd().Trim();
                    process.WaitForExit();
                    log?.Debug("cmd " + args + " exited with code " + process.ExitCode + ". Output :: " + output);
                    return process.ExitCode == 0;
                }
            }
            catch (Exception ex)
            {
                log?.Error("Exception occurred in CreateReport(). Exception :: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The days to look back: powercfg's default when no report was made before, else the days
        /// since the time saved in the state file, rounded up and kept within 1 to 28. False when the
        /// state file cannot be read as a time.
        /// </summary>
        public static bool CalculateDurationInDays(this IPowerCfg powerCfg, ILog log, FileInfo stateFile, out int durationInDays)
        {
            durationInDays = DEFAULT_DURATION_IN_DAYS;
            if (!stateFile.Exists)
            {
                return true;
            }
            try
            {
                var lastReportTime = DateTime.Parse(File.ReadAllText(stateFile.FullName).Trim(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                var days = (int)Math.Ceiling((DateTime.Now - lastReportTime).TotalDays);
                durationInDays = Math.Min(Math.Max(days, 1), MAX_DURATION_IN_DAYS);
                return true;
            }
            catch (Exception ex)
            {
                log?.Error("Exception occurred in CalculateDurationInDays(). Exception :: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Writes the time to the state file in round-trip format. False on failure.
        /// </summary>
        public static bool SaveStateInDatFile(this IPowerCfg powerCfg, ILog log, FileInfo stateFile, DateTime dateTime)
        {
            try
            {
                File.WriteAllText(stateFile.FullName, dateTime.ToString("o", CultureInfo.InvariantCulture));
                return true;
            }
            catch (Exception ex)
            {
                log?.Error("Exception occurred in SaveStateInDatFile(). Exception :: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The seconds of an xs:duration text such as "PT1H2M3S". Bad text is logged and thrown on.
        /// </summary>
        public static double GetDurationInSeconds(this IPowerCfg powerCfg, ILog log, string duration)
        {
            try
            {
                return XmlConvert.ToTimeSpan(duration).TotalSeconds;
            }
            catch (Exception ex)
            {
                log?.Error("Invalid duration '" + duration + "'. Exception :: " + ex.Message);
                throw;
            }
        }
    }
}
