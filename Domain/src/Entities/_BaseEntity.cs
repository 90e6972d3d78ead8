/*
 * Common fields for the entities that derive from it: an optional tenant id, the key, a required
 * creation time and optional modification and deletion times.
 */
namespace Domain.Entities
{
    [Serializable]
    public abstract class _BaseEntity
    {
        public int? _tenantId { get; set; }
        public int Id { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        public DateTimeOffset? LastModifiedDate { get; set; }
        public DateTimeOffset? DeletedDate { get; set; }
    }
}
