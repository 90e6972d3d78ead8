/*
 * Reminder options for an organization: on by default, sending by email and SMS unless changed,
 * with bit flags choosing which day offsets to remind at, plus a time zone and language.
 */
namespace Domain.Entities
{
    [Flags]
    public enum ReminderCommunicationMethods
    {
        None = 0,
        Email = 1 << 0,
        SMS = 1 << 1

    }
    [Flags]
    public enum ReminderSchedule
    {
        None = 0,
        /// <summary>
        /// Flags combine by bitwise or: ThirtyDaysBefore with SevenDaysBefore is 1 | 4 = 5.
        /// </summary>
        ThirtyDaysBefore = 1 << 0,
        FifteenDaysBefore = 1 << 1,
        SevenDaysBefore = 1 << 2,
        ThreeDaysBefore = 1 << 3,
        OneDayBefore = 1 << 4

    }

    internal class ReminderSettings : _BaseEntity
    {
        public bool Enabled { get; set; } = true;
        public int OrganizationId { get; set; }
        public Organization Organization { get; set; }
        /// <summary>
        /// Default is 1 | 2 = 3, meaning both methods.
        /// </summary>
        public ReminderCommunicationMethods CommunicationMethods { get; set; } = ReminderCommunicationMethods.Email | ReminderCommunicationMethods.SMS;
        /// <summary>
        /// No initializer, so new settings start at None (0) until a schedule is set.
        /// </summary>
        public ReminderSchedule ReminderSchedule { get; set; }
        public string PreferredTimezone { get; set; } = "America/New_York";
        public string PreferredLanguage { get; set; } = "en-US";
    }
}
