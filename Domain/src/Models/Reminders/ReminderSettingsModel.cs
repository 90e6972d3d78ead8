using Domain.Entities;

namespace Domain.Models.Reminders
{
    /// <summary>
    /// The same as ReminderSettings entity but with communication methods in one field
    /// </summary>
    public class ReminderSettingsModel
    {
        public ReminderCommunicationMethods CommunicationMethods { get; set; }
        public string? PreferredTimezone { get; set; }
        public string? PreferredLanguage { get; set; }
        public ReminderSchedule ReminderSchedule { get; set; }
        /// <summary>
        /// Defaults to true, so a newly built settings object is active until a caller turns it
        /// off.
        /// </summary>
        public bool Enabled { get; set; } = true;
    }
}
