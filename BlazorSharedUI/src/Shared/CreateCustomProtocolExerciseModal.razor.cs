/*
 * A Blazored modal form for viewing, creating or editing a protocol exercise. It covers the name,
 * mask sample, notes and animation choice, and shows a preview image for the chosen animation. The
 * input binders write straight into the exerciseModel parameter, and the preview path is
 * recomputed whenever the name or the animation changes. On submit, ValidateExerciseProtocolModel
 * sets the isError and errorType pair that the render reads. Only valid input reaches the API
 * create or update call, and only a successful call closes the modal with an Ok result.
 * OnInitialized fills the animation list whose positions the select posts back.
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
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace BlazorSharedUI.Shared
{
    [Authorize]
    public class CreateCustomProtocolExerciseModal : ComponentBase
    {
        /// <summary>
        /// Static logger shared by every instance and tagged with this type. CreateExercise uses it
        /// only to record API failures.
        /// </summary>
        private static readonly Serilog.ILogger logger = Serilog.Log.ForContext<CreateCustomProtocolExerciseModal>();

        /// <summary>
        /// The factory is asked for a client on each access, so every API call in CreateExercise
        /// goes through ClientFactory.GetClient().
        /// </summary>
        protected IClient ApiClient => ClientFactory.GetClient();

        [Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; } = null!;
        [Inject] private BaseClientFactory ClientFactory { get; set; } = null!;

        [Inject] IStringLocalizer<CreateCustomProtocolExerciseModal> Loc { get; set; } = null!;
        [Inject] IAppState AppState { get; set; } = null!;

        /// <summary>
        /// Supplied by the Blazored modal host that shows this component. Cancel and Confirm close
        /// the modal through it.
        /// </summary>
        [CascadingParameter] BlazoredModalInstance BlazoredModal { get; set; } = null!;

        /// <summary>
        /// The binders assign to this object's properties in place, so the caller's instance holds
        /// the edits as soon as they are made, even if the modal is later cancelled.
        /// </summary>
        [Parameter] public ProtocolExerciseModel exerciseModel { get; set; } = null!;
        /// <summary>
        /// When false, every input, the select and Submit are disabled and the "ViewExercise" title
        /// is shown instead of the add heading.
        /// </summary>
        [Parameter] public bool isEditing { get; set; }
        /// <summary>
        /// Copied into exerciseModel only on the create path of CreateExercise.
        /// </summary>
        [Parameter] public int ProtocolId { get; set; }

        /// <summary>
        /// Rendered as the notes textarea's maxlength, so the browser caps the input at 4096
        /// characters.
        /// </summary>
        protected int maxCharMessage = 4096;

        /// <summary>
        /// Set together with errorType by ValidateExerciseProtocolModel and read by BuildRenderTree
        /// to decide which error paragraph appears.
        /// </summary>
        private bool isError;

        /// <summary>
        /// The default of this field is the first enum member, NameIsNullOrEmpty, so the render
        /// checks isError before trusting its value.
        /// </summary>
        private ErrorExerciseModel errorType;

        /// <summary>
        /// GetImageForExercise joins this prefix to the model's image file name with no separator
        /// of its own.
        /// </summary>
        private readonly string nativeFolderLoc = "_content/BlazorSharedUI";

        private readonly string formLabelBoldClasses = "text-melnelix-black exo-600 font-size-12";
        private readonly string inputSelectClasses = "form-control radius-8 exo-600 font-size-12";
        private readonly string inputTextClasses = "form-control radius-8";
        private readonly string buttonPrimaryClasses = "exo-700 btn btn-melnelix-primary";
        private readonly string buttonSecondaryClasses = "exo-700 btn btn-melnelix-default";
        private readonly string formLabelClasses = "text-melnelix-black exo-400 font-size-12";
        private readonly string titleLabelClasses = "exo-700 font-size-24 text-melnelix-black";

        /// <summary>
        /// Filled once in OnInitialized. Each entry's list position is the value its option posts,
        /// and its Name is the resource key stored as AnimationKey.
        /// </summary>
        private List<LocalizedString> exerciseOption = new();

        /// <summary>
        /// Wraps Name so that every committed change to the name input also refreshes the preview
        /// image.
        /// </summary>
        private string NameBind
        {
            get => exerciseModel.Name;
            set
            {
                exerciseModel.Name = value;
                UpdateImagePreview();
            }
        }

        /// <summary>
        /// Stays null until OnInitialized first runs UpdateImagePreview.
        /// </summary>
        private string? currentImagePath;

        /// <summary>
        /// Hand-built render tree. Each sequence number is a constant tied to its position in the
        /// code, which Blazor's diff relies on. Any new element needs its own fixed number, and the
        /// loop reuses 70–72 because those belong to one position.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");

            if (isEditing)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", titleLabelClasses);
                builder.AddContent(4, Loc["AddExercise"].Value);
                builder.CloseElement();

                builder.OpenElement(5, "span");
                builder.AddAttribute(6, "class", "my-2");
                builder.AddAttribute(7, "style", "display: inline-block;");
                builder.AddContent(8, Loc["ExerciseDetails"].Value);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", titleLabelClasses + " mb-3");
                builder.AddContent(11, Loc["ViewExercise"].Value);
                builder.CloseElement();
            }

            // Exercise name
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "form-group");
            builder.OpenElement(14, "label");
            builder.AddAttribute(15, "class", formLabelBoldClasses);
            builder.AddAttribute(16, "for", "exerciseName");
            builder.AddContent(17, Loc["ExerciseName"].Value);
            builder.CloseElement();
            builder.OpenElement(18, "input");
            builder.AddAttribute(19, "type", "text");
            builder.AddAttribute(20, "class", inputTextClasses);
            builder.AddAttribute(21, "id", "exerciseName");
            builder.AddAttribute(22, "disabled", !isEditing);
            // This value, the onchange binder and SetUpdatesAttributeName together act like @bind.
            // The model is updated when the input commits its change, not on each keystroke.
            builder.AddAttribute(23, "value", BindConverter.FormatValue(NameBind));
            builder.AddAttribute(24, "onchange", EventCallback.Factory.CreateBinder(this, value => NameBind = value, NameBind));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            // Only the name error is shown here. Any other validation error renders under its own
            // field.
            if (isError && errorType == ErrorExerciseModel.NameIsNullOrEmpty)
            {
                builder.OpenElement(25, "div");
                builder.OpenElement(26, "p");
                builder.AddAttribute(27, "class", "text-red");
                builder.AddContent(28, errorMessageString(errorType));
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            // Mask sample
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "form-group");
            builder.OpenElement(31, "label");
            builder.AddAttribute(32, "class", formLabelBoldClasses);
            builder.AddAttribute(33, "for", "maskSample");
            builder.AddContent(34, Loc["MaskSample"].Value);
            builder.CloseElement();
            builder.OpenElement(35, "input");
            builder.AddAttribute(36, "type", "number");
            builder.AddAttribute(37, "class", inputTextClasses);
            builder.AddAttribute(38, "id", "maskSample");
            builder.AddAttribute(39, "disabled", !isEditing);
            // Invariant culture keeps the number text culture-independent, both when the value is
            // written out and when it is parsed back by the binder.
            builder.AddAttribute(40, "value", BindConverter.FormatValue(exerciseModel.MaskSample, CultureInfo.InvariantCulture));
            builder.AddAttribute(41, "onchange", EventCallback.Factory.CreateBinder(this, value => exerciseModel.MaskSample = value, exerciseModel.MaskSample, CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            // Shown only when validation stopped on a negative mask sample.
            if (isError && errorType == ErrorExerciseModel.MaskSampleNegativeValue)
            {
                builder.OpenElement(42, "div");
                builder.OpenElement(43, "p");
                builder.AddAttribute(44, "class", "text-red");
                builder.AddContent(45, errorMessageString(errorType));
                builder.CloseElement();
                builder.CloseElement();
            }

            // Notes
            builder.OpenElement(46, "div");
            builder.OpenElement(47, "label");
            builder.AddAttribute(48, "class", formLabelClasses);
            builder.AddAttribute(49, "for", "notes");
            builder.AddContent(50, SharedLoc["Notes"].Value);
            builder.CloseElement();
            builder.OpenElement(51, "textarea");
            builder.AddAttribute(52, "rows", "5");
            builder.AddAttribute(53, "class", inputTextClasses);
            builder.AddAttribute(54, "maxlength", maxCharMessage);
            builder.AddAttribute(55, "id", "notes");
            builder.AddAttribute(56, "disabled", !isEditing);
            builder.AddAttribute(57, "value", BindConverter.FormatValue(exerciseModel.Description));
            builder.AddAttribute(58, "onchange", EventCallback.Factory.CreateBinder(this, value => exerciseModel.Description = value, exerciseModel.Description));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            // Animation
            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "form-group");
            builder.OpenElement(61, "label");
            builder.AddAttribute(62, "class", formLabelBoldClasses);
            builder.AddAttribute(63, "for", "style");
            builder.AddContent(64, Loc["Animation"].Value);
            builder.CloseElement();
            builder.OpenElement(65, "select");
            // The select has no value binding. Its change is handled by UpdateAnimKey, which
            // receives the posted option index.
            builder.AddAttribute(66, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, UpdateAnimKey));
            builder.AddAttribute(67, "id", "style");
            builder.AddAttribute(68, "class", inputSelectClasses);
            builder.AddAttribute(69, "disabled", !isEditing);
            if (exerciseOption != null)
            {
                for (int index = 0; index < exerciseOption.Count; index++)
                {
                    builder.OpenElement(70, "option");
                    // The option posts its list index rather than its localized text, so changing
                    // the UI language does not change which key is stored.
                    builder.AddAttribute(71, "value", index);
                    builder.AddContent(72, exerciseOption[index]);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();

            // Animation preview
            builder.OpenElement(73, "div");
            builder.OpenElement(74, "div");
            builder.AddAttribute(75, "class", "container");
            builder.OpenElement(76, "div");
            builder.AddAttribute(77, "class", "row");
            builder.OpenElement(78, "label");
            builder.AddAttribute(79, "class", formLabelClasses);
            builder.AddContent(80, Loc["AnimationPreview"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(81, "div");
            builder.AddAttribute(82, "class", "row");
            builder.OpenElement(83, "img");
            // Preview source is built from the prefix plus the model's image file, as set by the
            // last UpdateImagePreview call.
            builder.AddAttribute(84, "src", currentImagePath);
            builder.AddAttribute(85, "class", "img-fluid h-25 w-25");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Buttons
            builder.OpenElement(86, "div");
            builder.AddAttribute(87, "class", "d-flex justify-content-end mt-3");
            builder.OpenElement(88, "button");
            // Cancel stays enabled in view mode, where it is the form's own way to close the
            // modal.
            builder.AddAttribute(89, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(90, "class", buttonSecondaryClasses);
            builder.AddContent(91, SharedLoc["Cancel"].Value);
            builder.CloseElement();
            builder.OpenElement(92, "button");
            builder.AddAttribute(93, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateExercise));
            builder.AddAttribute(94, "class", "ml-3 " + buttonPrimaryClasses);
            // Submit is disabled outside edit mode, so CreateExercise is not reachable from the
            // view-only form.
            builder.AddAttribute(95, "disabled", !isEditing);
            builder.AddContent(96, SharedLoc["Submit"].Value);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Runs once after parameters are set, so exerciseModel must already be supplied for
        /// UpdateImagePreview. The Add order fixes the indexes, from 0 for Default through 8 for
        /// Normal.
        /// </summary>
        protected override void OnInitialized()
        {
            UpdateImagePreview();
            exerciseOption.Add(Loc["Default"]);
            exerciseOption.Add(Loc["BendingOver"]);
            exerciseOption.Add(Loc["Talking"]);
            exerciseOption.Add(Loc["SideToSide"]);
            exerciseOption.Add(Loc["Grimace"]);
            exerciseOption.Add(Loc["Jog"]);
            exerciseOption.Add(Loc["UpDown"]);
            exerciseOption.Add(Loc["Deep"]);
            exerciseOption.Add(Loc["Normal"]);
        }

        /// <summary>
        /// Closes the modal with a cancelled result. No API call is made, but any edits already
        /// written into exerciseModel remain.
        /// </summary>
        protected async Task Cancel()
        {
            await BlazoredModal.CancelAsync();
        }

        /// <summary>
        /// Closes with Ok(true). Only CreateExercise calls it, after a successful API call.
        /// </summary>
        protected async Task Confirm()
        {
            await BlazoredModal.CloseAsync(ModalResult.Ok(true));
        }

        private string GetUrlPrefix()
        {
            return nativeFolderLoc;
        }

        /// <summary>
        /// StateHasChanged queues a re-render so the img picks up the new path. This runs from the
        /// name setter, the select handler and initialization.
        /// </summary>
        private void UpdateImagePreview()
        {
            currentImagePath = GetImageForExercise();
            StateHasChanged();
        }

        /// <summary>
        /// The select posts the option's position in exerciseOption, not its text. Position 0
        /// ("Default") and anything that fails to parse leave AnimationKey null; any other position
        /// stores the resource key at that position (for example "BendingOver"), whatever the UI
        /// language, so the list order in OnInitialized must match the rendered options.
        /// </summary>
        private void UpdateAnimKey(ChangeEventArgs e)
        {
            exerciseModel.AnimationKey = null;

            // For example, a posted value of "3" parses to 3, which is greater than 0, so
            // exerciseOption[3].Name, "SideToSide", is stored.
            if (int.TryParse(e.Value?.ToString(), out int selectedValue) && selectedValue > 0)
            {
                exerciseModel.AnimationKey = exerciseOption[selectedValue].Name;
                StateHasChanged();
            }

            UpdateImagePreview();
        }

        /// <summary>
        /// Builds the preview path by joining the fixed prefix and the file name the model chooses.
        /// </summary>
        private string GetImageForExercise()
        {
            return GetUrlPrefix() + exerciseModel.GetImageFileForExerciseName();
        }

        /// <summary>
        /// Runs its checks in order and stops at the first failure, so a blank name with a negative
        /// mask sample reports only the name error. isError is set up front, so every early return
        /// leaves it true.
        /// </summary>
        private bool ValidateExerciseProtocolModel()
        {
            isError = true;

            if (string.IsNullOrEmpty(exerciseModel.Name))
            {
                errorType = ErrorExerciseModel.NameIsNullOrEmpty;
                return false;
            }

            // Zero passes this check. A value such as -1 sets the mask sample error.
            if (exerciseModel.MaskSample < 0)
            {
                errorType = ErrorExerciseModel.MaskSampleNegativeValue;
                return false;
            }

            // Reached only when every check has passed, which clears any error shown earlier.
            isError = false;

            return true;
        }

        /// <summary>
        /// If the API call throws, the failure is logged, Confirm is never reached and the modal
        /// stays open with the user's input intact.
        /// </summary>
        public async Task CreateExercise()
        {
            // When validation fails, the form re-renders so the error paragraph appears, and no
            // API call is made.
            if (!ValidateExerciseProtocolModel())
            {
                StateHasChanged();
                return;
            }

            try
            {
                // An update needs both edit mode and an existing Id. Edit mode with Id 0 therefore
                // takes the create path and receives this component's ProtocolId.
                if (isEditing && exerciseModel.Id > 0)
                {
                    await ApiClient.Protocol_UpdateExerciseAsync(exerciseModel);
                }
                else 
                {
                    exerciseModel.ProtocolId = ProtocolId;
                    await ApiClient.Protocol_CreateExerciseAsync(exerciseModel);
                }
            }
            catch (System.Exception ex)
            {
                logger.Error(ex, ex.Message);
                return;
            }

            // Re-renders before the modal closes.
            StateHasChanged();

            await Confirm();
        }

        /// <summary>
        /// Maps each error to its localized message. The default branch covers any value outside
        /// the two named members.
        /// </summary>
        private string errorMessageString(ErrorExerciseModel errorType)
        {
            return errorType switch
            {
                ErrorExerciseModel.NameIsNullOrEmpty => Loc["NameIsNullOrEmpty"].Value,
                ErrorExerciseModel.MaskSampleNegativeValue => Loc["MaskSampleNegativeValue"].Value,
                _ => Loc["ErrorWithExercise"].Value,
            };
        }

        /// <summary>
        /// The member order matters, because the zero value NameIsNullOrEmpty is the field default
        /// that isError guards against.
        /// </summary>
        public enum ErrorExerciseModel
        {
            NameIsNullOrEmpty,
            MaskSampleNegativeValue
        }
    }
}
