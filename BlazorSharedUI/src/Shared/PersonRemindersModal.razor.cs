/*
 * Shows a modal where a user turns email and SMS reminders on or off for one person and edits the
 * address or number. Only the channels that the organization's reminder settings allow are
 * offered. On initialization it loads the person's existing communication methods from the API and
 * copies the first email entry and the first SMS entry into the form fields. After a render it
 * sets up the phone input once through JavaScript. On save it validates, reads the number back
 * from that script, creates or updates each allowed channel, and closes the modal only if the save
 * succeeds. existingEmail and existingPhone decide between create and update, so the load in
 * InitFields has to finish before a save can update.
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
using Microsoft.JSInterop;
using Serilog;
using BlazorSharedUI.Utils;

namespace BlazorSharedUI.Shared
{
    [Authorize]
    public class PersonRemindersModal : ComponentBase
    {
        private static readonly ILogger logger =
            Serilog.Log.ForContext<ManagePersonModal>();

        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        [Inject]
        private IStringLocalizer<SharedResource> SharedLoc { get; set; }

        [Inject]
        private BaseClientFactory ClientFactory { get; set; }

        [Inject]
        private IAppState AppState { get; set; }

        [Inject]
        private IStringLocalizer<PersonRemindersModal> Loc { get; set; }

        [CascadingParameter]
        private BlazoredModalInstance BlazoredModal { get; set; }

        [Parameter]
        public ManagePersonModel person { get; set; }

        [Parameter]
        public ReminderSettingsModel orgReminders { get; set; }

        /// <summary>
        /// A client is requested from the factory on every access, so each API call below makes its
        /// own GetClient call.
        /// </summary>
        protected Api.Client.IClient ApiClient => ClientFactory.GetClient();

        /// <summary>
        /// Stay null when the load fails or finds no matching entry, which makes SaveEmail and
        /// SavePhone create a new method instead of updating one.
        /// </summary>
        protected GetCommunicationMethodModel existingEmail;
        protected GetCommunicationMethodModel existingPhone;

        protected string email { get; set; } = "";
        protected string phone { get; set; } = "";

        protected bool emailEnabled { get; set; }
        protected bool phoneEnabled { get; set; }

        protected string errorMessage = "";

        /// <summary>
        /// Set after the first successful initPhoneInput call, so the script runs once per
        /// component instance even though OnAfterRenderAsync runs after every render.
        /// </summary>
        private bool phoneInputInitialized;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed per source position, and every branch uses its own
            // numbers so Blazor's diff can match elements between renders; a new element added
            // here needs a number not used elsewhere in this method.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container-fluid");

            builder.OpenElement(2, "h2");
            builder.AddAttribute(3, "class");
            builder.AddContent(4, SharedLoc["Fit Test Reminders"]);
            builder.CloseElement();

            // Until both parameters are set, only the heading renders, with no inputs and no Save
            // or Cancel buttons.
            if (person != null && orgReminders != null)
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "my-3 ml-2 mr-4");

                builder.OpenElement(7, "span");
                builder.AddAttribute(8, "class");
                builder.AddContent(9, Loc["Subtitle", person.FirstName]);
                builder.CloseElement();
                builder.AddMarkupContent(10, "\r\n\r\n            ");

                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "mt-2");

                // CommunicationMethods is tested as a flag set, so an organization can allow
                // email, SMS, both or neither, and each section renders on its own.
                if (orgReminders.CommunicationMethods.HasFlag(ReminderCommunicationMethods.Email))
                {
                    builder.OpenElement(13, "div");
                    builder.AddAttribute(14, "class", "form-group pt-3");

                    builder.OpenElement(15, "input");
                    builder.AddAttribute(16, "type", "checkbox");
                    // The checkbox does not read the event value. Each change event flips
                    // emailEnabled, and the next render pushes the new state back into checked.
                    builder.AddAttribute(17, "checked", emailEnabled);
                    builder.AddAttribute(18, "onchange",
                        EventCallback.Factory.Create<ChangeEventArgs>(this, ToggleEmailEnabled));
                    builder.CloseElement();
                    builder.AddMarkupContent(19, "\r\n                        ");

                    builder.OpenElement(20, "label");
                    builder.AddAttribute(21, "class", "text-melnelix-black exo-400 font-size-16");
                    builder.AddAttribute(22, "for", "email");
                    builder.AddContent(23, Loc["Email Reminders"]);
                    builder.CloseElement();
                    builder.AddMarkupContent(24, "\r\n                        <br>\r\n                        ");

                    builder.OpenElement(25, "input");
                    builder.AddAttribute(26, "id", "email");
                    builder.AddAttribute(27, "type", "email");
                    builder.AddAttribute(28, "class", "form-control radius-8");
                    builder.AddAttribute(29, "placeholder", SharedLoc["Email"]);
                    // The text box follows the checkbox: unchecked means emailEnabled is false,
                    // which disables the input.
                    builder.AddAttribute(30, "disabled", IsEmailDisabled());
                    // This is a manual two-way binding. The value is formatted for display, the
                    // binder writes the browser's value back into email on change, and
                    // SetUpdatesAttributeName marks "value" as changed by the browser so the diff
                    // does not fight the user's typing.
                    builder.AddAttribute(31, "value", BindConverter.FormatValue(email));
                    builder.AddAttribute(32, "onchange",
                        EventCallback.Factory.CreateBinder(this, value => email = value, email));
                    builder.SetUpdatesAttributeName("value");
                    builder.CloseElement();

                    builder.CloseElement();
                }

                if (orgReminders.CommunicationMethods.HasFlag(ReminderCommunicationMethods.Sms))
                {
                    builder.OpenElement(33, "div");
                    builder.AddAttribute(34, "class", "form-group pt-3");

                    builder.OpenElement(35, "input");
                    builder.AddAttribute(36, "type", "checkbox");
                    builder.AddAttribute(37, "checked", phoneEnabled);
                    builder.AddAttribute(38, "onchange",
                        EventCallback.Factory.Create<ChangeEventArgs>(this, TogglePhoneEnabled));
                    builder.CloseElement();
                    builder.AddMarkupContent(39, "\r\n                        ");

                    builder.OpenElement(40, "label");
                    builder.AddAttribute(41, "class", "text-melnelix-black exo-400 font-size-16");
                    builder.AddAttribute(42, "for", "phone");
                    builder.AddContent(43, Loc["SMS Reminders"]);
                    builder.CloseElement();
                    builder.AddMarkupContent(44, "\r\n                        <br>\r\n                        ");

                    builder.OpenElement(45, "input");
                    // This id is the "#phone" selector that InitPhoneInput passes to the script,
                    // so the two must match.
                    builder.AddAttribute(46, "id", "phone");
                    builder.AddAttribute(47, "type", "tel");
                    builder.AddAttribute(48, "class", "form-control radius-8");
                    builder.AddAttribute(49, "placeholder", SharedLoc["Phone Number"]);
                    builder.AddAttribute(50, "disabled", IsPhoneDisabled());
                    builder.AddAttribute(51, "value", BindConverter.FormatValue(phone));
                    builder.AddAttribute(52, "onchange",
                        EventCallback.Factory.CreateBinder(this, value => phone = value, phone));
                    builder.SetUpdatesAttributeName("value");
                    builder.CloseElement();

                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.AddMarkupContent(53, "\r\n            ");

                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "class", "my-2");
                // The min-height keeps room for the error line even when errorMessage is empty, so
                // the buttons do not move when a message appears.
                builder.AddAttribute(56, "style", "min-height:2rem");
                builder.OpenElement(57, "p");
                builder.AddAttribute(58, "class", "text-red");
                builder.AddContent(59, errorMessage);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(60, "\r\n            ");

                builder.OpenElement(61, "div");
                builder.AddAttribute(62, "class", "d-flex justify-content-end");

                builder.OpenElement(63, "button");
                builder.AddAttribute(64, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                builder.AddAttribute(65, "class", "exo-700 btn btn-melnelix-default");
                builder.AddContent(66, SharedLoc["Cancel"]);
                builder.CloseElement();
                builder.AddMarkupContent(67, "\r\n                ");

                builder.OpenElement(68, "button");
                builder.AddAttribute(69, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
                builder.AddAttribute(70, "class", "exo-700 btn btn-melnelix-primary ml-3");
                builder.AddContent(71, SharedLoc["Save"]);
                builder.CloseElement();

                builder.CloseElement();

                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Loads saved settings before the form is used. StateHasChanged asks for a render with the
        /// loaded values.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await InitFields();

            StateHasChanged();
        }

        /// <summary>
        /// firstRender is not checked. The flag in InitPhoneInput limits the JS setup to the first
        /// render after which SMS is allowed.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (orgReminders != null &&
                orgReminders.CommunicationMethods.HasFlag(ReminderCommunicationMethods.Sms))
                await InitPhoneInput();
        }

        /// <summary>
        /// Closes the modal as cancelled without saving anything.
        /// </summary>
        private async Task Cancel()
        {
            await BlazoredModal.CancelAsync();
        }

        /// <summary>
        /// Saves only after validation passes. With both channels allowed, result is true only when
        /// both saves succeed, so a failed email save keeps the dialog open. If neither channel is
        /// allowed, result stays false and a generic error shows.
        /// </summary>
        private async Task Save()
        {
            bool result = false;

            if (await ValidateInputs())
            {
                if (orgReminders.CommunicationMethods.HasFlag(ReminderCommunicationMethods.Email))
                    result = await SaveEmail();

                // Worked cases. Both channels allowed, email save fails, phone save succeeds: true
                // && (false || false) = false. Only SMS allowed and the phone save succeeds: true
                // && (false || true) = true. SavePhone is still called after a failed email save.
                if (orgReminders.CommunicationMethods.HasFlag(ReminderCommunicationMethods.Sms))
                    result = await SavePhone() &&
                        (result || !orgReminders.CommunicationMethods.HasFlag(ReminderCommunicationMethods.Email));
            }

            // ValidateInputs clears errorMessage first, so any message still set here is a
            // validation message and is kept. A failed save after passing validation leaves it
            // empty and gets the generic text.
            if (result)
                await BlazoredModal.CloseAsync(ModalResult.Ok());
            else if (string.IsNullOrEmpty(errorMessage))
                errorMessage = "Error saving contact info.";

            StateHasChanged();
        }

        private async Task InitFields()
        {
            // A failed request also comes back as an empty list, so a load error looks the same as
            // a person with no saved methods and leaves the form blank and unchecked.
            var existingSettings = await GetExistingSettings();
            if (existingSettings == null || existingSettings.Count == 0)
                return;

            // Only the first entry of each type is used. Extra entries of the same type are
            // neither shown nor updated.
            existingEmail = existingSettings
                .Where(method => method.Type == CommunicationMethodType.Email)
                .FirstOrDefault();

            if (existingEmail != null)
            {
                emailEnabled = existingEmail.Enabled;
                email = existingEmail.Value;
            }

            existingPhone = existingSettings
                .Where(method => method.Type == CommunicationMethodType.Sms)
                .FirstOrDefault();

            if (existingPhone != null)
            {
                phoneEnabled = existingPhone.Enabled;
                phone = existingPhone.Value;
            }
        }

        /// <summary>
        /// Only channels that are both allowed and enabled are checked, so a disabled channel
        /// passes whatever its text box holds. The first failing rule sets errorMessage and stops
        /// the checks.
        /// </summary>
        private async Task<bool> ValidateInputs()
        {
            errorMessage = "";

            if (orgReminders.CommunicationMethods.HasFlag(ReminderCommunicationMethods.Email) &&
                emailEnabled)
            {
                Console.WriteLine($"email is {email}");
                if (string.IsNullOrWhiteSpace(email))
                {
                    errorMessage = "Please enter an email address.";
                    return false;
                }

                // Blank input gets its own message above, so this format check only sees non-blank
                // text.
                if (EmailValidator.ValidateEmail(email) != EmailValidatorResult.Valid)
                {
                    errorMessage = "Please enter a valid email address.";
                    return false;
                }
            }
            if (orgReminders.CommunicationMethods.HasFlag(ReminderCommunicationMethods.Sms) &&
               phoneEnabled)
            {
                // The number comes from the page script, not from the bound phone field. A null or
                // blank result from the script counts as invalid.
                var phone = await GetPhoneInput();

                if (string.IsNullOrWhiteSpace(phone))
                {
                    errorMessage = "Please enter a valid phone number.";
                    return false;
                }

                // The local variable hides the property, so this.phone is needed. Storing the
                // script's value here means SavePhone saves that value and not the raw typed text.
                this.phone = phone;
            }

            return true;
        }

        private bool IsEmailDisabled()
        {
            return !emailEnabled;
        }

        /// <summary>
        /// Only flips the flag. The render after the change event updates the checkbox and the
        /// disabled state of the text box.
        /// </summary>
        private async void ToggleEmailEnabled()
        {
            emailEnabled = !emailEnabled;
        }

        private bool IsPhoneDisabled()
        {
            return !phoneEnabled;
        }

        private async void TogglePhoneEnabled()
        {
            phoneEnabled = !phoneEnabled;
        }

        /// <summary>
        /// Saves even when the channel is disabled, so an unchecked box is stored as Enabled =
        /// false rather than being skipped. Updates address the record by the loaded Id and do not
        /// resend the type.
        /// </summary>
        private async Task<bool> SaveEmail()
        {
            if (existingEmail == null)
            {
                var createModel = new CreateCommunicationMethodModel
                {
                    Enabled = emailEnabled,
                    Value = email,
                    Type = CommunicationMethodType.Email
                };

                return await CreatePersonReminder(createModel);
            }
            else
            {
                var updateModel = new UpdateCommunicationMethodModel
                {
                    Id = existingEmail.Id,
                    Enabled = emailEnabled,
                    Value = email,
                };

                return await UpdatePersonReminder(updateModel);
            }
        }

        private async Task<bool> SavePhone()
        {
            if (existingPhone == null)
            {
                var createModel = new CreateCommunicationMethodModel
                {
                    Enabled = phoneEnabled,
                    Value = phone,
                    Type = CommunicationMethodType.Sms
                };

                return await CreatePersonReminder(createModel);
            }
            else
            {
                var updateModel = new UpdateCommunicationMethodModel
                {
                    Id = existingPhone.Id,
                    Enabled = phoneEnabled,
                    Value = phone,
                };

                return await UpdatePersonReminder(updateModel);
            }
        }

        /// <summary>
        /// Any exception, including one from the request, is logged and swallowed, so callers
        /// always get a list, never null.
        /// </summary>
        private async Task<List<GetCommunicationMethodModel>> GetExistingSettings()
        {
            var existingSettings = new List<GetCommunicationMethodModel>();

            try
            {
                var result = await ApiClient.Reminders_GetCommunicationMethodsAsync(person.Id);
                existingSettings = result.ToList();
            }
            catch (Exception ex)
            {
                logger.Error(ex, ex.Message);
                Console.WriteLine(ex.Message);
            }

            return existingSettings;
        }

        /// <summary>
        /// Returns true only when the API call finishes without throwing. Any exception is logged
        /// and turned into false, which Save reports through its generic error.
        /// </summary>
        private async Task<bool> UpdatePersonReminder(UpdateCommunicationMethodModel model)
        {
            bool result = false;

            try
            {
                await ApiClient.Reminders_UpdateCommunicationMethodAsync(model);

                result = true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, ex.Message);
                Console.WriteLine(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Creates the method under person.Id. The outcome follows the same rules as
        /// UpdatePersonReminder: false on any exception.
        /// </summary>
        private async Task<bool> CreatePersonReminder(CreateCommunicationMethodModel model)
        {
            bool result = false;

            try
            {
                await ApiClient.Reminders_AddCommunicationMethodAsync(person.Id, model);

                result = true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, ex.Message);
                Console.WriteLine(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Calls the page function getPhoneInput. A null result is logged as an invalid number and
        /// passed back unchanged for ValidateInputs to reject.
        /// </summary>
        private async Task<string> GetPhoneInput()
        {
            var result = await JSRuntime.InvokeAsync<string>("getPhoneInput");

            if (result == null)
                Console.WriteLine("phone number was invalid");
            else
                Console.WriteLine($"phone number was valid; {result}");

            return result;
        }

        /// <summary>
        /// The "#phone" selector points at the tel input rendered above, so the call needs that
        /// element to be in the DOM already, which is why it runs after a render.
        /// </summary>
        private async Task InitPhoneInput()
        {
            if (!phoneInputInitialized)
            {
                await JSRuntime.InvokeVoidAsync("initPhoneInput", "#phone");

                phoneInputInitialized = true;
            }
        }
    }
}
