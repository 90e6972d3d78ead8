/*
 * New communication method input: Value must be set in the initializer, and Enabled defaults to
 * true.
 */
using Domain.Entities;

namespace Domain.Models.Reminders;

public class CreateCommunicationMethodModel
{
    public required string Value { get; set; }
    public CommunicationMethodType Type { get; set; }
    public bool Enabled { get; set; } = true;
}
