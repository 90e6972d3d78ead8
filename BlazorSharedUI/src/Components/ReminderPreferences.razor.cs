/*
 * Blazor component that lets an admin view and edit the organization's reminder settings through
 * the API client. On initialization it loads the settings, falling back to a disabled default
 * model when the API reports no record, then fills the timezone list and the communication-method
 * choices. The render tree is built by hand and shows only the heading until a settings model
 * exists. Each edit handler changes one field of the shared ReminderSettings model in place and
 * then sends the whole model back with UpdateReminderSettings.
 */
using Api.Client;
using Api.Client.Factories;
using BlazorSharedUI.Components;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace BlazorSharedUI.Components
{
    [Authorize]
    public class ReminderPreferences : ComponentBase
    {
        [Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; }
        [Inject] private Api.Client.Factories.BaseClientFactory ClientFactory { get; set; }
        [Inject] IAppState AppState { get; set; }
        [Inject] private IStringLocalizer<ReminderPreferences> Loc { get; set; }

        /// <summary>
        /// Static logger tagged with this component type, shared by all instances.
        /// </summary>
        private static readonly ILogger logger = Log.ForContext<ReminderPreferences>();
        /// <summary>
        /// Enum member names offered in the multiselect, filled by InitCommunicationMethods.
        /// </summary>
        private List<string> CommunicationMethodOptions = new List<string>();
        /// <summary>
        /// Names currently selected, derived from the flags in
        /// ReminderSettings.CommunicationMethods.
        /// </summary>
        private List<string> CommunicationMethodSelections = new List<string>();
        /// <summary>
        /// Null until loaded or defaulted, and stays null when loading throws, which hides every
        /// control below the heading.
        /// </summary>
        private ReminderSettingsModel ReminderSettings;
        /// <summary>
        /// Holds only the default until InitTimeZoneOptions replaces it with the system list.
        /// </summary>
        private string[] TimezoneOptions = new string[] { DefaultTimezone };
        private string[] LanguageOptions = new string[] { DefaultLanguage };

        private const string DefaultTimezone = "America/New_York";
        private const string DefaultLanguage = "en-US";
        /// <summary>
        /// These three strings must equal the ReminderCommunicationMethods member names, because
        /// options come from Enum.GetNames and selections are matched against them by text.
        /// </summary>
        private const string NoneValue = "None";
        private const string EmailValue = "Email";
        private const string SMSValue = "SMS";

        private static string CheckLabelClass = "text-melnelix-black exo-500 font-size-16";

        /// <summary>
        /// Calls the factory on every access, so each API call goes through GetClient.
        /// </summary>
        protected IClient ApiClient => ClientFactory.GetClient();

        /// <summary>
        /// Sequence numbers are tied to source positions, so inside loops each iteration reuses the
        /// same numbers, which Blazor's diff accepts for repeated sibling content.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "h1");
            builder.AddContent(1, Loc["Reminder Preferences"].Value);
            builder.CloseElement();

            // Controls render only once settings exist; a failed load leaves just the heading.
            if (ReminderSettings != null)
            {
                // enabled switch
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "form-group");
                builder.OpenElement(4, "input");
                builder.AddAttribute(5, "type", "checkbox");
                builder.AddAttribute(6, "checked", ReminderSettings.Enabled);
                // The handler ignores the event args and flips the stored value rather than
                // reading the checkbox state.
                builder.AddAttribute(7, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, ToggleRemindersEnabled));
                builder.AddAttribute(8, "class", "text-melnelix-black exo-500 font-size-16");
                builder.CloseElement();
                builder.AddContent(9, " ");
                builder.AddContent(10, SharedLoc["Enabled"].Value);
                builder.CloseElement();

                // schedule
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "form-group mt-2");
                builder.OpenElement(13, "label");
                builder.AddAttribute(14, "class", "text-melnelix-black exo-600 font-size-12");
                builder.AddContent(15, Loc["Reminder Schedule"].Value);
                builder.CloseElement();

                // Each pair ties a schedule flag to the day count shown in its label.
                var scheduleOptions = new (ReminderSchedule Schedule, int Days)[]
                {
                    (ReminderSchedule.DaysNum30, 30),
                    (ReminderSchedule.DaysNum15, 15),
                    (ReminderSchedule.DaysNum7, 7),
                    (ReminderSchedule.DaysNum3, 3),
                    (ReminderSchedule.DaysNum1, 1),
                };
                foreach (var option in scheduleOptions)
                {
                    // The lambda below captures this local, so each checkbox toggles its own flag.
                    ReminderSchedule schedule = option.Schedule;
                    builder.AddMarkupContent(16, "<br>");
                    builder.OpenElement(17, "input");
                    builder.AddAttribute(18, "type", "checkbox");
                    builder.AddAttribute(19, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => ToggleSchedule(schedule)));
                    builder.AddAttribute(20, "checked", IsScheduled(schedule));
                    // Schedule boxes and the timezone list are read-only while reminders are off.
                    builder.AddAttribute(21, "disabled", IsDisabled());
                    builder.AddAttribute(22, "class", CheckLabelClass);
                    builder.CloseElement();
                    builder.AddContent(23, " ");
                    // The day count fills the localized format, so the 7-day option passes 7 into
                    // the "Days Num" string.
                    builder.AddContent(24, Loc["Days Num", option.Days].Value);
                }
                builder.CloseElement();

                // communication methods
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "form-group mt-2");
                builder.OpenElement(27, "label");
                builder.AddAttribute(28, "class", "text-melnelix-black exo-600 font-size-12");
                builder.AddContent(29, Loc["Communication Methods"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(30, "<br>");
                // Passes the current options and selections; the child reports the full new
                // selection as a string array.
                builder.OpenComponent<OrganizationSettingsMultiselect>(31);
                builder.AddAttribute(32, "componentId", "reminder-select");
                builder.AddAttribute(33, "reminderCommunicationOptions", CommunicationMethodOptions);
                builder.AddAttribute(34, "reminderCommunicationSelections", CommunicationMethodSelections);
                builder.AddAttribute(35, "onSelectionChanged", EventCallback.Factory.Create<string[]>(this, CommunicationSelectionChanged));
                builder.CloseComponent();
                builder.CloseElement();

                // timezone
                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "form-group mt-2");
                builder.OpenElement(38, "label");
                builder.AddAttribute(39, "class", "text-melnelix-black exo-600 font-size-12");
                builder.AddAttribute(40, "for", "timezone");
                builder.AddContent(41, Loc["Preferred Timezone"].Value);
                builder.CloseElement();
                builder.OpenElement(42, "select");
                builder.AddAttribute(43, "id", "timezone");
                builder.AddAttribute(44, "class", "form-control radius-8 exo-600 font-size-14 hover-pointer");
                builder.AddAttribute(45, "disabled", IsDisabled());
                // The selected option's value is the timezone id; the returned task runs without
                // being awaited by the event handler.
                builder.AddAttribute(46, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs e) => { _ = OnTimezoneChanged(e.Value.ToString()); }));
                foreach (string timezone in TimezoneOptions)
                {
                    builder.OpenElement(47, "option");
                    builder.AddAttribute(48, "value", timezone);
                    // Only the option equal to the stored timezone is marked selected, and if the
                    // stored id is not in the list, none is.
                    builder.AddAttribute(49, "selected", TimezoneSelected(timezone));
                    builder.AddContent(50, timezone);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        protected override async Task OnInitializedAsync()
        {
            // Settings must load first because InitCommunicationMethods reads their flags.
            await InitRenderSettingsModel();
            // Runs even when loading failed, though the list is only rendered when settings exist.
            InitTimeZoneOptions();
            // Without settings there are no flags to read, so the communication choices stay
            // empty.
            if (ReminderSettings == null)
            {
                return;
            }
            InitCommunicationMethods();
        }

        private async Task InitRenderSettingsModel()
        {
            try
            {
                // GetOrgReminderSettings returns null for a missing record and rethrows other
                // failures, which land in the catch below.
                ReminderSettings = await GetOrgReminderSettings();
            }
            catch (Exception)
            {
                // Settings could not be read; leave them unset so nothing can be edited or saved.
                return;
            }

            // first time create new
            if (ReminderSettings == null)
            {
                // Used when no settings record exists; no schedule bits are set and
                // reminders stay off until the admin enables them.
                ReminderSettings = new ReminderSettingsModel()
                {
                    Enabled = false,
                    CommunicationMethods = ReminderCommunicationMethods.None,
                    PreferredTimezone = DefaultTimezone,
                    PreferredLanguage = DefaultLanguage,
                    ReminderSchedule = default(ReminderSchedule),
                };
            }
        }

        private void InitTimeZoneOptions()
        {
            List<string> options = new List<string>();
            // Ids come from the host's time zone database, so their format depends on the platform
            // the code runs on.
            foreach (TimeZoneInfo tz in TimeZoneInfo.GetSystemTimeZones())
            {
                options.Add(tz.Id);
            }

            // Sorted with the default string comparer so the dropdown lists ids alphabetically.
            options.Sort();

            TimezoneOptions = options.ToArray();
        }

        private void InitCommunicationMethods()
        {
            // Removing None keeps the empty combination out of the choices; an empty selection
            // already maps back to None.
            List<string> options = Enum.GetNames<ReminderCommunicationMethods>().ToList();
            options.Remove(NoneValue);
            CommunicationMethodOptions = options;

            CommunicationMethodSelections = new List<string>();
            // Each set flag adds its member name, so Email|SMS gives ["Email", "SMS"].
            if (ReminderSettings.CommunicationMethods.HasFlag(ReminderCommunicationMethods.Email))
            {
                CommunicationMethodSelections.Add(EmailValue);
            }
            if (ReminderSettings.CommunicationMethods.HasFlag(ReminderCommunicationMethods.SMS))
            {
                CommunicationMethodSelections.Add(SMSValue);
            }
        }

        private async Task ToggleRemindersEnabled()
        {
            // Flips the stored flag and saves the whole model; the checkbox reflects the new value
            // on the next render.
            ReminderSettings.Enabled = !ReminderSettings.Enabled;
            await UpdateReminderSettings();
        }

        private async Task CommunicationSelectionChanged(string[] selection)
        {
            // Rebuilds the flags from scratch: ["SMS"] gives SMS, and an empty array gives None.
            ReminderCommunicationMethods methods = ReminderCommunicationMethods.None;
            if (selection.Contains(EmailValue))
            {
                methods = methods | ReminderCommunicationMethods.Email;
            }
            if (selection.Contains(SMSValue))
            {
                methods = methods | ReminderCommunicationMethods.SMS;
            }
            ReminderSettings.CommunicationMethods = methods;
            await UpdateReminderSettings();
        }

        private async Task OnTimezoneChanged(string value)
        {
            // Falls back to the default timezone when the value is null.
            ReminderSettings.PreferredTimezone = value ?? DefaultTimezone;
            await UpdateReminderSettings();
        }

        private bool TimezoneSelected(string value)
        {
            // The null-conditional yields false when no settings are loaded.
            return ReminderSettings?.PreferredTimezone == value;
        }

        private async Task OnLanguageChanged(string value)
        {
            // Same fallback pattern as the timezone, using the default language.
            ReminderSettings.PreferredLanguage = value ?? DefaultLanguage;
            await UpdateReminderSettings();
        }

        private bool LanguageSelected(string value)
        {
            return ReminderSettings?.PreferredLanguage == value;
        }

        private bool IsScheduled(ReminderSchedule reminderSchedule)
        {
            // HasFlag is true only when all bits of the argument are set in the stored schedule.
            if (ReminderSettings.ReminderSchedule.HasFlag(reminderSchedule))
            {
                return true;
            }
            return false;
        }

        private async Task ToggleSchedule(ReminderSchedule reminderSchedule)
        {
            // XOR flips just this flag: if the schedule holds DaysNum30 and DaysNum7, toggling
            // DaysNum7 leaves DaysNum30, and toggling again restores both.
            ReminderSettings.ReminderSchedule = ReminderSettings.ReminderSchedule ^ reminderSchedule;
            await UpdateReminderSettings();
        }

        private bool IsDisabled()
        {
            // Disabled when there are no settings or reminders are turned off.
            return ReminderSettings != null ? !ReminderSettings.Enabled : true;
        }

        /// <summary>
        /// A missing record is logged at debug level and yields null so the caller builds defaults;
        /// any other exception is logged and rethrown.
        /// </summary>
        private async Task<ReminderSettingsModel> GetOrgReminderSettings()
        {
            // Stays null when the API answers 204 or 404, which tells the caller to build
            // defaults.
            ReminderSettingsModel result = null;
            try
            {
                // A 204 or 404 from the generated client means no settings record exists, and is
                // not treated as an error.
                result = await ApiClient.Reminders_GetReminderSettingsAsync();
            }
            catch (SwaggerException ex) when (ex.StatusCode is 204 or 404)
            {
                // nothing to show - orgnaization settings do not exist
                logger.Debug(ex.Message);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to load reminder settings");
                // Rethrowing keeps the stack; InitRenderSettingsModel catches it and leaves the
                // settings unset.
                throw;
            }
            return result;
        }

        private async Task<bool> UpdateReminderSettings()
        {
            // Returns false when the call throws, and the message goes only to the console, not to
            // the logger.
            bool success = false;
            try
            {
                // Sends the complete model, so each handler's single change is saved together with
                // all other current values.
                await ApiClient.Reminders_UpdateReminderSettingsAsync(ReminderSettings);
                success = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return success;
        }
    }
}
