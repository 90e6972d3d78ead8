/*
 * Records one person's text answer to one custom field, by field id and person id.
 */
namespace Domain.Models.CustomField
{
    public class ManageFieldAnswerModel
    {
        public int ManageFieldID { get; set; }
        public ManageFieldModel ManageField { get; set; }
        public int PersonId { get; set; }
        public string Value { get; set; } = string.Empty;
    }
}
