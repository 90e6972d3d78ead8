/*
 * Holds string constants for the organization details page, including its sub-organizations label.
 */
namespace BlazorSharedUI.Resources.Pages;
public class OrganizationDetailsKeys
{
    public const string MercuryHealth = "Mercury Health";
    public const string ArizonaUSA = "Arizona, USA";
    public const string CloudPro = "Cloud Pro";
    public const string SubOrganizations = "Sub Organizations";
}
