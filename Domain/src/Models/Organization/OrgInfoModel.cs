namespace Domain.Models.Organization
{
    /// <summary>
    /// Name, location and tenant of one organization; all but Id are null when it does not exist.
    /// </summary>
    public class OrgInfoModel
    {
        public int Id { get; set; }
        public string? Name { get; set; }
        public string? Location { get; set; }
        public int? TenantId { get; set; }
    }
}
