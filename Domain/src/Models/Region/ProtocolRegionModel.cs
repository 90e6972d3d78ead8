/*
 * Links a protocol and a region by id, with an optional attached object for each.
 */
namespace Domain.Models.Region;

public class ProtocolRegionModel
{
    public int ProtocolId { get; set; }
    public Protocol.ProtocolModel? Protocol { get; set; }
    public int RegionId { get; set; }
    public SelectRegionModel? Region { get; set; }
}
