/*
 * Renders a Blazored modal form that creates a person, or edits one when a person parameter is
 * supplied, along with that person's custom field answers. OnInitialized copies the supplied
 * person into the component's own fields, and the hand-built render tree binds those fields to
 * inputs through change events. Save checks the two name fields, then calls UpdatePerson or
 * CreatePerson on the API client, and closes the modal with the returned id only when one comes
 * back. The event handlers and BuildRenderTree share the validation state (isError, formHasErrors)
 * and the one-shot isOrgLocationEmpty flag, which the next render reads.
 */
using Api.Client;
using Api.Client.Factories;
using BlazorSharedUI.Components;
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BlazorSharedUI.Shared
{
    [Authorize]
    public class ManagePersonModal: ComponentBase
    {
        /// <summary>
        /// Static, so all instances share it; UpdatePerson and CreatePerson log the API exceptions
        /// they catch here instead of rethrowing them.
        /// </summary>
        private static readonly ILogger logger = Log.ForContext<ManagePersonModal>();

        [Inject]
        private IStringLocalizer<SharedResource> SharedLoc { get; set; } = null!;

        [Inject]
        private BaseClientFactory ClientFactory { get; set; } = null!;

        [Inject]
        private IAppState AppState { get; set; } = null!;

        [Inject]
        private IStringLocalizer<ManagePersonModal> Loc { get; set; } = null!;

        /// <summary>
        /// The factory's GetClient is called again on every access, so each API call in
        /// UpdatePerson, CreatePerson and the answer loop goes through it separately.
        /// </summary>
        protected IClient ApiClient => ClientFactory.GetClient();

        /// <summary>
        /// None is declared last, so default(ManagePersonError), value 0, is MissingFirstName; that
        /// is why isError is initialised to None explicitly.
        /// </summary>
        public enum ManagePersonError
        {
            MissingFirstName,
            MissingLastName,
            None
        }

        /// <summary>
        /// Supplied by the Blazored modal host that shows this component; Cancel and Save end the
        /// dialog only through this instance.
        /// </summary>
        [CascadingParameter]
        private BlazoredModalInstance BlazoredModal { get; set; } = null!;
        
        /// <summary>
        /// Null selects create mode and non-null selects edit mode; OnInitialized, BuildRenderTree,
        /// and Save all branch on this.
        /// </summary>
        [Parameter]
        public ManagePersonModel? person { get; set; }

        /// <summary>
        /// For each entry, UpdatePerson skips a null answer, updates the answer when the flag is
        /// true, and otherwise creates it if its Value is not the empty string. The same dictionary
        /// object goes to CustomFieldDetails as questionAnswerPair, and create mode never reads it.
        /// </summary>
        [Parameter]
        public Dictionary<int, (ManageFieldAnswerModel?, bool)> dict { get; set; } = new Dictionary<int, (ManageFieldAnswerModel?, bool)>();

        /// <summary>
        /// Working copies of the person's fields: the inputs write to them, and only the models
        /// built in UpdatePerson and CreatePerson carry them to the API, so this component never
        /// assigns to the person parameter's properties.
        /// </summary>
        protected string firstName { get; set; } = "";
        protected string lastName { get; set; } = "";
        protected string company { get; set; } = "";
        protected string employeeId { get; set; } = "";
        protected string location { get; set; } = ""; 
        /// <summary>
        /// Filled from the person in OnInitialized, but not rendered and not placed in the models
        /// sent by UpdatePerson or CreatePerson.
        /// </summary>
        protected DateTime lastTestDate { get; set; } = DateTime.Today; 
        protected DateTime nextDueDate { get; set; } = DateTime.Today;
        protected string departmentId { get; set; } = ""; 
        protected bool medicalClearance { get; set; } = false;
        protected bool glasses { get; set; } = false;

        /// <summary>
        /// Set from person in OnInitialized and set again by UpdatePerson or CreatePerson; its
        /// value reaches CustomFieldDetails on each render.
        /// </summary>
        protected bool isEditing;
        /// <summary>
        /// Gates the missing-name messages: Save clears it before validating and sets it to true at
        /// the end of every call.
        /// </summary>
        protected bool formHasErrors;
        /// <summary>
        /// Holds the last ValidateDetails result; GetInputClass also reads it to decide which empty
        /// inputs get a red border.
        /// </summary>
        protected ManagePersonError isError = ManagePersonError.None;
        /// <summary>
        /// Set only by SetDefautLocation when the organisation has no location, and cleared again
        /// inside BuildRenderTree.
        /// </summary>
        protected bool isOrgLocationEmpty { get; set; } = false;

        /// <summary>
        /// Each frame has a fixed sequence number, and the numbers stay distinct across the if/else
        /// branches so the renderer's diff can match frames between renders. Any new frame needs
        /// its own number that follows source order.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container-fluid");

            if (person == null)
            {
                builder.OpenElement(2, "h2");
                // The overload with no value adds a boolean attribute set to true, so the heading
                // gets a bare class attribute rather than a class list.
                builder.AddAttribute(3, "class");
                builder.AddContent(4, Loc["CreatePerson"].Value);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(5, "h2");
                builder.AddAttribute(6, "class");
                builder.AddContent(7, Loc["EditPerson"].Value);
                builder.CloseElement();
            }

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "my-3 ml-2 mr-4");

            if (person == null)
            {
                builder.OpenElement(10, "span");
                builder.AddAttribute(11, "class");
                builder.AddContent(12, Loc["To add a new person"].Value);
                builder.CloseElement();
            }

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "mt-2");
            builder.OpenElement(15, "form");

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "form-row mb-3");

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "col");
            builder.OpenElement(20, "label");
            builder.AddAttribute(21, "class", "text-melnelix-black exo-600 font-size-16");
            builder.AddAttribute(22, "for", "firstName");
            builder.AddContent(23, SharedLoc["First Name"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(24, "\r\n");
            builder.OpenElement(25, "input");
            builder.AddAttribute(26, "type", "text");
            builder.AddAttribute(27, "class", "form-control radius-8");
            // GetInputClass returns an inline style, not a class name, so the red border appears
            // here only after a failed Save.
            builder.AddAttribute(28, "style", GetInputClass(firstName));
            builder.AddAttribute(29, "id", "firstName");
            builder.AddAttribute(30, "value", BindConverter.FormatValue(firstName));
            // With SetUpdatesAttributeName below, this makes a two-way binding: firstName changes
            // when the browser raises change on commit or blur, not on every keystroke, so Save
            // sees only committed text.
            builder.AddAttribute(31, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => firstName = value, firstName));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(32, "\r\n");
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "col");
            builder.OpenElement(35, "label");
            builder.AddAttribute(36, "class", "text-melnelix-black exo-600 font-size-16");
            builder.AddAttribute(37, "for", "lastName");
            builder.AddContent(38, SharedLoc["Last Name"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(39, "\r\n");
            builder.OpenElement(40, "input");
            builder.AddAttribute(41, "type", "text");
            builder.AddAttribute(42, "class", "form-control radius-8");
            builder.AddAttribute(43, "style", GetInputClass(lastName));
            builder.AddAttribute(44, "id", "lastName");
            builder.AddAttribute(45, "value", BindConverter.FormatValue(lastName));
            builder.AddAttribute(46, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => lastName = value, lastName));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            builder.AddMarkupContent(47, "\r\n");
            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "form-group");
            builder.OpenElement(50, "label");
            builder.AddAttribute(51, "class", "text-melnelix-black exo-600 font-size-16");
            builder.AddAttribute(52, "for", "company");
            builder.AddContent(53, SharedLoc["Company"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(54, "\r\n");
            builder.OpenElement(55, "input");
            builder.AddAttribute(56, "type", "text");
            builder.AddAttribute(57, "class", "form-control radius-8");
            builder.AddAttribute(58, "id", "company");
            builder.AddAttribute(59, "value", BindConverter.FormatValue(company));
            builder.AddAttribute(60, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => company = value, company));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(61, "\r\n");
            builder.OpenElement(62, "div");
            builder.AddAttribute(63, "class", "form-group");
            builder.OpenElement(64, "label");
            builder.AddAttribute(65, "class", "text-melnelix-black exo-600 font-size-16");
            builder.AddAttribute(66, "for", "employeeId");
            builder.AddContent(67, Loc["EmployeeId"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(68, "\r\n");
            builder.OpenElement(69, "input");
            builder.AddAttribute(70, "type", "text");
            builder.AddAttribute(71, "class", "form-control radius-8");
            builder.AddAttribute(72, "id", "employeeId");
            builder.AddAttribute(73, "value", BindConverter.FormatValue(employeeId));
            builder.AddAttribute(74, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => employeeId = value, employeeId));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(75, "\r\n");
            builder.OpenElement(76, "div");
            builder.AddAttribute(77, "class", "form-group");
            builder.OpenElement(78, "label");
            builder.AddAttribute(79, "class", "text-melnelix-black exo-600 font-size-16");
            builder.AddAttribute(80, "for", "location");
            builder.AddContent(81, SharedLoc["Location"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(82, "\r\n");
            builder.OpenElement(83, "input");
            builder.AddAttribute(84, "type", "text");
            builder.AddAttribute(85, "class", "form-control radius-8");
            builder.AddAttribute(86, "id", "location");
            builder.AddAttribute(87, "value", BindConverter.FormatValue(location));
            builder.AddAttribute(88, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => location = value, location));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(89, "\r\n");
            builder.OpenElement(90, "label");
            builder.AddAttribute(91, "type", "button");
            builder.AddAttribute(92, "class", "text-melnelix-grey exo-400 font-size-12");
            builder.AddAttribute(93, "for", "location");
            // Clicking loads the organisation settings and either copies their location into the
            // field or raises the empty-location message; the label acts as the button.
            builder.AddAttribute(94, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(SetDefautLocation)));
            builder.AddContent(95, Loc["Add Default Loc"].Value);
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(96, "\r\n");
            builder.OpenElement(97, "div");
            builder.AddAttribute(98, "class", "form-group");
            builder.OpenElement(99, "label");
            builder.AddAttribute(100, "class", "text-melnelix-black exo-600 font-size-16");
            builder.AddAttribute(101, "for", "medicalClearance");
            builder.AddContent(102, Loc["MedicalClearance"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(103, "\r\n<br>\r\n");
            builder.OpenElement(104, "input");
            builder.AddAttribute(105, "type", "checkbox");
            builder.AddAttribute(106, "class", "");
            builder.AddAttribute(107, "id", "medicalClearance");
            // Bound like the text inputs but through the checked attribute, with the bool
            // formatted by BindConverter.
            builder.AddAttribute(108, "checked", BindConverter.FormatValue(medicalClearance));
            builder.AddAttribute(109, "onchange", EventCallback.Factory.CreateBinder(this, (bool value) => medicalClearance = value, medicalClearance));
            builder.SetUpdatesAttributeName("checked");
            builder.CloseElement();
            builder.CloseElement();

            // Custom field answers are shown only in edit mode, because CustomFieldDetails needs
            // an existing PersonId.
            if (person != null)
            {
                builder.OpenElement(110, "div");
                builder.AddAttribute(111, "class", "col-4");
                builder.OpenComponent<CustomFieldDetails>(112);
                builder.AddAttribute(113, "questionAnswerPair", dict);
                builder.AddAttribute(114, "PersonId", person.Id);
                // isEditMode follows isEditing. In edit mode, where isEditing is
                // true, CustomFieldDetails therefore receives true.
                builder.AddAttribute(115, "isEditMode", isEditing);
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(116, "\r\n");
            builder.OpenElement(117, "div");
            builder.AddAttribute(118, "class", "my-2");
            builder.AddAttribute(119, "style", "min-height:2rem");

            // The empty-location message takes precedence, so in that render any missing-name
            // message is hidden even if formHasErrors is set.
            if (isOrgLocationEmpty)
            {
                builder.OpenElement(120, "p");
                builder.AddAttribute(121, "class", "text-red");
                builder.AddContent(122, Loc["OrgLocEmpty"].Value);
                builder.CloseElement();
                // Clearing the flag during rendering makes the message a one-shot: it disappears
                // on the next re-render, such as the next input change or button click.
                isOrgLocationEmpty = false;
            }
            else if (formHasErrors)
            {
                // Only one message shows at a time; because ValidateDetails checks first name
                // first, a form with both names empty reports only the first name.
                if (isError == ManagePersonError.MissingFirstName)
                {
                    builder.OpenElement(123, "p");
                    builder.AddAttribute(124, "class", "text-red");
                    builder.AddContent(125, Loc["MissingFirstName"].Value);
                    builder.CloseElement();
                }
                else if (isError == ManagePersonError.MissingLastName)
                {
                    builder.OpenElement(126, "p");
                    builder.AddAttribute(127, "class", "text-red");
                    builder.AddContent(128, Loc["MissingLastName"].Value);
                    builder.CloseElement();
                }
            }

            builder.CloseElement();

            builder.AddMarkupContent(129, "\r\n");
            builder.OpenElement(130, "div");
            builder.AddAttribute(131, "class", "d-flex justify-content-end");
            builder.OpenElement(132, "button");
            builder.AddAttribute(133, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Cancel)));
            builder.AddAttribute(134, "class", "exo-700 btn btn-melnelix-default");
            builder.AddContent(135, SharedLoc["Cancel"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(136, "\r\n");
            builder.OpenElement(137, "button");
            builder.AddAttribute(138, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Save)));
            builder.AddAttribute(139, "class", "exo-700 btn btn-melnelix-primary ml-3");
            builder.AddContent(140, SharedLoc["Save"].Value);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Runs once when the modal is created, so later changes to the person parameter are not
        /// copied into the form fields.
        /// </summary>
        protected override void OnInitialized()
        {
            if (person != null)
            {
                firstName = person.FirstName;
                lastName = person.LastName;
                company = person.Company;
                employeeId = person.IdNumber;
                lastTestDate = person.LastTest;
                nextDueDate = person.NextDue;
                medicalClearance = person.MedicalClearance;
                location = person.Location;
                isEditing = true;
            }
            else
            {
                isEditing = false;
            }

            StateHasChanged();
        }

        private async Task Cancel()
        {
            await BlazoredModal.CancelAsync();
        }

        /// <summary>
        /// The modal closes only on a clean validation and a non-null id; in every other case it
        /// stays open with formHasErrors set.
        /// </summary>
        private async Task Save()
        {
            formHasErrors = false;
            isError = ValidateDetails();

            // This calls ValidateDetails again on the same fields, so it yields the same result as
            // the value just stored in isError.
            if (ValidateDetails() == ManagePersonError.None)
            {
                int? personId = null;

                if (person != null)
                {
                    // Returns null when the API throws, including when the person update itself
                    // succeeded but a custom field answer call failed.
                    personId = await UpdatePerson();
                    
                }
                else
                {
                    personId = await CreatePerson();
                   
                }

                if (personId != null)
                {
                    // The caller receives the person's id as an Ok result of type int.
                    await BlazoredModal.CloseAsync(ModalResult.Ok<int>(personId.Value));
                }
            }

            // Reached after a successful close as well as after a failure. When an API call
            // failed, isError is None, so no message renders and the form just stays as it was.
            formHasErrors = true;
            StateHasChanged();
            
        }

        /// <summary>
        /// Only null or empty strings are rejected, so a name made only of spaces passes; the first
        /// name is checked before the last name.
        /// </summary>
        private ManagePersonError ValidateDetails()
        {
            if (String.IsNullOrEmpty(firstName))
                return ManagePersonError.MissingFirstName;

            if (String.IsNullOrEmpty(lastName))
                return ManagePersonError.MissingLastName;

            return ManagePersonError.None;
        }

        /// <summary>
        /// Sends the edited fields to Person_UpdateAsync, then writes the custom field answers in
        /// dictionary order, and returns the updated id only if every call succeeded.
        /// </summary>
        private async Task<int?> UpdatePerson()
        {
            int? ret = null;
            isEditing = true;

            try
            {
                var managePersonModel = new ManagePersonModel()
                {
                    FirstName = firstName,
                    LastName = lastName,
                    Company = company,
                    MedicalClearance = medicalClearance,
                    IdNumber = employeeId,
                    Location = location,
                    Id = person?.Id ?? 0
                };

                var updatedPerson = await ApiClient.Person_UpdateAsync(managePersonModel); 

                // The answers are sent one at a time after the person update, so if one of them
                // throws, the ones sent earlier remain saved.
                foreach (KeyValuePair<int, (ManageFieldAnswerModel?, bool)> f in dict)
                {
                    if (f.Value.Item1 != null)
                    {
                        if (f.Value.Item2)
                            await ApiClient.CustomField_UpdateAnswerAsync(f.Value.Item1);
                        else if (f.Value.Item1 is not null && !f.Value.Item1.Value.Equals(string.Empty))
                            await ApiClient.CustomField_CreateAnswerAsync(f.Value.Item1);

                    }
                }
                // Assigned only after the loop finishes; an exception anywhere above skips this
                // line and the method returns null.
                ret = updatedPerson.Id;
            }
            catch (Exception ex)
            {
                logger.Error(ex, ex.Message);
                Console.WriteLine(ex.Message);
            }
            return ret;
        }

        /// <summary>
        /// Sends only the person fields; custom field answers are not posted, since the custom
        /// field section is rendered only in edit mode.
        /// </summary>
        private async Task<int?> CreatePerson()
        {
            int? ret = null;
            isEditing = false;
            try
            {
                var managePersonModel = new ManagePersonModel()
                {
                    FirstName = firstName,
                    LastName = lastName,
                    Company = company,
                    MedicalClearance = medicalClearance,
                    IdNumber = employeeId,
                    Location = location
                };

                var newPerson = await ApiClient.Person_CreateAsync(managePersonModel);
                ret = newPerson.Id;
            }
            catch (Exception ex)
            {
                logger.Error(ex, ex.Message);
                Console.WriteLine(ex.Message);
            }
            return ret;
        }

        /// <summary>
        /// Example: a Save with both names empty sets isError to MissingFirstName, and this returns
        /// the red border for both inputs, even though only the first-name message is shown.
        /// </summary>
        private string GetInputClass(string value)
        {
            if (String.IsNullOrEmpty(value) && isError != ManagePersonError.None)
                return "border: 1px solid red";
            else
                return "";
        }

        /// <summary>
        /// When the settings come back null nothing changes; otherwise it either fills location or
        /// sets the flag for a one-render message.
        /// </summary>
        private async Task SetDefautLocation()
        {
            var orgSettings = await AppState.GetOrganizationSettings();
            if (orgSettings != null)
            {
                if (String.IsNullOrEmpty(orgSettings.Location)) 
                    isOrgLocationEmpty = true;
                else
                    location = orgSettings.Location;
            }
            
        }
    }
}
