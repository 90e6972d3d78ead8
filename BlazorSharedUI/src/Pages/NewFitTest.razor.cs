/*
 * Runs a page where an operator prepares one or more fit test cards, each pairing a connected
 * device with a respirator, protocol and person, then runs the tests and records the results.
 * BuildRenderTree draws one DeviceCard per NewFitTestData entry. Each card callback carries the
 * card's Id back to a handler, which looks the card up in FitTests and changes it.
 * OnParametersSetAsync loads people, organization settings and the option lists, and seeds the
 * first cards. StartTest drives a device test by polling it every 100 ms while a one-second timer
 * counts down, then saves the result through the API. Organization switching is locked while a
 * test starts and unlocked when a test stops, ends or fails.
 */
using Api.Client;
using Api.Client.Factories;
using RenneRix;
using BlazorSharedUI.Components;
using BlazorSharedUI.Models;
using BlazorSharedUI.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Blazored.Modal.Services;
using Blazored.Modal;

using Serilog;

namespace BlazorSharedUI.Pages
{
    /// <summary>
    /// Only signed-in users reach this page. The second route takes a device id, which
    /// OnParametersSetAsync uses to seed a single card bound to that device.
    /// </summary>
    [Authorize]
    [Route("/newfittest")]
    [Route("/newfittest/{InitialDeviceId:int}")]
    public class NewFitTest : ComponentBase
    {
        /*************/
        /* BINDINGS  */
        /*************/
        public int CardCount = 1;
        /// <summary>
        /// Stays null until OnParametersSetAsync has run at least once. While it is null, the
        /// render shows a loading spinner instead of the cards.
        /// </summary>
        public List<NewFitTestData> FitTests { get; set; }

        /// <summary>
        /// Person summaries offered in the person picker. They are reloaded on every parameter set
        /// and again after the person modal closes, so newly added people can be matched by id.
        /// </summary>
        public List<PersonSummaryModel> AllPeople { get; set; } = new List<PersonSummaryModel>();
        /// <summary>
        /// Holds only the protocols selected in the organization settings, in that selection order.
        /// Each card's protocol is resolved against this list by id.
        /// </summary>
        public List<ProtocolModel> ProtocolOptions { get; set; } = new List<ProtocolModel>();
        /// <summary>
        /// Holds only the respirators selected in the organization settings, sorted by manufacturer
        /// and model. UpdateTestRespiratorDetails resolves a card's respirator against this list.
        /// </summary>
        public List<RespiratorModel> RespiratorOptions { get; set; } = new List<RespiratorModel>();

        /// <summary>
        /// Also acts as the "options loaded" marker. Respirator and protocol options are fetched
        /// only while this is still null, so a failed load is retried on the next parameter set.
        /// </summary>
        public ManageOrganization OrganizationSettings;
        /// <summary>
        /// Fetched only on web. A null value, or a disabled setting, keeps the reminders button off
        /// every card.
        /// </summary>
        public ReminderSettingsModel OrgReminderSettings;

        /*************/
        /* INJECTS   */
        /*************/

        [CascadingParameter] 
        public IModalService Modal { get; set; }

        /// <summary>
        /// Supplied by an ancestor component. Cards match devices in this list by deviceId or by
        /// serial number. The seeding and device-change code reads it without a null check.
        /// </summary>
        [CascadingParameter(Name = "ConnectedDevices")]
        public List<Device> ConnectedDevices { get; set; }


        [Inject]
        private IStringLocalizer<SharedResource> SharedLoc { get; set; }

        [Inject]
        private IStringLocalizer<DeviceCard> DeviceCardLoc { get; set; }

        [Inject]
        private IStringLocalizer<NewFitTest> Loc { get; set; }


        [Inject]
        BaseClientFactory ClientFactory { get; set; }

        [Inject]
        NavigationManager Nav { get; set; }

        [Inject]
        IAppState AppState { get; set; }

        [Inject]
        IJSRuntime JSRuntime { get; set; }


        [Parameter]
        public int? InitialDeviceId { get; set; }

        /// <summary>
        /// Asks the factory for a client on every access, so each API call goes through whatever
        /// client the factory returns at that moment.
        /// </summary>
        protected IClient ApiClient => ClientFactory.GetClient();

        /// <summary>
        /// Passed to NavigationLock so the browser asks before the user leaves the app. In-app
        /// navigation goes through OnBeforeInternalNavigation instead.
        /// </summary>
        private bool ConfirmExternalNavigation { get; set; } = true;

        private static readonly ILogger logger = Log.ForContext<NewFitTest>();


        /// <summary>
        /// Used for cards whose device lacks a validation check in the current session.
        /// GetButtonOverrides copies it and never hands out the shared instance.
        /// </summary>
        public Dictionary<DeviceCard.ShowButtons, bool> OverrideButtonsShowVal = new Dictionary<DeviceCard.ShowButtons, bool>
        {
            { DeviceCard.ShowButtons.RunValidationCheck, true}
        };
        /// <summary>
        /// Counterpart used for validated or device-less cards; it hides the validation button.
        /// </summary>
        public Dictionary<DeviceCard.ShowButtons, bool> OverrideButtonsHideVal = new Dictionary<DeviceCard.ShowButtons, bool>
        {
            { DeviceCard.ShowButtons.RunValidationCheck, false}
        };
        /// <summary>
        /// Empty, so every card keeps its default data points.
        /// </summary>
        public Dictionary<DeviceCard.ShowDataPoints, bool> OverrideDataPoints = new Dictionary<DeviceCard.ShowDataPoints, bool> { };

        /// <summary>
        /// True as soon as any card has TestInProgress set to true. A null TestInProgress counts as
        /// not running, and a null FitTests list gives false.
        /// </summary>
        public bool FitTestRunning
        {
            get
            {
                return FitTests?.Any(ft => ft.TestInProgress.GetValueOrDefault()) == true;
            }
        }

        /// <summary>
        /// Sequence numbers are fixed literals, so the Blazor diff can match frames across renders.
        /// The card loop reuses numbers 38 to 82 on every iteration, and the cards are matched by
        /// their position in the loop.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "p-5");
            // Blocks navigation while tests run. External navigation gets the browser prompt, and
            // internal navigation goes to the async confirm handler.
            builder.OpenComponent<NavigationLock>(2);
            builder.AddAttribute(3, "ConfirmExternalNavigation", ConfirmExternalNavigation);
            builder.AddAttribute(4, "OnBeforeInternalNavigation", EventCallback.Factory.Create<LocationChangingContext>(this, OnBeforeInternalNavigation));
            builder.CloseComponent();
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "container-fluid");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "row");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "col-sm-auto");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "mb-2 row fittest-header justify-content-between");
            builder.OpenElement(14, "h1");
            builder.AddContent(15, Loc["Page Title"].Value);
            builder.CloseElement();
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "row");
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "col-11 d-flex justify-content-end");
            builder.OpenElement(21, "button");
            builder.AddAttribute(22, "class", "exo-700 btn btn-melnelix-text");
            builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowFitTestSettingsModal));
            builder.AddContent(24, SharedLoc["Settings"].Value);
            builder.CloseElement();
            // The start and stop buttons appear only when at least one card exists. Exactly one of
            // them shows, chosen by FitTestRunning.
            if (FitTests != null && FitTests.Count > 0)
            {
                if (!FitTestRunning)
                {
                    builder.OpenElement(25, "button");
                    builder.AddAttribute(26, "class", "exo-700 btn btn-melnelix-primary");
                    builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, StartAllTests));
                    // Start All stays disabled until at least one card is ReadyToStart. StartTest
                    // then skips cards that are not ready, unless they fail the comfort check.
                    builder.AddAttribute(28, "disabled", FitTests == null || !FitTests.Any(ft => ft.ReadyToStart));
                    builder.AddContent(29, Loc["Start All Tests"].Value);
                    builder.CloseElement();
                }
                if (FitTestRunning)
                {
                    builder.OpenElement(30, "button");
                    builder.AddAttribute(31, "class", "exo-700 btn btn-melnelix-danger");
                    builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, StopAllTests));
                    builder.AddMarkupContent(33, "<i class=\"fas fa-stop-circle\"></i> ");
                    builder.AddContent(34, Loc["Stop All Tests"].Value);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "device-card-container");
            // When FitTests is null, the card area shows the loading text and spinner instead of
            // the cards.
            if (FitTests != null)
            {
                foreach (var fitTest in FitTests)
                {
                    builder.OpenElement(38, "div");
                    builder.AddAttribute(39, "class", "mb-3 row flex-nowrap");
                    builder.OpenComponent<DeviceCard>(40);
                    builder.AddAttribute(41, "CardMode", DeviceCard.DeviceCardMode.FitTest);
                    builder.AddAttribute(42, "CardId", fitTest.Id);
                    builder.AddAttribute(43, "ValidProtocols", ProtocolOptions);
                    // Lists the devices already chosen on other cards. Cards without a device are
                    // skipped, and so is any card holding this card's own device instance.
                    builder.AddAttribute(44, "UsedDevices", FitTests.Where(ft => ft.TestDevice != null && ft.TestDevice != fitTest.TestDevice).Select(ft => ft.TestDevice).ToList());
                    builder.AddAttribute(45, "SelectedDevice", fitTest.TestDevice);
                    builder.AddAttribute(46, "SelectedRespirator", fitTest.TestRespirator);
                    builder.AddAttribute(47, "SelectedPerson", fitTest.TestPerson);
                    builder.AddAttribute(48, "SelectedProtocol", fitTest.TestProtocol);
                    builder.AddAttribute(49, "AmbientValue", fitTest.AmbientValue);
                    builder.AddAttribute(50, "RespiratorValue", fitTest.MaskValue);
                    builder.AddAttribute(51, "FitFactorValue", fitTest.FitFactorValue);
                    // N95 mode can be toggled only on a Pro device and only while no test is
                    // running on this card.
                    builder.AddAttribute(52, "N95Enabled", !fitTest.TestInProgress.GetValueOrDefault() && fitTest.TestDevice?.IsPro == true);
                    builder.AddAttribute(53, "N95Mode", fitTest.IsN95);
                    // Each iteration of the foreach gets a fresh fitTest variable, so every lambda
                    // below changes or names its own card, not the last one in the list.
                    builder.AddAttribute(54, "OnN95Changed", EventCallback.Factory.Create<bool>(this, (bool val) => { fitTest.IsN95 = val; }));
                    builder.AddAttribute(55, "PassThreshold", fitTest.PassThreshold);
                    builder.AddAttribute(56, "ExerciseName", fitTest.ExerciseName);
                    builder.AddAttribute(57, "TestSecondsRemaining", fitTest.TimeRemaining);
                    builder.AddAttribute(58, "ExerciseSecondsRemaining", (int?)fitTest.ExerciseTimeRemaining);
                    builder.AddAttribute(59, "TestInProgress", fitTest.TestInProgress);
                    builder.AddAttribute(60, "TestComplete", (bool?)fitTest.TestComplete);
                    builder.AddAttribute(61, "TestCanStart", (bool?)fitTest.ReadyToStart);
                    builder.AddAttribute(62, "IsTestPassed", fitTest.TestPassed);
                    builder.AddAttribute(63, "ErrorStatusMessage", fitTest.TestStatusMessage);
                    // Callbacks pass the card Id rather than the object. Each handler looks the
                    // card up again, so a click on a card that has been removed does nothing.
                    builder.AddAttribute(64, "OnDeviceChanged", EventCallback.Factory.Create<string>(this, (string serial) => ChangeTestDevice(fitTest.Id, serial)));
                    builder.AddAttribute(65, "OnRespiratorEditClicked", EventCallback.Factory.Create(this, () => OpenRespiratorModal(fitTest.Id)));
                    builder.AddAttribute(66, "OnPersonEditClicked", EventCallback.Factory.Create(this, () => OpenPersonModal(fitTest.Id)));
                    // A cleared protocol selection arrives as null and becomes 0. No protocol has
                    // that id, so the card's protocol is set to null.
                    builder.AddAttribute(67, "OnProtocolChanged", EventCallback.Factory.Create<int?>(this, (int? protocolId) => { ChangeTestProtocol(fitTest.Id, protocolId.GetValueOrDefault()); }));
                    builder.AddAttribute(68, "OnStartTestClicked", EventCallback.Factory.Create(this, () => { StartTest(fitTest.Id); }));
                    builder.AddAttribute(69, "OnStopTestClicked", EventCallback.Factory.Create(this, () => { StopTest(fitTest.Id); }));
                    builder.AddAttribute(70, "OnRestartTestClicked", EventCallback.Factory.Create(this, () => { RestartTest(fitTest.Id); }));
                    builder.AddAttribute(71, "OnRemoveTestClicked", EventCallback.Factory.Create(this, () => { RemoveTest(fitTest.Id); }));
                    builder.AddAttribute(72, "OnTestDetailsClicked", EventCallback.Factory.Create(this, () => { OpenTestDetails(fitTest.Id); }));
                    builder.AddAttribute(73, "OnClearResultsClicked", EventCallback.Factory.Create(this, () => { ClearTestResult(fitTest.Id); }));
                    builder.AddAttribute(74, "OnClearTestClicked", EventCallback.Factory.Create(this, () => { ClearTest(fitTest.Id); }));
                    builder.AddAttribute(75, "OnRunValidationCheckClicked", EventCallback.Factory.Create(this, () => { RunValidationCheck(fitTest.Id); }));
                    builder.AddAttribute(76, "OnTestCardClicked", EventCallback.Factory.Create(this, () => ShowFitTestCardModal(fitTest.Id)));
                    builder.AddAttribute(77, "OnTestReportClicked", EventCallback.Factory.Create(this, () => ShowFitTestReportModal(fitTest.Id)));
                    builder.AddAttribute(78, "OnEditNoteClicked", EventCallback.Factory.Create(this, () => ShowFitTestNoteModal(fitTest)));
                    builder.AddAttribute(79, "OnFitTestRemindersClicked", EventCallback.Factory.Create<int?>(this, (int? personId) => ShowRemindersModal(personId)));
                    // Builds a new dictionary for each card on every render, so the reminder flag
                    // added for one card never leaks into the shared base dictionaries.
                    builder.AddAttribute(80, "OverrideButtons", GetButtonOverrides(fitTest.NeedsValCheck));
                    builder.AddAttribute(81, "OverrideDataPoints", OverrideDataPoints);
                    builder.AddAttribute(82, "WarningStatusMessage", fitTest.WarningMessage);
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                builder.OpenElement(83, "div");
                builder.AddAttribute(84, "class", "row justify-content-center");
                builder.OpenElement(85, "button");
                builder.AddAttribute(86, "class", "exo-600 font-size-16 btn btn-melnelix-secondary");
                // Adds an empty card with no device. ChangeTestDevice fills in the device later,
                // when the user picks one on the card.
                builder.AddAttribute(87, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddTestCard()));
                builder.AddAttribute(88, "style", "height: 3rem; width: 18.75rem;");
                builder.AddMarkupContent(89, "<i class=\"fas fa-plus\"></i> ");
                builder.AddContent(90, Loc["New Fit Test"].Value);
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.AddContent(91, SharedLoc["Loading"].Value);
                builder.AddMarkupContent(92, "<div class=\"spinner-border\" role=\"status\"></div>");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(93, "<div class=\"col\"></div>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Lets navigation go ahead if no JS runtime is present or no test is running. Otherwise it
        /// shows a native confirm box: cancelling blocks the navigation, and accepting cancels
        /// every test before the page is left.
        /// </summary>
        private async Task OnBeforeInternalNavigation(LocationChangingContext locationChangingContext)
        {
            if (JSRuntime == null) { return; }

            if (FitTestRunning)
            {
                // The text comes from the shared resources. A false answer from the confirm box is
                // the only case that keeps the user on the page.
                if (await JSRuntime.InvokeAsync<bool>("confirm", SharedLoc["Running Operation On Device Warning"].Value) == false)
                {
                    locationChangingContext.PreventNavigation();
                }
                else
                {
                    // StopAllTests only sets TestCancelled on each card. Each StartTest loop
                    // notices this within 100 ms and cancels its device test.
                    StopAllTests();
                }
            }
        }

        /// <summary>
        /// Runs on first load and again whenever a route parameter changes. Any failure while
        /// loading people or settings is logged at debug level and skipped, so the page still
        /// renders with whatever was loaded.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            try
            {
                await AppState.GetUserInfoIfNull();

                var managePeopleResult = await ApiClient.Person_GetSummaryAsync();
                AllPeople = managePeopleResult.ToList();

                // Loads the organization settings and both option lists only once. A later
                // parameter change does not refetch them unless the first attempt failed.
                if(OrganizationSettings == null)
                {
                    OrganizationSettings = await AppState.GetOrganizationSettings();
                    RespiratorOptions = await GetRespiratorOptions(OrganizationSettings.SelectedRespirators);
                    ProtocolOptions = await GetProtocolOptions(OrganizationSettings.SelectedProtocols);
                }
            }
            catch (Exception ex)
            {
                logger.Debug(ex, ex.Message);
            }
            if (FitTests == null)
            {
                FitTests = new List<NewFitTestData>();
            }
            // Reseeds only when there is at most one card, nothing is running, and that card has
            // no device. For example, on first load the list is empty, so FirstOrDefault gives
            // null and seeding runs. A single card that already has a device is left alone.
            if (FitTests.Count <= 1 && !FitTestRunning)
            {
                if(FitTests.FirstOrDefault()?.TestDevice == null)
                {
                    FitTests.Clear();
                    logger.Information("Initial Device Id: {InitialDeviceId}", InitialDeviceId);
                    // With an explicit device id, seeding creates one card for that device. With
                    // no connected devices it creates one empty card. Otherwise it creates one
                    // card per connected device.
                    if (InitialDeviceId != null || !ConnectedDevices.Any())
                    {
                        await AddTestCard(InitialDeviceId);
                    }
                    else
                    {
                        await AddAllTestCards();
                    }
                }
            }
            // Refreshes whether comfort assessment is in use. StartTest reads the result to route
            // comfort failures and to ask the second comfort question.
            await AppState.setHasComfortAssessment();

            if (AppState.IsWeb)
            {
                // Only web builds fetch reminder settings. On other platforms OrgReminderSettings
                // keeps its earlier value, which starts as null.
                OrgReminderSettings = await GetOrgReminderSettings();
            }
        }

        /// <summary>
        /// Opens the settings dialog centred without a close button. The code awaits the dialog but
        /// ignores its result.
        /// </summary>
        private async Task ShowFitTestSettingsModal()
        {
            ModalParameters parameters = new ModalParameters();
            ModalOptions options = new ModalOptions()
            {
                HideCloseButton = true,
                Position = ModalPosition.Center
            };

            var modal = Modal.Show<FitTestSettingsModal>("", parameters, options);
            var result = await modal.Result;
        }

        /// <summary>
        /// Walks the organization's selected respirators and keeps each one that exists in the full
        /// respirator list. Ids with no match are dropped, and the kept list is then sorted.
        /// </summary>
        private async Task<List<RespiratorModel>> GetRespiratorOptions(IList<SelectRespiratorModel> respiratorSettings)
        {
            List<RespiratorModel> respiratorOptions = new List<RespiratorModel>();
            List<RespiratorModel> respirators = (await ApiClient.Respirator_ListAsync()).ToList();

            foreach (SelectRespiratorModel srm in respiratorSettings)
            {
                RespiratorModel rm = respirators.Where(x => x.Id == srm.Id).FirstOrDefault();
                if (rm != null)
                {
                    respiratorOptions.Add(rm);
                }
            }
            respiratorOptions = sortRespiratorModel(respiratorOptions);

            return respiratorOptions;
        }

        /// <summary>
        /// Sorts by manufacturer name, then by model. Because OrderBy is stable, models with equal
        /// names keep their selection order.
        /// </summary>
        private List<RespiratorModel> sortRespiratorModel(List<RespiratorModel> respiratorModelList)
            => respiratorModelList.OrderBy(m => m.Manufacturer.Name).ThenBy(r => r.Model).ToList();

        /// <summary>
        /// Works like GetRespiratorOptions but without sorting, so protocols appear in the order
        /// the organization selected them. Unknown ids are dropped.
        /// </summary>
        private async Task<List<ProtocolModel>> GetProtocolOptions(IList<SelectProtocolModel> protocolSettings)
        {
            List<ProtocolModel> protocolOptions = new List<ProtocolModel>();
            var protocols = (await ApiClient.Protocol_ListAsync()).ToList();

            foreach (SelectProtocolModel spm in protocolSettings)
            {
                ProtocolModel pm = protocols.Where(x => x.Id == spm.Id).FirstOrDefault();
                if (pm != null)
                {
                    protocolOptions.Add(pm);
                }
            }

            return protocolOptions;
        }

        /// <summary>
        /// CardCount is pre-incremented, and it starts at 1, so the first card gets Id 2 and the
        /// next gets 3. Ids are never reused after a removal, which keeps the Id lookups
        /// unambiguous.
        /// </summary>
        private async Task AddTestCard(int? deviceId = null)
        {
            if (FitTests == null)
            {
                FitTests = new List<NewFitTestData>();
            }
            var newTest = new NewFitTestData() { Id = ++CardCount, TestInProgress = false };
            FitTests.Add(newTest);
            if (deviceId != null)
            {
                // A device found by its numeric id is routed through ChangeTestDevice by serial
                // number. That way the card gets the same validation-check lookup and N95 reset as
                // a device picked by hand.
                var device = ConnectedDevices.FirstOrDefault(d => d.deviceId == deviceId);
                if (device != null)
                {
                    string serialNumber = device.GetInfo().SerialNumber;
                    await ChangeTestDevice(newTest.Id, serialNumber);
                }
                else
                {
                    newTest.TestDevice = device;
                    logger.Information("Could Not Match Device ID {deviceId}", deviceId);
                }
            }

            StateHasChanged();
        }

        /// <summary>
        /// Adds the cards one after another. Each card's validation lookup finishes before the next
        /// card is created, so the cards appear in ConnectedDevices order.
        /// </summary>
        private async Task AddAllTestCards()
        {
            if (FitTests == null)
            {
                FitTests = new List<NewFitTestData>();
            }

            foreach (var device in ConnectedDevices)
            {
                await AddTestCard(device.deviceId);
            }

            StateHasChanged();
        }

        /// <summary>
        /// Looks the card up by Id and does nothing if it is missing. The object overload then
        /// removes it from the list and re-renders.
        /// </summary>
        private void RemoveTest(int id)
        {
            var fitTest = FitTests?.FirstOrDefault(f => f.Id == id);
            if (fitTest != null)
            {
                RemoveTest(fitTest);
            }
        }

        private void RemoveTest(NewFitTestData fitTest)
        {
            if (FitTests != null)
            {
                FitTests.Remove(fitTest);
                StateHasChanged();
            }
        }

        /// <summary>
        /// Does nothing unless the card is ready. Otherwise it stores the operator name on the card
        /// and opens the active test dialog, passing both this page and the card's data. The dialog
        /// cannot be dismissed by a background click, and its result is not awaited.
        /// </summary>
        private async Task ShowActiveTestModal(NewFitTestData fitTestData)
        {
            if (fitTestData.ReadyToStart)
            {
                fitTestData.OperatorName = await GetOperatorName();

                ModalParameters parameters = new ModalParameters();
                parameters.Add(nameof(NewFitTest), this);
                parameters.Add("FitTestData", fitTestData);

                var options = new ModalOptions()
                {
                    DisableBackgroundCancel = true,
                    HideCloseButton = true,
                    Size = ModalSize.ExtraLarge,
                    Position = ModalPosition.Custom,
                    PositionCustomClass = "custom-modal-position"
                };

                var modal = Modal.Show<ActiveTestModal>("", parameters, options);
            }
        }
        /// <summary>
        /// Edits the card's note. A cancelled dialog changes nothing, while saving whitespace or
        /// nothing clears the note to null. If the card already has a saved test, the note is also
        /// sent to the server.
        /// </summary>
        async Task ShowFitTestNoteModal(NewFitTestData fitTestData)
        {
            ModalParameters parameters = new ModalParameters();
            parameters.Add("ExistingNote", fitTestData.TestNote);

            ModalOptions options = new ModalOptions()
            {
                Size = ModalSize.Medium,
                HideCloseButton = true,
                DisableBackgroundCancel = true,
                Position = ModalPosition.Center
            };

            var modal = Modal.Show<FitTestNoteModal>("", parameters, options);
            var result = await modal.Result;

            if (!result.Cancelled)
            {
                string s = result?.Data?.ToString();
                
                
                if (string.IsNullOrWhiteSpace(s))
                {
                    fitTestData.TestNote = null;
                }
                else
                {
                    fitTestData.TestNote = s;
                }

                var fitTestId = fitTestData.fitTestId;
                // A fitTestId of 0 means the test has not been saved yet. In that case the note
                // stays on the card only and is sent along when StartTest creates the record.
                if(fitTestId != 0)
                {
                    var request = new FitTestNotesUpdateModel();
                    request.TestId = fitTestId;
                    request.Notes = fitTestData.TestNote;

                    await ApiClient.FitTest_UpdateNotesAsync(request);
                    // StartTest sets CompletedTestReport and fitTestId together, and ClearTest and
                    // ClearTestResult reset them together. So a nonzero id implies the report
                    // exists.
                    fitTestData.CompletedTestReport.Notes = fitTestData.TestNote;
                }
            }



        }
        private void ClearTest(int id)
        {
            var fitTest = FitTests?.FirstOrDefault(f => f.Id == id);
            if (fitTest != null)
            {
                ClearTest(fitTest);
            }
        }

        /// <summary>
        /// Ignored while the card's test is running. Otherwise it resets the selections and
        /// results. RespiratorDetails, IsN95, the note, NeedsValCheck and WarningMessage are kept,
        /// but with TestRespirator null the card is no longer ReadyToStart.
        /// </summary>
        private void ClearTest(NewFitTestData fitTest)
        {
            if (fitTest.TestInProgress != true)
            {
                fitTest.CompletedTestReport = null;
                fitTest.fitTestId = 0;
                fitTest.FitFactorValue = null;
                fitTest.TestDevice = null;
                fitTest.TestRespirator = null;
                fitTest.TestPersonDB = null;
                fitTest.TestPerson = null;
                fitTest.TestProtocol = null;
                fitTest.TestStatusMessage = null;
                StateHasChanged();
            }
        }

        private void ClearTestResult(int id)
        {
            var fitTest = FitTests?.FirstOrDefault(f => f.Id == id);
            if (fitTest != null)
            {
                ClearTestResult(fitTest);
            }
        }

        /// <summary>
        /// Drops only the result and the saved id, so the same selections can be run again. Callers
        /// pass delayStateChange to leave the render to their own later call.
        /// </summary>
        private void ClearTestResult(NewFitTestData fitTest, bool delayStateChange = false)
        {
            fitTest.FitFactorValue = null;
            fitTest.CompletedTestReport = null;
            fitTest.fitTestId = 0;
            if (!delayStateChange)
            {
                StateHasChanged();
            }
        }
        private void RestartTest(int id)
        {
            var fitTest = FitTests?.FirstOrDefault(f => f.Id == id);
            if (fitTest != null)
            {
                RestartTest(fitTest);
            }
        }

        /// <summary>
        /// Clears the previous result and status, then starts the test again. StartTest returns at
        /// its first await, so the StateHasChanged call here renders the in-progress state while
        /// the test runs on.
        /// </summary>
        private void RestartTest(NewFitTestData fitTest)
        {
            ClearTestResult(fitTest, true);
            fitTest.TestStatusMessage = null;
            StartTest(fitTest, false);
            StateHasChanged();
        }

        /// <summary>
        /// Starts every card. StartTest is async void, so each test runs on its own and the loop
        /// never waits for one to finish. StartTest skips cards that are neither ready nor failing
        /// the comfort check.
        /// </summary>
        private void StartAllTests()
        {
            if (FitTests != null)
            {
                AppState.DisableSwitchOrg();
                foreach (var ft in FitTests)
                {
                    StartTest(ft, true);
                }
                StateHasChanged();
            }
        }

        /// <summary>
        /// Locks organization switching before starting, so the organization cannot change while
        /// the card's test begins.
        /// </summary>
        private void StartTest(int id)
        {
            var fitTest = FitTests?.FirstOrDefault(f => f.Id == id);
            if (fitTest != null)
            {
                AppState.DisableSwitchOrg();
                StartTest(fitTest);
            }
        }

        /// <summary>
        /// Sets the warning only when no warning is already shown and the ambient reading meets the
        /// threshold. N95 cards use the separate N95 threshold. For example, with a threshold of
        /// 1000, a reading of 1200 sets the warning. The warning stays until ChangeTestDevice
        /// clears it.
        /// </summary>
        void CheckAmbientWarning(NewFitTestData card, int ambient)
        {
            int val = AppState.ValidationSetting.highAmbientLevel;
            if (card.IsN95){ val = AppState.ValidationSetting.highAmbientLevel_n95; }
            if (string.IsNullOrEmpty(card.WarningMessage) && ambient >= val)
            {
                card.WarningMessage = SharedLoc["High Ambient Concentration Level"].Value;
            }            
        }

        /// <summary>
        /// Runs once a second on a timer thread. The exercise countdown goes down to 1; on the next
        /// tick the index advances and the next exercise's duration is loaded. For example, 3
        /// seconds left becomes 2, then 1, then the next exercise begins. The overall countdown
        /// stops the timer when it reaches 0.
        /// </summary>
        public void CountDownTimerTick(Object source, System.Timers.ElapsedEventArgs e, NewFitTestData data)
        {
            if (data.ExerciseTimeRemaining > 1)
            {
                data.ExerciseTimeRemaining--;
            }
            else
            {
                data.ExerciseIndex = data.ExerciseIndex + 1;
                data.ExerciseTimeRemaining = GetTimeOfExercise(data.TestProtocol, data.ExerciseIndex.Value);
            }

            if (data.TimeRemaining > 0)
            {
                data.TimeRemaining = data.TimeRemaining - 1;
            }
            else
            {
                data.CountdownTimer.Enabled = false;
            }
            // This is needed to refresh the countdown timer
            InvokeAsync(new Action(StateHasChanged));
        }

        /// <summary>
        /// Uses the person's company when one is set. An empty or null company falls back to the
        /// organization name.
        /// </summary>
        private string GetFitTestReportCompanyName(ManagePersonModel person, string orgName)
        {
            string company = person.Company;
            if (string.IsNullOrEmpty(company))
            {
                company = orgName;
            }
            return company;
        }

        /// <summary>
        /// Declared async void, so callers never wait for it, and every failure is caught below.
        /// There are two paths: a comfort failure saves an error record without running the device,
        /// and a ready card runs the full device test.
        /// </summary>
        public async void StartTest(NewFitTestData fitTestData, bool delayStateChange = false)
        {
            try
            {
                // This path runs whenever comfort assessment is on and the respirator's comfort
                // score shows concerns or competency failed. It is checked before ReadyToStart, so
                // it needs the device, protocol, respirator and person to be set.
                if (AppState.HasComfortAssessment && 
                    (fitTestData?.RespiratorDetails?.ComfortScore == ComfortScore.HasConcerns ||
                        fitTestData?.RespiratorDetails?.ComfortUserCompetency == ComfortCompetency.Failed))
                {
                    //Do not run test on bad score or competency failed
                    var respirator = fitTestData.TestRespirator;
                    var protocol = fitTestData.TestProtocol;
                    var device = fitTestData.TestDevice;
                    string size = fitTestData.RespiratorDetails.Size;
                    var manufacturer = await ApiClient.Respirator_GetManufacturerAsync(respirator.ManufacturerId);
                    var person = await ApiClient.Person_GetAsync(fitTestData.TestPerson.Id);
                    string operatorName = await GetOperatorName();

                    // Saves a zero-valued record with error status and incomplete comfort
                    // validation, so the blocked attempt is still on file. Each protocol exercise
                    // gets a zero duration and a failing placeholder.
                    CreateFitTest testDto = new CreateFitTest
                    {
                        AverageAmbient = 0,
                        DeviceId = device.deviceId.Value,
                        ExamDate = DateTimeOffset.Now,
                        OperatorId = null,
                        OverallFitFactor = 0,
                        PersonId = fitTestData.TestPerson.Id,
                        ProtocolId = protocol.Id,
                        RespiratorId = respirator.Id,
                        ComfortScore = fitTestData.RespiratorDetails.ComfortScore,
                        ComfortCompetency = fitTestData.RespiratorDetails.ComfortUserCompetency,
                        ComfortValidation = ComfortValidation.Incomplete,
                        MaskSize = fitTestData.RespiratorDetails.Size,
                        N95Enabled = fitTestData.IsN95,
                        Notes = fitTestData.TestNote,
                        ResultStatus = ResultStatus.Error,
                    };

                    FitTestExerciseModel[] exercises = new FitTestExerciseModel[protocol.Exercises.Count];

                    for (int j = 0; j < exercises.Length; j++)
                    {
                        exercises[j] = new FitTestExerciseModel();
                        exercises[j].ProtocolExerciseId = protocol.Exercises[j].Id;
                        exercises[j].DurationSeconds = 0;
                        exercises[j].FitFactor = 0;
                        exercises[j].Pass = false;
                    }

                    testDto.Exercises = exercises;

                    // On native builds the record names the operator. Other builds leave
                    // OperatorId null.
                    if (AppState.EnvironmentType == EnvironmentType.BlazorNative)
                    {
                        //BlazorNative Parameters
                        testDto.OperatorId = await AppState.GetOperatorId();
                    }

                    var createdFitTest = await ApiClient.FitTest_CreateAsync(testDto);
                    fitTestData.fitTestId = createdFitTest.Id;

                    // Marks the card cancelled, so TestComplete becomes true and TestPassed false.
                    // The card then shows the comfort failure message with the zero-valued report.
                    fitTestData.TestStatusMessage = Loc["Status Failed Comfort Assessment"].Value;
                    fitTestData.TestCancelled = true;
                    List<FitTestReportExercise> reportExercises = new List<FitTestReportExercise>();
      
                    for (int j = 0; j < protocol.Exercises.Count; j++)
                    {
                        reportExercises.Add(new FitTestReportExercise
                        {
                            ProtocolExerciseOrder = protocol.Exercises[j].Order,
                            ProtocolExerciseName = protocol.Exercises[j].Name,
                            DurationSeconds = 0,
                            FitFactor = 0,
                            Pass = false
                        });
                    }

                    // Falls back to "N/A" when there is no user, tenant or organization, so the
                    // report's company name always has a value.
                    string orgName = AppState.CurrentUserInfoModel?.CurrentTenant?.CurrentOrganization.Name ?? "N/A";

                    int exerciseDuration = protocol.Exercises.Sum(e => e.MaskSample);

                    //add ambient and mask purge times
                    if (protocol.Algorithm == ProtocolAlgorithm.FullSample)
                    {
                        exerciseDuration += (protocol.AmbientPurge + protocol.AmbientSample) * 2;
                        exerciseDuration += protocol.MaskPurge;
                    }
                    else
                    {
                        exerciseDuration += (protocol.AmbientPurge + protocol.AmbientSample + protocol.MaskPurge) * protocol.Exercises.Count();
                    }

                    fitTestData.CompletedTestReport = new FitTestReportModel
                    {
                        Id = createdFitTest.Id,
                        CompanyName = GetFitTestReportCompanyName(person, orgName),
                        DeviceSerialNumber = device.GetInfo().SerialNumber,
                        DueDate = DateTimeOffset.Now.AddMonths(protocol.TestingPeriod),
                        PersonFirstName = person.FirstName,
                        PersonLastName = person.LastName,
                        PersonId = person.Id,
                        Exercises = reportExercises,
                        Location = person.Location,
                        RespiratorApprovalNIOSH = respirator.ApprovalNIOSH,
                        OperatorName = operatorName,
                        OverallFitFactor = 0,
                        ProtocolName = protocol.Name,
                        RespiratorManufacturerName = manufacturer.Name,
                        RespiratorModel = respirator.Model,
                        ProtocolTestingPeriod = protocol.TestingPeriod,
                        RespiratorFitFactorPassLevel = respirator.FitFactorPassLevel,
                        ComfortScore = fitTestData.RespiratorDetails.ComfortScore,
                        ComfortCompetency = fitTestData.RespiratorDetails.ComfortUserCompetency,
                        ComfortValidation = ComfortValidation.Incomplete,
                        MaskSize = size,
                        RespiratorStyle = respirator.Style,
                        ExamDate = DateTimeOffset.Now,
                        N95Enabled = fitTestData.IsN95,
                        Notes = fitTestData.TestNote,
                        ResultStatus = ResultStatus.Error
                    };

                    // Clearing the respirator and its details makes the card no longer
                    // ReadyToStart. A new respirator selection, with a new comfort assessment, is
                    // needed before another run.
                    fitTestData.RespiratorDetails = null;
                    fitTestData.TestRespirator = null;
                    // Unlocks organization switching only when no other card is still running.
                    if (!FitTestRunning) AppState.EnableSwitchOrg();
                    StateHasChanged();
                }
                else if(fitTestData.ReadyToStart)
                {
                    // The person, manufacturer and operator are fetched before the device starts.
                    // If any of those calls fails, the error lands in the catch block and the
                    // device is never started.
                    var device = fitTestData.TestDevice;
                    var protocol = fitTestData.TestProtocol;
                    var respirator = fitTestData.TestRespirator;
                    string size = fitTestData.RespiratorDetails.Size;
                    var manufacturer = await ApiClient.Respirator_GetManufacturerAsync(respirator.ManufacturerId);
                    var person = await ApiClient.Person_GetAsync(fitTestData.TestPerson.Id);
                    var operatorName = await GetOperatorName();
                    fitTestData.TestPersonDB = person;
                    fitTestData.OperatorName = operatorName;
                    // Resets the live readings and the comfort answer, then renders once so the
                    // card switches to its running state before the first poll.
                    fitTestData.TestInProgress = true;
                    fitTestData.TestStatusMessage = null;
                    fitTestData.LiveFF = null;
                    fitTestData.AmbientValue = null;
                    fitTestData.MaskValue = null;
                    fitTestData.FitFactorValue = null;
                    fitTestData.TestCancelled = false;
                    fitTestData.SecondComfortAnswer = null;
                    StateHasChanged();

                    // Creates the device test with the N95 flag, then starts it with the protocol,
                    // the respirator and the organization's validation settings. The code treats
                    // Run as returning at once and follows progress by polling Completed.
                    var fitTest = new FitTest(device, fitTestData.IsN95);
                    fitTest.Run(protocol, respirator, AppState.FitTestSetting.endOnFitFactorFail, AppState.ValidationSetting.minParticlePassLevel, AppState.ValidationSetting.minParticlePassLevel_n95);

                    // Estimates the whole test time. For example, take three exercises of 40 s
                    // each, an ambient purge of 4, an ambient sample of 5 and a mask purge of 11.
                    // FullSample gives 120 + 18 + 11 = 149 seconds. The other algorithm gives 120
                    // + 20×3 + 9 = 189 seconds.
                    int totalDurationSeconds = protocol.Exercises.Sum(e => e.MaskSample);

                    //add ambient and mask purge times
                    if (protocol.Algorithm == ProtocolAlgorithm.FullSample)
                    {
                        totalDurationSeconds += (protocol.AmbientPurge + protocol.AmbientSample)*2;
                        totalDurationSeconds += protocol.MaskPurge;
                    }
                    else
                    {
                        totalDurationSeconds += (protocol.AmbientPurge + protocol.AmbientSample + protocol.MaskPurge) * protocol.Exercises.Count() + protocol.AmbientPurge + protocol.AmbientSample;
                    }

                    fitTestData.TimeRemaining = totalDurationSeconds;
                    // Exercise indexes are 1-based, so GetTimeOfExercise(protocol, 1) gives the
                    // first exercise's length, including any leading purges.
                    fitTestData.ExerciseIndex = 1;
                    fitTestData.ExerciseTimeRemaining = GetTimeOfExercise(protocol, fitTestData.ExerciseIndex.Value);
                    // Every card starts with a timer from the field initializer, so there is
                    // always one to dispose. The new timer ticks each second but stays disabled
                    // until the first exercise change is seen.
                    fitTestData.CountdownTimer.Dispose();
                    fitTestData.CountdownTimer = new System.Timers.Timer(1000);
                    fitTestData.CountdownTimer.Elapsed += (o, e) => CountDownTimerTick(o, e, fitTestData);
                    int currentExercise = 0;

                    AppState.DisableSwitchOrg();

                    // Polls every 100 ms until the device test finishes or StopTest sets
                    // TestCancelled. Each pass copies the latest readings into the card and
                    // re-renders.
                    while (!fitTest.Completed && !fitTestData.TestCancelled)
                    {
                        await Task.Delay(100);

                        // The device reports a 1-based exercise number. The bounds check keeps a
                        // number past the last protocol exercise from indexing out of range. The
                        // first change starts the countdown.
                        if (fitTest.CurrentExercise != currentExercise)
                        {
                            if (fitTest.CurrentExercise - 1 < protocol.Exercises.Count)
                            {
                                fitTestData.ExerciseName = protocol.Exercises[fitTest.CurrentExercise - 1].Name;
                            }
                            currentExercise = fitTest.CurrentExercise;
                            if (!fitTestData.CountdownTimer.Enabled)
                            {
                                fitTestData.CountdownTimer.Enabled = true;
                            }                            
                        }

                        fitTestData.FitFactors = fitTest.FitFactors;
                        fitTestData.AmbientValue = fitTest.CurrentAmbient;
                        // The ambient reading is truncated to an int before the warning check. A
                        // missing reading counts as 0.
                        CheckAmbientWarning(fitTestData, (int)fitTestData.AmbientValue.GetValueOrDefault());
                        fitTestData.MaskValue = fitTest.CurrentMask;

                        fitTestData.LiveFF = fitTest.CurrentFitFactor;
                        fitTestData.FitFactorValue = fitTest.OverallFitFactor;
                        StateHasChanged();
                    }
                    logger.Error("Completed fit test {Id}", fitTestData.Id);
                    Console.WriteLine($"Completed fit test {fitTestData.Id}");
                    // Stops the countdown and zeroes it, so the card no longer shows an exercise
                    // or time left.
                    fitTestData.TestInProgress = false;
                    fitTestData.CountdownTimer.Dispose();
                    fitTestData.TimeRemaining = 0;
                    fitTestData.ExerciseTimeRemaining = 0;
                    fitTestData.ExerciseName = null;

                    // An error takes priority over a cancellation, and both skip saving a result.
                    // Only a normal finish builds the report and creates the record.
                    if (fitTest.Errored)
                    {
                        logger.Error("Fit test {Id} errored", fitTestData.Id);
                        Console.WriteLine($"Fit test {fitTestData.Id} errored");
                        fitTestData.TestStatusMessage = DeviceCardLoc["Device encountered an error"];
                        AppState.EnableSwitchOrg();
                    }
                    else if (fitTestData.TestCancelled)
                    {
                        logger.Error("Fit test {Id} cancelled", fitTestData.Id);
                        Console.WriteLine($"Fit test {fitTestData.Id} cancelled");
                        fitTestData.TestStatusMessage = Loc["Status Cancelled"];
                        // Cancelling the device test here is what actually stops the hardware
                        // after StopTest has set only the flag.
                        fitTest.Cancel();
                        AppState.EnableSwitchOrg();
                    }
                    else
                    {
                        AppState.EnableSwitchOrg();
                        logger.Information("Fit test {Id} completed normally", fitTestData.Id);
                        Console.WriteLine($"Fit test {fitTestData.Id} completed normally");
                        var testReportExercises = new List<FitTestReportExercise>();

                        // For algorithms other than FullSample, each exercise also carries its own
                        // purge and ambient sample time. For example, a 40 s exercise with a mask
                        // purge of 11 and an ambient purge and sample of 4 and 5 records 60 s.
                        // Under FullSample it records 40 s.
                        int duration = 0;
                        if (protocol.Algorithm != ProtocolAlgorithm.FullSample)
                        {
                            duration = protocol.MaskPurge + protocol.AmbientPurge + protocol.AmbientSample;
                        }
                        // Walks the fit factors, one per exercise in protocol order. If the test
                        // ended early there can be fewer of them than protocol exercises, and only
                        // those get report rows.
                        for (int j = 0; j < fitTestData.FitFactors.Length; j++)
                        {
                            testReportExercises.Add(new FitTestReportExercise
                            {
                                ProtocolExerciseOrder = protocol.Exercises[j].Order,
                                ProtocolExerciseName = protocol.Exercises[j].Name,
                                DurationSeconds = protocol.Exercises[j].MaskSample + duration,
                                FitFactor = (int)fitTestData.FitFactors[j].GetValueOrDefault(),
                                Pass = fitTestData.FitFactors[j].GetValueOrDefault() >= respirator.FitFactorPassLevel
                            });
                        }

                        string orgName = AppState.CurrentUserInfoModel?.CurrentTenant?.CurrentOrganization.Name ?? "N/A";

                        fitTestData.CompletedTestReport = new FitTestReportModel
                        {
                            CompanyName = GetFitTestReportCompanyName(person, orgName),
                            DeviceSerialNumber = device.GetInfo().SerialNumber,
                            DueDate = DateTimeOffset.Now.AddMonths(protocol.TestingPeriod),
                            PersonFirstName = person.FirstName,
                            PersonLastName = person.LastName,
                            PersonId = person.Id,
                            Exercises = testReportExercises,
                            Location = person.Location,
                            RespiratorApprovalNIOSH = respirator.ApprovalNIOSH,
                            OperatorName = operatorName,
                            OverallFitFactor = fitTestData.FitFactorValue.GetValueOrDefault(),
                            ProtocolName = protocol.Name,
                            RespiratorManufacturerName = manufacturer.Name,
                            RespiratorModel = respirator.Model,
                            ProtocolTestingPeriod = protocol.TestingPeriod,
                            RespiratorFitFactorPassLevel = respirator.FitFactorPassLevel,
                            ComfortScore = fitTestData.RespiratorDetails.ComfortScore,
                            ComfortCompetency = fitTestData.RespiratorDetails.ComfortUserCompetency,
                            MaskSize = size,
                            RespiratorStyle = respirator.Style,
                            ExamDate = DateTimeOffset.Now,
                            N95Enabled = fitTestData.IsN95,
                            Notes = fitTestData.TestNote
                        };

                        // Only the first matching outcome is shown, in this order: failed ambient,
                        // failed early, failed. A passing test clears the status message.
                        if (fitTest.FailedAmbient)
                        {
                            fitTestData.TestStatusMessage = Loc["Status Failed Ambient"];
                        }
                        else if (fitTest.FailedEarly)
                        {
                            fitTestData.TestStatusMessage = Loc["Status Failed Early"];
                        }
                        else if (fitTest.Failed)
                        {
                            fitTestData.TestStatusMessage = Loc["Status Failed"];
                        }
                        else
                        {
                            fitTestData.TestStatusMessage = null;
                        }

                        var testDto = new CreateFitTest
                        {
                            AverageAmbient = fitTest.AverageAmbient,
                            DeviceId = device.deviceId.Value,
                            ExamDate = DateTimeOffset.Now,
                            OperatorId = null,
                            OverallFitFactor = fitTest.OverallFitFactor.GetValueOrDefault(),
                            PersonId = person.Id,
                            ProtocolId = protocol.Id,
                            RespiratorId = respirator.Id,
                            ComfortScore = fitTestData.RespiratorDetails.ComfortScore,
                            ComfortCompetency = fitTestData.RespiratorDetails.ComfortUserCompetency,
                            MaskSize = size,
                            N95Enabled = fitTestData.IsN95,
                            Notes = fitTestData.TestNote,
                        };

                        var exercises = new FitTestExerciseModel[fitTestData.FitFactors.Length];

                        for (int i = 0; i < exercises.Length; i++)
                        {
                            exercises[i] = new FitTestExerciseModel();
                            exercises[i].ProtocolExerciseId = protocol.Exercises[i].Id;
                            exercises[i].DurationSeconds = protocol.Exercises[i].MaskSample + duration;
                            exercises[i].FitFactor = (int) fitTestData.FitFactors[i].GetValueOrDefault();
                            exercises[i].Pass = fitTestData.FitFactors[i].GetValueOrDefault() >= respirator.FitFactorPassLevel;
                        }

                        testDto.Exercises = exercises;

                        if (AppState.EnvironmentType == EnvironmentType.BlazorNative)
                        {
                            //BlazorNative Parameters
                            testDto.OperatorId = await AppState.GetOperatorId();
                        }

                        // Open Comfort Assessment if required
                        if (AppState.HasComfortAssessment && !fitTest.FailedAmbient)
                        {
                            // If fit test is completed for the first time, then when might need to ask user second time
                            while(!fitTestData.SecondComfortAnswer.HasValue)
                            {
                                await Task.Delay(100);
                                await OpenSecondComfortAssessmentModal(fitTestData);
                            }

                            testDto.ComfortValidation = fitTestData.SecondComfortAnswer;
                            fitTestData.CompletedTestReport.ComfortValidation = fitTestData.SecondComfortAnswer;

                        }

                        // The server assigns the record id. Storing it on the card and its report
                        // enables note updates and marks the test as saved.
                        var createdFitTest = await ApiClient.FitTest_CreateAsync(testDto);

                        fitTestData.fitTestId = createdFitTest.Id;
                        fitTestData.CompletedTestReport.Id = createdFitTest.Id;

                        // A missing signature setting counts as false, so no signature is
                        // requested in the server report.
                        bool? includeOpSig = await AppState.getOperatorSignatureSetting();
                        bool? includeEmpSig = await AppState.getEmployeeSignatureSetting();

                        var fitTestReportModel = await ApiClient.FitTest_GetReportWithOrgInfoAsync(createdFitTest.Id, includeEmpSig ?? false, includeOpSig ?? false);

                        // Hands the server-built report, with organization details, to the app
                        // state. The card keeps its own locally built report.
                        await AppState.CompleteFitTest(fitTestReportModel);

                        testDto = null;
                        createdFitTest = null;
                    }

                    // Starts without awaiting a render one second after the test ends, so the card
                    // picks up any state that changes after this method returns.
                    _ = new Func<Task>(async () =>
                    {
                        // Refresh once more after one second
                        await Task.Delay(1000);
                        StateHasChanged();
                    })();

                    device = null;
                    protocol = null;
                    respirator = null;
                    size = null;
                    manufacturer = null;
                    person = null;
                    operatorName = null;
                    fitTest = null;
                }

                // Callers that start many cards pass delayStateChange and render once themselves.
                if (!delayStateChange) { StateHasChanged(); }

            }
            catch (Exception ex)
            {
                // Any failure, on either path, unlocks organization switching without checking
                // other cards. The card is marked not in progress and shows the exception message.
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
                logger.Error(ex, ex.Message);
                logger.Debug(ex.Message);

                // If exception, then Org Switcher is unlocked by default
                AppState.EnableSwitchOrg();
                if (fitTestData != null)
                {
                    fitTestData.TestInProgress = false;
                    fitTestData.TestStatusMessage = ex.Message;
                    StateHasChanged();
                }
            }
        }

        /// <summary>
        /// Gives the seconds for a 1-based exercise. Take three exercises of 40 s, an ambient purge
        /// of 4, an ambient sample of 5 and a mask purge of 11. FullSample gives 60, 40, 40, then 9
        /// for index 4 and 0 for index 5. The other algorithm gives 60 for each of the first three
        /// exercises, then 9, then 0.
        /// </summary>
        private static int GetTimeOfExercise(ProtocolModel protocol, int exerciseIndex)
        {
            int timeOfExercise = 0;
            if (protocol.Algorithm == ProtocolAlgorithm.FullSample)
            {
                timeOfExercise = 0;
                if (exerciseIndex == 1)
                {
                    timeOfExercise = protocol.AmbientPurge + protocol.AmbientSample + protocol.MaskPurge;
                }
                else if (exerciseIndex == protocol.Exercises.Count() + 1)
                {
                    //end of test, need to do ambient sample
                    timeOfExercise = protocol.AmbientPurge + protocol.AmbientSample;
                }
                // For the FullSample case, this adds the exercise's mask sample to the purge time
                // set above. Indexes past the last exercise skip it, so index 4 keeps only the
                // closing ambient time.
                if (exerciseIndex - 1 < protocol.Exercises.Count)
                {
                    timeOfExercise += protocol.Exercises[exerciseIndex - 1].MaskSample;
                }
            }
            else
            {
                if (exerciseIndex - 1 < protocol.Exercises.Count)
                {
                    timeOfExercise = protocol.AmbientPurge + protocol.AmbientSample + protocol.MaskPurge + protocol.Exercises[exerciseIndex - 1].MaskSample;
                }
                else if (exerciseIndex - 1 == protocol.Exercises.Count)
                {
                    timeOfExercise = protocol.AmbientPurge + protocol.AmbientSample;
                }
                else
                {
                    //out of bounds
                    timeOfExercise = 0;
                }
            }
            return timeOfExercise;
        }

        /// <summary>
        /// Unlocks organization switching first, then flags every card cancelled. Each running loop
        /// sees the flag within 100 ms, and one render follows.
        /// </summary>
        private void StopAllTests()
        {
            //Enable System Switch Organizations upon canceling Fit Test
            AppState.EnableSwitchOrg();

            if (FitTests != null)
            {
                foreach (var ft in FitTests)
                {
                    StopTest(ft, true);
                }
                StateHasChanged();
            }
        }

        private void StopTest(int id)
        {
            //Enable System Switch Organizations upon canceling Fit Test
            AppState.EnableSwitchOrg();

            var fitTest = FitTests?.FirstOrDefault(f => f.Id == id);
            if (fitTest != null)
            {
                StopTest(fitTest);
            }
        }

        /// <summary>
        /// Only sets TestCancelled. The matching StartTest loop does the device cancel and sets the
        /// status. On a card that is not running, the flag still makes TestComplete true and
        /// TestPassed false.
        /// </summary>
        public void StopTest(NewFitTestData fitTest, bool delayStateChange = false)
        {
            //Enable System Switch Organizations upon canceling Fit Test
            AppState.EnableSwitchOrg();

            fitTest.TestCancelled = true;
            if (!delayStateChange) { StateHasChanged(); }
        }

        private void PrintAllTests()
        {
            if (FitTests != null)
            {
                foreach (var ft in FitTests)
                {
                    PrintTest(ft);
                }
            }
        }

        /// <summary>
        /// A card whose TestPassed is null, because it is unfinished or missing a value, is left
        /// out of both the passed and the failed filters.
        /// </summary>
        private void PrintAllPassedTests()
        {
            if (FitTests != null)
            {
                foreach (var ft in FitTests.Where(ft => ft.TestPassed == true))
                {
                    PrintTest(ft);
                }
            }
        }

        private void PrintAllFailedTests()
        {
            if (FitTests != null)
            {
                foreach (var ft in FitTests.Where(ft => ft.TestPassed == false))
                {
                    PrintTest(ft);
                }
            }
        }

        private void PrintTest(int id)
        {
            var fitTest = FitTests?.FirstOrDefault(f => f.Id == id);
            if (fitTest != null)
            {
                PrintTest(fitTest);
            }
        }

        private void PrintTest(NewFitTestData fitTest)
        {
        }

        /// <summary>
        /// Opens the details dialog only for cards that are ready. The dialog call is started but
        /// not awaited.
        /// </summary>
        private void OpenTestDetails(int id)
        {
            var fitTest = FitTests?.FirstOrDefault(f => f.Id == id);
            if (fitTest != null && fitTest.ReadyToStart)
            {
                ShowActiveTestModal(fitTest);
            }
        }

        /// <summary>
        /// Goes to the validation page, adding the card's device id when a device is selected. The
        /// call keeps the navigation inside the app without a full page reload, so the
        /// NavigationLock confirm still applies while tests run.
        /// </summary>
        private void RunValidationCheck(int id) {
            var fitTest = FitTests?.FirstOrDefault(f => f.Id == id);
            if (fitTest != null) {
                if(fitTest.TestDevice != null)
                {
                    Nav.NavigateTo($"/validation/{fitTest.TestDevice.deviceId}", false, false);
                }
                else
                {
                    Nav.NavigateTo($"/validation", false, false);
                }
            }
        }

        /// <summary>
        /// Pre-fills the respirator dialog with the card's current selection. On save it stores the
        /// details and, when comfort assessment is on, shows the matching information dialogs one
        /// after another.
        /// </summary>
        private async Task OpenRespiratorModal(int id)
        {
            var fitTest = FitTests?.FirstOrDefault(f => f.Id == id);
            if (fitTest != null)
            {
                ModalParameters parameters = new ModalParameters();
                parameters.Add("ShowComfortAssessment", true);
                parameters.Add("ValidRespirators", RespiratorOptions);

                if (fitTest.TestRespirator != null)
                {
                    parameters.Add("SelectedRespiratorId", fitTest.TestRespirator.Id);
                }
                if (fitTest.RespiratorDetails != null)
                {
                    // A null size is sent as an empty string.
                    parameters.Add("SelectedSize", fitTest.RespiratorDetails.Size ?? String.Empty);
                    parameters.Add("SelectedComfortScore", fitTest.RespiratorDetails.ComfortScore);
                    parameters.Add("SelectedComfortUserCompetency", fitTest.RespiratorDetails.ComfortUserCompetency);
                }

                var options = new ModalOptions
                {
                    HideCloseButton = true,
                    Position = ModalPosition.Center
                };


                // If no comfort settings, then hide "Yes to Comfort Assessment" option
                await AppState.setHasComfortAssessment();

                var modal = Modal.Show<RespiratorDetailsModal>("", parameters, options);
                var result = await modal.Result;

                if (!result.Cancelled && result.Data != null)
                {
                    // The dialog's data is cast straight to RespiratorDetails, so the dialog must
                    // return that type when it is not cancelled.
                    var details = (RespiratorDetails) result.Data;
                    UpdateTestRespiratorDetails(id, details);

                    // If failed, show warning popup
                    if (AppState.HasComfortAssessment)
                    {
                        // The "concerns" and "fits comfortably" dialogs exclude each other. The
                        // competency dialog is checked on its own, so a user can see up to two
                        // dialogs in a row.
                        if(details.ComfortScore == ComfortScore.HasConcerns)
                        {
                            // If comfort score = "I have a concern", show popup
                            ModalParameters parameters2 = new ModalParameters();
                            parameters2.Add("MessageType", RespiratorComfortMessage.ComfortAssessmentMessageType.ComfortScore2);

                            var options2 = new ModalOptions
                            {
                                HideCloseButton = true,
                                Position = ModalPosition.Center,
                                DisableBackgroundCancel = true
                            };

                            var modal2 = Modal.Show<RespiratorComfortMessage>("", parameters2, options2);
                            var result2 = await modal2.Result;

                        }
                        else if(details.ComfortScore == ComfortScore.CompletelyFit)
                        {
                            // If comfort score = "Yes, fits comfortably", show popup
                            ModalParameters parameters3 = new ModalParameters();
                            parameters3.Add("MessageType", RespiratorComfortMessage.ComfortAssessmentMessageType.ComfortScore3);

                            var options3 = new ModalOptions
                            {
                                HideCloseButton = true,
                                Position = ModalPosition.Center,
                                DisableBackgroundCancel = true
                            };

                            var modal3 = Modal.Show<RespiratorComfortMessage>("", parameters3, options3);
                            var result3 = await modal3.Result;
                        }

                        // If user competency = "Failed", show popup
                        if (details.ComfortUserCompetency == ComfortCompetency.Failed)
                        {
                            ModalParameters parameters4 = new ModalParameters();
                            parameters4.Add("MessageType", RespiratorComfortMessage.ComfortAssessmentMessageType.CompetencyFailed);

                            var options4 = new ModalOptions
                            {
                                HideCloseButton = true,
                                Position = ModalPosition.Center,
                                DisableBackgroundCancel = true

                            };

                            var modal4 = Modal.Show<RespiratorComfortMessage>("", parameters4, options4);
                            var result4 = await modal4.Result;

                        }
                    }
                    StateHasChanged();
                }
            }
        }

        /// <summary>
        /// After a person is chosen, the summaries are refetched before matching the id, so a
        /// person created inside the dialog can be found.
        /// </summary>
        private async Task OpenPersonModal(int id)
        {
            var fitTest = FitTests?.FirstOrDefault(f => f.Id == id);

            if (fitTest != null)
            {
                ModalParameters parameters = new ModalParameters();
                parameters.Add("PeopleData", AllPeople);

                var options = new ModalOptions
                {
                    Size = ModalSize.ExtraLarge,
                    HideCloseButton = true,
                    Position = ModalPosition.Top
                };

                var modal = Modal.Show<AddPeopleModal>("", parameters, options);
                var result = await modal.Result;

                if (!result.Cancelled && result.Data != null)
                {
                    var personId = (int) result.Data;

                    var managePeopleResult = await ApiClient.Person_GetSummaryAsync();
                    AllPeople = managePeopleResult.ToList();

                    ChangeTestPerson(id, personId);
                    StateHasChanged();
                }
            }
        }

        /// <summary>
        /// A cancelled dialog leaves the answer null, which makes StartTest reopen this dialog.
        /// Otherwise the data is cast to ComfortValidation.
        /// </summary>
        private async Task OpenSecondComfortAssessmentModal(NewFitTestData data)
        {
            ModalOptions options = new ModalOptions
            {
                Size = ModalSize.Medium,
                HideCloseButton = true,
                Position = ModalPosition.Top
            };

            ModalParameters parameters = new ModalParameters();
            parameters.Add("Title", data.TestPersonName);

            var modal = Modal.Show<ComfortValidationModal>("", parameters, options);
            var result = await modal.Result;
            if (result.Cancelled)
            {
                data.SecondComfortAnswer = null;
            }
            else
            {
                data.SecondComfortAnswer = (ComfortValidation) result.Data;
            }
            
        }

        /// <summary>
        /// Finds the device by serial number; an unknown serial gives null and clears the card's
        /// device. The ambient warning is reset on every change. The server's validation status
        /// sets the recommendation message and whether the validation button shows.
        /// </summary>
        private async Task ChangeTestDevice(int id, string serialNumber)
        {
            var fitTest = FitTests?.FirstOrDefault(f => f.Id == id);

            var device = ConnectedDevices.FirstOrDefault(d => d.GetInfo().SerialNumber == serialNumber);

            if (fitTest != null)
            {
                fitTest.TestDevice = device;
                fitTest.WarningMessage = null;

                if (device != null)
                {
                    if (!await ApiClient.ValidationCheck_DeviceIsValidatedAsync(serialNumber))
                    {
                        fitTest.TestStatusMessage = "A validation check has not been run for this device in the current session. We recommend running a validation check before running a fit test.";
                        fitTest.NeedsValCheck = true;
                    }
                    else
                    {
                        fitTest.NeedsValCheck = false;
                        fitTest.TestStatusMessage = null;
                    }

                    // A non-Pro device cannot run N95 mode, so the mode is forced off. A Pro
                    // device keeps the current setting.
                    if (device?.IsPro == false)
                    {
                        fitTest.IsN95 = false;
                    }
                }
                else
                {
                    fitTest.NeedsValCheck = false;
                    fitTest.TestStatusMessage = null;
                }
            }
        }

        /// <summary>
        /// N95 mode is on only when both the respirator is N95-rated and the device is Pro. For
        /// example, an N95 respirator on a non-Pro device gives false.
        /// </summary>
        private void PickNewN95Mode(NewFitTestData fitTest)
        {
            fitTest.IsN95 = (fitTest.TestRespirator?.N95 == true && fitTest.TestDevice?.IsPro == true);
        }

        private void ChangeTestDevice(int id, Device newDevice)
        {
            var fitTest = FitTests?.FirstOrDefault(f => f.Id == id);
            if (fitTest != null)
            {
                fitTest.TestDevice = newDevice;
                PickNewN95Mode(fitTest);
            }

        }

        private void ChangeTestRespirator(int testId, int respiratorId)
        {
            var fitTest = FitTests?.FirstOrDefault(f => f.Id == testId);
            var respirator = RespiratorOptions.FirstOrDefault(r => r.Id == respiratorId);

            if (fitTest != null)
            {
                fitTest.TestRespirator = respirator;
            }
        }

        private void ChangeTestRespirator(int id, RespiratorModel newRespirator)
        {
            var fitTest = FitTests?.FirstOrDefault(f => f.Id == id);
            if (fitTest != null)
            {
                fitTest.TestRespirator = newRespirator;
            }
        }

        /// <summary>
        /// The respirator is resolved from the organization's options by the details' id. If it is
        /// not among them, the card's respirator becomes null and the card is not ready. The N95
        /// mode is then re-derived.
        /// </summary>
        private void UpdateTestRespiratorDetails(int testId, RespiratorDetails details)
        {
            var fitTest = FitTests?.FirstOrDefault(f => f.Id == testId);
            var respirator = RespiratorOptions.FirstOrDefault(r => r.Id == details.Id);

            if (fitTest != null)
            {
                fitTest.TestRespirator = respirator;
                fitTest.RespiratorDetails = details;
                PickNewN95Mode(fitTest);
            }

        }

        /// <summary>
        /// An id with no match in ProtocolOptions sets the card's protocol to null, which makes the
        /// card not ready.
        /// </summary>
        private void ChangeTestProtocol(int testId, int protocolId)
        {
            var fitTest = FitTests?.FirstOrDefault(f => f.Id == testId);
            var protocol = ProtocolOptions.FirstOrDefault(p => p.Id == protocolId);

            if (fitTest != null)
            {
                fitTest.TestProtocol = protocol;
            }
        }

        private void ChangeTestProtocol(int id, ProtocolModel newProtocol)
        {
            var fitTest = FitTests?.FirstOrDefault(f => f.Id == id);
            if (fitTest != null)
            {
                fitTest.TestProtocol = newProtocol;
            }

        }

        /// <summary>
        /// Clears the cached full person record, so the card dialog and StartTest fetch the new
        /// person. An unknown id sets the person and name to null.
        /// </summary>
        private void ChangeTestPerson(int testId, int personId)
        {
            var fitTest = FitTests?.FirstOrDefault(f => f.Id == testId);
            var person = AllPeople.FirstOrDefault(p => p.Id == personId);

            if (fitTest != null)
            {
                fitTest.TestPerson = person;
                fitTest.TestPersonDB = null;
                fitTest.TestPersonName = person?.Name;
            }
        }

        private void ChangeTestPerson(int id, PersonSummaryModel newPerson)
        {
            var fitTest = FitTests?.FirstOrDefault(f => f.Id == id);
            if (fitTest != null)
            {
                fitTest.TestPerson = newPerson;
                fitTest.TestPersonDB = null;
            }
        }

        private void UpdateTestReport(NewFitTestData fitTest, FitTestReportModel testReport)
        {
            fitTest.CompletedTestReport = testReport;
            fitTest.TestInProgress = false;
            fitTest.FitFactorValue = (float) testReport.OverallFitFactor;
        }

        private async Task ShowFitTestReportModal(int id)
        {
            var fitTest = FitTests?.FirstOrDefault(f => f.Id == id);

            if (fitTest != null)
            {
                await ShowFitTestReportModal(fitTest);
            }
        }

        /// <summary>
        /// Does nothing until the card has a report. The dialog cannot be closed by a background
        /// click.
        /// </summary>
        private async Task ShowFitTestReportModal(NewFitTestData fitTest)
        {
            if (fitTest.CompletedTestReport != null)
            {
                ModalParameters parameters = new ModalParameters();
                parameters.Add("fitTestReport", fitTest.CompletedTestReport);

                var options = new ModalOptions
                {
                    Size = ModalSize.Large,
                    HideCloseButton = true,
                    DisableBackgroundCancel = true,
                    Position = ModalPosition.Top
                };

                var modal = Modal.Show<FitTestReportModal>("", parameters, options);
                var result = await modal.Result;
            }
        }

        private async Task ShowFitTestCardModal(int id)
        {
            var fitTest = FitTests?.FirstOrDefault(f => f.Id == id);

            if (fitTest != null)
            {
                await ShowFitTestCardModal(fitTest);
            }
        }

        /// <summary>
        /// Shows the person's current passing tests. For example, say model A has tests due in 3
        /// and 15 months, and model B's latest passing test was due last month. Only model A's
        /// 15-month test is shown. At most five are shown.
        /// </summary>
        private async Task ShowFitTestCardModal(NewFitTestData fitTest)
        {
            if (fitTest.TestPerson != null)
            {
                List<FitTestReportModel> fitTests = new List<FitTestReportModel>();
                try
                {
                    var personId = fitTest.TestPerson.Id;
                    // Reuses the person record cached during the last run, and fetches it only
                    // when none is cached.
                    var person = fitTest.TestPersonDB ?? await ApiClient.Person_GetAsync(personId);
                    // A test counts as passing when its overall fit factor meets or exceeds its
                    // respirator's pass level.
                    fitTests = (await ApiClient.FitTest_ListForUserAsync(personId))
                    .Where(ft => ft.OverallFitFactor >= ft.RespiratorFitFactorPassLevel)
                    .ToList();

                    var mostRecentPassing = fitTests.GroupBy(x => x.RespiratorModel);

                    List<FitTestReportModel> mostRecentList = new List<FitTestReportModel>();

                    foreach(IGrouping<string, FitTestReportModel> i in mostRecentPassing)
                    {
                        var mostRecent = i.MaxBy(t => t.DueDate);
                        if (mostRecent != null)
                        {
                            mostRecentList.Add(mostRecent);
                        }
                    }

                    // Keeps only tests whose due date is still ahead, then takes the first five
                    // groups in the order they were encountered.
                    fitTests = mostRecentList.Where(ft => ft.DueDate > DateTimeOffset.Now).Take(5).ToList();

                    ModalOptions options = new ModalOptions
                    {
                        Position = ModalPosition.Center,
                        Class = "custom-modal-ft-card"
                    };

                    ModalParameters parameters = new ModalParameters();
                    parameters.Add("person", person);
                    parameters.Add("FitTests", fitTests);
                    var modal = Modal.Show<FitTestCard>("", parameters, options);
                    var result = await modal.Result;
                }
                catch (Exception ex)
                {
                    logger.Error(ex, ex.Message);
                }
            }
        }

        /// <summary>
        /// A null id does nothing. If fetching the person fails, it is logged and no dialog opens.
        /// After the dialog closes, the page re-renders to pick up changes.
        /// </summary>
        private async Task ShowRemindersModal(int? id)
        {
            if(id == null) return;

            ModalOptions options = new ModalOptions
            {
                Position = ModalPosition.Center
            };
            ManagePersonModel personModel;

            try
            {
                personModel = await ApiClient.Person_GetAsync(id.Value);
            }
            catch (Exception ex)
            {
                logger.Debug(ex.Message);
                return;
            }

            ModalParameters parameters = new ModalParameters();
            parameters.Add("person", personModel);
            parameters.Add("orgReminders", OrgReminderSettings);
            var modal = Modal.Show<PersonRemindersModal>("", parameters, options);
            var result = await modal.Result;

            StateHasChanged();
        }

        /// <summary>
        /// Uses the signed-in user's name when both the first and last names are set. Otherwise, on
        /// native builds, it looks up the operator's user record. It falls back to "N/A" when
        /// nothing is found.
        /// </summary>
        private async Task<String> GetOperatorName()
        {
            var operatorName = "N/A";
            if (AppState.CurrentUserInfoModel?.FirstName == null || AppState.CurrentUserInfoModel?.LastName == null)
            {
                if (AppState.EnvironmentType == EnvironmentType.BlazorNative)
                {
                    //BlazorNative Parameters
                    var operatorId = await AppState.GetOperatorId();
                    if (operatorId != null)
                    {
                        var user = await ApiClient.User_GetUserAsync(operatorId.Value);
                        if (user != null)
                        {
                            operatorName = user.FirstName + " " + user.LastName;
                        }
                    }
                }
            }
            else
            {
                operatorName = AppState.CurrentUserInfoModel.FirstName + " " + AppState.CurrentUserInfoModel.LastName;
            }

            return operatorName;
        }

        /// <summary>
        /// Copies the validation override chosen for this card into a fresh dictionary. For
        /// example, a card that needs a validation check gets {RunValidationCheck: true}, plus
        /// FitTestReminders: true on web when reminders are enabled.
        /// </summary>
        private Dictionary<DeviceCard.ShowButtons, bool> GetButtonOverrides(bool needsValCheck)
        {
            Dictionary<DeviceCard.ShowButtons, bool> result = new Dictionary<DeviceCard.ShowButtons, bool>();
            foreach(KeyValuePair<DeviceCard.ShowButtons, bool> pair in needsValCheck ? OverrideButtonsShowVal : OverrideButtonsHideVal) {
                result.Add(pair.Key, pair.Value);
            }
            if (AppState.IsWeb && OrgReminderSettings != null && OrgReminderSettings.Enabled)
            {
                result.Add(DeviceCard.ShowButtons.FitTestReminders, true);
            }
            return result;
        }

        /// <summary>
        /// Returns null when the fetch fails, which hides the reminder buttons, so a failure never
        /// blocks the page.
        /// </summary>
        private async Task<ReminderSettingsModel> GetOrgReminderSettings()
        {
            ReminderSettingsModel result = null;
            try
            {
                result = await ApiClient.Reminders_GetReminderSettingsAsync();
            }
            catch (Exception ex)
            {
                logger.Debug(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Holds one card's state: its selections, live readings, countdown, outcome and saved
        /// record. The page keeps these in FitTests and matches them by Id.
        /// </summary>
        public class NewFitTestData
        {
            /// <summary>
            /// Local card id from CardCount, unique within the page. Separate from fitTestId, the
            /// server record id, which stays 0 until the test is saved.
            /// </summary>
            public int Id { get; set; }
            public int fitTestId { get; set; }
            public Device TestDevice { get; set; }
            public RespiratorModel TestRespirator { get; set; }
            public RespiratorDetails RespiratorDetails { get; set; }
            public ProtocolModel TestProtocol { get; set; }
            public PersonSummaryModel TestPerson { get; set; }
            /// <summary>
            /// Full person record cached during a run. Changing the person resets it to null.
            /// </summary>
            public ManagePersonModel TestPersonDB { get; set; }
            public FitTestReportModel CompletedTestReport { get; set; }
            public string TestNote { get; set; }

            public string TestPersonName { get; set; }
            public string OperatorName { get; set; }
            public string ExerciseName { get; set; }
            /// <summary>
            /// Holds the 1-based exercise number that drives GetTimeOfExercise. It is set when a
            /// test starts and advanced by the timer.
            /// </summary>
            public int? ExerciseIndex { get; set; }
            /// <summary>
            /// A field, not a property, because the timer tick decrements it in place from the
            /// timer thread.
            /// </summary>
            public int ExerciseTimeRemaining;
            public string TestStatusMessage { get; set; }
            public string WarningMessage { get; set; }

            public double? AmbientValue { get; set; }
            public double? MaskValue { get; set; }
            /// <summary>
            /// Starts empty and is replaced on every poll with the device's per-exercise fit
            /// factors. A null entry counts as 0 when the report is built.
            /// </summary>
            public double?[] FitFactors { get; set; } = Array.Empty<double?>();
            public double? FitFactorValue { get; set; }
            /// <summary>
            /// The respirator's pass level as a float, or null when no respirator is selected. A
            /// null value makes TestPassed null.
            /// </summary>
            public float? PassThreshold
            {
                get
                {
                    double? fitFactorPassLevel = TestRespirator?.FitFactorPassLevel;
                    return fitFactorPassLevel.HasValue ? (float)fitFactorPassLevel.GetValueOrDefault() : default(float?);
                }
            }

            public bool IsN95 { get; set;}
            public int? TimeRemaining { get; set; }
            /// <summary>
            /// Each card starts with an unused timer, so StartTest can always dispose the old one
            /// before creating its one-second timer.
            /// </summary>
            public System.Timers.Timer CountdownTimer = new System.Timers.Timer();
            public bool TestCancelled { get; set; }
            public bool? TestInProgress { get; set; }
            /// <summary>
            /// True once a finished test has a report, or as soon as the card is cancelled, even
            /// when no test ran.
            /// </summary>
            public bool TestComplete
            {
                get
                {
                    return (TestInProgress == false && CompletedTestReport != null) ||
                        TestCancelled;
                }
            }
            /// <summary>
            /// A cancelled card always fails. A finished card passes when its overall fit factor
            /// meets the threshold; for example, 150 against 100 gives true. A missing factor or
            /// threshold gives null.
            /// </summary>
            public bool? TestPassed
            {
                get
                {
                    if (TestCancelled) { return false; }
                    if (TestComplete)
                    {
                        if (PassThreshold != null)
                        {
                            if (FitFactorValue != null)
                            {
                                return FitFactorValue >= PassThreshold;
                            }
                        }
                    }

                    return null;
                }
            }

            /// <summary>
            /// Every selection must be present, including the respirator details with a size. An
            /// empty size still counts as chosen.
            /// </summary>
            public bool ReadyToStart
            {
                get
                {
                    return TestPerson != null && TestProtocol != null && TestRespirator != null && TestDevice != null && RespiratorDetails != null && RespiratorDetails.Size != null;
                }
            }

            public double? LiveFF { get; set; }

            /// <summary>
            /// Null until the user answers the second comfort question. StartTest resets it at the
            /// start of each run.
            /// </summary>
            public ComfortValidation? SecondComfortAnswer { get; set; }

            /// <summary>
            /// Set by ChangeTestDevice from the server's validation status. It chooses which button
            /// override the card gets.
            /// </summary>
            public bool NeedsValCheck { get; set; }
        }
    }
}
