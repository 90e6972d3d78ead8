/*
 * Two short constants for adding or changing an operator.
 */
namespace BlazorSharedUI.Resources.Pages.Settings
{
    public class OperatorSettingsKeys
    {
        public const string AddOperator = "AddOp";
        public const string ChangeOperator = "ChangeOp";
    }
}
