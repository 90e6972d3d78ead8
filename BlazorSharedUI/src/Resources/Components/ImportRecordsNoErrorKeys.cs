/*
 * Internal text constants for an import summary with no errors: new and updated fit tests, people,
 * protocols, respirators and validations, plus continue, cancel, see-details and no-data messages.
 */
namespace BlazorSharedUI.Resources.Components
{
    internal class ImportRecordsNoErrorKeys
    {
        public const string CancelImport = "CancelImport";
        public const string ContinueImport = "ContinueImport";
        public const string FitTest = "FitTest";
        public const string People = "People";
        public const string Respirators = "Respirators";
        public const string NoErrorOnImport = "NoErrorOnImport";
        public const string SeeDetails = "SeeDetails";
        public const string NewFitTests = "NewFitTests";
        public const string UpdatedFitTests = "UpdatedFitTests";
        public const string NewPeople = "NewPeople";
        public const string UpdatedPeople = "UpdatedPeople";
        public const string NewProtocols = "NewProtocols";
        public const string UpdatedProtocols = "UpdatedProtocols";
        /// <summary>
        /// NewRespirator and UpdatedRespirator are singular, unlike the plural People and
        /// Respirators entries above.
        /// </summary>
        public const string NewRespirator = "NewRespirator";
        public const string UpdatedRespirator = "UpdatedRespirator";
        /// <summary>
        /// NoDataToImport and MessageNoDataToImport are two distinct values.
        /// </summary>
        public const string NoDataToImport = "NoDataToImport";
        public const string MessageNoDataToImport = "MessageNoDataToImport";
        public const string NewValidation = "NewValidation";
        public const string UpdatedValidation = "UpdatedValidation";
    }
}
