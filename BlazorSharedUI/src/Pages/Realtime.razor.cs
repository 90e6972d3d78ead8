/*
 * Runs a realtime measurement page. The user assigns connected devices to cards, starts and stops
 * them together, and plots either fit factor or ambient concentration on a graph that JavaScript
 * functions draw. Starting enables remote control, starts N95 on Pro cards that ask for it, then
 * sends either realtime or valve commands to every card that has a device. A polling loop that is
 * not awaited then reads each running card (reports in fit-factor mode, FData in ambient mode),
 * stores the values on the card and pushes a batch of clamped values to the graph on each pass. A
 * loop keeps going only while RealtimeRunning is true and GraphMode still matches its mode, so
 * stopping or switching modes ends it. The organization switch in AppState is disabled while a run
 * is active, and the stop paths enable it again.
 */
using RenneRix;
using BlazorSharedUI.Components;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Serilog;
using System.Diagnostics;

namespace BlazorSharedUI.Pages
{
    /// <summary>
    /// Only authorized users reach this page, at the /realtime route.
    /// </summary>
    [Authorize]
    [Route("/realtime")]
    public class Realtime : ComponentBase
    {
        /// <summary>
        /// Shared by every instance; Serilog's ForContext tags each message with this type as its
        /// source context.
        /// </summary>
        private static readonly ILogger logger = Log.ForContext<Realtime>();

        /// <summary>
        /// Handed to NavigationLock so the browser asks before leaving the app for an external
        /// address.
        /// </summary>
        bool ConfirmExternalNavigation { get; set; } = true;

        #region Card Display

        /// <summary>
        /// Starts with one card (Id 0, first color) that has no device, so a card shows before the
        /// first render; OnAfterRenderAsync replaces it if it still has no device then.
        /// </summary>
        public List<RealtimeCard> RealtimeCards { get; set; } = new()
        {
            new RealtimeCard { Id = 0, GraphColor = CardColors[0] }
        };

        /// <summary>
        /// Colors are handed out round-robin. NextCardColor starts at 1 and CardCount starts at 1
        /// because the initial card already took color 0 and Id 0. Example: the next three cards
        /// get Ids 1, 2, 3 with colors 1, 2, 3, and the fourth gets Id 4 with color 0 after the
        /// modulo wraps.
        /// </summary>
        protected static readonly string[] CardColors = new string[] { "#0A72AC", "#851193", "#E29761", "#5BAE87" };
        protected int NextCardColor = 1;
        public int CardCount = 1;

        /// <summary>
        /// One dictionary shared by all DeviceCard components; the false entry hides their
        /// remove-card button.
        /// </summary>
        public Dictionary<DeviceCard.ShowButtons, bool> OverrideButtons = new()
        {
            { DeviceCard.ShowButtons.RemoveCard, false }
        };
        #endregion

        #region Nested Classes

        /// <summary>
        /// Holds the per-card state that the polling loops, the graph and the DeviceCard component
        /// all read: the chosen device, whether its line is shown, the latest readings, and whether
        /// it is still being polled.
        /// </summary>
        public class RealtimeCard
        {
            public int Id { get; set; }                 // Unique ID
            public string GraphColor { get; set; }      // Hex Color For Graph Drawing
            public Device? Device { get; set; } = null;      // MelneLix Device
            public bool GraphShown { get; set; } = true;
            /// <summary>
            /// Set by StartRealtime for cards with a device and cleared by ProcessRealtimeReport
            /// when a report ends the run; both loops and UpdateGraphData only use cards where this
            /// is true.
            /// </summary>
            public bool IsRunning { get; set; } = false;
            public float? AmbientValue { get; set; } = null; // Ambient Reading
            public float? FitFactorValue { get; set; } = null; // FitFactor Reading
            public float? MaskValue { get; set; } = null; // Mask Reading
            public string CommStatus { get; set; } = null; // Error string 
            /// <summary>
            /// The pending value for the next graph batch, set by the processing methods;
            /// UpdateGraphData sets it back to null after sending, so each value is plotted once.
            /// </summary>
            public float? CurrentValue = null;                // CurrentValue for graphing
            public bool N95On { get; set; } = false;
            public string WarningMessage { get; set; } = null;

            /// <summary>
            /// A rolling window of at most 20 ambient readings; in fit-factor mode its average is
            /// what the card displays as ambient.
            /// </summary>
            public List<double> ambientSamples = new();
        }
        #endregion

        #region Injected Dependencies
        /// <summary>
        /// Supplies the ambient warning thresholds and the enable/disable calls for the
        /// organization switch.
        /// </summary>
        [Inject] private IAppState AppState { get; set; }
        [Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }
#pragma warning disable CS0108
        [Inject] IStringLocalizer<Realtime> Loc { get; set; }
        #endregion

        #region Page Display

        /// <summary>
        /// When true, the page also renders buttons that change graph mode, overlay state and the
        /// running flag without sending device commands.
        /// </summary>
        protected bool DebugMode = false;

        /// <summary>
        /// GraphDivId must match the id of the div rendered in BuildRenderTree, because
        /// realtimeLoadGraph draws into that element.
        /// </summary>
        protected string GraphDivId = "realtime-graph";
        protected int GraphWidth = 850;
        protected int GraphHeight = 275;
        protected string GraphGridColor = "#D7DBDE";
        protected string GraphTextColor = "#939598";
        protected int MaxDataPoints = 20;
        protected double LineThickness = 3.0;
        protected int UpdateFrequencyMs = 500;

        /// <summary>
        /// Upper limit for values sent to the graph; UpdateGraphData clamps every value into the
        /// range 1 to this number.
        /// </summary>
        protected const float GraphMaxFitFactor = 100000f;

        protected enum GraphingMode
        {
            FitFactor,
            AmbientConcentration
        }
        /// <summary>
        /// Decides which polling loop runs and which value becomes CurrentValue. SwitchingModes is
        /// true while the graph is being re-created during a run, and the next processed reading
        /// clears it.
        /// </summary>
        protected GraphingMode GraphMode = GraphingMode.FitFactor;
        protected bool SwitchingModes = false;

        /// <summary>
        /// Counts graph batches that carried at least one value since the last start or graph
        /// initialization.
        /// </summary>
        protected int SamplesReceived = 0;
        #endregion

        #region Commands

        /// <summary>
        /// Purge, sample and report times are passed to Device.StartRealtime. RealtimeWaitingPeriod
        /// and RealtimeAmbientSampleTime are also used as seconds after RealtimeStart before
        /// readings are used. RealtimeReportPeriod is also the pause in milliseconds between
        /// ambient loop passes.
        /// </summary>
        private const int RealtimeAmbientPurgeTime = 5;
        private const int RealtimeAmbientSampleTime = 5;
        private const int RealtimeMaskPurgeTime = 5;
        private const int RealtimeWaitingPeriod = 15;
        private const int RealtimeReportPeriod = 250;

        /// <summary>
        /// Is our device currently running
        /// </summary>
        protected bool RealtimeRunning = false;

        /// <summary>
        /// When did our device start running
        /// </summary>
        protected DateTime? RealtimeStart = null;

        #endregion

        #region Properties

        /// <summary>
        /// Example: during a run, SamplesReceived of 3 gives false and the overlay stays up; the
        /// fourth non-empty batch makes it true. A stopped page always counts as rendering.
        /// </summary>
        protected bool RenderingData { get => !RealtimeRunning || SamplesReceived > 3; }

        /// <summary>
        /// The overlay text follows the same split: "Updating Graph" when SwitchingModes is set,
        /// otherwise "Purging".
        /// </summary>
        protected bool ShowTransitionScreen { get => SwitchingModes || !RenderingData; }

        protected bool AmbientMode { get => GraphMode == GraphingMode.AmbientConcentration; }

        protected bool FitFactorMode { get => GraphMode == GraphingMode.FitFactor; }

        protected string GraphModeString { get => GraphMode.ToString(); }

        /// <summary>
        /// Cascaded by name from an ancestor; card device lookups, StopDevices and the buffer
        /// clearing in both loops all use it and expect a non-null list.
        /// </summary>
        [CascadingParameter(Name = "ConnectedDevices")]
        public List<Device> ConnectedDevices { get; set; }

        /// <summary>
        /// When set, the first render builds a single card for the device with this deviceId
        /// instead of one card per connected device.
        /// </summary>
        [Parameter]
        public int? InitialDeviceId { get; set; }

        /// <summary>
        /// Callback for NavigationLock. Navigation inside the app goes ahead with no prompt when no
        /// run is active. During a run the browser confirm dialog decides: Cancel calls
        /// PreventNavigation; OK stops the devices first, so they are not left running after the
        /// page is gone.
        /// </summary>
        private async Task OnBeforeInternalNavigation(LocationChangingContext locationChangingContext)
        {
            if (JSRuntime == null) return;

            if (RealtimeRunning)
            {
                if (!await JSRuntime.InvokeAsync<bool>("confirm", SharedLoc["Running Operation On Device Warning"].Value))
                {
                    locationChangingContext.PreventNavigation();
                }
                else
                {
                    // StopRealtime stops the devices; the run and the organization switch are
                    // released here.
                    await StopRealtime();
                    RealtimeRunning = false;
                    AppState.EnableSwitchOrg();
                }
            }
        }

        #endregion

        #region Rendering

        /// <summary>
        /// Each sequence number is fixed to its position in the markup, including inside the if
        /// blocks and the card loop, so Blazor's diff can match elements between renders. New
        /// elements need numbers that are not already used.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "p-5");
            builder.OpenComponent<NavigationLock>(2);
            builder.AddAttribute(3, "ConfirmExternalNavigation", ConfirmExternalNavigation);
            builder.AddAttribute(4, "OnBeforeInternalNavigation", EventCallback.Factory.Create<LocationChangingContext>(this, OnBeforeInternalNavigation));
            builder.CloseComponent();
            builder.AddMarkupContent(5, "\r\n    ");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "container-fluid");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "row");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "col-sm-auto");

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "row realtime-header justify-content-between");
            builder.OpenElement(14, "h1");
            builder.AddContent(15, SharedLoc["RealTime"].Value);
            builder.CloseElement();
            if (!RealtimeRunning)
            {
                builder.OpenElement(16, "button");
                builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleRunning));
                builder.AddAttribute(18, "class", "exo-700 btn btn-melnelix-primary");
                // Start stays disabled until at least one card has a device, since StartRealtime
                // only sends commands to cards with devices.
                builder.AddAttribute(19, "disabled", RealtimeCards.All(c => c.Device == null));
                builder.AddContent(20, SharedLoc["Start"].Value);
                builder.CloseElement();
            }
            if (RealtimeRunning)
            {
                builder.OpenElement(21, "button");
                builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleRunning));
                builder.AddAttribute(23, "class", "exo-700 btn btn-melnelix-danger");
                builder.AddContent(24, SharedLoc["Stop"].Value);
                builder.CloseElement();
            }
            builder.CloseElement();

            if (DebugMode)
            {
                builder.OpenElement(25, "div");
                builder.OpenElement(26, "button");
                builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GraphAmbient));
                builder.AddContent(28, Loc["Graph Ambience"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(29, "\r\n                        ");
                builder.OpenElement(30, "button");
                builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GraphFitFactor));
                builder.AddContent(32, Loc["Graph Fit Factor"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(33, "\r\n                        ");
                builder.OpenElement(34, "button");
                builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleUpdating));
                builder.AddContent(36, Loc["Toggle Updating"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(37, "\r\n                        ");
                builder.OpenElement(38, "button");
                builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleRunningDebug));
                builder.AddContent(40, "Toggle Running");
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "col flex-nowrap");
            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "row-auto mb-3");
            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "ml-0 card mb-0 radius-8 shadow h-100 container-lg graph-card");

            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "mt-3 ml-3 row");
            builder.AddMarkupContent(49, "<h5 class=\"exo-600 align-self-end\">Analytics</h5>\r\n                                ");
            builder.OpenElement(50, "button");
            // Each mode button's lambda fixes its target mode; SetRealtimeMode ignores a click on
            // the mode already active.
            builder.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetRealtimeMode(GraphingMode.FitFactor)));
            builder.AddAttribute(52, "class", "exo-700 ml-5 btn btn-melnelix-secondary");
            builder.AddAttribute(53, "style", GetModeButtonStyle(GraphMode == GraphingMode.FitFactor) + "; margin-left:30px");
            builder.AddContent(54, Loc["Fit Factor"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(55, "\r\n                                ");
            builder.OpenElement(56, "button");
            builder.AddAttribute(57, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetRealtimeMode(GraphingMode.AmbientConcentration)));
            builder.AddAttribute(58, "class", "exo-700 ml-2 btn btn-melnelix-secondary");
            builder.AddAttribute(59, "style", GetModeButtonStyle(GraphMode == GraphingMode.AmbientConcentration) + ";");
            builder.AddContent(60, Loc["Ambient Concentration"].Value);
            builder.CloseElement();
            if (DebugMode)
            {
                builder.AddContent(61, "Mode:");
                builder.AddContent(62, GraphModeString);
            }
            builder.CloseElement();

            builder.AddMarkupContent(63, "\r\n                            ");
            builder.OpenElement(64, "div");
            builder.AddAttribute(65, "class", "mt-1 ml-1 mb-3 mr-5 row");
            builder.OpenElement(66, "div");
            builder.AddAttribute(67, "id", GraphDivId);
            builder.CloseElement();
            builder.AddMarkupContent(68, "\r\n                                ");
            builder.OpenElement(69, "div");
            builder.AddAttribute(70, "id", "updating-overlay");
            builder.AddAttribute(71, "style", "position: absolute;");
            // The d-none class hides the overlay once data is rendering and no mode switch is
            // pending.
            builder.AddAttribute(72, "class", !ShowTransitionScreen ? "d-none" : "");
            builder.OpenElement(73, "svg");
            builder.AddAttribute(74, "width", GraphWidth);
            builder.AddAttribute(75, "height", GraphHeight);
            builder.OpenElement(76, "g");
            builder.AddAttribute(77, "transform", "translate(50,10)");
            builder.AddMarkupContent(78, "<rect width=\"100%\" height=\"100%\" style=\"fill-opacity: 30%;\"></rect>\r\n                                            ");
            builder.OpenElement(79, "text");
            builder.AddAttribute(80, "x", "50%");
            builder.AddAttribute(81, "y", "50%");
            builder.AddAttribute(82, "dominant-baseline", "middle");
            builder.AddAttribute(83, "text-anchor", "middle");
            builder.AddContent(84, (SwitchingModes ? Loc["Updating Graph"] : Loc["Purging"]).Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(85, "\r\n                    ");
            builder.OpenElement(86, "div");
            builder.AddAttribute(87, "class", "device-card-container");
            // Each C# foreach iteration has its own card variable, so the toggle, device-change
            // and N95 callbacks below each act on their own card.
            foreach (var card in RealtimeCards)
            {
                builder.OpenElement(88, "div");
                builder.AddAttribute(89, "class", "mb-3 row flex-nowrap");
                builder.OpenComponent<DeviceCard>(90);
                builder.AddAttribute(91, "CardMode", DeviceCard.DeviceCardMode.Realtime);
                builder.AddAttribute(92, "CardId", card.Id);
                builder.AddAttribute(93, "OverrideButtons", OverrideButtons);
                builder.AddAttribute(94, "OnToggleClicked", EventCallback.Factory.Create<int>(this, () => ToggleDevice(card)));
                builder.AddAttribute(95, "ShowDevice", card.GraphShown);
                builder.AddAttribute(96, "SelectedDevice", card.Device);
                builder.AddAttribute(97, "OnDeviceChanged", EventCallback.Factory.Create<string>(this, (string serial) => ChangeCardDevice(card, serial)));
                builder.AddAttribute(98, "AmbientValue", (double?)card.AmbientValue);
                builder.AddAttribute(99, "RespiratorValue", (double?)card.MaskValue);
                builder.AddAttribute(100, "FitFactorValue", (double?)card.FitFactorValue);
                builder.AddAttribute(101, "ErrorStatusValue", card.CommStatus);
                // N95 can only be changed when no run is active and the selected device reports
                // IsPro; a card with no device gets false.
                builder.AddAttribute(102, "N95Enabled", !RealtimeRunning && (card.Device?.IsPro ?? false));
                builder.AddAttribute(103, "N95Mode", card.N95On);
                builder.AddAttribute(104, "TitleBackgroundColor", card.GraphColor);
                builder.AddAttribute(105, "OnN95Changed", EventCallback.Factory.Create<bool>(this, (bool val) => SetN95(card, val)));
                builder.AddAttribute(106, "WarningStatusMessage", card.WarningMessage);
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.OpenElement(107, "div");
            builder.AddAttribute(108, "class", "row justify-content-center");
            builder.OpenElement(109, "button");
            builder.AddAttribute(110, "class", "exo-600 font-size-16 btn btn-melnelix-secondary");
            builder.AddAttribute(111, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddDeviceCard()));
            builder.AddAttribute(112, "style", "height: 3rem; width: 18.75rem;");
            builder.AddMarkupContent(113, "<i class=\"fas fa-plus\"></i> ");
            builder.AddContent(114, Loc["New Device"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(115, "\r\n\r\n");
            builder.AddMarkupContent(116, "<style>\r\n    .realtime-header{\r\n        padding: .5rem;\r\n        margin: auto;\r\n    }\r\n    .graph-card{\r\n        min-width: 850px;\r\n    }\r\n</style>");
        }

        #endregion

        #region Methods

        /// <summary>
        /// With a deviceId, it looks that device up (null if no match, which is logged) and passes
        /// it to AddInitialDeviceCard, which builds, registers and shows a card of its own. Without
        /// one, it appends newCard directly. Its Id comes from pre-incrementing CardCount, so
        /// CardCount 1 gives Id 2 and leaves CardCount at 2.
        /// </summary>
        private async Task AddTestCard(int? deviceId = null)
        {
            if (RealtimeCards == null) RealtimeCards = new();

            RealtimeCard newCard = new RealtimeCard { Id = CardCount += 1 };
            if (deviceId != null)
            {
                newCard.Device = ConnectedDevices.FirstOrDefault(d => d.deviceId == deviceId);
                if (newCard.Device == null)
                {
                    logger.Information($"Could Not Match Device ID {deviceId}");
                }
                await AddInitialDeviceCard(newCard.Device);
                StateHasChanged();
                return;
            }

            RealtimeCards.Add(newCard);

            StateHasChanged();
        }

        /// <summary>
        /// async void, so callers cannot await it. The cards are awaited one by one, so their Ids
        /// and colors follow the order of ConnectedDevices.
        /// </summary>
        private async void AddAllTestCards()
        {
            if (RealtimeCards == null) RealtimeCards = new();

            foreach (Device d in ConnectedDevices)
            {
                await AddInitialDeviceCard(d);
            }

            StateHasChanged();
        }

        /// <summary>
        /// Only records the choice; StartRealtime sends StartN95 at the next start, and only for
        /// Pro devices.
        /// </summary>
        private void SetN95(RealtimeCard card, bool val)
        {
            card.N95On = val;
        }

        // has to be async or Blazor won't re-render after this
        protected async Task ToggleRunning()
        {
            // Stopping awaits the device commands before clearing RealtimeRunning; the running
            // loop sees the flag on its next check and exits.
            if (RealtimeRunning)
            {
                await StopRealtime();
                RealtimeRunning = false;
                AppState.EnableSwitchOrg();
            }
            else
            {
                // The loop is started even if StartRealtime failed. In that case RealtimeRunning
                // is still false, so the loop's while condition ends it at once.
                await StartRealtime();
                if (GraphMode == GraphingMode.FitFactor)
                {
                    ReadReportLoop();
                }
                else
                {
                    ReadAmbientLoop();
                }
            }
        }

        /// <summary>
        /// The snapshot is all connected devices, not just those on cards. They get stop, then N95
        /// stop, then remote disable, and the flag is passed to each call.
        /// </summary>
        protected async Task StopDevices(bool clearCommandError = true)
        {
            var devices = ConnectedDevices;  // Snapshot
            await Device.StopAll(devices, clearCommandError);
            await Device.StopN95All(devices, clearCommandError);
            await Device.DisableRemoteAll(devices, clearCommandError);
        }

        public async Task StopRealtime()
        {
            await StopDevices();
        }

        /// <summary>
        /// Returns inline CSS that gives the active mode button a thicker, darker border.
        /// </summary>
        private string GetModeButtonStyle(bool isCurrent)
        {
            if (isCurrent) return "border-color: #002449; border-width:2px";
            return "border-width:1px";
        }

        /// <summary>
        /// GraphMode is set before any await, so the loop for the old mode fails its while check on
        /// its next pass. During a run the devices are moved to the new mode's commands: on failure
        /// everything is stopped and the run ends; on success RealtimeStart is reset so the waiting
        /// periods start again, and the matching loop is started.
        /// </summary>
        private async Task SetRealtimeMode(GraphingMode newMode)
        {
            if (GraphMode == newMode) return;

            GraphMode = newMode;

            ChangeGraph(newMode);  // Don't wait for this to finish before we stop or start the device commands - we don't await it everywhere
            if (RealtimeRunning)
            {
                var runningCards = RealtimeCards.Where(d => d.Device != null).ToList();  // No device card doesn't count
                var runningDevices = runningCards.Select(c => c.Device);

                if (newMode == GraphingMode.FitFactor)
                {
                    // Pauses 350 ms before sending the fit-factor commands.
                    await Task.Delay(350);
                    if (await SendRealtimeCommands(runningDevices))
                    {
                        await StopDevices(clearCommandError: false);

                        RealtimeStart = null;
                        RealtimeRunning = false;
                        AppState.EnableSwitchOrg();
                    }
                    else
                    {
                        RealtimeStart = DateTime.Now;
                        ReadReportLoop();
                    }
                }
                else
                {
                    // Ambient mode stops the card devices' current commands before switching their
                    // valve to Mask.
                    await Device.StopAll(runningDevices);
                    if (await SendValveCommands(runningDevices))
                    {
                        await StopDevices(clearCommandError: false);

                        RealtimeStart = null;
                        RealtimeRunning = false;
                        AppState.EnableSwitchOrg();
                    }
                    else
                    {
                        RealtimeStart = DateTime.Now;
                        ReadAmbientLoop();
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when any device failed, not on success. Every device is still tried after a
        /// failure, and an empty sequence returns false.
        /// </summary>
        protected async Task<bool> SendRealtimeCommands(IEnumerable<Device> devices)
        {
            bool anyFailed = false;
            foreach (Device device in devices)
            {
                if (!await device.StartRealtime(RealtimeAmbientPurgeTime, RealtimeAmbientSampleTime, RealtimeMaskPurgeTime, RealtimeReportPeriod))
                {
                    anyFailed = true;
                }
            }

            return anyFailed;
        }

        /// <summary>
        /// Uses the same inverted result as SendRealtimeCommands: true means at least one device
        /// refused the Mask valve setting.
        /// </summary>
        protected async Task<bool> SendValveCommands(IEnumerable<Device> devices)
        {
            bool anyFailed = false;
            foreach (Device device in devices)
            {
                if (!await device.SetValve(Device.DeviceValve.Mask))
                {
                    anyFailed = true;
                }
            }

            return anyFailed;
        }

        /// <summary>
        /// The steps run in order, and each one only runs if the earlier ones succeeded.
        /// SamplesReceived is reset so the purge overlay returns. Remote is enabled on the card
        /// devices, N95 is started where requested, then the mode's commands are sent. Only after
        /// all succeed are the start time stamped, the cards marked running, RealtimeRunning set
        /// and the organization switch disabled.
        /// </summary>
        public async Task StartRealtime()
        {
            var runningCards = RealtimeCards.Where(d => d.Device != null).ToList();  // No device card doesn't count
            var runningDevices = runningCards.Select(c => c.Device);

            SamplesReceived = 0;

            // If enabling remote fails, remote is disabled on those devices again and the method
            // returns with RealtimeRunning still false, so ToggleRunning's loop exits at once.
            if (!await Device.EnableRemoteAll(runningDevices))
            {
                await Device.DisableRemoteAll(runningDevices, clearCommandError: false);
                return;
            }

            bool anyFailed = false;

            // If Any device has N95 on, turn it on
            foreach (var card in runningCards)
            {
                // A failed N95 start skips the mode commands and goes to the shared failure
                // handling below.
                if (card.Device.IsPro && card.N95On)
                {
                    if (!await card.Device.StartN95()) anyFailed = true;
                }
            }

            if (!anyFailed)
            {
                if (GraphMode == GraphingMode.FitFactor)
                {
                    anyFailed = await SendRealtimeCommands(runningDevices);
                }
                else
                {
                    anyFailed = await SendValveCommands(runningDevices);
                }
            }

            if (anyFailed)
            {
                // On failure the devices are stopped here, RealtimeStart is cleared and the run
                // is not started.
                await StopDevices(clearCommandError: false);
                RealtimeStart = null;
                return;
            }
            RealtimeStart = DateTime.Now;

            RealtimeCards.Where(d => d.Device != null).ToList().ForEach(c =>
            {
                c.IsRunning = true;
                Console.WriteLine($"marked as running {c.Id}");
                logger.Information("marked as running {Id}", c.Id);
            });

            RealtimeRunning = true;
            AppState.DisableSwitchOrg();
        }

        /// <summary>
        /// async void, started without awaiting by ToggleRunning and SetRealtimeMode. It clears
        /// every connected device's report buffer first, so reports from before the start are not
        /// processed. Each pass reads one report per running card, updates the graph and
        /// re-renders.
        /// </summary>
        protected async void ReadReportLoop()
        {
            logger.Debug("Read Report Loop");
            Console.WriteLine("Read Report Loop");
            ConnectedDevices.ForEach(device => device.ClearReportBuffer());
            while (RealtimeRunning && GraphMode == GraphingMode.FitFactor)
            {
                logger.Debug("in read report loop");
                Console.WriteLine("in read report loop");
                await Task.Delay(50);  // Give time for updates from InvokeVoidAsync that aren't reflected in canvas
                // A card that ProcessRealtimeReport marks not running drops out here, but the loop
                // keeps serving the other cards until RealtimeRunning or GraphMode changes.
                var validCards = RealtimeCards.Where(c => c.IsRunning).ToList(); // Don't read from NoDevice cards, or cards that aren't running yet
                foreach (var card in validCards)
                {
                    Report report = null;
                    if (card.Device != null) report = await card.Device.ReadReport();
                    logger.Debug("report for {Id} is null: {isNull}", card.Id, report == null);
                    Console.WriteLine($"report for {card.Id} is null: {report == null}");

                    if (report != null)
                    {
                        ProcessRealtimeReport(report, card);
                    }
                }
                await UpdateGraphData();

                StateHasChanged();
            }
        }

        /// <summary>
        /// The ambient counterpart of ReadReportLoop: it polls GetFData instead of reports and
        /// pauses after each pass rather than before. It exits once the run stops or GraphMode
        /// leaves ambient mode.
        /// </summary>
        protected async void ReadAmbientLoop()
        {
            logger.Debug("Read Ambient Loop");
            Console.WriteLine("Read Ambient Loop");
            ConnectedDevices.ForEach(device => device.ClearReportBuffer());
            while (RealtimeRunning && GraphMode == GraphingMode.AmbientConcentration)
            {
                var validCards = RealtimeCards.Where(c => c.IsRunning).ToList(); // Don't read from NoDevice cards, or cards that aren't running yet
                foreach (var card in validCards)
                {
                    Device.FData? fData = null;
                    if (card.Device != null) fData = await card.Device.GetFData();
                    logger.Debug("report for {Id} is null: {isNull}", card.Id, fData == null);
                    Console.WriteLine($"data for {card.Id} is null: {fData == null}");

                    if (fData.HasValue)
                    {
                        ProcessRealtimeFData(fData.Value, card);
                    }
                }
                await UpdateGraphData();

                StateHasChanged();
                await Task.Delay(RealtimeReportPeriod);  // Time for app to run too
            }
        }

        /// <summary>
        /// Uses the N95 threshold from the validation settings when the card has N95 on. The check
        /// is inclusive: with a threshold of 500, a reading of exactly 500 sets the warning. The
        /// message is set once and stays until ChangeCardDevice clears it.
        /// </summary>
        void CheckAmbientWarning(RealtimeCard card, int ambient)
        {
            int maxAmbient = AppState.ValidationSetting.highAmbientLevel;
            if (card.N95On) maxAmbient = AppState.ValidationSetting.highAmbientLevel_n95;
            if (string.IsNullOrEmpty(card.WarningMessage) && ambient >= maxAmbient)
            {
                card.WarningMessage = SharedLoc["High Ambient Concentration Level"].Value;
            }
        }

        /// <summary>
        /// Returns true when the report ends this card's run, which happens on state "F" or "T" or
        /// when the device has a command error; its values are then cleared so it stops updating.
        /// Otherwise it stores the comm status and shows the phase's raw ambient and mask values.
        /// Before RealtimeWaitingPeriod (15 s) has passed, no CurrentValue is set, so nothing is
        /// graphed and the purge overlay stays up.
        /// </summary>
        protected bool ProcessRealtimeReport(Report report, RealtimeCard card)
        {
            if (report.State == "F" || report.State == "T" || !string.IsNullOrEmpty(card.Device?.CommandError))
            {
                card.AmbientValue = null;
                card.FitFactorValue = null;
                card.MaskValue = null;
                card.CommStatus = null;
                card.IsRunning = false; // No longer running (this will stop it from getting more reports/updating the graph)
                return true;
            }

            card.CommStatus = report.ErrorStatus;

            if (report.Phase == ExercisePhase.Ambient)
            {
                card.AmbientValue = report.Density;
                CheckAmbientWarning(card, (int)card.AmbientValue.Value);
            }
            if (report.Phase == ExercisePhase.Mask)
            {
                // In the mask phase the report's own density is the mask reading, so ambient comes
                // from the first exercise's ambient sample density.
                card.AmbientValue = report.Exercises[0].AmbientSampleDensity;
                CheckAmbientWarning(card, (int)card.AmbientValue.Value);

                card.MaskValue = report.Density;
            }

            if (RealtimeStart != null)
            {
                if (RealtimeStart.Value.AddSeconds(RealtimeWaitingPeriod) < DateTime.Now)
                {
                    double ambient = report.Exercises[0].AmbientSampleDensity;
                    // Keeps the window at 20 entries: adding the 21st sample first drops the
                    // oldest one.
                    if (card.ambientSamples.Count >= 20)
                    {
                        card.ambientSamples.RemoveAt(0);
                    }
                    card.ambientSamples.Add(ambient);

                    double ambientAve = card.ambientSamples.Average();
                    double mask = report.Density;

                    // Fit factor uses the current ambient sample, not the average. Example:
                    // ambient 2000 and mask 10 give a raw value of 200. A mask reading of 0
                    // instead gives ambient/0.1 plus FitFactor.Infinity.
                    double rawFF = 0.0;
                    if (mask > 0)
                    {
                        rawFF = ambient / mask;
                    }
                    else
                    {
                        rawFF = (ambient / 0.1) + FitFactor.Infinity;
                    }

                    int normalizedFitFactor = FitFactor.ToNormalizedInt(rawFF);
                    // Keeps the normalized fit factor at least 1; UpdateGraphData also clamps
                    // values up to 1.
                    if (normalizedFitFactor == 0) normalizedFitFactor = 1;
                    logger.Information("Normalized FF: {normalizedFitFactor}", normalizedFitFactor);

                    card.AmbientValue = (float)ambientAve;
                    card.MaskValue = (float)mask;
                    card.FitFactorValue = normalizedFitFactor;

                    // The graph gets the averaged ambient in ambient mode and the fit factor
                    // otherwise. The first plotted value after a mode switch clears
                    // SwitchingModes, which removes the overlay.
                    if (AmbientMode) card.CurrentValue = card.AmbientValue;
                    else card.CurrentValue = card.FitFactorValue;

                    SwitchingModes = false;
                }
            }

            return false;
        }

        /// <summary>
        /// Sets no comm status when ErrorFlag is "00000000"; any other flag is shown as "Error: "
        /// plus the flag. Density is only used once RealtimeAmbientSampleTime (5 s) has passed
        /// since RealtimeStart. Always returns false, so the ambient loop never ends a card's run.
        /// </summary>
        protected bool ProcessRealtimeFData(Device.FData data, RealtimeCard card)
        {
            card.CommStatus = data.ErrorFlag == "00000000" ? null : ("Error: " + data.ErrorFlag);

            if (RealtimeStart != null)
            {
                if (RealtimeStart.Value.AddSeconds(RealtimeAmbientSampleTime) < DateTime.Now)
                {
                    card.AmbientValue = (float)data.Density;
                    card.CurrentValue = card.AmbientValue;
                    CheckAmbientWarning(card, (int)card.AmbientValue);
                    SwitchingModes = false;
                }
            }

            return false;
        }
        #endregion

        #region Graph Handling

        /// <summary>
        /// Only the graph line's visibility changes; a hidden card is still polled and its values
        /// are still sent in the batch.
        /// </summary>
        protected async Task ToggleDevice(RealtimeCard card)
        {
            card.GraphShown = !card.GraphShown;
            if (card.GraphShown)
            {
                await ShowDeviceOnGraph(card);
            }
            else
            {
                await HideDeviceOnGraph(card);
            }
        }

        /// <summary>
        /// Looks up the new device by serial number; an unmatched serial leaves the card with no
        /// device. The old readings and warning are cleared, so values from the previous device do
        /// not stay on the card.
        /// </summary>
        protected void ChangeCardDevice(RealtimeCard card, string serialNumber)
        {
            Device newDevice = ConnectedDevices.FirstOrDefault(d => d.GetInfo().SerialNumber == serialNumber);
            Device toRemove = card.Device;

            card.WarningMessage = null;

            card.AmbientValue = null;
            card.FitFactorValue = null;
            card.MaskValue = null;
            card.CommStatus = null;
            card.Device = newDevice;

            // The comparison is only true for a device that is not Pro; with no device the N95
            // choice is left as it was.
            if (card.Device?.IsPro == false)
            {
                logger.Debug("Turning off N95 for {Id}", card.Id);
                Console.WriteLine($"Turning off N95 for {card.Id}");
                card.N95On = false;
            }

            StateHasChanged();
        }

        // Called by a button
        protected async Task AddDeviceCard()
        {
            RealtimeCard newCard = new()
            {
                Id = CardCount,
                GraphColor = CardColors[NextCardColor],
            };
            CardCount += 1;
            NextCardColor = (NextCardColor + 1) % CardColors.Length;

            RealtimeCards.Add(newCard);
            await AddDeviceToGraph(newCard);
            await ShowDeviceOnGraph(newCard);
        }

        /// <summary>
        /// Same as AddDeviceCard but with the device already set. A null device is accepted and
        /// gives a card with no device.
        /// </summary>
        protected async Task AddInitialDeviceCard(Device device)
        {
            RealtimeCard newCard = new()
            {
                Id = CardCount,
                GraphColor = CardColors[NextCardColor],
                Device = device
            };
            CardCount += 1;
            NextCardColor = (NextCardColor + 1) % CardColors.Length;

            RealtimeCards.Add(newCard);
            await AddDeviceToGraph(newCard);
            await ShowDeviceOnGraph(newCard);
        }

        protected void GraphAmbient()
        {
            ChangeGraph(GraphingMode.AmbientConcentration);
        }

        protected void GraphFitFactor()
        {
            ChangeGraph(GraphingMode.FitFactor);
        }

        protected void ToggleUpdating()
        {
            SwitchingModes = !SwitchingModes;
        }

        /// <summary>
        /// Debug-only: changes RealtimeRunning and the org-switch flag without sending any device
        /// commands or starting a loop.
        /// </summary>
        protected void ToggleRunningDebug()
        {
            RealtimeRunning = !RealtimeRunning;
            AppState.orgSwitchIsDisabled = !AppState.orgSwitchIsDisabled;
            AppState.DisableSwitchOrg();
        }


        /// <summary>
        /// Resetting SamplesReceived brings the overlay back until four new batches arrive.
        /// realtimeLoadGraph re-creates the graph for the mode named by GraphModeString, using the
        /// size, colors, update interval, line thickness and point limit above.
        /// </summary>
        protected async Task InitializeGraph(GraphingMode graphMode)
        {
            GraphMode = graphMode;
            SamplesReceived = 0;

            await JSRuntime.InvokeVoidAsync("realtimeLoadGraph",
                GraphModeString,
                GraphDivId, GraphWidth, GraphHeight, GraphGridColor, GraphTextColor,
                UpdateFrequencyMs, "#FFFFFF", LineThickness, MaxDataPoints);
        }

        /// <summary>
        /// Registers a line keyed by card Id with the card's color; ShowDeviceOnGraph,
        /// HideDeviceOnGraph and the batch updates all use the same Id.
        /// </summary>
        protected async Task AddDeviceToGraph(RealtimeCard card)
        {
            logger.Debug("Adding {Id}", card.Id);
            Console.WriteLine($"Adding {card.Id}");
            await JSRuntime.InvokeVoidAsync("realtimeAddDevice", card.Id, card.GraphColor);
        }

        /// <summary>
        /// async void, so SetRealtimeMode and the debug buttons call it without waiting. While
        /// SwitchingModes is set, further calls are ignored until a processed reading clears the
        /// flag.
        /// </summary>
        protected async void ChangeGraph(GraphingMode graphMode)
        {
            if (!SwitchingModes)
            {

                if (RealtimeRunning)
                {
                    SwitchingModes = true;  // Only update the other way if it's running
                }
                // Because of the triggers, only await this when the device's stopped (otherwise it waits on another task)
                await InitializeGraph(graphMode);
            }
        }

        protected async Task ShowDeviceOnGraph(RealtimeCard card)
        {
            await JSRuntime.InvokeVoidAsync("realtimeShowDevice", card.Id);
        }

        protected async Task HideDeviceOnGraph(RealtimeCard card)
        {
            await JSRuntime.InvokeVoidAsync("realtimeHideDevice", card.Id);
        }

        /// <summary>
        /// Example: running cards with pending values 0.4 and 250000 send 1 and 100000, and cards
        /// with no pending value are left out. Card Ids must be unique among the running cards or
        /// ToDictionary throws. The batch is sent, every card's pending value is cleared, and then
        /// the graph is told to redraw.
        /// </summary>
        protected async Task UpdateGraphData()
        {
            Dictionary<int, float> updateInfo = RealtimeCards.Where(c => c.IsRunning && c.CurrentValue != null).ToDictionary(d => d.Id, d => Math.Clamp(d.CurrentValue ?? 0f, 1f, GraphMaxFitFactor));
            logger.Debug("RealtimeCards update info count {Count}", updateInfo.Count);
            Console.WriteLine($"update info count {updateInfo.Count}");
            foreach (var entry in updateInfo)
            {
                logger.Debug("RealtimeCards {key}: {value}", entry.Key, entry.Value);
                Console.WriteLine($"  {entry.Key}: {entry.Value}");
            }

            if (updateInfo.Count > 0)
            {
                ++SamplesReceived;
            }
            await JSRuntime.InvokeVoidAsync("realtimeBatchUpdateData", updateInfo);
            RealtimeCards.ForEach(c => { c.CurrentValue = null; }); // Updated values already graphed
            await JSRuntime.InvokeVoidAsync("realtimeUpdateGraph");
        }

        #endregion

        #region Load

        /// <summary>
        /// The graph is only initialized after the first render, because the graph div and
        /// JavaScript interop are not available before then.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if(firstRender)
            {
                await InitializeGraph(GraphingMode.FitFactor);
                if (RealtimeCards.Count == 1 && RealtimeRunning == false)  // Only turn the initial card if the script hasn't ran yet and it doesn't have a device attached
                {
                    if (RealtimeCards.FirstOrDefault()?.Device == null)
                    {
                        // The placeholder is removed so that it is replaced rather than kept next
                        // to the new cards. With no connected devices, AddTestCard(null) adds one
                        // card without a device.
                        RealtimeCards.Clear();
                        logger.Information($"Initial Device Id: {InitialDeviceId}");
                        if (InitialDeviceId != null || ConnectedDevices.Any() == false)
                        {
                            await AddTestCard(InitialDeviceId);
                        }
                        else
                        {
                            // Not awaited (async void); its cards arrive as each graph
                            // registration finishes.
                            AddAllTestCards();
                        }
                    }
                }
            }
        }

        #endregion
    }
}
