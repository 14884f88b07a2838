/*
 * Runs one wevtutil query when constructed and keeps every matching event in memory as XML. The
 * caller then steps through the events with MoveNext and reads fields of the current one. The
 * cursor starts before the first event, so MoveNext must return true before any read. Reset moves
 * the cursor back without running the query again.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Xml;
using IXVEVO.TouchpointAnalyticsClient.Commons.Enums;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Objects
{
    /// <summary>
    /// The events of one channel that match a filter, read with wevtutil and walked forward, oldest
    /// first, from the start again after Reset. "DateTime" reads the time the event was logged; any
    /// other name reads the event's data item of that name.
    /// </summary>
    public class ProviderDataQuery
    {
        private const string EVENT_NAMESPACE = "http://schemas.microsoft.com/win/2004/08/events/event";
        private readonly XmlNodeList _events;
        private readonly XmlNamespaceManager _namespaceManager;
        /// <summary>
        /// -1 means before the first event, and MoveNext stops at _events.Count, one past the last.
        /// </summary>
        private int _position = -1;

        public ProviderDataQuery(EventFilterOption eventFilterOption, ProviderDataQueryType queryType)
        {
            QueryType = queryType;
            var xmlDoc = new XmlDocument();
            // With no resolver, loading the output fetches nothing outside the text itself.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(QueryEvents(eventFilterOption));
            _namespaceManager = new XmlNamespaceManager(xmlDoc.NameTable);
            // The /e:Events wrapper has no namespace, while each Event element and its children
            // are in the event schema namespace, so only those get the prefix.
            _namespaceManager.AddNamespace("e", EVENT_NAMESPACE);
            _events = xmlDoc.SelectNodes("/Events/e:Event", _namespaceManager);
        }

        public ProviderDataQueryType QueryType { get; }

        public bool MoveNext()
        {
            // Capping at Count keeps repeated calls past the end returning false.
            if (_position < _events.Count)
            {
                _position++;
            }
            return _position < _events.Count;
        }

        public void Reset()
        {
            _position = -1;
        }

        public DateTime ReadDateTime(string name)
        {
            // SystemTime is UTC text ending in Z; RoundtripKind keeps it as UTC so that
            // ToLocalTime shifts it correctly.
            return DateTime.Parse(Read(name), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToLocalTime();
        }

        public string ReadString(string name)
        {
            return Read(name) ?? string.Empty;
        }

        private string Read(string name)
        {
            var xpath = name == "DateTime" ? "e:System/e:TimeCreated/@SystemTime" : "e:EventData/e:Data[@Name='" + name + "']";
            return _events[_position].SelectSingleNode(xpath, _namespaceManager)?.InnerText;
        }

        private static string QueryEvents(EventFilterOption eventFilterOption)
        {
            // For a Filter of "EventID=1" the query becomes *[System[EventID=1]]; /e:Events wraps
            // all events in one root so the output parses as a single document.
            var startInfo = new ProcessStartInfo("wevtutil", "qe \"" + eventFilterOption.ChannelName + "\" /q:\"*[System[" + eventFilterOption.Filter + "]]\" /f:xml /e:Events")
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true
            };
            using (var process = Process.Start(startInfo))
            {
                // Reading all output before waiting keeps a full pipe from stalling the child
                // process.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
