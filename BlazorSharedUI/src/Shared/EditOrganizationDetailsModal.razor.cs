/*
 * Renders a modal form for a person's details and sends the edits to the API client. The form is
 * built by hand with RenderTreeBuilder calls, and its text inputs bind two-way to the component's
 * properties through AddTextField. OnParametersSet copies the incoming person into those
 * properties. Save then calls update when a person parameter was supplied and create otherwise,
 * and closes the modal with an Ok(true) result only when that call reports success. Cancel
 * dismisses the modal through the cascaded modal instance.
 */
#nullable disable
using System;
using System.Globalization;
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
using Serilog;

namespace BlazorSharedUI.Shared
{
    [Authorize]
    public class EditOrganizationDetailsModal : ComponentBase
    {
        /// <summary>
        /// One logger is shared by every instance, and ForContext tags each entry with this
        /// component's type, so errors from UpdatePerson and CreatePerson can be filtered by
        /// source.
        /// </summary>
        private static readonly ILogger logger = Log.ForContext<EditOrganizationDetailsModal>();

        #region Services
        [Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; }
        [Inject] private BaseClientFactory ClientFactory { get; set; }
        [Inject] private IAppState? AppState { get; set; }
        [Inject] private IStringLocalizer<EditOrganizationDetailsModal> Loc { get; set; }
        /// <summary>
        /// The factory is asked for a client on every access, so each API call goes through
        /// GetClient again.
        /// </summary>
        protected IClient ApiClient { get { return ClientFactory.GetClient(); } }
        #endregion

        #region Parameters
        /// <summary>
        /// Supplied by the Blazored modal host that displays this component, and used by Cancel and
        /// Save to end the modal; outside a modal host nothing cascades and it stays null.
        /// </summary>
        [CascadingParameter] BlazoredModalInstance BlazoredModal { get; set; } = null!;
        /// <summary>
        /// When this is null, Save creates a new person instead of updating one, and
        /// OnParametersSet leaves the form fields as they are.
        /// </summary>
        [Parameter] public ManagePersonModel person { get; set; }
        #endregion

        #region Private Properties
        /// <summary>
        /// These start as empty strings so the bound value attributes have a value before any
        /// person is loaded.
        /// </summary>
        protected string firstName { get; set; } = "";
        protected string lastName { get; set; } = "";
        protected string company { get; set; } = "";
        protected string employeeId { get; set; } = "";
        protected string location { get; set; } = "";
        protected string membership { get; set; } = "";
        protected string language { get; set; } = "";
        protected string maxTeamLogins { get; set; } = "";
        protected string maxOrganizations { get; set; } = "";
        protected string maxSimultaneousDevices { get; set; } = "";
        protected string apiAccess { get; set; } = "";
        protected string reportCustomization { get; set; } = "";
        protected DateTime lastTestDate { get; set; } = DateTime.Today;
        protected DateTime nextDueDate { get; set; } = DateTime.Today;
        protected string departmentId { get; set; } = "";
        protected bool medicalClearance { get; set; }
        protected bool glasses { get; set; }
        protected bool formHasErrors;
        #endregion

        #region Layout
        private const string LabelClass = "text-melnelix-black exo-600 font-size-16";

        private const string SwitchStyles = @"<style>
    .switch {
        position: relative;
        display: inline-block;
        width: 36px;
        height: 20px;
    }

        .switch input {
            opacity: 0;
            width: 0;
            height: 0;
        }

    .slider {
        position: absolute;
        cursor: pointer;
        top: 0;
        left: 0;
        right: 0;
        bottom: 0;
        background-color: #ccc;
        -webkit-transition: .4s;
        transition: .4s;
    }

        .slider:before {
            position: absolute;
            content: """";
            height: 16px;
            width: 16px;
            left: 2px;
            top: 2px;
            background-color: white;
            -webkit-transition: .4s;
            transition: .4s;
        }

    input:checked + .slider {
        background-color: #2196F3;
    }

    input:focus + .slider {
        box-shadow: 0 0 1px #2196F3;
    }

    input:checked + .slider:before {
        -webkit-transform: translateX(16px);
        -ms-transform: translateX(16px);
        transform: translateX(16px);
    }

    /* Rounded sliders */
    .slider.round {
        border-radius: 34px;
    }

        .slider.round:before {
            border-radius: 50%;
        }
</style>";

        /// <summary>
        /// Sequence numbers are fixed constants because the renderer's diff matches frames by
        /// source position. Each AddTextField call gets its own outer number and opens a region, so
        /// the field's inner numbering can restart at 0 without clashing. The nesting is container,
        /// card, padded section (title row, then form), and after the padded section closes, the
        /// button row, still inside the card. A spacer inside the container and the style block
        /// after it come last.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container-fluid");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "bg-white radius-8 w-100 shadow");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "p-3");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "row");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "exo-700 font-size-20 mb-1");
            builder.AddContent(10, Loc["Edit Organization Details"]);
            builder.CloseElement();
            builder.CloseElement();

            // The Save and Cancel buttons are placed after this form closes, so clicking them only
            // runs their onclick handlers and never submits the form.
            builder.OpenElement(11, "form");
            AddTextField(builder, 12, "firstName", SharedLoc["Name"], firstName, value => firstName = value);
            AddTextField(builder, 13, "location", SharedLoc["Location"], location, value => location = value);
            AddTextField(builder, 14, "membership", SharedLoc["Membership"], membership, value => membership = value);
            AddTextField(builder, 15, "employeeId", SharedLoc["Employee Records"], employeeId, value => employeeId = value);
            AddTextField(builder, 16, "language", SharedLoc["Language"], language, value => language = value);
            AddTextField(builder, 17, "maxTeamLogins", SharedLoc["Max Team Logins"], maxTeamLogins, value => maxTeamLogins = value);
            AddTextField(builder, 18, "maxOrganizations", SharedLoc["Max Organizations"], maxOrganizations, value => maxOrganizations = value);
            AddTextField(builder, 19, "maxSimultaneousDevices", SharedLoc["Max Simultaneous Devices"], maxSimultaneousDevices, value => maxSimultaneousDevices = value);
            AddTextField(builder, 20, "apiAccess", SharedLoc["3rd Party API Access"], apiAccess, value => apiAccess = value);
            AddTextField(builder, 21, "reportCustomization", Loc["Fit Test Report Customization"], reportCustomization, value => reportCustomization = value);

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "form-group");
            builder.OpenElement(24, "label");
            builder.AddAttribute(25, "class", LabelClass);
            builder.AddAttribute(26, "for", "employeeId");
            builder.AddContent(27, SharedLoc["Notes"]);
            builder.CloseElement();
            // The notes textarea is static markup with no binding, so nothing typed into it
            // reaches a field or the API call.
            builder.AddMarkupContent(28, "<textarea rows=\"5\" class=\"form-control radius-8\" id=\"notes\"></textarea>");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "d-flex justify-content-end");
            builder.OpenElement(31, "button");
            // The callback is created with this component as its receiver, so the component
            // re-renders after Cancel's task completes.
            builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(33, "class", "exo-700 btn btn-melnelix-default");
            builder.AddContent(34, SharedLoc["Cancel"]);
            builder.CloseElement();
            builder.OpenElement(35, "button");
            builder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            builder.AddAttribute(37, "class", "exo-700 btn btn-melnelix-primary ml-3");
            builder.AddContent(38, SharedLoc["Save"]);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            builder.AddMarkupContent(39, "<div class=\"my-2\" style=\"min-height:2rem\"></div>");
            builder.CloseElement();

            builder.AddMarkupContent(40, SwitchStyles);
        }

        private void AddTextField(RenderTreeBuilder builder, int sequence, string id, string label, string value, Action<string> setValue)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");
            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "class", LabelClass);
            builder.AddAttribute(4, "for", id);
            builder.AddContent(5, label);
            builder.CloseElement();
            builder.OpenElement(6, "input");
            builder.AddAttribute(7, "type", "text");
            builder.AddAttribute(8, "class", "form-control radius-8");
            builder.AddAttribute(9, "id", id);
            builder.AddAttribute(10, "value", BindConverter.FormatValue(value, (CultureInfo)null));
            builder.AddAttribute(11, "onchange", EventCallback.Factory.CreateBinder(this, setValue, value, (CultureInfo)null));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }
        #endregion

        #region Lifecycle Events
        /// <summary>
        /// This runs again whenever the parent sets parameters. Each time, it copies the person's
        /// values over the current first name, last name, company, id number and dates. Fields such
        /// as location and membership are not touched here.
        /// </summary>
        protected override void OnParametersSet()
        {
            if (person != null)
            {
                firstName = person.FirstName;
                lastName = person.LastName;
                company = person.Company;
                employeeId = person.IdNumber;
                lastTestDate = person.LastTest;
                nextDueDate = person.NextDue;
            }
        }
        #endregion

        #region Events
        private async Task Cancel()
        {
            await BlazoredModal.CancelAsync();
        }

        /// <summary>
        /// Validation runs first, and the outcome decides whether the modal closes. For example,
        /// with a person supplied and UpdatePerson returning true, the modal closes with Ok(true).
        /// If the API call fails, the method returns false, the modal stays open, and the user can
        /// press Save again.
        /// </summary>
        private async Task Save()
        {
            formHasErrors = false;
            if (ValidateDetails())
            {
                bool result = false;
                if (person != null)
                {
                    result = await UpdatePerson();
                }
                else
                {
                    result = await CreatePerson();
                }

                if (result)
                {
                    await BlazoredModal.CloseAsync(ModalResult.Ok<bool>(true));
                }
            }
            formHasErrors = true;
        }
        #endregion

        #region Business Logic

        private bool ValidateDetails()
        {
            return true;
        }
        
        /// <summary>
        /// Only first name, last name, company, medical clearance and id number are sent, plus the
        /// existing Id. The ?? 0 fallback applies when person is null, although Save only calls
        /// this when person is set. Any exception is logged to Serilog and the console and turned
        /// into false, which keeps the modal open.
        /// </summary>
        private async Task<bool> UpdatePerson()
        {
            var result = false;
            try
            {
                await ApiClient.Person_UpdateAsync(new ManagePersonModel { FirstName = firstName, LastName = lastName, Company = company, MedicalClearance = medicalClearance, IdNumber = employeeId, Id = person?.Id ?? 0});
                result = true;
            }
            catch (Exception e)
            {
                logger.Error(e, e.Message);
                Console.WriteLine(e.Message);
            }
            return result;
        }

        /// <summary>
        /// Sends the same five fields as UpdatePerson but sets no Id, so the model keeps its
        /// default Id. Failures are logged and reported as false in the same way.
        /// </summary>
        private async Task<bool> CreatePerson()
        {
            var result = false;
            try
            {
                await ApiClient.Person_CreateAsync(new ManagePersonModel { FirstName = firstName, LastName = lastName, Company = company, MedicalClearance = medicalClearance, IdNumber = employeeId });
                result = true;
            }
            catch (Exception e)
            {
                logger.Error(e, e.Message);
                Console.WriteLine(e.Message);
            }
            return result;
        }

        #endregion
    }
}
