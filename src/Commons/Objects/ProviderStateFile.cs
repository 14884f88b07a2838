using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Objects
{
    /// <summary>
    /// A provider's JSON file of the records it collected on its last run. A missing file holds none.
    /// </summary>
    public class ProviderStateFile
    {
        public ProviderStateFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>
        /// The records of the last run, read as a list of the given data class type.
        /// </summary>
        public List<DataClass> Read(Type dataClassType)
        {
            if (!File.Exists(Path))
            {
                return new List<DataClass>();
            }
            var records = (IEnumerable)JsonConvert.DeserializeObject(File.ReadAllText(Path), typeof(List<>).MakeGenericType(dataClassType));
            return records?.Cast<DataClass>().ToList() ?? new List<DataClass>();
        }

        public void Write(IEnumerable<DataClass> dataClasses)
        {
            File.WriteAllText(Path, JsonConvert.SerializeObject(dataClasses, Formatting.Indented));
        }
    }
}
