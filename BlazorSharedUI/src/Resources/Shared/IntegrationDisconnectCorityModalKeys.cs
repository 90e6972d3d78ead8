/*
 * Holds string constants for disconnecting the integration: the header, the confirmation question,
 * and notes on what stops and on historical data that stays.
 */
namespace BlazorSharedUI.Resources.Shared;

public class IntegrationDisconnectCorityModalKeys
{
    public const string PageHeader = "Page Header";
    public const string AskToDisconnect = "Ask To Disconnect";
    public const string DataNoLongerSent = "Data No Longer Sent";
    public const string DataNoLongerPulled = "Data No Longer Pulled";
    public const string HistoricalDataRemains = "Historical Data Remains";
    public const string Disconnect = "Disconnect";

}
