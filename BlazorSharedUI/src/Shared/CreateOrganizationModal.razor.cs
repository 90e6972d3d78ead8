/*
 * Renders a Blazored modal that has two modes, picked by whether an existing organization was
 * passed in: a create form bound to Model, or an edit form of plain inputs. BuildRenderTree picks
 * the form and then appends the shared switch CSS. Each form is assembled from small helpers that
 * each open their own render region. Both forms end in the same Cancel and Save buttons. Save
 * copies the name into OrgName through CreateInvite, then closes the modal and hands Model back to
 * the caller as the Ok result.
 */
using Api.Client;
using Api.Client.Factories;
using RenneRix;
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Serilog;
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using System.Web;
using System.Dynamic;
using Microsoft.AspNetCore.Authorization;

namespace BlazorSharedUI.Shared
{
    [Authorize]
    public class CreateOrganizationModal : ComponentBase
    {
        private static readonly ILogger logger = Log.ForContext<CreateOrganizationModal>();

        /// <summary>
        /// CSS classes shared by every field label in both forms.
        /// </summary>
        private const string LabelClass = "text-melnelix-black exo-600 font-size-16";

        /// <summary>
        /// Styles for the toggle used by AddInviteSwitch. The track is 36px wide and the knob is
        /// 16px, inset 2px. When checked, the knob moves 16px, so 2 + 16 + 16 = 34, which leaves
        /// the same 2px gap on the right edge.
        /// </summary>
        private const string SwitchStyle = "<style>\r\n    .switch {\r\n        position: relative;\r\n        display: inline-block;\r\n        width: 36px;\r\n        height: 20px;\r\n    }\r\n\r\n        .switch input {\r\n            opacity: 0;\r\n            width: 0;\r\n            height: 0;\r\n        }\r\n\r\n    .slider {\r\n        position: absolute;\r\n        cursor: pointer;\r\n        top: 0;\r\n        left: 0;\r\n        right: 0;\r\n        bottom: 0;\r\n        background-color: #ccc;\r\n        -webkit-transition: .4s;\r\n        transition: .4s;\r\n    }\r\n\r\n        .slider:before {\r\n            position: absolute;\r\n            content: \"\";\r\n            height: 16px;\r\n            width: 16px;\r\n            left: 2px;\r\n            top: 2px;\r\n            background-color: white;\r\n            -webkit-transition: .4s;\r\n            transition: .4s;\r\n        }\r\n\r\n    input:checked + .slider {\r\n        background-color: #2196F3;\r\n    }\r\n\r\n    input:focus + .slider {\r\n        box-shadow: 0 0 1px #2196F3;\r\n    }\r\n\r\n    input:checked + .slider:before {\r\n        -webkit-transform: translateX(16px);\r\n        -ms-transform: translateX(16px);\r\n        transform: translateX(16px);\r\n    }\r\n\r\n    /* Rounded sliders */\r\n    .slider.round {\r\n        border-radius: 34px;\r\n    }\r\n\r\n        .slider.round:before {\r\n            border-radius: 50%;\r\n        }\r\n</style>";

        [Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; }
        [Inject] private BaseClientFactory ClientFactory { get; set; }

        /// <summary>
        /// Expression-bodied, so GetClient is called again on every access rather than cached.
        /// </summary>
        protected IClient ApiClient => ClientFactory.GetClient();

        [Inject] private IAppState AppState { get; set; }
        [Inject] private IStringLocalizer<CreateOrganizationModal> Loc { get; set; }

        /// <summary>
        /// Supplied by the Blazored modal host. If the component is rendered outside a modal this
        /// stays null, and Cancel and Save then throw NullReferenceException.
        /// </summary>
        [CascadingParameter]
        private BlazoredModalInstance BlazoredModal { get; set; }

        [Parameter] public ManagePersonModel person { get; set; }

        /// <summary>
        /// Null selects the create form; any non-null value selects the edit form.
        /// </summary>
        [Parameter]
        public ManageOrganization organization { get; set; }

        /// <summary>
        /// Defaults to a fresh instance so the bound create fields have a target even when the
        /// parent passes none. An explicit null from the parent would make BuildCreateForm throw
        /// when it reads Model.Name.
        /// </summary>
        [Parameter]
        public OrganizationCreateModel Model { get; set; } = new OrganizationCreateModel();

        [Parameter]
        public InviteLinkCreateModel InviteModel { get; set; } = new InviteLinkCreateModel();

        /// <summary>
        /// Written by CreateInvite and Create from Model.Name; not read anywhere in this class.
        /// </summary>
        private string OrgName;

        protected bool formHasErrors;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container-fluid");
            // The two branches use different sequence numbers, 2 and 3. Because of this, switching
            // between modes is diffed as removing one region and inserting the other, rather than
            // patching one form into the other.
            if (organization == null)
            {
                BuildCreateForm(builder, 2);
            }
            else
            {
                BuildEditForm(builder, 3);
            }
            builder.CloseElement();
            builder.AddMarkupContent(4, "\r\n");
            builder.AddMarkupContent(5, SwitchStyle);
        }

        /// <summary>
        /// The helpers each get their own sequence (11–15), and each opens a region, so their
        /// internal numbering restarts at 0 without clashing with the numbers used here.
        /// </summary>
        private void BuildCreateForm(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "h2");
            builder.AddAttribute(1, "class");
            builder.AddContent(2, SharedLoc["Create Organization"].Value);
            builder.CloseElement();
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "ml-1 mr-2");
            builder.OpenElement(5, "span");
            builder.AddAttribute(6, "class");
            builder.AddContent(7, Loc["Enter org and admin"].Value);
            builder.CloseElement();
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "mt-2 ml-2 mr-2");
            builder.OpenElement(10, "form");
            // The setter lambdas write straight into Model. Each change event therefore updates
            // the object that Save later returns.
            AddBoundTextField(builder, 11, Loc["Organization Name"], "OrgName", Model.Name, value => Model.Name = value);
            AddBoundTextField(builder, 12, Loc["Admin Email"], "AdminEmail", Model.Email, value => Model.Email = value);
            AddRoleField(builder, 13);
            AddInviteSwitch(builder, 14);
            builder.CloseElement();
            builder.CloseElement();
            AddButtons(builder, 15, SharedLoc["Create"]);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The inputs here are static markup with no value or change handlers, so nothing typed
        /// into them reaches Model or organization. Save still returns Model unchanged apart from
        /// any create-form edits.
        /// </summary>
        private void BuildEditForm(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "bg-white radius-8 w-100 shadow");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "p-3");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "row");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "exo-700 font-size-20 mb-1");
            builder.AddContent(8, Loc["Edit Organization Details"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(9, "form");
            AddField(builder, 10, SharedLoc["Name"], TextInput("firstName"));
            AddField(builder, 11, SharedLoc["Location"], TextInput("lastName"));
            AddField(builder, 12, SharedLoc["Membership"], TextInput("membership"));
            AddField(builder, 13, SharedLoc["Employee Records"], TextInput("employeerecords"));
            AddField(builder, 14, SharedLoc["Language"], TextInput("language"));
            AddField(builder, 15, SharedLoc["Max Team Logins"], TextInput("maxteamlogins"));
            AddField(builder, 16, SharedLoc["Max Organizations"], TextInput("maxorgs"));
            AddField(builder, 17, SharedLoc["Max Simultaneous Devices"], TextInput("maxdevices"));
            AddField(builder, 18, SharedLoc["3rd Party API Access"], TextInput("thirdpartyAPIaccess"));
            AddField(builder, 19, Loc["Fit Test Report Customization"], TextInput("fittestreportcustomization"));
            AddField(builder, 20, SharedLoc["Notes"], "<textarea rows=\"5\" class=\"form-control radius-8\" id=\"notes\"></textarea>");
            builder.CloseElement();
            builder.CloseElement();
            AddButtons(builder, 21, SharedLoc["Save"]);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The id is interpolated without encoding. It is only called with fixed literals, for
        /// example "maxorgs" gives `&lt;input … id="maxorgs"&gt;`.
        /// </summary>
        private static string TextInput(string id)
        {
            return $"\r\n<input type=\"text\" class=\"form-control radius-8\" id=\"{id}\">";
        }

        /// <summary>
        /// Renders a label followed by arbitrary raw markup. Used for the edit form's unbound
        /// inputs and its textarea.
        /// </summary>
        private static void AddField(RenderTreeBuilder builder, int sequence, string label, string inputMarkup)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");
            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "class", LabelClass);
            builder.AddContent(4, label);
            builder.CloseElement();
            builder.AddMarkupContent(5, inputMarkup);
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void AddBoundTextField(RenderTreeBuilder builder, int sequence, string label, string id, string value, Action<string> setValue)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");
            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "class", LabelClass);
            builder.AddContent(4, label);
            builder.CloseElement();
            builder.OpenElement(5, "input");
            builder.AddAttribute(6, "type", "text");
            builder.AddAttribute(7, "class", "form-control radius-8");
            builder.AddAttribute(8, "id", id);
            builder.AddAttribute(9, "value", BindConverter.FormatValue(value));
            // The current value passed here is the binder's fallback when conversion fails; for a
            // string target any input converts.
            builder.AddAttribute(10, "onchange", EventCallback.Factory.CreateBinder(this, setValue, value));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Same binding pattern as AddBoundTextField, but typed to RoleType. The generic binder
        /// parses the selected option's value back into the enum before assigning Model.Role.
        /// </summary>
        private void AddRoleField(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");
            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "class", LabelClass);
            // The label's for targets "location" while the select's id is "role", so clicking the
            // label does not focus the select.
            builder.AddAttribute(4, "for", "location");
            builder.AddContent(5, SharedLoc["Role"].Value);
            builder.CloseElement();
            builder.OpenElement(6, "select");
            builder.AddAttribute(7, "id", "role");
            builder.AddAttribute(8, "class", "form-control radius-8");
            builder.AddAttribute(9, "value", BindConverter.FormatValue(Model.Role));
            builder.AddAttribute(10, "onchange", EventCallback.Factory.CreateBinder<RoleType>(this, value => Model.Role = value, Model.Role));
            builder.SetUpdatesAttributeName("value");
            // The loop reuses sequence numbers 11–13 on every pass. Blazor permits this for loops
            // and diffs the repeated options by position.
            foreach (var role in Enum.GetValues<RoleType>())
            {
                // Only Admin and User are offered. Any other RoleType value already in Model.Role
                // will have no matching option in the list.
                if (role == RoleType.Admin || role == RoleType.User)
                {
                    builder.OpenElement(11, "option");
                    builder.AddAttribute(12, "value", role);
                    builder.AddContent(13, Enum.GetName(role));
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void AddInviteSwitch(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");
            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "class", LabelClass);
            builder.AddContent(4, Loc["Send Email Invite"].Value);
            builder.CloseElement();
            // The checkbox is raw markup, checked by default, with no handler. Its state is never
            // read into InviteModel or Model.
            builder.AddMarkupContent(5, "\r\n<br>\r\n<label class=\"switch\"><input type=\"checkbox\" checked>\r\n<span class=\"slider round\"></span></label>");
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Shared by both forms, with only the confirm label differing. Both modes therefore run
        /// the same Save method.
        /// </summary>
        private void AddButtons(RenderTreeBuilder builder, int sequence, string confirmText)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex justify-content-end");
            builder.OpenElement(2, "button");
            // EventCallback.Factory ties the handler to this component, so after the task
            // completes the component is re-rendered.
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Cancel)));
            builder.AddAttribute(4, "class", "exo-700 btn btn-melnelix-default");
            builder.AddContent(5, SharedLoc["Cancel"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(6, "\r\n");
            builder.OpenElement(7, "button");
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Save)));
            builder.AddAttribute(9, "class", "exo-700 btn btn-melnelix-primary ml-3");
            builder.AddContent(10, confirmText);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// CancelAsync closes the modal with a cancelled result, so the caller receives no Model.
        /// </summary>
        private async Task Cancel() => await BlazoredModal.CancelAsync();

        /// <summary>
        /// CreateInvite's boolean result is discarded, so the modal closes with Ok whether it
        /// reports true or false.
        /// </summary>
        private async Task Save()
        {
            CreateInvite();
            // The returned Model is the same instance the form edited, so the caller sees every
            // bound change made in the create form.
            await BlazoredModal.CloseAsync(ModalResult.Ok(Model));
        }

        /// <summary>
        /// Records the current Model.Name in OrgName and returns true. Any exception thrown inside
        /// the try block is logged through Serilog and written to the console, and false is
        /// returned instead.
        /// </summary>
        private bool CreateInvite()
        {
            bool retVal = false;

            OrgName = Model.Name;

            try
            {
                retVal = true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, ex.Message);
                System.Console.WriteLine(ex.Message);
            }

            return retVal;
        }

        /// <summary>
        /// Follows the same steps as CreateInvite: copies Model.Name into OrgName, and on an
        /// exception logs it and returns false.
        /// </summary>
        private bool Create()
        {
            bool retVal = false;

            OrgName = Model.Name;

            try
            {
                retVal = true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, ex.Message);
                System.Console.WriteLine(ex.Message);
            }

            return retVal;
        }
    }
}
