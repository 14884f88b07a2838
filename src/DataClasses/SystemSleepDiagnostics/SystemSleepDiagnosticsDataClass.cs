/*
 * Holds one row of system sleep diagnostics, which is either a power request active during a
 * user-absence session or one sleep interval of that session. It is serialized to JSON under the
 * numeric keys "1" to "14" plus the inherited DateTime. Equality and hashing compare all fifteen
 * values, so rows with identical values compare equal and hash alike.
 */
using System;
using IXVEVO.TouchpointAnalyticsClient.Commons.Json;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects.Attributes;
using Newtonsoft.Json;

namespace IXVEVO.TouchpointAnalyticsClient.DataClasses.SystemSleepDiagnostics
{
	/// <summary>
	/// SystemSleepDiagnosticsDataClass
	/// </summary>
	[DataClassKey("7.70")]
    public class SystemSleepDiagnosticsDataClass : DataClass
    {
        [JsonIgnore]
        private const string DEFAULT_STRING_VALUE = "-";

        /// <summary>
        /// Version string reported for this payload layout; neither hashing nor equality looks at
        /// it.
        /// </summary>
        public override string ClassVersion => "1.0";

        public override DateTime DateTime { get; set; }

        /// <summary>
        /// Length of the user-absence session in seconds, copied into every row built from that
        /// session.
        /// </summary>
        [JsonProperty("1")]
        public Int64? NotPresentDuration { get; set; }

        /// <summary>
        /// Sleep state number read from the session's SleepState attribute; 0 on an instance that
        /// was never filled.
        /// </summary>
        [JsonProperty("2")]
        public int SleepStateEntered { get; set; }

        [JsonProperty("3")]
        public string SessionActivityLevel { get; set; }

        /// <summary>
        /// Serialized through the client's own date-time converter instead of the default
        /// Newtonsoft date format.
        /// </summary>
        [JsonProperty("4")]
        [JsonConverter(typeof(TouchpointAnalyticsClientDateTimeConverter))]
        public DateTime? StartTime { get; set; }

        [JsonProperty("5")]
        public Int64? Duration { get; set; }

        [JsonProperty("6")]
        public string Type { get; set; }

        [JsonProperty("7")]
        public string Caller { get; set; }

        [JsonProperty("8")]
        public string CallerActivityLevel { get; set; }

        [JsonProperty("9")]
        public string SleepState { get; set; }

        /// <summary>
        /// The sleep-interval fields default to "-", so power-request rows, which never set them,
        /// still send a placeholder instead of null.
        /// </summary>
        [JsonProperty("10")]
        public string Action { get; set; } = DEFAULT_STRING_VALUE;

		[JsonProperty("11")]
        public string Reason { get; set; } = DEFAULT_STRING_VALUE;

        [JsonProperty("12")]
        public string Status { get; set; } = DEFAULT_STRING_VALUE;

        [JsonProperty("13")]
        public string ProbablyClean { get; set; } = DEFAULT_STRING_VALUE;

        [JsonProperty("14")]
        public string LastWakeArmed { get; set; } = DEFAULT_STRING_VALUE;


		/// <summary>
		/// Multiplies the running value by 397 and XORs in the next field's hash, with nulls
		/// contributing 0. The unchecked block lets the multiplication wrap instead of throwing on
		/// overflow. For example, if DateTime hashes to 1 and NotPresentDuration is null, the
		/// second step gives 1 * 397 ^ 0 = 397.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				int hashCode = DateTime.GetHashCode();

				hashCode = (hashCode * 397) ^ (NotPresentDuration.HasValue ? NotPresentDuration.GetHashCode() : 0);
				// A zero SleepStateEntered contributes 0, which is the same value int.GetHashCode
				// gives for zero.
				hashCode = (hashCode * 397) ^ (SleepStateEntered != default(int) ? SleepStateEntered.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (SessionActivityLevel != null ? SessionActivityLevel.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (StartTime.HasValue ? StartTime.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (Duration.HasValue ? Duration.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (Type != null ? Type.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (Caller != null ? Caller.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (CallerActivityLevel != null ? CallerActivityLevel.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (SleepState != null ? SleepState.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (Action != null ? Action.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (Reason != null ? Reason.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (Status != null ? Status.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (ProbablyClean != null ? ProbablyClean.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (LastWakeArmed != null ? LastWakeArmed.GetHashCode() : 0);

				return hashCode;
			}
		}

		/// <summary>
		/// Compares field by field. Nullable and string operands use value equality, so two nulls
		/// match, and a null argument is never equal.
		/// </summary>
		protected bool Equals(SystemSleepDiagnosticsDataClass obj)
		{
			if (obj != null)
			{
				return DateTime == obj.DateTime &&
					   NotPresentDuration == obj.NotPresentDuration &&
					   SleepStateEntered == obj.SleepStateEntered &&
					   SessionActivityLevel == obj.SessionActivityLevel &&
					   StartTime == obj.StartTime &&
					   Duration == obj.Duration &&
					   Type == obj.Type &&
					   Caller == obj.Caller &&
					   CallerActivityLevel == obj.CallerActivityLevel &&
					   SleepState == obj.SleepState &&
					   Action == obj.Action &&
					   Reason == obj.Reason &&
					   Status == obj.Status &&
					   ProbablyClean == obj.ProbablyClean &&
					   LastWakeArmed == obj.LastWakeArmed;
			}

			return false;
		}

		/// <summary>
		/// Requires the exact same runtime type, so an instance of a derived class never equals a
		/// base instance.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != GetType()) return false;
			return Equals((SystemSleepDiagnosticsDataClass)obj);
		}

		public SystemSleepDiagnosticsDataClass() { }
    }
}
