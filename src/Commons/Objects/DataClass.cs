using System;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Objects
{
    /// <summary>
    /// Base of every record a provider hands to the client.
    /// </summary>
    public abstract class DataClass
    {
        /// <summary>
        /// Version of the record's layout.
        /// </summary>
        public abstract string ClassVersion { get; }

        /// <summary>
        /// The time the record stands for.
        /// </summary>
        public abstract DateTime DateTime { get; set; }
    }
}
