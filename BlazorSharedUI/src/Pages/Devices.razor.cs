/*
 * Gives the Devices page a shared-resource string localizer through Blazor injection.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace BlazorSharedUI.Pages
{
    public partial class Devices
    {
        [Inject]
	    private IStringLocalizer<SharedResource> SharedLoc { get; set; }
    }
}
