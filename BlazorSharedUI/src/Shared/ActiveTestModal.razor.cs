/*
 * Shows a running fit test in a dialog, re-rendering it once a second while the test runs and
 * handing start and stop requests to the parent NewFitTest page with the shared FitTestData.
 * Stopping asks for confirmation in a DangerModal first. When the test ends, ShowTestResultsModal
 * closes this dialog and can open the report or a fit test card. The card lists the person's
 * current passing tests, at most one per respirator model. The timer is created in OnInitialized
 * and disposed by CloseModal or Dispose, so both paths stop the refresh.
 */
using RenneRix;
using Api.Client;
using Api.Client.Factories;
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using BlazorSharedUI.Pages;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using BlazorSharedUI.Components;

namespace BlazorSharedUI.Shared
{
    public partial class ActiveTestModal : ComponentBase, IDisposable
    {
        /// <summary>
        /// Disposes whichever timer is current; if CloseModal has already disposed it, disposing
        /// again does no harm.
        /// </summary>
        void IDisposable.Dispose()
        {
            UpdateTimer.Dispose();
        }
        [Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; }
        [Inject] private BaseClientFactory? ClientFactory { get; set; }
        [Inject] private IAppState AppState { get; set; } = null!;
        [Inject] private IStringLocalizer<ActiveTestModal> Loc { get; set; }

        /// <summary>
        /// A client is fetched from the factory on every access rather than cached here.
        /// </summary>
        protected IClient ApiClient => ClientFactory.GetClient();                                
                            
        /// <summary>
        /// Each dialog instance owns its own timer; it is disposed when the dialog closes or is
        /// disposed.
        /// </summary>
        private System.Timers.Timer UpdateTimer = new System.Timers.Timer();                     
        private static readonly ILogger logger = Log.ForContext<ActiveTestModal>();
                          
        [CascadingParameter] public IModalService? Modal { get; set; }
        [CascadingParameter] BlazoredModalInstance BlazoredModal { get; set; }
        [Parameter] public NewFitTest NewFitTest { get; set; }
        [Parameter] public NewFitTest.NewFitTestData FitTestData { get; set; }

        protected string ErrorMessage { get; set; }

        /// <summary>
        /// Turns a second count into minutes and zero-padded seconds, for example 125 gives 2 and
        /// 5, shown as "2:05"; any negative count gives an empty string.
        /// </summary>
        private string formatSeconds(int remaining){
            if(remaining >= 0){
                int minutes = remaining / 60;
                int seconds = remaining % 60;
                return $"{minutes}:{seconds.ToString("00")}";
            } else {
                return "";
            }
        }

        protected void StartTest(){
            NewFitTest.StartTest(FitTestData);
        }

        protected void StopTest(){
            NewFitTest.StopTest(FitTestData);
        }

        /// <summary>
        /// Closes the dialog with an Ok result, unlike CloseModal, which closes it with no result
        /// and also stops the timer.
        /// </summary>
        protected async Task Confirm()
        {
            await BlazoredModal.CloseAsync(ModalResult.Ok());
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            {
                // The timer made by the field initializer is disposed before being replaced, so it
                // is not left undisposed.
                UpdateTimer.Dispose();
                UpdateTimer = new System.Timers.Timer();
                UpdateTimer.Interval = 1000;
                // Elapsed runs off the renderer's thread, so StateHasChanged goes through
                // InvokeAsync; each tick re-renders the dialog with current values.
                UpdateTimer.Elapsed += (sender, e) => InvokeAsync(StateHasChanged);
                UpdateTimer.Enabled = true;
            }
        }

        protected async Task CloseModal()
        {
            await BlazoredModal.CloseAsync();
            UpdateTimer.Dispose(); //Stop update timer
        }

        /// <summary>
        /// Runs as async void, so callers cannot await it, and an exception thrown after the await
        /// is not returned to them.
        /// </summary>
        protected async void ShowStopTestModal()
        {
            var parameters = new ModalParameters();
            parameters.Add("Title", Loc["Stop Test?"].Value);
            parameters.Add("Body", Loc["Are you sure you want to stop"].Value);
            parameters.Add("CancelButtonText", SharedLoc["Cancel"].Value);
            parameters.Add("ConfirmButtonText", Loc["Stop Test lower"].Value);
            
            ModalOptions options = new ModalOptions()
            {
                HideCloseButton = true,
                Position = ModalPosition.Middle
            };

            var modal = Modal!.Show<DangerModal>("", parameters, options);
            var results = await modal.Result;


            // Only a confirmed dialog stops the test; cancelling leaves it running.
            if (!results.Cancelled)
            {
                StopTest();
            }
        }        
    
        /// <summary>
        /// Show the test results and, on request, the test report or the fit test card
        /// </summary>
        /// <param name="success">Whether the test passed</param>
        /// <param name="endedEarly">Whether the test was stopped before completion</param>
        protected async Task<bool> ShowTestResultsModal(bool success, bool endedEarly)
        {
            var parameters = new ModalParameters();
            parameters.Add("DidPass", success);
            parameters.Add("EndedEarly", endedEarly);

            ModalOptions options = new ModalOptions()
            {
                HideCloseButton = true,
                DisableBackgroundCancel = true,
                Position = ModalPosition.Middle,
            };

            var modal = Modal!.Show<TestResultsModal>("", parameters, options);
            ModalResult result = await modal.Result;

            // The follow-up only happens when the results dialog was not cancelled and a completed
            // report exists; otherwise the method returns false and this dialog stays open.
            if(!result.Cancelled && FitTestData.CompletedTestReport != null){
                // Closes this dialog and stops its timer before any report or card dialog is
                // shown.
                await CloseModal();
                if(result.Data as string == "ViewReport")
                {
                    ModalParameters parameters2 = new ModalParameters();
                    parameters2.Add("fitTestReport", FitTestData.CompletedTestReport);
                    options = new ModalOptions()
                    {
                        HideCloseButton = true,
                        DisableBackgroundCancel = true,
                        Position = ModalPosition.TopCenter,
                        Size = ModalSize.Large,
                    };

                    await Modal.Show<FitTestReportModal>("", parameters2, options).Result;
                    
                }
                else if(result.Data as string == "ViewCard")
                {
                    ModalOptions options_ = new ModalOptions()
                    {
                        Position = ModalPosition.Middle,
                        Class = "custom-modal-ft-card",
                    };

                    List<FitTestReportModel> fitTests = new List<FitTestReportModel> {};
                    ManagePersonModel person; 
                    try
                    {
                        person = FitTestData.TestPersonDB;
                        // Keeps only tests whose overall fit factor reaches the respirator's pass
                        // level; a factor equal to the pass level counts as a pass.
                        fitTests = (await ApiClient.FitTest_ListForUserAsync(person.Id))
                            .Where(ft => (ft.OverallFitFactor) >= (ft.RespiratorFitFactorPassLevel)).ToList();
                        // For each respirator model, keeps the single test with the latest
                        // DueDate. For example, if model A passed with due dates in March and
                        // June, only the June test remains.
                        var grouped = fitTests.GroupBy(x => x.RespiratorModel);
                        List<FitTestReportModel> temp = new List<FitTestReportModel>{};
                        foreach (var group in grouped)
                        {
                            var max = group.MaxBy(t => t.DueDate);
                            if (max != null)
                            {
                                temp.Add(max);
                            }
                        }
                        // Drops tests that are already due and caps the list at five, in grouping
                        // order.
                        fitTests = temp.Where(ft => ft.DueDate > DateTimeOffset.Now).Take(5).ToList();
                    }
                    catch (Exception e)
                    {
                        // On any failure loading the tests, the card is not shown and the method
                        // returns false, even though this dialog is already closed.
                        logger.Error(e, e.Message);
                        Console.WriteLine(e.Message);
                        return false;
                    }

                    var parameters3 = new ModalParameters();
                    parameters3.Add("person", person);
                    parameters3.Add("FitTests", fitTests);

                    Modal!.Show<Components.FitTestCard>("", parameters3, options_);
                    var modalres = await modal.Result;
                }
                // True means results existed and the chosen follow-up ran.
                return true;    //if results are set return success
            }
            return false;           //else return false (no results)
        }
    }
}
