/*
 * Renders a modal form where the user enters an API URL and key for an external integration,
 * checks the pair through the API client, and hands the model back to the modal's caller on
 * Connect. The tri-state IsKeyValid holds the shared state. It is null until a verification
 * finishes, and true or false after that. Editing either field sets it back to null. The Connect
 * button is enabled only while it is true, so only values that passed their latest check can be
 * confirmed. OnVerifyClicked copies the values before awaiting and compares them afterwards, so a
 * late result for edited input is dropped.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.Extensions.Localization;
using BlazorSharedUI;
using System;
using System.Threading.Tasks;

#nullable disable warnings
namespace BlazorSharedUI.Shared
{
    [Authorize]
    public class IntegrationConnectCorityModal : ComponentBase
    {
        /// <summary>
        /// Asks the factory for a client on every access rather than keeping one; the verification
        /// call goes through it.
        /// </summary>
        protected Api.Client.IClient ApiClient => ClientFactory.GetClient();
        [Inject] private Microsoft.Extensions.Localization.IStringLocalizer<SharedResource> SharedLoc { get; set; }
        [Inject] private Api.Client.Factories.BaseClientFactory ClientFactory { get; set; }

        /// <summary>
        /// Supplied by the enclosing modal; Cancel and Confirm close the dialog through this
        /// instance.
        /// </summary>
        [CascadingParameter] private BlazoredModalInstance BlazoredModal { get; set; }

        /// <summary>
        /// Edited in place by the two inputs and handed back whole on Connect; when null, the form
        /// is replaced by a localized message.
        /// </summary>
        [Parameter]
        public Api.Client.AddIntegrationModel Model { get; set; }

        [Inject] private Microsoft.Extensions.Localization.IStringLocalizer<IntegrationConnectCorityModal> Loc { get; set; }

        /// <summary>
        /// Null means the current URL and key have not been verified; true or false is the last
        /// result for them. It drives the status text and the Connect button.
        /// </summary>
        public bool? IsKeyValid { get; set; } = null;

        public bool VerifyInProgress { get; set; } = false;

        public bool VerificationComplete => IsKeyValid.HasValue;

        public bool IsVerifyButtonDisabled => VerificationComplete || string.IsNullOrEmpty(Model.ApiKey) || VerifyInProgress;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed per source position so the renderer can diff one render
            // against the next; they must stay constant and unique, including inside the
            // conditional branches.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container-fluid");
            builder.AddMarkupContent(2, "<h2>Cority <i class=\"fas fa-exchange-alt\"></i> Melnelix</h2>\r\n    ");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "row mb-5 mx-2 text-melnelix-black exo-500");
            builder.OpenElement(5, "span");
            builder.AddContent(6, Loc["Connect Description"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(7, "\r\n        ");
            builder.OpenElement(8, "ul");
            builder.OpenElement(9, "li");
            builder.AddContent(10, Loc["Connect Tests"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(11, "\r\n            ");
            builder.OpenElement(12, "li");
            builder.AddContent(13, Loc["Connect People"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(14, "\r\n        ");
            builder.OpenElement(15, "span");
            builder.AddContent(16, Loc["Connect Help"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(17, "\r\n    ");

            builder.OpenElement(18, "div");
            // Without a model only the message is shown; the Connect button below is still
            // rendered, and its disabled state still follows IsKeyValid.
            if (Model != null)
            {
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "form-group");
                builder.OpenElement(21, "label");
                builder.AddAttribute(22, "class", "text-melnelix-black exo-600 font-size-12");
                builder.AddAttribute(23, "for", "name-input");
                builder.AddContent(24, Loc["API Url"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(25, "\r\n                ");
                builder.OpenElement(26, "input");
                builder.AddAttribute(27, "id", "name-input");
                builder.AddAttribute(28, "type", "text");
                builder.AddAttribute(29, "class", "form-control radius-8 exo-600 font-size-14");
                builder.AddAttribute(30, "value", BindConverter.FormatValue(Model.ApiUrl));
                // The binder writes the new text into the model and then clears any earlier
                // verification, because a result for the old URL no longer applies.
                builder.AddAttribute(31, "onchange", EventCallback.Factory.CreateBinder(this, value =>
                {
                    Model.ApiUrl = value;
                    ResetKeyStatus();
                }, Model.ApiUrl));
                // Tells the renderer that this onchange handler updates the value attribute, so
                // the value edited in the browser stays in step with the model.
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(32, "\r\n            ");

                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "d-inline-block form-group");
                builder.OpenElement(35, "label");
                builder.AddAttribute(36, "class", "text-melnelix-black exo-600 font-size-12");
                builder.AddAttribute(37, "for", "prompt-input");
                builder.AddContent(38, Loc["API Key"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(39, "\r\n                ");
                builder.OpenElement(40, "input");
                builder.AddAttribute(41, "id", "prompt-input");
                builder.AddAttribute(42, "type", "text");
                builder.AddAttribute(43, "class", "form-control radius-8 exo-600 font-size-14");
                builder.AddAttribute(44, "value", BindConverter.FormatValue(Model.ApiKey));
                // As with the URL field, changing the key resets IsKeyValid to null, which hides
                // the status text and disables Connect until Verify runs again.
                builder.AddAttribute(45, "onchange", EventCallback.Factory.CreateBinder(this, value =>
                {
                    Model.ApiKey = value;
                    ResetKeyStatus();
                }, Model.ApiKey));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(46, "\r\n            ");

                builder.OpenElement(47, "button");
                // Runs the verification for whatever URL and key the model holds at click time.
                builder.AddAttribute(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnVerifyClicked));
                builder.AddAttribute(49, "class", "btn btn-melnelix-secondary");
                builder.AddContent(50, Loc["Verify Key"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(51, "\r\n            ");

                builder.OpenElement(52, "div");
                builder.AddAttribute(53, "class", "key-verify-text");
                // Shows a green check for a valid key and a red warning for an invalid one. It
                // shows nothing while IsKeyValid is null.
                if (IsKeyValid == true)
                {
                    builder.OpenElement(54, "div");
                    builder.AddAttribute(55, "style", "color: #018737");
                    builder.AddMarkupContent(56, "<i class=\"far fa-check-circle\"></i>\r\n                        ");
                    builder.AddContent(57, Loc["Valid Key"].Value);
                    builder.CloseElement();
                }
                else if (IsKeyValid == false)
                {
                    builder.OpenElement(58, "div");
                    builder.AddAttribute(59, "style", "color: #CF4640");
                    builder.AddMarkupContent(60, "<i class=\"fas fa-exclamation-circle\"></i>\r\n                        ");
                    builder.AddContent(61, Loc["Invalid Key"].Value);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            else
            {
                builder.AddContent(62, Loc["Model Null"].Value);
            }
            builder.CloseElement();
            builder.AddMarkupContent(63, "\r\n    ");

            builder.OpenElement(64, "div");
            builder.AddAttribute(65, "class", "d-flex flex-row-reverse");
            builder.OpenElement(66, "button");
            builder.AddAttribute(67, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
            builder.AddAttribute(68, "class", "exo-700 btn btn-melnelix-primary pl-4 pr-4 ml-3");
            // Disabled for both null and false, so Connect works only after a successful check of
            // the present values.
            builder.AddAttribute(69, "disabled", IsKeyValid != true);
            builder.AddContent(70, SharedLoc["Connect"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(71, "\r\n        ");
            builder.OpenElement(72, "button");
            builder.AddAttribute(73, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(74, "class", "exo-700 btn btn-melnelix-default pl-4 pr-4 mr-3");
            builder.AddContent(75, SharedLoc["Cancel"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private async Task Cancel()
        {
            // Closes the modal as cancelled, so the caller receives no model.
            await BlazoredModal.CancelAsync();
        }

        private async Task Confirm()
        {
            // Returns the edited model as the modal's OK result; because any edit resets
            // IsKeyValid, its URL and key are the pair that last passed verification.
            await BlazoredModal.CloseAsync(ModalResult.Ok(Model));
        }

        /// <summary>
        /// The first StateHasChanged renders the in-progress state before the await; the second
        /// renders the result. If the call throws, VerifyInProgress is cleared and the key is shown
        /// as not valid.
        /// </summary>
        private async Task OnVerifyClicked()
        {
            VerifyInProgress = true;
            StateHasChanged();
            // The values are copied before the await so the checks below can tell whether either
            // field was edited while the call ran. Example: verify with key K and change it to K2
            // before the reply. ResetKeyStatus sets null, the reply fails the comparison, and
            // Connect stays disabled.
            var url = Model.ApiUrl;
            var key = Model.ApiKey;
            try
            {
                var result = await ApiClient.Integration_VerifyCorityKeyAsync(url, key);
                // A result for values the user has since edited is discarded, keeping the reset
                // made by that edit.
                if (Model.ApiUrl == url && Model.ApiKey == key)
                {
                    IsKeyValid = result;
                }
            }
            catch (Exception)
            {
                // A failed call counts as an invalid key, but only for unchanged input; after an
                // edit, the null set by the reset is kept.
                if (Model.ApiUrl == url && Model.ApiKey == key)
                {
                    IsKeyValid = false;
                }
            }
            finally
            {
                // Cleared on success and failure alike, before the final render.
                VerifyInProgress = false;
            }
            StateHasChanged();
        }

        /// <summary>
        /// Called from both onchange binders; clearing the result here keeps Connect from accepting
        /// a key that was verified before the last edit.
        /// </summary>
        private void ResetKeyStatus()
        {
            IsKeyValid = null;
            StateHasChanged();
        }
    }
}
