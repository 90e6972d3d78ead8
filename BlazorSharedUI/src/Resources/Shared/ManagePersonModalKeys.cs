/*
 * Defines string constants for creating or editing a person: the two modal titles and their
 * instructions, one label per person field, a default location action, and the messages for a
 * missing company, name or location.
 */
namespace BlazorSharedUI.Resources.Shared;

public class ManagePersonModalKeys
{
    public const string CreatePerson = "CreatePerson";
    public const string EditPerson = "EditPerson";
    public const string DepartmentId = "DepartmentId";
    public const string EmployeeId = "EmployeeId";
    public const string FirstName = "FirstName";
    public const string Glasses = "Glasses";
    public const string LastName = "LastName";
    public const string LastTestDate = "LastTestDate";
    public const string MedicalClearance = "MedicalClearance";
    public const string NextDueDate = "NextDueDate";
    public const string ToAddANewPerson = "To add a new person";
    public const string ToEditAPerson = "To edit a person";
    public const string AddDefaultLoc = "Add Default Loc";
    /// <summary>
    /// The three Missing keys and OrgLocEmpty are the form's validation messages.
    /// </summary>
    public const string MissingCompany = "MissingCompany";
    public const string MissingFirstName = "MissingFirstName";
    public const string MissingLastName = "MissingLastName";
    public const string OrgLocEmpty = "OrgLocEmpty";

}
