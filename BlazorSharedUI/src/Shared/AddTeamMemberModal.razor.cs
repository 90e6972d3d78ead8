/*
 * Backs a dialog that gathers an invite for a new team member. Confirm checks the model's email. A
 * valid email closes the dialog with the model as an Ok result, and an invalid one closes it with
 * an empty Ok result. No API call is made here, so the opener acts on the returned model.
 */
using Api.Client;
using Api.Client.Factories;
using Blazored.Modal;
using BlazorSharedUI.Utils;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using Serilog;
using System;
using System.Threading.Tasks;

namespace BlazorSharedUI.Shared
{
    public partial class AddTeamMemberModal
    {
        protected IClient ApiClient => ClientFactory.GetClient();
        [CascadingParameter] BlazoredModalInstance BlazoredModal { get; set; }
        /// <summary>
        /// Defaults to a new model so the form has something to bind to when the opener passes
        /// none.
        /// </summary>
        [Parameter] public InviteLinkCreateModel Model { get; set; } = new InviteLinkCreateModel();

        private async Task Cancel()
        {
            await BlazoredModal.CancelAsync();
        }

        private async Task Confirm()
        {
            // An invalid email closes the dialog with no data, so the caller shows its email error;
            // only Cancel gives a cancelled result.
            if (CreateInvite())
            {
                await BlazoredModal.CloseAsync(Blazored.Modal.Services.ModalResult.Ok(Model));
            }
            else
            {
                await BlazoredModal.CloseAsync(Blazored.Modal.Services.ModalResult.Ok());
            }
        }

        int? OrgId;
        private bool CreateInvite()
        {
            // Refreshed from AppState on every Confirm.
            OrgId = AppState.OrgId;
            try
            {
                // Only a Valid result counts as success. Any other result, or an exception raised
                // while validating, makes Confirm return an empty result.
                var validEmail = EmailValidator.ValidateEmail(Model.Email);

                return validEmail == EmailValidatorResult.Valid;

            }
            catch (Exception e)
            {
                logger.Error(e, e.Message);
                Console.WriteLine(e.Message);
                return false;
            }
        }

    }
}
