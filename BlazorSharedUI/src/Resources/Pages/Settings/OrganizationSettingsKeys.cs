/*
 * Text constants for organization settings: details, logo, regional and regulatory choices,
 * fit-test preferences, available protocols and respirators, people attributes, sub-organizations
 * and report signature options.
 */
using System;

namespace BlazorSharedUI.Resources.Pages.Settings
{
    public class OrganizationSettingsKeys
    {
        /// <summary>
        /// Shares its "Organization ID Not Found" value with the account, integration and team
        /// settings classes.
        /// </summary>
        public const string OrganizationID = "Organization ID Not Found";
        public const string OrgDetails = "Organization Details";
        public const string OrgName = "Organization Name";
        public const string Logo = "Logo";
        public const string RegionalPreferences = "Regional Preferences";
        public const string RegulatoryRegion = "Regulatory Regions";
        /// <summary>
        /// US holds "United States" and English holds "English"; both are fixed values and are not
        /// derived from any setting.
        /// </summary>
        public const string US = "United States";
        public const string English = "English";
        public const string FitTestPerf = "Fit Test Preferences";
        public const string AvailableProtocols = "Available Protocols";
        public const string AvailableRespirators = "Available Respirators";
        public const string PeopleDataAttr = "People Data Attributes";
        public const string CreateAttribute = "Create Attribute";
        public const string SubOrgs = "Sub Organizations";
        /// <summary>
        /// CreateSubOrg holds only "Create".
        /// </summary>
        public const string CreateSubOrg = "Create";
        /// <summary>
        /// DontSeeResp, CreateAResp and AddAResp hold short values such as "Dont see resp" rather
        /// than full sentences.
        /// </summary>
        public const string DontSeeResp = "Dont see resp";
        public const string CreateAResp = "Create a resp";
        public const string AddAResp = "Add a resp";
        public const string FitTestSignatures = "Fit Test Report Signatures";
        public const string IncludeOperatorSignature = "Include Operator Signature";
        public const string IncludeEmployeeSignature = "Include Employee Signature";
    }
}
