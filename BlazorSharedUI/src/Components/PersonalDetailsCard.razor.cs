/*
 * Renders a card with a person's details: a header with Edit, or Cancel and Save buttons, text
 * inputs for name, company, employee ID and location, a CustomFieldDetails child for custom field
 * answers, and a notes textarea. The inputs bind to protected string fields, not to Person.
 * OnParametersSet and CancelEditing copy Person into those fields through RevertDetails.
 * SaveEditing copies them back into Person and sends the person and each custom field answer to
 * the API client. isEditing decides which buttons appear and whether inputs are disabled, and it
 * is passed to the child component.
 */
namespace BlazorSharedUI.Components
{
    using Api.Client;
    using Api.Client.Factories;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.Extensions.Localization;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Card showing and editing the personal details of a person.
    /// </summary>
    [Authorize]    
    public class PersonalDetailsCard : ComponentBase
    {
        /// <summary>
        /// Client shortcut.
        /// </summary>
        protected IClient ApiClient
        {
            get
            {
                // Each read of this property asks the factory for a client, so SaveEditing makes
                // one GetClient call per API request.
                return this.ClientFactory.GetClient();
            }
        }

        /// <summary>
        /// Gets the list of QuestionAnswer Pairings. 
        /// </summary>
        [Parameter]
        public Dictionary<int, (ManageFieldAnswerModel?, bool)> questionAnswerPair { get; set; } = new();

        /// <summary>
        /// Gets the localizer for shared resources.
        /// </summary>
        [Inject]
        private IStringLocalizer<SharedResource> SharedLoc { get; set; }

        /// <summary>
        /// Gets or sets the client factory.
        /// </summary>
        [Inject]
        private BaseClientFactory ClientFactory { get; set; }
        
        /// <summary>
        /// Gets the string localizer for this component.
        /// </summary>
        [Inject]
        private IStringLocalizer<PersonalDetailsCard> Loc { get; set; }

        /// <summary>
        /// Gets or sets the person.
        /// </summary>
        [Parameter]
        public ManagePersonModel Person { get; set; }

        /// <summary>
        /// Gets or sets the callback for editing details.
        /// </summary>
        [Parameter]
        public EventCallback OnEditDetailsClicked { get; set; }

        /// <summary>
        /// Working copies of the person's fields. The inputs edit these strings, and they reach
        /// Person only when SaveEditing runs.
        /// </summary>
        protected string firstName { get; set; } = "";

        protected string lastName { get; set; } = "";

        protected string company { get; set; } = "";

        protected string employeeId { get; set; } = "";

        protected string location { get; set; } = "";

        protected string departmentId { get; set; } = "";

        protected string notes { get; set; } = "";

        /// <summary>
        /// Starts false, so the card first renders read-only with only the Edit Details button.
        /// </summary>
        protected bool isEditing;

        /// <summary>
        /// Rendered as the textarea's maxlength attribute, so the browser caps notes at 4096
        /// characters.
        /// </summary>
        protected int maxCharMessage = 4096;

        /// <summary>
        /// Builds the markup by hand. Sequence numbers are fixed per source position so the
        /// renderer can diff renders, and the Cancel and Save buttons (10, 12) use different
        /// numbers from Edit Details (13).
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card radius-8 p-4 shadow");

            // Header with title and edit buttons.
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "exo-700 font-size-20 text-melnelix-black");
            builder.AddContent(6, Loc["Personal Details"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(7, "\n");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "ml-auto");
            // Edit mode shows Cancel and Save, and read mode shows only Edit Details, so one
            // render has either two buttons or one.
            if (isEditing)
            {
                AddButton(builder, 10, "exo-600 font-size-14 btn btn-melnelix-secondary btn-smaller mr-1", "Cancel", EventCallback.Factory.Create<MouseEventArgs>(this, CancelEditing));
                builder.AddMarkupContent(11, "\n");
                AddButton(builder, 12, "exo-600 font-size-14 btn btn-melnelix-primary btn-smaller", "Save", EventCallback.Factory.Create<MouseEventArgs>(this, SaveEditing));
            }
            else
            {
                AddButton(builder, 13, "exo-600 font-size-14 btn btn-melnelix-secondary", "Edit Details", EventCallback.Factory.Create<MouseEventArgs>(this, StartEditing));
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(14, "\n");

            // Details form.
            builder.OpenElement(15, "form");
            builder.AddAttribute(16, "class", "mt-3");

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "form-row mb-3");
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "col");
            // Each field passes a lambda that writes its own backing field, and AddTextField wires
            // that lambda into the input's change binder.
            AddTextField(builder, 21, "text-melnelix-black exo-00 font-size-16", "firstName", "First Name", firstName, value => firstName = value);
            builder.CloseElement();
            builder.AddMarkupContent(22, "\n");
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "col");
            AddTextField(builder, 25, "text-melnelix-black exo-400 font-size-16", "lastName", "Last Name", lastName, value => lastName = value);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(26, "\n");

            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "form-group");
            AddTextField(builder, 29, "text-melnelix-black exo-400 font-size-16", "company", "Company", company, value => company = value);
            builder.CloseElement();
            builder.AddMarkupContent(30, "\n");

            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "form-group");
            AddTextField(builder, 33, "text-melnelix-black exo-400 font-size-16", "employeeId", "Employee ID", employeeId, value => employeeId = value);
            builder.CloseElement();
            builder.AddMarkupContent(34, "\n");

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "form-group");
            AddTextField(builder, 37, "text-melnelix-black exo-400 font-size-16", "location", "Location", location, value => location = value);
            builder.CloseElement();
            builder.AddMarkupContent(38, "\n<hr class=\"mt-3\">\n");

            // Custom field answers.
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "col");
            builder.OpenComponent<CustomFieldDetails>(41);
            // Person.Id is read without a null check, unlike OnParametersSet, so this line needs
            // Person to be set.
            builder.AddAttribute(42, "PersonId", Person.Id);
            builder.AddAttribute(43, "questionAnswerPair", questionAnswerPair);
            // The child receives isEditing directly, so its isEditMode is true while this
            // card is in edit mode.
            builder.AddAttribute(44, "isEditMode", isEditing);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(45, "\n");

            // Notes.
            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "form-group");
            builder.OpenElement(48, "div");
            builder.OpenElement(49, "label");
            builder.AddAttribute(50, "class", "text-melnelix-black exo-400 font-size-16");
            builder.AddAttribute(51, "for", "notes");
            builder.AddContent(52, SharedLoc["Notes"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(53, "\n");
            builder.OpenElement(54, "textarea");
            builder.AddAttribute(55, "rows", "5");
            builder.AddAttribute(56, "class", "form-control radius-8");
            builder.AddAttribute(57, "maxlength", maxCharMessage);
            builder.AddAttribute(58, "id", "notes");
            // When isEditing is false the textarea is disabled, as the text inputs in AddTextField
            // are.
            builder.AddAttribute(59, "disabled", !isEditing);
            builder.AddAttribute(60, "value", BindConverter.FormatValue(notes));
            // Only the change event updates notes. Typing alone does not change the field until
            // the textarea loses focus.
            builder.AddAttribute(61, "onchange", EventCallback.Factory.CreateBinder(this, value => notes = value, notes));
            // Tells the renderer that this change event updates the value attribute, so its
            // tracked value stays in step with the browser.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(62, "\n");
            // Defines btn-smaller, the class used on the Cancel and Save buttons, inline with the
            // card.
            builder.AddMarkupContent(63, "<style>\n    .btn-smaller {\n        min-width: 4rem !important;\n    }\n</style>");
        }

        /// <summary>
        /// Puts one localized button inside a region so its inner sequence numbers can start at 0
        /// on every call without clashing.
        /// </summary>
        private void AddButton(RenderTreeBuilder builder, int sequence, string cssClass, string text, EventCallback<MouseEventArgs> onClick)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "onclick", onClick);
            builder.AddAttribute(2, "class", cssClass);
            // The text argument is a key into the shared localizer. For example, "Save" shows
            // whatever SharedLoc["Save"] returns.
            builder.AddContent(3, SharedLoc[text].Value);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Adds a label and a text input in one region. The id links the label's for attribute to
        /// the input, the value is formatted for display, and setValue runs when the input changes.
        /// </summary>
        private void AddTextField(RenderTreeBuilder builder, int sequence, string labelClass, string id, string label, string value, Action<string> setValue)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "label");
            builder.AddAttribute(1, "class", labelClass);
            builder.AddAttribute(2, "for", id);
            builder.AddContent(3, SharedLoc[label].Value);
            builder.CloseElement();
            builder.AddMarkupContent(4, "\n");
            builder.OpenElement(5, "input");
            builder.AddAttribute(6, "type", "text");
            builder.AddAttribute(7, "class", "form-control radius-8");
            builder.AddAttribute(8, "id", id);
            builder.AddAttribute(9, "disabled", !isEditing);
            builder.AddAttribute(10, "value", BindConverter.FormatValue(value));
            // The binder gets the current value as its existing value and uses setValue to write
            // the converted string back into the component field.
            builder.AddAttribute(11, "onchange", EventCallback.Factory.CreateBinder(this, setValue, value));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Runs whenever the parent supplies parameters, so a new or re-sent Person resets the
        /// working copies and drops unsaved edits.
        /// </summary>
        protected override void OnParametersSet()
        {
            if (this.Person != null)
            {
                this.RevertDetails(this.Person);
            }

            StateHasChanged();
        }

        /// <summary>
        /// Copies the model into the working fields. Null notes become an empty string, so the
        /// textarea always gets a string. departmentId is cleared and not read from the model.
        /// </summary>
        protected void RevertDetails(ManagePersonModel person)
        {
            firstName = person.FirstName;
            lastName = person.LastName;
            company = person.Company;
            employeeId = person.IdNumber;
            location = person.Location;
            departmentId = "";

            if (person.Notes == null)
            {
                notes = "";
            }
            else
            {
                notes = person.Notes;
            }
        }

        protected void StartEditing()
        {
            // This toggles rather than sets true, but the button that calls it is only rendered
            // when isEditing is false.
            isEditing = !isEditing;
            StateHasChanged();
        }

        /// <summary>
        /// Leaves edit mode and reloads the working fields from Person, which SaveEditing has not
        /// changed, so any typed values are dropped.
        /// </summary>
        protected void CancelEditing()
        {
            isEditing = false;
            if (this.Person != null)
            {
                this.RevertDetails(this.Person);
            }

            StateHasChanged();
        }

        /// <summary>
        /// Writes the working fields into Person, sends the person update, then sends each custom
        /// field answer in dictionary order, awaiting each call before the next. isEditing is only
        /// cleared after every call completes.
        /// </summary>
        protected async Task SaveEditing()
        {
            if (this.Person != null)
            {
                this.Person.FirstName = firstName;
                this.Person.LastName = lastName;
                this.Person.Company = company;
                this.Person.IdNumber = employeeId;
                this.Person.Notes = notes;
                this.Person.Location = location;
            }

            // Sends the same Person instance that was just changed in place, so the parent's
            // object already holds the edited values.
            await this.ApiClient.Person_UpdateAsync(this.Person);

            // Each entry holds an answer and a flag. The flag picks an update for an answer that
            // already exists; otherwise a create is sent only if the answer has text.
            foreach(KeyValuePair<int, (ManageFieldAnswerModel, bool)> qaPair in questionAnswerPair)
            {
                // Entries with no answer are skipped. For example, (null, true) sends nothing.
                if(qaPair.Value.Item1 != null)
                {
                    if (qaPair.Value.Item2)
                    {
                        // With the flag true the answer is updated even when its Value is empty,
                        // for example (answer with Value "", true).
                        await ApiClient.CustomField_UpdateAnswerAsync(qaPair.Value.Item1);
                    } 
                    else if(qaPair.Value.Item1 != null && !String.IsNullOrEmpty(qaPair.Value.Item1.Value))
                    {
                        // With the flag false, an answer with Value "Blue" is created, but one
                        // with Value "" or null sends nothing.
                        await ApiClient.CustomField_CreateAnswerAsync(qaPair.Value.Item1);
                    }   
                } 
   
            }

            // Returns to read mode only after every awaited call has finished. If a call throws,
            // the card stays in edit mode.
            isEditing = false;
            StateHasChanged();
        }
    }
}
