/*
 * Reports the outcome of a synchronization run: success, counts, last sync time and an optional
 * error.
 */
namespace Domain.Models.Integrations;

public class SynchronizationResultModel
{
    public bool Succeeded { get; set; }
    public int CreatedCount { get; set; }
    public int ModifiedCount { get; set; }
    public int ImportCount
    {
        get
        {
            // Adds created and modified, so 3 + 2 gives 5; FailCount is not included.
            return CreatedCount + ModifiedCount;
        }
    }

    public int FailCount { get; set; }

    public DateTimeOffset? LastSynced { get; set; }

    public string? ErrorMessage { get; set; }
}
