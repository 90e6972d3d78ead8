using Azure.Messaging;
using Domain.Models.FitTest;
using Microsoft.Extensions.Options;

namespace Domain.Services.EmailService
{
    /// <summary>
    /// Holds email options and sends nothing; the program registers it where no mail service is set up.
    /// </summary>
    public class DummyEmailService : IEmailService
    {
        private readonly EmailOptions _options;
        public DummyEmailService(IOptions<EmailOptions> options)
        {
            _options = options.Value;
        }

        /// <summary>
        /// Nothing is sent: every member only answers with this status, which is not the
        /// "Accepted" that a real send returns.
        /// </summary>
        private const string NotSent = "NotSent";

        public Task<string> NewCustomerInvite(EmailData emailData, string OrgName) => Task.FromResult(NotSent);

        public Task<string> TeamMemberOrgInvite(EmailData emailData, string OrgName) => Task.FromResult(NotSent);

        public Task<string> AdminMemberInvite(EmailData emailData) => Task.FromResult(NotSent);

        public Task<string> FitTestReport(EmailData emailData, List<string> recieverEmails,
            FitTestReportModel fitTestReportModel, MemoryStream pdfMemoryStream, CancellationToken ct) => Task.FromResult(NotSent);

        public Task<string> CombinedPdfs(EmailData emailData, List<string> recieverEmails, MemoryStream pdfMemoryStream, CancellationToken ct) => Task.FromResult(NotSent);

        public Task<string> DigitalFitTestCard(EmailData emailData, string QRCodePng, List<string> recieverEmails,
            string personName, MemoryStream pdfMemoryStream) => Task.FromResult(NotSent);

        public void ChangeEmailVerification(string receiverEmail) { }

        public void PasswordChange(string receiverEmail) { }
    }
}
