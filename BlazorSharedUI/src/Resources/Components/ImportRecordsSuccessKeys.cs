/*
 * Internal text constants for a finished import: continue, success and completion messages.
 */
namespace BlazorSharedUI.Resources.Components
{
    internal class ImportRecordsSuccessKeys
    {
        public const string NoMoreInputs = "NoMoreInputst";
        public const string ContinueImport = "ContinueImport";
        public const string SuccessUpload = "SuccessUpload";
        public const string ImportComplete = "ImportComplete";
    }
}
