/*
 * Holds string constants for creating or editing an organization: the details prompt, the name and
 * admin email fields, the invite option and report customization.
 */
namespace BlazorSharedUI.Resources.Shared;
public class CreateOrganizationModalKeys
{
    public const string EnterDetails = "Enter org and admin";
    public const string OrganizationName = "Organization Name";
    public const string AdminEmail = "Admin Email";
    public const string SendEmailInvite = "Send Email Invite";
    public const string EditOrganizationDetails = "Edit Organization Details";
    public const string FitTestReportCustomization= "Fit Test Report Customization";
}
