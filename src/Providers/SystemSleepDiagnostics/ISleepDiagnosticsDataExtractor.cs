/*
 * Contract for pulling sleep diagnostics rows: the out list carries the rows, and the bool tells
 * whether extraction succeeded.
 */
using System.Collections.Generic;
using IXVEVO.TouchpointAnalyticsClient.DataClasses.SystemSleepDiagnostics;

namespace IXVEVO.TouchpointAnalyticsClient.Providers.SystemSleepDiagnostics
{
    public interface ISleepDiagnosticsDataExtractor
    {
        /// <summary>
        ///     Extract data
        /// </summary>
        bool ExtractData(out List<SystemSleepDiagnosticsDataClass> dataclasses);
    }
}
