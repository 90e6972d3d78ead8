/*
 * Holds one organization's API integration record: its endpoint, access token and token expiry,
 * last sync time, type name, enabled flag and optional synchronization settings.
 */
using Domain.Entities.ApiIntegration;

namespace Domain.Models.Integrations;

[Serializable]
public class IntegrationInfoModel
{
    public int Id { get; set; }
    public int OrgId { get; set; }
    public int CreatorId { get; set; }
    public string? ApiUrl { get; set; }
    public string? AccessToken { get; set; }
    public DateTimeOffset? TokenExpiration { get; set; }
    public Boolean TokenExpired
    {
        get
        {
            // A missing expiration counts as expired; otherwise the token is expired once the
            // current time passes the expiration.
            return TokenExpiration.HasValue ? DateTimeOffset.Now > TokenExpiration : true;
        }
    }
    public DateTimeOffset? LastDataSync { get; set; }
    public string? IntegrationType { get; set; }
    public bool Enabled { get; set; }
    public SynchronizationSettings? Settings { get; set; }
}
