/*
 * Defines string constants for syncing data to a device: selecting people, the people, respirator
 * and protocol sections, database naming, clean, full or manual copies, whether tests are
 * included, and the failure messages for name, file and write errors.
 */
namespace BlazorSharedUI.Resources.Shared;
public class SyncDataToDeviceKeys
{
    public const string SelectPeople = "SelectPeople";
    public const string SyncData = "SyncData";
    public const string People = "People";
    public const string Respirators = "Respirators";
    public const string Protocols = "Protocols";
    public const string Sync = "Sync";
    public const string Selected = "Selected";
    public const string DatabaseName = "Database Name";
    public const string CleanCopy = "Clean Copy";
    public const string FullCopy = "Full Copy";
    public const string Manual = "Manual";
    public const string IncludeTests = "Include Tests";
    public const string SyncFailed = "Sync Failed";
    public const string FailName = "Fail Name";
    public const string FailFile = "Fail File";
    public const string FailWrite = "Fail Write";

}
