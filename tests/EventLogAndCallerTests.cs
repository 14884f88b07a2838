/*
 * Checks two things the tests expect of the records: which wake event a sleep interval is matched
 * with, and how a caller path is turned into a program's file description.
 */
using System;
using System.Linq;
using IXVEVO.TouchpointAnalyticsClient.Providers.SystemSleepDiagnostics;
using Xunit;

namespace IXVEVO.TouchpointAnalyticsClient.Tests
{
    public class EventLogAndCallerTests : StandInMachine
    {
        private static readonly DateTime Start = new DateTime(2026, 12, 1, 10, 0, 0);

        [Fact]
        public void SleepIntervalGetsTheWakeSourceLoggedWithinTenMinutesOfItsEnd()
        {
            WriteReport(Session(Start, "PT8H", 3, SleepIntervals(
                SleepInterval(Start, "PT1H", "S3"),
                SleepInterval(Start.AddHours(2), "PT30M", "S3"),
                SleepInterval(Start.AddHours(4), "PT1H", "S3"),
                SleepInterval(Start.AddHours(6), "PT1H", "S3"))));
            WriteWakeEvents(
                (Start.AddMinutes(45), "1", "too early"),
                (Start.AddMinutes(69), "5", "Power Button"),
                (Start.AddMinutes(145), "3", ""),
                (Start.AddMinutes(311), "7", "too late"),
                (Start.AddMinutes(422), "4", "Lid"));

            var records = Collect();

            // The intervals end at minutes 60, 150, 300 and 420. The event at 69 is 9 minutes
            // after the first end, and the one at 145 is 5 minutes before the second. The event at
            // 45 is 15 minutes before the first end and the one at 311 is 11 minutes after the
            // third, so the third interval gets "-". Code and text are joined with #, and an empty
            // text leaves the code alone.
            Assert.Equal(new[] { "5#Power Button", "3", "-", "4#Lid" }, records.Select(record => record.LastWakeArmed));
        }

        [Fact]
        public void CallerThatNamesAProgramFileGetsItsFileDescription()
        {
            var program = typeof(SystemSleepDiagnosticsProvider).Assembly.Location;
            var callers = new[] { program, "/no/such/program.exe", @"\Device\HarddiskVolume3\Windows\System32\svchost.exe" };
            WriteReport(Session(Start, "PT1H", 3, PowerRequests("High", callers.Select(caller => PowerRequest(Start, "PT1M", "Execution", caller, "High")).ToArray())));

            var records = Collect();

            // Only the client's own assembly file yields a description; the missing file and the
            // device-form path come back unchanged.
            Assert.Equal(new[] { "IXVEVO.TouchpointAnalyticsClient.SystemSleepDiagnostics", callers[1], callers[2] }, records.Select(record => record.Caller));
        }
    }
}
