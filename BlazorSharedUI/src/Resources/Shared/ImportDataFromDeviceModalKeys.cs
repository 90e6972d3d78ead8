/*
 * Holds the header, subtitle, databases label and action key for importing from a connected
 * device.
 */
namespace BlazorSharedUI.Resources.Shared;
public class ImportDataFromDeviceModalKeys
{
    public const string Header = "Import From Device";
    public const string Subtitle = "Choose a connected device";
    public const string Databases = "Databases";
    public const string ImportData = "Import Data";
}
