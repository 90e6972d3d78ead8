/*
 * Shows a modal that tells the user a reset-password email was sent, using a localized title and
 * message. Its single Done button closes the modal with an Ok result.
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
    public class ResetPasswordEmailSentModal : ComponentBase
    {
        [CascadingParameter]
        private BlazoredModalInstance BlazoredModal { get; set; }

        /// <summary>
        /// Renders a title label, a message label and a right-aligned Done button. Both labels take
        /// their text from this component's own localizer.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "label");
            builder.AddAttribute(1, "class", "text-melnelix-black exo-600 font-size-24");
            builder.AddContent(2, Loc["Email Sent"]);
            builder.CloseElement();
            builder.AddMarkupContent(3, "\r\n");

            builder.OpenElement(4, "label");
            builder.AddAttribute(5, "class", "text-melnelix-black exo-400 font-size-16 font-weight-light");
            builder.AddContent(6, Loc["An email was sent"]);
            builder.CloseElement();
            builder.AddMarkupContent(7, "\r\n    ");

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "d-flex justify-content-end");
            builder.OpenElement(10, "button");
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Done));
            builder.AddAttribute(12, "style", "margin-top: 45px");
            builder.AddAttribute(13, "class", "exo-700 btn btn-melnelix-primary ml-3");
            // The button caption comes from the shared localizer, not the component localizer used
            // for the labels.
            builder.AddContent(14, SharedLoc["Done"]);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Closes with Ok so the caller's awaited modal result reports success. No other result is
        /// produced here.
        /// </summary>
        private async Task Done()
        {
            await BlazoredModal.CloseAsync(ModalResult.Ok());
        }

        [Inject]
        private IStringLocalizer<SharedResource> SharedLoc { get; set; }

        [Inject]
        private IStringLocalizer<ResetPasswordEmailSentModal> Loc { get; set; }
    }
}
