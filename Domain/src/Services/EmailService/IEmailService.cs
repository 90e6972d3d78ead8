/*
 * Declares the email operations: invitations, a fit test report or combined PDFs sent to a
 * recipient list, a digital fit test card with a QR code string, and two account notices.
 */
using Domain.Models.FitTest;

namespace Domain.Services.EmailService;

public interface IEmailService
{
    Task<string> NewCustomerInvite(EmailData emailData, string OrgName);

    Task<string> TeamMemberOrgInvite(EmailData emailData, string OrgName);

    Task<string> AdminMemberInvite(EmailData emailData);

    Task<string> FitTestReport(EmailData emailData, List<string> recieverEmails,
        FitTestReportModel fitTestReportModel, MemoryStream pdfMemoryStream , CancellationToken ct);

    Task<string> CombinedPdfs(EmailData emailData, List<string> recieverEmails, MemoryStream pdfMemoryStream, CancellationToken ct);

    Task<string> DigitalFitTestCard(EmailData emailData, string QRCodePng, List<string> recieverEmails,
        string personName, MemoryStream pdfMemoryStream);

    /// <summary>
    /// These two are void rather than Task, so callers cannot await them.
    /// </summary>
    void ChangeEmailVerification(string receiverEmail);

    void PasswordChange(string receiverEmail);
}
