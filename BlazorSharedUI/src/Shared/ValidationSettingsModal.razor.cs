/*
 * Renders a modal dialog in which an authorized user edits eight validation-check thresholds, four
 * for a normal mode and four for an N95 mode, and stores them through the injected app state. On
 * initialization the saved settings are fetched and all eight saved values are copied into the
 * Validation model that backs the EditForm. Two mode buttons flip Setting.isN95Mode and re-render,
 * so the form shows only that mode's four fields while the other four keep their values in the
 * model. Each field has a reset button routed through onDefault. A valid submit saves the mode
 * flag with all eight values and then closes the modal with an Ok result, while Cancel closes it
 * without saving.
 */
using BlazorSharedUI.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.ComponentModel.DataAnnotations;
using Blazored.Modal;
using Blazored.Modal.Services;
using System.Net.Http;
using Microsoft.Extensions.Localization;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace BlazorSharedUI.Shared {
    /// <summary>
    /// Markup is built in code through BuildRenderTree rather than Razor markup, so each element
    /// and component is added with an explicit sequence number. The modal host supplies the
    /// BlazoredModal instance as a cascading parameter.
    /// </summary>
    [Authorize]
    public class ValidationSettingsModal : ComponentBase
    {
        /// <summary>
        /// These bounds only feed the localized hint text under each field; the limits actually
        /// enforced are the Range attributes on Validation, and the two currently hold the same
        /// numbers, so keep them in step when changing either.
        /// </summary>
        protected const int minAmbientMin = 350;
        protected const int mimAmbientMax = 2000;
        protected const int highAmbientMin = 1000;
        protected const int highAmbientMax = 200000;
        protected const int zeroCheckMin = 1;
        protected const int zeroCheckMax = 30;
        protected const int fitFactorCheckMin = 10000;

        /// <summary>
        /// N95-mode counterparts of the bounds above, shown in the hints while N95 mode is
        /// selected.
        /// </summary>
        protected const int minAmbientMinN95 = 0;
        protected const int minAmbientMaxN95 = 100;
        protected const int highAmbientMinN95 = 1000;
        protected const int highAmbientMaxN95 = 200000;
        protected const int zeroCheckMinN95 = 0;
        protected const int zeroCheckMaxN95 = 30;
        protected const int fitFactorCheckMinN95 = 50;

        /// <summary>
        /// Exactly one of the two mode buttons gets SelectedModeClass; its selected-text class
        /// draws the underline defined in ModalStyles.
        /// </summary>
        private const string SelectedModeClass = "exo-600 btn btn-melnelix-text-black selected-text";
        private const string UnselectedModeClass = "exo-400 btn btn-melnelix-text";

        /// <summary>
        /// Emitted as raw markup at the end of the render tree; defines selected-text and
        /// btn-default, which the mode buttons and the per-field reset buttons use.
        /// </summary>
        private const string ModalStyles = @"<style>
    .selected-text {
        text-decoration: underline;
        text-decoration-color:  #29abe2; 
        text-decoration-thickness: 2px;
        text-underline-offset: 2px; 
    }

.btn-default {
    color: #52575C;
    background-color: transparent;
    border-color: transparent;
    height: 15px;
    display: inline-block;
}

.btn-default:hover {
            background-color: white; /* Background color on hover */
        }

</style>

";

        /// <summary>
        /// Colours the validation-message text and the valid, invalid and modified classes that
        /// Blazor input components set on themselves from the EditContext field state.
        /// </summary>
        private const string ValidationStyles = @"<style>
    .validation-message {
        color: red;
    }

    input.invalid,
    textarea.invalid,
    select.invalid {
        border-color: red;
    }

    input.valid.modified,
    text.valid.modified,
    select.valid.modified {
        border-color: limegreen;
    }
</style>";

        /// <summary>
        /// Used by Cancel and Save to close the hosting modal; it is only set when the component is
        /// rendered inside a Blazored modal.
        /// </summary>
        [CascadingParameter]
        BlazoredModalInstance BlazoredModal { get; set; }
        [Inject]
        private IStringLocalizer<SharedResource> SharedLoc { get; set; }
        [Inject]
        private HttpClient Http { get; set; }
        [Inject]
        private IAppState AppState { get; set; }
        [Inject]
        private IStringLocalizer<ValidationSettingsModal> Loc { get; set; }
        /// <summary>
        /// EditForm model holding the edited values of both modes at once; switching mode changes
        /// which fields are shown, not what is stored here, so edits survive a mode toggle.
        /// </summary>
        private Validation validate = new Validation();
        /// <summary>
        /// Replaced in OnInitializedAsync with the Copy() of the saved settings; after that only
        /// its isN95Mode flag drives which mode is rendered and which mode is saved.
        /// </summary>
        protected ValidationSetting Setting { get; set; } = new ValidationSetting();

        private static readonly Serilog.ILogger logger = Serilog.Log.ForContext<ValidationSettingsModal>();

        /// <summary>
        /// Top-level layout: title, note, the two mode buttons, then the EditForm whose body comes
        /// from BuildFormContent, and finally the two style blocks.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container-fluid");

            builder.OpenElement(2, "h2");
            builder.AddAttribute(3, "class");
            builder.AddContent(4, Loc["Validation Check Settings"].Value);
            builder.CloseElement();

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "my-3 ml-2 mr-4");

            builder.OpenElement(7, "span");
            builder.AddAttribute(8, "class");
            builder.AddContent(9, Loc["Preferences will be saved"].Value);
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "d-flex justify-content-around m-4");
            builder.OpenElement(12, "button");
            builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NormalMode));
            // The two buttons use opposite ternaries, so exactly one appears selected for any
            // value of isN95Mode.
            builder.AddAttribute(14, "class", Setting.isN95Mode ? UnselectedModeClass : SelectedModeClass);
            builder.AddContent(15, Loc["Normal Mode"].Value);
            builder.CloseElement();
            builder.OpenElement(16, "button");
            builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, N95Mode));
            builder.AddAttribute(18, "class", Setting.isN95Mode ? SelectedModeClass : UnselectedModeClass);
            builder.AddContent(19, Loc["N95 Mode"].Value);
            builder.CloseElement();
            builder.CloseElement();

            // OnValidSubmit means Save runs only after the whole model passes validation; an
            // invalid submit just shows the messages.
            builder.OpenComponent<EditForm>(20);
            builder.AddAttribute(21, "Model", validate);
            builder.AddAttribute(22, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, Save));
            // Passing a RenderFragment<EditContext> hands the form's EditContext to
            // BuildFormContent, which needs it to decide whether Save is enabled.
            builder.AddAttribute(23, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder => BuildFormContent(formBuilder, context)));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(24, ModalStyles);
            builder.AddMarkupContent(25, ValidationStyles);
        }

        /// <summary>
        /// Runs inside the EditForm's child content with its own builder, so its sequence numbers
        /// restart at 0 without clashing with BuildRenderTree's.
        /// </summary>
        private void BuildFormContent(RenderTreeBuilder builder, EditContext context)
        {
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();
            builder.OpenComponent<ValidationSummary>(1);
            builder.CloseComponent();

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "mt-2 mb-5");
            builder.OpenElement(4, "form");
            // The two branches use different region sequence numbers, 5 to 8 and 9 to 12, so the
            // renderer's diff treats the N95 fields and the normal fields as different subtrees
            // when the mode changes.
            if (Setting.isN95Mode)
            {
                // Each call passes the current value, a setter, and an expression for the same
                // property; the expression lets the validator and ValidationMessage find the
                // field, e.g. minParticlePassLevel_n95 is checked against Range(0, 100).
                BuildSettingField(builder, 5, "minAmbient", Loc["Min Ambient"].Value,
                    validate.minParticlePassLevel_n95, value => validate.minParticlePassLevel_n95 = value, () => validate.minParticlePassLevel_n95,
                    "minParticle95", DefaultStatus.minAmb95, Loc["Min Ambient Min", minAmbientMinN95].Value);
                BuildSettingField(builder, 6, "highAmbient", Loc["High Ambient"].Value,
                    validate.highAmbientLevel_n95, value => validate.highAmbientLevel_n95 = value, () => validate.highAmbientLevel_n95,
                    "highAmb95", DefaultStatus.highAmb95, Loc["High Ambient Min", highAmbientMinN95].Value);
                BuildSettingField(builder, 7, "zeroCheck", Loc["Zero Check"].Value,
                    validate.zeroCountPassLevel_n95, value => validate.zeroCountPassLevel_n95 = value, () => validate.zeroCountPassLevel_n95,
                    "minParticle95", DefaultStatus.zeroChck95, Loc["Zero Check Range", zeroCheckMinN95, zeroCheckMaxN95].Value);
                BuildSettingField(builder, 8, "fitFactor", Loc["Fit Factor Check"].Value,
                    validate.fitFactorPassLevel_n95, value => validate.fitFactorPassLevel_n95 = value, () => validate.fitFactorPassLevel_n95,
                    "minParticle95", DefaultStatus.FitF95, Loc["Fit Factor Check Min", fitFactorCheckMinN95].Value);
            }
            else
            {
                BuildSettingField(builder, 9, "minAmbient", Loc["Min Ambient"].Value,
                    validate.minParticlePassLevel, value => validate.minParticlePassLevel = value, () => validate.minParticlePassLevel,
                    "minParticle95", DefaultStatus.minAmb, Loc["Min Ambient Min", minAmbientMin].Value);
                BuildSettingField(builder, 10, "highAmbient", Loc["High Ambient"].Value,
                    validate.highAmbientLevel, value => validate.highAmbientLevel = value, () => validate.highAmbientLevel,
                    "highAmb", DefaultStatus.highAmb, Loc["High Ambient Min", highAmbientMin].Value);
                BuildSettingField(builder, 11, "zeroCheck", Loc["Zero Check"].Value,
                    validate.zeroCountPassLevel, value => validate.zeroCountPassLevel = value, () => validate.zeroCountPassLevel,
                    "minParticle95", DefaultStatus.zeroChck, Loc["Zero Check Range", zeroCheckMin, zeroCheckMax].Value);
                BuildSettingField(builder, 12, "fitFactor", Loc["Fit Factor Check"].Value,
                    validate.fitFactorPassLevel, value => validate.fitFactorPassLevel = value, () => validate.fitFactorPassLevel,
                    "minParticle95", DefaultStatus.FitF, Loc["Fit Factor Check Min", fitFactorCheckMin].Value);
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "d-flex justify-content-end");
            builder.OpenElement(15, "button");
            builder.AddAttribute(16, "type", "button");
            builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(18, "class", "exo-700 btn btn-melnelix-default");
            builder.AddContent(19, SharedLoc["Cancel"].Value);
            builder.CloseElement();
            builder.OpenElement(20, "button");
            builder.AddAttribute(21, "type", "submit");
            // Validate() checks the whole model on every render, including the four fields of the
            // mode not shown, so an out-of-range hidden value also keeps Save disabled and shows
            // up only in the ValidationSummary.
            builder.AddAttribute(22, "disabled", !context.Validate());
            builder.AddAttribute(23, "class", "exo-700 btn btn-melnelix-primary ml-3");
            builder.AddContent(24, SharedLoc["Save"].Value);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders one labelled numeric field with its reset button, range hint and validation
        /// message; value is read at render time, setValue writes the edit back into validate, and
        /// valueField names the same property for validation.
        /// </summary>
        private void BuildSettingField(RenderTreeBuilder builder, int sequence, string inputFor, string label,
            int value, Action<int> setValue, Expression<Func<int>> valueField,
            string resetId, DefaultStatus resetStatus, string hint)
        {
            // Wrapping the field in a region scopes sequence numbers 0 to 26 to this call, which
            // lets the same helper be called several times with fixed numbers.
            builder.OpenRegion(sequence);

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");

            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "class", "text-melnelix-black exo-600 font-size-16");
            builder.AddAttribute(4, "for", inputFor);
            builder.AddContent(5, label);
            builder.CloseElement();

            // InputNumber<int> updates the model only when the text parses as an int; otherwise it
            // reports a parse error for that field and leaves the stored value as it was.
            builder.OpenComponent<InputNumber<int>>(6);
            builder.AddAttribute(7, "class", "form-control radius-8");
            builder.AddAttribute(8, "id", "identifier");
            builder.AddAttribute(9, "required", "true");
            builder.AddAttribute(10, "Value", value);
            // Because the callback's receiver is this component, the component re-renders after
            // setValue runs, which feeds the new value back into Value.
            builder.AddAttribute(11, "ValueChanged", EventCallback.Factory.Create<int>(this, setValue));
            // Input components require ValueExpression to identify the bound field in the
            // EditContext; without it the component throws when rendered.
            builder.AddAttribute(12, "ValueExpression", valueField);
            builder.CloseComponent();

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "row d-flex text-align-right");
            builder.OpenElement(15, "button");
            builder.AddAttribute(16, "type", "button");
            // The lambda captures this field's resetStatus, so each reset button restores only its
            // own field.
            builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => onDefault(resetStatus)));
            builder.AddAttribute(18, "id", resetId);
            builder.AddAttribute(19, "class", " btn-default font-size-12 selected-text");
            builder.AddContent(20, Loc["ResetToDefault"].Value);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(21, "span");
            builder.AddAttribute(22, "class", "text-melnelix-grey exo-400 font-size-12");
            builder.AddContent(23, hint);
            builder.CloseElement();

            // Shows only the messages recorded for the property named by valueField.
            builder.OpenComponent<ValidationMessage<int>>(24);
            builder.AddAttribute(25, "For", valueField);
            builder.AddAttribute(26, "class", "text-melnelix-red exo-400 font-size-12");
            builder.CloseComponent();

            builder.CloseElement();

            builder.CloseRegion();
        }

        /// <summary>
        /// Blazor may render once before the awaited fetch completes, so the form can briefly show
        /// the initializer values from Validation, e.g. 1000 and 25000 for normal mode.
        /// </summary>
        protected override async Task OnInitializedAsync()    
        {
            base.OnInitialized();
            Setting = (await AppState.getValidationSettings()).Copy();
            validate.minParticlePassLevel = Setting.minParticlePassLevel;

            
            // Runs after the assignment above and sets all eight model values, including
            // minParticlePassLevel, from AppState.ValidationSetting.
            setValidateFromSavedSettings();
            Console.WriteLine(Setting.minParticlePassLevel);
            Console.WriteLine(Setting.fitFactorPassLevel);

            // Records the loaded normal-mode minimum ambient and fit-factor levels for diagnosis.
            logger.Information("Intial Setting min Particle Pass Level {particle}", Setting.minParticlePassLevel.ToString());
            logger.Information("Intial Setting min fit factor Pass Level {particle}", Setting.fitFactorPassLevel.ToString());
        }

        /// <summary>
        /// Dismisses the modal as cancelled; nothing is written, so edits made in validate are
        /// discarded with the component.
        /// </summary>
        private async Task Cancel() 
        {
            await BlazoredModal.CancelAsync();
        }
        
        /// <summary>
        /// Awaits the save before closing so the stored settings are updated by the time the caller
        /// receives the Ok result; the result carries an empty object as its payload.
        /// </summary>
        private async Task Save(EditContext editContext)
        {
            await setNewValidationSettings();

            await BlazoredModal.CloseAsync(ModalResult.Ok(new object()));
        }
        private async Task setNewValidationSettings()
        {
            // Both modes' values are sent whichever mode is selected; the argument order is
            // minimum, high ambient, fit factor, zero count for each mode, which differs from the
            // order of the Validation properties.
            await AppState.setValidationSettings(Setting.isN95Mode, validate.minParticlePassLevel, validate.highAmbientLevel, validate.fitFactorPassLevel, validate.zeroCountPassLevel, validate.minParticlePassLevel_n95, validate.highAmbientLevel_n95, validate.fitFactorPassLevel_n95, validate.zeroCountPassLevel_n95);
        }
        /// <summary>
        /// Reads from AppState.ValidationSetting rather than from the Setting copy; normal-mode
        /// fields first, then N95.
        /// </summary>
        private void setValidateFromSavedSettings()
        {
            validate.minParticlePassLevel = AppState.ValidationSetting.minParticlePassLevel;
            validate.highAmbientLevel = AppState.ValidationSetting.highAmbientLevel; 
            validate.fitFactorPassLevel = AppState.ValidationSetting.fitFactorPassLevel; 
            validate.zeroCountPassLevel = AppState.ValidationSetting.zeroCountPassLevel;

            
            validate.minParticlePassLevel_n95 = AppState.ValidationSetting.minParticlePassLevel_n95;
            validate.highAmbientLevel_n95 = AppState.ValidationSetting.highAmbientLevel_n95;
            validate.fitFactorPassLevel_n95 = AppState.ValidationSetting.fitFactorPassLevel_n95;
            validate.zeroCountPassLevel_n95 = AppState.ValidationSetting.zeroCountPassLevel_n95;
        }

        /// <summary>
        /// Only switches which mode is displayed and which flag will be saved; the null check skips
        /// the flag change if Setting is null, but the component still re-renders.
        /// </summary>
        protected void NormalMode()
        {
            if(Setting != null)  Setting.isN95Mode = false;

            
            StateHasChanged();
        }

        protected void N95Mode()
        {
            if (Setting != null) Setting.isN95Mode = true;

            
            StateHasChanged();
        }

        /// <summary>
        /// Sets one model field to its static default on ValidationSetting, e.g. FitF95 sets
        /// fitFactorPassLevel_n95 to fitFactorCheckDefaultN95; a value matching no case changes
        /// nothing. The change is stored only when the form is saved.
        /// </summary>
        protected void onDefault(DefaultStatus resetStatus) 
        {
            switch (resetStatus)
            {
                case DefaultStatus.minAmb:
                    validate.minParticlePassLevel = ValidationSetting.minAmbientDefault;
                    break;
                case DefaultStatus.highAmb:
                    validate.highAmbientLevel = ValidationSetting.highAmbientDefault;
                    break;
                case DefaultStatus.zeroChck:
                    validate.zeroCountPassLevel = ValidationSetting.zeroCheckDefault;
                    break;
                case DefaultStatus.FitF:
                    validate.fitFactorPassLevel = ValidationSetting.fitFactorCheckDefault;
                    break;
                case DefaultStatus.minAmb95:
                    validate.minParticlePassLevel_n95 = ValidationSetting.minAmbientDefaultN95;
                    break;
                case DefaultStatus.highAmb95:
                    validate.highAmbientLevel_n95 = ValidationSetting.highAmbientDefaultN95;
                    break;
                case DefaultStatus.zeroChck95:
                    validate.zeroCountPassLevel_n95 = ValidationSetting.zeroCheckDefaultN95;
                    break;
                case DefaultStatus.FitF95:
                    validate.fitFactorPassLevel_n95 = ValidationSetting.fitFactorCheckDefaultN95;
                    break;
            }
        
            StateHasChanged();
        }

        /// <summary>
        /// One member per editable field, the first four for normal mode and the last four for N95
        /// mode, matching the cases in onDefault.
        /// </summary>
        public enum DefaultStatus
        {
            minAmb,
            highAmb,
            zeroChck,
            FitF,
            minAmb95,
            highAmb95,
            zeroChck95,
            FitF95
        }
        /// <summary>
        /// DataAnnotations model validated by the EditForm; Range bounds are inclusive, so for
        /// example 350 and 2000 both pass for minParticlePassLevel, and the initializers here are
        /// shown only until saved values are loaded.
        /// </summary>
        public class Validation
        {
            [Required(ErrorMessage = "Please enter.")]
            [Range(350, 2000, ErrorMessage = "Ambient Particle Level must be in the range of 350 to 2000 cm3")]
            public int minParticlePassLevel { get; set; } = 1000;



            [Required(ErrorMessage = "Please enter.")]
            [Range(0, 100, ErrorMessage = "Ambient Particle Level must be in the range of 0 to 100 cm3")]
            public int minParticlePassLevel_n95 { get; set; } = 30;


            [Required(ErrorMessage = "Please enter.")]
            [Range(1000, 200000, ErrorMessage = "Ambient Particle Level must be in the range of 1000 to 200000 cm3")]
            public int highAmbientLevel { get; set; } = 30000;



            [Required(ErrorMessage = "Please enter.")]
            [Range(1000, 200000, ErrorMessage = "Ambient Particle Level must be in the range of 1000 to 200000 cm3")]
            public int highAmbientLevel_n95 { get; set; } = 30000;


            [Required(ErrorMessage = "Please enter.")]
            [Range(1, 30, ErrorMessage = "Zero Check Max Particles must be in the range of 1-30 cm3")]
            public int zeroCountPassLevel { get; set; } = 30;



            [Required(ErrorMessage = "Please enter.")]
            [Range(0, 30, ErrorMessage = "Zero Check Max Particles must be in the range of 0-30 cm3")]
            public int zeroCountPassLevel_n95 { get; set; } = 1;


            /// <summary>
            /// The upper bound of int.MaxValue makes this a minimum-only check; 10000 itself
            /// passes.
            /// </summary>
            [Required(ErrorMessage = "Please enter.")]
            [Range(10000, int.MaxValue, ErrorMessage = "Fit Factor must be greater than 10000 for Normal Mode")]
            public int fitFactorPassLevel { get; set; } = 25000;


            [Required(ErrorMessage = "Please enter.")]
            [Range(50, int.MaxValue, ErrorMessage = "Fit Factor must be greater than 50 for N95 Mode")]
            public int fitFactorPassLevel_n95 { get; set; } = 200;
        }


        
    }
}
