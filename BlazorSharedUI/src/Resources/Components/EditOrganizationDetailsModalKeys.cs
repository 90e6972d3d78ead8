/*
 * Two text constants: an edit-organization title and a report customization heading.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class EditOrganizationDetailsModalKeys
    {
        public const string EditOrganizationDetails = "Edit Organization Details";
        public const string FitTestReportCustomization = "Fit Test Report Customization";
    }
}
