/*
 * Renders the body of a Blazored modal dialog: a localized heading and message inside a fixed-size
 * panel, with a single Okay button. Clicking the button closes the cascaded modal instance with an
 * Ok result, so whoever opened the dialog and awaits its result sees it as confirmed rather than
 * cancelled. The component has to sit inside a modal that supplies that instance.
 */
using Api.Client;
using Api.Client.Factories;
using Blazored.LocalStorage;
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using System;
using System.ComponentModel.DataAnnotations;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft;
using Microsoft.AspNetCore.Components;

namespace BlazorSharedUI.Components
{
    [Authorize]
    public class FinishSetUpOperator : ComponentBase
    {
        [Inject]
        private IStringLocalizer<SharedResource> SharedLoc { get; set; } = default!;

        [Inject]
        private IJSRuntime JSRuntime { get; set; } = default!;

        [Inject]
        private BaseClientFactory ClientFactory { get; set; } = default!;

        [Inject]
        private IAppState AppState { get; set; } = default!;

        [Inject]
        private IStringLocalizer<FinishSetUpOperator> Loc { get; set; } = default!;

        /// <summary>
        /// Asks the factory for a client on every access rather than caching one.
        /// </summary>
        protected IClient ApiClient
        {
            get
            {
                return ClientFactory.GetClient();
            }
        }

        /// <summary>
        /// Supplied by the Blazored modal that hosts this component. Done uses it to close that
        /// modal, so it stays unset if the component is rendered outside a modal.
        /// </summary>
        [CascadingParameter]
        private BlazoredModalInstance BlazoredModal { get; set; } = default!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals tied to each source position so the renderer's
            // diff can match elements between renders. A new element needs a number not used
            // elsewhere in this method.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "finish-setup-background");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "container");

            builder.OpenElement(4, "label");
            builder.AddAttribute(5, "class", "text-melnelix-black exo-600 font-size-24");
            builder.AddAttribute(6, "style", "margin-bottom: 20px");
            builder.AddContent(7, Loc["Finish Setup"]);
            builder.CloseElement();
            builder.AddMarkupContent(8, "\r\n        ");

            builder.OpenElement(9, "label");
            builder.AddAttribute(10, "class", "text-melnelix-black exo-400 font-size-16 font-weight-light");
            builder.AddAttribute(11, "style", "margin-bottom: 10px");
            builder.AddContent(12, Loc["Start"]);
            builder.CloseElement();
            builder.AddMarkupContent(13, "\r\n        ");

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "d-flex justify-content-end");
            builder.OpenElement(16, "button");
            // The callback is created with this component as receiver, so the component re-renders
            // once Done completes, as with any EventCallback.
            builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Done));
            builder.AddAttribute(18, "style", "margin-top: 45px");
            builder.AddAttribute(19, "class", "exo-700 btn btn-melnelix-default");
            builder.AddContent(20, SharedLoc["Okay"]);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(21, "\r\n");
            // The panel's size and background come from this style block, emitted as raw markup
            // after the panel. The class name it styles must match the one set on the outer div.
            builder.AddMarkupContent(22, "<style>\r\n    .finish-setup-background {\r\n        background: #F2F4F8;\r\n        border-radius: 8px;\r\n        width: 480px;\r\n        height: 248px;\r\n        margin: auto;\r\n        padding: 32px;\r\n    }\r\n</style>");
        }

        protected override void OnInitialized()
        {
        }

        private async Task Cancel()
        {
            await BlazoredModal.CancelAsync();
        }

        private async Task Done()
        {
            // Closing with ModalResult.Ok marks the result as not cancelled, so a caller awaiting
            // the modal's Result can tell Okay apart from a dismissal.
            await BlazoredModal.CloseAsync(ModalResult.Ok());
        }
    }
}
