/*
 * Manufacturer id, optional name and optional tenant id.
 */
namespace Domain.Models.Respirator
{
    public class RespiratorManufacturerModel
    {
        public int Id { get; set; }
        public string? Name { get; set; }
        public int? _tenantId { get; set; }
        
    }
}
