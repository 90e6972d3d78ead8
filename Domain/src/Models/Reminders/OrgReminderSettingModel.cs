/*
 * Reminder settings for one organization, named by id and name: communication methods, preferred
 * timezone and language, schedule, and an Enabled flag that defaults to true.
 */
using Domain.Entities;

namespace Domain.Models.Reminders;

public class OrgReminderSettingModel
{
    public int OrganizationId { get; set; }
    public string? OrganizationName { get; set; }
    public ReminderCommunicationMethods CommunicationMethods { get; set; }
    public string? PreferredTimezone { get; set; }
    public string? PreferredLanguage { get; set; }
    public ReminderSchedule ReminderSchedule { get; set; }
    public bool Enabled { get; set; } = true;
}
