using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces;
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;

namespace IXVEVO.TouchpointAnalyticsClient.Commons
{
    /// <summary>
    /// Base of the telemetry providers the client loads. It is also the providers' Windows event log:
    /// entries go to the Application log with the code as event id.
    /// </summary>
    public abstract class Provider : IEventLog
    {
        private const string EVENT_SOURCE = "TouchpointAnalyticsClient";

        public abstract string Name { get; }

        /// <summary>
        /// The type of the records this provider collects, used to read them back from the state file.
        /// </summary>
        public abstract Type DataClassType { get; }

        public abstract WindowsEventCodes DefaultErrorCode { get; }

        /// <summary>
        /// The folder where the provider keeps its own files. Set by the client.
        /// </summary>
        public string AdditionalDataFolder { get; set; }

        public abstract void CollectNewDataClasses(ProviderStateFile providerStateFile, IDataClassCollector dataClassColector);

        /// <summary>
        /// Passes to the collector each record that is not among those of the last run, then stores
        /// this run's records as the last run's.
        /// </summary>
        protected void CollectOnlyNewAndStoreOldDataClasses(IEnumerable<DataClass> dataClasses, ProviderStateFile providerStateFile, IDataClassCollector dataClassColector)
        {
            var records = dataClasses.ToList();
            var oldRecords = providerStateFile.Read(DataClassType);
            foreach (var record in records.Where(record => !oldRecords.Contains(record)))
            {
                dataClassColector.Collect(record);
            }
            providerStateFile.Write(records);
        }

        public void LogWindowsEventInformation(string message, WindowsEventCodes eventCode)
        {
            EventLog.WriteEntry(EVENT_SOURCE, message, EventLogEntryType.Information, (int)eventCode);
        }

        public void LogWindowsEventError(string message, WindowsEventCodes eventCode)
        {
            EventLog.WriteEntry(EVENT_SOURCE, message, EventLogEntryType.Error, (int)eventCode);
        }
    }
}
