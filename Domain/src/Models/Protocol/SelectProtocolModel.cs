/*
 * Protocol id and name plus an optional region name.
 */
namespace Domain.Models.Protocol
{
    public class SelectProtocolModel
    {
        public int Id { get; set; }
        public string? Name { get; set; }
        public string? RegionName { get; set; }
    }
}
