/*
 * Defines string constants for the data import page: title and description, organization, device
 * and file prompts, drag-and-drop text, upload and result messages, copy and export options, and
 * the way back to data management. The values mix spaced and run-together words, such as
 * DataManagement, so each must be reused exactly as written.
 */
namespace BlazorSharedUI.Resources.Pages;
public class ImportDataKeys
{
    public const string PageTitle = "Page Title";
    public const string PageDescription = "Page Description";
    public const string OrganizationPrompt = "Organization Prompt";
    public const string OrganizationLabel = "Organization Label";
    public const string FilePrompt = "File Prompt";
    public const string DragDropText = "DragDrop Text";
    /// <summary>
    /// The value is plural, Errors Found, while the member name is singular.
    /// </summary>
    public const string ErrorFound = "Errors Found";
    public const string ImportComplete = "Import Complete";
    public const string FinishImport = "Finish Import";
    public const string InvalidFile = "Invalid File";
    public const string UnknownError = "Unknown Error";
    public const string UploadedFiles = "Uploaded Files";
    public const string ImportSuccess = "Import Success";
    public const string UploadMore = "Uploaded More";
    public const string PeopleDashboard = "People Dashboard";
    public const string UploadingFilesWarning = "Uploading Files Warning";
    public const string ImportFileGuide = "Import File Guide";
    public const string DevicePrompt = "Device Prompt";
    public const string NoFitTests = "No Fit Tests";
    public const string ImportMdbNativeError = "Mdb Not Supported for Native";
    public const string CleanCopy = "Clean Copy";
    public const string FullCopy = "Full Copy";
    public const string ExportData = "Export Data";
    /// <summary>
    /// The value says Internal File Location rather than following the member name's wording.
    /// </summary>
    public const string DBFileLocation = "Internal File Location";
    public const string ImportFromFile = "Import From File";
    public const string BeginImport = "Begin Import";
    public const string DataManagement = "DataManagement";
    public const string PageSummary = "PageSummary";
    public const string ReturnDataManagement = "ReturnDataManagement";
}
