/*
 * Region id with an optional name and external code.
 */
namespace Domain.Models.Region;

public class SelectRegionModel
{
    public int Id { get; set; }
    public string? Name { get; set; }
    public string? ExternalCode { get; set; }
}
