namespace IXVEVO.TouchpointAnalyticsClient.Commons.Wrapper
{
    /// <summary>
    /// Marks a class that asks about the device's operating system through OSHelper.
    /// </summary>
    public interface IDeviceOperatingSystem
    {
    }
}
