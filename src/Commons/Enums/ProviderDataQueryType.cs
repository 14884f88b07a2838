/*
 * Names the kind of event query a ProviderDataQuery carries in QueryType.
 */
namespace IXVEVO.TouchpointAnalyticsClient.Commons.Enums
{
    public enum ProviderDataQueryType
    {
        SleepDiagnosticsEvents
    }
}
