/*
 * Checks that the fit test expiration reminder mail is built and handed to SendGrid's client. The
 * client is given an HttpClient whose handler records the request body and answers Accepted
 * without sending anything. The test then looks for the expected subject in that JSON.
 */
using Domain.Entities;
using Domain.Models.Reminders;
using Domain.Services.EmailService;
using Microsoft.Extensions.Options;
using SendGrid;

namespace Domain.Tests;

public class ReminderTests
{
    /// <summary>Keeps the body of the request SendGrid's client would send.</summary>
    private sealed class CapturingHandler : HttpMessageHandler
    {
        public string Body = "";
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
        {
            // Body is overwritten on each request, so a run that sends more than one mail would
            // leave only the last one here.
            Body = await request.Content!.ReadAsStringAsync(ct);
            return new HttpResponseMessage(System.Net.HttpStatusCode.Accepted);
        }
    }

    [Fact]
    public async Task ExpirationReminderEmailTakesTheOrganizationsLanguage()
    {
        var handler = new CapturingHandler();
        var service = new SendGridEmailService(Options.Create(new EmailOptions()), new SendGridClient(new HttpClient(handler), "key"));
        var person = new RemindPersonModel { Name = "Ann Lee", OrgLanguage = "en-GB", DaysLeft = 14,
            CommunicationMethods = new() { new() { Type = CommunicationMethodType.Email, Value = "ann@example.com" } } };

        // The person has one Email communication method and an en-GB organization language, so the
        // English subject must appear in the serialized request.
        await service.FitTestExpirationReminders(new List<RemindPersonModel> { person });
        Assert.Contains("\"Subject\":\"Fit Test Reminder\"", handler.Body);
    }
}
