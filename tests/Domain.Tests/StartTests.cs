/*
 * Starts a new test database, checks the row counts of the seeded tables, then runs the start
 * again and expects the same counts, so seeding adds nothing twice.
 */
namespace Domain.Tests;

public class StartTests
{
    [Fact]
    public void NewDatabaseIsMigratedAndSeededOnce()
    {
        using var db = new TestDatabase().Start();
        string[] tables = { "Protocols", "ProtocolExercises", "Respirators", "RespiratorManufacturers", "Regions", "Organizations", "Tenants", "Roles", "OrganizationSettings" };
        var counts = tables.Select(db.Count).ToArray();
        Assert.Equal(new long[] { 16, 100, 10, 3, 5, 1, 1, 5, 3 }, counts);

        db.Start();
        Assert.Equal(counts, tables.Select(db.Count).ToArray());
    }
}
