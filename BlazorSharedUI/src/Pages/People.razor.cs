/*
 * Lists people and drives modal dialogs for viewing their fit tests, editing, creating, deleting
 * and setting reminders. When parameters are set, the page loads the summary list into people and,
 * on web only, the org reminder settings that control the reminders button. After rendering, a
 * JavaScript data-table setup runs once. Click handlers fetch fresh data through ApiClient, open a
 * Blazored modal, and reload the summary list after a confirmed change. API failures are logged at
 * Debug level and swallowed, which leaves the previous list in place or skips the modal.
 */
using Api.Client;
using Api.Client.Factories;
using Blazored.Modal;
using Blazored.Modal.Services;
using BlazorSharedUI.Components;
using BlazorSharedUI.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Serilog;

namespace BlazorSharedUI.Pages
{
    [Authorize]
    [Route("/people")]
    public partial class People
    {
        #region Protected Vars
        /// <summary>
        /// Nothing is cached here: each access asks ClientFactory for a client.
        /// </summary>
        protected IClient ApiClient
        {
            get { return ClientFactory.GetClient(); }
        }

        [CascadingParameter] public IModalService Modal { get; set; }
        #endregion

        #region Private Vars
        [Inject] private BaseClientFactory ClientFactory { get; set; }
        [Inject] private IAppState AppState { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; }
        [Inject] private IStringLocalizer<People> Loc { get; set; }
        [Inject] private NavigationManager Nav { get; set; }

        /// <summary>
        /// Starts empty, so a failed first load renders and logs zero people; the list is only ever
        /// replaced as a whole.
        /// </summary>
        List<PersonSummaryModel> people = new List<PersonSummaryModel>();

        private static readonly Serilog.ILogger logger = Log.ForContext<People>();

        /// <summary>
        /// This flag, not firstRender, guards the data-table setup.
        /// </summary>
        private bool tablesInitialized = false;

        /// <summary>
        /// Stays null off web or when the fetch fails, and ShouldHidePersonRemindersButton treats
        /// null as disabled.
        /// </summary>
        private ReminderSettingsModel? orgReminderSettings = null;
        #endregion

        #region OnParametersSetAsync Lifecycle
        protected override async Task OnParametersSetAsync()
        {
            logger.Information("Loading Page");
            //get the users details from the session helper
            await AppState.GetUserInfoIfNull();

            // A failed fetch is only logged; people keeps its earlier contents and the page still
            // finishes loading.
            try
            {
                var peopleResponse = await ApiClient.Person_GetSummaryAsync();
                people = peopleResponse.ToList();
            }
            catch (Exception ex)
            {
                logger.Debug(ex.Message);
            }

            logger.Information("Loaded Page");

            logger.Information($"People Count: {people.Count}");

            // Off web the settings are never requested, so the reminders button stays hidden.
            if (AppState.IsWeb)
            {
                orgReminderSettings = await GetOrgReminderSettings();
            }
            
        }
        #endregion

        #region OnAfterRender Lifecycle
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // initDataTables therefore runs once per component instance. If the call throws, the
            // flag stays false and the next render retries it.
            if (!tablesInitialized)
            {
                await JSRuntime.InvokeVoidAsync("initDataTables");
                tablesInitialized = true;
            }
        }
        #endregion

        #region Event Subscriptions
        private async Task FitTestCardClicked(int id)
        {
            ModalOptions options = new ModalOptions
            {
                Position = ModalPosition.Middle,
                Class = "custom-modal-ft-card"
            };

            var fitTestsReportList = new List<FitTestReportModel>();
            ManagePersonModel person;

            try
            {
                person = await ApiClient.Person_GetAsync(id);
                var fitTests = await ApiClient.FitTest_ListForUserAsync(id);


                // Keeps only passing tests: an overall fit factor of 150 against a pass level of
                // 100 stays, while 80 is dropped.
                fitTestsReportList = fitTests.Where(ft => ft.OverallFitFactor >= ft.RespiratorFitFactorPassLevel).ToList();

                // Grouping by respirator model and taking the latest DueDate in each group leaves
                // one pass per model. For example, two passes on the same model due in three and
                // nine months reduce to the nine-month one.
                var groupedModels = fitTestsReportList.GroupBy(x => x.RespiratorModel);

                var latestUniqueFitTests = new List<FitTestReportModel>();

                foreach (var group in groupedModels)
                {
                    var maxByOverAll = group.MaxBy(t => t.DueDate);
                    if(maxByOverAll != null)
                    {
                        latestUniqueFitTests.Add(maxByOverAll);

                    }

                }
                // Only tests not yet due are kept, at most five. A model whose latest pass has
                // expired drops out entirely.
                fitTestsReportList = latestUniqueFitTests.Where(ft => ft.DueDate > DateTimeOffset.Now).Take(5).ToList();
            }
            catch (Exception ex)
            {
                // Any failure while fetching or filtering ends the handler without opening the
                // card.
                logger.Debug(ex.Message);
                return;
            }

            var parameters = new ModalParameters();
            parameters.Add("person", person);
            parameters.Add("FitTests", fitTestsReportList);

            // Awaiting Result keeps the handler pending until the card closes.
            await Modal.Show<Components.FitTestCard>("", parameters, options).Result;
        }
        private void PersonDetailsClicked(int id)
        {
            // This neither forces a page load nor replaces the history entry, so Back returns to
            // this list.
            Nav.NavigateTo($"persondetails/{id}", false, false);
        }
        private async Task EditPersonClicked(int id)
        {
            ModalOptions myOptions = new ModalOptions
            {
                Position = ModalPosition.Custom,
                PositionCustomClass = "custom-modal-position"
            };

            ManagePersonModel personDetails;
            try
            {
                // Details are fetched fresh rather than taken from the summary row; if the fetch
                // fails, the modal is skipped.
                personDetails = await ApiClient.Person_GetAsync(id);
            }
            catch (Exception ex)
            {
                logger.Debug(ex.Message);
                return;
            }

            var parameters = new ModalParameters();
            parameters.Add("person", personDetails);

            var result = await Modal.Show<Shared.ManagePersonModal>("", parameters, myOptions).Result;

            // Only a confirmed result reloads the whole summary list, and a failed reload keeps
            // the old rows.
            if (!result.Cancelled)
            {
                try
                {
                    var peopleResponse = await ApiClient.Person_GetSummaryAsync();
                    people = peopleResponse.ToList();
                }
                catch (Exception ex)
                {
                    logger.Debug(ex.Message);
                }
            }
            // This runs after a cancel too, so the table re-renders with whatever people now
            // holds.
            StateHasChanged();
        }

        private async Task PersonRemindersClicked(int id)
        {
            ModalOptions myOptions = new ModalOptions
            {
                Position = ModalPosition.Middle
            };

            ManagePersonModel personDetails;
            try
            {
                personDetails = await ApiClient.Person_GetAsync(id);
            }
            catch (Exception ex)
            {
                logger.Debug(ex.Message);
                return;
            }

            var parameters = new ModalParameters();
            parameters.Add("person", personDetails);
            // This may be null off web or after a failed load; it is passed to the modal
            // unchanged.
            parameters.Add("orgReminders", orgReminderSettings);

            var result = await Modal.Show<Shared.PersonRemindersModal>("", parameters, myOptions).Result;

            StateHasChanged();
        }

        private async Task CreatePersonClicked()
        {
            ModalOptions myOptions = new ModalOptions
            {
                Position = ModalPosition.Custom,
                PositionCustomClass = "custom-modal-position"
            };

            // The same modal as editing, but opened with no person parameter; a confirmed result
            // reloads the list in the same way.
            var result = await Modal.Show<Shared.ManagePersonModal>("", myOptions).Result;

            if (!result.Cancelled)
            {
                try
                {
                    var peopleResponse = await ApiClient.Person_GetSummaryAsync();
                    people = peopleResponse.ToList();
                }
                catch (Exception ex)
                {
                    logger.Debug(ex.Message);
                }
            }
            StateHasChanged();
        }
        private bool ShouldHidePersonRemindersButton()
        {
            // Returns true when settings are missing or Enabled is false, so the button shows only
            // for loaded, enabled settings.
            return orgReminderSettings == null ? true : !orgReminderSettings!.Enabled;
        }
        /// <summary>
        /// A failure yields null here instead of throwing into OnParametersSetAsync.
        /// </summary>
        private async Task<ReminderSettingsModel?> GetOrgReminderSettings()
        {
            ReminderSettingsModel? remindersSettingsModel = null;
            try
            {
                remindersSettingsModel = await this.ApiClient.Reminders_GetReminderSettingsAsync();
            }
            catch (Exception ex)
            {
                logger.Debug(ex.Message);
            }
            return remindersSettingsModel;
        }
        private async Task DeletePersonClicked(PersonSummaryModel person)
        {
            var parameters = new ModalParameters();
            parameters.Add("Title", Loc["Delete Person"].Value);
            // The person's name is passed as a format argument to the localized confirmation text.
            parameters.Add("Body", Loc["Are you sure?", person.Name].Value);
            parameters.Add("CancelButtonText", SharedLoc["Cancel"].Value);
            parameters.Add("ConfirmButtonText", SharedLoc["Delete"].Value);
            ModalOptions options = new ModalOptions() { HideCloseButton = true, Position = ModalPosition.Middle };
            
            var result = await Modal.Show<Shared.DangerModal>(String.Empty, parameters, options).Result;
            if(!result.Cancelled)
            {
                try
                {
                    // A failed delete is only logged, and the list is reloaded anyway so the table
                    // matches the server.
                    await ApiClient.Person_DeleteAsync(person.Id);
                }
                catch (Exception ex)
                {
                    logger.Debug(ex.Message);
                }
                // This reload sits outside any try block, so an exception from it leaves the
                // handler.
                var peopleResponse = await ApiClient.Person_GetSummaryAsync();
                people = peopleResponse.ToList();
                StateHasChanged();
            }
           
        }

        #endregion
    }
}
