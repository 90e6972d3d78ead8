/*
 * Text constants for reminder preferences: schedule, days count, communication methods, time zone
 * and language.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class ReminderPreferencesKeys
    {
        public const string ReminderPreferences = "Reminder Preferences";
        public const string ReminderSchedule = "Reminder Schedule";
        public const string DaysNum = "Days Num";
        public const string CommunicationMethods = "Communication Methods";
        public const string PreferredTimezone = "Preferred Timezone";
        public const string PreferredLanguage = "Preferred Language";
    }
}
