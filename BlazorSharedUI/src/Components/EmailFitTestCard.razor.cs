/*
 * Modal dialog logic that emails the report for one fit test, identified by fitTestID, to up to
 * three comma-separated addresses. EmailFitTestReport resets its flags, asks EmailValidator to
 * check the address count and emptiness, and then checks each address with EmailValidator. Only if
 * all checks pass does it read the operator and employee signature settings from AppState and send
 * through the API client. The public flags and errorMessages record which step failed, and Cancel
 * and Done close the cascaded modal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Api.Client;
using Api.Client.Factories;
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using BlazorSharedUI.Utils;
using Microsoft.JSInterop;
using Serilog;

namespace BlazorSharedUI.Components
{
    [Authorize]
    public partial class EmailFitTestCard
    {
        /// <summary>
        /// Only the member's name matters: its ToString() text is compared with the API result to
        /// decide success.
        /// </summary>
        public enum EmailSentStatus
        {
            Accepted //Not necessary Status codes, but added for clarity and to clean hard coded values
        }

        [CascadingParameter] private BlazoredModalInstance BlazoredModal { get; set; }

        [Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Inject] private BaseClientFactory ClientFactory { get; set; }
        [Inject] private IAppState AppState { get; set; }
        [Inject] private IStringLocalizer<EmailFitTestCard> Loc { get; set; }

        /// <summary>
        /// A client is fetched from the factory on each access.
        /// </summary>
        protected IClient ApiClient => ClientFactory.GetClient();

        /// <summary>
        /// Identifies the single fit test whose report is sent, and is passed to the API unchanged.
        /// </summary>
        [Parameter]
        public int fitTestID { get; set; }
        public bool isReportSentSuccess = false;


        /// <summary>
        /// failedSendEmail is set by any validation failure or by a send that is not accepted. The
        /// other two flags tell which validation step failed.
        /// </summary>
        public bool failedSendEmail = false;
        public bool isInvalidEmail = false;
        public bool isInvalidNumberofEmails = false;

        //Emailing
        public string emails { get; set; }
        /// <summary>
        /// Each attempt restores this prefix, which is then replaced by a count or empty-input
        /// message or extended with the first bad address.
        /// </summary>
        public string errorMessages = "This email is not valid: ";
        public const int MaxEmailsAllowedToSend = 3;

        public bool showEmployeeSignature { get; set; }

        public bool showOperatorSignature { get; set; }

        private static readonly Serilog.ILogger logger = Log.ForContext<EmailFitTestCard>();

        protected override void OnInitialized()
        {
        }

        private async Task Cancel()
        {
            await BlazoredModal.CancelAsync();
        }


        protected async Task EmailFitTestReport()
        {
            failedSendEmail = false;
            isInvalidEmail = false;
            isInvalidNumberofEmails = false;
            errorMessages = "This email is not valid: ";

            // Count and emptiness are judged on the raw string before it is split, and the
            // per-address checks run only after this passes.
            EmailValidatorResult emailValidatorResult = EmailValidator.ValidateEmailCount(emails, MaxEmailsAllowedToSend);

            if (emailValidatorResult == EmailValidatorResult.InvalidMaxEmailsAllowed)//Maximum of allowed emails can be sent
            {
                errorMessages = "You can only send fit test reports to 3 emails at a time";
                failedSendEmail = true;
                isInvalidNumberofEmails = true;
            }
            else if(emailValidatorResult == EmailValidatorResult.EmptyEmailAddress)
            {
                // An empty input reuses the count flag, so isInvalidNumberofEmails also marks a
                // missing address, with its own message.
                errorMessages = "Please enter an email address";
                failedSendEmail = true;
                isInvalidNumberofEmails = true;
            }

            if (!failedSendEmail)
            {
                // Entries are not trimmed, so each is checked and sent exactly as it sits between
                // the commas.
                List<string> listOfEmails = emails.Split(',').ToList();
                foreach (string email in listOfEmails)
                {
                    //Check each email
                    if (EmailValidator.ValidateEmail(email) == EmailValidatorResult.InvalidEmailAddress)
                    {
                        failedSendEmail = true;
                        errorMessages += email; // Continue build error message
                        isInvalidEmail = true;
                        // Only the first bad address is appended, because the loop ends here.
                        break;
                    }
                }
                if (!failedSendEmail) //Stop if something error out on email validation
                {
                    // Both settings are read fresh on every send, overwriting the public
                    // properties, and are passed to the API along with the fit test id.
                    showOperatorSignature = await AppState.getOperatorSignatureSetting();
                    showEmployeeSignature = await AppState.getEmployeeSignatureSetting();
                    EmailFitTestResult results = await ApiClient.FitTest_SendFitTestAsync(listOfEmails, fitTestID, showOperatorSignature, showEmployeeSignature);
                    // Success means the result equals the text "Accepted". Anything else is logged
                    // and leaves failedSendEmail set.
                    if (results.Equals(EmailSentStatus.Accepted.ToString()))
                    {
                        isReportSentSuccess = true;
                    }
                    else 
                    { 
                        isReportSentSuccess = false; 
                    }

                    failedSendEmail = !isReportSentSuccess;
                    if (failedSendEmail) 
                    {
                        logger.Error("Send Grid Email Error");
                    }
                }
            }
        }

        private async Task Done()
        {
          await BlazoredModal.CloseAsync(ModalResult.Ok());
        }
    }
}
