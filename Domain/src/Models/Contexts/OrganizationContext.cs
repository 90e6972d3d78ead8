/*
 * Declares a context class with no members, so its instances carry no data.
 */
namespace Domain.Models.Contexts
{
    public class OrganizationContext
    {
    }
}
