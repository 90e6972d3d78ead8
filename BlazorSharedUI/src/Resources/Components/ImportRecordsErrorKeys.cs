/*
 * Internal text constants describing import problems: unrecognized or duplicated people,
 * respirators, protocols and devices, validation issues, database and parsing errors, empty or
 * corrupt files and rejected extensions, with cancel, force-continue and go-back choices. Most
 * values mirror the member names, but several differ in case or wording.
 */
namespace BlazorSharedUI.Resources.Components
{
    internal class ImportRecordsErrorKeys
    {
        public const string CancelImport = "CancelImport";
        public const string ForceContinueImport = "ForceContinueImport";
        public const string ErrorOnImport = "ErrorOnImport";
        public const string ReviewIssue = "ReviewIssue";
        /// <summary>
        /// The value is "IssuesWithFittest" with a lower-case t, unlike the member name.
        /// </summary>
        public const string IssuesWithFittest = "IssuesWithFittest";
        /// <summary>
        /// WillNotImport and UnrecognizedProtocols hold values that are lower-case after the first
        /// letter, such as "Willnotimport".
        /// </summary>
        public const string WillNotImport = "Willnotimport";
        public const string UnrecognizedProtocols = "Unrecognizedprotocols";
        public const string ProtocolNotFound = "ProtocolNotFound";
        public const string UnrecognizedPeople = "UnrecognizedPeople";
        public const string DuplicatedPerson = "DuplicatedPerson";
        /// <summary>
        /// This value is also lower-case after the first letter: "Unrecognizedrespirator".
        /// </summary>
        public const string UnrecognizedRespirator = "Unrecognizedrespirator";
        public const string UnrecognizedDevice = "UnrecognizedDevice";
        public const string DuplicatePeopleErrorTableTitle = "DuplicatePeopleErrorTableTitle";
        public const string DuplicateRespiratorErrorTableTitle = "DuplicateRespiratorErrorTableTitle";
        /// <summary>
        /// IssuesWithValidation holds "ValidationIssues", with the words in reverse order.
        /// </summary>
        public const string IssuesWithValidation = "ValidationIssues";
        public const string UnrecognizedDeviceValidations = "UnrecognizedDeviceValidations";
        public const string ValidationError = "ValidationError";
        public const string WillImport = "WillImport";
        public const string ExistingFittest = "ExistingFittest";
        public const string IssuesWithPeople = "IssuesWithPeople";
        public const string IssuesWithRespirator = "IssuesWithRespirator";
        public const string IssuesWithProtocol = "IssuesWithProtocol";
        public const string DatabaseError = "DatabaseError";
        public const string ParsingError = "ParsingError";
        public const string EmptyDataError = "EmptyDataError";
        /// <summary>
        /// CorruptFile pairs with CorruptFileTitle, and NotAcceptedEXT pairs with
        /// NotAcceptedEXTMessage; each pair holds two distinct values.
        /// </summary>
        public const string CorruptFile = "CorruptFile";
        public const string CorruptFileTitle = "CorruptFileTitle";
        public const string NotAcceptedEXT = "NotAcceptedEXT";
        public const string NotAcceptedEXTMessage = "NotAcceptedEXTMessage";
        public const string GoBack = "GoBack";

    }
}
