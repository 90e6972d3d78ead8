/*
 * Lists all tenants for a superuser and lets them create an organization or open one's detail
 * page. OnParametersSetAsync loads tenant summaries into the list the table renders. It then calls
 * the JS function makeSignatureImage with a single-space argument and writes the returned string
 * to the log and console. Creation goes through a modal seeded with OrgName; a confirmed result is
 * posted and the whole list is refetched. SignatureImage reads a canvas through the same JS
 * function and uploads the decoded bytes.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Api.Client;
using Api.Client.Factories;

using BlazorSharedUI.Components;
using BlazorSharedUI.Models;
using BlazorSharedUI.Shared;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

using Serilog;

using Blazored.Modal;
using Blazored.Modal.Services;

#endregion

namespace BlazorSharedUI.Pages.Superuser
{
    [Authorize]
    [Route("/admin/orgs")]
    public class AdminOrgList : ComponentBase
    {
        private static readonly ILogger logger = Log.ForContext<AdminOrgList>();

        protected IClient ApiClient => ClientFactory.GetClient();

        [Inject] private BaseClientFactory ClientFactory { get; set; }

        [Inject] private IAppState AppState { get; set; }

        [Inject] private IJSRuntime JSRuntime { get; set; }

        [CascadingParameter] public IModalService Modal { get; set; }

        [Inject] private IStringLocalizer<AdminOrgList> Loc { get; set; }

        [Inject]
        private NavigationManager Nav { get; set; }
        /// <summary>
        /// Starts empty so the table can render with no rows before the first load; if a list call
        /// throws, the previous contents stay.
        /// </summary>
        private List<TenantSummaryModel> tenants = new List<TenantSummaryModel>();

        /// <summary>
        /// Seeds Name on the model handed to the create modal; nothing in this class assigns it.
        /// </summary>
        public string OrgName;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "p-5");
            builder.OpenElement(2, "h1");
            builder.AddContent(3, Loc["Organizations"].Value);
            builder.CloseElement();
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "my-4");
            builder.OpenComponent<OrganizationsTable>(7);
            builder.AddAttribute(8, "OnCreateOrganizationClicked", EventCallback.Factory.Create(this, CreateOrganizationClicked));
            // Typed as int so the table passes the clicked tenant's id to
            // OrganizationDetailsClicked.
            builder.AddAttribute(9, "OnOrganizationDetailsClicked", EventCallback.Factory.Create<int>(this, OrganizationDetailsClicked));
            builder.AddAttribute(10, "AllTableData", tenants);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(12, "<style>\r\n    .custom-modal-ft-card {\r\n        background-color: #fff0;\r\n        border: 1px solid #fff0;\r\n        box-shadow: 0 2px 2px rgba(0,0,0,0);\r\n    }\r\n</style>");
        }

        /// <summary>
        /// Runs on first load and again whenever parameters are set, each time refetching the full
        /// tenant list; StateHasChanged draws the rows before the following JS call is awaited.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            logger.Information("Loading Page");

            try
            {
                IList<TenantSummaryModel> orgResult = await ApiClient.Tenant_ListAsync();
                tenants = orgResult.ToList();
                StateHasChanged();

            }
            catch (Exception ex)
            {
                logger.Debug(ex.Message);
            }
            logger.Information("Loaded Page");

            // This interop call is outside the try block, so an exception from it propagates out
            // of the lifecycle method after the list has already loaded.
            string base64 = await JSRuntime.InvokeAsync<string>("window.makeSignatureImage", " ");
            logger.Debug(base64);
            Console.WriteLine(base64);
        }

        private async Task CreateOrganizationClicked()
        {
            ModalParameters parameters = new ModalParameters();
            parameters.Add("Model", new OrganizationCreateModel { Name = OrgName });

            var options = new ModalOptions
            {
                Position = ModalPosition.Custom,
                PositionCustomClass = "custom-modal-position"
            };

            // The modal receives the seeded model under the "Model" key, and its Data is read back
            // below.
            ModalResult result = await Modal.Show<CreateOrganizationModal>("", parameters, options).Result;

            // A create happens only when the modal was confirmed and returned an
            // OrganizationCreateModel; in every other case the list is unchanged, but the page
            // still re-renders.
            if (result.Cancelled == false && result.Data != null)
            {
                try
                {
                    if (result.Data is OrganizationCreateModel model)
                    {
                        // If the create throws, the refetch is skipped; if the create succeeds and
                        // the refetch throws, the new organization exists but the list stays
                        // stale.
                        await ApiClient.Organization_CreateOrgAsync(model);
                        IList<TenantSummaryModel> orgResult = await ApiClient.Tenant_ListAsync();
                        tenants = orgResult.ToList();
                    }
                }
                catch (Exception ex)
                {
                    logger.Debug(ex.Message);
                }
            }

            StateHasChanged();
        }

        private void OrganizationDetailsClicked(int id)
        {
            // Matches the AdminOrgDetails route template, so an id of 7 opens /admin/orgs/7.
            Nav.NavigateTo($"/admin/orgs/{id}", false, false);
        }

        /// <summary>
        /// Only the text after the last comma is decoded, so "abc,QUJD" uploads the bytes of
        /// "QUJD", and a string without a comma is decoded whole. A null return skips the upload,
        /// and non-base64 text makes Convert.FromBase64String throw a FormatException.
        /// </summary>
        public async Task SignatureImage()
        {
            string canvasName = "signature";
            string base64 = await JSRuntime.InvokeAsync<string>("window.makeSignatureImage", canvasName);
            logger.Debug(base64);
            Console.WriteLine(base64);
            if (base64 != null)
            {
                FileParameter fp = new FileParameter(new MemoryStream(Convert.FromBase64String(base64.Split(',').Last())));
                int id = await ApiClient.File_UploadSignatureFileAsync(fp, "tempname");
                logger.Debug(id.ToString());
                Console.WriteLine(id);
            }


        }

    }
}
