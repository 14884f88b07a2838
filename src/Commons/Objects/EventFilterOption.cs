namespace IXVEVO.TouchpointAnalyticsClient.Commons.Objects
{
    /// <summary>
    /// One event-log query of the settings: the channel, and the conditions inside *[System[...]].
    /// </summary>
    public class EventFilterOption
    {
        public string ChannelName { get; set; }

        public string Filter { get; set; }

        public int? LookbackDays { get; set; }
    }
}
