/*
 * Internal class, as it has no access modifier, with no members.
 */
namespace Domain.Models.Protocol
{
    class CreateProtocolModel
    {
    }
}
