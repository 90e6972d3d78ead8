/*
 * Communication method as read back, with status and delivery times; Value is required yet
 * nullable, so it must be set, possibly to null.
 */
using Domain.Entities;

namespace Domain.Models.Reminders;

public class GetCommunicationMethodModel
{
    public int Id { get; set; }
    public CommunicationMethodType Type { get; set; }
    public required string? Value { get; set; }
    public bool Enabled { get; set; } = true;
    public CommunicationMethodStatus Status { get; set; }
    public DateTimeOffset? MostRecentAttempt { get; set; }
    public DateTimeOffset? LastSuccessfulDelivery { get; set; }
}
