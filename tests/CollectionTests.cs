/*
 * Checks what SystemSleepDiagnosticsProvider passes on from a written sleep diagnostics report.
 * The tests cover the fields of a power-request record and of a sleep-interval record, and check
 * that a later run passes on only the records absent from the last run. They also check the
 * record's JSON form with numeric keys. Each test builds the report through StandInMachine's
 * helpers and reads the records back with Collect.
 */
using System;
using System.IO;
using System.Linq;
using IXVEVO.TouchpointAnalyticsClient.DataClasses.SystemSleepDiagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IXVEVO.TouchpointAnalyticsClient.Tests
{
    public class CollectionTests : StandInMachine
    {
        private static readonly DateTime Start = new DateTime(2026, 12, 1, 22, 0, 0);

        [Fact]
        public void CollectorReceivesAPowerRequestAndASleepIntervalRecordOfTheReport()
        {
            WriteReport(Session(Start, "PT8H", 3,
                PowerRequests("Medium", PowerRequest(Start.AddMinutes(1), "PT4M10S", "Execution", "svchost", "High")),
                SleepIntervals(SleepInterval(Start.AddMinutes(5), "PT7H", "S3"))));

            var records = Collect();

            Assert.Equal(2, records.Count);
            var request = records[0];
            // Session fields are copied onto each record of the session: PT8H is 8 × 3600 = 28800
            // seconds.
            Assert.Equal((Start, 28800L, 3, "Medium"), (request.DateTime, request.NotPresentDuration.Value, request.SleepStateEntered, request.SessionActivityLevel));
            // PT4M10S gives 4 × 60 + 10 = 250 seconds.
            Assert.Equal((Start.AddMinutes(1), 250L, "Execution", "svchost", "High"), (request.StartTime.Value, request.Duration.Value, request.Type, request.Caller, request.CallerActivityLevel));
            // Fields that belong only to sleep intervals are "-" on a power-request record.
            Assert.Equal(new[] { "-", "-", "-", "-", "-", "-" }, new[] { request.SleepState, request.Action, request.Reason, request.Status, request.ProbablyClean, request.LastWakeArmed });
            var interval = records[1];
            Assert.Equal((Start, 28800L, 3, "Medium"), (interval.DateTime, interval.NotPresentDuration.Value, interval.SleepStateEntered, interval.SessionActivityLevel));
            // PT7H gives 7 × 3600 = 25200 seconds.
            Assert.Equal((Start.AddMinutes(5), 25200L, "S3"), (interval.StartTime.Value, interval.Duration.Value, interval.SleepState));
            // With no wake events written, LastWakeArmed stays "-".
            Assert.Equal(new[] { "Sleep", "Idle", "Success", "true", "-" }, new[] { interval.Action, interval.Reason, interval.Status, interval.ProbablyClean, interval.LastWakeArmed });
            Assert.Equal(new[] { "-", "-", "-" }, new[] { interval.Type, interval.Caller, interval.CallerActivityLevel });
        }

        [Fact]
        public void NextRunPassesOnOnlyTheRecordsTheLastRunDidNot()
        {
            var first = Session(Start, "PT1H", 3, PowerRequests("High", PowerRequest(Start, "PT1M", "Execution", "first", "High")));
            var second = Session(Start.AddDays(1), "PT1H", 3, PowerRequests("High", PowerRequest(Start.AddDays(1), "PT1M", "Execution", "second", "High")));
            WriteReport(first);
            // The first run passes on its one record and stores it.
            Assert.Single(Collect());

            WriteReport(first, second);
            var records = Collect();

            // With both sessions in the report, the first session's record matches the stored one
            // and is held back.
            Assert.Equal("second", Assert.Single(records).Caller);
            // A third run over the same report finds every record already stored and passes on
            // none.
            Assert.Empty(Collect());
        }

        [Fact]
        public void RecordSerialisesWithNumericKeysAndReadsBackEqual()
        {
            var record = new SystemSleepDiagnosticsDataClass
            {
                DateTime = Start, NotPresentDuration = 60, SleepStateEntered = 3, SessionActivityLevel = "High", StartTime = Start.AddMinutes(1),
                Duration = 30, Type = "Execution", Caller = "svchost", CallerActivityLevel = "High", SleepState = "-"
            };

            var text = JsonConvert.SerializeObject(record);
            // DateParseHandling.None keeps the timestamp as raw text so its exact format can be
            // compared.
            var json = JObject.Load(new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None });

            // StartTime under key 4 is written as UTC with seven fraction digits and a trailing Z.
            Assert.Equal(Start.AddMinutes(1).ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ"), (string)json["4"]);
            // Whole numbers read back as long, and keys 10 to 14, never set on this record, come
            // out as "-".
            Assert.Equal(new object[] { 60L, 3L, "High", 30L, "Execution", "svchost", "High", "-", "-", "-", "-", "-", "-" },
                new[] { "1", "2", "3", "5", "6", "7", "8", "9", "10", "11", "12", "13", "14" }.Select(key => ((JValue)json[key]).Value));
            // Value equality is what lets the records stored from the last run hide repeats in a
            // later run.
            Assert.Equal(record, JsonConvert.DeserializeObject<SystemSleepDiagnosticsDataClass>(text));
            record.StartTime = null;
            var withoutStart = JsonConvert.SerializeObject(record);
            // A null StartTime is written as JSON null and still reads back equal.
            Assert.Equal(JTokenType.Null, JObject.Parse(withoutStart)["4"].Type);
            Assert.Equal(record, JsonConvert.DeserializeObject<SystemSleepDiagnosticsDataClass>(withoutStart));
        }
    }
}
