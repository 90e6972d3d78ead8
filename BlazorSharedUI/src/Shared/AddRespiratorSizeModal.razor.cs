/*
 * Backs a dialog that adds a respirator size. Confirm trims the entered name and sends it to the
 * API, and it closes the dialog only when that call succeeds. Cancel dismisses the dialog as
 * cancelled.
 */
using Api.Client;
using Blazored.Modal;
using BlazorSharedUI.Utils;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using System;
using System.Threading.Tasks;
using static System.Net.Mime.MediaTypeNames;
using Serilog;
using Blazored.Modal.Services;

namespace BlazorSharedUI.Shared
{
    public partial class AddRespiratorSizeModal
    {
        protected IClient ApiClient => ClientFactory.GetClient();
        [CascadingParameter] BlazoredModalInstance BlazoredModal { get; set; }

        private async Task Cancel()
        {
            await BlazoredModal.CancelAsync();
        }

        private async Task Confirm()
        {
            // When creation fails or is skipped, the dialog stays open so the user can correct the
            // name.
            if (await CreateRespiratorSize())
            {
                await BlazoredModal.CloseAsync();
            }
        }

        private async Task<bool> CreateRespiratorSize()
        {
            var isSuccess = false;
            try
            {
                // If SizeName is null, Trim throws, and the catch below turns that into false.
                var sizeName = SizeName.Trim();
                // A name of only spaces, such as "  ", trims to "" and returns false without any
                // API call.
                if (!string.IsNullOrWhiteSpace(sizeName))
                {
                    await ApiClient.Respirator_AddRespiratorSizeAsync(sizeName);
                    isSuccess = true;
                }
            }
            catch (Exception e)
            {
                logger.Error(e, e.Message);
                Console.WriteLine(e.Message);
                isSuccess = false;
            }
            return isSuccess;
        }
    }
}
