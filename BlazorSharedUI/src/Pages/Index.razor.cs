/*
 * Authorized root page at / with no markup of its own, holding only a logger.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace BlazorSharedUI.Pages
{
    [Authorize]
    [Route("/")]
    public class Index : ComponentBase
    {
        private static readonly Serilog.ILogger logger = Serilog.Log.ForContext<Index>();
    }
}
