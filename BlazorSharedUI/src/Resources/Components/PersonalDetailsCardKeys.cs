/*
 * Text constants for a person's details card: department and employee IDs, glasses and medical
 * clearance.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class PersonalDetailsCardKeys
    {
        public const string PersonalDetails = "Personal Details";
        public const string DepartmentId = "Department ID";
        public const string EmployeeId = "Employee ID";
        public const string Glasses = "Glasses";
        public const string MedicalClearance = "Medical Clearance";
    }
}
