/*
 * Produces sleep diagnostics rows by running powercfg's system sleep diagnostics in XML mode and
 * parsing the report. ExtractData drives each run: it checks the tenant allow-list and the Windows
 * version, reloads settings, and derives a look-back in days from a state file. It then launches
 * the command, prepares event-log queries for wake sources, parses the report into rows, swaps
 * caller paths for file descriptions and saves the run time. The event queries are kept in a field
 * and reused for every sleep interval during parsing, so they must be built before
 * ParseSystemSleepDiagnosticsReport runs.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Xml;
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using IXVEVO.TouchpointAnalyticsClient.Commons.Utils;
using IXVEVO.TouchpointAnalyticsClient.Commons.Techpulse;
using IXVEVO.TouchpointAnalyticsClient.DataClasses.SystemSleepDiagnostics;
using IXVEVO.TouchpointAnalyticsClient.Commons.Wrapper;
using IXVEVO.TouchpointAnalyticsClient.Commons.Configuration;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
using IXVEVO.TouchpointAnalyticsClient.Commons.PowerCfg;
using IXVEVO.TouchpointAnalyticsClient.Commons.NativePackage;

namespace IXVEVO.TouchpointAnalyticsClient.Providers.SystemSleepDiagnostics
{
    /// <summary>
    /// SleepDignosticsDataExtractor Implementation
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class SleepDignosticsDataExtractor : ISleepDiagnosticsDataExtractor, IDeviceOperatingSystem, ITechpulseData, IPowerCfg
    {
        #region Private Variables
        private readonly Commons.LogWrapper.ILog _log;
        private readonly IEventLog _eventLog;
        /// <summary>
        /// Folder that receives both the XML report and the ReportGenerated.dat state file.
        /// </summary>
        private DirectoryInfo _systemSleepDiagnosticsOutputDir { get; set; }
        private const string SLEEP_DIAGNOSTICS_REPORT_FILE = "SystemSleepDiagnosticsReport.xml";
        private const string REPORT_GEN_FILE = "ReportGenerated.dat";
        /// <summary>
        /// Sessions shorter than this many seconds produce no rows. It starts at 1 and is replaced
        /// from configuration on each run.
        /// </summary>
        public long NotPresentDurationMinValueInSec { get; set; }
        /// <summary>
        /// When true, power requests whose activity level contains "low" are dropped from the
        /// output.
        /// </summary>
        public bool DisableLowCallerActivityPayload { get; set; }
        /// <summary>
        /// Event-log channel filters from configuration; null until ReadAndStoreConfigValues
        /// assigns them.
        /// </summary>
        private List<EventFilterOption> _sleepStateDiagnosticsFilters { get; set; }
        /// <summary>
        /// One query per existing channel, built once per run and rewound for each sleep interval
        /// that is looked up.
        /// </summary>
        private List<ProviderDataQuery> _lastWakeSourceProviderDataQuery { get; set; }

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public SleepDignosticsDataExtractor(ILog log, IEventLog eventLog, string AdditionalDataFolder)
        {
            _log = log;
            _eventLog = eventLog;
            this.NotPresentDurationMinValueInSec = 1;
            this.DisableLowCallerActivityPayload = true;
            // Path.Combine with a single argument returns it unchanged, so this is
            // AdditionalDataFolder itself.
            _systemSleepDiagnosticsOutputDir = new DirectoryInfo(Path.Combine(AdditionalDataFolder));
        }

        /// <summary>
        ///  Get SleepDignostics Data from Provider
        /// </summary>
        public bool ExtractData(out List<SystemSleepDiagnosticsDataClass> dataclasses)
        {
            // Later steps overwrite this value, so after a report is parsed it reflects only the
            // result of saving state.
            bool status = true;
            // Created before any check, so callers get an empty list rather than null on every
            // early exit.
            dataclasses = new List<SystemSleepDiagnosticsDataClass>();
            try
            {
                if (!ValidateSysSleepDiagnoProvider())
                {
                    return false;
                }
                _log?.Debug("SystemSleepDiagnostics Provider Validation Passed!");
                // Must run before parsing, because the threshold, the low-activity switch and the
                // filters it loads are all read there.
                ReadAndStoreConfigValues();

                var sleepDiagnosticsXmlReportFilePath = new FileInfo(Path.Combine(_systemSleepDiagnosticsOutputDir.FullName, SLEEP_DIAGNOSTICS_REPORT_FILE));
                if (!sleepDiagnosticsXmlReportFilePath.Directory.Exists)
                {
                    sleepDiagnosticsXmlReportFilePath.Directory.Create();
                }
                var sleepDiagnosticsXmlReportGenerateFilePath = new FileInfo(Path.Combine(_systemSleepDiagnosticsOutputDir.FullName, REPORT_GEN_FILE));
                // Gets the look-back in days from the ReportGenerated.dat state; if that fails, no
                // report is run and false is returned.
                if (PowerCfgHelperExtention.CalculateDurationInDays(this, _log, sleepDiagnosticsXmlReportGenerateFilePath, out int DurationInDays))
                {
                    _log?.Debug("SystemSleepDiagnostics - Duration Value (In Days) - " + DurationInDays);

                    // Command-line arguments for the report, with the output path quoted. With a
                    // path of C:\Data\SystemSleepDiagnosticsReport.xml and 3 days, this becomes /C
                    // powercfg /systemsleepdiagnostics /output
                    // "C:\Data\SystemSleepDiagnosticsReport.xml" /xml /duration 3.
                    string reportGeneration_CmdLineArgs = "/C powercfg /systemsleepdiagnostics /output \"" + sleepDiagnosticsXmlReportFilePath.FullName + "\" /xml /duration " + DurationInDays;
                    status = PowerCfgHelperExtention.CreateReport(this, _log, reportGeneration_CmdLineArgs);
                    if (status && FileSystemUtils.FileExist(sleepDiagnosticsXmlReportFilePath.FullName))
                    {
                        // Taken before parsing, so the saved time marks when this report was
                        // produced and not when processing ended.
                        var currDateTime = DateTime.Now;
                        // Builds the wake-source event queries before parsing, because parsing
                        // reads them for every sleep interval.
                        GetAndStoreLastWakeSourceEventLogs(DurationInDays);
                        ParseSystemSleepDiagnosticsReport(sleepDiagnosticsXmlReportFilePath, ref dataclasses);
                        _log?.Debug("SystemSleepDiagnostics ParseSystemSleepDiagnosticsReport Function Passed!");

                        status = UpdateDataclassesForCallerNameMapping(dataclasses);
                        _log?.Debug("SystemSleepDiagnostics UpdateDataclassesForCallerNameMapping Function executed!");

                        // Persists currDateTime to the state file that CalculateDurationInDays
                        // reads; its result becomes the returned status.
                        status = PowerCfgHelperExtention.SaveStateInDatFile(this, _log, sleepDiagnosticsXmlReportGenerateFilePath, currDateTime);
                        _log?.Debug("SystemSleepDiagnostics SaveStateInDatFile() Function Passed!");
                    }
                    else
                    {
                        // Reached when CreateReport fails or no file exists. Status keeps
                        // CreateReport's result, so a reported success without a file still
                        // returns true with an empty list.
                        _log?.Warn("SystemSleepDiagnostics Report could not generated. Error Code - " + WindowsEventCodes.SYSTEM_SLEEP_DIAGNOSTICS_REPORT_NOT_GENERATED);
                        _eventLog?.LogWindowsEventInformation($"SystemSleepDiagnostics Report could not generated.", WindowsEventCodes.SYSTEM_SLEEP_DIAGNOSTICS_REPORT_NOT_GENERATED);
                    }
                }
                else
                {
                    status = false;
                }
            }
            catch (Exception)
            {
                // Any exception escaping the steps above makes the run report failure; rows
                // already parsed stay in the out list.
                status = false;
            }
            return status;
        }
        /// <summary>
        /// Applies two gates. The tenant must be listed under
        /// providers.SystemSleepDiagnostics.tenants, or that list must contain "*", and the OS must
        /// be Windows 10 or later. A missing list is treated as empty, which disables the provider.
        /// </summary>
        private bool ValidateSysSleepDiagnoProvider()
        {
            var tenantId = TechpulseDataExtension.GetTenantID(this, _log, _eventLog);
            _log?.Info($"Tenant-ID :: " + tenantId);
            var tenants = TaConfigurationFile.Instance.ReadList<string>("providers.SystemSleepDiagnostics.tenants") ?? new List<string>();
            if (!tenants.Contains("*") && !tenants.Contains(tenantId))
            {
                _log?.Info($"SystemSleepDiagnostics Report Provider support is not enabled for Tenant.");
                return false;
            }
            if (!OSHelper.GetOsWindows10OrHigher(this, _log))
            {
                _log?.Info("Windows 10 or Higher device is not found.");
                _eventLog?.LogWindowsEventInformation($"Windows 10 or Higher device is not found.", WindowsEventCodes.OS_NOT_WINDOWS_10);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reloads the threshold, the low-activity switch and the event filters on each run; absent
        /// keys fall back to 1 second and true. An exception is logged and leaves any value not yet
        /// assigned as it was.
        /// </summary>
        private void ReadAndStoreConfigValues()
        {
            try
            {
                NotPresentDurationMinValueInSec = TaConfigurationFile.Instance.ReadInt("providers.SystemSleepDiagnostics.NotPresentDurationMinValueInSec") ?? 1;
                _log?.Debug("NotPresentDurationMinValueInSec = " + NotPresentDurationMinValueInSec);

                DisableLowCallerActivityPayload = TaConfigurationFile.Instance.ReadBool("providers.SystemSleepDiagnostics.DisableLowCallerActivityPayload") ?? true;
                _log?.Debug("DisableLowCallerActivityPayload = " + DisableLowCallerActivityPayload);

                _sleepStateDiagnosticsFilters = ReadFilterConfiguration();
                if (_sleepStateDiagnosticsFilters == null)
                {
                    _log.Warn("Channel Configuration filter is not valid for SystemSleepDiagnosticsProvider");
                }
            }
            catch (Exception ex)
            {
                _log?.Error("Exception occurred in ReadAndStoreConfigValues(). Exception :: " + ex.Message);
                _eventLog?.LogWindowsEventError("Exception occurred in ReadAndStoreConfigValues().  Exception :: " + ex.Message, WindowsEventCodes.SYSTEM_SLEEP_DIAGNOSTICS_PROVIDER_ERROR);
            }
        }
        /// <summary>
        /// Walks each child of UserAbsenceSessions. It emits one row per request under the
        /// session's Runtime/PowerRequests node and one row per entry under its SleepIntervals
        /// node. Rows go straight into the caller's list, so an exception part way through keeps
        /// the rows added so far, and the exception is only logged.
        /// </summary>
        private void ParseSystemSleepDiagnosticsReport(FileInfo systemSleepDiagnosticsReportFile, ref List<SystemSleepDiagnosticsDataClass> dataclasses)
        {
            try
            {
                var xmlDoc = new XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(systemSleepDiagnosticsReportFile.FullName);
                XmlNode systemSleepDiagnosticsRootNode = xmlDoc.DocumentElement;
                XmlNamespaceManager nsManager = new XmlNamespaceManager(xmlDoc.NameTable);
                // The report's elements sit in the root element's namespace, so that namespace is
                // bound to the prefix "ab" for the XPath lookup.
                nsManager.AddNamespace("ab", systemSleepDiagnosticsRootNode.NamespaceURI);
                XmlNode userAbsenceSessionsNode = xmlDoc.SelectSingleNode("//ab:UserAbsenceSessions", nsManager);
                SystemSleepDiagnosticsDataClass tempDataClass = null;
                if (userAbsenceSessionsNode.HasChildNodes)
                {
                    // -5 marks that no session has been seen yet; it is only compared, never used
                    // as a real state.
                    int prevSleepState = -5;
                    for (int sessionNodesCounter = 0; sessionNodesCounter < userAbsenceSessionsNode.ChildNodes.Count; sessionNodesCounter++)
                    {
                        XmlAttributeCollection sessionNodesAttribColl = userAbsenceSessionsNode.ChildNodes[sessionNodesCounter].Attributes;
                        var xmlAttributeNotPresentLocalTimestamp = sessionNodesAttribColl["NotPresentLocalTimestamp"];
                        DateTime sessionStartTime = Convert.ToDateTime(xmlAttributeNotPresentLocalTimestamp.Value);
                        var xmlAttributeNotPresentDuration = sessionNodesAttribColl["NotPresentDuration"];
                        // Session length in seconds, as converted by GetDurationInSeconds from the
                        // report's duration text.
                        long sessionStateEnterDuration = (long)PowerCfgHelperExtention.GetDurationInSeconds(this, _log, xmlAttributeNotPresentDuration.Value);
                        var xmlAttributeSleepState = sessionNodesAttribColl["SleepState"];
                        int sleepStateEnteredInSession = Convert.ToInt32(xmlAttributeSleepState.Value);

                        // Short sessions are skipped but still recorded as the previous state,
                        // which feeds the Standby_S0 rule below.
                        if (sessionStateEnterDuration < NotPresentDurationMinValueInSec)
                        {
                            prevSleepState = sleepStateEnteredInSession;
                            continue;
                        }

                        // A Standby_S0 session is skipped when it comes first or follows another
                        // Standby_S0 session. For the sequence Standby_S0, Standby_S0, other,
                        // Standby_S0, the first two are skipped, and the last is kept because it
                        // follows the other state.
                        if (Convert.ToInt32(PredefinedSleepState.Standby_S0) == sleepStateEnteredInSession && (-5 == prevSleepState || Convert.ToInt32(PredefinedSleepState.Standby_S0) == prevSleepState))
                        {
                            prevSleepState = sleepStateEnteredInSession;
                            continue;
                        }

                        // Only elements named Session produce rows.
                        if (userAbsenceSessionsNode.ChildNodes[sessionNodesCounter].Name != "Session")
                        {
                            prevSleepState = sleepStateEnteredInSession;
                            continue;
                        }

                        XmlNodeList sessionChildNodes = userAbsenceSessionsNode.ChildNodes[sessionNodesCounter].ChildNodes;
                        // Set from the Runtime node, so any SleepIntervals entries handled before
                        // a Runtime node get an empty session activity level.
                        string sessionLevelActivityLevelValue = string.Empty;

                        foreach (XmlNode userSessionSubItems in sessionChildNodes)
                        {
                            if (userSessionSubItems.Name == "Runtime")
                            {
                                // The ActivityLevel attribute on PowerRequests is the session-wide
                                // level; its child elements are the individual requests.
                                var powerRequestsNode = userSessionSubItems["PowerRequests"];
                                XmlAttributeCollection attribCollOfPowerRequestNode = powerRequestsNode.Attributes;
                                foreach (XmlAttribute pwrReqNodeAttrib in attribCollOfPowerRequestNode)
                                {
                                    if (pwrReqNodeAttrib.Name == "ActivityLevel")
                                    {
                                        sessionLevelActivityLevelValue = pwrReqNodeAttrib.Value;
                                    }
                                }
                                foreach (XmlNode powerRequestNodeSubItems in powerRequestsNode)
                                {
                                    // A fresh row for each request, seeded with the session-level
                                    // values.
                                    tempDataClass = new SystemSleepDiagnosticsDataClass();
                                    tempDataClass.DateTime = sessionStartTime;
                                    tempDataClass.NotPresentDuration = sessionStateEnterDuration;
                                    tempDataClass.SleepStateEntered = sleepStateEnteredInSession;
                                    tempDataClass.SessionActivityLevel = sessionLevelActivityLevelValue;

                                    foreach (XmlAttribute entryAttribs in powerRequestNodeSubItems.Attributes)
                                    {
                                        FillPowerRequestInformation(entryAttribs, tempDataClass);
                                    }
                                    // SleepState "-" marks this as a power-request row; the
                                    // sleep-interval fields keep their "-" defaults.
                                    tempDataClass.SleepState = "-";
                                    // Case-insensitive substring test, so values such as "Low" are
                                    // dropped while the switch is on.
                                    if (DisableLowCallerActivityPayload && tempDataClass.CallerActivityLevel.ToLower().Trim().Contains("low"))
                                    {
                                        continue;
                                    }
                                    dataclasses.Add(tempDataClass);
                                }
                            }
                            else if (userSessionSubItems.Name == "SleepIntervals")
                            {
                                foreach (XmlNode intervalEntryNode in userSessionSubItems.ChildNodes)
                                {
                                    tempDataClass = new SystemSleepDiagnosticsDataClass();
                                    tempDataClass.DateTime = sessionStartTime;
                                    tempDataClass.NotPresentDuration = sessionStateEnterDuration;
                                    tempDataClass.SleepStateEntered = sleepStateEnteredInSession;
                                    tempDataClass.SessionActivityLevel = sessionLevelActivityLevelValue;
                                    // Receives the raw duration text, which the wake-source lookup
                                    // converts on its own.
                                    string SleepDuration = string.Empty;
                                    foreach (XmlAttribute intervalEntryAttribs in intervalEntryNode.Attributes)
                                    {
                                        FillSleepInvervalInfo(intervalEntryAttribs, tempDataClass, ref SleepDuration);
                                    }
                                    // The power-request fields are set to "-" so interval rows
                                    // carry placeholders instead of nulls.
                                    tempDataClass.Type = "-";
                                    tempDataClass.Caller = "-";
                                    tempDataClass.CallerActivityLevel = "-";
                                    // Looks for a wake event within ten minutes of the interval's
                                    // end; the result is "-" when nothing matches or no start time
                                    // or duration was read.
                                    tempDataClass.LastWakeArmed = GetLastWakeUpSourceFromEventLogs(tempDataClass.StartTime, SleepDuration);
                                    dataclasses.Add(tempDataClass);
                                }
                            }
                        }
                        // Also updated for processed sessions, so the Standby_S0 rule for the next
                        // session sees this one.
                        prevSleepState = sleepStateEnteredInSession;
                    }
                }
            }
            catch (Exception ex)
            {
                _log?.Error("Exception occurred in ParseSystemSleepDiagnosticsReport(). Exception :: " + ex.Message);
                _eventLog?.LogWindowsEventError("Exception occurred in ParseSystemSleepDiagnosticsReport().  Exception :: " + ex.Message, WindowsEventCodes.SYSTEM_SLEEP_DIAGNOSTICS_PROVIDER_ERROR);
            }
        }

        /// <summary>
        /// Copies one attribute of a power-request element into the row by attribute name and
        /// ignores unknown names. Conversion errors are logged and rethrown, which ends parsing in
        /// ParseSystemSleepDiagnosticsReport.
        /// </summary>
        private void FillPowerRequestInformation(XmlAttribute attribute, SystemSleepDiagnosticsDataClass dataClass)
        {
            try
            {
                switch (attribute.Name)
                {
                    case "LocalStartTime":
                        dataClass.StartTime = Convert.ToDateTime(attribute.Value);
                        break;
                    case "Duration":
                        dataClass.Duration = (long)PowerCfgHelperExtention.GetDurationInSeconds(this, _log, attribute.Value);
                        break;
                    case "Type":
                        dataClass.Type = attribute.Value;
                        break;
                    case "Caller":
                        dataClass.Caller = attribute.Value;
                        break;
                    case "ActivityLevel":
                        dataClass.CallerActivityLevel = attribute.Value;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                _log?.Error("Exception occurred in FillPowerRequestInformation(). Exception :: " + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Follows the same pattern for a sleep-interval entry; the Duration case also returns the
        /// unconverted text through SleepDuration for the wake-source lookup.
        /// </summary>
        private void FillSleepInvervalInfo(XmlAttribute attribute, SystemSleepDiagnosticsDataClass dataClass, ref string SleepDuration)
        {
            try
            {
                switch (attribute.Name)
                {
                    case "LocalStartTime":
                        dataClass.StartTime = Convert.ToDateTime(attribute.Value);
                        break;
                    case "Duration":
                        dataClass.Duration = (long)PowerCfgHelperExtention.GetDurationInSeconds(this, _log, attribute.Value);
                        SleepDuration = attribute.Value;
                        break;
                    case "State":
                        dataClass.SleepState = attribute.Value;
                        break;
                    case "Action":
                        dataClass.Action = attribute.Value;
                        break;
                    case "Reason":
                        dataClass.Reason = attribute.Value;
                        break;
                    case "Status":
                        dataClass.Status = attribute.Value;
                        break;
                    case "ProbablyClean":
                        dataClass.ProbablyClean = attribute.Value;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                _log?.Error("Exception occurred in FillSleepInvervalInfo(). Exception :: " + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Takes the interval end as start plus duration and accepts an event logged from ten
        /// minutes before to ten minutes after it. For a start of 02:00:00 and 3600 seconds, the
        /// end is 03:00:00 and the window runs from 02:50:00 to 03:10:00. Each query stops at its
        /// first match, and a later query's non-empty match overwrites an earlier one.
        /// </summary>
        private string GetLastWakeUpSourceFromEventLogs(DateTime? startTime, string duration)
        {
            var result = "-";
            try
            {
                if (_lastWakeSourceProviderDataQuery != null && string.IsNullOrWhiteSpace(duration) == false && startTime.HasValue)
                {
                    var startingTimeOfSession = (DateTime)startTime;
                    var endTimeOfSession = startingTimeOfSession.AddSeconds(PowerCfgHelperExtention.GetDurationInSeconds(this, _log, duration));
                    DateTime minDateTimeForLastWakeUpSource = endTimeOfSession.AddMinutes(-10);
                    DateTime maxDateTimeForLastWakeUpSource = endTimeOfSession.AddMinutes(10);
                    foreach (ProviderDataQuery providerDataQuery in _lastWakeSourceProviderDataQuery)
                    {
                        // The queries are shared across all intervals, so each one is rewound
                        // before searching.
                        providerDataQuery.Reset();
                        while (providerDataQuery.MoveNext())
                        {
                            try
                            {
                                var currentSessionEndTimeInEventLog = providerDataQuery.ReadDateTime("DateTime");
                                if (currentSessionEndTimeInEventLog <= maxDateTimeForLastWakeUpSource && currentSessionEndTimeInEventLog >= minDateTimeForLastWakeUpSource)
                                {
                                    var wakeUpSourceTypeVal = providerDataQuery.ReadString("WakeSourceType");
                                    var wakeUpSourceTextVal = providerDataQuery.ReadString("WakeSourceText");
                                    // The result is "type#text", or just the type when the text is
                                    // empty. An empty type leaves the result unchanged but still
                                    // ends this query's search.
                                    if (wakeUpSourceTypeVal.Length >= 1)
                                    {
                                        if (wakeUpSourceTextVal.Length >= 1)
                                        {
                                            result = wakeUpSourceTypeVal + "#" + wakeUpSourceTextVal;
                                        }
                                        else
                                        {
                                            result = wakeUpSourceTypeVal;
                                        }
                                    }
                                    break;
                                }
                            }
                            catch (Exception ex)
                            {
                                _log?.Error("Exception occurred in GetLastWakeUpSourceFromEventLogs(). Exception :: " + ex.Message);
                                // A read error abandons only this query; the remaining queries are
                                // still tried.
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log?.Error("Exception occurred in GetLastWakeUpSourceFromEventLogs(). Exception :: " + ex.Message);
                _eventLog?.LogWindowsEventError("Exception occurred in GetLastWakeUpSourceFromEventLogs().  Exception :: " + ex.Message, WindowsEventCodes.SYSTEM_SLEEP_DIAGNOSTICS_PROVIDER_ERROR);
            }
            return result;
        }

        /// <summary>
        /// Never returns null: a missing key yields an empty list.
        /// </summary>
        private List<EventFilterOption> ReadFilterConfiguration()
        {
            return TaConfigurationFile.Instance.ReadList<EventFilterOption>("providers.SystemSleepDiagnostics.filters") ?? new List<EventFilterOption>();
        }

        /// <summary>
        /// Builds one event query per configured channel, limited to events created within the last
        /// LookbackDays days. Channels that do not exist are logged and skipped, and a failing
        /// channel does not stop the others. When no filters were loaded, the query list stays as
        /// it was, which is null on a fresh instance.
        /// </summary>
        private void GetAndStoreLastWakeSourceEventLogs(int LookbackDays)
        {
            if (_sleepStateDiagnosticsFilters != null)
            {
                _lastWakeSourceProviderDataQuery = new List<ProviderDataQuery>();
                foreach (EventFilterOption eventFilterOption in _sleepStateDiagnosticsFilters)
                {
                    if (!CheckIfChannelExists(eventFilterOption.ChannelName))
                    {
                        _log.WarnFormat("Channel '{0}' does not exist, ignoring.", eventFilterOption.ChannelName);
                        _eventLog?.LogWindowsEventError("Channel does not exist, ignoring." + eventFilterOption.ChannelName, WindowsEventCodes.SYSTEM_SLEEP_DIAGNOSTICS_PROVIDER_ERROR);
                        continue;
                    }
                    eventFilterOption.LookbackDays = LookbackDays;
                    try
                    {
                        // An XPath time condition put in front of the configured filter. For 7
                        // look-back days it reads TimeCreated[@SystemTime > '<now minus 7 days in
                        // UTC, round-trip format>'] and <configured filter>.
                        string timeFilter = " TimeCreated[@SystemTime > '";
                        DateTime lookBackDate = DateTime.Now;
                        lookBackDate = lookBackDate.AddDays((int)eventFilterOption.LookbackDays * -1);
                        // Converted to UTC because the event SystemTime attribute is stored in
                        // UTC.
                        lookBackDate = lookBackDate.ToUniversalTime();
                        timeFilter = timeFilter + lookBackDate.ToString("o") + "']";

                        // Overwrites the option's Filter in place, so the option object now
                        // carries the time condition as well.
                        eventFilterOption.Filter = timeFilter + " and " + eventFilterOption.Filter;
                        var providerDataQuery = GetDataQuery(eventFilterOption);
                        if (providerDataQuery != null)
                        {
                            _lastWakeSourceProviderDataQuery.Add(providerDataQuery);
                        }
                    }
                    catch (Exception ex)
                    {
                        _log?.Error("Exception occurred in GetAndStoreLastWakeSourceEventLogs(). Exception :: " + ex.Message);
                        _eventLog?.LogWindowsEventError("Exception occurred in GetAndStoreLastWakeSourceEventLogs().  Exception :: " + ex.Message, WindowsEventCodes.SYSTEM_SLEEP_DIAGNOSTICS_PROVIDER_ERROR);
                    }
                }
            }
        }

        private bool CheckIfChannelExists(string channelName)
        {
            // True when an event log with this name exists on the local machine.
            return (System.Diagnostics.EventLog.Exists(channelName));
        }

        private ProviderDataQuery GetDataQuery(EventFilterOption config)
        {
            _log.DebugFormat("Reading channel {0} filter {1}", config.ChannelName, config.Filter);
            return new ProviderDataQuery(config, Commons.Enums.ProviderDataQueryType.SleepDiagnosticsEvents);
        }

        /// <summary>
        /// Replaces each row's Caller with the executable's file description when one can be found;
        /// otherwise the raw value stays. Always returns true; an exception is only logged and
        /// leaves the remaining rows unchanged.
        /// </summary>
        private bool UpdateDataclassesForCallerNameMapping(List<SystemSleepDiagnosticsDataClass> dataclasses)
        {
            bool status = true;
            try
            {
                foreach (SystemSleepDiagnosticsDataClass tempDataClass in dataclasses)
                {
                    string callerFileName = GetFileDescription(tempDataClass.Caller);
                    if (callerFileName != string.Empty)
                    {
                        tempDataClass.Caller = callerFileName;
                    }
                }
            }
            catch (Exception ex)
            {
                _log?.Error("Exception occurred in UpdateDataclassesForCallerNameMapping(). Exception :: " + ex.Message);
                _eventLog?.LogWindowsEventError("Exception occurred in UpdateDataclassesForCallerNameMapping().  Exception :: " + ex.Message, WindowsEventCodes.SYSTEM_SLEEP_DIAGNOSTICS_PROVIDER_ERROR);
            }
            return status;
        }

        /// <summary>
        /// Maps the device-style path through NativeHelperDevicePathMapExtension.FromDevicePath and
        /// reads FileDescription from the file's version information. A missing file, a missing
        /// description or any error yields an empty string.
        /// </summary>
        private string GetFileDescription(string filePath)
        {
            string fileDescription = string.Empty;
            try
            {
                var convertedPath = NativeHelperDevicePathMapExtension.FromDevicePath(filePath);
                if (File.Exists(convertedPath))
                {
                    fileDescription = FileVersionInfo.GetVersionInfo(convertedPath).FileDescription ?? string.Empty;
                }
            }
            catch (Exception ex)
            {
                _log?.Error("Exception occurred in GetFileDescription(). Exception :: " + ex.Message);
            }
            return fileDescription;
        }
    }
}
