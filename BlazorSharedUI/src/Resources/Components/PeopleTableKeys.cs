/*
 * Text constants for a people list: columns, creating and importing people, search, due dates,
 * selection and a date range.
 */
namespace BlazorSharedUI.Resources.Components
{
    public  class PeopleTableKeys
    {
        public const string Column = "Column";
        public const string CreatePerson = "Create Person";
        /// <summary>
        /// DepartmentID holds "DepartmentId"; NextDueDate below is a separate value from NextDue.
        /// </summary>
        public const string DepartmentID = "DepartmentId";
        public const string ImportPeople = "Import People";
        public const string FullName = "Full Name";
        public const string Glasses = "Glasses";
        public const string LastTest = "Last Test";
        public const string MedicalClearance = "Medical Clearance";
        public const string NextDue = "Next Due";
        public const string SearchForPeople = "Search for people";
        public const string Upcoming = "Upcoming";
        public const string UpToDate = "Up to Date";
        public const string Select = "Select";
        public const string Deselect = "Deselect";
        public const string NextDueDate = "NextDueDate";
        /// <summary>
        /// "Start Date" and "End Date" include spaces here, unlike the same-named constants in
        /// DashboardTableKeys.
        /// </summary>
        public const string StartDate = "Start Date";
        public const string EndDate = "End Date";
    }
}
