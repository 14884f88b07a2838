/*
 * Runs one collection of SystemSleepDiagnosticsProvider from the command line. The single argument
 * names a data folder that holds the provider's state file and the provider's own subfolder. Each
 * record handed to the collector is printed to standard output as one JSON line, and log4net
 * output goes to standard error.
 */
using System;
using System.IO;
using System.Reflection;
using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
using IXVEVO.TouchpointAnalyticsClient.Providers.SystemSleepDiagnostics;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using Newtonsoft.Json;

namespace Example
{
    /// <summary>
    /// Does the client's part for one provider and no more: one collection run of
    /// SystemSleepDiagnosticsProvider, with each record passed on printed as JSON.
    /// Usage: Example.exe DATA_FOLDER
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Any other argument count prints the usage line and exits with code 2.
            if (args.Length != 1)
            {
                Console.Error.WriteLine("Usage: Example.exe DATA_FOLDER");
                return 2;
            }
            // Logging goes to standard error so that standard output carries only the JSON
            // records.
            var appender = new ConsoleAppender { Target = ConsoleAppender.ConsoleError, Layout = new PatternLayout("%-5level %message%newline") };
            appender.ActivateOptions();
            BasicConfigurator.Configure(log4net.LogManager.GetRepository(Assembly.GetEntryAssembly()), appender);

            var provider = new SystemSleepDiagnosticsProvider();
            provider.AdditionalDataFolder = Path.Combine(args[0], provider.Name);
            // The state file sits directly in this folder, and writing it does not create folders,
            // so the folder must exist before collecting.
            Directory.CreateDirectory(args[0]);
            var providerStateFile = new ProviderStateFile(Path.Combine(args[0], provider.Name + ".json"));
            provider.CollectNewDataClasses(providerStateFile, new ConsoleCollector());
            return 0;
        }

        private sealed class ConsoleCollector : IDataClassCollector
        {
            public void Collect(DataClass dataClass)
            {
                Console.WriteLine(JsonConvert.SerializeObject(dataClass));
            }
        }
    }
}
