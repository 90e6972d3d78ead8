/*
 * Fetches the custom field definitions from the API and renders a text, number, datetime-local or
 * checkbox input for each one according to its FieldType. Each input is bound to the answer stored
 * under the field's id in the questionAnswerPair dictionary supplied by the parent.
 * OnInitializedAsync first seeds that dictionary with an empty answer per field, flagged false. It
 * then replaces entries with the person's saved answers, flagged true. Edits are written into the
 * answer objects held in the dictionary, so the parent that passed it sees them; no save call is
 * made here. Number fields also show a range hint and, when IsWithinRange fails, an error line.
 */
using Api.Client;
using Api.Client.Factories;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace BlazorSharedUI.Components
{
    [Authorize]
    public class CustomFieldDetails : ComponentBase
    {
        /// <summary>
        /// Only when true can inputs become enabled; each field's UserEditable must also allow it.
        /// </summary>
        [Parameter] public bool isEditMode { get; set; }
        /// <summary>
        /// Keyed by field id, each entry holds the answer model and a flag: false for a seeded
        /// empty answer, true for one loaded from the person's saved answers. Every render branch
        /// indexes this dictionary directly by field id, so it must be non-null and contain each
        /// listed field before any field renders.
        /// </summary>
        [Parameter] public Dictionary<int, (ManageFieldAnswerModel, bool)>? questionAnswerPair { get; set; }
        /// <summary>
        /// Stamped on every seeded answer and used to fetch that person's saved answers.
        /// </summary>
        [Parameter] public int PersonId { get; set; }
        [Parameter] public int isEditing { get; set; }

        [Inject] protected BaseClientFactory ClientFactory { get; set; }

        /// <summary>
        /// Filled only in OnInitializedAsync; until the fetch completes the loop renders nothing
        /// and only the style block is output.
        /// </summary>
        protected List<ManageFieldModel> listManageFieldModel = new();
        /// <summary>
        /// Each access calls GetClient on the factory.
        /// </summary>
        protected IClient ApiClient => ClientFactory.GetClient();

        /// <summary>
        /// Markup is chosen by FieldType; a field of any other type produces no output.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (listManageFieldModel != null)
            {
                foreach (var field in listManageFieldModel)
                {
                    if (field == null)
                    {
                        continue;
                    }

                    if (field.FieldType == FieldType.Text)
                    {
                        builder.OpenElement(0, "div");
                        builder.AddAttribute(1, "class", "form-group");
                        builder.OpenElement(2, "div");

                        builder.OpenElement(3, "span");
                        builder.AddAttribute(4, "class", "text-melnelix-black exo-400 font-size-16");
                        builder.AddContent(5, field.ShortName);
                        builder.CloseElement();
                        builder.AddMarkupContent(6, " <br> ");
                        builder.OpenElement(7, "span");
                        builder.AddAttribute(8, "class", "text-melnelix-black exo-400 font-size-13");
                        builder.AddContent(9, field.Prompt);
                        builder.CloseElement();
                        builder.AddMarkupContent(10, " <br> ");

                        builder.OpenElement(11, "input");
                        builder.AddAttribute(12, "type", "text");
                        builder.AddAttribute(13, "class", "form-control radius-8");
                        builder.AddAttribute(14, "id", "text");
                        // Inputs are locked outside edit mode, and in edit mode when the field is
                        // not user-editable.
                        builder.AddAttribute(15, "disabled", !isEditMode || !field.UserEditable);
                        // A null culture formats with the current culture; the stored answer is a
                        // string, so the value is written as is.
                        builder.AddAttribute(16, "value", BindConverter.FormatValue(questionAnswerPair[field.Id].Item1.Value, (CultureInfo)null));
                        builder.AddAttribute(17, "onchange", EventCallback.Factory.CreateBinder(this,
                            value => questionAnswerPair[field.Id].Item1.Value = value,
                            questionAnswerPair[field.Id].Item1.Value, (CultureInfo)null));
                        // This marks the onchange binder as updating "value", so the renderer
                        // keeps the DOM value in step with the bound answer.
                        builder.SetUpdatesAttributeName("value");
                        builder.CloseElement();

                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    else if (field.FieldType == FieldType.Number)
                    {
                        builder.OpenElement(18, "div");
                        builder.AddAttribute(19, "class", "form-group");
                        builder.OpenElement(20, "div");

                        builder.OpenElement(21, "span");
                        builder.AddAttribute(22, "class", "text-melnelix-black exo-400 font-size-16");
                        builder.AddContent(23, field.ShortName);
                        builder.CloseElement();
                        builder.AddMarkupContent(24, " <br> ");
                        builder.OpenElement(25, "span");
                        builder.AddAttribute(26, "class", "text-melnelix-black exo-400 font-size-13");
                        builder.AddContent(27, field.Prompt);
                        builder.CloseElement();
                        builder.AddMarkupContent(28, " <br> ");

                        builder.OpenElement(29, "span");
                        builder.AddAttribute(30, "class", "text-melnelix-black exo-400 font-size-13");
                        // The bounds are printed as stored, e.g. MinValue "1" and MaxValue "10"
                        // give "Range: [1-10]".
                        builder.AddContent(31, "Range: [");
                        builder.AddContent(32, field.MinValue);
                        builder.AddContent(33, "-");
                        builder.AddContent(34, field.MaxValue);
                        builder.AddContent(35, "]");
                        builder.CloseElement();
                        builder.AddMarkupContent(36, " ");

                        builder.OpenElement(37, "input");
                        builder.AddAttribute(38, "type", "number");
                        builder.AddAttribute(39, "class", "form-control radius-8");
                        builder.AddAttribute(40, "id", "number");
                        builder.AddAttribute(41, "disabled", !isEditMode || !field.UserEditable);
                        builder.AddAttribute(42, "min", field.MinValue);
                        builder.AddAttribute(43, "max", field.MaxValue);
                        // Invariant culture matches the dot-decimal format that number inputs use,
                        // independent of the user's culture.
                        builder.AddAttribute(44, "value", BindConverter.FormatValue(questionAnswerPair[field.Id].Item1.Value, CultureInfo.InvariantCulture));
                        builder.AddAttribute(45, "onchange", EventCallback.Factory.CreateBinder(this,
                            value => questionAnswerPair[field.Id].Item1.Value = value,
                            questionAnswerPair[field.Id].Item1.Value, CultureInfo.InvariantCulture));
                        builder.SetUpdatesAttributeName("value");
                        builder.CloseElement();

                        // IsWithinRange returns false for an empty or non-integer value, so with
                        // bounds 1 and 10, "" and "7.5" show the error, "11" shows it, and "7"
                        // does not.
                        if (questionAnswerPair != null && !IsWithinRange(questionAnswerPair[field.Id].Item1.Value, field))
                        {
                            builder.OpenElement(46, "p");
                            builder.AddAttribute(47, "class", "text-danger");
                            builder.AddContent(48, "Number must be between ");
                            builder.AddContent(49, field.MinValue);
                            builder.AddContent(50, " and ");
                            builder.AddContent(51, field.MaxValue);
                            builder.CloseElement();
                        }

                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    else if (field.FieldType == FieldType.DateTime)
                    {
                        builder.OpenElement(52, "div");

                        builder.OpenElement(53, "span");
                        builder.AddAttribute(54, "class", "text-melnelix-black exo-400 font-size-16");
                        builder.AddContent(55, field.ShortName);
                        builder.CloseElement();
                        builder.AddMarkupContent(56, " <br> ");
                        builder.OpenElement(57, "span");
                        builder.AddAttribute(58, "class", "tbext-melnelix-black exo-400 font-size-13");
                        builder.AddContent(59, field.Prompt);
                        builder.CloseElement();
                        builder.AddMarkupContent(60, " ");

                        builder.OpenElement(61, "input");
                        builder.AddAttribute(62, "type", "datetime-local");
                        builder.AddAttribute(63, "id", "meeting-time");
                        builder.AddAttribute(64, "name", "meeting-time");
                        builder.AddAttribute(65, "disabled", !isEditMode || !field.UserEditable);
                        builder.AddAttribute(66, "value", BindConverter.FormatValue(questionAnswerPair[field.Id].Item1.Value, (CultureInfo)null));
                        builder.AddAttribute(66, "onchange", EventCallback.Factory.CreateBinder(this,
                            value => questionAnswerPair[field.Id].Item1.Value = value,
                            questionAnswerPair[field.Id].Item1.Value, (CultureInfo)null));
                        builder.SetUpdatesAttributeName("value");
                        // The min and max strings are passed to the datetime-local input
                        // unchanged, so they only constrain it if they are in a format the browser
                        // accepts.
                        builder.AddAttribute(67, "min", field.MinValue);
                        builder.AddAttribute(68, "max", field.MaxValue);
                        builder.CloseElement();

                        builder.CloseElement();
                    }
                    else if (field.FieldType == FieldType.Checkbox)
                    {
                        builder.OpenElement(69, "input");
                        builder.AddAttribute(70, "type", "checkbox");
                        builder.AddAttribute(71, "id", "checkbox-" + field.Id);
                        builder.AddAttribute(72, "disabled", !isEditMode || !field.UserEditable);
                        // bool.TryParse ignores case, so "True" or "true" checks the box, while an
                        // empty or other string leaves it unchecked.
                        builder.AddAttribute(73, "checked", bool.TryParse(questionAnswerPair[field.Id].Item1.Value, out var isChecked) && isChecked);
                        builder.AddAttribute(74, "onchange", EventCallback.Factory.CreateBinder(this,
                            (bool value) => questionAnswerPair[field.Id].Item1.Value = value.ToString(), isChecked));
                        builder.SetUpdatesAttributeName("checked");
                        builder.CloseElement();
                        builder.AddMarkupContent(75, " ");

                        builder.OpenElement(76, "label");
                        builder.AddAttribute(77, "for", "checkbox-" + field.Id);
                        builder.AddContent(78, field.ShortName);
                        builder.CloseElement();
                        builder.AddMarkupContent(79, " ");
                        builder.OpenElement(80, "label");
                        builder.AddAttribute(81, "for", "checkbox-" + field.Id);
                        builder.AddContent(82, field.Prompt);
                        builder.CloseElement();
                    }
                }
            }

            // These classes are the ones returned by GetInputClass.
            builder.AddMarkupContent(83,
                "<style>\r\n\r\n" +
                "    .valid-input {\r\n    border: 1px solid green;\r\n    }\r\n\r\n" +
                "    .invalid-input {\r\n    border: 1px solid red;\r\n    }\r\n\r\n" +
                "</style>");
        }

        protected override async Task OnInitializedAsync()
        {
            // A null result leaves both the field list and the dictionary unchanged, and skips
            // fetching saved answers.
            var list = await ApiClient.CustomField_GetAsync();
            if (list != null)
            {
                foreach (var item in list)
                {
                    listManageFieldModel.Add(item);

                    // The default answer starts with an empty value and links to both the person
                    // and the field, so the inputs can bind before any saved answer exists.
                    ManageFieldAnswerModel manageFieldAnswerModel = new ManageFieldAnswerModel();
                    manageFieldAnswerModel.Value = string.Empty;
                    manageFieldAnswerModel.PersonId = PersonId;
                    manageFieldAnswerModel.ManageField = item;
                    manageFieldAnswerModel.ManageFieldID = item.Id;

                    // Set default data for question form
                    if (questionAnswerPair != null)
                    {
                        // Dictionary.Add throws on a duplicate key, so the passed dictionary must
                        // not already contain an id returned by the API.
                        questionAnswerPair.Add(item.Id, (manageFieldAnswerModel, false));
                    }
                    
                }
                // Saved answers are fetched only after seeding, so each answer whose field id was
                // returned above finds an entry; an answer for any other id makes the indexer
                // throw KeyNotFoundException.
                var answerList = await ApiClient.CustomField_GetPersonAnswerAsync(PersonId);
                if (answerList != null)
                {
                    if (questionAnswerPair != null)
                    {
                        foreach (var item in answerList)
                        {
                            if (questionAnswerPair[item.ManageFieldID].Item1 != null)
                            {
                                // The whole tuple is replaced, so the inputs then bind to the
                                // saved answer object with its flag set to true, instead of the
                                // seeded default.
                                questionAnswerPair[item.ManageFieldID] = (item, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks an inclusive integer range. A null field, an empty value or an empty bound, or
        /// any string that int.TryParse rejects, all give false. For example, with min "1" and max
        /// "10", "10" is true and "11" is false.
        /// </summary>
        private bool IsWithinRange(string value, ManageFieldModel? field)
        {
            if (field == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(field.MinValue) || string.IsNullOrEmpty(field.MaxValue))
            {
                return false;
            }

            if (!int.TryParse(value, out int valueInt)
                || !int.TryParse(field.MinValue, out int minValueInt)
                || !int.TryParse(field.MaxValue, out int maxValueInt))
            {
                return false;
            }

            return valueInt >= minValueInt && valueInt <= maxValueInt;
        }

        // Provide CSS classes based on input values
        private string GetInputClass(string value, ManageFieldModel? field)
        {
            if (!IsWithinRange(value, field))
            {
                return "invalid-input";
            }
            else
            {
                return "valid-input";
            }
        }
    }
}
