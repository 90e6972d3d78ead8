/*
 * Renders a card with a table of devices from TableData, one row per device showing serial number,
 * model, firmware, a localized connection label and status, followed by action buttons. The row
 * buttons use NavigationManager to open a new-test page for the device or the realtime page. A
 * per-row dropdown either opens a sync modal through the cascaded modal service or navigates to
 * validation history. The dropdown is driven by one field holding the serial number of the row
 * whose menu is open: the ellipsis button sets it and leaving the menu clears it. On
 * initialization a JavaScript call fills isNavigationSerialExists, which picks the message shown
 * under the table.
 */
using RenneRix;
using BlazorSharedUI.Shared;
using BlazorSharedUI;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Blazored.Modal;
using Blazored.Modal.Services;

namespace BlazorSharedUI.Components
{
    [Authorize]
    public class ConnectedDevicesTable : ComponentBase
    {
        [Inject] IStringLocalizer<SharedResource> SharedLoc { get; set; }
        [Inject] IAppState AppState { get; set; }
        [Inject] IStringLocalizer<ConnectedDevicesTable> Loc { get; set; }
        [Inject] NavigationManager Nav { get; set; }
        /// <summary>
        /// Must be non-null, because both the row loop and the Count check below dereference it
        /// without a guard.
        /// </summary>
        [Parameter] public List<Device> TableData { get; set; }
        /// <summary>
        /// Besides receiving the cascaded value, this is assigned by CallInterop during
        /// initialization, so after that call completes it holds the JavaScript result.
        /// </summary>
        [CascadingParameter] public bool isNavigationSerialExists { get; set; }
        [CascadingParameter] public IModalService Modal { get; set; } = default!;
        /// <summary>
        /// Serial number of the row whose action dropdown is open; null means no dropdown is shown.
        /// </summary>
        private string showSyncButtonId;

        /// <summary>
        /// Sequence numbers are constants tied to each call site, so every pass of the row loop
        /// reuses 31 to 87; with no keys set, the renderer matches rows to the previous render by
        /// position.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "w-100 card radius-8 shadow");
            builder.AddAttribute(2, "style", "min-height: 10rem;");

            builder.OpenElement(3, "table");
            builder.AddAttribute(4, "id", "datatable");
            builder.AddAttribute(5, "class", "table radius-8");
            builder.AddAttribute(6, "style", "width:100%");

            builder.OpenElement(7, "thead");
            builder.AddAttribute(8, "class", "bg-gray-light");
            builder.OpenElement(9, "tr");

            builder.OpenElement(10, "th");
            builder.AddAttribute(11, "class", "exo-600");
            builder.AddContent(12, SharedLoc["Device"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(13, " ");

            builder.OpenElement(14, "th");
            builder.AddAttribute(15, "class", "exo-600");
            builder.AddContent(16, Loc["Firmware"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(17, " ");

            builder.OpenElement(18, "th");
            builder.AddAttribute(19, "class", "exo-600");
            builder.AddContent(20, Loc["Connection"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(21, " ");

            builder.OpenElement(22, "th");
            builder.AddAttribute(23, "class", "exo-600");
            builder.AddContent(24, SharedLoc["Status"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(25, " ");

            builder.OpenElement(26, "th");
            builder.AddAttribute(27, "class", "exo-600");
            builder.AddContent(28, SharedLoc["Actions"].Value);
            builder.CloseElement();

            builder.CloseElement(); // tr
            builder.CloseElement(); // thead
            builder.AddMarkupContent(29, " ");

            builder.OpenElement(30, "tbody");
            // An empty list renders only the header row; the message below then decides what text
            // appears.
            foreach (var device in TableData)
            {
                // GetInfo is called once per row, and the result is captured by the lambdas below,
                // so each button works with this row's values.
                var info = device.GetInfo();
                var model = info.Model;

                builder.OpenElement(31, "tr");

                builder.OpenElement(32, "td");
                builder.OpenElement(33, "p");
                builder.AddAttribute(34, "class", "exo-600");
                builder.AddContent(35, info.SerialNumber);
                builder.CloseElement();
                builder.AddMarkupContent(36, " ");
                builder.OpenElement(37, "p");
                builder.AddAttribute(38, "class", "exo-400 my-n3");
                builder.AddContent(39, model);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(40, " ");

                builder.OpenElement(41, "td");
                builder.AddContent(42, info.FirmwareVersion);
                builder.CloseElement();
                builder.AddMarkupContent(43, " ");

                builder.OpenElement(44, "td");
                builder.AddContent(45, GetConnectionLabel(info));
                builder.CloseElement();
                builder.AddMarkupContent(46, " ");

                builder.OpenElement(47, "td");
                builder.OpenElement(48, "p");
                builder.AddAttribute(49, "class", "exo-600");
                builder.AddContent(50, info.Status);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(51, " ");

                builder.OpenElement(52, "td");

                builder.OpenElement(53, "button");
                builder.AddAttribute(54, "class", "exo-600 btn btn-grey");
                // The foreach variable is a fresh variable on each iteration, so each row's lambda
                // navigates for its own device.
                builder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenNewTest(device)));
                builder.AddContent(56, Loc["NewTest"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(57, " ");

                builder.OpenElement(58, "button");
                builder.AddAttribute(59, "class", "exo-600 btn btn-yellow");
                // OpenRealtime takes no device, so every row's button goes to the same page.
                builder.AddAttribute(60, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenRealtime()));
                builder.AddContent(61, SharedLoc["RealTime"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(62, " ");

                builder.OpenElement(63, "button");
                // Event callbacks created with this component as receiver re-render it after
                // running, so setting the serial here makes the dropdown appear under this row.
                builder.AddAttribute(64, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => showSyncButtonClicked(info.SerialNumber)));
                builder.AddAttribute(65, "class", "exo-700 btn ml-3");
                builder.AddMarkupContent(66, "<i class=\"fas fa-ellipsis-v hover-pointer\"></i>");
                builder.CloseElement();

                // The match is by serial number, so rows that share a serial number open their
                // menus together.
                if (showSyncButtonId == info.SerialNumber)
                {
                    builder.OpenElement(67, "div");
                    builder.AddAttribute(68, "class", "dropdown-menu dropdown-menu-right");
                    // Clearing the field on mouse leave closes the menu on the re-render that
                    // follows the callback.
                    builder.AddAttribute(69, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, HideSyncButton));
                    builder.AddAttribute(70, "style", "display:block;top: auto");

                    builder.OpenElement(71, "label");
                    builder.AddAttribute(72, "class", "dropdown-item");
                    builder.AddMarkupContent(73, "<i class=\"fa fa-cloud-download-alt\"></i> ");
                    builder.OpenElement(74, "input");
                    builder.AddAttribute(75, "type", "button");
                    builder.AddAttribute(76, "class", "exo-600 btn btn-gre");
                    builder.AddAttribute(77, "value", Loc["SyncData"].Value);
                    builder.AddAttribute(78, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowSyncDataModal1(device)));
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(79, " ");

                    builder.OpenElement(80, "label");
                    builder.AddAttribute(81, "class", "dropdown-item");
                    builder.AddMarkupContent(82, "<i class=\"fa fa-check-square\"></i> ");
                    builder.OpenElement(83, "input");
                    builder.AddAttribute(84, "type", "button");
                    builder.AddAttribute(85, "class", "exo-600 btn");
                    builder.AddAttribute(86, "value", Loc["Validation Checks"].Value);
                    builder.AddAttribute(87, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenValCheckHistory(device)));
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement(); // dropdown
                }

                builder.CloseElement(); // td
                builder.CloseElement(); // tr
            }
            builder.CloseElement(); // tbody
            builder.CloseElement(); // table

            // When true, "Connect a device" appears only if the list has no rows. When false,
            // "Cannot connect device" appears even if rows were rendered above.
            if (isNavigationSerialExists)
            {
                if (TableData.Count == 0)
                {
                    builder.OpenElement(88, "div");
                    builder.AddAttribute(89, "class", "m-5");
                    builder.OpenElement(90, "p");
                    builder.AddAttribute(91, "class", "exo-400 text-melnelixt-black text-center");
                    builder.AddContent(92, Loc["Connect a device"].Value);
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            else
            {
                builder.OpenElement(93, "div");
                builder.AddAttribute(94, "class", "m-5");
                builder.OpenElement(95, "p");
                builder.AddAttribute(96, "class", "exo-400 text-melnelixt-black text-center");
                builder.AddContent(97, Loc["Cannot connect device"].Value);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement(); // card
            builder.AddMarkupContent(98, "\r\n\r\n");
            // The style block is emitted after the card on every render, alongside the table
            // markup.
            builder.AddMarkupContent(99,
                "<style>\r\n" +
                "    .btn-grey {\r\n        border-radius: 8px;\r\n        background-color: #E8E8E8;\r\n    }\r\n\r\n" +
                "    .btn-yellow {\r\n        border-radius: 8px;\r\n        background-color: #FAC032;\r\n    }\r\n\r\n" +
                "    .btn-icon {\r\n        color: #52575C;\r\n        background-color: transparent;\r\n        border-color: transparent;\r\n    }\r\n" +
                "</style>");
        }

        /// <summary>
        /// Blazor renders once when this awaited call yields and again when it completes, so the
        /// first render still uses the cascaded flag.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await CallInterop();
        }

        private void HideSyncButton()
        {
            showSyncButtonId = null;
        }


        private void showSyncButtonClicked(string id)
        {
            showSyncButtonId = id;
        }
        private async Task CallInterop()
        {
            // Calls a global JavaScript function named "isNavigator" through the runtime held by
            // AppState and expects a boolean back.
            isNavigationSerialExists = await AppState.jsRuntime.InvokeAsync<bool>("isNavigator");
        }
        protected void OpenNewTest(Device d)
        {
            // The path uses the device id, e.g. deviceId 5 gives "/newfittest/5"; passing false
            // keeps client-side navigation without a full page load.
            Nav.NavigateTo($"/newfittest/{d.deviceId}", false);
        }

        protected void OpenRealtime()
        {
            Nav.NavigateTo($"/realtime", false);
        }

        protected void OpenValCheckHistory(Device d)
        {
            // Unlike OpenNewTest, this path carries the serial number rather than the device id.
            Nav.NavigateTo($"/validationHistory/{d.GetInfo().SerialNumber}", false);
        }

        protected string GetConnectionLabel(DeviceInfo device)
        {
            // The enum member name of ConnectionType is used as the resource key, so each
            // connection type needs a matching entry in the shared resource; with the default
            // localizer a missing entry yields the key itself.
            return SharedLoc[device.ConnectionType.ToString()].Value;
        }

        protected async Task ShowSyncDataModal1(Device device)
        {
            // Devices that fail IsSupportedWriteDB get an informational modal instead of the sync
            // dialog.
            if (device.IsSupportedWriteDB())
            {
                var info = device.GetInfo();
                var parameters = new ModalParameters();
                parameters.Add("deviceName", info.Model);
                parameters.Add("deviceSerialNo", info.SerialNumber);
                // With no close button and background clicks disabled, the sync modal can only be
                // dismissed by its own content.
                var modalOptions = new ModalOptions()
                {
                    HideCloseButton = true,
                    DisableBackgroundCancel = true,
                    Position = ModalPosition.Middle
                };

                var syncDataModal = Modal.Show<SyncDataToDeviceModal>(string.Empty, parameters, modalOptions);

                // Awaiting Result keeps this click handler pending until the modal closes.
                var result = await syncDataModal.Result;
            }
                
            else
            {
                await this.ShowSyncDataNotSupported();
            }
                
        }

        protected async Task ShowSyncDataNotSupported()
        {
            // Two line breaks are appended to the localized text before it is passed to the modal
            // as Body.
            var body = Loc["Sync Data Not Supported"].Value + "<br/><br/>";
            var parameters = new ModalParameters();
            parameters.Add("Title", SharedLoc["Feature Not Supported"].Value);
            parameters.Add("Body", body);
            parameters.Add("CloseButtonText", SharedLoc["Okay"].Value);
            // DisableBackgroundCancel is left at its default here, unlike the sync modal, so this
            // dialog is not locked in the same way.
            var modalOptions = new ModalOptions()
            {
                HideCloseButton = true,
                Position = ModalPosition.Middle
            };

            var infoModal = Modal.Show<InfoModal>(string.Empty, parameters, modalOptions);

            var result = await infoModal.Result;
        }
    }
}
