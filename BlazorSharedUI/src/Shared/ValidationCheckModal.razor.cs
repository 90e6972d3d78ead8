/*
 * Shows one validation check record for a device in a read-only modal: the device serial number,
 * the check time in local time, the N95 flag, four measured values and a pass or fail badge.
 * BuildRenderTree reads everything from the ValidationCheck and Device parameters, passing
 * labelled values to ReadonlyInputText components. The close button in the header cancels the
 * cascaded modal instance, so no result data is returned. ValidationCheck is read without null
 * checks and must be supplied, while Device may be null.
 */
using System.Threading.Tasks;
using Api.Client;
using Api.Client.Factories;
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Serilog;

namespace BlazorSharedUI.Shared
{
    [Authorize]
    public class ValidationCheckModal : ComponentBase
    {
        /// <summary>
        /// One static logger is shared by all instances and tagged with this type as its source
        /// context.
        /// </summary>
        static readonly ILogger logger =
            Log.ForContext<ValidationCheckModal>();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container-fluid");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row flex no-wrap justify-content-between");
            builder.OpenElement(4, "h2");
            builder.AddAttribute(5, "class", "text-header");
            builder.AddContent(6, SharedLoc["Validation Check"].Value);
            builder.CloseElement();
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "row");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "col-11 d-flex justify-content-end");
            builder.OpenElement(12, "button");
            builder.AddAttribute(13, "type", "button");
            builder.AddAttribute(14, "class", "close");
            builder.AddAttribute(15, "aria-label", "Close");
            // Closing from the header cancels the modal, so the caller sees a cancelled result.
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddMarkupContent(17, "<i class=\"icofont-close-line\"></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "my-3 ml-2 mr-4");

            builder.OpenComponent<ReadonlyInputText>(21);
            builder.AddAttribute(22, "Label", SharedLoc["Device Serial No."].Value);
            // The null-conditional access leaves the serial number field empty when no device is
            // passed.
            builder.AddAttribute(23, "Value", Device?.SerialNumber);
            builder.CloseComponent();

            builder.OpenComponent<ReadonlyInputText>(25);
            builder.AddAttribute(26, "Label", SharedLoc["Date"].Value);
            // CheckDate is converted to the local time of the machine running the component and
            // formatted month first, with a 12-hour clock and an AM/PM designator taken from the
            // current culture.
            builder.AddAttribute(27, "Value", ValidationCheck.CheckDate.ToLocalTime().ToString("MM/dd/yyyy hh:mm tt"));
            builder.CloseComponent();

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "form-group");
            builder.OpenElement(31, "label");
            builder.AddAttribute(32, "class", "text-label");
            builder.AddAttribute(33, "for", "n95");
            builder.AddContent(34, SharedLoc["N95"].Value);
            builder.CloseElement();
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "d-flex justify-content-start pl-4 pb-2");
            // The checkbox is static disabled markup, checked only when N95Compliant is true; it
            // is not bound, so the user cannot change it and nothing is written back.
            if (ValidationCheck.N95Compliant)
            {
                builder.AddMarkupContent(38, "<input class=\"form-check-input\" type=\"checkbox\" value disabled checked>");
            }
            else
            {
                builder.AddMarkupContent(39, "<input class=\"form-check-input\" type=\"checkbox\" value disabled>");
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "row");
            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "col");
            builder.OpenComponent<ReadonlyInputText>(45);
            builder.AddAttribute(46, "Label", SharedLoc["Particle"].Value);
            // Numeric values are turned into strings with the current culture's formatting before
            // they reach the read-only fields.
            builder.AddAttribute(47, "Value", ValidationCheck.ParticleCount.ToString());
            builder.CloseComponent();
            builder.OpenComponent<ReadonlyInputText>(49);
            builder.AddAttribute(50, "Label", SharedLoc["Max Fit Factor"].Value);
            builder.AddAttribute(51, "Value", ValidationCheck.MaximumFitFactor.ToString());
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "col");
            builder.OpenComponent<ReadonlyInputText>(55);
            builder.AddAttribute(56, "Label", SharedLoc["Ambient"].Value);
            builder.AddAttribute(57, "Value", ValidationCheck.Ambient.ToString());
            builder.CloseComponent();
            builder.OpenComponent<ReadonlyInputText>(59);
            builder.AddAttribute(60, "Label", SharedLoc["Sample"].Value);
            builder.AddAttribute(61, "Value", ValidationCheck.Sample.ToString());
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(63, "div");
            builder.AddAttribute(64, "class", "form-group");
            builder.OpenElement(65, "label");
            builder.AddAttribute(66, "class", "text-label");
            builder.AddAttribute(67, "for", "result");
            builder.AddContent(68, SharedLoc["Result"].Value);
            builder.CloseElement();
            // The badge class and the localized PASS or FAIL text both follow
            // ValidationCheck.Pass.
            if (ValidationCheck.Pass)
            {
                builder.OpenElement(69, "div");
                builder.AddAttribute(70, "class", "badge-green text-center");
                builder.OpenElement(71, "span");
                builder.AddAttribute(72, "class", "exo-500");
                builder.AddContent(73, SharedLoc["PASS"].Value);
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(74, "div");
                builder.AddAttribute(75, "class", "badge-red text-center");
                builder.OpenElement(76, "span");
                builder.AddAttribute(77, "class", "exo-500");
                builder.AddContent(78, SharedLoc["FAIL"].Value);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(79, "<style></style>");
        }

        /// <summary>
        /// Each access calls ClientFactory.GetClient() again; the client is not cached in this
        /// component.
        /// </summary>
        protected IClient ApiClient => ClientFactory.GetClient();

        /// <summary>
        /// Cascaded by the modal container; Cancel depends on it, so the component has to be opened
        /// through the modal service.
        /// </summary>
        [CascadingParameter] BlazoredModalInstance BlazoredModal { get; set; }

        /// <summary>
        /// The cascaded modal service lets this component open further modals.
        /// </summary>
        [CascadingParameter] public IModalService Modal { get; set; }

        /// <summary>
        /// Must be set by the caller, because the render reads its date, flags and counts directly.
        /// </summary>
        [Parameter] public ValidationCheckModel ValidationCheck { get; set; }
        [Parameter] public ManageDeviceModel Device { get; set; }

        /// <summary>
        /// Cancel ends the modal with a cancelled result.
        /// </summary>
        async Task Cancel() => await BlazoredModal.CancelAsync();
        [Inject] IAppState AppState { get; set; }
        /// <summary>
        /// Labels come from the shared resource set, not from resources specific to this component.
        /// </summary>
        [Inject] IStringLocalizer<SharedResource> SharedLoc { get; set; }
        [Inject] IJSRuntime JSRuntime { get; set; }
        [Inject] BaseClientFactory ClientFactory { get; set; }
    }
}
