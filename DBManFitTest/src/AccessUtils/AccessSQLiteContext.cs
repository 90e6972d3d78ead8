/*
 * Maps five record types onto tables of a SQLite database file for Entity Framework Core, giving
 * each table, column name and declared SQL type explicitly. A derived class supplies the file path
 * and a flag at construction. OnConfiguring turns the path into a connection string when the
 * caller passed no configured options. OnModelCreating reads the flag to pick one of two schema
 * variants. With the flag set, several properties are left unmapped and yes/no fields travel as
 * text through the shared StringYNConverter and BoolToString; with it clear, those fields are
 * required BOOLEAN columns. All five entities are keyless, so the context serves reads rather than
 * tracked updates.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using DBManFitTest;

namespace AccessUtils
{
    /// <summary>
    /// Only protected constructors exist, so instances come from derived types. The two
    /// constructors differ only in whether options reach the DbContext base; both store the same
    /// two fields.
    /// </summary>
    public class AccessSQLiteContext : DbContext
    {
        /// <summary>
        /// Holds a complete connection string, not the bare path: "fit.db" becomes "Data
        /// Source=fit.db;". The path is concatenated without quoting, so a path containing ';' or
        /// '=' would be read as further connection-string keywords.
        /// </summary>
        private readonly String m_Path;
        /// <summary>
        /// Read only by OnModelCreating, where it decides, per entity, which properties are ignored
        /// and whether yes/no fields are stored as Y/N text or as required BOOLEAN columns.
        /// Defaults to false in both constructors.
        /// </summary>
        private readonly Boolean m_is802x;
        /// <summary>
        /// Calls the parameterless base constructor, so no options are preconfigured and
        /// OnConfiguring falls through to UseSqlite with the stored connection string.
        /// </summary>
        protected AccessSQLiteContext(String path, Boolean is802x = false) 
        {
            // A null path concatenates as empty text, giving "Data Source=;" rather than an
            // exception here.
            m_Path = "Data Source=" + path + ";";
            m_is802x = is802x;
        }
        /// <summary>
        /// Passes options to the base. If they already name a database provider, OnConfiguring
        /// skips UseSqlite and the path argument has no effect on the connection, though it is
        /// still stored.
        /// </summary>
        protected AccessSQLiteContext(String path, DbContextOptions<AccessSQLiteContext> options, Boolean is802x = false)
            : base(options) 
        {
            // Same formatting as the other constructor, so both produce identical connection
            // strings for the same path.
            m_Path = "Data Source=" + path + ";";
            m_is802x = is802x;
        }


        /// <summary>
        /// EF Core assigns each DbSet property when the context is constructed, so the null!
        /// initializers only silence nullable warnings. Which table each set reads is fixed in
        /// OnModelCreating, not by the property name.
        /// </summary>
        public virtual DbSet<FitTest> FitTests { get; set; } = null!;
        public virtual DbSet<Respirator> Respirators { get; set; } = null!; 
        /// <summary>
        /// The set shares its name with its entity type People and maps to the table of the same
        /// name.
        /// </summary>
        public virtual DbSet<People> People { get; set; } = null!;
        public virtual DbSet<Protocol> Protocols { get; set; } = null!;
        /// <summary>
        /// Named Dailys, but ToTable points it at the table Daily.
        /// </summary>
        public virtual DbSet<Daily> Dailys { get; set; } = null!;


        /// <summary>
        /// Runs once per context instance, when it is first used. IsConfigured is true once a
        /// provider has been set through constructor options, and in that case the caller's
        /// provider and connection are kept.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            if (!optionsBuilder.IsConfigured)
            {
                optionsBuilder.UseSqlite(m_Path);
            }
        }

        /// <summary>
        /// Every entity gets the same treatment: a table name, a unique index, HasNoKey, then
        /// explicit column names and types. EF Core maps any public property of a supported type by
        /// convention unless it is ignored. A property added to one of these classes therefore
        /// needs either a mapping here or an Ignore call, or EF will expect a column named after
        /// the property. Column names must match the database file.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<FitTest>(entity =>
            {
                // The table is named Fittest in the file; the entity class name plays no part in
                // finding it.
                entity.ToTable("Fittest");

                // A unique index on SerialNumber. On a keyless entity it is the only uniqueness
                // rule in the model, and it is enforced only in a schema EF itself creates, not in
                // an existing file.
                entity.HasIndex(e => new { SerialNumber = e.SerialNumber }).IsUnique();

                // Keyless entities are never change-tracked, so rows read through FitTests cannot
                // be inserted, updated or deleted with SaveChanges.
                entity.HasNoKey();

                // The test date is kept as an INTEGER epoch value. TestDate and DueDate are
                // ignored below, so only the epoch fields round-trip, and any date form must be
                // derived from them outside EF.
                entity.Property(e => e.TestDateEpoch)
                    .HasColumnName("TESTDATE")
                    .HasColumnType("INTEGER");

                // Unlike the two dates, the time is mapped directly. The declared DATETIME type
                // gets NUMERIC affinity in SQLite, and the stored form is whatever the provider
                // writes for the property's CLR type.
                entity.Property(e => e.TestTime)
                    .HasColumnName("TESTTIME")
                    .HasColumnType("DATETIME");

                entity.Property(e => e.DueDateEpoch)
                    .HasColumnName("DUEDATE")
                    .HasColumnType("INTEGER");

                // Not mapped: these two are not selected or written, so after a query they hold
                // whatever the FitTest class gives them, not database data.
                entity.Ignore(e => e.DueDate);
                entity.Ignore(e => e.TestDate);

                // SQLite does not enforce the length in CHAR(64). The declared type only gives the
                // column TEXT affinity, so longer strings are stored unchanged and any limit must
                // be checked elsewhere.
                entity.Property(e => e.Operator)
                    .HasColumnName("OPERATOR")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.FirstName)
                    .HasColumnName("FIRSTNAME")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.LastName)
                    .HasColumnName("LASTNAME")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.IdNumber)
                    .HasColumnName("IDNUMBER")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Company)
                    .HasColumnName("COMPANY")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Location)
                    .HasColumnName("LOCATION")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.PeopleNote)
                    .HasColumnName("PEOPNOTE")
                    .HasColumnType("CHAR(64)");

                // The column name is MANUFACTUR exactly, and the Respirator table uses the same
                // spelling.
                entity.Property(e => e.Manufacturer)
                    .HasColumnName("MANUFACTUR")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Model)
                    .HasColumnName("MODEL")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.MaskStyle)
                    .HasColumnName("MASKSTYLE")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.MaskSize)
                    .HasColumnName("MASKSIZE")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Approval)
                    .HasColumnName("APPROVAL")
                    .HasColumnType("CHAR(64)");

                // Declared FLOAT here, which gives REAL affinity, whereas the Respirator table
                // declares its FFPASSLEV column as CHAR(64). The two mappings are separate and
                // need not agree.
                entity.Property(e => e.FitFactorPassLevel)
                    .HasColumnName("FFPASSLEV")
                    .HasColumnType("FLOAT");

                // The one CHAR(255) column in FitTest; the Respirator mapping declares its
                // DESCRIPT column as CHAR(64).
                entity.Property(e => e.Description)
                    .HasColumnName("DESCRIPT")
                    .HasColumnType("CHAR(255)");

                entity.Property(e => e.ProtocolName)
                    .HasColumnName("PROTOCOL")
                    .HasColumnType("CHAR(64)");

                // With the flag set there is no PCMODEL mapping, so ProtocolModel is neither read
                // nor written and keeps whatever value the class gives it after queries.
                if (m_is802x)
                    entity.Ignore(e => e.ProtocolModel);
                else
                {
                    entity.Property(e => e.ProtocolModel)
                    .HasColumnName("PCMODEL")
                    .HasColumnType("CHAR(64)");
                }
                // Ambient purge, ambient sample and mask purge are declared INTEGER here, while
                // the Protocol mapping leaves their type to the provider.
                entity.Property(e => e.AmbientPurge)
                    .HasColumnName("AMBPURGE")
                    .HasColumnType("INTEGER");

                entity.Property(e => e.AmbientSample)
                    .HasColumnName("AMBSAMPLE")
                    .HasColumnType("INTEGER");

                entity.Property(e => e.MaskPurge)
                    .HasColumnName("MASKPURGE")
                    .HasColumnType("INTEGER");

                // The exercise columns are configured in the order 1, 10, 11, 12, 2 … 9. The order
                // of these calls does not change which property maps to which column.
                entity.Property(e => e.Exercise1)
                    .HasColumnName("EXERCISE1")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Exercise10)
                    .HasColumnName("EXERCISE10")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Exercise11)
                    .HasColumnName("EXERCISE11")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Exercise12)
                    .HasColumnName("EXERCISE12")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Exercise2)
                    .HasColumnName("EXERCISE2")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Exercise3)
                    .HasColumnName("EXERCISE3")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Exercise4)
                    .HasColumnName("EXERCISE4")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Exercise5)
                    .HasColumnName("EXERCISE5")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Exercise6)
                    .HasColumnName("EXERCISE6")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Exercise7)
                    .HasColumnName("EXERCISE7")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Exercise8)
                    .HasColumnName("EXERCISE8")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Exercise9)
                    .HasColumnName("EXERCISE9")
                    .HasColumnType("CHAR(64)");

                // No HasColumnType, so the store type of the mask samples and the fit factors
                // below comes from each property's CLR type by provider convention.
                entity.Property(e => e.MaskSample1)
                    .HasColumnName("MASKSAMP1");

                entity.Property(e => e.MaskSample10)
                    .HasColumnName("MASKSAMP10");

                entity.Property(e => e.MaskSample11)
                    .HasColumnName("MASKSAMP11");

                entity.Property(e => e.MaskSample12)
                    .HasColumnName("MASKSAMP12");

                entity.Property(e => e.MaskSample2)
                    .HasColumnName("MASKSAMP2");

                entity.Property(e => e.MaskSample3)
                    .HasColumnName("MASKSAMP3");

                entity.Property(e => e.MaskSample4)
                    .HasColumnName("MASKSAMP4");

                entity.Property(e => e.MaskSample5)
                    .HasColumnName("MASKSAMP5");

                entity.Property(e => e.MaskSample6)
                    .HasColumnName("MASKSAMP6");

                entity.Property(e => e.MaskSample7)
                    .HasColumnName("MASKSAMP7");

                entity.Property(e => e.MaskSample8)
                    .HasColumnName("MASKSAMP8");

                entity.Property(e => e.MaskSample9)
                    .HasColumnName("MASKSAMP9");

                // Fit factors follow the same 1, 10, 11, 12, 2 … 9 order and, like the samples,
                // take their store type from convention.
                entity.Property(e => e.FitFactor1)
                    .HasColumnName("FITFACT1");

                entity.Property(e => e.FitFactor10)
                    .HasColumnName("FITFACT10");

                entity.Property(e => e.FitFactor11)
                    .HasColumnName("FITFACT11");

                entity.Property(e => e.FitFactor12)
                    .HasColumnName("FITFACT12");

                entity.Property(e => e.FitFactor2)
                    .HasColumnName("FITFACT2");

                entity.Property(e => e.FitFactor3)
                    .HasColumnName("FITFACT3");

                entity.Property(e => e.FitFactor4)
                    .HasColumnName("FITFACT4");

                entity.Property(e => e.FitFactor5)
                    .HasColumnName("FITFACT5");

                entity.Property(e => e.FitFactor6)
                    .HasColumnName("FITFACT6");

                entity.Property(e => e.FitFactor7)
                    .HasColumnName("FITFACT7");

                entity.Property(e => e.FitFactor8)
                    .HasColumnName("FITFACT8");

                entity.Property(e => e.FitFactor9)
                    .HasColumnName("FITFACT9");

                // Period is text in this table but INTEGER in the Protocol mapping, so a value
                // copied between the two may need conversion.
                entity.Property(e => e.Period)
                    .HasColumnName("PERIOD")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.AverageAmbient)
                    .HasColumnName("AVGAMBIENT")
                    .HasColumnType("FLOAT");

                entity.Property(e => e.OverallFitFactor)
                    .HasColumnName("OVERALLFF")
                    .HasColumnType("FLOAT");

                entity.Property(e => e.SerialNumber)
                    .HasColumnName("SERIALNO")
                    .HasColumnType("CHAR(64)");

                // Custom label and data columns use upper-case names here and lower-case names in
                // the People table. SQLite matches column names without regard to ASCII case, so
                // both forms find their column.
                entity.Property(e => e.Custom1Label)
                    .HasColumnName("CUSTOM1LABEL")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Custom1Data)
                    .HasColumnName("CUSTOM1DATA")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Custom2Label)
                    .HasColumnName("CUSTOM2LABEL")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Custom2Data)
                    .HasColumnName("CUSTOM2DATA")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Custom3Label)
                    .HasColumnName("CUSTOM3LABEL")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Custom3Data)
                    .HasColumnName("CUSTOM3DATA")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Custom4Label)
                    .HasColumnName("CUSTOM4LABEL")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Custom4Data)
                    .HasColumnName("CUSTOM4DATA")
                    .HasColumnType("CHAR(64)");

                // Each yes/no field has two storage forms. With the flag set, the value goes
                // through StringYNConverter as text (true → "Y", false → "N"), no SQL type is
                // declared and it is not marked required. With the flag clear, the column is a
                // required BOOLEAN, which SQLite treats with NUMERIC affinity and the provider
                // fills with 0 or 1.
                if (m_is802x) 
                    entity.Property(e => e.Exclude1)
                    .HasColumnName("EXCLUDE1").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Exclude1).IsRequired()
                    .HasColumnName("EXCLUDE1")
                    .HasColumnType("BOOLEAN");

                // Same pattern for EXCLUDE10; the pairs run 1, 10, 11, 12, 2 … 9, as the exercise
                // columns do.
                if (m_is802x)
                    entity.Property(e => e.Exclude10)
                    .HasColumnName("EXCLUDE10").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Exclude10).IsRequired()
                    .HasColumnName("EXCLUDE10")
                    .HasColumnType("BOOLEAN");


                if (m_is802x)
                    entity.Property(e => e.Exclude11)
                    .HasColumnName("EXCLUDE11").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Exclude11).IsRequired()
                    .HasColumnName("EXCLUDE11")
                    .HasColumnType("BOOLEAN");


                if (m_is802x)
                    entity.Property(e => e.Exclude12)
                    .HasColumnName("EXCLUDE12").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Exclude12).IsRequired()
                    .HasColumnName("EXCLUDE12")
                    .HasColumnType("BOOLEAN");


                if (m_is802x)
                    entity.Property(e => e.Exclude2)
                    .HasColumnName("EXCLUDE2").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Exclude2).IsRequired()
                    .HasColumnName("EXCLUDE2")
                    .HasColumnType("BOOLEAN");


                if (m_is802x)
                    entity.Property(e => e.Exclude3)
                    .HasColumnName("EXCLUDE3").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Exclude3).IsRequired()
                    .HasColumnName("EXCLUDE3")
                    .HasColumnType("BOOLEAN");


                if (m_is802x)
                    entity.Property(e => e.Exclude4)
                    .HasColumnName("EXCLUDE4").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Exclude4).IsRequired()
                    .HasColumnName("EXCLUDE4")
                    .HasColumnType("BOOLEAN");


                if (m_is802x)
                    entity.Property(e => e.Exclude5)
                    .HasColumnName("EXCLUDE5").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Exclude5).IsRequired()
                    .HasColumnName("EXCLUDE5")
                    .HasColumnType("BOOLEAN");


                if (m_is802x)
                    entity.Property(e => e.Exclude6)
                    .HasColumnName("EXCLUDE6").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Exclude6).IsRequired()
                    .HasColumnName("EXCLUDE6")
                    .HasColumnType("BOOLEAN");


                if (m_is802x)
                    entity.Property(e => e.Exclude7)
                    .HasColumnName("EXCLUDE7").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Exclude7).IsRequired()
                    .HasColumnName("EXCLUDE7")
                    .HasColumnType("BOOLEAN");


                if (m_is802x)
                    entity.Property(e => e.Exclude8)
                    .HasColumnName("EXCLUDE8").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Exclude8).IsRequired()
                    .HasColumnName("EXCLUDE8")
                    .HasColumnType("BOOLEAN");


                // Last of the twelve exclude flags. Each uses the same column name in both schema
                // variants; only the storage form and required-ness change.
                if (m_is802x)
                    entity.Property(e => e.Exclude9)
                    .HasColumnName("EXCLUDE9").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Exclude9).IsRequired()
                    .HasColumnName("EXCLUDE9")
                    .HasColumnType("BOOLEAN");
                

                // The per-exercise pass flags use the same two-variant scheme. In text form a
                // stored " Y" or "Y " reads as true, because the converter trims before comparing.
                if (m_is802x)
                    entity.Property(e => e.Pass1)
                    .HasColumnName("PASS1").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Pass1).IsRequired()
                    .HasColumnName("PASS1")
                    .HasColumnType("BOOLEAN");


                if (m_is802x)
                    entity.Property(e => e.Pass10)
                    .HasColumnName("PASS10").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Pass10).IsRequired()
                    .HasColumnName("PASS10")
                    .HasColumnType("BOOLEAN");


                if (m_is802x)
                    entity.Property(e => e.Pass11)
                    .HasColumnName("PASS11").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Pass11).IsRequired()
                    .HasColumnName("PASS11")
                    .HasColumnType("BOOLEAN");


                if (m_is802x)
                    entity.Property(e => e.Pass12)
                    .HasColumnName("PASS12").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Pass12).IsRequired()
                    .HasColumnName("PASS12")
                    .HasColumnType("BOOLEAN");


                if (m_is802x)
                    entity.Property(e => e.Pass2)
                    .HasColumnName("PASS2").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Pass2).IsRequired()
                    .HasColumnName("PASS2")
                    .HasColumnType("BOOLEAN");


                if (m_is802x)
                    entity.Property(e => e.Pass3)
                    .HasColumnName("PASS3").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Pass3).IsRequired()
                    .HasColumnName("PASS3")
                    .HasColumnType("BOOLEAN");


                if (m_is802x)
                    entity.Property(e => e.Pass4)
                    .HasColumnName("PASS4").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Pass4).IsRequired()
                    .HasColumnName("PASS4")
                    .HasColumnType("BOOLEAN");


                if (m_is802x)
                    entity.Property(e => e.Pass5)
                    .HasColumnName("PASS5").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Pass5).IsRequired()
                    .HasColumnName("PASS5")
                    .HasColumnType("BOOLEAN");


                if (m_is802x)
                    entity.Property(e => e.Pass6)
                    .HasColumnName("PASS6").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Pass6).IsRequired()
                    .HasColumnName("PASS6")
                    .HasColumnType("BOOLEAN");


                if (m_is802x)
                    entity.Property(e => e.Pass7)
                    .HasColumnName("PASS7").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Pass7).IsRequired()
                    .HasColumnName("PASS7")
                    .HasColumnType("BOOLEAN");


                if (m_is802x)
                    entity.Property(e => e.Pass8)
                    .HasColumnName("PASS8").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Pass8).IsRequired()
                    .HasColumnName("PASS8")
                    .HasColumnType("BOOLEAN");


                if (m_is802x)
                    entity.Property(e => e.Pass9)
                    .HasColumnName("PASS9").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Pass9).IsRequired()
                    .HasColumnName("PASS9")
                    .HasColumnType("BOOLEAN");

                // The overall result column is OVERALLPAS in both variants and follows the same
                // Y/N-or-BOOLEAN choice.
                if (m_is802x)
                    entity.Property(e => e.OverallPass)
                    .HasColumnName("OVERALLPAS").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.OverallPass).IsRequired()
                    .HasColumnName("OVERALLPAS")
                    .HasColumnType("BOOLEAN");

                // Class is a yes/no field in this mapping too, stored as Y/N text or as a required
                // BOOLEAN depending on the flag.
                if (m_is802x) 
                    entity.Property(e => e.Class)
                    .HasColumnName("CLASS").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Class).IsRequired()
                    .HasColumnName("CLASS")
                    .HasColumnType("BOOLEAN");


                // In flag mode ALGORITHM is not mapped. The else governs only the single statement
                // after the blank line; adding another statement to that branch needs braces, or
                // that statement would run in both variants.
                if (m_is802x) 
                    entity.Ignore(e => e.Algorithm);
                else

                    entity.Property(e => e.Algorithm)
                    .HasColumnName("ALGORITHM")
                    .HasColumnType("CHAR(64)");

                // IsSelected, type and MiddleName exist on the class but have no column, so they
                // are never loaded from or sent to the database.
                entity.Ignore(e => e.IsSelected);

                entity.Ignore(e => e.type);
                entity.Ignore(e => e.MiddleName);
            });

            // Respirators read the table Respirat and are keyless like the rest.
            modelBuilder.Entity<Respirator>(entity =>
            {
                entity.ToTable("Respirat");

                // The composite unique index on manufacturer, model and mask style applies only to
                // a schema EF creates. On an existing file, duplicates are whatever the file
                // already holds.
                entity.HasIndex(e => new { Manufacturer = e.Manufacturer, Model = e.Model, MaskStyle = e.MaskStyle }).IsUnique();

                entity.HasNoKey();

                // IsRequired produces NOT NULL in a created schema, and it makes EF treat
                // reference-type properties as non-nullable in the model.
                entity.Property(e => e.Manufacturer)
                    .IsRequired()
                    .HasColumnName("MANUFACTUR")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Model)
                    .IsRequired()
                    .HasColumnName("MODEL")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.MaskStyle)
                    .IsRequired()
                    .HasColumnName("MASKSTYLE")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Approval)
                    .HasColumnName("APPROVAL")
                    .HasColumnType("CHAR(64)");

                // FFPASSLEV is text in this table, unlike the FLOAT column of the same name in
                // Fittest.
                entity.Property(e => e.FitFactorPassLevel)
                    .IsRequired()
                    .HasColumnName("FFPASSLEV")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Description)
                    .IsRequired()
                    .HasColumnName("DESCRIPT")
                    .HasColumnType("CHAR(64)");

                // DbInfo and Future2 are plain optional text columns.
                entity.Property(e => e.DbInfo)
                    .HasColumnName("DBINFO")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Future2)
                    .HasColumnName("FUTURE2")
                    .HasColumnType("CHAR(64)");



                // Class again switches between Y/N text and a required BOOLEAN on the flag.
                if (m_is802x)
                    entity.Property(e => e.Class)
                    .HasColumnName("CLASS").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Class).IsRequired()
                    .HasColumnName("CLASS")
                    .HasColumnType("BOOLEAN");


                // AutoDescription is mapped as a BOOLEAN column only when the flag is clear. The
                // else again covers just the one statement after the blank line.
                if (m_is802x)
                    entity.Ignore(e => e.AutoDescription);
                else

                    entity.Property(e => e.AutoDescription)
                    .HasColumnName("AUTODESCRIPTION")
                    .HasColumnType("BOOLEAN");


                // These helper properties are excluded from the Respirat mapping.
                entity.Ignore(e => e.IsSelected);
                
                entity.Ignore(e => e.type);
                entity.Ignore(e => e.LocalTempVal);
            });

            // People maps to the table People, with a three-part unique index on first name, last
            // name and ID number, all three required.
            modelBuilder.Entity<People>(entity =>
            {
                entity.ToTable("People");

                entity.HasIndex(e => new { FirstName = e.FirstName, LastName = e.LastName, IdNumber = e.IdNumber }).IsUnique();

                entity.HasNoKey();

                entity.Property(e => e.FirstName)
                    .IsRequired()
                    .HasColumnName("FIRSTNAME")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.LastName)
                    .IsRequired()
                    .HasColumnName("LASTNAME")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.IdNumber)
                    .IsRequired()
                    .HasColumnName("IDNUMBER")
                    .HasColumnType("CHAR(64)");

                // Respirator and MaskSize are FitTest columns but are not stored in the People
                // table, so they are unmapped here.
                entity.Ignore(e => e.Respirator);

                entity.Ignore(e => e.MaskSize);

                entity.Property(e => e.Company)
                    .HasColumnName("COMPANY")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Location)
                    .HasColumnName("LOCATION")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.PeopleNote)
                    .HasColumnName("PEOPNOTE")
                    .HasColumnType("CHAR(64)");

                // This table spells its custom columns in lower case.
                entity.Property(e => e.Custom1Label)
                    .HasColumnName("custom1Label")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Custom1Data)
                    .HasColumnName("custom1Data")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Custom2Label)
                    .HasColumnName("custom2Label")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Custom2Data)
                    .HasColumnName("custom2Data")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Custom3Label)
                    .HasColumnName("custom3Label")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Custom3Data)
                    .HasColumnName("custom3Data")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Custom4Label)
                    .HasColumnName("custom4Label")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Custom4Data)
                    .HasColumnName("custom4Data")
                    .HasColumnType("CHAR(64)");

 

                // Inactive is mapped only when the flag is clear. HasDefaultValueSql("0") writes
                // DEFAULT 0 into a schema EF creates, so rows inserted without the column hold 0.
                // With the flag set, Inactive is ignored and never read.
                if (m_is802x)
                    entity.Ignore(e => e.Inactive);
                else

                    entity.Property(e => e.Inactive)
                    .IsRequired()
                    .HasColumnName("inactive")
                    .HasColumnType("BOOLEAN")
                    .HasDefaultValueSql("0");


                // More unmapped helpers; DueDate and TestDate have no columns in People at all.
                entity.Ignore(e => e.IsSelected);
                
                entity.Ignore(e => e.type);
                entity.Ignore(e => e.MiddleName);
                entity.Ignore(e => e.DueDate);
                entity.Ignore(e => e.TestDate);
                entity.Ignore(e => e.MedicalClearance);
                entity.Ignore(e => e.LocalTempVal);
            });

            // Protocol rows carry twelve exercise slots, each made of an exercise name, a mask
            // sample value and an exclude flag.
            modelBuilder.Entity<Protocol>(entity =>
            {
                entity.ToTable("Protocol");

                // Unique on ProtocolName plus Model; with the flag set, Model is ignored below.
                entity.HasIndex(e => new { ProtocolName = e.ProtocolName, Model = e.Model }).IsUnique();

                entity.HasNoKey();


                entity.Property(e => e.ProtocolName)
                    .HasColumnName("PROTOCOL")
                    .HasColumnType("CHAR(64)");

                // Model is a required column only when the flag is clear; the else covers just the
                // statement after the blank line.
                if (m_is802x)
                    entity.Ignore(e => e.Model);
                else

                    entity.Property(e => e.Model).IsRequired()
                    .HasColumnName("MODEL")
                    .HasColumnType("CHAR(64)");

                // No column type for these three, so their store type comes from the CLR type.
                entity.Property(e => e.AmbientPurge)
                    .HasColumnName("AMBPURGE");

                entity.Property(e => e.AmbientSample)
                    .HasColumnName("AMBSAMPLE");

                entity.Property(e => e.MaskPurge)
                    .HasColumnName("MASKPURGE");

                entity.Property(e => e.Exercise1)
                    .HasColumnName("EXERCISE1")
                    .HasColumnType("CHAR(64)");

                // Mask samples are declared INTEGER here, whereas FitTest leaves them to
                // convention.
                entity.Property(e => e.MaskSample1)
                    .HasColumnName("MASKSAMP1")
                    .HasColumnType("INTEGER");

                // Exclude flags interleave with their exercise and sample columns, but each still
                // follows the Y/N-or-BOOLEAN choice.
                if (m_is802x)
                    entity.Property(e => e.Exclude1)
                    .HasColumnName("EXCLUDE1").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Exclude1).IsRequired()
                    .HasColumnName("EXCLUDE1")
                    .HasColumnType("BOOLEAN");


                entity.Property(e => e.Exercise2)
                    .HasColumnName("EXERCISE2")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.MaskSample2)
                    .HasColumnName("MASKSAMP2")
                    .HasColumnType("INTEGER");

                if (m_is802x)
                    entity.Property(e => e.Exclude2)
                    .HasColumnName("EXCLUDE2").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Exclude2).IsRequired()
                    .HasColumnName("EXCLUDE2")
                    .HasColumnType("BOOLEAN");

                entity.Property(e => e.Exercise3)
                    .HasColumnName("EXERCISE3")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.MaskSample3)
                    .HasColumnName("MASKSAMP3")
                    .HasColumnType("INTEGER");

                if (m_is802x)
                    entity.Property(e => e.Exclude3)
                    .HasColumnName("EXCLUDE3").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Exclude3).IsRequired()
                    .HasColumnName("EXCLUDE3")
                    .HasColumnType("BOOLEAN");

                entity.Property(e => e.Exercise4)
                    .HasColumnName("EXERCISE4")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.MaskSample4)
                    .HasColumnName("MASKSAMP4")
                    .HasColumnType("INTEGER");

                if (m_is802x)
                    entity.Property(e => e.Exclude4)
                    .HasColumnName("EXCLUDE4").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Exclude4).IsRequired()
                    .HasColumnName("EXCLUDE4")
                    .HasColumnType("BOOLEAN");

                entity.Property(e => e.Exercise5)
                    .HasColumnName("EXERCISE5")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.MaskSample5)
                    .HasColumnName("MASKSAMP5")
                    .HasColumnType("INTEGER");

                if (m_is802x)
                    entity.Property(e => e.Exclude5)
                    .HasColumnName("EXCLUDE5").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Exclude5).IsRequired()
                    .HasColumnName("EXCLUDE5")
                    .HasColumnType("BOOLEAN");

                entity.Property(e => e.Exercise6)
                    .HasColumnName("EXERCISE6")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.MaskSample6)
                    .HasColumnName("MASKSAMP6")
                    .HasColumnType("INTEGER");

                if (m_is802x)
                    entity.Property(e => e.Exclude6)
                    .HasColumnName("EXCLUDE6").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Exclude6).IsRequired()
                    .HasColumnName("EXCLUDE6")
                    .HasColumnType("BOOLEAN");

                entity.Property(e => e.Exercise7)
                    .HasColumnName("EXERCISE7")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.MaskSample7)
                    .HasColumnName("MASKSAMP7")
                    .HasColumnType("INTEGER");

                if (m_is802x)
                    entity.Property(e => e.Exclude7)
                    .HasColumnName("EXCLUDE7").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Exclude7).IsRequired()
                    .HasColumnName("EXCLUDE7")
                    .HasColumnType("BOOLEAN");

                entity.Property(e => e.Exercise8)
                    .HasColumnName("EXERCISE8")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.MaskSample8)
                    .HasColumnName("MASKSAMP8")
                    .HasColumnType("INTEGER");

                if (m_is802x)
                    entity.Property(e => e.Exclude8)
                    .HasColumnName("EXCLUDE8").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Exclude8).IsRequired()
                    .HasColumnName("EXCLUDE8")
                    .HasColumnType("BOOLEAN");

                entity.Property(e => e.Exercise9)
                    .HasColumnName("EXERCISE9")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.MaskSample9)
                    .HasColumnName("MASKSAMP9")
                    .HasColumnType("INTEGER");

                if (m_is802x)
                    entity.Property(e => e.Exclude9)
                    .HasColumnName("EXCLUDE9").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Exclude9).IsRequired()
                    .HasColumnName("EXCLUDE9")
                    .HasColumnType("BOOLEAN");

                entity.Property(e => e.Exercise10)
                    .HasColumnName("EXERCISE10")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.MaskSample10)
                    .HasColumnName("MASKSAMP10")
                    .HasColumnType("INTEGER");

                if (m_is802x)
                    entity.Property(e => e.Exclude10)
                    .HasColumnName("EXCLUDE10").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Exclude10).IsRequired()
                    .HasColumnName("EXCLUDE10")
                    .HasColumnType("BOOLEAN");

                entity.Property(e => e.Exercise11)
                    .HasColumnName("EXERCISE11")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.MaskSample11)
                    .HasColumnName("MASKSAMP11")
                    .HasColumnType("INTEGER");

                if (m_is802x)
                    entity.Property(e => e.Exclude11)
                    .HasColumnName("EXCLUDE11").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Exclude11).IsRequired()
                    .HasColumnName("EXCLUDE11")
                    .HasColumnType("BOOLEAN");

                entity.Property(e => e.Exercise12)
                    .HasColumnName("EXERCISE12")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.MaskSample12)
                    .HasColumnName("MASKSAMP12")
                    .HasColumnType("INTEGER");

                if (m_is802x)
                    entity.Property(e => e.Exclude12)
                    .HasColumnName("EXCLUDE12").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.Exclude12).IsRequired()
                    .HasColumnName("EXCLUDE12")
                    .HasColumnType("BOOLEAN");

                // INTEGER here, against CHAR(64) for PERIOD in Fittest.
                entity.Property(e => e.Period)
                    .HasColumnName("PERIOD")
                    .HasColumnType("INTEGER");

                // ALGORITHM is mapped without a declared type when the flag is clear.
                if (m_is802x)
                    entity.Ignore(e => e.Algorithm);
                else

                    entity.Property(e => e.Algorithm)
                    .HasColumnName("ALGORITHM");

                // The one yes/no field of Protocol outside the exercise slots, handled the same
                // way as the exclude flags.
                if (m_is802x)
                    entity.Property(e => e.EndOnExFitFactorFail)
                    .HasColumnName("ENDONEXFFFAIL").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.EndOnExFitFactorFail).IsRequired()
                    .HasColumnName("ENDONEXFFFAIL")
                    .HasColumnType("BOOLEAN");


                // ProtocolID exists on the class but has no column, so queries do not fill it.
                entity.Ignore(e => e.type);
                entity.Ignore(e => e.LocalTempVal);
                entity.Ignore(e => e.ProtocolID);
            });

            // Daily rows have no key, only a unique SerialNumber index, like Fittest.
            modelBuilder.Entity<Daily>(entity =>
            {
                entity.ToTable("Daily");

                entity.HasIndex(e => new { SerialNumber = e.SerialNumber }).IsUnique();

                entity.HasNoKey();

                entity.Property(e => e.SerialNumber)
                    .HasColumnName("SERIALNO")
                    .HasColumnType("CHAR(64)");

                // As with FitTest dates, the day is stored as an epoch INTEGER and the Date
                // property is ignored.
                entity.Property(e => e.DateEpoch)
                    .HasColumnName("DATE")
                    .HasColumnType("INTEGER");

                entity.Ignore(e => e.Date);

                // PARTICLE is FLOAT (REAL affinity), while the readings below are DECIMAL, which
                // SQLite gives NUMERIC affinity. The stored form of each still depends on the
                // property's CLR type.
                entity.Property(e => e.Particle)
                    .HasColumnName("PARTICLE")
                    .HasColumnType("FLOAT");

                entity.Property(e => e.Zero)
                    .HasColumnName("ZERO")
                    .HasColumnType("DECIMAL");

                entity.Property(e => e.MaximumFitFactor)
                    .HasColumnName("MAXFF")
                    .HasColumnType("DECIMAL");

                entity.Property(e => e.Ambient)
                    .HasColumnName("AMBIENT")
                    .HasColumnType("DECIMAL");

                entity.Property(e => e.Sample)
                    .HasColumnName("SAMPLE")
                    .HasColumnType("DECIMAL");

                entity.Property(e => e.MinimumFitFactor)
                    .HasColumnName("MINFF")
                    .HasColumnType("DECIMAL");

                // Optional text columns for DbInfo and the two Future slots.
                entity.Property(e => e.DbInfo)
                    .HasColumnName("DBINFO")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Future1)
                    .HasColumnName("FUTURE1")
                    .HasColumnType("CHAR(64)");

                entity.Property(e => e.Future2)
                    .HasColumnName("FUTURE2")
                    .HasColumnType("CHAR(64)");

                // N95Compliant follows the same Y/N-or-BOOLEAN choice as the other yes/no fields.
                if (m_is802x)
                    entity.Property(e => e.N95Compliant)
                    .HasColumnName("N95COMP").HasConversion(StringYNConverter);
                else
                    entity.Property(e => e.N95Compliant).IsRequired()
                    .HasColumnName("N95COMP")
                    .HasColumnType("BOOLEAN");

                // Pass has no column in Daily, so it is not loaded from the table.
                entity.Ignore(e => e.type);
                entity.Ignore(e => e.Pass);
            });
        }

        /// <summary>
        /// Declared after OnModelCreating, but the static initializer runs before the field is
        /// first read. It holds no per-instance state and is shared by every model build. EF Core
        /// passes no database NULL to a value converter, so a NULL column comes back as null and
        /// Trim never sees null. Reading: "Y" and " Y " give true; "N", "", "y" and "Yes" give
        /// false, since the trimmed text must equal "Y" exactly.
        /// </summary>
        static private readonly ValueConverter StringYNConverter = new ValueConverter<bool?, string>(
            v => BoolToString(v),
            v => v.Trim() == "Y");

		/// <summary>
		/// Converts the model value to the text stored in flag mode; the result is one of "Y", "N"
		/// or "".
		/// </summary>
		private static String BoolToString(bool? value)
		{
            // A null has no Y/N form and falls through to the empty string at the end.
            if (value.HasValue)
            {
                // false → "N"; any other value that is present is true and becomes "Y".
                if (!value.Value)
                    return "N";

                return "Y";
            }

            // Empty text read back through the converter gives false, not null.
            return "";
		}
	} 
}
