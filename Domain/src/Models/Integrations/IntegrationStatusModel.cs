using Domain.Entities.ApiIntegration;

namespace Domain.Models.Integrations;

[Serializable]
public class IntegrationStatusModel
{
    /// <summary>
    /// Reads as not connected until a caller sets it.
    /// </summary>
    public bool Connected { get; set; } = false;
    public DateTimeOffset? LastSynced { get; set; }
    /// <summary>
    /// This is the name of the type, so in html these get: companyWorks, sharePoint, etc
    /// </summary>
    public IntegrationType IntegrationType { get; set; }
}
