/*
 * One selectable choice of a custom field, with its id, sort position and text value.
 */
using Domain.Entities;
using Domain.Entities.CustomFields;

namespace Domain.Models.CustomField
{
    public class ManageFieldOptionModel
    {
        public int ManageFieldOptionId { get; set; }
        public int Order { get; set; }
        public string Value { get; set; } = string.Empty;
    }
}
