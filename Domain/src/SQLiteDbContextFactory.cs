using Microsoft.EntityFrameworkCore.Design;
using Microsoft.Extensions.Configuration;

namespace Domain
{
    /// <summary>
    /// Builds the SQLite context for EF Core's design tools (dotnet ef migrations ...), which have
    /// no program configuration to hand it; the program itself builds the context from its
    /// appsettings.json.
    /// </summary>
    public class SQLiteDbContextFactory : IDesignTimeDbContextFactory<SQLiteDbContext>
    {
        public SQLiteDbContext CreateDbContext(string[] args)
        {
            IConfiguration configuration = new ConfigurationBuilder()
                .AddInMemoryCollection(new Dictionary<string, string?>
                {
                    ["ConnectionStrings:SQLiteConnection"] = "Data Source=Melnelix.db",
                    ["ConnectionStrings:ChangesDB"] = "ChangesDB.txt"
                })
                .Build();
            return new SQLiteDbContext(configuration);
        }
    }
}
