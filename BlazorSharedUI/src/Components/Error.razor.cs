/*
 * Code-behind for an error component that requires an authorized user and only carries its own
 * injected string localizer.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace BlazorSharedUI.Components
{
    [Authorize]
    public partial class Error : ComponentBase
    {
        [Inject] private IStringLocalizer<Error> Loc { get; set; }
    }
}
