/*
 * Renders the device card by hand through a RenderTreeBuilder, in four stacked regions inside one
 * outer div, followed by an inline style block. The regions are a title bar with the device serial
 * and action controls, a row of inputs, a row of live data points, and optional error and warning
 * blocks. Every region asks the flag helpers filled in by OnParametersSet whether each piece is
 * wanted, and buttons are further narrowed by the nullable test state parameters. Clicks and
 * changes are wrapped with EventCallback.Factory and forwarded to the parent's callbacks, so the
 * card holds no state beyond its flag sets. Sequence numbers are literal constants in source
 * order, which Blazor's diffing relies on to match frames between renders.
 */
using System.Linq;
using BlazorSharedUI.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BlazorSharedUI.Components
{
    public partial class DeviceCard : ComponentBase
    {
        /// <summary>
        /// Inline stylesheet appended as raw markup after each card. It defines card-level classes
        /// used in the render tree, including form-container for the input and data areas,
        /// device-card-header-control for header links, and the orange text-melnelix-warn used by
        /// the warning message.
        /// </summary>
        private const string CardStyles =
            "<style>\n" +
            "    .card-size-landscape {\n" +
            "        width: auto;\n" +
            "        min-height: 18rem;\n" +
            "    }\n\n" +
            "    .form-container {\n" +
            "        padding: 1rem;\n" +
            "        margin-bottom: 0.75rem;\n" +
            "    }\n" +
            "    .device-card-header-control {\n" +
            "        display: inline-block;\n" +
            "    }\n\n" +
            "    a.device-card-header-control {\n" +
            "        color: inherit;\n" +
            "        cursor: pointer;\n" +
            "    }\n\n" +
            "    .select:hover{\n" +
            "        cursor: pointer;\n" +
            "    }\t\n\n" +
            "    .text-melnelix-warn {\n" +
            "        color: orange !important;\n" +
            "    }\n" +
            "</style>";

        /// <summary>
        /// Every OpenElement must be matched by a CloseElement within the same branch, since the
        /// builder tracks nesting; the outer div opened first stays open until the end so all
        /// regions nest inside it. Sequence numbers must stay fixed literals, because Blazor
        /// compares them between renders. Computing or reordering them would make the diff mismatch
        /// or rebuild elements.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Outer card container, closed just before the style block.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "bg-white radius-8 shadow");
            builder.AddAttribute(2, "style", "width:100%");

            // Title bar. Its background color comes from TitleBackgroundColor, and it is closed
            // together with the header row after the controls.
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "bg-gray-light radius-8");
            builder.AddAttribute(5, "style", "background-color:" + TitleBackgroundColor);
            // The ml-1 keeps everything on one line; if the spacing here changes make sure the controls don't wrap to a second line.
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "row ml-1 p-2 pl-3 d-flex justify-content-between align-content-end device-card-header");
            // Header text shows the selected device's serial number, otherwise NullDeviceText,
            // otherwise the localized "No Device".
            if (ComponentShown(ShowComponents.DeviceNameSerial))
            {
                builder.OpenElement(8, "span");
                builder.AddAttribute(9, "class", "exo-600 font-size-18 align-self-center");
                // GetInfo() is only called when SelectedDevice is non-null; the ?? fallback
                // applies only in the null branch.
                builder.AddContent(10, SelectedDevice is not null
                    ? SelectedDevice.GetInfo().SerialNumber
                    : NullDeviceText ?? Loc["No Device"].Value);
                builder.CloseElement();
            }

            // Groups the header controls. The justify-content-between class on the row pushes this
            // block away from the serial text; the group is closed after the RemoveCard button.
            builder.OpenElement(11, "div");
            // The reminders, report and card links need TestComplete to be exactly true. Null or
            // false hides them even when their flag is set.
            if (ButtonShown(ShowButtons.FitTestReminders) && TestComplete == true)
            {
                builder.OpenElement(12, "a");
                builder.AddAttribute(13, "class", "mx-2 device-card-header-control");
                // A lambda is needed because this callback takes an argument. SelectedPerson?.Id
                // is read at click time, so it gives the person selected then, or null.
                builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnFitTestRemindersClicked.InvokeAsync(SelectedPerson?.Id)));
                builder.AddMarkupContent(15, "<i class=\"fas fa-user-clock mr-1\"></i> ");
                builder.AddContent(16, SharedLoc["Fit Test Reminders"].Value);
                builder.CloseElement();
            }
            if (ButtonShown(ShowButtons.TestReport) && TestComplete == true)
            {
                builder.OpenElement(17, "a");
                builder.AddAttribute(18, "class", "mx-2 device-card-header-control");
                // The parent's callback is passed straight through, and the MouseEventArgs are not
                // forwarded.
                builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnTestReportClicked));
                builder.AddMarkupContent(20, "<i class=\"fas fa-print mr-1\"></i> Test Report");
                builder.CloseElement();
            }
            if (ButtonShown(ShowButtons.FitTestCard) && TestComplete == true)
            {
                builder.OpenElement(21, "a");
                builder.AddAttribute(22, "class", "mx-2 device-card-header-control");
                builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnTestCardClicked));
                builder.AddMarkupContent(24, "<i class=\"fas fa-id-card mr-1\"></i> Fit Test Card");
                builder.CloseElement();
            }
            // Flow control shows at most one button. Before completion (TestComplete null or
            // false) it shows Start when TestInProgress is false, Stop when it is true, and
            // nothing when it is null. After completion it shows Clear Test Results when passed,
            // Restart when failed, and nothing when IsTestPassed is null.
            if (ButtonShown(ShowButtons.TestFlowControl))
            {
                if (TestComplete != true)
                {
                    if (TestInProgress == false)
                    {
                        builder.OpenElement(25, "button");
                        builder.AddAttribute(26, "class", "ml-1 mr-2 btn btn-melnelix-primary exo-700");
                        builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnStartTestClicked));
                        // Blazor omits a boolean attribute whose value is false, so the button is
                        // disabled only when TestCanStart is exactly false; null leaves it
                        // enabled.
                        builder.AddAttribute(28, "disabled", TestCanStart == false);
                        builder.AddContent(29, Loc["Start Test"].Value);
                        builder.CloseElement();
                    }
                    // Checked separately from the false case, so a null TestInProgress shows
                    // neither Start nor Stop.
                    if (TestInProgress == true)
                    {
                        builder.OpenElement(30, "button");
                        builder.AddAttribute(31, "class", "ml-1 mr-2 btn btn-melnelix-danger exo-700");
                        builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnStopTestClicked));
                        builder.AddMarkupContent(33, "<i class=\"fas fa-stop-circle mr-1\"></i>\n");
                        builder.AddContent(34, Loc["Stop Test"].Value);
                        builder.CloseElement();
                    }
                }
                else if (IsTestPassed == true)
                {
                    builder.OpenElement(35, "button");
                    builder.AddAttribute(36, "class", "ml-1 mr-2 btn btn-melnelix-secondary");
                    builder.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClearResultsClicked));
                    builder.AddMarkupContent(38, "<i class=\"fas fa-user-minus mr-1\"></i>\n");
                    builder.AddContent(39, Loc["Clear Test Results"].Value);
                    builder.CloseElement();
                }
                else if (IsTestPassed == false)
                {
                    builder.OpenElement(40, "button");
                    builder.AddAttribute(41, "class", "ml-1 mr-2 btn btn-melnelix-secondary");
                    builder.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRestartTestClicked));
                    // Restart follows the same TestCanStart rule as Start.
                    builder.AddAttribute(43, "disabled", TestCanStart == false);
                    builder.AddContent(44, Loc["Restart Test"].Value);
                    builder.CloseElement();
                }
            }
            // Kebab dropdown. Bootstrap's dropdown script opens and closes it through data-toggle;
            // this code only renders the markup.
            if (ButtonShown(ShowButtons.TestDropdown))
            {
                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "dropdown device-card-header-control");
                builder.OpenElement(47, "button");
                builder.AddAttribute(48, "class", "btn btn-dark-icon");
                // CardId keeps the button id distinct per card, and the menu's aria-labelledby
                // repeats the same id to point back to it.
                builder.AddAttribute(49, "id", "devicecard-kebab-" + CardId);
                builder.AddAttribute(50, "data-toggle", "dropdown");
                builder.AddAttribute(51, "aria-haspopup", "true");
                builder.AddAttribute(52, "aria-expanded", "false");
                builder.AddMarkupContent(53, "<i class=\"fas fa-ellipsis-v\"></i>");
                builder.CloseElement();
                // Text nodes like this newline only add whitespace between inline elements.
                builder.AddMarkupContent(54, "\n");
                builder.OpenElement(55, "div");
                builder.AddAttribute(56, "class", "dropdown-menu dropdown-menu-right");
                builder.AddAttribute(57, "aria-labelledby", "devicecard-kebab-" + CardId);
                // Restart appears in the menu after a completed test that did not pass, including
                // when IsTestPassed is null; the header offers Restart only when it is exactly
                // false.
                if (TestComplete == true && IsTestPassed != true)
                {
                    builder.OpenElement(58, "a");
                    builder.AddAttribute(59, "class", "dropdown-item");
                    builder.AddAttribute(60, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRestartTestClicked));
                    builder.AddMarkupContent(61, "<i class=\"fas fa-redo-alt\"></i> ");
                    builder.AddContent(62, Loc["Restart Test"].Value);
                    builder.CloseElement();
                }
                // Remove Test and Clear Test Setup are in the menu whenever the dropdown is shown.
                builder.OpenElement(63, "a");
                builder.AddAttribute(64, "class", "dropdown-item");
                builder.AddAttribute(65, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRemoveTestClicked));
                builder.AddMarkupContent(66, "<i class=\"fas fa-trash-alt\"></i> ");
                builder.AddContent(67, Loc["Remove Test"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(68, "\n");
                builder.OpenElement(69, "a");
                builder.AddAttribute(70, "class", "dropdown-item");
                builder.AddAttribute(71, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClearTestClicked));
                builder.AddMarkupContent(72, "<i class=\"fas fa-user-minus\"></i> ");
                builder.AddContent(73, Loc["Clear Test Setup"].Value);
                builder.CloseElement();
                // Clear Test Results appears only after a completed, passed test, the same
                // condition as the header button.
                if (TestComplete == true && IsTestPassed == true)
                {
                    builder.OpenElement(74, "a");
                    builder.AddAttribute(75, "class", "dropdown-item");
                    builder.AddAttribute(76, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClearResultsClicked));
                    builder.AddMarkupContent(77, "<i class=\"fas fa-user-minus\"></i> ");
                    builder.AddContent(78, Loc["Clear Test Results"].Value);
                    builder.CloseElement();
                }
                // Closes the menu, then the dropdown wrapper.
                builder.CloseElement();
                builder.CloseElement();
            }
            if (ButtonShown(ShowButtons.ToggleCard))
            {
                builder.OpenElement(79, "button");
                // Like the delete button below, this passes CardId so the parent can tell which
                // card was clicked.
                builder.AddAttribute(80, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnToggleClicked.InvokeAsync(CardId)));
                builder.AddAttribute(81, "class", "btn btn-grey-icon");
                builder.OpenElement(82, "i");
                // The icon reflects ShowDevice: far fa-check-circle when true, far fa-circle when
                // false.
                builder.AddAttribute(83, "class", "far " + (ShowDevice ? "fa-check-circle" : "fa-circle"));
                builder.CloseElement();
                builder.CloseElement();
            }
            if (ButtonShown(ShowButtons.RemoveCard))
            {
                builder.OpenElement(84, "button");
                builder.AddAttribute(85, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDeleteClicked.InvokeAsync(CardId)));
                builder.AddAttribute(86, "class", "btn btn-grey-icon");
                builder.AddMarkupContent(87, "<i class=\"fas fa-trash-alt\"></i>");
                builder.CloseElement();
            }
            // Closes the controls group, the header row and the title bar, in that order; the
            // outer card div stays open.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            // Whitespace between the title bar and the input area.
            builder.AddMarkupContent(88, "\n");

            // Device input area
            builder.OpenElement(89, "div");
            // Input row. Each field is an inline-block form group with its own min-width, so
            // fields flow onto new lines as the card narrows.
            builder.AddAttribute(90, "class", "m-2 pb-0 form-container");
            if (InputShown(ShowInputs.Device))
            {
                builder.OpenElement(91, "div");
                builder.AddAttribute(92, "class", "form-group p-1 d-inline-block");
                builder.AddAttribute(93, "style", "width:auto; min-width: 17rem;");
                builder.OpenElement(94, "label");
                builder.AddAttribute(95, "class", "text-melnelix-black exo-600 font-size-12");
                builder.AddAttribute(96, "for", "device");
                builder.AddContent(97, SharedLoc["Device"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(98, "\n");
                builder.OpenElement(99, "select");
                // A null or false TestInProgress leaves the select enabled, because Blazor drops
                // the disabled attribute for those values; only true locks it.
                builder.AddAttribute(100, "disabled", TestInProgress);
                // Sends the chosen option's value, a serial number, or an empty string for the
                // placeholder. The selection shown on the next render still follows SelectedDevice
                // from the parent.
                builder.AddAttribute(101, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async e => await OnDeviceChanged.InvokeAsync(e.Value?.ToString() ?? "")));
                builder.AddAttribute(102, "id", "device");
                builder.AddAttribute(103, "class", "form-control radius-8 exo-600 font-size-14 hover-pointer");
                // Selects the option matching the current device's serial, or the empty value when
                // no device is selected.
                builder.AddAttribute(104, "value", SelectedDevice?.GetInfo().SerialNumber ?? string.Empty);
                builder.OpenElement(105, "option");
                builder.AddAttribute(106, "value");
                builder.AddContent(107, "-");
                builder.CloseElement();
                // Lists connected devices that have not lost connection and are not in
                // UsedDevices.
                foreach (var device in ConnectedDevices.Where(d => !d.LostConnection() && !UsedDevices.Contains(d)))
                {
                    var devInfo = device.GetInfo();
                    builder.OpenElement(108, "option");
                    // The option value and its leading text are both the serial number, which the
                    // change handler sends to OnDeviceChanged; the model follows after a dash.
                    builder.AddAttribute(109, "value", devInfo.SerialNumber);
                    // Keying each option by its Device object lets the diff match options to
                    // devices when the list changes, instead of relying on the sequence numbers
                    // the loop repeats.
                    builder.SetKey(device);
                    builder.AddContent(110, devInfo.SerialNumber);
                    builder.AddContent(111, " - ");
                    builder.AddContent(112, devInfo.Model);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            if (InputShown(ShowInputs.PortConnection))
            {
                builder.OpenElement(113, "div");
                builder.AddAttribute(114, "class", "form-group p-1 d-inline-block ml-1");
                builder.AddAttribute(115, "style", "width:auto; min-width: 8.5rem;");
                builder.OpenElement(116, "label");
                builder.AddAttribute(117, "class", "text-melnelix-black exo-600 font-size-12");
                builder.AddAttribute(118, "for", "portConnection");
                builder.AddContent(119, Loc["Port/Connection"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(120, "\n");
                builder.OpenElement(121, "input");
                // Read-only; shows the localized connection type of the selected device, or
                // nothing when none is selected.
                builder.AddAttribute(122, "value", GetConnectionString(SelectedDevice));
                builder.AddAttribute(123, "type", "text");
                builder.AddAttribute(124, "class", "form-control radius-8 exo-600 font-size-14 hover-default");
                builder.AddAttribute(125, "id", "portConnection");
                builder.AddAttribute(126, "readonly");
                builder.CloseElement();
                builder.CloseElement();
            }
            if (InputShown(ShowInputs.Respirator))
            {
                builder.OpenElement(127, "div");
                builder.AddAttribute(128, "class", "form-group p-1 d-inline-block ml-1 ");
                builder.AddAttribute(129, "style", "width:auto; min-width: 11rem;");
                builder.OpenElement(130, "label");
                builder.AddAttribute(131, "class", "text-melnelix-black exo-600 font-size-12 ");
                builder.AddAttribute(132, "for", "respirator");
                builder.AddContent(133, SharedLoc["Respirator"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(134, "\n");
                builder.OpenElement(135, "input");
                builder.AddAttribute(136, "class", "form-control radius-8 exo-600 font-size-14 hover-pointer");
                // The field acts as a click target that raises OnRespiratorEditClicked. It shows
                // the respirator description, or is empty when none is chosen.
                builder.AddAttribute(137, "value", SelectedRespirator?.Description);
                builder.AddAttribute(138, "id", "respirator");
                builder.AddAttribute(139, "disabled", TestInProgress);
                builder.AddAttribute(140, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRespiratorEditClicked));
                builder.CloseElement();
                builder.CloseElement();
            }
            if (InputShown(ShowInputs.Protocol))
            {
                builder.OpenElement(141, "div");
                builder.AddAttribute(142, "class", "form-group p-1 d-inline-block ml-1");
                builder.AddAttribute(143, "style", "width:auto; min-width: 12.5rem;");
                builder.OpenElement(144, "label");
                builder.AddAttribute(145, "class", "text-melnelix-black exo-600 font-size-12");
                builder.AddAttribute(146, "for", "device");
                builder.AddContent(147, SharedLoc["Protocol"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(148, "\n");
                builder.OpenElement(149, "select");
                builder.AddAttribute(150, "value", SelectedProtocol?.Id);
                builder.AddAttribute(151, "id", "device");
                builder.AddAttribute(152, "class", "form-control radius-8 exo-600 font-size-14 hover-pointer");
                builder.AddAttribute(153, "disabled", TestInProgress);
                // Parses the option value as an int. The placeholder's "0" becomes 0, and a
                // non-string event value falls back to 0 as well.
                builder.AddAttribute(154, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async e => await OnProtocolChanged.InvokeAsync(int.Parse(e.Value as string ?? 0.ToString()))));
                builder.OpenElement(155, "option");
                builder.AddAttribute(156, "value", "0");
                builder.AddContent(157, "-");
                builder.CloseElement();
                // With ValidProtocols null, only the placeholder option is rendered.
                if (ValidProtocols is not null)
                {
                    foreach (var protocol in ValidProtocols)
                    {
                        builder.OpenElement(158, "option");
                        // Option values are protocol ids, the same numbers the change handler
                        // parses back.
                        builder.AddAttribute(159, "value", protocol.Id);
                        builder.AddContent(160, protocol.Name);
                        builder.CloseElement();
                    }
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            if (InputShown(ShowInputs.Person))
            {
                builder.OpenElement(161, "div");
                builder.AddAttribute(162, "class", "form-group p-1 d-inline-block ml-1");
                builder.AddAttribute(163, "style", "width:auto; min-width: 10rem;");
                builder.OpenElement(164, "label");
                builder.AddAttribute(165, "class", "text-melnelix-black exo-600 font-size-12");
                builder.AddAttribute(166, "for", "person");
                builder.AddContent(167, Loc["Person"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(168, "\n");
                builder.OpenElement(169, "input");
                builder.AddAttribute(170, "class", "form-control radius-8 exo-600 font-size-14 hover-pointer");
                // Same click-to-edit pattern as the respirator field, raising OnPersonEditClicked
                // and showing the person's name.
                builder.AddAttribute(171, "value", SelectedPerson?.Name);
                builder.AddAttribute(172, "id", "person");
                builder.AddAttribute(173, "disabled", TestInProgress);
                builder.AddAttribute(174, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnPersonEditClicked));
                builder.CloseElement();
                builder.CloseElement();
            }
            if (InputShown(ShowInputs.Status))
            {
                builder.OpenElement(175, "div");
                builder.AddAttribute(176, "class", "form-group p-1 d-inline-block ml-1");
                builder.AddAttribute(177, "style", "width:auto; min-width: 15.5rem;");
                builder.OpenElement(178, "label");
                builder.AddAttribute(179, "class", "text-melnelix-black exo-600 font-size-12");
                builder.AddAttribute(180, "for", "status");
                builder.AddContent(181, SharedLoc["Status"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(182, "\n");
                builder.OpenElement(183, "input");
                // Shows the status reported by the selected device's info, or is empty when no
                // device is selected.
                builder.AddAttribute(184, "value", SelectedDevice?.GetInfo().Status);
                builder.AddAttribute(185, "type", "text");
                builder.AddAttribute(186, "class", "form-control radius-8 exo-600 font-size-14 hover-default");
                builder.AddAttribute(187, "id", "status");
                builder.AddAttribute(188, "readonly");
                builder.CloseElement();
                builder.CloseElement();
            }
            if (InputShown(ShowInputs.N95Mode))
            {
                builder.OpenElement(189, "div");
                builder.AddAttribute(190, "class", "form-group p-1 d-inline-block ml-1");
                builder.AddAttribute(191, "style", "width:auto; min-width: 11rem;");
                builder.OpenElement(192, "div");
                builder.AddAttribute(193, "class", "form-control d-flex radius-8 exo-800 font-size-12");
                builder.OpenElement(194, "span");
                builder.AddAttribute(195, "class", "col align-self-center text-melnelix-black exo-600 font-size-12 align-middle hover-default");
                builder.AddContent(196, Loc["N95 Mode"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(197, "\n");
                builder.OpenElement(198, "input");
                // The checked state comes from N95Mode on each render; a change is forwarded to
                // OnN95Changed.
                builder.AddAttribute(199, "checked", N95Mode);
                builder.AddAttribute(200, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => OnN95Changed.InvokeAsync(e.Value as bool? ?? false)));
                builder.AddAttribute(201, "type", "checkbox");
                builder.AddAttribute(202, "class", "justify-content-end mr-1 radius-16 exo-600hover-default");
                // Disabled whenever N95Enabled is false.
                builder.AddAttribute(203, "disabled", !N95Enabled);
                builder.AddAttribute(204, "id", "n95Mode");
                builder.AddAttribute(205, "style", "width:1.5rem; height:1.5rem");
                builder.AddAttribute(206, "readonly");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            // The Test Details and Edit Note buttons sit at the end of the input row rather than
            // in the header.
            if (ButtonShown(ShowButtons.TestDetails))
            {
                builder.OpenElement(207, "button");
                builder.AddAttribute(208, "class", "btn btn-melnelix-secondary ml-1");
                builder.AddAttribute(209, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnTestDetailsClicked));
                builder.AddAttribute(210, "style", "width:auto; min-width: 8.75rem;");
                builder.AddMarkupContent(211, "<i class=\"fas fa-expand-alt mr-1\"></i> ");
                builder.AddContent(212, Loc["Test Details"].Value);
                builder.CloseElement();
            }
            if (ButtonShown(ShowButtons.EditNote))
            {
                builder.OpenElement(213, "button");
                builder.AddAttribute(214, "class", "btn btn-melnelix-secondary ml-1");
                builder.AddAttribute(215, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnEditNoteClicked));
                builder.AddAttribute(216, "style", "width:auto; min-width: 8.75rem;");
                builder.AddMarkupContent(217, "<i class=\"fas fa-sticky-note mr-1\"></i> ");
                builder.AddContent(218, Loc["Edit Note"].Value);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(219, "\n");

            // Data point area
            builder.OpenElement(220, "div");
            // Data point row. Each enabled value is a LiveDataPoint in an inline-block wrapper
            // with its own min-width, and points render in this fixed code order regardless of
            // flag order.
            builder.AddAttribute(221, "class", "m-2 py-0 form-container");
            if (DataPointShown(ShowDataPoints.AmbientValue))
            {
                builder.OpenElement(222, "div");
                builder.AddAttribute(223, "class", "d-inline-block mr-2 hover-default");
                builder.AddAttribute(224, "style", "width:auto; min-width: 7.5rem;");
                // LiveDataPoint receives its settings by parameter name strings, so these names
                // must match its parameters.
                builder.OpenComponent<LiveDataPoint>(225);
                builder.AddAttribute(226, "Title", Loc["Ambient Value"].Value);
                builder.AddAttribute(227, "UseFullInnerWidth", true);
                // The "0" format rounds to a whole number, so 1234.6 shows as 1235; a null value
                // passes null through.
                builder.AddAttribute(228, "Value", AmbientValue?.ToString("0"));
                builder.CloseComponent();
                builder.CloseElement();
            }
            if (DataPointShown(ShowDataPoints.RespiratorValue))
            {
                builder.OpenElement(229, "div");
                builder.AddAttribute(230, "class", "d-inline-block mr-2 hover-default");
                builder.AddAttribute(231, "style", "width:auto; min-width: 7.5rem;");
                builder.OpenComponent<LiveDataPoint>(232);
                builder.AddAttribute(233, "Title", Loc["Respirator Value"].Value);
                builder.AddAttribute(234, "UseFullInnerWidth", true);
                builder.AddAttribute(235, "Value", RespiratorValue?.ToString("0"));
                builder.CloseComponent();
                builder.CloseElement();
            }
            if (DataPointShown(ShowDataPoints.AmbientRespSample))
            {
                builder.OpenElement(236, "div");
                builder.AddAttribute(237, "class", "d-inline-block mr-2 hover-default");
                builder.AddAttribute(238, "style", "width:auto; min-width: 8.5rem;");
                builder.OpenComponent<LiveDataPoint>(239);
                builder.AddAttribute(240, "Title", Loc["Ambient/Mask Sample"].Value);
                builder.AddAttribute(241, "UseFullInnerWidth", true);
                // Uses the same AmbientValue as the Ambient Value point, so in ValidationCheck
                // mode this is where that reading appears.
                builder.AddAttribute(242, "Value", AmbientValue?.ToString("0"));
                builder.CloseComponent();
                builder.CloseElement();
            }
            if (DataPointShown(ShowDataPoints.ParticleCheck))
            {
                builder.OpenElement(243, "div");
                builder.AddAttribute(244, "class", "d-inline-block mr-2 hover-default");
                builder.AddAttribute(245, "style", "width:auto; min-width: 8.75rem;");
                builder.OpenComponent<LiveDataPoint>(246);
                builder.AddAttribute(247, "Title", Loc["Particle Check"].Value);
                builder.AddAttribute(248, "UseFullInnerWidth", true);
                // ParticleValue and ZeroCheckValue are floats rounded the same way.
                builder.AddAttribute(249, "Value", ParticleValue?.ToString("0"));
                builder.CloseComponent();
                builder.CloseElement();
            }
            if (DataPointShown(ShowDataPoints.MaxFitFactor))
            {
                builder.OpenElement(250, "div");
                builder.AddAttribute(251, "class", "d-inline-block mr-2 hover-default");
                builder.AddAttribute(252, "style", "width:auto; min-width: 9rem;");
                builder.OpenComponent<LiveDataPoint>(253);
                builder.AddAttribute(254, "Title", Loc["Max Fit Factor Check"].Value);
                builder.AddAttribute(255, "UseFullInnerWidth", true);
                // Already-formatted string values are shown as given.
                builder.AddAttribute(256, "Value", MaxFitFactorValue);
                builder.CloseComponent();
                builder.CloseElement();
            }
            if (DataPointShown(ShowDataPoints.ErrorStatus))
            {
                builder.OpenElement(257, "div");
                builder.AddAttribute(258, "class", "d-inline-block mr-2 hover-default");
                builder.AddAttribute(259, "style", "width:auto; min-width: 8rem;");
                builder.OpenComponent<LiveDataPoint>(260);
                builder.AddAttribute(261, "Title", Loc["Error Status"].Value);
                builder.AddAttribute(262, "UseFullInnerWidth", true);
                builder.AddAttribute(263, "Value", ErrorStatusValue);
                builder.CloseComponent();
                builder.CloseElement();
            }
            if (DataPointShown(ShowDataPoints.ZeroCheck))
            {
                builder.OpenElement(264, "div");
                builder.AddAttribute(265, "class", "d-inline-block mr-2 hover-default");
                builder.AddAttribute(266, "style", "width:auto; min-width: 8rem;");
                builder.OpenComponent<LiveDataPoint>(267);
                builder.AddAttribute(268, "Title", Loc["Zero Check"].Value);
                builder.AddAttribute(269, "UseFullInnerWidth", true);
                builder.AddAttribute(270, "Value", ZeroCheckValue?.ToString("0"));
                builder.CloseComponent();
                builder.CloseElement();
            }
            if (DataPointShown(ShowDataPoints.PassValue))
            {
                builder.OpenElement(271, "div");
                builder.AddAttribute(272, "class", "d-inline-block mr-2 hover-default");
                builder.AddAttribute(273, "style", "width:auto; min-width: 7rem;");
                builder.OpenComponent<LiveDataPoint>(274);
                builder.AddAttribute(275, "Title", Loc["Pass Value"].Value);
                builder.AddAttribute(276, "UseFullInnerWidth", true);
                // Passed as the raw float, without the rounding used for the other numeric points.
                builder.AddAttribute(277, "Value", PassThreshold);
                builder.CloseComponent();
                builder.CloseElement();
            }
            if (DataPointShown(ShowDataPoints.Exercise))
            {
                builder.OpenElement(278, "div");
                builder.AddAttribute(279, "class", "d-inline-block mr-2 hover-default");
                builder.AddAttribute(280, "style", "width:auto; min-width: 12.5rem;");
                builder.OpenComponent<LiveDataPoint>(281);
                builder.AddAttribute(282, "Title", SharedLoc["Exercise"].Value);
                builder.AddAttribute(283, "UseFullInnerWidth", true);
                builder.AddAttribute(284, "Value", ExerciseName);
                builder.CloseComponent();
                builder.CloseElement();
            }
            if (DataPointShown(ShowDataPoints.FitFactor))
            {
                builder.OpenElement(285, "div");
                builder.AddAttribute(286, "class", "d-inline-block mr-2 hover-default");
                builder.AddAttribute(287, "style", "width:auto; min-width: 7.5rem; ");
                builder.OpenComponent<LiveDataPoint>(288);
                builder.AddAttribute(289, "Title", SharedLoc["Fit Factor"].Value);
                // FitFactor, ValidationResult and TestResult are the only points given
                // IsTestPassed alongside their value.
                builder.AddAttribute(290, "IsTestPassed", IsTestPassed);
                builder.AddAttribute(291, "UseFullInnerWidth", true);
                // Uses FitFactorString, so the text depends on N95Mode.
                builder.AddAttribute(292, "Value", FitFactorString);
                builder.CloseComponent();
                builder.CloseElement();
            }
            if (DataPointShown(ShowDataPoints.ExerciseTimeRemaining))
            {
                builder.OpenElement(293, "div");
                builder.AddAttribute(294, "class", "d-inline-block mr-2 hover-default");
                builder.AddAttribute(295, "style", "width:auto; min-width: 7.5rem;");
                builder.OpenComponent<LiveDataPoint>(296);
                builder.AddAttribute(297, "Title", Loc["Exercise Time Remaining"].Value);
                builder.AddAttribute(298, "UseFullInnerWidth", true);
                // Shown as minutes:seconds, so 75 seconds appears as 1:15.
                builder.AddAttribute(299, "Value", FormatTime(ExerciseSecondsRemaining));
                builder.CloseComponent();
                builder.CloseElement();
            }
            if (DataPointShown(ShowDataPoints.TestTimeRemaining))
            {
                builder.OpenElement(300, "div");
                builder.AddAttribute(301, "class", "d-inline-block mr-2 hover-default");
                builder.AddAttribute(302, "style", "width:auto; min-width: 7.5rem;");
                builder.OpenComponent<LiveDataPoint>(303);
                builder.AddAttribute(304, "Title", Loc["Test Time Remaining"].Value);
                builder.AddAttribute(305, "UseFullInnerWidth", true);
                builder.AddAttribute(306, "Value", FormatTime(TestSecondsRemaining));
                builder.CloseComponent();
                builder.CloseElement();
            }
            if (DataPointShown(ShowDataPoints.ValidationResult))
            {
                builder.OpenElement(307, "div");
                builder.AddAttribute(308, "class", "d-inline-block mr-2 hover-default");
                builder.AddAttribute(309, "style", "width:auto; min-width: 8rem;");
                builder.OpenComponent<LiveDataPoint>(310);
                builder.AddAttribute(311, "Title", Loc["Validation Check Result"].Value);
                builder.AddAttribute(312, "IsTestPassed", IsTestPassed);
                builder.AddAttribute(313, "UseFullInnerWidth", true);
                builder.AddAttribute(314, "Value", ValidationResult);
                builder.CloseComponent();
                builder.CloseElement();
            }
            // Test Result shows PassString: the localized PASS or FAIL, or no value when
            // IsTestPassed is null.
            if (DataPointShown(ShowDataPoints.TestResult))
            {
                builder.OpenElement(315, "div");
                builder.AddAttribute(316, "class", "d-inline-block mr-2 hover-default");
                builder.AddAttribute(317, "style", "width:auto; min-width: 8rem;");
                builder.OpenComponent<LiveDataPoint>(318);
                builder.AddAttribute(319, "Title", Loc["Test Result"].Value);
                builder.AddAttribute(320, "IsTestPassed", IsTestPassed);
                builder.AddAttribute(321, "UseFullInnerWidth", true);
                builder.AddAttribute(322, "Value", PassString);
                builder.CloseComponent();
                builder.CloseElement();
            }
            // Closes the data point row.
            builder.CloseElement();

            // The message block exists when either the error text or the validation button is
            // enabled, and only when ErrorMessage() returns text. With no error text, the Run
            // Validation Check button is hidden too.
            if (ComponentShown(ShowComponents.ErrorMessage) || ButtonShown(ShowButtons.RunValidationCheck))
            {
                // ErrorMessage() is called again below to fill in the text.
                if (!string.IsNullOrEmpty(ErrorMessage()))
                {
                    builder.OpenElement(323, "div");
                    builder.AddAttribute(324, "class", "container m-2 form-container pt-0 row");
                    // The label and text are skipped when only RunValidationCheck enabled this
                    // block, which then holds just the button.
                    if (ComponentShown(ShowComponents.ErrorMessage))
                    {
                        builder.OpenElement(325, "div");
                        builder.AddAttribute(326, "class", "col-sm-");
                        builder.OpenElement(327, "div");
                        builder.AddAttribute(328, "class", "row");
                        builder.OpenElement(329, "div");
                        builder.AddAttribute(330, "class", "exo-600 font-size-14 hover-default");
                        builder.AddContent(331, Loc["Status Message"].Value);
                        builder.AddContent(332, ":");
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(333, "\n");
                        builder.OpenElement(334, "div");
                        builder.AddAttribute(335, "class", "col-8 mx-2");
                        builder.OpenElement(336, "span");
                        builder.AddAttribute(337, "class", "text-melnelix-fail");
                        // Shown in the fail style; the text is the single highest-priority message
                        // from ErrorMessage().
                        builder.AddContent(338, ErrorMessage());
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    // A device command error gives the button slot to Help, and no validation
                    // button is offered then. Help also needs the DeviceHelp flag.
                    if (ShouldShowDeviceErrorMessage())
                    {
                        if (ButtonShown(ShowButtons.DeviceHelp))
                        {
                            builder.OpenElement(339, "div");
                            builder.AddAttribute(340, "class", "col");
                            builder.OpenElement(341, "button");
                            builder.AddAttribute(342, "class", "btn btn-melnelix-secondary");
                            // OnHelpClicked either calls the parent's override or opens the
                            // built-in help modal.
                            builder.AddAttribute(343, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnHelpClicked));
                            builder.AddContent(344, SharedLoc["Help"].Value);
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                    }
                    else if (ButtonShown(ShowButtons.RunValidationCheck))
                    {
                        // Hidden while a test is running; a null TestInProgress counts as not
                        // running.
                        if (TestInProgress != true)
                        {
                            builder.OpenElement(345, "div");
                            builder.AddAttribute(346, "class", "col");
                            builder.OpenElement(347, "button");
                            builder.AddAttribute(348, "class", "btn btn-melnelix-secondary");
                            // The parent's handler is bound directly, and no card state changes
                            // here.
                            builder.AddAttribute(349, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRunValidationCheckClicked));
                            builder.AddContent(350, Loc["Run Validation Check"].Value);
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                    }
                    builder.CloseElement();
                }
            }
            // The warning block does not depend on the error block, so both can show at once.
            if (ComponentShown(ShowComponents.WarningMessage) && !string.IsNullOrEmpty(WarnMessage()))
            {
                builder.OpenElement(351, "div");
                builder.AddAttribute(352, "class", "container m-2 form-container pt-0 row");
                builder.OpenElement(353, "div");
                builder.AddAttribute(354, "class", "col-sm-");
                builder.OpenElement(355, "div");
                builder.AddAttribute(356, "class", "row");
                builder.OpenElement(357, "div");
                builder.AddAttribute(358, "class", "exo-600 font-size-14 hover-default");
                builder.AddContent(359, Loc["Warning Message"].Value);
                builder.AddContent(360, ":");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(361, "\n");
                builder.OpenElement(362, "div");
                builder.AddAttribute(363, "class", "col-8 mx-2");
                builder.OpenElement(364, "span");
                // text-melnelix-warn is defined in CardStyles as orange.
                builder.AddAttribute(365, "class", "text-melnelix-warn");
                builder.AddContent(366, WarnMessage());
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            // Closes the outer card div opened at the start.
            builder.CloseElement();
            builder.AddMarkupContent(367, "\n\n");
            // The style block follows the card as a sibling, so each rendered card carries its own
            // copy.
            builder.AddMarkupContent(368, CardStyles);
        }
    }
}
