/*
 * Renders a modal form, built by hand with RenderTreeBuilder, for viewing, creating, editing or
 * copying a custom protocol and the exercises attached to it. The parent supplies the protocol
 * object, an edit flag and the existing protocols as parameters, and the form inputs write
 * straight into that protocol object. On initialization the component decides whether it is
 * creating (no Id yet) and fills the algorithm choices. Each time parameters arrive for an
 * existing protocol, it reloads the exercises from the API. Submit runs validation, which sets the
 * error flag and message the render reads, then creates or updates through the API client and
 * closes the modal with an Ok result. Viewing or editing an exercise opens a nested modal,
 * deleting asks for confirmation first, and the exercise list is reloaded when either is not
 * cancelled.
 */
using Api.Client;
using System.Collections.Generic;
using Microsoft.Extensions.Localization;
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Api.Client.Factories;
using System;

namespace BlazorSharedUI.Shared
{
    [Authorize]
    public class CreateCustomProtocolModal : ComponentBase
    {
        #region Properties
        [Inject] private IAppState AppState { get; set; }
        [Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; }
        /// <summary>
        /// Resolves a client from ClientFactory on every access instead of keeping one, so each API
        /// call below goes through GetClient.
        /// </summary>
        protected IClient ApiClient { get { return ClientFactory.GetClient(); } }
        [Inject] private BaseClientFactory ClientFactory { get; set; }
        [Inject] private IStringLocalizer<CreateCustomProtocolModal> Loc { get; set; }
        /// <summary>
        /// Supplied by the Blazored modal host that displays this component; Cancel and Confirm
        /// close the modal through it, so both need the component to be shown as a modal.
        /// </summary>
        [CascadingParameter]
        private BlazoredModalInstance BlazoredModal { get; set; }


        /// <summary>
        /// The protocol being shown. Every field, the algorithm button and the exercise table read
        /// it directly during rendering, so it must be set before the first render. Form inputs
        /// write their edits straight into this object.
        /// </summary>
        [Parameter]
        public ProtocolModel protocol_ { get; set; }
        /// <summary>
        /// Switches the form between read-only and editable. When false, inputs, Submit and the
        /// exercise edit and delete buttons are disabled and only Make a copy is enabled; when
        /// true, Make a copy is the one that is disabled.
        /// </summary>
        [Parameter]
        public bool isEdit { get; set; }
        /// <summary>
        /// Existing protocols, used only for the duplicate-name check in ValidateDetails and only
        /// while isEdit is true; null skips that check.
        /// </summary>
        [Parameter]
        public List<ProtocolModel> protocolModels { get; set; }


        /// <summary>
        /// Modal service used to open the nested exercise modal and the delete confirmation on top
        /// of this one.
        /// </summary>
        [CascadingParameter]
        private IModalService Modal { get; set; }

        protected int manufacturerId { get; set; }
        protected int style { get; set; }
        protected int passValue { get; set; }
        protected bool n95 { get; set; }
        protected string newManufacturerName { get; set; } = "";
        protected string model { get; set; } = "";
        protected string approvalNo { get; set; } = "";
        private List<ProtocolExerciseModel> listOfExercises { get; set; } = new List<ProtocolExerciseModel>();
        /// <summary>
        /// Shared CSS class lists reused by every label, input and button so the fields are styled
        /// alike.
        /// </summary>
        private string formLabelClasses = "text-melnelix-black exo-600 font-size-12";
        private string inputSelectClasses = "form-control radius-8 exo-600 font-size-14";
        private string buttonPrimaryClasses = "exo-700 btn btn-melnelix-primary";
        private string buttonSecondaryClasses = "exo-700 btn btn-melnelix-default";
        private bool isProtocolStandard = true;
        /// <summary>
        /// Display names offered in the algorithm dropdown; filled once in OnInitialized and left
        /// empty if protocol_ was null then.
        /// </summary>
        private List<string> listOfAlgorithms = new List<string>();
        private static readonly Serilog.ILogger logger = Serilog.Log.ForContext<CreateRespiratorModal>();
       
        /// <summary>
        /// True when there is no protocol or its Id is not above zero. Computed once in
        /// OnInitialized, it stops exercise reloading and disables Add exercise, because exercises
        /// need a saved protocol Id.
        /// </summary>
        private bool isCreate { get; set; }
        #endregion

        #region Rendering
        /// <summary>
        /// Raw stylesheet emitted after the form. As a normal style element it applies to the whole
        /// page while the modal is rendered, and it supplies the title-container, action-button and
        /// dropdown-menu-operator rules used by the markup.
        /// </summary>
        private const string StyleMarkup = @"<style>
    .truncate {
        max-width: 200px; /* Set a max width for the cell */
        overflow: hidden; /* Hide overflowing text */
        text-overflow: ellipsis; /* Add ellipses (...) for overflow */
        white-space: nowrap; /* Prevent text from wrapping to the next line */
    }

    .title-container {
        display: flex; /* Use flexbox for layout */
        justify-content: space-between; /* Push items to the ends */
        align-items: center; /* Align items vertically in the center */
        padding: 0 10px; /* Optional: Add some padding */
    }

    .title {
        margin: 0; /* Reset default margin for consistent spacing */
    }

    .action-button {
        padding: 8px 16px; /* Style the button */
        font-size: 16px;
        cursor: pointer;
    }

    
    .dropdown-menu-operator {
        left: 0;
        z-index: 1000; /* Ensure it appears above the table */
        background-color: white;
        width: 350px; /* Adjust width if necessary */
        padding: 1px;
    }

    .dropdown-menu-operator ul {
        list-style: none;
        margin: 0;
        padding: 0;
    }

        .dropdown-menu-operator ul li {
            margin: 5px 0;
        }

            .dropdown-menu-operator ul li a {
                text-decoration: none;
                color: black;
                display: block;
                padding: 5px;
                border-radius: 4px;
            }

                .dropdown-menu-operator ul li a:hover {
                    background-color: #f1f1f1;
                }
    }
</style>";

        /// <summary>
        /// Builds the form in a fixed order: title, name/algorithm/testing period row, purge and
        /// sample row, end-on-fail checkbox, optional error line, exercise table, then buttons.
        /// Each helper wraps its content in a region opened at the sequence number passed in, so
        /// helpers number their own frames from zero without clashing. The numbers here must stay
        /// constant literals for Blazor's diffing to match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container-fluid");

            RenderTitle(builder, 2);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "form-row mb-3 mx-2");
            RenderNameField(builder, 5);
            RenderAlgorithmField(builder, 6);
            // Each number field gets the current value for display and a setter lambda that writes
            // the converted value back to the matching protocol_ property.
            RenderNumberField(builder, 7, "lastname-input", "TestingPeriod", protocol_.TestingPeriod, value => protocol_.TestingPeriod = value);
            builder.CloseElement();

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "form-row mb-3 mx-2");
            RenderNumberField(builder, 10, "mask-purge", "MaskPurge", protocol_.MaskPurge, value => protocol_.MaskPurge = value);
            RenderNumberField(builder, 11, "ambient-purge", "AmbientPurge", protocol_.AmbientPurge, value => protocol_.AmbientPurge = value);
            RenderNumberField(builder, 12, "ambient-sample", "AmbientSample", protocol_.AmbientSample, value => protocol_.AmbientSample = value);
            builder.CloseElement();

            RenderEndOnExerciseFail(builder, 13);

            // formHasErrors and errorMessage are set by ValidateDetails, so the error line appears
            // only after a failed save or copy and disappears after one that passes.
            if (formHasErrors)
            {
                builder.OpenElement(14, "div");
                builder.OpenElement(15, "p");
                builder.AddAttribute(16, "class", "text-red");
                builder.AddContent(17, errorMessage);
                builder.CloseElement();
                builder.CloseElement();
            }

            RenderExercises(builder, 18);

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "d-flex justify-content-end");
            builder.OpenElement(21, "button");
            builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(23, "class", buttonSecondaryClasses);
            builder.AddContent(24, SharedLoc["Cancel"].Value);
            builder.CloseElement();
            builder.OpenElement(25, "button");
            builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveChanges));
            builder.AddAttribute(27, "class", "ml-3 " + buttonPrimaryClasses);
            // Blazor leaves out a boolean attribute that is false, so Submit is clickable only in
            // edit mode.
            builder.AddAttribute(28, "disabled", !isEdit);
            builder.AddContent(29, SharedLoc["Submit"].Value);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.AddMarkupContent(30, StyleMarkup);
        }

        /// <summary>
        /// Chooses the heading from the mode. Read-only shows the details title, editing a protocol
        /// with an Id above zero shows the edit title, and editing one without such an Id shows the
        /// custom-protocol title. For example, isEdit true with Id 0 gives CustomProtocol.
        /// </summary>
        private void RenderTitle(RenderTreeBuilder builder, int sequence)
        {
            string titleKey;
            if (!isEdit)
            {
                titleKey = "ProtocolDetails";
            }
            else if (protocol_ is not null && protocol_.Id > 0)
            {
                titleKey = "EditProtocol";
            }
            else
            {
                titleKey = "CustomProtocol";
            }

            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "title-container");
            builder.OpenElement(2, "h2");
            builder.AddAttribute(3, "class");
            builder.AddContent(4, Loc[titleKey].Value);
            builder.CloseElement();
            builder.OpenElement(5, "button");
            // Make a copy is enabled only when isEdit is false, so the copy is made from the
            // protocol as shown, after the same validation as a save.
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MakeCopyProtocol(protocol_)));
            builder.AddAttribute(7, "class", "ml-3 " + buttonPrimaryClasses + " action-button");
            builder.AddAttribute(8, "disabled", isEdit);
            builder.AddContent(9, Loc["MakeACopy"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderNameField(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col");
            builder.AddAttribute(2, "style", "display: flex; flex-direction: column");
            builder.OpenElement(3, "label");
            builder.AddAttribute(4, "class", formLabelClasses);
            builder.AddAttribute(5, "for", "firstname-input");
            builder.AddContent(6, Loc["ProtocolName"].Value);
            builder.CloseElement();
            builder.OpenElement(7, "input");
            builder.AddAttribute(8, "id", "firstname-input");
            builder.AddAttribute(9, "type", "text");
            builder.AddAttribute(10, "class", inputSelectClasses);
            builder.AddAttribute(11, "disabled", !isEdit);
            builder.AddAttribute(12, "value", BindConverter.FormatValue(protocol_.Name));
            // CreateBinder turns the input's change event into an assignment to protocol_.Name.
            // SetUpdatesAttributeName below tells the renderer that this handler updates the value
            // attribute, so a re-render does not overwrite it with a stale value.
            builder.AddAttribute(13, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => protocol_.Name = value, protocol_.Name));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders the algorithm picker as a toggle button showing protocol_.AlgorithmString, plus
        /// a list whose visibility follows ShowChangeAlgorithm. Moving the mouse out of the wrapper
        /// hides the list. Picking an entry sets the algorithm string but does not close the list.
        /// </summary>
        private void RenderAlgorithmField(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col");
            builder.AddAttribute(2, "style", "display: flex; flex-direction: column;");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "style", "width: auto;");
            builder.AddAttribute(5, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, HideAlgorithmDropdown));
            builder.OpenElement(6, "label");
            builder.AddAttribute(7, "class", formLabelClasses);
            builder.AddAttribute(8, "for", "firstname-input");
            builder.AddAttribute(9, "style", "display: block");
            builder.AddContent(10, Loc["Algorithm"].Value);
            builder.CloseElement();
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "dropdown-menu-operator");
            builder.OpenElement(13, "button");
            builder.AddAttribute(14, "class", "dropdown-toggle form-control radius-8");
            builder.AddAttribute(15, "aria-expanded", "false");
            builder.AddAttribute(16, "style", "width: contain;");
            builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleChangeAlgorithm));
            builder.AddAttribute(18, "disabled", !isEdit);
            builder.AddContent(19, protocol_.AlgorithmString);
            builder.CloseElement();
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "dropdown-menu-operator mt-n1 multiselect-container");
            builder.AddAttribute(22, "style", "display: " + (ShowChangeAlgorithm ? "block" : "none") + "; outline: auto; outline-color: lightgrey");
            builder.AddAttribute(23, "id", "myDropdown");
            // Each entry captures its own loop variable, so the click handler passes that entry's
            // text to ChooseAlgorithm. Reusing the same sequence numbers on each loop pass is how
            // Blazor expects repeated content to be built.
            if (listOfAlgorithms != null)
            {
                foreach (string algorithm in listOfAlgorithms)
                {
                    builder.OpenElement(24, "label");
                    builder.AddAttribute(25, "class", "dropdown-item");
                    builder.OpenElement(26, "input");
                    builder.AddAttribute(27, "type", "button");
                    builder.AddAttribute(28, "class", "btn-melnelix-text-black ");
                    builder.AddAttribute(29, "style", "text-align:left;");
                    builder.AddAttribute(30, "value", algorithm);
                    builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ChooseAlgorithm(algorithm)));
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders a labelled text input bound to an int. The value argument is only the value at
        /// render time for display. Changes reach the model through setter, and the binder converts
        /// the typed text to int before calling it.
        /// </summary>
        private void RenderNumberField(RenderTreeBuilder builder, int sequence, string id, string labelKey, int value, Action<int> setter)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col");
            builder.AddAttribute(2, "style", "display: flex; flex-direction: column");
            builder.OpenElement(3, "label");
            builder.AddAttribute(4, "class", formLabelClasses);
            builder.AddAttribute(5, "for", id);
            builder.AddContent(6, Loc[labelKey].Value);
            builder.CloseElement();
            builder.OpenElement(7, "input");
            builder.AddAttribute(8, "id", id);
            builder.AddAttribute(9, "type", "text");
            builder.AddAttribute(10, "class", inputSelectClasses);
            builder.AddAttribute(11, "disabled", !isEdit);
            builder.AddAttribute(12, "value", BindConverter.FormatValue(value));
            builder.AddAttribute(13, "onchange", EventCallback.Factory.CreateBinder(this, setter, value));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderEndOnExerciseFail(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col mx-2");
            builder.AddAttribute(2, "style", "display: flex; flex-direction: column");
            builder.OpenElement(3, "label");
            builder.AddAttribute(4, "class", formLabelClasses);
            builder.AddAttribute(5, "for", "firstname-input");
            builder.AddContent(6, Loc["EndOnExerciseFail"].Value);
            builder.CloseElement();
            builder.OpenElement(7, "input");
            builder.AddAttribute(8, "type", "checkbox");
            builder.AddAttribute(9, "class", "mr-auto hover-pointer");
            // checked reflects the model, and the change handler flips the model flag instead of
            // reading the event value. Model and checkbox stay in step as long as each change
            // event is a single toggle.
            builder.AddAttribute(10, "checked", protocol_.EndOnExerciseFail);
            builder.AddAttribute(11, "disabled", !isEdit);
            builder.AddAttribute(12, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () =>
            {
                protocol_.EndOnExerciseFail = !protocol_.EndOnExerciseFail;
            }));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders one header cell inside its own region, so callers can give each cell a distinct
        /// sequence number.
        /// </summary>
        private static void RenderHeaderCell(RenderTreeBuilder builder, int sequence, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "th");
            builder.AddAttribute(1, "class", "exo-600");
            builder.AddContent(2, text);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders the exercise heading with the Add button and a table of protocol_.Exercises;
        /// with a null protocol or list the body is empty. Each row offers a read-only view through
        /// the name, an edit button and a delete button.
        /// </summary>
        private void RenderExercises(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "my-3 ml-2 mr-4");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "title-container");
            builder.OpenElement(4, "h2");
            builder.AddAttribute(5, "class");
            builder.AddContent(6, Loc["Exercises"].Value);
            builder.CloseElement();
            builder.OpenElement(7, "button");
            builder.AddAttribute(8, "class", "exo-700 btn btn-melnelix-secondary mt-2 action-button");
            builder.AddAttribute(9, "style", "min-width: 5rem; margin-bottom: 15px;");
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddExerciseClicked));
            // Adding needs a saved protocol because the nested modal receives protocol_.Id, so the
            // button stays disabled in read-only mode and while creating.
            builder.AddAttribute(11, "disabled", !isEdit || isCreate);
            builder.AddContent(12, Loc["AddExercise"].Value);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "w-100 card radius-8 shadow");
            builder.AddAttribute(15, "style", "min-height: 10rem;z-index:1;");
            builder.OpenElement(16, "table");
            builder.AddAttribute(17, "id", "datatable");
            builder.AddAttribute(18, "position", "sticky");
            builder.AddAttribute(19, "class", "table radius-8 ");
            builder.AddAttribute(20, "style", "width:100%");

            builder.OpenElement(21, "thead");
            builder.AddAttribute(22, "class", "bg-gray-light");
            builder.OpenElement(23, "tr");
            RenderHeaderCell(builder, 24, Loc["Name"].Value);
            RenderHeaderCell(builder, 25, Loc["SampleTime"].Value);
            RenderHeaderCell(builder, 26, Loc["TotalDuration"].Value);
            RenderHeaderCell(builder, 27, SharedLoc["Edit"].Value);
            RenderHeaderCell(builder, 28, SharedLoc["Delete"].Value);
            builder.AddMarkupContent(29, "<th>&nbsp;</th>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(30, "tbody");
            if (protocol_ is not null && protocol_.Exercises != null)
            {
                foreach (ProtocolExerciseModel exercise in protocol_.Exercises)
                {
                    builder.OpenElement(31, "tr");

                    builder.OpenElement(32, "td");
                    builder.OpenElement(33, "button");
                    builder.AddAttribute(34, "class", "btn btn-melnelix-text-black exo-500 text-left");
                    // The name opens the exercise modal read-only. exercise is scoped to one loop
                    // pass, so each lambda keeps its own row.
                    builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenExercise(exercise.Id, false)));
                    builder.AddContent(36, exercise.Name);
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(37, "td");
                    builder.AddContent(38, exercise.MaskSample);
                    builder.CloseElement();

                    builder.OpenElement(39, "td");
                    // The total for each row is the exercise's mask sample plus, for Type1
                    // protocols, the protocol's purge and ambient timings.
                    builder.AddContent(40, CalculateTotalDuraction(protocol_, exercise.MaskSample));
                    builder.CloseElement();

                    builder.OpenElement(41, "td");
                    builder.OpenElement(42, "button");
                    builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenExercise(exercise.Id, true)));
                    builder.AddAttribute(44, "class", "exo-700 pl-3 btn btn-edit");
                    // Editing an exercise also needs protocol_._tenantId to have a value, on top
                    // of edit mode.
                    builder.AddAttribute(45, "disabled", !protocol_._tenantId.HasValue || !isEdit);
                    builder.AddMarkupContent(46, "<i class=\"fas fa-pencil-alt\"></i>");
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(47, "td");
                    builder.OpenElement(48, "button");
                    builder.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SoftDeleteExercise(exercise)));
                    builder.AddAttribute(50, "class", "exo-700 pl-3 btn btn-edit");
                    builder.AddAttribute(51, "disabled", !isEdit);
                    builder.AddMarkupContent(52, "<i class=\"fas fa-trash\"></i>");
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }
        #endregion

        #region Lifecycle Methods
        /// <summary>
        /// Sets isCreate before the first render. Fills the algorithm list with the display strings
        /// the protocol produces for Type1 and Type2, in that order.
        /// </summary>
        protected override void OnInitialized()
        {
            isCreate = protocol_ is not null ? protocol_.Id < 1 : true;
            if (protocol_ is not null)
            {
                listOfAlgorithms.Add(protocol_.ConvertAlgorithmEnumToString(ProtocolAlgorithm.Type1));
                listOfAlgorithms.Add(protocol_.ConvertAlgorithmEnumToString(ProtocolAlgorithm.Type2));
            }
        }

        /// <summary>
        /// Runs after every parameter update, so an existing protocol reloads its exercises each
        /// time the parent passes parameters. A new protocol has nothing on the server to load.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            if (isCreate == false)
            {
                await RefreshExercise();
            }
        }
        /// <summary>
        /// Fetches the protocol by Id but copies only its Exercises into protocol_, so unsaved
        /// edits to the name, algorithm and timings in the form are kept.
        /// </summary>
        private async Task RefreshExercise()
        {
            if (protocol_ is not null)
            {
                ProtocolModel protocol = await ApiClient.Protocol_GetAsync(protocol_.Id);
                protocol_.Exercises = protocol.Exercises;
            }
        }

        /// <summary>
        /// Edit mode with no Id above zero creates a new protocol; any other non-null protocol is
        /// updated. A null protocol does nothing.
        /// </summary>
        protected async Task SaveChanges()
        {
            if (isEdit && protocol_ is not null && protocol_.Id < 1)
            {
                await CreateCustomProtocol(protocol_);
            }
            else if (protocol_ is not null)
            {
                await UpdateCustomProtocol(protocol_);
            }
        }
        /// <summary>
        /// If validation fails, the modal stays open and StateHasChanged shows the error. On
        /// success the protocol is sent and the modal closes with Ok(true). An exception from the
        /// API call propagates before Confirm runs, leaving the modal open.
        /// </summary>
        public async Task UpdateCustomProtocol(ProtocolModel model)
        {
            var validate = ValidateDetails();
            if (validate)
            {
                await ApiClient.Protocol_UpdateAsync(model);
                await Confirm();
            }
            StateHasChanged();
        }
        /// <summary>
        /// Same flow as UpdateCustomProtocol, but posts the protocol as a new one.
        /// </summary>
        public async Task CreateCustomProtocol(ProtocolModel model)
        {
            var validate = ValidateDetails();
            if (validate)
            {
                await ApiClient.Protocol_CreateAsync(model);
                await Confirm();

            }
            StateHasChanged();
        }
        /// <summary>
        /// Validates, then asks the API for a copy of the given protocol. The button is only
        /// enabled when isEdit is false, so the duplicate-name check in ValidateDetails is skipped
        /// for copies.
        /// </summary>
        public async Task MakeCopyProtocol(ProtocolModel model)
        {
            var validate = ValidateDetails();
            if (validate)
            {
                await ApiClient.Protocol_CreateCopyAsync(model);
                await Confirm();

            }
            StateHasChanged();
        }
        /// <summary>
        /// Stores the chosen entry as AlgorithmString; the dropdown stays open until the mouse
        /// leaves it.
        /// </summary>
        private void ChooseAlgorithm(string protocolAlgorithm)
        {
            if (protocol_ is not null)
            {
                protocol_.AlgorithmString = protocolAlgorithm; 
            }
        }
        /// <summary>
        /// Closes the modal with a cancelled result, without calling the API.
        /// </summary>
        protected async Task Cancel()
        {
            await BlazoredModal.CancelAsync();
        }
        /// <summary>
        /// Returns false on the first failing rule, in this order: empty name, name used by another
        /// protocol, empty algorithm, testing period not above zero. formHasErrors is set first and
        /// cleared only when every rule passes. ErrorMessage fills in the text the render shows.
        /// </summary>
        private bool ValidateDetails()
        {
            formHasErrors = true;

            // check if protocol name is null or empty
            if (string.IsNullOrEmpty(protocol_?.Name))
            {
                ErrorMessage(ErrorMessageType.EmptyName);
                return false;
            }

            // check if protocol name already taken
            if (protocolModels is not null && isEdit)
            { 
                foreach (ProtocolModel protocol in protocolModels)
                {
                    // Names are compared with ordinal, case-sensitive equality, and entries with
                    // the same Id are skipped so a protocol keeps its own name. For example, name
                    // A with Id 7 against an entry A with Id 5 fails, but against an entry A with
                    // Id 7 it passes.
                    if (string.Equals(protocol_.Name, protocol.Name) && protocol_.Id != protocol.Id)
                    {
                        ErrorMessage(ErrorMessageType.NameAlreadyExists);
                        return false;
                    }
                }
            }
          

            if (string.IsNullOrEmpty(protocol_?.AlgorithmString))
            {
                ErrorMessage(ErrorMessageType.EmptyAlgorithm);
                return false;
            }

            // A zero or negative testing period counts as missing; the purge and sample fields are
            // not checked.
            if (protocol_.TestingPeriod <= 0)
            {
                ErrorMessage(ErrorMessageType.EmptyTestingPeriod);
                return false;
            }
            formHasErrors = false;
            return true;
        }

        /// <summary>
        /// Closes the modal with an Ok(true) result, which the code that opened it can await.
        /// </summary>
        protected async Task Confirm()
        {
            await BlazoredModal.CloseAsync(ModalResult.Ok(true));
        }


        /// <summary>
        /// Opens the exercise modal for a new exercise, using id 0 in edit mode. As an async void
        /// handler, the click's own re-render does not wait for the modal, so OpenExercise calls
        /// StateHasChanged itself when it ends.
        /// </summary>
        private async void OnAddExerciseClicked()
        {
            await OpenExercise(0, true);
        }

        /// <summary>
        /// Loads the exercise for a positive id or starts a blank one, then shows
        /// CreateCustomProtocolExerciseModal with that model, the edit flag and the protocol Id.
        /// The parameter names must match that component's parameters. The isEdit argument here
        /// hides the component's isEdit property and only controls the nested modal. A load failure
        /// is logged at debug level and no modal opens. When the nested modal is not cancelled, the
        /// exercise list is reloaded.
        /// </summary>
        private async Task OpenExercise(int id, bool isEdit)
        {
            var options = new ModalOptions()
            {
                HideCloseButton = true,
                Size = ModalSize.Medium,
                Position = ModalPosition.TopCenter
            };

            ProtocolExerciseModel? exerciseModel;
            try
            {
                if (id > 0)
                {
                    exerciseModel = await ApiClient.Protocol_GetExerciseAsync(id);
                }
                else
                {
                    exerciseModel = new ProtocolExerciseModel();
                }
            }
            catch (Exception ex)
            {
                logger.Debug(ex.Message);
                return;
            }

            var parameters = new ModalParameters();
            parameters.Add("exerciseModel", exerciseModel);
            parameters.Add("isEditing", isEdit);
            if (protocol_ is not null)
            {
                parameters.Add("ProtocolId", protocol_.Id);
            }
            var protocolExerciseModal = Modal.Show<CreateCustomProtocolExerciseModal>("", parameters, options);
            var result = await protocolExerciseModal.Result;

            if (!result.Cancelled)
            {
                await RefreshExercise();
            }
            StateHasChanged();
        }

        private void ToggleChangeAlgorithm()
        {
            ShowChangeAlgorithm = !ShowChangeAlgorithm;
        }

        private void HideAlgorithmDropdown()
        {
            ShowChangeAlgorithm = false;
        }

        /// <summary>
        /// Adds the protocol's mask purge, ambient purge and ambient sample to the exercise sample
        /// time only for Type1; other algorithms use the sample time alone. For example, sample 30,
        /// purges 4 and 4 and ambient sample 5 give 43 for Type1 and 30 otherwise.
        /// </summary>
        private int CalculateTotalDuraction(ProtocolModel protocol, int MaskSample)
        {
            int Duration = 0;

            if (protocol.Algorithm == ProtocolAlgorithm.Type1)
            {
                Duration = protocol.MaskPurge + protocol.AmbientPurge + protocol.AmbientSample;
            }

            return MaskSample + Duration;
        }

        /// <summary>
        /// Asks for confirmation in a ConfirmModal with localized title, body and button texts.
        /// Only a result that is not cancelled calls the soft-delete API and reloads the exercise
        /// list.
        /// </summary>
        private async Task SoftDeleteExercise(ProtocolExerciseModel exercise)
        {
            var parameters = new ModalParameters();
            parameters.Add("Title", Loc["ConfirmDeleteTitle"].Value);
            parameters.Add("Body", Loc["ConfirmDeleteBody"].Value);
            parameters.Add("CancelButtonText", SharedLoc["Cancel"].Value);
            parameters.Add("ConfirmButtonText", SharedLoc["Confirm"].Value);

            var options = new ModalOptions()
            {
                HideCloseButton = true,
                Position = ModalPosition.Middle
            };
            var confirmModal = Modal.Show<ConfirmModal>("", parameters, options);
            var confirmResult = await confirmModal.Result;

            if (!confirmResult.Cancelled)
            {
                await ApiClient.Protocol_SoftDeleteExerciseAsync(exercise);
                await RefreshExercise();
            }
        }

        /// <summary>
        /// Error state shared between ValidateDetails, which writes it, and BuildRenderTree, which
        /// shows errorMessage while formHasErrors is true.
        /// </summary>
        protected bool formHasErrors = false;
        private ErrorMessageType errorType = ErrorMessageType.EmptyName;
        private string errorMessage;

        private enum ErrorMessageType
        {
            NameAlreadyExists,
            EmptyName,
            EmptyAlgorithm,
            EmptyTestingPeriod
        }

        /// <summary>
        /// Maps each error kind to the localized string under the key of the same name; the default
        /// branch leaves the previous message in place.
        /// </summary>
        private void ErrorMessage(ErrorMessageType error)
        {
            switch (error)
            {
                case ErrorMessageType.NameAlreadyExists:
                    errorMessage = Loc["NameAlreadyExists"].Value;
                    break;
                case ErrorMessageType.EmptyName:
                    errorMessage = Loc["EmptyName"].Value;
                    break;
                case ErrorMessageType.EmptyAlgorithm:
                    errorMessage = Loc["EmptyAlgorithm"].Value;
                    break;
                case ErrorMessageType.EmptyTestingPeriod:
                    errorMessage = Loc["EmptyTestingPeriod"].Value;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Controls whether the algorithm list is displayed. ToggleChangeAlgorithm flips it when
        /// the button is clicked, and HideAlgorithmDropdown clears it when the mouse leaves.
        /// </summary>
        private bool ShowChangeAlgorithm { get; set; }

        #endregion
    }
}
