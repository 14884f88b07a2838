/*
 * Connects the sleep diagnostics extractor to the provider framework. Each collection run builds a
 * fresh extractor, with this provider as its event logger, and hands the rows to the base class's
 * new-versus-stored filtering only when extraction succeeded. GetSystemSleepDiagnosticsData is
 * virtual, so another ISleepDiagnosticsDataExtractor can be passed in place of the real one.
 */
using System;
using System.Collections.Generic;
using IXVEVO.TouchpointAnalyticsClient.Commons;
using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces;
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
using IXVEVO.TouchpointAnalyticsClient.DataClasses.SystemSleepDiagnostics;

namespace IXVEVO.TouchpointAnalyticsClient.Providers.SystemSleepDiagnostics
{
    /// <summary>
    /// SystemSleepDiagnosticsProvider
    /// </summary>
    public class SystemSleepDiagnosticsProvider : Provider
    {
        /// <inheritdoc />
        public override string Name => "SystemSleepDiagnostics";

        /// <inheritdoc />
        public override Type DataClassType => typeof(SystemSleepDiagnosticsDataClass);

        /// <inheritdoc />
        public override WindowsEventCodes DefaultErrorCode => WindowsEventCodes.SYSTEM_SLEEP_DIAGNOSTICS_PROVIDER_DEFAULT_ERROR;

        /// <inheritdoc />
        public override void CollectNewDataClasses(ProviderStateFile providerStateFile, IDataClassCollector dataClassColector)
        {
            try
            {
                // A new extractor per run, so cached settings and event queries never carry over
                // between runs.
                var extractor = new SleepDignosticsDataExtractor(LOG, this, AdditionalDataFolder);
                var status = GetSystemSleepDiagnosticsData(extractor, out List<SystemSleepDiagnosticsDataClass> dataclasses);
                // Guards the count log against a null list coming from an overriding
                // GetSystemSleepDiagnosticsData.
                dataclasses = dataclasses ?? new List<SystemSleepDiagnosticsDataClass>();
                LOG.Info($"Total SleepDignosticsData instance count :: {dataclasses.Count}");
                // On failure the rows are discarded, and nothing reaches the collector or the
                // provider state file.
                if (status)
                {
                    CollectOnlyNewAndStoreOldDataClasses(dataclasses, providerStateFile, dataClassColector);
                }
            }
            catch (Exception ex)
            {
                LOG.Error($"Exception occurred in CollectNewDataClasses() method.");
                LogWindowsEventError($"Exception occurred in CollectNewDataClasses() method." + ex.Message, WindowsEventCodes.SYSTEM_SLEEP_DIAGNOSTICS_PROVIDER_ERROR);
            }
        }

        public virtual bool GetSystemSleepDiagnosticsData(ISleepDiagnosticsDataExtractor instance, out List<SystemSleepDiagnosticsDataClass> dataclasses)
        {
            return instance.ExtractData(out dataclasses);
        }
        private static readonly ILog LOG = LogManager.GetLogger(typeof(SystemSleepDiagnosticsProvider));
    }
}
