/*
 * Stores one person's answer to a custom field as text, tied to the field by CustomFieldId and to
 * the person by PersonId.
 */
namespace Domain.Entities.CustomFields
{
    internal class CustomFieldAnswer : _BaseEntity
    {
        public CustomFieldAnswer()
        {

        }

        public int CustomFieldId { get; set; }
        public CustomField CustomField { get; set; }
        public int PersonId { get; set; }
        public string Value { get; set; } = string.Empty;

    }
}
