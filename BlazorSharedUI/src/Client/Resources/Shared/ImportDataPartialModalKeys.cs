/*
 * Groups string constants for the partial-import modal: its prompt, buttons, header, per-record
 * error keys and notices of what will be imported. Its namespace includes Client, unlike the other
 * key classes here, so callers need that namespace in scope.
 */
namespace BlazorSharedUI.Client.Resources.Shared
{
    public class ImportDataPartialModalKeys
    {
        public const string ImportPrompt = "Import Prompt";
        public const string Import = "Import";
        public const string Close = "Close";
        public const string Header = "Header";
        public const string DuplicatePersonError = "Duplicate Person Error";
        public const string UnknownPersonError = "Unknown Person Error";
        public const string UnknownProtocolError = "Unknown Protocol Error";
        public const string UnknownRespiratorError = "Unknown Respirator Error";
        public const string UnknownDeviceError = "Unknown Device Error";

        public const string WillImportPersons = "Will Import Persons";
        public const string WillImportTests = "Will Import Tests";
        public const string WillImportRespirators = "Will Import Respirators";
    }
}
