/*
 * Maps string keys to the integration statuses of one organization; the dictionary starts empty.
 */
namespace Domain.Models.Integrations;

[Serializable]
public class OrganizationIntegrationsModel{
    public int OrgId { get; set; }
    public Dictionary<string, IntegrationStatusModel> Integrations { get; set; } = new Dictionary<string, IntegrationStatusModel>();
}
