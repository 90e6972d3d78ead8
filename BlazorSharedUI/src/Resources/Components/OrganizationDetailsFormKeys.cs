/*
 * Text constants for organization details, report customization and going to an organization.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class OrganizationDetailsFormKeys
    {
        public const string OrganizationDetails = "Organization Details";
        public const string FitTestReportCustomization = "Fit Test Report Customization";
        public const string GoToOrg = "Go to Organization";
    }
}
