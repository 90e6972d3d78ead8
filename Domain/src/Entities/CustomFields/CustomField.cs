using Domain.Entities.Membership;
using Domain.Entities.UploadedFiles;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities.CustomFields
{
    public enum FieldType
    {
        Text,
        Number,
        DateTime,
        Dropdown,
        Checkbox,
    }

    /// <summary>
    /// Limits are strings so one column serves any field type; they must be parsed before numeric
    /// comparison.
    /// </summary>
    internal class CustomField : _BaseEntity
    {
        public CustomField()
        {

        }

        // The organization that this custom field applies to.
        public int OrganizationId { get; set; }

        // short name for use <TH> heading in df.
        public string ShortName { get; set; }

        // the prompt for users to enter this value.
        public string Prompt { get; set; }

        public FieldType FieldType { get; set; }

        // these apply to number fields. -1 is no min
        public string? MinValue { get; set; }
        // these apply to number fields 
        public string? MaxValue { get; set; }
        // these apply to number fields - if NULL set 1 incrment
        public float? Increment { get; set; }

        /// <summary>
        /// Options are used by Dropdown fields and sorted by their own Order.
        /// </summary>
        public List<CustomFieldOption> Options { get; } = new List<CustomFieldOption>();

        // Whether or not this field is editable by a user
        public bool UserEditable { get; set; }

    }
}
