using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Configuration
{
    /// <summary>
    /// The client's settings in TaConfiguration.json beside the program. A key is a dotted path into
    /// the file, e.g. "providers.SystemSleepDiagnostics.tenants". The file is read at each call, so a
    /// changed setting applies at the next run; a missing file or key gives null.
    /// </summary>
    public class TaConfigurationFile
    {
        private const string CONFIGURATION_FILE = "TaConfiguration.json";

        public static TaConfigurationFile Instance { get; } = new TaConfigurationFile();

        private TaConfigurationFile() { }

        public List<T> ReadList<T>(string key)
        {
            return Read(key)?.ToObject<List<T>>();
        }

        public int? ReadInt(string key)
        {
            return Read(key)?.ToObject<int>();
        }

        public bool? ReadBool(string key)
        {
            return Read(key)?.ToObject<bool>();
        }

        private JToken Read(string key)
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CONFIGURATION_FILE);
            if (!File.Exists(path))
            {
                return null;
            }
            var token = JObject.Parse(File.ReadAllText(path)).SelectToken(key);
            return token == null || token.Type == JTokenType.Null ? null : token;
        }
    }
}
