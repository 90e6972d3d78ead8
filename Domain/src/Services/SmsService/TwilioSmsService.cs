/*
 * Sends fit test expiry reminders by Twilio text message to each person who has an enabled SMS
 * communication method, one message per person, sent and awaited in turn. The sender number is
 * read once from the TWILIO_PHONE_NUMBER environment variable. The body is taken from
 * LanguageBodyMap and filled in with the days left and the organization name.
 */
using Domain.Entities;
using Domain.Models.Reminders;
using Microsoft.Extensions.Logging;
using SharedLib.I18N;
using Twilio.Clients;
using Twilio.Rest.Api.V2010.Account;
using Twilio.Types;

namespace Domain.Services.SmsService;

public class TwilioSmsService
{
    private readonly ILogger<TwilioSmsService> Logger;
    public static Dictionary<String, String> LanguageBodyMap = new()
    {
        {"en-US", "Your fit test is expiring in {0} days. Please schedule a new fit test with your fit test provider, {1}."},
    };

    private readonly ITwilioRestClient twilioRestClient;
    public TwilioSmsService(ITwilioRestClient twilioRestClient, ILogger<TwilioSmsService> logger)
    {
        this.twilioRestClient = twilioRestClient;
        Logger = logger;
    }
    public async Task FitTestExpirationReminders(List<RemindPersonModel> personsToRemind)
    {
        var personsWithSmsReminders = personsToRemind.Where(p => p.CommunicationMethods.Any(cm => cm.Type == CommunicationMethodType.SMS && cm.Enabled)).ToList();

        var fromNumber = new PhoneNumber(Environment.GetEnvironmentVariable("TWILIO_PHONE_NUMBER"));

        foreach (var person in personsWithSmsReminders)
        {
            // Takes the first enabled SMS method, matching the check above.
            var toNumber = new PhoneNumber(person.CommunicationMethods.First(cm => cm.Type == CommunicationMethodType.SMS && cm.Enabled).Value);
            // Every message uses the language of the first entry in personsToRemind. That language
            // must be a key of LanguageBodyMap, which holds only en-US, or the indexer on the next
            // line throws.
            var language = Localization.FindClosestLanguage(personsToRemind[0].OrgLanguage);
            // {0} takes DaysLeft and {1} the organization name, so 14 days left gives "expiring in
            // 14 days".
            var body = String.Format(LanguageBodyMap[language], person.DaysLeft, person.OrganizationName);
            var messageResource = await MessageResource.CreateAsync(to: toNumber, from: fromNumber, body: body, client: twilioRestClient);
        }

    }
}
