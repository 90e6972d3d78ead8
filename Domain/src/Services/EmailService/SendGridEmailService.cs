/*
 * Sends transactional emails as SendGrid dynamic templates through an injected client. Each
 * sending method reads addresses and text from an EmailData, looks up a template id in a fixed
 * table keyed by an enum, builds an anonymous object whose property names feed the template's
 * placeholders, and sends one message. The attachment variants encode a PDF stream as base64 and
 * address a list of recipients with shared data. The reminder method instead sends one message
 * carrying a separate data set per person. The methods returning Task<string> give back the
 * response status name.
 */
using Domain.Models.FitTest;
using Domain.Models.Reminders;
using Microsoft.Extensions.Options;
using SendGrid;
using SendGrid.Helpers.Mail;
using SharedLib.I18N;

namespace Domain.Services.EmailService
{
    public class SendGridEmailService : IEmailService
    {
        private readonly EmailOptions _options;
        private ISendGridClient client;
        /// <summary>
        /// Each member is a key into EmailTemplate, which has an entry for every member.
        /// </summary>
        private enum EmailType
        {
            NewCustomerInvite,
            TeamMemberOrgInvite,
            MelnelixAdminInvite,
            PasswordChange,
            ChangeEmail,
            FitTestReport,
            DigitalFitTestCard,
            CombinedPdfs
        }

        /// <summary>
        /// Lookups use the indexer, so a member without an entry here would throw
        /// KeyNotFoundException at send time.
        /// </summary>
        private Dictionary<EmailType, string> EmailTemplate = new Dictionary<EmailType, string>
        {
            {EmailType.NewCustomerInvite, "YOUR_SENDGRID_TEMPLATE_ID_NEW_CUSTOMER_INVITE"},
            {EmailType.TeamMemberOrgInvite, "YOUR_SENDGRID_TEMPLATE_ID_TEAM_MEMBER_ORG_INVITE"},
            {EmailType.MelnelixAdminInvite, "YOUR_SENDGRID_TEMPLATE_ID_ADMIN_INVITE"},
            {EmailType.FitTestReport, "YOUR_SENDGRID_TEMPLATE_ID_FIT_TEST_REPORT"},
            {EmailType.DigitalFitTestCard, "YOUR_SENDGRID_TEMPLATE_ID_DIGITAL_FIT_TEST_CARD"},
            {EmailType.PasswordChange, "a" }, 
            {EmailType.ChangeEmail, "a" },
            {EmailType.CombinedPdfs, "YOUR_SENDGRID_TEMPLATE_ID_COMBINED_PDFS" },
        };

        /// <summary>
        /// The options value is read once here; the client comes from dependency injection and is
        /// reused for every send.
        /// </summary>
        public SendGridEmailService(IOptions<EmailOptions> options, ISendGridClient client)
        {
            _options = options.Value;
            this.client = client;
        }
        public async Task<string> NewCustomerInvite(EmailData emailData, string OrgName)
        {
            // The sender address is also used as its display name.
            var from = new EmailAddress(emailData.SenderEmail, emailData.SenderEmail);
            var to = new EmailAddress(emailData.ReceiverEmail, emailData.ReceiverName);

            var template = EmailTemplate[EmailType.NewCustomerInvite];
            // Property names become the template's substitution keys, so renaming one breaks the
            // matching placeholder in the SendGrid template.
            object templateData = new { Subject = emailData.Subject, ReceiverName = emailData.ReceiverName, OrgName = OrgName, URLLink = emailData.URLLink };

            var message = MailHelper.CreateSingleTemplateEmail(from, to, template, templateData);

            var response = await client.SendEmailAsync(message);

            // StatusCode is an HttpStatusCode, so ToString gives the enum name rather than the
            // number, e.g. 202 becomes "Accepted".
            return response.StatusCode.ToString();
        }

        public async Task<string> TeamMemberOrgInvite(EmailData emailData,  string OrgName)
        {
            var from = new EmailAddress(emailData.SenderEmail, emailData.SenderEmail);
            var to = new EmailAddress(emailData.ReceiverEmail, emailData.ReceiverName);

            var template = EmailTemplate[EmailType.TeamMemberOrgInvite];
            // Unlike NewCustomerInvite, this also passes CreatorEmail to the template.
            object templateData = new { Subject = emailData.Subject, ReceiverName = emailData.ReceiverName, CreatorEmail = emailData.CreatorEmail, OrgName = OrgName, URLLink = emailData.URLLink };

            var message = MailHelper.CreateSingleTemplateEmail(from, to, template, templateData);

            var response = await client.SendEmailAsync(message);

            return response.StatusCode.ToString();
        }

        public async Task<string> AdminMemberInvite(EmailData emailData)
        {
            var from = new EmailAddress(emailData.SenderEmail, emailData.SenderEmail);
            var to = new EmailAddress(emailData.ReceiverEmail, emailData.ReceiverName);

            var template = EmailTemplate[EmailType.MelnelixAdminInvite];
            // No organisation name is passed, only subject, receiver name and link.
            object templateData = new { Subject = emailData.Subject,  ReceiverName = emailData.ReceiverName, URLLink = emailData.URLLink };

            var message = MailHelper.CreateSingleTemplateEmail(from, to, template, templateData);

            var response = await client.SendEmailAsync(message);

            return response.StatusCode.ToString();
        }

        public async Task<string> DigitalFitTestCard(EmailData emailData, string QRCodePng, List<string> recieverEmails, string personName, MemoryStream pdfMemoryStream )
        {
            var from = new EmailAddress(emailData.SenderEmail, emailData.SenderEmail);

            var template = EmailTemplate[EmailType.DigitalFitTestCard];

            // The QR code is passed as a plain string value, and the key personName starts
            // lowercase, which the template must match.
            object templateData = new { Subject = emailData.Subject, ReceiverName = emailData.ReceiverName, URLLink = emailData.URLLink, personName = personName,  QRCode = QRCodePng};
            // Only spaces are stripped from each address; tabs and other whitespace stay, and no
            // display name is set.
            List<EmailAddress> emails = recieverEmails.Select(re => new EmailAddress(re.Replace(" ", ""))).ToList();

            // The date is the local date of sending, not of the test; e.g. personName "Smith"
            // gives FitTestReport_Smith_ followed by the yyyy-MM-dd date.
            string pdfName = $"FitTestReport_{personName}_{DateTime.Now.ToString("yyyy-MM-dd")}.pdf";
            // ToArray copies the whole buffer whatever the stream's Position, so the caller need
            // not rewind it; AddAttachment expects base64 content.
            string base64EncodedMemoryStream = Convert.ToBase64String(pdfMemoryStream.ToArray());

            // Every recipient in the list receives the same template data.
            var message = MailHelper.CreateSingleTemplateEmailToMultipleRecipients(from, emails, template, templateData);
            message.AddAttachment(pdfName, base64EncodedMemoryStream);
            
            var response = await client.SendEmailAsync(message);

            return response.StatusCode.ToString();
        }

        public async Task<string> FitTestReport(EmailData emailData, List<string> recieverEmails, FitTestReportModel fitTestReportModel, MemoryStream pdfMemoryStream, CancellationToken ct)
        {
            var from = new EmailAddress(emailData.SenderEmail, emailData.SenderEmail);

            var template = EmailTemplate[EmailType.FitTestReport];
            // The ReceiverName field is passed to the template as OrgName, while the person's
            // names come from the report model.
            object templateData = new { Subject = emailData.Subject, ReceiverLastName = fitTestReportModel.PersonLastName, ReceiverFirstName = fitTestReportModel.PersonFirstName, OrgName = emailData.ReceiverName};

            // The file name uses the exam date, so resending the same report on a later day gives
            // the same name.
            string pdfName = $"FitTestReport_{fitTestReportModel.PersonLastName}_{fitTestReportModel.PersonFirstName}_{fitTestReportModel.ExamDate.ToString("yyyy-MM-dd")}.pdf";
            string base64EncodedMemoryStream = Convert.ToBase64String(pdfMemoryStream.ToArray());
            List<EmailAddress> emails = recieverEmails.Select(re => new EmailAddress(re.Replace(" ",""))).ToList();
            var message = MailHelper.CreateSingleTemplateEmailToMultipleRecipients(from, emails, template, templateData);
            message.AddAttachment(pdfName, base64EncodedMemoryStream);
            var response = await client.SendEmailAsync(message);

            return response.StatusCode.ToString();
        }

        public async Task<string> CombinedPdfs(EmailData emailData, List<string> recieverEmails, MemoryStream pdfMemoryStream, CancellationToken ct)
        {
            var from = new EmailAddress(emailData.SenderEmail, emailData.SenderEmail);

            var template = EmailTemplate[EmailType.CombinedPdfs];
            // Only the subject and the organisation name (carried in ReceiverName) reach the
            // template; the attachment name is fixed.
            object templateData = new { Subject = emailData.Subject, OrgName = emailData.ReceiverName };

            string pdfName = "FitTestReports_Documents.pdf";
            string base64EncodedMemoryStream = Convert.ToBase64String(pdfMemoryStream.ToArray());
            List<EmailAddress> emails = recieverEmails.Select(re => new EmailAddress(re.Replace(" ", ""))).ToList();
            var message = MailHelper.CreateSingleTemplateEmailToMultipleRecipients(from, emails, template, templateData);
            message.AddAttachment(pdfName, base64EncodedMemoryStream);
            var response = await client.SendEmailAsync(message);


            return response.StatusCode.ToString();
        }

        /// <summary>
        /// Keyed by culture name with one entry, so any language other than "en-US" makes the
        /// lookup throw KeyNotFoundException.
        /// </summary>
        public static Dictionary<string, string> ReminderLanguageTemplateMap = new Dictionary<string, string>() 
        {
            { "en-US", "YOUR_SENDGRID_TEMPLATE_ID_REMINDER_EN" }
        };
        public static Dictionary<string, string> ReminderLanguageSubjectMap = new Dictionary<string, string>() 
        {
            { "en-US", "Fit Test Reminder" }
        };
        public static Dictionary<string, string> ReminderLanguageBodyMap = new Dictionary<string, string>()
        {
            { "en-US", "Your fit test is expiring in {numDays} days. Please schedule a new fit test with your fit test provider." }
        };
        public async Task FitTestExpirationReminders(List<RemindPersonModel> personsToRemind)
        {
            // NOTE: for now, uses email addresses for all of the reminders.
            var recieverEmails = personsToRemind.Select(s => new EmailAddress(s.CommunicationMethods.Where(cm => cm.Type == Domain.Entities.CommunicationMethodType.Email && cm.Enabled).Select(cm => cm.Value).FirstOrDefault(), s.Name)).ToList();

            // The first person's organisation language is used for the whole batch; an empty list
            // throws ArgumentOutOfRangeException here.
            string language = SharedLib.I18N.Localization.FindClosestLanguage(personsToRemind[0].OrgLanguage);
            string template = ReminderLanguageTemplateMap[language];

            // The helper pairs entry i of this list with address i of recieverEmails, so both must
            // be built from personsToRemind in the same order.
            List<dynamic> templateData = new List<dynamic>();
            foreach(RemindPersonModel person in personsToRemind)
            {
                // numDays carries DaysLeft to the template.
                templateData.Add(new { Subject = ReminderLanguageSubjectMap[language], ReceiverName = person.Name, OrgName = person.OrganizationName, numDays = person.DaysLeft });
            }

            // The sender address is read from the SENDGRID_FROM_EMAIL environment variable at each
            // call; if it is unset, the value is null.
            var message = MailHelper.CreateMultipleTemplateEmailsToMultipleRecipients(
                new EmailAddress(Environment.GetEnvironmentVariable("SENDGRID_FROM_EMAIL"), "SENDGRID_FROM_NAME"), 
                recieverEmails, 
                template, 
                templateData);

            // SendGrid returns custom arguments with the event webhook data for this message under
            // the given key.
            message.AddCustomArg("welvilia_msg_key", new Guid().ToString());

            // The response is not returned or inspected, so callers get no status for the reminder
            // batch.
            var response = await client.SendEmailAsync(message);
        }

        public void ChangeEmailVerification(string receiverEmail)
        {
        }

        public void PasswordChange(string receiverEmail)
        {
        }
    }
}
