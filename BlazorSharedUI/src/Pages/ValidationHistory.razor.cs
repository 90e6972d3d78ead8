/*
 * Shows validation checks for the current tenant alongside the device list, with an optional
 * initial filter taken from the route. OnParametersSetAsync shows a spinner, makes sure user info
 * is loaded, fetches checks and devices, then clears the spinner. After the first render that
 * contains the table, OnAfterRenderAsync calls initDataTables once. Clicking a check opens a modal
 * with that check and its matching device.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Api.Client;
using Api.Client.Factories;

using BlazorSharedUI.Components;
using BlazorSharedUI.Shared;

using Blazored.Modal;
using Blazored.Modal.Services;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

using Serilog;

#endregion

namespace BlazorSharedUI.Pages
{
    [Authorize]
    [Route("/validationHistory")]
    [Route("/validationHistory/{InitialFilter?}")]
    public class ValidationHistory : ComponentBase
    {
        private static readonly ILogger logger = Log.ForContext<ValidationHistory>();

        /// <summary>
        /// Null when the plain /validationHistory route matches; passed through unchanged to
        /// ValidationTable.
        /// </summary>
        [Parameter]
        public string InitialFilter { get; set; }

        [CascadingParameter] public IModalService Modal { get; set; }

        protected IClient ApiClient => ClientFactory.GetClient();

        [Inject] private BaseClientFactory ClientFactory { get; set; }

        [Inject] private IAppState AppState { get; set; }

        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Inject] private IStringLocalizer<ValidationHistory> Loc { get; set; }

        /// <summary>
        /// Ensures initDataTables runs once per page instance, and only after the table markup
        /// exists; later reloads do not call it again.
        /// </summary>
        private bool tablesInitialized;

        private bool isLoading = true;
        List<ValidationCheckModel> ValidationChecks = new List<ValidationCheckModel>();
        private List<ManageDeviceModel> Devices = new List<ManageDeviceModel>();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "p-5");
            builder.OpenElement(2, "h1");
            builder.AddContent(3, Loc["Validation History"].Value);
            builder.CloseElement();
            // While loading, the spinner replaces the table, so each reload removes the
            // ValidationTable component and creates it again afterwards.
            if (isLoading)
            {
                builder.AddMarkupContent(4, "<div class=\"my-4 spinner-border\"></div>");
            }
            else
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "my-4");
                builder.OpenComponent<ValidationTable>(7);
                builder.AddAttribute(8, "AllTableData", ValidationChecks);
                builder.AddAttribute(9, "AllDevices", Devices);
                builder.AddAttribute(10, "OnValidationDetailsClicked", EventCallback.Factory.Create<int>(this, ValidationDetailsClicked));
                builder.AddAttribute(11, "InitialFilter", InitialFilter);
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(12, "<style></style>");
        }

        protected override async Task OnParametersSetAsync()
        {
            // SetLoading calls StateHasChanged, so the spinner is drawn before the awaits below.
            SetLoading(true);

            // Runs outside the try, so a failure here propagates and leaves isLoading true with
            // the spinner showing.
            await AppState.GetUserInfoIfNull();

            try
            {
                IList<ValidationCheckModel> vcResult = await ApiClient.ValidationCheck_ListByTenantAsync();
                ValidationChecks = vcResult.ToList();

                // If the checks call throws, this call is skipped; if only this call throws, the
                // checks are updated while Devices keeps its earlier contents.
                IList<ManageDeviceModel> devResult = await ApiClient.RenneRix_ListAsync();
                Devices = devResult.ToList();
            }
            catch (Exception ex)
            {
                logger.Debug(ex.Message);
            }

            // Cleared even after a caught failure, so the table renders with empty or previous
            // lists.
            SetLoading(false);
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // firstRender is not used because the first render shows only the spinner; the flags
            // wait for the first render in which the table exists.
            if (tablesInitialized == false && !isLoading)
            {
                await JSRuntime.InvokeVoidAsync("initDataTables");
                tablesInitialized = true;
            }
        }


        private void SetLoading(bool enabled)
        {
            isLoading = enabled;
            StateHasChanged();
        }

        private async Task ValidationDetailsClicked(int id)
        {
            ModalOptions options = new()
            {
                Position = ModalPosition.Middle
            };
            // An id with no matching check opens nothing; if ids repeat, the first match wins.
            ValidationCheckModel vc = ValidationChecks.Where(m => m.Id == id).FirstOrDefault();
            if (vc != null)
            {
                var dev = Devices.Where(d => d.Id == vc.DeviceId).FirstOrDefault();
                var parameters = new ModalParameters();
                parameters.Add("ValidationCheck", vc);
                // When no device has the check's DeviceId, the modal receives only the
                // ValidationCheck parameter.
                if (dev != null)
                {
                    parameters.Add("Device", dev);
                }

                ModalResult result = await Modal.Show<ValidationCheckModal>("", parameters, options).Result;
            }
        }
    }
}
