/*
 * Runs a validation check on one or more connected devices in three stages: a particle check, then
 * a zero check, then a maximum fit factor check, each judged against the pass levels in
 * AppState.ValidationSetting. BuildRenderTree draws one DeviceCard per ValidationCheckData, plus
 * controls that depend on ValidationCheckRunning and checkStep. Start runs the particle stage. The
 * user then presses Continue, which runs the zero and fit factor stages from a single two-exercise
 * macro. In each stage, ReadReportsUntilFinished polls every card's device and passes each report
 * to ProcessValidationCheck. That method fills the card's values, marks it ready or failed, and
 * saves a pass or fail record through the API client. The State* methods move the progress display
 * between steps, and a one-second countdown timer feeds its time text.
 */
using RenneRix;
using Api.Client;
using Api.Client.Factories;
using BlazorSharedUI.Components;
using BlazorSharedUI.Shared;
using Blazored.Modal.Services;
using Blazored.Modal;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using System.Diagnostics;
using System.Timers;
using Microsoft.AspNetCore.Authorization;
using Serilog;
using static BlazorSharedUI.Components.DeviceCard;

namespace BlazorSharedUI.Pages
{
    /// <summary>
    /// Requires an authorized user; the second route supplies InitialDeviceId, which
    /// OnParametersSet uses to open a single card for that device.
    /// </summary>
    [Authorize]
    [Route("/validation")]
    [Route("/validation/{InitialDeviceId:int}")]
    public class ValidationCheck : ComponentBase
    {
        [Inject]
        private IJSRuntime? JSRuntime { get; set; }

        [Inject]
        private IStringLocalizer<SharedResource> SharedLoc { get; set; } = default!;

        /// <summary>
        /// Asks the factory for a client on every access rather than keeping one.
        /// </summary>
        protected IClient ApiClient => ClientFactory.GetClient();
        [Inject]
        private BaseClientFactory ClientFactory { get; set; } = default!;

        [Inject]
        private IAppState AppState { get; set; } = default!;

        [Inject]
        private IStringLocalizer<ValidationCheck> Loc { get; set; } = default!;

        /// <summary>
        /// Supplied by a cascading Blazored modal container; the Settings, Stop and Remove dialogs
        /// all open through it.
        /// </summary>
        [CascadingParameter]
        public IModalService Modal { get; set; } = default!;

        /// <summary>
        /// Both start at 28, the particle stage length (12 s purge + 16 s sample), so the progress
        /// bar shows that stage's full time before any run.
        /// </summary>
        protected int secsRemaining { get; set; } = 28;
        protected int initialStartTime { get; set; } = 28;

        /// <summary>
        /// Starts with a placeholder card with Id 0 and no device, which OnParametersSet swaps for
        /// real cards on the first parameter set.
        /// </summary>
        protected List<ValidationCheckData> ValidationChecks = new() { new ValidationCheckData() { Id = 0 } };
        /// <summary>
        /// Passed unchanged to every card; nothing here adds entries, so cards get an empty map.
        /// </summary>
        public Dictionary<ShowButtons, bool> OverrideButtons = new();
        /// <summary>
        /// Incremented before each use, so the first real card gets Id 2 and ids keep growing after
        /// removals; RemoveCheck and ChangeTestDevice find cards by this id.
        /// </summary>
        public int CardCount = 1;
        /// <summary>
        /// Nothing here changes this, so NavigationLock always asks the browser to confirm leaving
        /// the app, even when no check is running.
        /// </summary>
        private bool ConfirmExternalNavigation { get; set; } = true;

        /// <summary>
        /// Live device list cascaded by name; card creation and ChangeTestDevice look devices up in
        /// it.
        /// </summary>
        [CascadingParameter(Name = "ConnectedDevices")]
        public List<Device> ConnectedDevices { get; set; } = default!;

        /// <summary>
        /// Bound to each card's OnN95Changed; the flag picks the N95 pass and warning levels and
        /// decides whether StartN95 is sent at the start of a run.
        /// </summary>
        protected void SetN95(ValidationCheckData check, bool val)
        {
            check.N95On = val;
        }

        /// <summary>
        /// True from a started particle stage until results or a stop; it keeps
        /// ReadReportsUntilFinished looping, shows the Stop button and arms the navigation prompt.
        /// </summary>
        protected bool ValidationCheckRunning { get; set; }

        protected bool m_debug { get; set; }

        /// <summary>
        /// checkStep is 0 for particle, 1 for zero, 2 for fit factor and 3 for results;
        /// checkStepInProgress separates a stage waiting to start from one that is running.
        /// </summary>
        protected int checkStep { get; set; }
        protected bool checkStepInProgress { get; set; }
        /// <summary>
        /// Only ShowRemoveDeviceModal touches deviceList; card removal goes through RemoveCheck
        /// instead.
        /// </summary>
        protected List<int> deviceList = new List<int>();
        protected int lastDeviceIndex = -1;

        [Parameter]
        public int? InitialDeviceId { get; set; }

        /// <summary>
        /// Sequence numbers are fixed per source position, as Blazor diffing expects; numbers
        /// inside the card loop repeat on each pass, so every card is diffed as the same component
        /// type.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "p-5");
            builder.AddAttribute(2, "style");

            // Intercepts navigation so a running check can be confirmed and stopped before the
            // page is left.
            builder.OpenComponent<NavigationLock>(3);
            builder.AddAttribute(4, "ConfirmExternalNavigation", ConfirmExternalNavigation);
            builder.AddAttribute(5, "OnBeforeInternalNavigation", EventCallback.Factory.Create<LocationChangingContext>(this, OnBeforeInternalNavigation));
            builder.CloseComponent();
            builder.AddMarkupContent(6, "\r\n    ");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "row flex no-wrap justify-content-between");
            builder.OpenElement(9, "h1");
            builder.AddContent(10, Loc["Run Validation"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(11, "\r\n        ");

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "row");
            // While running, the header shows Stop and, between stages, Continue; when idle it
            // shows Settings and Start.
            if (ValidationCheckRunning)
            {
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "col-11 d-flex justify-content-end");
                // With m_debug set, buttons call the State* methods directly and only move the
                // progress display, without talking to devices; Continue is then hidden.
                if (m_debug)
                {
                    builder.OpenElement(16, "button");
                    builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, StateParticleCheckReady));
                    builder.AddAttribute(18, "class", "exo-700 btn btn-default");
                    builder.AddContent(19, "_Particle Ready_");
                    builder.CloseElement();
                    builder.AddMarkupContent(20, "\r\n                        ");

                    builder.OpenElement(21, "button");
                    builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, StateParticleCheckActive));
                    builder.AddAttribute(23, "class", "exo-700 btn btn-default");
                    builder.AddContent(24, "_Particle Active_");
                    builder.CloseElement();
                    builder.AddMarkupContent(25, "\r\n                        ");

                    builder.OpenElement(26, "button");
                    builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, StateZeroCheckReady));
                    builder.AddAttribute(28, "class", "exo-700 btn btn-default");
                    builder.AddContent(29, "_Zero Ready_");
                    builder.CloseElement();
                    builder.AddMarkupContent(30, "\r\n                        ");

                    builder.OpenElement(31, "button");
                    builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, StateZeroCheckActive));
                    builder.AddAttribute(33, "class", "exo-700 btn btn-default");
                    builder.AddContent(34, "_Zero Active_");
                    builder.CloseElement();
                    builder.AddMarkupContent(35, "\r\n                        ");

                    builder.OpenElement(36, "button");
                    builder.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, StateFitFactorCheckActive));
                    builder.AddAttribute(38, "class", "exo-700 btn btn-default");
                    builder.AddContent(39, "_FitFactor Active_");
                    builder.CloseElement();
                    builder.AddMarkupContent(40, "\r\n                        ");

                    builder.OpenElement(41, "button");
                    builder.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, StateValidationResultActive));
                    builder.AddAttribute(43, "class", "exo-700 btn btn-default");
                    builder.AddContent(44, "_Result Active_");
                    builder.CloseElement();
                }
                else if (checkStep == 1 && !checkStepInProgress)
                {
                    // Shown only after the particle stage has finished (StateZeroCheckReady);
                    // pressing it starts the zero and fit factor stages.
                    builder.OpenElement(45, "button");
                    builder.AddAttribute(46, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ContinueWithZeroCheck));
                    builder.AddAttribute(47, "class", "exo-700 btn btn-melnelix-default-black");
                    builder.AddContent(48, SharedLoc["Continue"].Value);
                    builder.CloseElement();
                }
                // Opens a confirmation modal; after confirming, StopCheck clears
                // ValidationCheckRunning, which ends the polling loop of the stage in progress.
                builder.OpenElement(49, "button");
                builder.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowStopCheckModal));
                builder.AddAttribute(51, "class", "exo-700 btn btn-melnelix-danger");
                builder.AddAttribute(52, "style", "margin-left:20px");
                builder.AddContent(53, SharedLoc["Stop"].Value);
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                // Idle controls; Start reaches StartValidationCheck, which does nothing unless
                // every card has a device.
                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "class", "col-11 d-flex justify-content-end");
                builder.OpenElement(56, "button");
                builder.AddAttribute(57, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowValidationSettingsModal));
                builder.AddAttribute(58, "class", "exo-700 btn btn-melnelix-text");
                builder.AddContent(59, SharedLoc["Settings"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(60, "\r\n                    ");
                builder.OpenElement(61, "button");
                builder.AddAttribute(62, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, StartValidationCheck));
                builder.AddAttribute(63, "class", "exo-700 btn btn-melnelix-primary");
                builder.AddContent(64, SharedLoc["Start"].Value);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(65, "\r\n    ");

            builder.OpenElement(66, "div");
            builder.AddAttribute(67, "class", "my-3 mr-3");
            // TimeRemaining is the formatted text from secsRemaining, for example 75 seconds shown
            // as "1:15"; the raw seconds and the stage's starting time are passed too, for
            // progress.
            builder.OpenComponent<ValidationProgress>(68);
            builder.AddAttribute(69, "CurrentStep", checkStep);
            builder.AddAttribute(70, "IsStepInProgress", checkStepInProgress);
            builder.AddAttribute(71, "TimeRemaining", formatSeconds(secsRemaining));
            builder.AddAttribute(72, "SecsRemaining", secsRemaining);
            builder.AddAttribute(73, "StartingTime", initialStartTime);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(74, "\r\n    ");

            builder.OpenElement(75, "div");
            builder.AddAttribute(76, "class", "device-card-container");
            builder.AddAttribute(77, "style", "width:100%");
            // The loop variable check is declared inside the body, so each card's lambdas below
            // act on that card's own data and not on the last one.
            for (int i = 0; i < ValidationChecks.Count; i++)
            {
                var check = ValidationChecks[i];
                builder.OpenElement(78, "div");
                builder.AddAttribute(79, "class", "mb-3 mr-3 ml-1 row flex-nowrap");
                builder.OpenComponent<DeviceCard>(80);
                builder.AddAttribute(81, "CardMode", DeviceCardMode.ValidationCheck);
                builder.AddAttribute(82, "CardId", check.Id);
                builder.AddAttribute(83, "OverrideButtons", OverrideButtons);
                // The card reports its own id; it is ignored and the captured check.Id is used
                // instead.
                builder.AddAttribute(84, "OnDeleteClicked", EventCallback.Factory.Create<int>(this, () => RemoveCheck(check.Id)));
                builder.AddAttribute(85, "SelectedDevice", check.TestDevice);
                builder.AddAttribute(86, "OnDeviceChanged", EventCallback.Factory.Create<string>(this, (string serial) => ChangeTestDevice(check.Id, serial)));
                builder.AddAttribute(87, "AmbientValue", (double?)check.Sample);
                builder.AddAttribute(88, "ParticleValue", (float?)check.ParticleValue);
                builder.AddAttribute(89, "MaxFitFactorValue", check.MaxFitFactorValue);
                builder.AddAttribute(90, "ErrorStatusValue", check.LatestReport.ErrorStatus);
                builder.AddAttribute(91, "ZeroCheckValue", (float?)check.ZeroCheckValue);
                builder.AddAttribute(92, "ValidationResult", check.ValidationCheckResult);
                builder.AddAttribute(93, "Status", "Test");
                builder.AddAttribute(94, "IsTestPassed", check.ValidationCheckPassed);
                // N95 can be switched only when idle and only for a Pro device; a card with no
                // device gets false through the ?? fallback.
                builder.AddAttribute(95, "N95Enabled", !ValidationCheckRunning && (check.TestDevice?.IsPro ?? false));
                builder.AddAttribute(96, "N95Mode", check.N95On);
                builder.AddAttribute(97, "OnN95Changed", EventCallback.Factory.Create<bool>(this, (bool val) => SetN95(check, val)));
                builder.AddAttribute(98, "WarningStatusMessage", check.WarningMessage);
                builder.CloseComponent();
                builder.CloseElement();
            }
            // New cards can be added only while idle, so the set of cards stays fixed during a
            // run.
            if (!ValidationCheckRunning)
            {
                builder.OpenElement(99, "div");
                builder.AddAttribute(100, "class", "row justify-content-center");
                builder.OpenElement(101, "button");
                builder.AddAttribute(102, "class", "btn btn-melnelix-secondary");
                builder.AddAttribute(103, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddTestCard()));
                builder.AddAttribute(104, "style", "height: 3rem; width: 18.75rem;");
                builder.AddMarkupContent(105, "<i class=\"fas fa-plus\"></i> ");
                builder.AddMarkupContent(106, "<b>New Device</b>");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// With no JS runtime the method returns at once and navigation goes ahead; when idle,
        /// navigation is never blocked.
        /// </summary>
        private async Task OnBeforeInternalNavigation(LocationChangingContext locationChangingContext)
        {
            if (JSRuntime is null) return;

            if (ValidationCheckRunning)
            {
                const string ConfirmDialog = "confirm";

                // Calls the browser's confirm with a localized warning; OK stops the check and
                // lets navigation go on, and Cancel keeps the user on the page.
                if (await JSRuntime.InvokeAsync<bool>(ConfirmDialog,
                    SharedLoc["Running Operation On Device Warning"].Value))
                {
                    StopCheck();
                }
                else
                {
                    locationChangingContext.PreventNavigation();
                }
            }
        }

        /// <summary>
        /// Each instance of this page owns its timer; ResetTimer disposes and replaces it.
        /// </summary>
        private System.Timers.Timer CountdownTimer = new System.Timers.Timer();

        /// <summary>
        /// An unknown serial sets TestDevice to null, which makes ReadyToStart false until a device
        /// is chosen again; the warning is cleared because it belonged to the old device.
        /// </summary>
        private void ChangeTestDevice(int id, string serialNumber)
        {
            var check = ValidationChecks?.FirstOrDefault(f => f.Id == id);
            Device? dev = ConnectedDevices.FirstOrDefault(d => d.GetInfo().SerialNumber == serialNumber);
            if (check != null)
            {
                check.TestDevice = dev;
                check.WarningMessage = null;
                // N95 is switched off only for a known non-Pro device; a null device leaves N95On
                // as it was.
                if (!(dev?.IsPro ?? true)) check.N95On = false;
            }
        }

        /// <summary>
        /// Replaces the cards only while exactly one card exists, it has no device and nothing is
        /// running. This also fires on later parameter sets: a lone empty card is rebuilt the same
        /// way, for example into one card per connected device.
        /// </summary>
        protected override void OnParametersSet()
        {
            if (ValidationChecks.Count == 1 && !ValidationCheckRunning)
            {
                if (ValidationChecks.FirstOrDefault()?.TestDevice == null)
                {
                    ValidationChecks.Clear();
                    logger.Information($"Initial Device Id: {InitialDeviceId}");
                    // A route device id, or no connected devices, gives a single card (with
                    // TestDevice null when the id doesn't match); otherwise every connected device
                    // gets a card.
                    if (InitialDeviceId.HasValue || !ConnectedDevices.Any())
                    {
                        AddTestCard(InitialDeviceId);
                    }
                    else
                    {
                        AddAllTestCards();
                    }
                }
            }
        }

        /// <summary>
        /// Matches on deviceId, not serial number; when no device matches, the card is still added
        /// with no device and a log entry.
        /// </summary>
        private void AddTestCard(int? deviceId = null)
        {
            if (ValidationChecks == null)
            {
                ValidationChecks = new List<ValidationCheckData>();
            }
            // Pre-increment keeps ids unique; with CardCount at 1, the first card added is Id 2.
            var newcheck = new ValidationCheckData { Id = ++CardCount };
            if (deviceId != null)
            {
                var dev = ConnectedDevices.FirstOrDefault(d => d.deviceId == deviceId);
                newcheck.TestDevice = dev;
                if (dev == null) logger.Information($"Could Not Match Device ID {deviceId}");
            }
            ValidationChecks.Add(newcheck);
            StateHasChanged();
        }

        /// <summary>
        /// Adds cards without checking for duplicates, so a device that already has a card gets a
        /// second one.
        /// </summary>
        private void AddAllTestCards()
        {
            if (ValidationChecks == null)
            {
                ValidationChecks = new List<ValidationCheckData>();
            }
            foreach (var device in ConnectedDevices)
            {
                var newcheck = new ValidationCheckData { Id = ++CardCount, TestDevice = device };
                ValidationChecks.Add(newcheck);
            }
            StateHasChanged();
        }

        /// <summary>
        /// Looks the card up by id and does nothing for an unknown id; the overload below does the
        /// removal and rerender.
        /// </summary>
        private void RemoveCheck(int id)
        {
            var check = ValidationChecks?.FirstOrDefault(f => f.Id == id);
            if (check != null)
            {
                RemoveCheck(check);
            }
        }

        /// <summary>
        /// List.Remove compares by reference, so only that exact card object is removed.
        /// </summary>
        private void RemoveCheck(ValidationCheckData check)
        {
            if (ValidationChecks != null)
            {
                ValidationChecks.Remove(check);
                StateHasChanged();
            }
        }

        /// <summary>
        /// Holds one card's device choice, live readings and result across the three stages;
        /// ProcessValidationCheck writes it and the card and SaveCheck read it.
        /// </summary>
        public class ValidationCheckData
        {
            public int Id { get; set; }
            public Device? TestDevice { get; set; }
            public int? ParticleValue { get; set; }
            /// <summary>
            /// Set by ProcessValidationCheck when a card passes the current stage;
            /// ReadReportsUntilFinished clears it at each stage start and ends the stage when every
            /// card is ready or failed.
            /// </summary>
            public bool ReadyForNextStage = false;
            public int? ZeroCheckValue { get; set; }
            public int? Sample { get; set; }
            public string? MaxFitFactorValue { get; set; }
            public bool? ValidationCheckPassed { get; set; }
            public Report LatestReport = new Report();
            /// <summary>
            /// Stopwatch timestamp of the last report received, set at stage start too, so
            /// ReportTimeout counts from whichever is later.
            /// </summary>
            public long LatestReportTime = 0;
            public bool N95On = false;
            public string? WarningMessage { get; set; }
            /// <summary>
            /// Set when a card fails, either with the stage it failed in or with DeviceError; a
            /// non-null value drops the card from GetRunningChecks for the rest of the run.
            /// </summary>
            public ValidationCheckStage? FailedStage { get; set; }

            /// <summary>
            /// StartValidationCheck needs this true for every card.
            /// </summary>
            public bool ReadyToStart => TestDevice is not null;

            /// <summary>
            /// Maps null to null (no result yet), false to "FAIL" and true to "PASS" for the card.
            /// </summary>
            public string? ValidationCheckResult
            {
                get
                {
                    if (ValidationCheckPassed.HasValue)
                    {
                        if (!ValidationCheckPassed.Value)
                        {
                            return "FAIL";
                        }
                        else
                        {
                            return "PASS";
                        }
                    }
                    return null;
                }
            }

            /// <summary>
            /// Clears results before a new run but keeps TestDevice and N95On, so the user's
            /// choices carry over; ReadyForNextStage and LatestReportTime are reset per stage
            /// instead.
            /// </summary>
            public void Reset()
            {
                ParticleValue = null;
                ZeroCheckValue = null;
                Sample = null;
                MaxFitFactorValue = null;
                ValidationCheckPassed = null;
                LatestReport = new Report();
                FailedStage = null;
                WarningMessage = null;
            }
        }

        /// <summary>
        /// Only ParticleCheck, ZeroCheck, FitFactorCheck and DeviceError are assigned here, as the
        /// stage argument or the FailedStage value.
        /// </summary>
        public enum ValidationCheckStage
        {
            NotRunning,
            ParticleCheck,
            ParticleCheckComplete,
            ZeroCheck,
            FitFactorCheck,
            FitFactorCheckComplete,
            Fail,
            DeviceError,
            Complete
        }

        /// <summary>
        /// Minutes and zero-padded seconds, for example 28 gives "0:28" and 75 gives "1:15"; a
        /// negative value gives an empty string.
        /// </summary>
        private string formatSeconds(int remaining)
        {
            if (remaining >= 0)
            {
                int mins = remaining / 60;
                int secs = remaining % 60;
                return mins + ":" + secs.ToString("00");
            }
            return "";
        }

        /// <summary>
        /// Sets both the starting time and the countdown, so the progress display restarts at the
        /// full length of the new stage.
        /// </summary>
        private void ResetTimer(int startTime)
        {
            initialStartTime = startTime;
            secsRemaining = startTime;
            // Disposing the old timer first stops its ticks; otherwise two timers would both
            // decrement secsRemaining.
            CountdownTimer.Dispose();
            CountdownTimer = new System.Timers.Timer(1000);
            CountdownTimer.Elapsed += new ElapsedEventHandler(CountDownTimerTick);
            CountdownTimer.Enabled = true;
        }

        /// <summary>
        /// Disposes rather than disables; ResetTimer builds a new timer for the next countdown.
        /// </summary>
        private void stopTimer()
        {
            CountdownTimer.Dispose();
        }

        /// <summary>
        /// Runs on a timer thread once a second. From ResetTimer(28), 28 ticks bring secsRemaining
        /// to 0 and the 29th tick disables the timer, so the count never goes below zero.
        /// </summary>
        public void CountDownTimerTick(object? source, ElapsedEventArgs e)
        {
            if (secsRemaining > 0)
            {
                secsRemaining--;
            }
            else
            {
                CountdownTimer.Enabled = false;
            }
            // InvokeAsync moves the rerender onto the component's dispatcher, since Elapsed does
            // not fire on the render thread.
            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Lazily filters out cards with a FailedStage, so each enumeration sees failures recorded
        /// since the last one; a null list gives an empty sequence.
        /// </summary>
        private IEnumerable<ValidationCheckData> GetRunningChecks()
        {
            return ValidationChecks?.Where(c => !c.FailedStage.HasValue) ?? Enumerable.Empty<ValidationCheckData>();
        }
        private IEnumerable<Device> GetRunningDevices()
        {
            // The ! assumes every running card has a device, which StartValidationCheck ensures
            // through ReadyToStart.
            return GetRunningChecks().Select(c => c.TestDevice!);
        }

        /// <summary>
        /// Covers every card, failed ones included, so all devices are stopped, have N95 stopped
        /// and leave remote mode.
        /// </summary>
        protected async Task StopDevices(bool clearCommandError = true)
        {
            IEnumerable<Device> devices = ValidationChecks.Select(c => c.TestDevice!);
            await Device.StopAll(devices, clearCommandError);
            await Device.StopN95All(devices, clearCommandError);
            await Device.DisableRemoteAll(devices, clearCommandError);
        }


        /// <summary>
        /// Returns false, after undoing remote mode or stopping devices, if any device refuses a
        /// command; on success the countdown starts at 12 + 16 = 28 seconds.
        /// </summary>
        public async Task<bool> StartParticleCheck()
        {
            IEnumerable<Device> runningDevices = GetRunningDevices();
            //Enable remote mode while we are active
            if (!await Device.EnableRemoteAll(runningDevices, true))
            {
                //failed to enable remote on some device, so exit
                await Device.DisableRemoteAll(runningDevices, false);
                return false;
            }
            bool anyFailed = false;

            // Walks all cards, but Reset has just cleared FailedStage, so at this point this is
            // the same set as the running checks.
            foreach (var check in ValidationChecks)
            {
                if (check.TestDevice!.IsPro && check.N95On)
                {
                    if (!await check.TestDevice.StartN95(true))
                    {
                        anyFailed = true;
                    }
                }
            }

            if (!anyFailed)
            {
                foreach (Device device in runningDevices)
                {
                    // A mask-only macro: both ambient times are 0, and the purge and sample times
                    // give the 28 s the timer counts.
                    if (!await device.StartMacro("Min. Particle Check", 0, 0, ParticleCheckMaskPurgeTime, ParticleCheckMaskSampleTime))
                    {
                        anyFailed = true;
                    }
                }
            }

            if (anyFailed)
            {
                await StopDevices(false);
                return false;
            }

            // The timer starts only after every macro has started, so the countdown does not run
            // for a failed start.
            ResetTimer(ParticleCheckMaskPurgeTime + ParticleCheckMaskSampleTime);

            return true;
        }

        /// <summary>
        /// Starts both remaining stages in one macro per device; only cards that passed the
        /// particle stage take part, since failed cards are left out of GetRunningDevices.
        /// </summary>
        public async Task<bool> StartZeroCheck()
        {
            // Exercise one is the zero check and exercise two the fit factor check;
            // ProcessValidationCheck tells the stages apart by latest.CurrentExercise.
            List<Device.MacroExercise> exercises = new()
            {
                new Device.MacroExercise { statusMessage = "Zero Check", ambientPurge = 0, ambientSample = 0, maskPurge = ZeroCheckMaskPurgeTime, maskSample = ZeroCheckMaskSampleTime },
                new Device.MacroExercise { statusMessage = "Max Fit Factor Check", ambientPurge = FFCheckAmbientPurgeTime, ambientSample = FFCheckAmbientSampleTime, maskPurge = FFCheckMaskPurgeTime, maskSample = FFCheckMaskSampleTime },
            };

            IEnumerable<Device> runningDevices = GetRunningDevices();
            //Enable remote mode while we are active
            if (!await Device.EnableRemoteAll(runningDevices, true))
            {
                //failed to enable remote on some device, so exit
                await Device.DisableRemoteAll(runningDevices, true);
                return false;
            }
            bool anyFailed = false;

            foreach (Device device in runningDevices)
            {
                if (!await device.StartMacro(exercises)) anyFailed = true;
            }

            if (anyFailed)
            {
                await StopDevices(false);
                return false;
            }

            // Counts only the zero part (12 + 20 = 32 s); ContinueWithZeroCheck restarts the timer
            // for the fit factor part.
            ResetTimer(ZeroCheckMaskPurgeTime + ZeroCheckMaskSampleTime);

            return true;
        }

        /// <summary>
        /// Polls every running card until all are ready or failed, or the check is stopped. Returns
        /// true when the run should go straight to results: either every card failed or
        /// ValidationCheckRunning was cleared.
        /// </summary>
        protected async Task<bool> ReadReportsUntilFinished(ValidationCheckStage checkStage)
        {
            bool endEarly = false;
            //Clear stale data from report buffer and reset exercise data
            ValidationChecks.ForEach(c =>
            {
                c.TestDevice?.ClearReportBuffer();
                c.ReadyForNextStage = false;
                // Restarting each timestamp gives every device a full ReportTimeout from the stage
                // start before it is counted as silent.
                c.LatestReportTime = Stopwatch.GetTimestamp();
            });

            // Checked once per pass, so StopCheck ends the loop within about one pass (one round
            // of report requests plus ReportRequestPeriod).
            while (ValidationCheckRunning)
            {
                bool allDone = true;
                bool allFailed = true;
                // GetRunningChecks is re-evaluated on each pass, so a card failed in one pass is
                // neither polled nor counted in the next.
                foreach (ValidationCheckData check in GetRunningChecks())
                {
                    var latest = check.TestDevice is not null ? await check.TestDevice.RequestReport() : null;
                    if (latest != null)
                    {
                        check.LatestReport = latest;
                        check.LatestReportTime = Stopwatch.GetTimestamp();
                        await ProcessValidationCheck(check, latest, checkStage);
                        StateHasChanged();
                    }
                    else if (Stopwatch.GetElapsedTime(check.LatestReportTime).TotalMilliseconds > ReportTimeout)
                    {
                        // No report for over ReportTimeout, 5000 ms, fails the card; with a 100 ms
                        // delay that is about fifty empty polls, fewer if requests are slow.
                        check.FailedStage = ValidationCheckStage.DeviceError;
                    }
                    // A card with no device counts as a lost connection through the ?? true
                    // fallback.
                    if (check.TestDevice?.LostConnection() ?? true)
                    {
                        check.FailedStage = ValidationCheckStage.DeviceError;
                    }
                    // allFailed survives only if no card in this pass is still healthy; allDone
                    // survives only if every card is ready or failed.
                    if (!check.FailedStage.HasValue) allFailed = false;
                    if (!check.ReadyForNextStage && !check.FailedStage.HasValue) allDone = false;
                }
                // If there were no running cards at all, both flags stay true and the allFailed
                // branch ends the stage early.
                if (allFailed)
                {
                    endEarly = true;
                    stopTimer();
                    break;
                }
                if (allDone)
                {
                    stopTimer();
                    break;
                }
                StateHasChanged();
                await Task.Delay(ReportRequestPeriod);
            }
            // Clearing the reports keeps the cards from showing the last error status once the
            // stage is over.
            ValidationChecks.ForEach(c =>
            {
                c.LatestReport = new();
            });
            // A stop during the stage also counts as an early end, even if the loop finished
            // before any pass.
            if (!ValidationCheckRunning) endEarly = true;


            return endEarly;
        }

        /// <summary>
        /// Sets the warning only once per card, so the first message stays until Reset or a device
        /// change. Example: with highAmbientLevel 1000, a reading of 1200 sets the warning.
        /// </summary>
        private void CheckAmbientWarning(ValidationCheckData card, int ambient)
        {
            double warningLevel = AppState.ValidationSetting.highAmbientLevel;

            if (card.N95On)
            {
                warningLevel = AppState.ValidationSetting.highAmbientLevel_n95;
            }
            if (string.IsNullOrEmpty(card.WarningMessage) && ambient >= warningLevel)
            {
                card.WarningMessage = SharedLoc["High Ambient Concentration Level"].Value;
            }
        }

        /// <summary>
        /// Updates one card from one report and decides pass or fail at the end of each stage.
        /// Callers here ignore the returned bool; the outcome travels through ReadyForNextStage,
        /// FailedStage and ValidationCheckPassed.
        /// </summary>
        protected async Task<bool> ProcessValidationCheck(ValidationCheckData check, Report latest, ValidationCheckStage checkStage)
        {
            if (latest.State == "T") //T means error/timeout on device
            {
                check.FailedStage = checkStage;
                return true;
            }
            // Records the live density as Sample unless it is -1 or the report has no exercises;
            // SaveCheck stores it.
            if (latest.Exercises.Length > 0 && (int)latest.Density != -1)
            {
                check.Sample = (int)latest.Density;
            }
            switch (checkStage)
            {
                // During sampling the card shows the live density; when the report State is "F"
                // the final reading decides the stage.
                case ValidationCheckStage.ParticleCheck:
                    if (latest.Phase == ExercisePhase.Sampling)
                    {
                        int density = (int)latest.Density;
                        check.ParticleValue = density;
                        CheckAmbientWarning(check, density);
                    }
                    // Uses the first exercise's mask sample density as the particle count.
                    // Example: with a minimum of 1000, a reading of 1500 marks the card ready, and
                    // 800 fails it.
                    if (latest.State == "F")
                    {
                        float ambient = latest.Exercises[0].MaskSampleDensity;
                        CheckAmbientWarning(check, (int)ambient);
                        check.ParticleValue = (int)ambient;

                        double minParticlePassLevel;

                        if (check.N95On)
                        {
                            minParticlePassLevel = AppState.ValidationSetting.minParticlePassLevel_n95;
                        }
                        else
                        {
                            minParticlePassLevel = AppState.ValidationSetting.minParticlePassLevel;
                        }

                        // A failure saves a record at once with fit factor 0, and the card drops
                        // out of the later stages.
                        if (ambient >= minParticlePassLevel)
                        {
                            check.ReadyForNextStage = true;
                            return true;
                        }
                        else
                        {
                            await FailCheck(check, ambient, 0, checkStage);
                            return true;
                        }
                    }
                    break;

                // The zero value is shown live while exercise 1 samples; once the macro reports
                // exercise 2, the first exercise's final mask density is judged.
                case ValidationCheckStage.ZeroCheck:
                    int zeroCheckResult = 0;
                    if (latest.Phase == ExercisePhase.Sampling && latest.CurrentExercise == 1)
                    {
                        zeroCheckResult = (int)latest.Density;
                        check.ZeroCheckValue = zeroCheckResult;
                    }

                    // This runs on each report while exercise 2 is current; once the card is
                    // ready, the stage ends as soon as all other cards are done too.
                    if (latest.CurrentExercise == 2)
                    {
                        float sample = latest.Exercises[0].MaskSampleDensity;
                        check.ZeroCheckValue = (int)sample;
                        double zeroCountPassLevel;

                        if (check.N95On)
                            zeroCountPassLevel = AppState.ValidationSetting.zeroCountPassLevel_n95;
                        else
                            zeroCountPassLevel = AppState.ValidationSetting.zeroCountPassLevel;
                        if (sample <= zeroCountPassLevel)
                        {
                            check.ReadyForNextStage = true;
                            return false;
                        }
                        else
                        {
                            await FailCheck(check, sample, 0, checkStage);
                            return true;
                        }
                    }
                    break;

                // Reads the densities of the exercise at index CurrentExercise - 1 from the final
                // report.
                case ValidationCheckStage.FitFactorCheck:
                    if (latest.State == "F")
                    {
                        float ambient = latest.Exercises[latest.CurrentExercise - 1].AmbientSampleDensity;
                        float mask = latest.Exercises[latest.CurrentExercise - 1].MaskSampleDensity;
                        logger.Information($"FitFactorCheck ending with ambient {ambient} and mask {mask}");

                        // Zeroes the countdown so the progress display shows the stage as finished
                        // even if the timer still had seconds left.
                        secsRemaining = 0;

                        double fitFactor = 0;
                        // Fit factor is ambient divided by mask; for example an ambient of 5000
                        // and a mask of 20 gives 250.
                        if (mask > 0)
                        {
                            fitFactor = ambient / mask;
                        }
                        else
                        {
                            // A zero mask reading would divide by zero, so 0.1 is used as the
                            // divisor and FitFactor.Infinity is added.
                            fitFactor = ambient / 0.1 + FitFactor.Infinity;
                        }
                        check.MaxFitFactorValue = FitFactor.ToNormalizedString(fitFactor, check.N95On);

                        double fitFactorPassLevel;

                        if (check.N95On)
                            fitFactorPassLevel = AppState.ValidationSetting.fitFactorPassLevel_n95;
                        else
                            fitFactorPassLevel = AppState.ValidationSetting.fitFactorPassLevel;

                        // Both branches save a record with the ambient density and the computed
                        // fit factor; a pass also marks the card ready, which lets the stage end.
                        if (fitFactor >= fitFactorPassLevel)
                        {
                            check.ValidationCheckPassed = true;
                            check.ReadyForNextStage = true;
                            await SaveCheck(check, ambient, (float)fitFactor, true);
                            return true;
                        }
                        else
                        {
                            await FailCheck(check, ambient, (float)fitFactor, checkStage);
                            return true;
                        }
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Marks the card failed, which removes it from later polling and shows "FAIL", then saves
        /// the record.
        /// </summary>
        protected async Task FailCheck(ValidationCheckData check, float ambient, float fitFactor, ValidationCheckStage checkStage)
        {
            check.FailedStage = checkStage;
            check.ValidationCheckPassed = false;
            await SaveCheck(check, ambient, fitFactor, false);
        }

        /// <summary>
        /// Missing readings are saved as 0 and a missing device as DeviceId 0; Ambient is whatever
        /// value the calling stage passes.
        /// </summary>
        protected async Task SaveCheck(ValidationCheckData check, float ambient, float fitFactor, bool passed)
        {
            await ApiClient.ValidationCheck_CreateAsync(new ValidationCheckModel
            {
                CheckDate = DateTimeOffset.Now,
                DeviceId = check.TestDevice?.deviceId ?? 0,
                ParticleCount = check.ParticleValue ?? 0,
                Sample = check.Sample ?? 0,
                Ambient = ambient,
                N95Compliant = check.N95On,
                MaximumFitFactor = fitFactor,
                ZeroCheck = check.ZeroCheckValue ?? 0,
                Pass = passed
            });
        }

        /// <summary>
        /// Needs at least one card and a device on every card; otherwise the method returns without
        /// a message.
        /// </summary>
        protected async Task StartValidationCheck()
        {
            if (ValidationChecks.Count > 0)
            {
                // Cards are reset before the devices start, so old results never mix with new
                // readings.
                if (ValidationChecks.All(c => c.ReadyToStart))
                {
                    ValidationChecks.ForEach(c => c.Reset());
                    if (await StartParticleCheck())
                    {

                        StateParticleCheckActive();
                        // Set after the devices start and before polling, since
                        // ReadReportsUntilFinished loops only while this is true; a failed start
                        // leaves the page idle.
                        ValidationCheckRunning = true;
                        AppState.DisableSwitchOrg();
                        bool endEarly = await ReadReportsUntilFinished(ValidationCheckStage.ParticleCheck);
                        // Devices are stopped and leave remote mode between stages; StartZeroCheck
                        // enables remote mode again.
                        await StopDevices();
                        if (endEarly)
                        {
                            StateValidationResultActive();
                            return;

                        }
                    }
                    else
                    {
                        logger.Information("Failed to start validation check");
                        return;
                    }
                    // ValidationCheckRunning stays true here, so Stop and the navigation prompt
                    // stay active while the page waits for Continue.
                    StateZeroCheckReady();
                    StateHasChanged();
                }
            }
        }

        /// <summary>
        /// Runs the zero stage, then, unless it ended early, restarts the timer for the fit factor
        /// stage; both stages read the same macro that StartZeroCheck started.
        /// </summary>
        protected async Task ContinueWithZeroCheck()
        {
            if (await StartZeroCheck())
            {
                StateZeroCheckActive();

                if (await ReadReportsUntilFinished(ValidationCheckStage.ZeroCheck))
                {
                    StateValidationResultActive();
                    await StopDevices();
                    StateHasChanged();
                    return;
                }
                // 4 + 2 + 12 + 20 = 38 seconds, the length of the fit factor exercise.
                ResetTimer(FFCheckAmbientPurgeTime + FFCheckAmbientSampleTime + FFCheckMaskPurgeTime + FFCheckMaskSampleTime);
                StateFitFactorCheckActive();
                await ReadReportsUntilFinished(ValidationCheckStage.FitFactorCheck);
                StateValidationResultActive();
                await StopDevices();
                StateHasChanged();
            }
            else
            {
                // On a failed start the page stays on Zero Check Ready, so Continue is offered
                // again.
                logger.Information("Failed to start zero check");
                StateHasChanged();
            }
        }

        /// <summary>
        /// Only resets page state; the stage method that is still awaiting sees
        /// ValidationCheckRunning false, ends its loop and calls StopDevices itself.
        /// </summary>
        protected void StopCheck()
        {
            ResetCheckState();
            StateHasChanged();
        }

        /// <summary>
        /// Pairs with the DisableSwitchOrg call made at start, so the organization switch is
        /// enabled again on every stop.
        /// </summary>
        protected void ResetCheckState()
        {
            logger.Information("Resetting Validation Check State");
            StateParticleCheckReady();
            ValidationCheckRunning = false;
            AppState.EnableSwitchOrg();
        }

        #region valstate
        /// <summary>
        /// Back to the idle starting point: the timer is disposed and the countdown shows the full
        /// 28-second particle stage.
        /// </summary>
        protected void StateParticleCheckReady()
        {
            logger.Information("Entering State: Particle Check Ready");
            checkStep = 0;
            checkStepInProgress = false;
            stopTimer();
            initialStartTime = ParticleCheckMaskPurgeTime + ParticleCheckMaskSampleTime;
            secsRemaining = initialStartTime;
            StateHasChanged();
        }

        protected void StateParticleCheckActive()
        {
            logger.Information("Entering State: Particle Check Active");
            checkStep = 0;
            checkStepInProgress = true;
            StateHasChanged();
        }

        /// <summary>
        /// Step 1 not in progress is the only state in which the Continue button shows.
        /// </summary>
        protected void StateZeroCheckReady()
        {
            logger.Information("Entering State: Zero Check Ready");
            checkStep = 1;
            checkStepInProgress = false;
            StateHasChanged();
        }

        protected void StateZeroCheckActive()
        {
            logger.Information("Entering State: Zero Check Active");
            checkStep = 1;
            checkStepInProgress = true;
            StateHasChanged();
        }

        protected void StateFitFactorCheckActive()
        {
            logger.Information("Entering State: Fit Factor Check Active");
            checkStep = 2;
            checkStepInProgress = true;
            StateHasChanged();
        }

        /// <summary>
        /// Ends a run: ValidationCheckRunning false brings back Start, Settings, New Device and the
        /// N95 toggles, while step 3 keeps the results shown.
        /// </summary>
        protected void StateValidationResultActive()
        {
            logger.Information("Entering State: Validation Results Active");
            checkStep = 3;
            checkStepInProgress = true;
            ValidationCheckRunning = false;
            secsRemaining = 0;
            AppState.EnableSwitchOrg();
            StateHasChanged();
        }
        #endregion

        /// <summary>
        /// Opens the settings dialog with no close button and no background cancel, then awaits it;
        /// neither outcome leads to any action here.
        /// </summary>
        private async Task ShowValidationSettingsModal()
        {
            var modalParameters = new ModalParameters();

            var options = new ModalOptions()
            {
                HideCloseButton = true,
                DisableBackgroundCancel = true,
                Position = ModalPosition.Middle
            };

            var modal = Modal.Show<Shared.ValidationSettingsModal>(string.Empty, modalParameters, options);
            var dialog = await modal.Result;

            if (!dialog.Cancelled)
            {

            }
        }

        /// <summary>
        /// After confirmation, removes the id from deviceList only; cards in ValidationChecks are
        /// left alone.
        /// </summary>
        protected async void ShowRemoveDeviceModal(int cardId)
        {
            var modalParameters = new ModalParameters();
            modalParameters.Add("Title", Loc["Remove Device?"].Value);
            modalParameters.Add("Body", Loc["Are you sure you want to remove this device?"].Value);
            modalParameters.Add("CancelButtonText", SharedLoc["Cancel"].Value);
            modalParameters.Add("ConfirmButtonText", Loc["Remove"].Value);

            var options = new ModalOptions()
            {
                HideCloseButton = true,
                Position = ModalPosition.MiddleRight
            };

            var modal = Modal.Show<DangerModal>(string.Empty, modalParameters, options);
            var dialog = await modal.Result;

            if (!dialog.Cancelled)
            {
                deviceList.Remove(cardId);
                StateHasChanged();
            }
        }

        /// <summary>
        /// Cancelling leaves the run untouched; confirming calls StopCheck.
        /// </summary>
        protected async void ShowStopCheckModal()
        {
            var modalParameters = new ModalParameters();
            modalParameters.Add("Title", Loc["Stop Validation Check?"].Value);
            modalParameters.Add("Body", Loc["Are you sure you want to stop?"].Value);
            modalParameters.Add("CancelButtonText", SharedLoc["Cancel"].Value);
            modalParameters.Add("ConfirmButtonText", SharedLoc["Stop"].Value);

            var options = new ModalOptions()
            {
                HideCloseButton = true,
                Position = ModalPosition.MiddleRight
            };

            var modal = Modal.Show<DangerModal>(string.Empty, modalParameters, options);
            var dialog = await modal.Result;

            if (!dialog.Cancelled)
            {
                StopCheck();
            }
        }

        /// <summary>
        /// Serilog logger tagged with this page's type; every state change and failed start is
        /// logged through it.
        /// </summary>
        private static readonly ILogger logger = Log.ForContext<ValidationCheck>();
        /// <summary>
        /// Stage times in seconds, counted down by the one-second timer and passed as the macro's
        /// purge and sample times.
        /// </summary>
        private const int ParticleCheckMaskPurgeTime = 12;
        private const int ParticleCheckMaskSampleTime = 16;
        private const int ZeroCheckMaskPurgeTime = 12;
        private const int ZeroCheckMaskSampleTime = 20;
        private const int FFCheckAmbientPurgeTime = 4;
        private const int FFCheckAmbientSampleTime = 2;
        private const int FFCheckMaskPurgeTime = 12;
        private const int FFCheckMaskSampleTime = 20;
        /// <summary>
        /// Delay in milliseconds between polling passes in ReadReportsUntilFinished.
        /// </summary>
        private const int ReportRequestPeriod = 100;
        /// <summary>
        /// Milliseconds without a report after which a card is failed as DeviceError.
        /// </summary>
        private const int ReportTimeout = 5000;
    }
}
