/*
 * Shows the respirator size names from the API in a table, where each row can be deleted and new
 * sizes can be added, each through a child modal. InitTableData loads AllTableData on
 * initialization and again after every add or confirmed delete, so the table is refetched after
 * each change. Adding opens AddRespiratorSizeModal and reloads once it closes, whatever its
 * result. Deleting asks for confirmation in a DangerModal and calls the delete API only if that
 * modal is not cancelled.
 */
using Api.Client;
using Api.Client.Factories;
using Blazored.Modal;
using Blazored.Modal.Services;
using BlazorSharedUI.Models;
using BlazorSharedUI.Resources.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BlazorSharedUI.Shared
{
    [Authorize]
    public class RespiratorSizesModal : ComponentBase
    {
        [CascadingParameter]
        public IModalService Modal { get; set; }

        [CascadingParameter]
        BlazoredModalInstance BlazoredModal { get; set; }

        protected IClient ApiClient => ClientFactory.GetClient();

        [Inject]
        private IStringLocalizer<SharedResource> SharedLoc { get; set; }

        [Inject]
        private IStringLocalizer<RespiratorSizesModal> Loc { get; set; }

        [Inject]
        private BaseClientFactory ClientFactory { get; set; }

        [Inject]
        private IAppState AppState { get; set; }

        /// <summary>
        /// Sequence numbers are tied to source positions; every row in the loop reuses 33 to 41, so
        /// the diff matches rows by position.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container-fluid");

            builder.OpenElement(2, "h2");
            builder.AddContent(3, Loc["Modal Title"].Value);
            builder.CloseElement();

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "col-12 d-flex justify-content-end pb-3");
            builder.OpenElement(7, "button");
            builder.AddAttribute(8, "class", "exo-700 btn btn-melnelix-primary");
            builder.AddAttribute(9, "style", "min-width: 5rem;");
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenAddRespiratorSizeModal()));
            builder.AddContent(11, Loc["Add New Size"].Value);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "w-100 card radius-8 shadow");
            builder.AddAttribute(15, "style", "min-height: 10rem;");
            builder.OpenElement(16, "table");
            builder.AddAttribute(17, "id", "datatable");
            builder.AddAttribute(18, "position", "sticky");
            builder.AddAttribute(19, "class", "table radius-8 ");
            builder.AddAttribute(20, "style", "width:100%");

            builder.OpenElement(21, "thead");
            builder.AddAttribute(22, "class", "bg-gray-light");
            builder.OpenElement(23, "tr");
            builder.OpenElement(24, "th");
            builder.AddAttribute(25, "class", "exo-600");
            builder.AddContent(26, SharedLoc["Name"].Value);
            builder.CloseElement();
            builder.OpenElement(28, "th");
            builder.AddAttribute(29, "class", "exo-600");
            builder.AddContent(30, SharedLoc["Delete"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(32, "tbody");
            // Each lambda captures its own respSize, since a foreach variable is fresh per
            // iteration, so every trash button deletes the size shown in its own row.
            foreach (var respSize in AllTableData)
            {
                builder.OpenElement(33, "tr");
                builder.OpenElement(34, "td");
                builder.AddContent(35, respSize);
                builder.CloseElement();
                builder.OpenElement(37, "td");
                builder.OpenElement(38, "button");
                builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await DeleteRespiratorSize(respSize)));
                builder.AddAttribute(40, "class", "exo-700 pl-3 btn btn-edit");
                // Icon-only button; the row's text cell is its only label.
                builder.AddMarkupContent(41, "<i class=\"fas fa-trash\"></i>");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "d-flex justify-content-center");
            builder.OpenElement(45, "button");
            builder.AddAttribute(46, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddAttribute(47, "class", "exo-700 btn btn-melnelix-default px-4 mr-3");
            builder.AddContent(48, SharedLoc["Close"].Value);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            await InitTableData();
        }

        /// <summary>
        /// On failure the error is logged and printed, AllTableData keeps its previous contents,
        /// and the view is still re-rendered.
        /// </summary>
        private async Task InitTableData()
        {
            try
            {
                var apiResult = await ApiClient.Respirator_GetRespiratorSizesAsync();
                AllTableData = apiResult.ToList();
            }
            catch (Exception e)
            {
                logger.Error(e, e.Message);
                Console.WriteLine(e.Message);
            }
            StateHasChanged();
        }

        /// <summary>
        /// Closes with no payload, so the result carries no data about added or deleted sizes.
        /// </summary>
        private async Task Close()
        {
            await BlazoredModal.CloseAsync();
        }

        /// <summary>
        /// Starts empty, so the first render, before the fetch finishes, shows an empty table body;
        /// each reload replaces the whole list.
        /// </summary>
        public List<string> AllTableData { get; set; } = new List<string>();
        private static readonly Serilog.ILogger logger = Serilog.Log.ForContext<AddRespiratorSizeModal>();
        /// <summary>
        /// Background clicks cannot dismiss the add modal and it has no close button, so it ends
        /// only through its own controls; the table is reloaded after it closes either way.
        /// </summary>
        private async void OpenAddRespiratorSizeModal()
        {
            var parameters = new ModalParameters();

            var options = new ModalOptions
            {
                DisableBackgroundCancel = true,
                HideCloseButton = true,
                Position = ModalPosition.Middle
            };

            await Modal.Show<AddRespiratorSizeModal>(string.Empty, parameters, options).Result;

            await InitTableData();
        }

        private async Task DeleteRespiratorSize(string sizeName)
        {
            var parameters = new ModalParameters();

            // The body passes sizeName as a format argument to the localized "Are you sure"
            // string, so the dialog names the size being removed.
            parameters.Add
                (
                    nameof(DangerModal.Title),
                    Loc["Delete Respirator Size"].Value
                );

            parameters.Add
                (
                    nameof(DangerModal.Body),
                    Loc["Are you sure", sizeName].Value
                );

            parameters.Add
                (
                    nameof(DangerModal.CancelButtonText),
                    SharedLoc["Cancel"].Value
                );

            parameters.Add
                (
                    nameof(DangerModal.ConfirmButtonText),
                    SharedLoc["Delete"].Value
                );

            var options = new ModalOptions
            {
                HideCloseButton = true,
                Position = ModalPosition.Middle
            };

            // Waits for the user's choice; a cancelled result skips both the delete call and the
            // reload.
            ModalResult modalResult = await Modal.Show<DangerModal>(string.Empty, parameters, options).Result;

            if (!modalResult.Cancelled)
            {
                // A failed delete is only logged at debug level. The reload still runs, so the
                // table shows whatever the server now returns.
                try
                {
                    await ApiClient.Respirator_DeleteRespiratorSizeAsync(sizeName);
                }
                catch(Exception e)
                {
                    logger.Debug(e.Message);
                }
                await InitTableData();
            }
        }
    }
}
