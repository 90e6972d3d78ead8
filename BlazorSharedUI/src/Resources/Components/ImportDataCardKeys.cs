/*
 * Text constants for the data-import card: file and drag-drop prompts, errors, completion, device
 * choice and upload states.
 */
using System.Linq;

namespace BlazorSharedUI.Resources.Components
{
    public class ImportDataCardKeys
    {
        public const string FilePrompt = "File Prompt";
        public const string DragDropText = "DragDrop Text";
        /// <summary>
        /// The value is the plural "Errors Found", although the member name is singular.
        /// </summary>
        public const string ErrorFound = "Errors Found";
        public const string ImportComplete = "Import Complete";
        public const string Processed = "Processed";
        public const string FinishImport = "Finish Import";
        public const string InvalidFile = "Invalid File";
        public const string UnknownError = "Unknown Error";
        public const string UploadedFiles = "Uploaded Files";
        public const string ImportSuccess = "Import Success";
        /// <summary>
        /// Holds "Uploaded More", and callers get that exact value.
        /// </summary>
        public const string UploadMore = "Uploaded More";
        public const string ConnectedOnly = "Connected Only";
        public const string ChooseDevice = "Choose from devices";
    }
}
