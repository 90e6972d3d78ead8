/*
 * Text constants for an organization list: ID, search, and the Cloud Base and Cloud Pro labels.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class OrganizationsTableKeys
    {
        public const string OrgID = "Org ID";
        public const string SearchForOrganizations = "Search for organizations";
        public const string CloudBase = "Cloud Base";
        public const string CloudPro = "Cloud Pro";
    }
}
