/*
 * Holds one string constant, the label for the fit test dashboard's history.
 */
namespace BlazorSharedUI.Resources.Pages;
public class FitTestDashboardKeys
{
    public const string FitTests = "fit test history";

}
