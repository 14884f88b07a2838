/*
 * Checks the powercfg report side of the provider: the lookback in days it asks for after each
 * run, which sessions and power requests the parsed report keeps, and what happens when no report
 * is produced.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using Xunit;

namespace IXVEVO.TouchpointAnalyticsClient.Tests
{
    public class ReportTests : StandInMachine
    {
        private static readonly DateTime Start = new DateTime(2026, 12, 1, 8, 0, 0);

        private static string SessionOf(string type, int sleepState, string duration = "PT1H", int day = 0)
        {
            return Session(Start.AddDays(day), duration, sleepState, PowerRequests("High", PowerRequest(Start.AddDays(day), "PT1M", type, "caller", "High")));
        }

        private static int AskedDuration()
        {
            const string prefix = "SystemSleepDiagnostics - Duration Value (In Days) - ";
            // The requested duration is read back from the last log line carrying this prefix.
            return int.Parse(LogMessages().Last(message => message.StartsWith(prefix)).Substring(prefix.Length));
        }

        [Fact]
        public void ReportLooksBackToTheLastRun()
        {
            WriteReport(SessionOf("Execution", 3));

            var before = DateTime.Now;
            Assert.Single(Collect());
            // With no saved time yet, the default lookback of 3 days is used.
            Assert.Equal(3, AskedDuration());
            var saved = DateTime.Parse(File.ReadAllText(ReportGeneratedFile), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            // The saved time is the time of this run.
            Assert.InRange(saved, before, DateTime.Now);

            Collect();
            // A run moments after the last one gives a fraction of a day, which rounds up to 1.
            Assert.Equal(1, AskedDuration());
            File.WriteAllText(ReportGeneratedFile, DateTime.Now.AddDays(-5.5).ToString("o"));
            Collect();
            // 5.5 days ago rounds up to 6.
            Assert.Equal(6, AskedDuration());
            File.WriteAllText(ReportGeneratedFile, DateTime.Now.AddDays(-40).ToString("o"));
            Collect();
            // 40 days is cut to the 28-day limit.
            Assert.Equal(28, AskedDuration());

            ForgetLastRun();
            Directory.CreateDirectory(Path.GetDirectoryName(ReportGeneratedFile));
            File.WriteAllText(ReportGeneratedFile, "not a time");
            // A saved time that cannot be parsed stops the run with no records.
            Assert.Empty(Collect());
        }

        [Fact]
        public void ParserKeepsOnlyTheSessionsAndRequestsTheRulesAllow()
        {
            WriteReport(
                SessionOf("first S0", 0),
                SessionOf("S0 after S0", 0, day: 1),
                Session(Start.AddDays(2), "PT1H", 3, PowerRequests("High",
                    PowerRequest(Start.AddDays(2), "PT1M", "S3", "caller", "High"),
                    PowerRequest(Start.AddDays(2), "PT1M", "low activity", "caller", "Very Low"))),
                SessionOf("S0 after S3", 0, day: 3),
                SessionOf("too short", 3, "PT0S", 4),
                SessionOf("S0 after a skipped S3", 0, day: 5),
                SessionOf("bad duration", 3, "an hour", 6),
                SessionOf("after the bad one", 3, day: 7));

            var records = Collect();

            // The test expects these to be kept: the S3 session's High-activity request, and each
            // S0 session that follows an S3 session, even one that was skipped for a zero
            // duration. It expects these to be dropped: S0 sessions before any S3, the Very Low
            // request, the PT0S session, and every session from the bad duration on.
            Assert.Equal(new[] { "S3", "S0 after S3", "S0 after a skipped S3" }, records.Select(record => record.Type));
            // The unreadable duration is reported with the provider's error event.
            Assert.Contains((long)WindowsEventCodes.SYSTEM_SLEEP_DIAGNOSTICS_PROVIDER_ERROR, ApplicationEvents());
        }

        [Fact]
        public void NoReportPassesOnNothingAndWritesTheEvent()
        {
            Assert.Empty(Collect());

            Assert.Equal(new[] { (long)WindowsEventCodes.SYSTEM_SLEEP_DIAGNOSTICS_REPORT_NOT_GENERATED }, ApplicationEvents());
            // With no report, the time of this run is not saved.
            Assert.False(File.Exists(ReportGeneratedFile));
        }
    }
}
