/*
 * Defines string constants for the import completion modal: the success message, labels for
 * imported people, tests and respirators, the navigation choices, the organization label and the
 * header.
 */
namespace BlazorSharedUI.Resources.Shared;
public class ImportDataCompleteModalKeys
{
    public const string ImportSuccess = "Import Success";
    public const string UploadMore = "Upload More";
    public const string PeopleDashboard = "People Dashboard";
    public const string PeopleImported = "People Imported";
    public const string TestsImported = "Tests Imported";
    public const string RespiratorsImported = "Respirators Imported";
    public const string OrganizationLabel = "Organization Label";
    public const string Close = "Close";
    public const string Header = "Header";
}
