/*
 * Modal dialog logic that emails a set of combined fit test PDFs to up to three comma-separated
 * addresses. EmailFitTestReport resets its status flags, checks the address count, then checks
 * each address for exactly one '@'. Only when both checks pass does it call the API with the
 * addresses and the models parameter. The flags and errorMessages it leaves behind describe the
 * outcome, and Cancel and Done close the cascaded modal as cancelled or OK.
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
using Microsoft.JSInterop;
using Serilog;

namespace BlazorSharedUI.Components
{
    [Authorize]
    public partial class EmailCombinedPdfs
    {
        /// <summary>
        /// Only the member's name is used: its ToString() text is what the API result is compared
        /// against to judge success.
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
        [Inject] private IStringLocalizer<EmailCombinedPdfs> Loc { get; set; }

        /// <summary>
        /// Asks the factory for a client on every access rather than holding one.
        /// </summary>
        protected IClient ApiClient => ClientFactory.GetClient();

        [Parameter]
        public List<CombinedPdfModel> models { get; set; }
        /// <summary>
        /// Outcome flags written by EmailFitTestReport. isInvalidEmail and isInvalidNumberofEmails
        /// separate the two validation failures, while failedSendEmail is set for either of them
        /// and for a send that is not accepted.
        /// </summary>
        public bool isReportSentSuccess = false;
        public bool failedSendEmail = false;
        public bool isInvalidEmail = false;
        public bool isInvalidNumberofEmails = false;

        //Emailing
        public string emails { get; set; }
        /// <summary>
        /// Reset to this prefix at the start of each attempt, then either replaced by the count
        /// message or extended with the first bad address.
        /// </summary>
        public string errorMessages = "This email is not valid: ";
        public const int MaxEmailsAllowedToSend = 3;

        public bool showEmployeeSignature { get; set; }

        public bool showOperatorSignature { get; set; }

        private static readonly Serilog.ILogger logger = Log.ForContext<EmailCombinedPdfs>();

        protected override void OnInitialized()
        {
        }

        private async Task Cancel()
        {
            await BlazoredModal.CancelAsync();
        }


        protected async Task EmailFitTestReport()
        {
            // A null or empty input becomes one empty entry, which has no '@' and so fails the
            // per-address check rather than being sent. Entries are not trimmed, so spaces around
            // commas stay in the addresses.
            List<string> listOfEmails = (emails ?? string.Empty).Split(',').ToList();
            failedSendEmail = false;
            isInvalidEmail = false;
            isInvalidNumberofEmails = false;
            errorMessages = "This email is not valid: ";
            if (listOfEmails.Count > MaxEmailsAllowedToSend) //Maximum of allowed emails can be sent
            {
                errorMessages = "You can only send fit test reports to 3 emails at a time";
                failedSendEmail = true;
                isInvalidNumberofEmails = true;
            }

            if (!failedSendEmail)
            {
                foreach (string email in listOfEmails) //This is a weak validator, but better than most.
                {
                    //Check each email
                    if (email.Count(x => x == '@') != 1)
                    {
                        failedSendEmail = true;
                        errorMessages += email; // Continue build error message
                        isInvalidEmail = true;
                        // Stops at the first bad address, so only that one is appended to the
                        // message.
                        break;
                    }
                }
                if (!failedSendEmail) //Stop if something error out on email validation
                {
                    EmailCombinedFitTestsResult results = await ApiClient.FitTest_SendCombinedPdfsAsync(listOfEmails, models);
                    if (results.Equals(EmailSentStatus.Accepted.ToString()))
                    {
                        isReportSentSuccess = true;
                    }
                    else
                    {
                        isReportSentSuccess = false;
                    }

                    // Any result other than accepted counts as a failed send, so failedSendEmail
                    // is true after every attempt that does not end in success.
                    failedSendEmail = !isReportSentSuccess;
                    if (failedSendEmail)
                    {
                        logger.Error("Send Grid Email Error");
                    }
                }
            }
        }

        /// <summary>
        /// Closes with ModalResult.Ok(), which the code awaiting the modal sees as a normal finish,
        /// unlike Cancel.
        /// </summary>
        private async Task Done()
        {
            await BlazoredModal.CloseAsync(ModalResult.Ok());
        }
    }
}
