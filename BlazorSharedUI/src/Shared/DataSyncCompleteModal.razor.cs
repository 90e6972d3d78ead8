/*
 * Renders a modal that reports a finished data sync and closes with a plain Ok result when the
 * user presses Done. The caller supplies the record count, device name and serial number as
 * parameters, and these fill in the localized message.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using System.Net.Http.Headers;

namespace BlazorSharedUI.Shared;

[Authorize]
public class DataSyncCompleteModal : ComponentBase
{
    [CascadingParameter]
    private BlazoredModalInstance BlazoredModal { get; set; }
    [Inject]
    private IStringLocalizer<SharedResource> SharedLoc { get; set; }
    [Inject]
    private IStringLocalizer<DataSyncCompleteModal> Loc { get; set; }
    [Parameter]
    public int numrecords { get; set; }
    [Parameter]
    public string deviceName { get; set; } = "";
    [Parameter]
    public string deviceSerialNo { get; set; } = "";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "label");
        builder.AddAttribute(1, "class", "text-melnelix-black exo-600 font-size-24");
        builder.AddContent(2, Loc["DataSyncComplete"].Value);
        builder.CloseElement();

        builder.OpenElement(3, "label");
        builder.AddAttribute(4, "class", "text-melnelix-black exo-400 font-size-16 font-weight-light");
        // The indexer with arguments formats the localized "Records Sent" string with them in
        // order, so its placeholders {0}, {1} and {2} receive the count, name and serial number,
        // for example 12, a device name and its serial.
        builder.AddContent(5, Loc["Records Sent", numrecords, deviceName, deviceSerialNo].Value);
        builder.CloseElement();

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "d-flex justify-content-end");
        builder.OpenElement(8, "button");
        builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Done));
        builder.AddAttribute(10, "style", "margin-top: 45px");
        builder.AddAttribute(11, "class", "exo-700 btn btn-melnelix-primary ml-3");
        builder.AddContent(12, SharedLoc["Done"].Value);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Closes the modal with an Ok result that carries no data.
    /// </summary>
    private async Task Done()
    {
        await BlazoredModal.CloseAsync(ModalResult.Ok());
    }
}
