namespace IXVEVO.TouchpointAnalyticsClient.Commons.PowerCfg
{
    /// <summary>
    /// Marks a class that runs powercfg reports through PowerCfgHelperExtention.
    /// </summary>
    public interface IPowerCfg
    {
    }
}
