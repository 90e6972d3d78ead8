/*
 * A Blazored modal form, built by hand with RenderTreeBuilder, that creates a custom respirator
 * when respirator_ is null and edits the given one otherwise. OnInitializedAsync loads the
 * manufacturer list sorted by name and, in edit mode, copies the respirator into the bound fields.
 * The Submit button runs Confirm or Update: ValidateDetails first, then SubmitRespirator or
 * EditRespirator. Either save method may call HandleManufacturerCreation to turn a typed
 * manufacturer name into an id. Each failing step records errorType, which becomes a localized
 * message shown under the form; success closes the modal with Ok(true).
 */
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
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace BlazorSharedUI.Shared
{
    [Authorize]
    public class CreateRespiratorModal : ComponentBase
    {
        /// <summary>
        /// Static, so one logger serves every instance; only the catch blocks of the save methods
        /// use it.
        /// </summary>
        private static readonly ILogger logger = Log.ForContext<CreateRespiratorModal>();
    
        /// <summary>
        /// Cleared at the start of each Confirm or Update and set again when validation or saving
        /// fails; the error paragraph renders only while it is true.
        /// </summary>
        protected bool formHasErrors;
    
        [Inject] private IAppState AppState { get; set; }

        [Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; }

        [Inject] private BaseClientFactory ClientFactory { get; set; }

        [Inject] private IStringLocalizer<CreateRespiratorModal> Loc { get; set; }

        /// <summary>
        /// The factory is called on every access, so each API call below asks it for a client
        /// again.
        /// </summary>
        protected IClient ApiClient => ClientFactory.GetClient();
        
        /// <summary>
        /// Supplied by Blazored.Modal when the component is shown as a modal; Cancel and both
        /// success paths close the dialog through it.
        /// </summary>
        [CascadingParameter] private BlazoredModalInstance BlazoredModal { get; set; }

        /// <summary>
        /// Chooses between a free-text manufacturer name and the dropdown of known manufacturers,
        /// and tells the save methods whether to resolve or create that name first.
        /// </summary>
        [Parameter] public bool isEnteringNewManufacturer { get; set; } = false;

        /// <summary>
        /// Null means create mode; a value means edit mode, supplies the initial field values and
        /// gives the Id that Update sends back.
        /// </summary>
        [Parameter] public RespiratorModel? respirator_ { get; set; } = null;

        protected string newManufacturerName { get; set; } = "";

        /// <summary>
        /// Zero matches the "-" placeholder option and means nothing is chosen, which
        /// ValidateDetails rejects unless a new name is being typed.
        /// </summary>
        protected int manufacturerId { get; set; } = 0;

        protected string model { get; set; } = "";

        /// <summary>
        /// Holds an index into styleOptions, not the style text; getSelectedStyle maps stored text
        /// to this index, and the save methods map it back.
        /// </summary>
        protected int style { get; set; } = 0;

        /// <summary>
        /// Sorted by name in OnInitializedAsync; HandleManufacturerCreation later replaces it with
        /// the list as the API returns it.
        /// </summary>
        private List<RespiratorManufacturerModel> manufacturers { get; set; } =
            new List<RespiratorManufacturerModel>();

        /// <summary>
        /// Order matters: option values are these indices, style stores them, and index 4 ("Other")
        /// is the fallback for unrecognised stored styles.
        /// </summary>
        private string[] styleOptions = new[] { "Half Mask", "Full Face", "N95 Mask", "Disposable", "Other" };
        private string formLabelClasses = "text-melnelix-black exo-600 font-size-12";
        private string inputSelectClasses = "form-control radius-8 exo-600 font-size-14";
        private string inputTextClasses = "form-control radius-8";
        private string buttonPrimaryClasses = "exo-700 btn btn-melnelix-primary";
        private string buttonSecondaryClasses = "exo-700 btn btn-melnelix-default";
        /// <summary>
        /// Accepted only in the range 0 to 100000 inclusive by ValidateDetails.
        /// </summary>
        protected int passValue { get; set; } = 0;

        protected string approvalNo { get; set; } = "";

        protected bool n95 { get; set; } = false;

        //Errors
        private enum ErrorMessageCreateRespriator
        {
            /// <summary>
            /// Value reported when manufacturer creation fails; ErrorMessage also maps it to the
            /// generic review-fields text.
            /// </summary>
            Default,
            UnAuthorized,
            Duplicate,
            ManufactorerWhiteSpace,
            ManufactorerEmpty,
            ModelEmpty,
            StyleEmpty,
            PassValueIncorrect
        };

        /// <summary>
        /// Set by whichever validation check or API failure stopped the last submit, then read by
        /// Confirm or Update to build errorMessage.
        /// </summary>
        private ErrorMessageCreateRespriator errorType;
        /// <summary>
        /// Computed only after a failed submit and rendered only while formHasErrors is true.
        /// </summary>
        private string errorMessage;

        /// <summary>
        /// Sequence numbers are fixed per source position so the renderer can diff renders; the
        /// helper methods restart their numbering at 0, which is why each is wrapped in its own
        /// region.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Mode is decided on every render from whether a respirator was passed in.
            var creating = respirator_ == null;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container-fluid");

            builder.OpenElement(2, "h2");
            builder.AddAttribute(3, "class");
            builder.AddContent(4, creating ? Loc["Create Custom Respirator"].Value : Loc["EditRespirator"].Value);
            builder.CloseElement();

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "my-3 ml-1 mr-2");
            builder.OpenElement(7, "span");
            builder.AddAttribute(8, "class");
            builder.AddContent(9, creating ? Loc["To create a custom respirator"].Value : Loc["EditRespiratorBody"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(10, "\r\n            ");

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "mt-2");
            // The manufacturer picker appears only when creating; in edit mode manufacturerId
            // keeps the value copied from respirator_.
            if (creating)
            {
                builder.OpenRegion(13);
                RenderManufacturerField(builder);
                builder.CloseRegion();
            }
            builder.OpenRegion(14);
            // Passing !creating means the checkbox's checked attribute is written only in edit
            // mode.
            RenderRespiratorFields(builder, !creating);
            builder.CloseRegion();
            builder.CloseElement();

            builder.AddMarkupContent(15, "\r\n            ");
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "my-2");
            // The fixed minimum height reserves room for the error line whether or not it is
            // shown.
            builder.AddAttribute(18, "style", "min-height:2rem");
            if (formHasErrors)
            {
                builder.OpenElement(19, "p");
                builder.AddAttribute(20, "class", "text-red");
                builder.AddContent(21, errorMessage);
                builder.CloseElement();
            }
            builder.CloseElement();

            // Both handlers share one button; the choice follows the same create/edit test as the
            // heading.
            Func<Task> submit = creating ? Confirm : Update;
            builder.AddMarkupContent(22, "\r\n            ");
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "d-flex justify-content-end");
            builder.OpenElement(25, "button");
            builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(27, "class", buttonSecondaryClasses);
            builder.AddContent(28, SharedLoc["Cancel"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(29, "\r\n                ");
            builder.OpenElement(30, "button");
            // Creating the callback with this as receiver makes the component re-render after the
            // handler finishes, so a new errorMessage appears without an explicit StateHasChanged.
            builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, submit));
            builder.AddAttribute(32, "class", "ml-3 " + buttonPrimaryClasses);
            builder.AddContent(33, SharedLoc["Submit"].Value);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders either a text box for a new manufacturer name or a select of known
        /// manufacturers, plus a link that switches between the two.
        /// </summary>
        private void RenderManufacturerField(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");
            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "class", formLabelClasses);
            builder.AddAttribute(4, "for", "manufacturer");
            builder.AddContent(5, Loc["Manufacturer"].Value);
            builder.CloseElement();

            if (isEnteringNewManufacturer)
            {
                builder.OpenElement(6, "input");
                builder.AddAttribute(7, "id", "manufacturer");
                builder.AddAttribute(8, "type", "text");
                builder.AddAttribute(9, "class", inputTextClasses);
                builder.AddAttribute(10, "value", BindConverter.FormatValue(newManufacturerName));
                // The binder writes the typed name back on change; SetUpdatesAttributeName marks
                // value as the attribute this event updates.
                builder.AddAttribute(11, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => newManufacturerName = value, newManufacturerName));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(12, "select");
                builder.AddAttribute(13, "id", "manufacturer");
                builder.AddAttribute(14, "class", inputSelectClasses);
                // The select is bound as an int; option values are manufacturer Ids, and the
                // binder parses the chosen value back to int.
                builder.AddAttribute(15, "value", BindConverter.FormatValue(manufacturerId));
                builder.AddAttribute(16, "onchange", EventCallback.Factory.CreateBinder(this, (int value) => manufacturerId = value, manufacturerId));
                builder.SetUpdatesAttributeName("value");
                builder.OpenElement(17, "option");
                // Placeholder option whose value 0 means no manufacturer is chosen, the case
                // ValidateDetails reports as ManufactorerEmpty.
                builder.AddAttribute(18, "value", "0");
                builder.AddContent(19, "-");
                builder.CloseElement();
                if (manufacturers != null)
                {
                    foreach (var manufacturer in manufacturers)
                    {
                        builder.OpenElement(20, "option");
                        builder.AddAttribute(21, "value", manufacturer.Id);
                        builder.AddContent(22, manufacturer.Name);
                        builder.CloseElement();
                    }
                }
                builder.CloseElement();
            }

            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "mt-2");
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "exo-400 font-size-14 text-melnelix-grey");
            // Caption and link text swap with the mode, so each invites the other way of choosing
            // a manufacturer.
            builder.AddContent(27, manufacturerSwapCaptionText());
            builder.CloseElement();
            builder.AddMarkupContent(28, "\r\n                        ");
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "hover-pointer exo-600 font-size-14 text-melnelix-primary");
            // Clicking toggles the mode; the entered name and selected id are both kept, so
            // switching back restores the earlier choice.
            builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleEnteringNewManufacturer));
            builder.AddContent(32, manufacturerSwapButtonText());
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.AddMarkupContent(33, "\r\n\r\n                ");
        }

        /// <summary>
        /// Fields shared by both modes: model, style, pass value, N95 flag and approval number,
        /// each bound to its protected property.
        /// </summary>
        private void RenderRespiratorFields(RenderTreeBuilder builder, bool showN95Checked)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");
            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "class", formLabelClasses);
            builder.AddAttribute(4, "for", "model");
            builder.AddContent(5, SharedLoc["Model"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(6, "\r\n                    ");
            builder.OpenElement(7, "input");
            builder.AddAttribute(8, "id", "model");
            builder.AddAttribute(9, "type", "text");
            builder.AddAttribute(10, "class", inputTextClasses);
            builder.AddAttribute(11, "value", BindConverter.FormatValue(model));
            builder.AddAttribute(12, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => model = value, model));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(13, "\r\n                ");

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "form-group");
            builder.OpenElement(16, "label");
            builder.AddAttribute(17, "class", formLabelClasses);
            builder.AddAttribute(18, "for", "style");
            builder.AddContent(19, Loc["Style"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(20, "\r\n                    ");
            builder.OpenElement(21, "select");
            builder.AddAttribute(22, "id", "style");
            builder.AddAttribute(23, "class", inputSelectClasses);
            builder.AddAttribute(24, "value", BindConverter.FormatValue(style));
            builder.AddAttribute(25, "onchange", EventCallback.Factory.CreateBinder(this, (int value) => style = value, style));
            builder.SetUpdatesAttributeName("value");
            if (styleOptions != null)
            {
                // Option values are the array indices, so the bound style receives 0 to 4 rather
                // than the displayed text.
                for (int i = 0; i < styleOptions.Length; i++)
                {
                    builder.OpenElement(26, "option");
                    builder.AddAttribute(27, "value", i);
                    builder.AddContent(28, styleOptions[i]);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(29, "\r\n                ");

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "form-group");
            builder.OpenElement(32, "label");
            builder.AddAttribute(33, "class", formLabelClasses);
            builder.AddAttribute(34, "for", "pass");
            builder.AddContent(35, Loc["Pass Value"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(36, "\r\n                    ");
            builder.OpenElement(37, "input");
            builder.AddAttribute(38, "id", "pass");
            builder.AddAttribute(39, "type", "number");
            builder.AddAttribute(40, "class", inputTextClasses);
            // The value is formatted and parsed with the invariant culture so the number input
            // reads the same under any UI culture.
            builder.AddAttribute(41, "value", BindConverter.FormatValue(passValue, CultureInfo.InvariantCulture));
            builder.AddAttribute(42, "onchange", EventCallback.Factory.CreateBinder(this, (int value) => passValue = value, passValue, CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(43, "\r\n                ");

            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "form-group");
            builder.OpenElement(46, "label");
            builder.AddAttribute(47, "class", formLabelClasses);
            builder.AddAttribute(48, "for", "n95");
            builder.AddContent(49, Loc["N95"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(50, "\r\n                    <br>\r\n                    ");
            builder.OpenElement(51, "input");
            builder.AddAttribute(52, "id", "n95");
            builder.AddAttribute(53, "type", "checkbox");
            // In edit mode the box starts from the stored N95 flag; in create mode no checked
            // attribute is written, so it starts unticked and n95 follows the change event.
            if (showN95Checked)
            {
                builder.AddAttribute(54, "checked", n95);
            }
            builder.AddAttribute(55, "class", "");
            builder.AddAttribute(56, "value", BindConverter.FormatValue(n95));
            builder.AddAttribute(57, "onchange", EventCallback.Factory.CreateBinder(this, (bool value) => n95 = value, n95));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(58, "\r\n                ");

            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "form-group");
            builder.OpenElement(61, "label");
            builder.AddAttribute(62, "class", formLabelClasses);
            builder.AddAttribute(63, "for", "approval");
            // The label marks the approval number optional, and ValidateDetails indeed never
            // checks approvalNo.
            builder.AddContent(64, labelTextForApprovalField());
            builder.CloseElement();
            builder.AddMarkupContent(65, "\r\n                    ");
            builder.OpenElement(66, "input");
            builder.AddAttribute(67, "id", "approval");
            builder.AddAttribute(68, "type", "text");
            builder.AddAttribute(69, "class", inputTextClasses);
            builder.AddAttribute(70, "value", BindConverter.FormatValue(approvalNo));
            builder.AddAttribute(71, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => approvalNo = value, approvalNo));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Loads the manufacturer list first so the dropdown and the later Id lookups have data,
        /// then fills the fields from respirator_ in edit mode.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {

            var manu = await ApiClient.Respirator_ListManufacturersAsync();
            manufacturers = manu.ToList();
            // Sorted by name so the dropdown lists manufacturers alphabetically.
            manufacturers = manufacturers.OrderBy(m => m.Name).ToList();
            if (respirator_ != null)
            {
                manufacturerId = respirator_.ManufacturerId;
                model = respirator_.Model;
                // Stored style text is mapped to a dropdown index, for example "Full Face" to 1.
                style = getSelectedStyle(respirator_.Style);
                n95 = respirator_.N95;
                // Converted to int because the pass value input is bound as an integer.
                passValue = (int)respirator_.FitFactorPassLevel;
                approvalNo = respirator_.ApprovalNIOSH;
            }

            StateHasChanged();
        }

        /// <summary>
        /// The parameter hides the style property here. "Half Face" is treated as "Half Mask", then
        /// the text is matched case-insensitively, so "half face" gives 0 and "full face" gives 1;
        /// any unmatched text, such as "Visor", gives 4, the "Other" entry.
        /// </summary>
        private int getSelectedStyle(string style)
        {
            if (string.Equals(style, "Half Face", StringComparison.OrdinalIgnoreCase))
            {
                style = "Half Mask";
            }
            int idx = Array.FindIndex(styleOptions, t => t.Equals(style, StringComparison.InvariantCultureIgnoreCase));
            // FindIndex returns -1 when nothing matches, which falls back to "Other".
            if (idx == -1)
            {
                return 4;
            }
            return idx;
        }

        /// <summary>
        /// Closes the modal as cancelled, without saving anything.
        /// </summary>
        protected async Task Cancel()
        {
            await BlazoredModal.CancelAsync();
        }

        /// <summary>
        /// Create path. On success the modal closes with Ok(true) and the method returns early; any
        /// failure, from validation or from SubmitRespirator, falls through to show the message for
        /// the current errorType.
        /// </summary>
        protected async Task Confirm()
        {
            formHasErrors = false;
            if (ValidateDetails())
            {
                if (await SubmitRespirator())
                {
                    await BlazoredModal.CloseAsync(ModalResult.Ok<bool>(true));
                    return;
                }
            }

            formHasErrors = true;
            errorMessage = ErrorMessage(errorType);
        }

        /// <summary>
        /// Edit path, matching Confirm except that it saves through EditRespirator, which sends the
        /// existing Id.
        /// </summary>
        protected async Task Update()
        {
            formHasErrors = false;
            if (ValidateDetails())
            {
                if (await EditRespirator())
                {
                    await BlazoredModal.CloseAsync(ModalResult.Ok<bool>(true));
                    return;
                }
            }

            formHasErrors = true;
            errorMessage = ErrorMessage(errorType);
        }

        /// <summary>
        /// The explicit StateHasChanged re-renders the manufacturer field in its other mode.
        /// </summary>
        protected void ToggleEnteringNewManufacturer()
        {
            isEnteringNewManufacturer = !isEnteringNewManufacturer;
            StateHasChanged();
        }

        /// <summary>
        /// Checks run in order and the first failure wins: with an empty model and a pass value of
        /// -5, only ModelEmpty is reported. Returns true only when every check passes.
        /// </summary>
        private bool ValidateDetails()
        {
            // In new-name mode only the typed name is checked, so a stale manufacturerId does not
            // matter; otherwise the dropdown choice must be non-zero.
            if (isEnteringNewManufacturer)
            {
                if (string.IsNullOrWhiteSpace(newManufacturerName))
                {
                    errorType = ErrorMessageCreateRespriator.ManufactorerWhiteSpace;
                    return false;
                }
            }
            else
            {
                if (manufacturerId == 0)
                {
                    errorType = ErrorMessageCreateRespriator.ManufactorerEmpty;
                    return false;
                }
            }

            if (string.IsNullOrWhiteSpace(model))
            {
                errorType = ErrorMessageCreateRespriator.ModelEmpty;
                return false;
            }

            if (style < 0)
            {
                errorType = ErrorMessageCreateRespriator.StyleEmpty;
                return false;
            }

            // Both bounds are inclusive, so 0 and 100000 pass while 100001 fails.
            if (passValue < 0 || passValue > 100000)
            {
                errorType = ErrorMessageCreateRespriator.PassValueIncorrect;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the tenant from the current organization, resolves a typed manufacturer if needed,
        /// then sends the update. Returns false without calling the API when manufacturerId matches
        /// no loaded manufacturer.
        /// </summary>
        private async Task<bool> EditRespirator()
        {
            bool result = false;
            try
            {
                // The tenant id from this call is stamped on both a new manufacturer and the
                // respirator.
                var Orginfo = await ApiClient.Organization_GetCurrentOrgInfoAsync();
                if (isEnteringNewManufacturer)
                {
                    // If manufacturer creation fails, nothing is saved and false is returned.
                    if (!await HandleManufacturerCreation(Orginfo)) return result;
                }
                // After HandleManufacturerCreation, manufacturerId and the refreshed list both
                // hold the new manufacturer, so this lookup finds it.
                var currentManu = manufacturers.Where(m => m.Id == manufacturerId).FirstOrDefault();
                if (currentManu != null) 
                {
                    // Description is manufacturer, model and style text joined and upper-cased:
                    // manufacturer "Alpha", model "x1" and style 1 give "ALPHA X1 FULL FACE".
                    var description = $"{currentManu.Name} {model} {styleOptions[style]}".ToUpper();
                    var respirator = new RespiratorModel()
                    {
                        Id = (respirator_?.Id) ?? 0,
                        _tenantId = Orginfo.TenantId,
                        ManufacturerId = currentManu.Id,
                        Model = model,
                        Style = styleOptions[style],
                        Description = description,
                        FitFactorPassLevel = passValue,
                        N95 = n95,
                        ApprovalNIOSH = approvalNo,
                        Manufacturer = new RespiratorManufacturerModel() 
                        { 
                            Id = currentManu.Id,
                            Name = currentManu.Name
                        }
                    };
                    await ApiClient.Respirator_UpdateAsync(respirator);
                    result = true;
                }
            }
            catch (SwaggerException ex)
            {
                logger.Error(ex, ex.Message);
                Console.WriteLine(ex.Message);
                // The native client inspects the message text, while other environments use the
                // HTTP status code.
                if (AppState.EnvironmentType == EnvironmentType.BlazorNative)
                {
                    if (ex.Message.Contains("duplicate"))
                    {
                        errorType = ErrorMessageCreateRespriator.Duplicate;
                    }
                    else if (ex.Message.Contains("Unauthorized"))
                    {
                        errorType = ErrorMessageCreateRespriator.UnAuthorized;
                    }
                }
                else // its server side
                {
                    // A 400 response is reported as a duplicate and 401 as unauthorized; other
                    // codes leave errorType as it was.
                    if (ex.StatusCode == 400)
                    {
                        errorType = ErrorMessageCreateRespriator.Duplicate;
                    }
                    else if (ex.StatusCode == 401)
                    {
                        errorType = ErrorMessageCreateRespriator.UnAuthorized;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Same flow as EditRespirator but for a new record: no Id and no nested Manufacturer are
        /// sent, and the API create call is used.
        /// </summary>
        private async Task<bool> SubmitRespirator()
        {
            var result = false;
            try
            {
                var Orginfo = await ApiClient.Organization_GetCurrentOrgInfoAsync();

                // A typed manufacturer name must become a manufacturerId before the lookup below
                // can succeed.
                if (isEnteringNewManufacturer)
                {
                    // A failed creation returns false without saving anything.
                    if (!await HandleManufacturerCreation(Orginfo)) return result;
                }

                var currentManu =
                    manufacturers.Where(m => m.Id == manufacturerId)
                        .FirstOrDefault();

                // If the id matches no loaded manufacturer the method returns false without
                // calling the API.
                if (currentManu != null)
                {
                    var description = $"{currentManu.Name} {model} {styleOptions[style]}".ToUpper();

                    var respirator = new RespiratorModel()
                    {
                        _tenantId = Orginfo.TenantId,
                        ManufacturerId = currentManu.Id,
                        Model = model,
                        Style = styleOptions[style],
                        Description = description,
                        FitFactorPassLevel = passValue,
                        N95 = n95,
                        ApprovalNIOSH = approvalNo
                    };

                    await ApiClient.Respirator_CreateAsync(respirator);
                    result = true;
                }
            }
            catch (SwaggerException ex)
            {
                logger.Error(ex, ex.Message);
                Console.WriteLine(ex.Message);

                if (AppState.EnvironmentType == EnvironmentType.BlazorNative)
                {
                    if (ex.Message.Contains("duplicate"))
                    {
                        errorType = ErrorMessageCreateRespriator.Duplicate;
                    }
                    else if (ex.Message.Contains("Unauthorized"))
                    {
                        errorType = ErrorMessageCreateRespriator.UnAuthorized;
                    }
                }
                else // its server side
                {
                    if (ex.StatusCode == 400)
                    {
                        errorType = ErrorMessageCreateRespriator.Duplicate;
                    }
                    else if (ex.StatusCode == 401)
                    {
                        errorType = ErrorMessageCreateRespriator.UnAuthorized;
                    }
                }
            }

            return result;
        }



        /// <summary>
        /// Reuses an existing manufacturer whose name matches the typed text exactly, otherwise
        /// creates one. Matching is ordinal and case-sensitive, so "alpha" does not match "Alpha"
        /// and a new record is requested.
        /// </summary>
        private async Task<bool> HandleManufacturerCreation(OrgInfoModel orgInfoModel)
        {
            var result = false;
            if (manufacturers.Where(m => m.Name == newManufacturerName).FirstOrDefault() is
                { } match)
            {
                // No API call is made on a match; the save methods look this id up in
                // manufacturers.
                manufacturerId = match.Id;
                result = true;
            }
            else
            {
                try
                {
                    var newManu = new RespiratorManufacturerModel()
                    {
                        Name = newManufacturerName,
                        _tenantId = orgInfoModel.TenantId
                    };
                    // The returned id becomes the selection, and the list is reloaded so the save
                    // methods' lookup by id can find the new entry.
                    manufacturerId = await ApiClient.Respirator_CreateManufacturerAsync(newManu);
                    var manu = await ApiClient.Respirator_ListManufacturersAsync();
                    // If a later step fails and the user submits again, the reloaded list can
                    // already hold this name, so the first branch reuses it instead of creating
                    // another.
                    manufacturers = manu.ToList();
                    result = true;
                }
                catch (Exception ex)
                {
                    logger.Error(ex, ex.Message);
                    Console.WriteLine(ex.Message);
                    errorType = ErrorMessageCreateRespriator.Default;
                }
            }

            return result;
        }

    /* TRANSLATIONS */

        private string manufacturerSwapCaptionText()
        {
            // In new-name mode the caption offers choosing from the list; otherwise it offers
            // entering a custom name.
            return isEnteringNewManufacturer
                ? Loc["Want to choose"].Value
                : Loc["Dont see"].Value;
        }

        private string manufacturerSwapButtonText()
        {
            // Link text names the mode the click switches to.
            return isEnteringNewManufacturer
                ? Loc["Select from list"].Value
                : Loc["Enter custom"].Value;
        }

        private string labelTextForApprovalField()
        {
            // Built as the localized label followed by the localized "optional" in parentheses.
            return "" + Loc["NIOSH Approval"].Value + " (" + Loc["optional"].Value + ")";
        }

        /// <summary>
        /// Joins the localized "Error Submitting" prefix and a localized reason with a space; the +
        /// operator turns each LocalizedString into its text. For example Duplicate gives the
        /// prefix followed by the "Duplicate" entry.
        /// </summary>
        private string ErrorMessage(ErrorMessageCreateRespriator error)
        {
            var prefix = Loc["Error Submitting"];

            switch (error)
            {
                case ErrorMessageCreateRespriator.UnAuthorized:
                    return prefix + " " + Loc["UnAuthorized"];
                case ErrorMessageCreateRespriator.Duplicate:
                    return prefix + " " + Loc["Duplicate"];
                case ErrorMessageCreateRespriator.ManufactorerWhiteSpace:
                    return prefix + " " + Loc["ManufWhiteSpace"];
                case ErrorMessageCreateRespriator.ManufactorerEmpty:
                    return prefix + " " + Loc["ManufEmpty"];
                case ErrorMessageCreateRespriator.ModelEmpty:
                    return prefix + " " + Loc["ModelEmpty"];
                case ErrorMessageCreateRespriator.StyleEmpty:
                    return prefix + " " + Loc["StyleEmpty"];
                case ErrorMessageCreateRespriator.PassValueIncorrect:
                    return prefix + " " + Loc["PassValueIncorrect"];
                // Default, and any value not listed above, falls back to asking the user to review
                // the fields.
                default:
                    return prefix + " " + Loc["ReviewFields"];
            }
        }
    }
}
