/*
 * Renders a modal about a native download, showing one of two localized messages depending on the
 * isSuccessfulDownload parameter. The title is always the "Downloading" text, and the Done button
 * closes the modal with a plain Ok result whether or not the download succeeded.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace BlazorSharedUI.Shared
{
    [Authorize]
    public class DownloadingNativeModal : ComponentBase
    {
        [CascadingParameter]
        private BlazoredModalInstance BlazoredModal { get; set; }
        [Parameter]
        public string filePath { get; set; }
        [Parameter]
        public bool isSuccessfulDownload { get; set; }
        [Inject]
        private IStringLocalizer<SharedResource> SharedLoc { get; set; }
        [Inject]
        private IStringLocalizer<DownloadingNativeModal> Loc { get; set; }

        /// <summary>
        /// Sequence numbers stay fixed per source position. The two branches use different numbers
        /// (4 to 6 and 7 to 9), so the renderer treats the success and error labels as different
        /// elements.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "label");
            builder.AddAttribute(1, "class", "text-melnelix-black exo-600 font-size-24");
            builder.AddContent(2, Loc["Downloading"].Value);
            builder.CloseElement();

            builder.OpenElement(3, "div");
            // A false value, including the default when the caller does not pass the parameter,
            // shows the error message.
            if (isSuccessfulDownload)
            {
                builder.OpenElement(4, "label");
                builder.AddAttribute(5, "class", "text-melnelix-black exo-400 font-size-16 font-weight-light");
                builder.AddContent(6, Loc["Downloading Message"].Value);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(7, "label");
                builder.AddAttribute(8, "class", "text-melnelix-black exo-400 font-size-16 font-weight-light");
                builder.AddContent(9, Loc["Error Message"].Value);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "d-flex justify-content-end");
            builder.OpenElement(12, "button");
            builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Done));
            builder.AddAttribute(14, "style", "margin-top: 45px");
            builder.AddAttribute(15, "class", "exo-700 btn btn-melnelix-primary ml-3");
            builder.AddContent(16, SharedLoc["Done"].Value);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Closes the modal with an Ok result that carries no data, so the caller cannot tell from
        /// the result which message was shown.
        /// </summary>
        private async Task Done()
        {
            await BlazoredModal.CloseAsync(ModalResult.Ok());
        }
    }
}
