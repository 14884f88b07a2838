/*
 * Builds a throwaway machine for the provider tests. The static constructor runs once: it puts the
 * stubs folder first on PATH, sends the registry and event log to files under a temp root, names
 * the report and events files in environment variables, and routes log4net into memory. The
 * instance constructor resets folders, settings and registry before every test, and Dispose puts
 * the shipped settings back. Collect runs a new provider against state kept under DataFolder. The
 * string builders produce the sleep report XML that WriteReport saves. Test parallelization is off
 * because every test shares these files, variables and registry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
using IXVEVO.TouchpointAnalyticsClient.DataClasses.SystemSleepDiagnostics;
using IXVEVO.TouchpointAnalyticsClient.Providers.SystemSleepDiagnostics;
using log4net.Appender;
using log4net.Config;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXVEVO.TouchpointAnalyticsClient.Tests
{
    /// <summary>
    /// Each test runs the provider as the client does, on a fresh stand-in machine: the stubs/ programs
    /// on the PATH, a Windows 10 registry with tenant "tenant-a", a file event log holding the System
    /// channel, the shipped settings, and the report and events the test writes.
    /// </summary>
    public abstract class StandInMachine : IDisposable, IDataClassCollector
    {
        /// <summary>
        /// One root per test process; the GUID keeps separate runs from sharing folders.
        /// </summary>
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "sleep-diagnostics-tests-" + Guid.NewGuid().ToString("N"));
        private static readonly string ConfigurationFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TaConfiguration.json");
        /// <summary>
        /// Read once at type load, so each test and Dispose can restore the original text after
        /// ChangeSettings overwrote the file.
        /// </summary>
        private static readonly string ShippedConfiguration = File.ReadAllText(ConfigurationFile);
        /// <summary>
        /// Captures every log4net event for LogMessages; cleared at the start of each test.
        /// </summary>
        private static readonly MemoryAppender Log = new MemoryAppender();
        protected static readonly string DataFolder = Path.Combine(Root, "data");
        /// <summary>
        /// Lies inside DataFolder, so ForgetLastRun removes it with the state file.
        /// </summary>
        protected static readonly string ReportGeneratedFile = Path.Combine(DataFolder, "SystemSleepDiagnostics", "ReportGenerated.dat");
        private static readonly string ReportFile = Path.Combine(Root, "report.xml");
        private static readonly string EventsFolder = Path.Combine(Root, "events");
        private static readonly string EventLogFolder = Path.Combine(Root, "eventlog");
        /// <summary>
        /// Filled by IDataClassCollector.Collect during a run and cleared at the start of each
        /// Collect.
        /// </summary>
        private readonly List<DataClass> _collected = new List<DataClass>();

        static StandInMachine()
        {
            // Four levels above the test output folder.
            var stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs"));
            // Prepended so a stub is found before any real program of the same name.
            Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            // Under Mono these variables move Registry and EventLog access into files below Root
            // instead of the system stores.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + EventLogFolder);
            // Set in this process's environment, so programs it starts inherit them.
            Environment.SetEnvironmentVariable("STANDIN_SLEEP_REPORT", ReportFile);
            Environment.SetEnvironmentVariable("STANDIN_EVENTS_DIR", EventsFolder);
            BasicConfigurator.Configure(log4net.LogManager.GetRepository(typeof(StandInMachine).Assembly), Log);
        }

        protected StandInMachine()
        {
            // Only these three folders are wiped; the registry files and the report under Root are
            // reset separately below.
            foreach (var folder in new[] { DataFolder, EventsFolder, EventLogFolder })
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
            // Creating these also creates Root, so the File.Delete below cannot fail on a missing
            // directory.
            Directory.CreateDirectory(Path.Combine(EventLogFolder, "System"));
            Directory.CreateDirectory(Path.Combine(EventLogFolder, "Application"));
            Directory.CreateDirectory(EventsFolder);
            // An empty System channel means no wake events unless a test writes some.
            File.WriteAllText(Path.Combine(EventsFolder, "System.xml"), string.Empty);
            File.Delete(ReportFile);
            File.WriteAllText(ConfigurationFile, ShippedConfiguration);
            // Baseline every test may change: Windows 10 and tenant "tenant-a".
            SetRegistryValue(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentMajorVersionNumber", 10);
            SetRegistryValue(@"SOFTWARE\IXVEVO\TouchpointAnalyticsClient", "TenantID", "tenant-a");
            Log.Clear();
        }

        public void Dispose()
        {
            // xUnit disposes each test class instance after its test, so edited settings never
            // outlive the test.
            File.WriteAllText(ConfigurationFile, ShippedConfiguration);
        }

        void IDataClassCollector.Collect(DataClass dataClass)
        {
            // Called by the provider for each record it passes on.
            _collected.Add(dataClass);
        }

        /// <summary>
        /// One collection run as the client makes it: the records passed on to the collector.
        /// </summary>
        protected List<SystemSleepDiagnosticsDataClass> Collect()
        {
            // A new provider is built on each call, so only the files under DataFolder carry over
            // from one run to the next.
            _collected.Clear();
            var provider = new SystemSleepDiagnosticsProvider { AdditionalDataFolder = Path.Combine(DataFolder, "SystemSleepDiagnostics") };
            provider.CollectNewDataClasses(new ProviderStateFile(Path.Combine(DataFolder, "state.json")), this);
            // Cast throws if the provider passed on any other DataClass type.
            return _collected.Cast<SystemSleepDiagnosticsDataClass>().ToList();
        }

        /// <summary>
        /// Forgets the records and the report time of the last run, as on a new device.
        /// </summary>
        protected static void ForgetLastRun()
        {
            Directory.Delete(DataFolder, true);
        }

        /// <summary>
        /// Writes the report powercfg gives: UserAbsenceSessions around the sessions.
        /// </summary>
        protected static void WriteReport(params string[] sessions)
        {
            // The urn:test default namespace applies to every element the builders nest inside.
            File.WriteAllText(ReportFile, "<SystemSleepDiagnostics xmlns=\"urn:test\"><UserAbsenceSessions>" + string.Concat(sessions) + "</UserAbsenceSessions></SystemSleepDiagnostics>");
        }

        protected static string Session(DateTime start, string duration, int sleepState, params string[] content)
        {
            // Time writes local time with no offset; duration is an ISO 8601 span such as PT1M.
            return $"<Session NotPresentLocalTimestamp=\"{Time(start)}\" NotPresentDuration=\"{duration}\" SleepState=\"{sleepState}\">{string.Concat(content)}</Session>";
        }

        protected static string PowerRequests(string activityLevel, params string[] requests)
        {
            return $"<Runtime><PowerRequests ActivityLevel=\"{activityLevel}\">{string.Concat(requests)}</PowerRequests></Runtime>";
        }

        protected static string PowerRequest(DateTime start, string duration, string type, string caller, string activityLevel)
        {
            return $"<PowerRequest LocalStartTime=\"{Time(start)}\" Duration=\"{duration}\" Type=\"{type}\" Caller=\"{caller}\" ActivityLevel=\"{activityLevel}\" />";
        }

        protected static string SleepIntervals(params string[] intervals)
        {
            return $"<SleepIntervals>{string.Concat(intervals)}</SleepIntervals>";
        }

        protected static string SleepInterval(DateTime start, string duration, string state)
        {
            // Action, Reason, Status and ProbablyClean are fixed, so tests vary only start,
            // duration and state.
            return $"<SleepInterval LocalStartTime=\"{Time(start)}\" Duration=\"{duration}\" State=\"{state}\" Action=\"Sleep\" Reason=\"Idle\" Status=\"Success\" ProbablyClean=\"true\" />";
        }

        /// <summary>
        /// Writes the System channel's wake events, each logged at the given local time.
        /// </summary>
        protected static void WriteWakeEvents(params (DateTime logged, string type, string text)[] events)
        {
            // Replaces the whole System channel file. Each entry is event 1 from
            // Microsoft-Windows-Power-Troubleshooter. ToUniversalTime treats an unspecified-kind
            // time as local, so the report's local times and these UTC stamps describe the same
            // moment.
            File.WriteAllText(Path.Combine(EventsFolder, "System.xml"), string.Concat(events.Select(e =>
                "<Event xmlns='http://schemas.microsoft.com/win/2004/08/events/event'><System><Provider Name='Microsoft-Windows-Power-Troubleshooter'/><EventID>1</EventID>" +
                $"<TimeCreated SystemTime='{e.logged.ToUniversalTime():yyyy-MM-ddTHH:mm:ss.fffffff}Z'/></System>" +
                $"<EventData><Data Name='WakeSourceType'>{e.type}</Data><Data Name='WakeSourceText'>{e.text}</Data></EventData></Event>\n")));
        }

        protected static void ChangeSettings(Action<JObject> change)
        {
            // Reparsing the shipped text each time means the file holds the shipped settings plus
            // only this one change.
            var configuration = JObject.Parse(ShippedConfiguration);
            change((JObject)configuration["providers"]["SystemSleepDiagnostics"]);
            File.WriteAllText(ConfigurationFile, configuration.ToString());
        }

        protected static void SetRegistryValue(string key, string name, object value)
        {
            // CreateSubKey opens the key or creates it. A null value deletes the name, and the
            // false argument keeps a missing name from throwing.
            using (var registryKey = Registry.LocalMachine.CreateSubKey(key))
            {
                if (value == null)
                {
                    registryKey.DeleteValue(name, false);
                }
                else
                {
                    registryKey.SetValue(name, value);
                }
            }
        }

        /// <summary>
        /// The ids of the entries written to the Windows Application log, oldest first.
        /// </summary>
        protected static List<long> ApplicationEvents()
        {
            using (var eventLog = new EventLog("Application"))
            {
                // InstanceId is a long, so tests cast the WindowsEventCodes values to long before
                // comparing.
                return eventLog.Entries.Cast<EventLogEntry>().Select(entry => entry.InstanceId).ToList();
            }
        }

        protected static List<string> LogMessages()
        {
            return Log.GetEvents().Select(loggingEvent => loggingEvent.RenderedMessage).ToList();
        }

        private static string Time(DateTime time)
        {
            // The invariant culture keeps the separators fixed whatever the current culture, e.g.
            // 22:00 becomes "…T22:00:00".
            return time.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
