namespace IXVEVO.TouchpointAnalyticsClient.Commons.Techpulse
{
    /// <summary>
    /// Marks a class that reads the device's enrolment data through TechpulseDataExtension.
    /// </summary>
    public interface ITechpulseData
    {
    }
}
