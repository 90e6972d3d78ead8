/*
 * Respirator identity and description, both optional, nested within fit test records.
 */
namespace ThirdPartyIntegrations
{
    public class RespiratorStructure
    {
        public string? Id { get; set; }

        public string? Description { get; set; }
    }
}
