/*
 * Supplies two concrete database contexts over the shared model, one for SQL Server and one for
 * SQLite. The SQL Server context makes the database fill CreatedDate on every entity derived from
 * _BaseEntity. The SQLite context, before each asynchronous save that carries tracked changes,
 * writes a "true" plus timestamp marker to the configured ChangesDB file. It does this only when
 * that file is missing or empty, and BackupService.UpdateFile later consumes the marker to decide
 * whether a backup is due.
 */
using Domain.Entities;
using Domain.Entities.ApiIntegration;
using Domain.Entities.CustomFields;
using Domain.Entities.LegacyImport;
using Domain.Entities.Membership;
using Domain.Entities.Permissions;
using Domain.Entities.UploadedFiles;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.Extensions.Configuration;

namespace Domain
{
    public class MsSqlDbContext : MelnelixBaseDbContext
    {
        public MsSqlDbContext(IConfiguration Configuration) : base(Configuration)
        {

        }
        protected override void OnConfiguring(DbContextOptionsBuilder options)
        {
            options.UseSqlServer(Configuration.GetConnectionString("MsSqlConnection"));
        }
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Keeps the abstract base from being mapped as an entity of its own, so the loop below
            // sees only concrete derived types.
            modelBuilder.Ignore<Entities._BaseEntity>();
            var entityTypes = modelBuilder.Model.GetEntityTypes();
            foreach (var entityType in entityTypes)
            {
                if (entityType != null)
                {
                    if (entityType.ClrType.IsSubclassOf(typeof(Entities._BaseEntity)))
                    {
                        var createDateProperty = entityType.FindProperty(nameof(Entities._BaseEntity.CreatedDate));
                        if (createDateProperty == null)
                            continue;
                        // Rows inserted without a CreatedDate value get the server's current time.
                        createDateProperty.SetDefaultValueSql("getdate()");
                    }
                }        
            } 
            // The base call runs last and adds the shared Person filter.
            base.OnModelCreating(modelBuilder);
        }
    }

    public class SQLiteDbContext : MelnelixBaseDbContext
    {
        private const string fileName = "ChangesDB.txt";
        private string IsChangeDBFilePath = "";
        public SQLiteDbContext(IConfiguration Configuration) : base(Configuration)
        {
            IsChangeDBFilePath = Environment.ExpandEnvironmentVariables(Configuration["ConnectionStrings:ChangesDB"]);
        }
        protected override void OnConfiguring(DbContextOptionsBuilder options)
        {
            options.UseSqlite(Environment.ExpandEnvironmentVariables(Configuration.GetConnectionString("SQLiteConnection")));
        }

        /// <summary>
        /// A marker that is already non-empty is left untouched, so only the first change after a
        /// backup records a timestamp. The marker is written before the base save runs.
        /// </summary>
        public override async Task<int> SaveChangesAsync(CancellationToken ct)
        {
            var filePath = this.IsChangeDBFilePath;

            // Check if file exists and contents are empty
            if (!File.Exists(filePath) || new FileInfo(filePath).Length == 0)
            {
                // Check for changes on SQLite tables
                if(HasChanges())
                {
                    UpdateFile(filePath);
                }

            }
            return await base.SaveChangesAsync(ct);

        }



        public void UpdateFile(string filePath)
        {
            // Readers shown here check only that the file is non-empty, not what it says.
            WriteToFile(filePath, "true " + DateTime.Now);
        }

        private void WriteToFile(string filePath, string content)
        {
            using (StreamWriter writer = new StreamWriter(filePath, false))
            {
                writer.WriteLine(content);
            }
        }

        public bool HasChanges()
        {
            return ChangeTracker.HasChanges();
        }
    }
}
