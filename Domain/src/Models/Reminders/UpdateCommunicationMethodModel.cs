/*
 * Changes a communication method by Id: Value is required, and Enabled defaults to true.
 */
namespace Domain.Models.Reminders;

public class UpdateCommunicationMethodModel
{
    public int Id { get; set; }
    public required string Value { get; set; }
    public bool Enabled { get; set; } = true;
}
