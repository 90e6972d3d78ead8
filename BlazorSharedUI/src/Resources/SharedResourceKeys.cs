/*
 * Collects general-purpose string constants shared across pages and modals: common actions, field
 * and column names, team limits, account and device labels, tips for connecting a device, and fit
 * test result terms. Each is a compile-time constant, so its value is copied into every caller
 * when that caller builds, and an edited value reaches a caller only after the caller is rebuilt.
 */
namespace BlazorSharedUI.Resources;
public class SharedResourceKeys
{
    public const string People = "People";
    public const string Start = "Start";
    public const string Stop = "Stop";
    public const string Cancel = "Cancel";
    public const string Name = "Name";
    /// <summary>
    /// Pass and Fail have uppercase values, unlike the mixed-case words around them.
    /// </summary>
    public const string Pass = "PASS";
    public const string Fail = "FAIL";
    public const string Device = "Device";
    public const string Confirm = "Confirm";
    public const string Save = "Save";
    public const string Yes = "Yes";
    public const string No = "No";
    public const string Skip = "Skip";
    public const string Connect = "Connect";
    /// <summary>
    /// Has the same value as DevicesKeys.USB, but the two constants are separate, so editing one
    /// leaves the other unchanged.
    /// </summary>
    public const string USB = "USB";
    public const string LocalNetwork = "LocalNetwork";
    public const string Debug = "Debug";
    public const string Status = "Status";
    public const string More = "More";
    public const string Exercise = "Exercise";
    public const string Okay = "Okay";
    public const string Download = "Download";
    public const string Respirator = "Respirator";
    public const string FirstName = "First Name";
    public const string LastName = "Last Name";
    public const string Continue = "Continue";
    public const string Company = "Company";
    public const string Language = "Language";
    public const string Notes = "Notes";
    public const string Location = "Location";
    public const string Membership = "Membership";
    public const string All = "All";
    public const string Created = "Created";
    public const string Search = "Search";
    public const string Users = "Users";
    public const string Role = "Role";
    public const string Actions = "Actions";
    public const string Loading = "Loading";
    public const string Format = "Format";
    public const string Done = "Done";
    public const string Submit = "Submit";
    public const string Overdue = "Overdue";
    public const string Model = "Model";
    public const string Change = "Change";
    public const string Protocol = "Protocol";
    /// <summary>
    /// The value is spaced, Fit Factor, while RealTime below runs its words together.
    /// </summary>
    public const string FitFactor = "Fit Factor";
    public const string Team = "Team";  
    public const string Devices = "Devices";
    public const string RealTime = "RealTime";
    public const string Create = "Create";

    // Team Details
    public const string MaxTeamLogins = "Max Team Logins";
    /// <summary>
    /// These constants hold label keys only; no limit numbers are stored here.
    /// </summary>
    public const string MaxOrganizations = "Max Organizations";
    public const string MaxSimultaneousDevices = "Max Simultaneous Devices";
    /// <summary>
    /// The value starts with a digit, 3rd, rather than spelling out the member name.
    /// </summary>
    public const string ThirdPartyAPIAccess = "3rd Party API Access";
    public const string EditDetails = "Edit Details";
    public const string Logout = "Logout";
    public const string EmployeeRecords = "Employee Records";
    public const string Operator = "Operator";
    public const string CreateOrganization = "Create Organization";
    public const string Email = "Email";
    public const string Country = "Country";
    public const string Person = "Person";
    /// <summary>
    /// Written without a space, unlike First Name and Last Name above, as is MiddleName below.
    /// </summary>
    public const string EmployeeId = "EmployeeId";
    public const string RunningOperationOnDeviceWarning = "Running Operation On Device Warning";
    public const string Settings = "Settings";
    public const string Help = "Help";
    public const string Close = "Close";
    public const string MiddleName = "MiddleName";

    /// <summary>
    /// The four device tips share the prefix DeviceTip, followed by a spaced dash and the topic.
    /// </summary>
    public const string DeviceTipConnection = "DeviceTip - Connection";
    public const string DeviceTipPower = "DeviceTip - Power";
    public const string DeviceTipScreen = "DeviceTip - Startup Screen";
    public const string DeviceTipOneInstance = "DeviceTip - One Instance";

    public const string FeatureNotSupported = "Feature Not Supported";

    /// <summary>
    /// The value speaks of an ambient concentration level, wording that differs from the member
    /// name.
    /// </summary>
    public const string HighConcentrationWarning = "High Ambient Concentration Level";
    public const string Error = "Error";

    public const string Result = "Result";
    public const string Date = "Date";
    public const string N95 = "N95";
    public const string DownloadCSV = "Download CSV";
    /// <summary>
    /// The value ends with a period after the abbreviation No.
    /// </summary>
    public const string DeviceSerialNo = "Device Serial No.";
    public const string ValidationCheck = "Validation Check";
    public const string Particle = "Particle";
    public const string MaxFitFactor = "Max Fit Factor";
    public const string Ambient = "Ambient";
    public const string Sample = "Sample";
    public const string Edit = "Edit";
    public const string Delete = "Delete";
    public const string FitTestReminders = "Fit Test Reminders";
    public const string PhoneNumber = "Phone Number";
    public const string Enabled = "Enabled";
}
