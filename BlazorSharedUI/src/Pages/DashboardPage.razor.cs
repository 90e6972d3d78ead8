/*
 * Requires an authorized user for the fit test dashboard and gives the class a Serilog logger.
 */
using Microsoft.AspNetCore.Authorization;
using Serilog;

namespace BlazorSharedUI.Pages
{
    [Authorize]
    public partial class FitTestDashboard
    {
	    private static readonly ILogger logger = Log.ForContext<FitTestDashboard>();
    }

}
