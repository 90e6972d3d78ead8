/*
 * Declares a public protocol update type that has no members.
 */
namespace Domain.Models.Protocol
{
    public class UpdateProtocolModel
    {
    }
}
