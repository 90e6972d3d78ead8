/*
 * Text constants for medical clearance submissions; Approved and Rejected hold upper-case values,
 * unlike Reviewed and Submitted.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class MedicalClearanceTableKeys
    {
        public const string Title = "Medical Clearance Submissions";
        public const string NoActivity = "No Medical Clearance";
        public const string Reviewed = "Reviewed";
        public const string Submitted = "Submitted";
        public const string Approved = "APPROVED";
        public const string Rejected = "REJECTED";
    }
}
