/*
 * Holds the subtitle and the email and SMS reminder keys for a person.
 */
namespace BlazorSharedUI.Resources.Shared;
public class PersonRemindersModalKeys
{
    public const string Subtitle = "Subtitle";
    public const string EmailReminders = "Email Reminders";
    public const string SMSReminders = "SMS Reminders";
}
