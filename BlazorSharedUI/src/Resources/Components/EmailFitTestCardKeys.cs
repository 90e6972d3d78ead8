/*
 * Text constants for emailing a single report or card, with a separate sent message for each.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class EmailFitTestCardKeys
    {
        public const string Send = "Send";
        public const string EmailReport = "Email Report";
        public const string EnterEmail = "EnterEmail";
        public const string ReportSent = "ReportSent";
        public const string EmailRecievedMessage = "EmailRecievedMessage";
        public const string EmailError = "EmailError";
        /// <summary>
        /// CardSent and EmailCard cover the card path, while ReportSent and EmailReport cover the
        /// report path.
        /// </summary>
        public const string CardSent = "CardSent";
        public const string EmailCard = "Email Card";
    }
}
