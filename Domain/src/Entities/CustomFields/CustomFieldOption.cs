/*
 * One selectable choice of a custom field, holding its text and an Order value for placing it
 * among that field's other options.
 */
namespace Domain.Entities.CustomFields
{
    internal class CustomFieldOption : _BaseEntity
    {
        public CustomFieldOption()
        {

        }

        public int CustomFieldId { get; set; }
        public string Value { get; set; } = string.Empty;
        public int Order { get; set; }
    }
}
