/*
 * Holds the title and records-sent keys for the data sync completion modal.
 */
namespace BlazorSharedUI.Resources.Shared;

public class DataSyncCompleteModalKeys
{
    public const string ModalTitle = "DataSyncComplete";
    public const string RecordsSent = "Records Sent";
}
