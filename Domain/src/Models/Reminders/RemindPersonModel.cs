/*
 * Data for reminding one person: name, person id, communication methods, organization id, name and
 * language, and a DaysLeft count.
 */
namespace Domain.Models.Reminders;

public class RemindPersonModel
{
    public string? Name { get; set; }
    public List<GetCommunicationMethodModel>? CommunicationMethods { get; set; }
    public int PersonId { get; set; }
    public string? OrganizationName { get; set; }
    public string? OrgLanguage { get; set; }
    public int OrganizationId { get; set; }
    public int DaysLeft { get; set; }
}
