/*
 * Tests how the sleep diagnostics provider applies its settings section. The constructor writes
 * one report and one wake event. Each test then edits settings, registry or stored state between
 * Collect runs, and checks the records passed on and the Application log events.
 */
using System;
using System.Linq;
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IXVEVO.TouchpointAnalyticsClient.Tests
{
    public class SettingsTests : StandInMachine
    {
        private static readonly DateTime Start = new DateTime(2026, 12, 1, 22, 0, 0);

        public SettingsTests()
        {
            // One PT1M (60 s) session in sleep state 3, with two power requests (busy at High,
            // quiet at the padded level " LOW ") and one 50 s S3 interval.
            WriteReport(Session(Start, "PT1M", 3,
                PowerRequests("Medium",
                    PowerRequest(Start, "PT10S", "Execution", "busy", "High"),
                    PowerRequest(Start, "PT10S", "System", "quiet", " LOW ")),
                SleepIntervals(SleepInterval(Start, "PT50S", "S3"))));
            // Logged at Start + 50 s, the moment the S3 interval ends.
            WriteWakeEvents((Start.AddSeconds(50), "5", "Power Button"));
        }

        [Fact]
        public void OnlyListedTenantsCollect()
        {
            // ChangeSettings always starts from the shipped file, so these edits never build on
            // one another.
            ChangeSettings(settings => settings["tenants"] = new JArray("tenant-b"));
            Assert.Empty(Collect());
            ChangeSettings(settings => settings.Remove("tenants"));
            Assert.Empty(Collect());

            ChangeSettings(settings => settings["tenants"] = new JArray("tenant-b", "tenant-a"));
            Assert.Equal(2, Collect().Count);
            // Clears stored state so the next run meets the same report as new.
            ForgetLastRun();
            ChangeSettings(settings => { });
            Assert.Equal(2, Collect().Count);

            ForgetLastRun();
            // With TenantID gone, even a list naming tenant-a yields no records and a
            // TENANT_ID_NOT_FOUND event.
            SetRegistryValue(@"SOFTWARE\IXVEVO\TouchpointAnalyticsClient", "TenantID", null);
            ChangeSettings(settings => settings["tenants"] = new JArray("tenant-a"));
            Assert.Empty(Collect());
            Assert.Contains((long)WindowsEventCodes.TENANT_ID_NOT_FOUND, ApplicationEvents());
        }

        [Fact]
        public void DeviceBelowWindows10CollectsNothingAndWritesTheEvent()
        {
            // Without the major version value the machine no longer reads as Windows 10; exactly
            // one Application event is expected.
            SetRegistryValue(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentMajorVersionNumber", null);

            Assert.Empty(Collect());
            Assert.Equal(new[] { (long)WindowsEventCodes.OS_NOT_WINDOWS_10 }, ApplicationEvents());
        }

        [Fact]
        public void ChangedSettingsApplyAtTheNextRun()
        {
            var records = Collect();
            Assert.Equal(new[] { "busy", "-" }, records.Select(record => record.Caller));
            Assert.Equal("5#Power Button", records[1].LastWakeArmed);

            ForgetLastRun();
            // The only session lasts 60 s, below this 61 s minimum, so the run is expected to pass
            // on nothing.
            ChangeSettings(settings => settings["NotPresentDurationMinValueInSec"] = 61);
            Assert.Empty(Collect());

            ChangeSettings(settings =>
            {
                settings.Remove("NotPresentDurationMinValueInSec");
                settings["DisableLowCallerActivityPayload"] = false;
                settings["filters"] = new JArray();
            });
            records = Collect();
            // With the low-activity payload enabled and no filters, quiet's " LOW " request is
            // reported as well.
            Assert.Equal(new[] { "busy", "quiet", "-" }, records.Select(record => record.Caller));
            Assert.Equal("-", records[2].LastWakeArmed);
        }
    }
}
