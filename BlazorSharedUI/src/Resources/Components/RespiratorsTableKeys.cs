/*
 * Text constants for a respirator list: add, edit, archive and unarchive actions, model,
 * manufacturer, style, N95, pass level and sizes; none of the values here contain spaces.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class RespiratorsTableKeys
    {
        public const string AddRespirator = "AddRespirator";
        public const string ShowArchivedRespirators = "ShowArchivedRespirators";
        public const string Model = "Model";
        public const string Manufacturer = "Manufacturer";
        public const string Style = "Style";
        public const string N95 = "N95";
        public const string FitFactorPassLevel = "FitFactorPassLevel";
        public const string Edit = "Edit";
        public const string Archive = "Archive";
        public const string UnArchive = "Unarchive";
        public const string RespiratorSizes = "RespiratorSizes";
    }
}
