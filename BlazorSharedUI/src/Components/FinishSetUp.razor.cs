/*
 * Code-behind for a modal dialog, shown only to authorized users, whose actions here are closing
 * itself. Cancel reports the modal as cancelled and Done closes it with an OK result, both through
 * the cascaded BlazoredModalInstance.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Net.Http;
using System.Threading.Tasks;
using Api.Client.Factories;
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Serilog;
using Api.Client;

namespace BlazorSharedUI.Components
{
    [Authorize]
    public partial class FinishSetUp
    {


        [CascadingParameter] private BlazoredModalInstance BlazoredModal { get; set; }

        [Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Inject] private BaseClientFactory ClientFactory { get; set; }
        [Inject] private IAppState AppState { get; set; }
        [Inject] private IStringLocalizer<FinishSetUp> Loc { get; set; }

        /// <summary>
        /// The factory is asked for a client each time this is read.
        /// </summary>
        protected IClient ApiClient => ClientFactory.GetClient();

        protected override void OnInitialized()
        {
        }



        /// <summary>
        /// Lets the code awaiting the modal tell a dismissal apart from completion.
        /// </summary>
        private async Task Cancel()
        {
            await BlazoredModal.CancelAsync();

        }




        /// <summary>
        /// Closes with ModalResult.Ok(), which the opener sees as a normal finish.
        /// </summary>
        private async Task Done()
        {
            await BlazoredModal.CloseAsync(ModalResult.Ok());
        }

        

        
    }
}
