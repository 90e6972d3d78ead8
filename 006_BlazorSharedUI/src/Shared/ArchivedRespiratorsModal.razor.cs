using Api.Client;
using Blazored.Modal;
using BlazorSharedUI.Utils;
using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using Blazored.Modal.Services;
using Microsoft.Extensions.Localization;
using Api.Client.Factories;

namespace BlazorSharedUI.Shared
{
    public partial class ArchivedRespiratorsModal
    {
        protected IClient ApiClient => ClientFactory.GetClient();
        [CascadingParameter] BlazoredModalInstance BlazoredModal { get; set; }
        List<SelectRespiratorModel> ArchivedRespirators { get; set; } = new List<SelectRespiratorModel>();

        private async Task Cancel()
        {
            await BlazoredModal.CancelAsync();
        }

        /// <summary>
        /// This is async void, so the framework does not await the load; StateHasChanged is needed
        /// to re-render once the list arrives, and an exception here is not caught.
        /// </summary>
        protected override async void OnInitialized()
        {
            IList<SelectRespiratorModel> listOfRespirators = await ApiClient.Respirator_ArchivedListAsync();
            ArchivedRespirators = listOfRespirators.ToList();
            StateHasChanged();
        }

        private async void UnArchiveResp(SelectRespiratorModel model)
        {
            // This call sits outside the try, so a failed unarchive is not caught and the list is
            // not refreshed.
            await ApiClient.Respirator_UnArchiveRespiratorAsync(model.Model, model.Manufacturer.Id);
            try
            {
                // The list is refetched so the restored respirator drops out of the table.
                IList<SelectRespiratorModel> listOfRespirators = await ApiClient.Respirator_ArchivedListAsync();
                ArchivedRespirators = listOfRespirators.ToList();
            }
            catch (Exception e)
            {
                logger.Debug(e.Message);
            }
            StateHasChanged();
        }
    }
}
