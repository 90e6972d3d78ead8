/*
 * Defines the state and behavior behind a device card component: its parameters, the four flag
 * sets that decide which buttons, inputs, data points and message blocks appear, and the helpers
 * the render code calls. OnParametersSet runs whenever the parent supplies parameters. It picks a
 * preset from CardMode and then applies the Override dictionaries on top. The render tree reads
 * the result through ButtonShown, InputShown, DataPointShown and ComponentShown. User actions are
 * forwarded to EventCallback parameters rather than handled here, except Help, which falls back to
 * a built-in modal when no override is bound; error text is chosen by priority: lost connection,
 * then device command error, then the parent's message.
 */
using RenneRix;
using Api.Client;
using BlazorSharedUI.Shared;
using Blazored.Modal.Services;
using Blazored.Modal;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;

namespace BlazorSharedUI.Components
{
    [Authorize]
    public partial class DeviceCard
    {
        /// <summary>
        /// Chooses the preset flag sets in OnParametersSet. None matches no branch there, so the
        /// four settings keep their previous values (at first everything empty except
        /// DeviceNameSerial) and change only through the overrides. The help modal treats None like
        /// FitTest.
        /// </summary>
        public enum DeviceCardMode
        {
            None,
            Realtime,
            ValidationCheck,
            FitTest
        }
        /// <summary>
        /// Each member is a single distinct bit, so presets and overrides combine them with | and
        /// remove them with &amp; ~; for example RemoveCard | DeviceHelp is 1 + 256 = 257.
        /// </summary>
        [Flags]
        public enum ShowButtons
        {
            None = 0,
            RemoveCard = 1 << 0,
            TestFlowControl = 1 << 1,
            TestDetails = 1 << 2,
            TestReport = 1 << 3,
            FitTestCard = 1 << 4,
            TestDropdown = 1 << 5,
            RunValidationCheck = 1 << 6,
            ToggleCard = 1 << 7,
            DeviceHelp = 1 << 8,
            EditNote = 1 << 9,
            FitTestReminders = 1 << 10
        }
        /// <summary>
        /// Bit flags for the input row, each read through InputShown; a value can carry several at
        /// once, such as Device | Serial = 3.
        /// </summary>
        [Flags]
        public enum ShowInputs
        {
            None = 0,
            Device = 1 << 0,
            Serial = 1 << 1,
            PortConnection = 1 << 2,
            Respirator = 1 << 3,
            Protocol = 1 << 4,
            Person = 1 << 5,
            Status = 1 << 6,
            N95Mode = 1 << 7
        }
        /// <summary>
        /// Bit flags for the data point row; the sixteen non-None members fill the low 16 bits.
        /// AmbientValue and AmbientRespSample both display the AmbientValue parameter, under
        /// different titles.
        /// </summary>
        [Flags]
        public enum ShowDataPoints
        {
            None = 0,
            AmbientValue = 1 << 0,
            RespiratorValue = 1 << 1,
            FitFactor = 1 << 2,
            LiveFitFactor = 1 << 3,
            MaxFitFactor = 1 << 4,
            ParticleCheck = 1 << 5,
            ZeroCheck = 1 << 6,
            COMStatus = 1 << 7,
            ErrorStatus = 1 << 8,
            TestResult = 1 << 9,
            ValidationResult = 1 << 10,
            PassValue = 1 << 11,
            Exercise = 1 << 12,
            TestTimeRemaining = 1 << 13,
            AmbientRespSample = 1 << 14,
            ExerciseTimeRemaining = 1 << 15
        }
        /// <summary>
        /// Flags for the header name block and the message blocks. DeviceErrorMessage also decides,
        /// through ShouldShowDeviceErrorMessage, whether a device command error outranks the
        /// parent's error text.
        /// </summary>
        [Flags]
        public enum ShowComponents
        {
            None = 0,
            DeviceNameSerial = 1 << 0,
            ErrorMessage = 1 << 1,
            DeviceErrorMessage = 1 << 2,
            WarningMessage = 1 << 3,
        }
        /// <summary>
        /// Supplied by a cascading Blazored modal host; ShowDeviceErrorHelpModal opens its
        /// InfoModal through it.
        /// </summary>
        [CascadingParameter]
        public IModalService Modal { get; set; } = null!;
        /// <summary>
        /// Localizer for strings shared across components, such as PASS/FAIL, field labels and
        /// connection type names.
        /// </summary>
        [Inject]
        IStringLocalizer<SharedResource> SharedLoc { get; set; } = null!;
        /// <summary>
        /// Localizer for strings specific to this card; its keys are readable phrases.
        /// </summary>
        [Inject]
        IStringLocalizer<DeviceCard> Loc { get; set; } = null!;
        /// <summary>
        /// Raised by the trash button with CardId as the argument, so one parent handler can serve
        /// many cards.
        /// </summary>
        [Parameter]
        public EventCallback<int> OnDeleteClicked { get; set; }
        /// <summary>
        /// Raised by the toggle button with CardId; the icon on that button follows ShowDevice.
        /// </summary>
        [Parameter]
        public EventCallback<int> OnToggleClicked { get; set; }
        /// <summary>
        /// Receives the serial number of the option chosen in the device select, or an empty string
        /// for the placeholder option or a null event value.
        /// </summary>
        [Parameter]
        public EventCallback<string> OnDeviceChanged { get; set; }
        [Parameter]
        public EventCallback<string> OnSerialChanged { get; set; }
        /// <summary>
        /// Receives the parsed protocol id; the placeholder option yields 0, not null.
        /// </summary>
        [Parameter]
        public EventCallback<int?> OnProtocolChanged { get; set; }
        [Parameter]
        public EventCallback OnPersonChanged { get; set; }
        [Parameter]
        public EventCallback OnStartTestClicked { get; set; }
        [Parameter]
        public EventCallback OnStopTestClicked { get; set; }
        [Parameter]
        public EventCallback OnRestartTestClicked { get; set; }
        [Parameter]
        public EventCallback OnRemoveTestClicked { get; set; }
        [Parameter]
        public EventCallback OnRespiratorEditClicked { get; set; }
        [Parameter]
        public EventCallback OnPersonEditClicked { get; set; }
        [Parameter]
        public EventCallback OnTestDetailsClicked { get; set; }
        [Parameter]
        public EventCallback OnKebabMenuClicked { get; set; }
        [Parameter]
        public EventCallback OnTestReportClicked { get; set; }
        [Parameter]
        public EventCallback OnTestCardClicked { get; set; }
        [Parameter]
        public EventCallback OnClearTestClicked { get; set; }
        [Parameter]
        public EventCallback OnClearResultsClicked { get; set; }
        [Parameter]
        public EventCallback OnRunValidationCheckClicked { get; set; }
        /// <summary>
        /// When bound, the Help button calls this instead of opening the built-in help modal.
        /// </summary>
        [Parameter]
        public EventCallback OnHelpClickedOverride { get; set; }
        [Parameter]
        public EventCallback OnEditNoteClicked { get; set; }
        /// <summary>
        /// Receives the checkbox's new state, or false when the event value is not a bool.
        /// </summary>
        [Parameter]
        public EventCallback<bool> OnN95Changed { get; set; }
        /// <summary>
        /// Receives the selected person's id, or null when no person is selected.
        /// </summary>
        [Parameter]
        public EventCallback<int?> OnFitTestRemindersClicked { get; set; }

        /// <summary>
        /// Passed back through the delete and toggle callbacks and appended to the dropdown's
        /// element id, so it needs to differ between cards on one page.
        /// </summary>
        [Parameter]
        public int CardId { get; set; }
        [Parameter]
        public int CardLabel { get; set; }
        [Parameter]
        public int? DeviceId { get; set; }

        /// <summary>
        /// List of devices connected to the host machine.
        /// </summary>
        [CascadingParameter(Name = "ConnectedDevices")]
        public List<RenneRix.Device> ConnectedDevices { get; set; } = null!;
        /// <summary>
        /// The device whose serial appears in the header and the select. When it is null, the
        /// header shows NullDeviceText, or the localized "No Device" if that is null too.
        /// </summary>
        [Parameter]
        public RenneRix.Device? SelectedDevice { get; set; }
        [Parameter]
        public string? NullDeviceText { get; set; }

        /// <summary>
        /// Devices left out of the device select, along with devices that have lost connection.
        /// Membership uses List.Contains, so the Device type's equality decides matches.
        /// </summary>
        [Parameter]
        public List<RenneRix.Device> UsedDevices { get; set; } = new();

        protected DeviceInfo? SelectedDeviceInfo { get; set; }
        [Parameter]
        public string? Status { get; set; }
        [Parameter]
        public string? Serial { get; set; }
        [Parameter]
        public string? PortConnection { get; set; }
        /// <summary>
        /// When false, the N95 checkbox is disabled but still shows N95Mode.
        /// </summary>
        [Parameter]
        public bool N95Enabled { get; set; }
        /// <summary>
        /// Sets the checkbox state and is passed to the fit factor formatter, so the fit factor
        /// text depends on it.
        /// </summary>
        [Parameter]
        public bool N95Mode { get; set; }
        /// <summary>
        /// Shown rounded to a whole number by both the Ambient Value and the Ambient/Mask Sample
        /// data points.
        /// </summary>
        [Parameter]
        public double? AmbientValue { get; set; }
        [Parameter]
        public float? ParticleValue { get; set; }
        [Parameter]
        public double? FitFactorValue { get; set; }
        /// <summary>
        /// Already a string, so it is shown exactly as given, with no rounding.
        /// </summary>
        [Parameter]
        public string? MaxFitFactorValue { get; set; }
        [Parameter]
        public string? ErrorStatusValue { get; set; }

        [Parameter]
        public float? ZeroCheckValue { get; set; }
        [Parameter]
        public string? ValidationResult { get; set; }
        [Parameter]
        public double? RespiratorValue { get; set; }
        /// <summary>
        /// Chooses the toggle icon: a check circle when true, an empty circle when false.
        /// </summary>
        [Parameter]
        public bool ShowDevice { get; set; }
        [Parameter]
        public RespiratorModel? SelectedRespirator { get; set; }
        [Parameter]
        public ProtocolModel? SelectedProtocol { get; set; }
        [Parameter]
        public List<ProtocolModel>? ValidProtocols { get; set; }
        [Parameter]
        public PersonSummaryModel? SelectedPerson { get; set; }
        [Parameter]
        public string? ErrorStatusMessage { get; set; }
        [Parameter]
        public string? WarningStatusMessage { get; set; }
        [Parameter]
        public string? ExerciseName { get; set; }
        [Parameter]
        public int? TestSecondsRemaining { get; set; }
        [Parameter]
        public int? ExerciseSecondsRemaining { get; set; }
        /// <summary>
        /// Passed unformatted to the Pass Value data point.
        /// </summary>
        [Parameter]
        public float? PassThreshold { get; set; }
        /// <summary>
        /// Null should be interpreted as the test is not applicable or does not exist
        /// </summary>
        [Parameter]
        public bool? TestInProgress { get; set; }
        /// <summary>
        /// Null should be interpreted as the test result is not applicable or does not exist
        /// </summary>
        [Parameter]
        public bool? IsTestPassed { get; set; }
        /// <summary>
        /// In additional to proper credentials, this should be true if the current value for the fit test can be saved to the database.
        /// Null should be interpreted as not determinable state
        /// </summary>
        [Parameter]
        public bool? TestCanStart { get; set; }
        /// <summary>
        /// Null should be interpreted as the test is not completed (this is single directional (the opposite is not necessarily true))
        /// </summary>
        [Parameter]
        public bool? TestComplete { get; set; }
        /// <summary>
        /// Three-way result. Null stays null, so the Test Result point shows no value; true gives
        /// the localized PASS and false gives the localized FAIL.
        /// </summary>
        public string? PassString => IsTestPassed.HasValue ? IsTestPassed.Value ? SharedLoc["PASS"] : SharedLoc["FAIL"] : null;

        /// <summary>
        /// Null when there is no fit factor; otherwise formatting is delegated to
        /// RenneRix.FitFactor along with N95Mode.
        /// </summary>
        private string? FitFactorString => FitFactorValue.HasValue ? RenneRix.FitFactor.ToNormalizedString(FitFactorValue.Value, N95Mode) : null;

        /// <summary>
        /// Formats seconds as minutes:seconds, with the seconds padded to two digits and minutes
        /// never carried into hours. For 125, minutes is 2, remaining is 5 and the result is 2:05;
        /// 3600 gives 60:00.
        /// </summary>
        private string? FormatTime(int? seconds)
        {
            // Null passes through, so the data point shows no value rather than 0:00.
            if(!seconds.HasValue)
            {
                return null;
            }
            var minutes = seconds.Value / 60;
            var remainingSeconds = seconds.Value % 60;
            return $"{minutes}:{remainingSeconds:D2}";
        }
        /// <summary>
        /// This is done to ensure that this item is updated by the localization text file service and not database level entries at runtime
        /// </summary>
        /// <param name="dev">A device entry to retrieve the information for</param>
        /// <returns>The connection string (usb, serial, fake, or null).</returns>
        public string? GetConnectionString(RenneRix.Device? dev)
        {
            // The ConnectionType enum name is used as the SharedLoc key, so each connection type
            // needs an entry in the shared resources. A null device gives null and an empty
            // read-only field.
            return dev is null ? null : SharedLoc[dev.GetInfo().ConnectionType.ToString()];
        }
        /// <summary>
        /// Set control flags for card setup variants
        /// </summary>
        [Parameter]
        public DeviceCardMode CardMode { get; set; }
            = DeviceCardMode.Realtime;

        /// <summary>
        /// Computed by OnParametersSet and never set from outside; the render code consults these
        /// four settings through the Shown helpers below.
        /// </summary>
        private ShowButtons ButtonSettings { get; set; }
        private ShowInputs InputSettings { get; set; }
        private ShowDataPoints DataPointSettings { get; set; }
        /// <summary>
        /// The DeviceNameSerial default only matters in None mode, since every other mode assigns
        /// this property outright.
        /// </summary>
        private ShowComponents ComponentSettings { get; set; }
            = ShowComponents.DeviceNameSerial;

        /// <summary>
        /// HasFlag is true when every bit of the argument is set. Passing a combined value
        /// therefore requires all of its bits, and passing None is always true.
        /// </summary>
        private bool ButtonShown(ShowButtons button)
        {
            return ButtonSettings.HasFlag(button);
        }
        private bool InputShown(ShowInputs input)
        {
            return InputSettings.HasFlag(input);
        }
        private bool DataPointShown(ShowDataPoints dataPoint)
        {
            return DataPointSettings.HasFlag(dataPoint);
        }
        private bool ComponentShown(ShowComponents component)
        {
            return ComponentSettings.HasFlag(component);
        }
        /// <summary>
        /// Overrides are stored as boolean dictionarys that enable or disable the given flag adding or removing it as applicable
        /// When overriding remember to set the current base setting too.
        /// </summary>
        [Parameter]
        public Dictionary<ShowButtons, bool>? OverrideButtons { get; set; }
        /// <summary>
        /// Same add-or-remove rule as OverrideButtons, applied to the input flags after the button
        /// overrides.
        /// </summary>
        [Parameter]
        public Dictionary<ShowInputs, bool>? OverrideInputs { get; set; }
        [Parameter]
        public Dictionary<ShowDataPoints, bool>? OverrideDataPoints { get; set; }
        [Parameter]
        public Dictionary<ShowComponents, bool>? OverrideComponents { get; set; }

        /// <summary>
        /// Concatenated straight into the title bar's inline style as the background-color value.
        /// </summary>
        [Parameter]
        public string TitleBackgroundColor { get; set; } = "#f2f4f5";
        /// <summary>
        /// Runs each time the parent supplies parameters. The preset is reassigned first and each
        /// override dictionary is applied afterward, so an override the parent removes stops taking
        /// effect on the next call. In None mode there is no reset, and earlier values persist.
        /// </summary>
        protected override void OnParametersSet()
        {
            if (CardMode == DeviceCardMode.FitTest)
            {
                // The fit test preset has no remove or toggle buttons. FitTestReminders is in no
                // preset at all and appears only when OverrideButtons enables it.
                ButtonSettings = ShowButtons.TestFlowControl
                    | ShowButtons.TestDetails
                    | ShowButtons.TestReport
                    | ShowButtons.FitTestCard
                    | ShowButtons.TestDropdown
                    | ShowButtons.RunValidationCheck
                    | ShowButtons.DeviceHelp
                    | ShowButtons.EditNote;
                InputSettings = ShowInputs.Device
                    | ShowInputs.Serial
                    | ShowInputs.Respirator
                    | ShowInputs.Protocol
                    | ShowInputs.Person
                    | ShowInputs.N95Mode;
                DataPointSettings = ShowDataPoints.AmbientValue
                    | ShowDataPoints.RespiratorValue
                    | ShowDataPoints.FitFactor
                    | ShowDataPoints.TestResult
                    | ShowDataPoints.PassValue
                    | ShowDataPoints.Exercise
                    | ShowDataPoints.TestTimeRemaining
                    | ShowDataPoints.ExerciseTimeRemaining;
                ComponentSettings = ShowComponents.DeviceNameSerial
                    | ShowComponents.ErrorMessage
                    | ShowComponents.DeviceErrorMessage
                    | ShowComponents.WarningMessage;
            }
            else if (CardMode == DeviceCardMode.ValidationCheck)
            {
                ButtonSettings = ShowButtons.RemoveCard
                    | ShowButtons.DeviceHelp;
                // Validation check adds the read-only Status field and leaves out respirator,
                // protocol and person.
                InputSettings = ShowInputs.Device
                    | ShowInputs.Serial
                    | ShowInputs.PortConnection
                    | ShowInputs.Status
                    | ShowInputs.N95Mode;
                // AmbientRespSample shows the same AmbientValue parameter under another title.
                DataPointSettings = ShowDataPoints.MaxFitFactor
                    | ShowDataPoints.ParticleCheck
                    | ShowDataPoints.ZeroCheck
                    | ShowDataPoints.ValidationResult
                    | ShowDataPoints.AmbientRespSample;
                ComponentSettings = ShowComponents.DeviceNameSerial
                    | ShowComponents.ErrorMessage
                    | ShowComponents.DeviceErrorMessage
                    | ShowComponents.WarningMessage;
            }
            else if (CardMode == DeviceCardMode.Realtime)
            {
                // Realtime is the default mode and the only preset that includes ToggleCard.
                ButtonSettings = ShowButtons.RemoveCard
                    | ShowButtons.ToggleCard
                    | ShowButtons.DeviceHelp;
                InputSettings = ShowInputs.Device
                    | ShowInputs.Serial
                    | ShowInputs.PortConnection
                    | ShowInputs.N95Mode;
                DataPointSettings = ShowDataPoints.AmbientValue
                    | ShowDataPoints.RespiratorValue
                    | ShowDataPoints.FitFactor;
                ComponentSettings = ShowComponents.DeviceNameSerial
                    | ShowComponents.ErrorMessage
                    | ShowComponents.DeviceErrorMessage
                    | ShowComponents.WarningMessage;
            }
            // An enabled key ORs its bits in, and a disabled key clears them. In Realtime the
            // buttons start at 1 | 128 | 256 = 385, and the override {ToggleCard: false} gives 385
            // & ~128 = 257. A key made of several bits acts on all of them; where two keys share
            // bits, the later one in dictionary order wins.
            if(OverrideButtons is not null)
            {
                foreach(var overrideSetting in OverrideButtons)
                {
                    (var flag, var enabled) = overrideSetting;
                    if(enabled)
                    {
                        ButtonSettings |= flag;
                    }
                    else
                    {
                        ButtonSettings &= ~flag;
                    }
                }
            }
            if(OverrideInputs is not null)
            {
                foreach(var overrideSetting in OverrideInputs)
                {
                    (var flag, var enabled) = overrideSetting;
                    if(enabled)
                    {
                        InputSettings |= flag;
                    }
                    else
                    {
                        InputSettings &= ~flag;
                    }
                }
            }
            if(OverrideDataPoints is not null)
            {
                foreach(var overrideSetting in OverrideDataPoints)
                {
                    (var flag, var enabled) = overrideSetting;
                    if(enabled)
                    {
                        DataPointSettings |= flag;
                    }
                    else
                    {
                        DataPointSettings &= ~flag;
                    }
                }
            }
            if(OverrideComponents is not null)
            {
                foreach(var overrideSetting in OverrideComponents)
                {
                    (var flag, var enabled) = overrideSetting;
                    if(enabled)
                    {
                        ComponentSettings |= flag;
                    }
                    else
                    {
                        ComponentSettings &= ~flag;
                    }
                }
            }
        }
        /// <summary>
        /// True only when the DeviceErrorMessage component is enabled and the selected device
        /// reports a non-empty CommandError. With no device, CommandError reads as null and the
        /// result is false.
        /// </summary>
        private bool ShouldShowDeviceErrorMessage()
        {
            var canShow = ComponentShown(ShowComponents.DeviceErrorMessage);
            var hasDeviceError = !string.IsNullOrEmpty(SelectedDevice?.CommandError); ;
            return canShow && hasDeviceError;
        }
        /// <summary>
        /// Picks one message by priority: a lost connection first, then a device command error when
        /// allowed, then the parent's ErrorStatusMessage. The empty string means no message and
        /// hides the whole error section.
        /// </summary>
        private string ErrorMessage()
        {
            string output = "";
            // A null SelectedDevice makes this condition false, so the check falls through to the
            // other cases.
            if (SelectedDevice?.LostConnection() ?? false)
            {
                output = Loc["Device Lost Connection Please Refresh"].Value ?? "";
            }
            else if (ShouldShowDeviceErrorMessage())
            {
                output = Loc["Device encountered an error"].Value ?? "";
            }
            else
            {
                output = ErrorStatusMessage ?? "";
            }
            return output;
        }
        private string WarnMessage()
        {
            return WarningStatusMessage ?? "";
        }
        /// <summary>
        /// Chooses between the parent's handler and the built-in modal; HasDelegate is false when
        /// the parameter was never bound.
        /// </summary>
        private async Task OnHelpClicked()
        {
            if (OnHelpClickedOverride.HasDelegate)
            {
                await OnHelpClickedOverride.InvokeAsync();
            }
            else
            {
                await ShowDeviceErrorHelpModal();
            }
        }
        /// <summary>
        /// Builds the help text from localized pieces and shows it in an InfoModal, then waits
        /// until the user closes it.
        /// </summary>
        private async Task ShowDeviceErrorHelpModal()
        {
            string retryTip;
            // The retry tip follows CardMode; None and FitTest both land in the default case.
            switch (CardMode)
            {
                case DeviceCardMode.Realtime:
                    retryTip = Loc["Please retry realtime"].Value;
                    break;
                case DeviceCardMode.ValidationCheck:
                    retryTip = Loc["Please retry validation check"].Value;
                    break;
                default:
                    retryTip = Loc["Please retry fit test"].Value;
                    break;
            }
            // The body is an HTML string: an intro, two line breaks, a bulleted list of three
            // device tips, the retry tip and two more breaks.
            var modalBody = Loc["If you are experiencing issues"].Value +
                "<br/><br/>" +
                $"<ul>" +
                $"<li>{SharedLoc["DeviceTip - Connection"].Value}</li>" +
                $"<li>{SharedLoc["DeviceTip - Power"].Value}</li>" +
                $"<li>{SharedLoc["DeviceTip - Startup Screen"].Value}</li>" +
                $"</ul>" +
                retryTip +
                $"<br/><br/>";
            // Parameters are keyed by InfoModal property names through nameof, so renaming a
            // property there keeps these keys in step.
            var modelParameters = new ModalParameters();
            modelParameters.Add(nameof(InfoModal.Title), Loc["Device Error Help"].Value);
            modelParameters.Add(nameof(InfoModal.Body), modalBody);
            modelParameters.Add(nameof(InfoModal.CloseButtonText), SharedLoc["Close"].Value);
            var modalOptions = new ModalOptions()
            {
                Position = ModalPosition.Middle
            };

            // The modal's own title argument is empty; the visible title comes from the Title
            // parameter. Awaiting Result keeps this handler pending until the modal closes.
            var messagebox = Modal.Show<InfoModal>("", modelParameters, modalOptions);
            await messagebox.Result;
        }
    }
}
