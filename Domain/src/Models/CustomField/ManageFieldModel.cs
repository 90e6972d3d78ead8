/*
 * Describes one organization's custom field: its prompt, type, optional bounds and step, and the
 * ordered choices it offers. The bounds are kept as strings, so how they are read depends on
 * FieldType.
 */
using Domain.Entities.CustomFields;

namespace Domain.Models.CustomField
{
    public class ManageFieldModel
    {
        public int Id { get; set; }
        public int OrgId { get; set; }
        public string ShortName { get; set; }
        public string Prompt { get; set; }
        public FieldType FieldType { get; set; }
        public DateTimeOffset? CreatedDate { get; set; }
        public string? MinValue { get; set; }
        public string? MaxValue { get; set; }
        public float? Increment { get; set; }
        public bool UserEditable { get; set; }
        public List<ManageFieldOptionModel> Options { get; set; } = new List<ManageFieldOptionModel>();
    }
}
