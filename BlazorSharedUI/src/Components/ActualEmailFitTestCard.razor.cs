/*
 * Modal card that validates a comma-separated string of email addresses and asks the API to send a
 * person's fit-test report to them. EmailFitTestCard first resets the status flags and message,
 * then checks the address count, then each address, and only calls the API if both checks pass.
 * The public flags and errorMessages carry the outcome back to the markup, and Cancel and Done
 * close the hosting modal with a cancel or OK result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Api.Client;
using Api.Client.Factories;
using RenneRix;
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Serilog;
using BlazorSharedUI.Utils;
using System.Linq;

namespace BlazorSharedUI.Components
{
    [Authorize]
    public partial class ActualEmailFitTestCard : ComponentBase
    {
        private static readonly ILogger logger = Log.ForContext<ActualEmailFitTestCard>();

        /// <summary>
        /// Status flags read by the markup; all are reset at the start of each send attempt except
        /// isReportSentSuccess, which is only set once the API call returns.
        /// </summary>
        public bool isReportSentSuccess = false;
        public bool failedSendEmail = false;

        public bool isInvalidEmail = false;
        public bool isInvalidNumberofEmails = false;

        [Inject]
        private IStringLocalizer<SharedResource> SharedLoc { get; set; }
        
        [Inject]
        private IJSRuntime JSRuntime { get; set; }
        [Inject]
        private BaseClientFactory ClientFactory { get; set; }
        protected IClient ApiClient => ClientFactory.GetClient();

        [Inject]
        private IAppState AppState { get; set; }
        [Inject]
        private IStringLocalizer<EmailFitTestCard> Loc { get; set; }
        
        [CascadingParameter]
        private BlazoredModalInstance BlazoredModal { get; set; }
        
        [Parameter]
        public int personID { get; set; }

        public string emails { get; set; }
        public const int MaxEmailsAllowedToSend = 3;
        
        public enum EmailSentStatus
        {
            Accepted
        }

        /// <summary>
        /// Base text to which one specific reason or the first bad address is appended.
        /// </summary>
        public string errorMessages = "This email is not valid: ";

        protected override void OnInitialized()
        {
        }

        private async Task Cancel()
        {
            await BlazoredModal.CancelAsync();
        }

        protected async Task EmailFitTestCard()
        {
            failedSendEmail = false;
            isInvalidEmail = false;
            isInvalidNumberofEmails = false;
            // The message is reset to its base text so a retry does not keep appending to the
            // previous error.
            errorMessages = "This email is not valid: ";

            // email validation count check
            EmailValidatorResult emailValidationCountResult = EmailValidator.ValidateEmailCount(emails, MaxEmailsAllowedToSend);
            // Count failures, too many or none, set isInvalidNumberofEmails, which stops the
            // per-address check below.
            if (emailValidationCountResult == EmailValidatorResult.InvalidMaxEmailsAllowed)
            {
                errorMessages += $"You can only send fit test reports to {MaxEmailsAllowedToSend} emails at a time";
                failedSendEmail = true;
                isInvalidNumberofEmails = true;
            }
            else if (emailValidationCountResult == EmailValidatorResult.EmptyEmailAddress)
            {
                errorMessages += "Please enter an email address";
                failedSendEmail = true;
                isInvalidNumberofEmails = true;

            }

            // email address valid check
            if (!failedSendEmail)
            {
                List<string> emailTokens = emails.Split(',').ToList();
                foreach (string email in emailTokens)
                {
                    if (EmailValidator.ValidateEmail(email) == EmailValidatorResult.InvalidEmailAddress)
                    {
                        failedSendEmail = true;
                        errorMessages += email;
                        isInvalidEmail = true;
                        break;
                    }
                }

                // send email if passed validation check
                if (!failedSendEmail)
                {
                    var result = await ApiClient.QRCode_CreateQRAsync(personID, emailTokens);
                    // The result counts as success only when it equals the text "Accepted"; any
                    // other value marks the send as failed.
                    if (result.Equals(EmailSentStatus.Accepted.ToString()))
                    {
                        isReportSentSuccess = true;
                    }
                    else
                    {
                        isReportSentSuccess = false;
                    }

                    // Keeps failedSendEmail as the opposite of the success flag so the markup can
                    // use either one.
                    failedSendEmail = !isReportSentSuccess;
                    if (failedSendEmail)
                    {
                        logger.Error("Send Grid Email Error");
                    }
                }
            }
        }

        /// <summary>
        /// Closes the modal with an OK result carrying no data.
        /// </summary>
        private async Task Done()
        {
            await BlazoredModal.CloseAsync(ModalResult.Ok());
        }
    }   
}
