/*
 * Text constants for integration settings: page header and summary, missing-organization and model
 * errors, and a sub-organization warning.
 */
namespace BlazorSharedUI.Resources.Pages.Settings
{
    public class IntegrationSettingsKeys
    {
        public const string PageHeader = "Page Header";
        public const string PageSummary = "Page Summary";
        public const string OrganizationID = "Organization ID Not Found";
        public const string ModelError = "Model Error";
        public const string SubOrganizationWarning = "Sub Org Warning";
    }
}
