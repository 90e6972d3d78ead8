/*
 * Abstract EF Core context shared by the SQL Server and SQLite contexts. It keeps the
 * configuration that their OnConfiguring overrides read connection strings from. It exposes one
 * set per entity type and adds a soft-delete filter to Person.
 */
using Domain.Entities;
using Domain.Entities.ApiIntegration;
using Domain.Entities.CustomFields;
using Domain.Entities.LegacyImport;
using Domain.Entities.Membership;
using Domain.Entities.Permissions;
using Domain.Entities.UploadedFiles;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;

namespace Domain
{
    public abstract class MelnelixBaseDbContext : DbContext
    {
        /// <summary>
        /// Subclasses receive the configuration through this constructor and use it when choosing
        /// and configuring their database provider.
        /// </summary>
        protected MelnelixBaseDbContext(IConfiguration configuration)
        {
            Configuration = configuration;
        }
        protected readonly IConfiguration Configuration;
        /// <summary>
        /// Subclasses call this after their own setup. Because of the filter, LINQ queries on
        /// persons skip rows whose DeletedDate is set unless IgnoreQueryFilters is used.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // apply the config "query filter" to Person class, which excludes deleted persons for queries
            modelBuilder.Entity<Person>().HasQueryFilter(p => p.DeletedDate == null);
            base.OnModelCreating(modelBuilder);
        }


        #region Entites
        /// <summary>
        /// Each property calls Set&lt;T&gt;() on every access. These sets are internal, so only
        /// code in this assembly, such as the services, can query them directly.
        /// </summary>
        internal DbSet<Person> Persons => Set<Person>();
        internal DbSet<FitTest> FitTests => Set<FitTest>();
        internal DbSet<FitTestExercise> FitTestExercises => Set<FitTestExercise>();
        internal DbSet<Protocol> Protocols => Set<Protocol>();
        internal DbSet<ProtocolExercise> ProtocolExercises => Set<ProtocolExercise>();
        internal DbSet<ProtocolRegion> ProtocolRegions => Set<ProtocolRegion>();
        internal DbSet<Respirator> Respirators => Set<Respirator>();
        internal DbSet<RespiratorManufacturer> RespiratorManufacturers => Set<RespiratorManufacturer>();
        internal DbSet<ValidationCheck> ValidationChecks => Set<ValidationCheck>();
        internal DbSet<RenneRix> RenneRixs => Set<RenneRix>();
        internal DbSet<CustomField> CustomFields => Set<CustomField>();
        internal DbSet<CustomFieldOption> CustomFieldOptions => Set<CustomFieldOption>();
        internal DbSet<CustomFieldAnswer> CustomFieldAnswers => Set<CustomFieldAnswer>();
        internal DbSet<Tenant> Tenants => Set<Tenant>();
        internal DbSet<User> Users => Set<User>();
        internal DbSet<Organization> Organizations => Set<Organization>();
        internal DbSet<OrganizationSettings> OrganizationSettings => Set<OrganizationSettings>();
        internal DbSet<UploadedFile> UploadedFiles => Set<UploadedFile>();
        internal DbSet<MfdbImport> MfdbImports => Set<MfdbImport>();
        internal DbSet<ImportRowRecord> ImportRowRecords => Set<ImportRowRecord>();
        internal DbSet<UserContext> UserContexts => Set<UserContext>();
        internal DbSet<PersonContext> PersonContexts => Set<PersonContext>();
        internal DbSet<Role> Roles => Set<Role>();
        internal DbSet<ApiIntegration> ApiIntegrations => Set<ApiIntegration>();
        internal DbSet<InviteLink> InviteLinks => Set<InviteLink>();
        internal DbSet<Region> Regions => Set<Region>();
        internal DbSet<ReminderSettings> ReminderSettings => Set<ReminderSettings>();
        internal DbSet<CommunicationMethod> CommunicationMethods => Set<CommunicationMethod>();
        internal DbSet<RespiratorSize> RespiratorSizes => Set<RespiratorSize>();
        #endregion
    }
}
