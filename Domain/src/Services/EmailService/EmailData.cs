/*
 * Defines a mutable carrier for the addresses, names, link, subject and optional bodies of one
 * outgoing email, filled through its constructor and read by the email service to build sender,
 * recipients and template data.
 */
namespace Domain.Services.EmailService
{
    public class EmailData
    {
        public string? SenderEmail { get; set; }
        public string? CreatorEmail { get;set; }
        public string? CreatorName { get; set; }
        public string? ReceiverName { get; set; }
        public string? ReceiverEmail { get; set; }
        public string? URLLink { get; set; }
        public string? Subject { get; set; }
        public string? PlainTextContext { get; set; } 
        public string? HtmlContext { get;set; }

        /// <summary>
        /// Arguments are positional, so callers must keep this order; only subject, plain text and
        /// HTML default to null.
        /// </summary>
        public EmailData(string? senderEmail, string? creatorEmail, string? creatorName, string? recieverName, string? ReceiverEmail, string? URLLink, string? Subject = null, string? PlainText = null, string? HTML = null)
        {
            this.CreatorEmail = creatorEmail;
            this.CreatorName = creatorName;
            SenderEmail = senderEmail;
            ReceiverName = recieverName;  
            // The parameter has the same name as the property, so `this.` is required here;
            // without it the parameter would be assigned to itself and the property would stay
            // null.
            this.ReceiverEmail = ReceiverEmail;
            this.URLLink = URLLink;
            this.Subject = Subject;
            PlainTextContext = PlainText;
            HtmlContext = HTML;
        }
    }
}
