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
        /// to re-render once the list arrives, and an exception here is caught and logged.
        /// </summary>
        protected override async void OnInitialized()
        {
            try
            {
                IList<SelectRespiratorModel> listOfRespirators = await ApiClient.Respirator_ArchivedListAsync();
                ArchivedRespirators = listOfRespirators.ToList();
            }
            catch (Exception e)
            {
                logger.Debug(e.Message);
            }
            StateHasChanged();
        }

        private async void UnArchiveResp(SelectRespiratorModel model)
        {
            // A failed unarchive is caught and the list is not refreshed.
            try
            {
                await ApiClient.Respirator_UnArchiveRespiratorAsync(model.Model, model.Manufacturer.Id);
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
