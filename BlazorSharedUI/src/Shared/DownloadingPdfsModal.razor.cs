/*
 * Renders a fixed notice that documents are being generated, with no parameters or state. Its text
 * comes entirely from localized resources, and the Done button closes the modal with a plain Ok
 * result.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace BlazorSharedUI.Shared;

[Authorize]
public class DownloadingPdfsModal : ComponentBase
{
    [CascadingParameter]
    private BlazoredModalInstance BlazoredModal { get; set; }
    [Inject]
    private IStringLocalizer<SharedResource> SharedLoc { get; set; }
    [Inject]
    private IStringLocalizer<DownloadingPdfsModal> Loc { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "label");
        builder.AddAttribute(1, "class", "text-melnelix-black exo-600 font-size-24");
        builder.AddContent(2, Loc["Generating Documents"].Value);
        builder.CloseElement();

        builder.OpenElement(3, "label");
        builder.AddAttribute(4, "class", "text-melnelix-black exo-400 font-size-16 font-weight-light");
        // The resource keys are the English sentences themselves, so changing the key text needs
        // the matching resource entries changed as well.
        builder.AddContent(5, Loc["Document Generation may take a moment"].Value);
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
    /// Closes the modal with an Ok result that carries no data, and nothing in this component waits
    /// for the generation itself.
    /// </summary>
    private async Task Done()
    {
        await BlazoredModal.CloseAsync(ModalResult.Ok());
    }
}
