/*
 * Backs a dialog for choosing a comfort validation. Confirm closes it with the selected value as
 * an Ok result.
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
    public partial class ComfortValidationModal
    {
        [CascadingParameter] BlazoredModalInstance BlazoredModal { get; set; }
        [Parameter] public String Title { get; set; }
        /// <summary>
        /// Nullable, so confirming before any choice returns an Ok result holding null.
        /// </summary>
        ComfortValidation? SelectedValidation;

        private async Task Confirm()
        {
            await BlazoredModal.CloseAsync(Blazored.Modal.Services.ModalResult.Ok(SelectedValidation));
            
        }
    }
}
