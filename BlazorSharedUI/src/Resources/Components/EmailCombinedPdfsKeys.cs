/*
 * Text constants for emailing combined documents: send, address entry, sent confirmation, error
 * and information.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class EmailCombinedPdfsKeys
    {
        /// <summary>
        /// Send, EnterEmail, EmailRecievedMessage and EmailError repeat values in
        /// EmailFitTestCardKeys, yet each class keeps its own copy.
        /// </summary>
        public const string Send = "Send";
        public const string EmailDocuments = "Email Documents";
        public const string EnterEmail = "EnterEmail";
        public const string DocumentsSent = "DocumentsSent";
        public const string EmailRecievedMessage = "EmailRecievedMessage";
        public const string EmailError = "EmailError";
        public const string DocumentsInfo = "Documents Information";
    }
}
