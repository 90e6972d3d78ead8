/*
 * Defines the stored record of an organization's link to an external API: its URL, access and
 * refresh tokens with expiry and last-refresh times, the last sync time, an enable switch and a
 * bitmask of data kinds to synchronize.
 */
namespace Domain.Entities.ApiIntegration
{
    [Flags]
    public enum SynchronizationSettings
    {
        None = 0,
        /// <summary>
        /// Each value is its own bit, so they combine; PersonRostering with
        /// AutomaticFitTestDownload is 1 | 4 = 5, and None (0) selects nothing.
        /// </summary>
        PersonRostering = 1 << 0,
        AutomaticFitTestUpload = 1 << 1,
        AutomaticFitTestDownload = 1 << 2
    }

    /// <summary>
    /// Mainly used by third party API integrations
    /// </summary>
    public enum IntegrationType
    {
        CorityApiIntegration = 1
    }

    internal class ApiIntegration : _BaseEntity
    {
        public int OrgId { get; set; }

        public int CreatorId { get; set; }

        public string? ApiUrl { get; set; }

        public string? RefreshToken { get; set; }

        public string? AccessToken { get; set; }

        public DateTimeOffset? TokenExpiration { get; set; }

        public DateTimeOffset? LastTokenRefresh { get; set; }

        public DateTimeOffset? LastDataSync { get; set; }

        public bool Enabled { get; set; }

        public string? IntegrationType { get; set; }

        public SynchronizationSettings Settings { get; set; }
    }
}
