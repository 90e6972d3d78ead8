namespace Domain.Models.Integrations;

/// <summary>
/// The address and key of an outside system's API, as entered to connect an integration.
/// </summary>
public class AddIntegrationModel
{
    public string? ApiUrl { get; set; }
    public string? ApiKey { get; set; }
}
