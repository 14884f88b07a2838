using System;
using System.Globalization;
using Newtonsoft.Json;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Json
{
    /// <summary>
    /// Writes a DateTime? as an ISO 8601 UTC string (a time of unspecified kind counts as local)
    /// and null as null. Reading gives back the same instant in local time.
    /// </summary>
    public class TouchpointAnalyticsClientDateTimeConverter : JsonConverter
    {
        private const string FORMAT = "yyyy-MM-dd'T'HH:mm:ss.fffffff'Z'";

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime) || objectType == typeof(DateTime?);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            writer.WriteValue(((DateTime)value).ToUniversalTime().ToString(FORMAT, CultureInfo.InvariantCulture));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            switch (reader.Value)
            {
                case null:
                    return null;
                case DateTime dateTime:
                    return dateTime.ToLocalTime();
                case DateTimeOffset dateTimeOffset:
                    return dateTimeOffset.LocalDateTime;
                default:
                    return DateTime.Parse((string)reader.Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal).ToLocalTime();
            }
        }
    }
}
