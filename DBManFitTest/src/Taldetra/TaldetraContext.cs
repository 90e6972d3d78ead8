/*
 * Maps nine entity types onto SQLite tables and one view, with explicit table names, column names
 * and SQL column types, using Entity Framework Core. A database file path passed to either
 * constructor becomes a connection string. OnConfiguring applies that string only when the caller
 * has not already configured a provider. OnModelCreating then configures each entity type in turn,
 * and several of them differ from the database by name: a set called MaskRecord holds Respirator
 * rows, and the Class property is stored in a column called n95. Seven of the types are keyless.
 * CustomFieldRecord and ExerciseRecord configure an Id that the application supplies itself.
 */
using Microsoft.EntityFrameworkCore;
using DBManFitTest;
using Newtonsoft.Json;

namespace Taldetra;

public class TaldetraContext : DbContext
{
	/// <summary>
	/// Holds the full connection string rather than the bare path. Both constructors build it, and
	/// OnConfiguring is its only reader.
	/// </summary>
	private readonly string m_Path;

	/// <summary>
	/// Used when no options object is passed. For a path of fit.db, the field becomes "Data
	/// Source=fit.db;", and OnConfiguring then selects SQLite with exactly that string.
	/// </summary>
	public TaldetraContext(string path)
	{
		m_Path = "Data Source=" + path + ";";
	}

	/// <summary>
	/// Hands the options to the base context and also builds the path string. If those options
	/// already choose a provider, IsConfigured is true and the path string is never applied.
	/// </summary>
	public TaldetraContext(string path, DbContextOptions<TaldetraContext> options)
		: base(options)
	{
		m_Path = "Data Source=" + path + ";";
	}

	public virtual DbSet<CustomFieldRecord> CustomFieldRecord { get; set; }
	public virtual DbSet<Daily> DailyCheckRecord { get; set; }
	public virtual DbSet<DbInfo> DbInfo { get; set; }
	public virtual DbSet<DueDateRecord> DueDateRecord { get; set; }
	public virtual DbSet<ExerciseRecord> ExerciseRecord { get; set; }
	public virtual DbSet<FitTest> FitTestRecord { get; set; }
	public virtual DbSet<Respirator> MaskRecord { get; set; }
	public virtual DbSet<People> PeopleRecord { get; set; }
	public virtual DbSet<Protocol> ProtocolRecord { get; set; }

	/// <summary>
	/// EF Core calls this when the context is first used. Without the IsConfigured check, a
	/// provider configured through the options constructor would be overridden by the path-based
	/// SQLite setup.
	/// </summary>
	protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
	{
		if (!optionsBuilder.IsConfigured)
		{
			optionsBuilder.UseSqlite(m_Path);
		}
	}

	/// <summary>
	/// EF Core builds this model once per context type and reuses it for later instances, so this
	/// mapping cannot vary with the path given to a constructor.
	/// </summary>
	protected override void OnModelCreating(ModelBuilder modelBuilder)
	{
		// The table name is set in its own Entity call. EF Core returns the same builder for the
		// type each time, so this call and the next block add up to one mapping.
		modelBuilder.Entity<CustomFieldRecord>(entity =>
		entity.ToTable("customFieldRecord"));
		modelBuilder.Entity<CustomFieldRecord>(entity => {
			// ValueGeneratedNever makes EF send whatever Id the code has set, with no database
			// numbering, so each new record needs a distinct Id before it is saved.
			entity.Property(e => e.Id)
			.ValueGeneratedNever()
			.HasColumnName("id");
			// HasDefaultValueSql writes a database default into the column definition. These
			// BOOLEAN columns store 0 for false and 1 for true, so "0" here means false and "1" on
			// Enabled means true.
			entity.Property(e => e.Active)
			.IsRequired()
			.HasDefaultValueSql("0")
			.HasColumnType("BOOLEAN")
			.HasColumnName("active");
			entity.Property(e => e.Combo)
			.IsRequired()
			.HasDefaultValueSql("0")
			.HasColumnType("BOOLEAN")
			.HasColumnName("combo");
			entity.Property(e => e.Enabled)
			.IsRequired()
			.HasDefaultValueSql("1")
			.HasColumnType("BOOLEAN")
			.HasColumnName("enabled");
			// A CHAR length is only the declared SQL type. SQLite gives such columns text affinity
			// and neither truncates nor rejects longer strings.
			entity.Property(e => e.LabelName)
			.IsRequired()
			.HasColumnName("labelName")
			.HasColumnType("CHAR(10)");
			// Option slots are numbered from 0 to 9, and each one follows the same pattern with
			// its own column. An eleventh slot would need both a new property and a matching
			// mapping here.
			entity.Property(e => e.Option0)
			.HasColumnType("CHAR(25)")
			.HasColumnName("option0");
			entity.Property(e => e.Option1)
			.HasColumnType("CHAR(25)")
			.HasColumnName("option1");
			entity.Property(e => e.Option2)
			.HasColumnType("CHAR(25)")
			.HasColumnName("option2");
			entity.Property(e => e.Option3)
			.HasColumnType("CHAR(25)")
			.HasColumnName("option3");
			entity.Property(e => e.Option4)
			.HasColumnType("CHAR(25)")
			.HasColumnName("option4");
			entity.Property(e => e.Option5)
			.HasColumnType("CHAR(25)")
			.HasColumnName("option5");
			entity.Property(e => e.Option6)
			.HasColumnType("CHAR(25)")
			.HasColumnName("option6");
			entity.Property(e => e.Option7)
			.HasColumnType("CHAR(25)")
			.HasColumnName("option7");
			entity.Property(e => e.Option8)
			.HasColumnType("CHAR(25)")
			.HasColumnName("option8");
			entity.Property(e => e.Option9)
			.HasColumnType("CHAR(25)")
			.HasColumnName("option9");
			entity.Property(e => e.Required)
			.IsRequired()
			.HasDefaultValueSql("0")
			.HasColumnType("BOOLEAN")
			.HasColumnName("required");
		});
		// Daily rows live in dailyCheckRecord and are reached through the DailyCheckRecord set, so
		// the set name, the class name and the table name all differ.
		modelBuilder.Entity<Daily>(entity =>
		{
			entity.ToTable("dailyCheckRecord");
			// The unique index on serial number plus date is model metadata. It reaches the
			// database only when the schema is created from this model. In that case it rejects a
			// second row with the same serial number and the same DATETIME value.
			entity.HasIndex(e => new { e.SerialNumber, e.Date })
			.IsUnique(true);
			// HasNoKey makes the type keyless. EF Core can query these rows but does not track
			// them, so SaveChanges does not insert, update or delete them through this set.
			entity.HasNoKey();
			entity.Property(e => e.Date)
			.IsRequired()
			.HasColumnType("DATETIME")
			.HasColumnName("date");
			entity.Property(e => e.MaximumFitFactor)
			.HasColumnName("maxFf");
			entity.Property(e => e.N95Compliant)
			.IsRequired()
			.HasColumnType("BOOLEAN")
			.HasColumnName("n95");
			entity.Property(e => e.Particle)
			.HasColumnName("particle");
			entity.Property(e => e.SerialNumber)
			.IsRequired()
			.HasColumnType("CHAR(64)")
			.HasColumnName("serialNumber");
			entity.Property(e => e.Zero)
			.HasColumnName("zero");
			entity.Property(e => e.Particle)
			.IsRequired()
			.HasColumnType("INTEGER")
			.HasColumnName("particle");
			// Ignore takes member names as strings, so each name must match a member of the class
			// exactly. If a member is renamed, EF Core stops ignoring it and maps it by convention
			// to a column of the new name.
			entity.Ignore("type");
			entity.Ignore("DbInfo");
			entity.Ignore("Future1");
			entity.Ignore("Future2");
			entity.Ignore("MinimumFitFactor");
			entity.Ignore("Pass");
			entity.Ignore("Ambient");
			entity.Ignore("Sample");
		});
		// Keyless, with a single mapped column, dbVersion; every other member of the type is left
		// to EF Core's conventions.
		modelBuilder.Entity<DbInfo>(entity =>
		{
			entity.HasNoKey();
			entity.ToTable("dbInfo");
			entity.Property(e => e.DbVersion)
			.HasColumnName("dbVersion");
		});
		// ToView points the type at a database view named dueDateRecord. EF Core does not create a
		// view from this mapping, and because the type is keyless its rows can only be read.
		modelBuilder.Entity<DueDateRecord>(entity =>
		{
			entity.HasNoKey();
			entity.ToView("dueDateRecord");
			entity.Property(e => e.Company)
			.HasColumnType("CHAR(64)").HasColumnName("company");
			entity.Property(e => e.DueDate).HasColumnName("dueDate");
			entity.Property(e => e.FirstName)
			.HasColumnType("CHAR(64)").HasColumnName("firstName");
			entity.Property(e => e.IdNumber)
			.HasColumnType("CHAR(64)").HasColumnName("idNumber");
			entity.Property(e => e.Inactive)
			.HasColumnType("BOOLEAN").HasColumnName("inactive");
			entity.Property(e => e.LastName)
			.HasColumnType("CHAR(64)").HasColumnName("lastName");
			entity.Property(e => e.MaskDescription)
			.HasColumnType("CHAR(64)").HasColumnName("maskDescription");
		});
		// Exercise rows are kept in exerciseRecord, one row per exercise, with a position column
		// called number and a protocolId column that links each row to its protocol.
		modelBuilder.Entity<ExerciseRecord>(entity =>
		{
			entity.ToTable("exerciseRecord");
			entity.Property(e => e.Id)
			.ValueGeneratedNever()
			.HasColumnName("id");
			entity.Property(e => e.Exclude)
			.IsRequired()
			.HasColumnType("BOOLEAN")
			.HasColumnName("exclude");
			entity.Property(e => e.Exercise)
			.IsRequired()
			.HasColumnName("exercise")
			.HasColumnType("CHAR(64)");
			entity.Property(e => e.MaskSample)
			.HasColumnName("maskSample");
			entity.Property(e => e.Number)
			.HasColumnName("number");
			entity.Property(e => e.ProtocolId)
			.HasColumnName("protocolId");
			// Each exercise row refers to one Protocol through ProtocolId and appears in that
			// protocol's ExerciseRecord collection. Cascade tells EF to remove the dependent
			// exercise rows when their protocol is deleted.
			entity.HasOne(d => d.Protocol)
			.WithMany(p => p.ExerciseRecord)
			.HasForeignKey(d => d.ProtocolId)
			.OnDelete(DeleteBehavior.Cascade);
		});
		// A fit test row flattens up to twelve exercises into columns. For each n from 1 to 12
		// there is exerciseN, excludeN, fitFactorN, maskSampleN and passN, alongside overall,
		// purge and ambient values.
		modelBuilder.Entity<FitTest>(entity =>
		{
			entity.ToTable("fitTestRecord");
			// The unique index here covers serialNumber alone, unlike Daily, which pairs serial
			// number with date.
			entity.HasIndex(
			e => new
			{
				e.SerialNumber
			})
			.IsUnique(true);
			entity.HasNoKey();
			entity.Property(e => e.Algorithm)
			.HasColumnName("algorithm");
			entity.Property(e => e.AmbientPurge)
			.HasColumnName("ambientPurge");
			entity.Property(e => e.AmbientSample)
			.HasColumnName("ambientSample");
			entity.Property(e => e.Approval)
			.HasColumnType("CHAR(64)")
			.HasColumnName("approval");
			entity.Property(e => e.AverageAmbient)
			.HasColumnName("avgAmbient");
			entity.Property(e => e.Company)
			.HasColumnType("CHAR(64)")
			.HasColumnName("company");
			// Class is stored in a column named n95, declared BOOLEAN. Daily.N95Compliant and
			// Respirator.Class use the same column name in their own tables.
			entity.Property(e => e.Class)
			.IsRequired()
			.HasColumnType("BOOLEAN")
			.HasColumnName("n95");
			// Custom fields come as four label and data pairs, so each row carries the label text
			// next to its value. People maps the same eight column names.
			entity.Property(e => e.Custom1Data)
			.HasColumnType("CHAR(64)")
			.HasColumnName("custom1Data");
			entity.Property(e => e.Custom1Label)
			.HasColumnType("CHAR(64)")
			.HasColumnName("custom1Label");
			entity.Property(e => e.Custom2Data)
			.HasColumnType("CHAR(64)")
			.HasColumnName("custom2Data");
			entity.Property(e => e.Custom2Label)
			.HasColumnType("CHAR(64)")
			.HasColumnName("custom2Label");
			entity.Property(e => e.Custom3Data)
			.HasColumnType("CHAR(64)")
			.HasColumnName("custom3Data");
			entity.Property(e => e.Custom3Label)
			.HasColumnType("CHAR(64)")
			.HasColumnName("custom3Label");
			entity.Property(e => e.Custom4Data)
			.HasColumnType("CHAR(64)")
			.HasColumnName("custom4Data");
			entity.Property(e => e.Custom4Label)
			.HasColumnType("CHAR(64)")
			.HasColumnName("custom4Label");
			entity.Property(e => e.Description)
			.HasColumnType("CHAR(255)")
			.HasColumnName("description");
			entity.Property(e => e.DueDate)
			.HasColumnType("DATE")
			.HasColumnName("dueDate");
			entity.Property(e => e.Exclude1)
			.HasColumnType("BOOLEAN")
			.HasColumnName("exclude1");
			entity.Property(e => e.Exclude10)
			.HasColumnType("BOOLEAN")
			.HasColumnName("exclude10");
			entity.Property(e => e.Exclude11)
			.HasColumnType("BOOLEAN")
			.HasColumnName("exclude11");
			entity.Property(e => e.Exclude12)
			.HasColumnType("BOOLEAN")
			.HasColumnName("exclude12");
			entity.Property(e => e.Exclude2)
			.HasColumnType("BOOLEAN")
			.HasColumnName("exclude2");
			entity.Property(e => e.Exclude3)
			.HasColumnType("BOOLEAN")
			.HasColumnName("exclude3");
			entity.Property(e => e.Exclude4)
			.HasColumnType("BOOLEAN")
			.HasColumnName("exclude4");
			entity.Property(e => e.Exclude5)
			.HasColumnType("BOOLEAN")
			.HasColumnName("exclude5");
			entity.Property(e => e.Exclude6)
			.HasColumnType("BOOLEAN")
			.HasColumnName("exclude6");
			entity.Property(e => e.Exclude7)
			.HasColumnType("BOOLEAN")
			.HasColumnName("exclude7");
			entity.Property(e => e.Exclude8)
			.HasColumnType("BOOLEAN")
			.HasColumnName("exclude8");
			entity.Property(e => e.Exclude9)
			.HasColumnType("BOOLEAN")
			.HasColumnName("exclude9");
			entity.Property(e => e.Exercise1)
			.HasColumnType("CHAR(64)")
			.HasColumnName("exercise1");
			entity.Property(e => e.Exercise10)
			.HasColumnType("CHAR(64)")
			.HasColumnName("exercise10");
			entity.Property(e => e.Exercise11)
			.HasColumnType("CHAR(64)")
			.HasColumnName("exercise11");
			entity.Property(e => e.Exercise12)
			.HasColumnType("CHAR(64)")
			.HasColumnName("exercise12");
			entity.Property(e => e.Exercise2)
			.HasColumnType("CHAR(64)")
			.HasColumnName("exercise2");
			entity.Property(e => e.Exercise3)
			.HasColumnType("CHAR(64)")
			.HasColumnName("exercise3");
			entity.Property(e => e.Exercise4)
			.HasColumnType("CHAR(64)")
			.HasColumnName("exercise4");
			entity.Property(e => e.Exercise5)
			.HasColumnType("CHAR(64)")
			.HasColumnName("exercise5");
			entity.Property(e => e.Exercise6)
			.HasColumnType("CHAR(64)")
			.HasColumnName("exercise6");
			entity.Property(e => e.Exercise7)
			.HasColumnType("CHAR(64)")
			.HasColumnName("exercise7");
			entity.Property(e => e.Exercise8)
			.HasColumnType("CHAR(64)")
			.HasColumnName("exercise8");
			entity.Property(e => e.Exercise9)
			.HasColumnType("CHAR(64)")
			.HasColumnName("exercise9");
			// Declared FLOAT here. Respirator maps its own FitFactorPassLevel to the same column
			// name, ffPassLevel, without giving a type.
			entity.Property(e => e.FitFactorPassLevel)
			.HasColumnType("FLOAT")
			.HasColumnName("ffPassLevel");
			entity.Property(e => e.FirstName)
			.HasColumnType("CHAR(64)")
			.HasColumnName("firstName");
			// FitFactor, MaskSample, purge and ambient columns set no HasColumnType, so EF Core
			// chooses their SQL types from the property types.
			entity.Property(e => e.FitFactor1)
			.HasColumnName("fitFactor1");
			entity.Property(e => e.FitFactor10)
			.HasColumnName("fitFactor10");
			entity.Property(e => e.FitFactor11)
			.HasColumnName("fitFactor11");
			entity.Property(e => e.FitFactor12)
			.HasColumnName("fitFactor12");
			entity.Property(e => e.FitFactor2)
			.HasColumnName("fitFactor2");
			entity.Property(e => e.FitFactor3)
			.HasColumnName("fitFactor3");
			entity.Property(e => e.FitFactor4)
			.HasColumnName("fitFactor4");
			entity.Property(e => e.FitFactor5)
			.HasColumnName("fitFactor5");
			entity.Property(e => e.FitFactor6)
			.HasColumnName("fitFactor6");
			entity.Property(e => e.FitFactor7)
			.HasColumnName("fitFactor7");
			entity.Property(e => e.FitFactor8)
			.HasColumnName("fitFactor8");
			entity.Property(e => e.FitFactor9)
			.HasColumnName("fitFactor9");
			entity.Property(e => e.IdNumber)
			.HasColumnType("CHAR(64)")
			.HasColumnName("idNumber");
			entity.Property(e => e.LastName)
			.HasColumnType("CHAR(64)")
			.HasColumnName("lastName");
			entity.Property(e => e.Location)
			.HasColumnType("CHAR(64)")
			.HasColumnName("location");
			entity.Property(e => e.Description)
			.HasColumnType("CHAR(64)")
			.HasColumnName("description");
			// Manufacturer and Model are stored under maskManufacturer and maskModel, the same
			// column names maskRecord uses, so mask details are copied into each fit test row.
			entity.Property(e => e.Manufacturer)
			.HasColumnType("CHAR(64)")
			.HasColumnName("maskManufacturer");
			entity.Property(e => e.Model)
			.HasColumnType("CHAR(64)")
			.HasColumnName("maskModel");
			entity.Property(e => e.MaskPurge)
			.HasColumnName("maskPurge");
			entity.Property(e => e.MaskSample1)
			.HasColumnName("maskSample1");
			entity.Property(e => e.MaskSample10)
			.HasColumnName("maskSample10");
			entity.Property(e => e.MaskSample11)
			.HasColumnName("maskSample11");
			entity.Property(e => e.MaskSample12)
			.HasColumnName("maskSample12");
			entity.Property(e => e.MaskSample2)
			.HasColumnName("maskSample2");
			entity.Property(e => e.MaskSample3)
			.HasColumnName("maskSample3");
			entity.Property(e => e.MaskSample4)
			.HasColumnName("maskSample4");
			entity.Property(e => e.MaskSample5)
			.HasColumnName("maskSample5");
			entity.Property(e => e.MaskSample6)
			.HasColumnName("maskSample6");
			entity.Property(e => e.MaskSample7)
			.HasColumnName("maskSample7");
			entity.Property(e => e.MaskSample8)
			.HasColumnName("maskSample8");
			entity.Property(e => e.MaskSample9)
			.HasColumnName("maskSample9");
			entity.Property(e => e.MaskSize)
			.HasColumnType("CHAR(64)")
			.HasColumnName("maskSize");
			entity.Property(e => e.MaskStyle)
			.HasColumnType("CHAR(64)")
			.HasColumnName("maskStyle");
			// Marked optional explicitly and stored in the note column, the same column name that
			// peopleRecord uses for PeopleNote.
			entity.Property(e => e.PeopleNote)
			.HasColumnType("CHAR(64)")
			.IsRequired(false)
			.HasColumnName("note");
			entity.Property(e => e.Operator)
			.HasColumnType("CHAR(64)")
			.HasColumnName("operator");
			entity.Property(e => e.OverallFitFactor)
			.HasColumnName("overallFf");
			entity.Property(e => e.OverallPass)
			.HasColumnName("overallPass");
			entity.Property(e => e.Pass1)
			.HasColumnType("BOOLEAN")
			.HasColumnName("pass1");
			entity.Property(e => e.Pass10)
			.HasColumnType("BOOLEAN")
			.HasColumnName("pass10");
			entity.Property(e => e.Pass11)
			.HasColumnType("BOOLEAN")
			.HasColumnName("pass11");
			entity.Property(e => e.Pass12)
			.HasColumnType("BOOLEAN")
			.HasColumnName("pass12");
			entity.Property(e => e.Pass2)
			.HasColumnType("BOOLEAN")
			.HasColumnName("pass2");
			entity.Property(e => e.Pass3)
			.HasColumnType("BOOLEAN")
			.HasColumnName("pass3");
			entity.Property(e => e.Pass4)
			.HasColumnType("BOOLEAN")
			.HasColumnName("pass4");
			entity.Property(e => e.Pass5)
			.HasColumnType("BOOLEAN")
			.HasColumnName("pass5");
			entity.Property(e => e.Pass6)
			.HasColumnType("BOOLEAN")
			.HasColumnName("pass6");
			entity.Property(e => e.Pass7)
			.HasColumnType("BOOLEAN")
			.HasColumnName("pass7");
			entity.Property(e => e.Pass8)
			.HasColumnType("BOOLEAN")
			.HasColumnName("pass8");
			entity.Property(e => e.Pass9)
			.HasColumnType("BOOLEAN")
			.HasColumnName("pass9");
			entity.Property(e => e.Period)
			.HasColumnType("CHAR(64)")
			.HasColumnName("period");
			entity.Property(e => e.ProtocolModel)
			.HasColumnType("CHAR(64)")
			.HasColumnName("protocolModel");
			entity.Property(e => e.ProtocolName)
			.HasColumnType("CHAR(64)")
			.HasColumnName("protocolName");
			entity.Property(e => e.SerialNumber)
			.HasColumnType("CHAR(64)")
			.HasColumnName("serialNumber");
			entity.Property(e => e.TestDate)
			.HasColumnType("DATETIME")
			.HasColumnName("testDate");
			// The ignored members exist on the class but get no column. Among them are two
			// epoch-named members that sit beside the mapped TestDate and DueDate columns.
			entity.Ignore("IsSelected");
			entity.Ignore("type");
			entity.Ignore("MiddleName");
			entity.Ignore("TestTime");
			entity.Ignore("DueDateEpoch");
			entity.Ignore("TestDateEpoch");
		});
		// Respirator rows live in maskRecord and are reached through the MaskRecord set. The
		// unique index allows one row per combination of manufacturer, model and style.
		modelBuilder.Entity<Respirator>(entity =>
		{
			entity.ToTable("maskRecord");
			entity.HasIndex(
			e => new
			{
				e.Manufacturer,
				e.Model,
				e.MaskStyle
			})
			.IsUnique(true);
			entity.HasNoKey();
			entity.Property(e => e.Approval)
			.IsRequired()
			.HasColumnName("approval")
			.HasColumnType("CHAR(64)");
			entity.Property(e => e.AutoDescription)
			.IsRequired()
			.HasColumnType("BOOLEAN")
			.HasColumnName("autoDescription");
			entity.Property(e => e.Class)
			.IsRequired()
			.HasColumnType("BOOLEAN")
			.HasColumnName("n95");
			// Unlike the required text and boolean columns around it, ffPassLevel has no
			// IsRequired or HasColumnType call.
			entity.Property(e => e.FitFactorPassLevel)
			.HasColumnName("ffPassLevel");
			entity.Property(e => e.Description)
			.IsRequired()
			.HasColumnType("CHAR(64)")
			.HasColumnName("maskDescription");
			entity.Property(e => e.Manufacturer)
			.IsRequired()
			.HasColumnType("CHAR(64)")
			.HasColumnName("maskManufacturer");
			entity.Property(e => e.Model)
			.IsRequired()
			.HasColumnType("CHAR(64)")
			.HasColumnName("maskModel");
			entity.Property(e => e.MaskStyle)
			.IsRequired()
			.HasColumnType("CHAR(64)")
			.HasColumnName("maskStyle");
			entity.Ignore("IsSelected");
			entity.Ignore("type");
			entity.Ignore("LocalTempVal");
			entity.Ignore("Future2");
			entity.Ignore("DbInfo");
		});
		// The unique index spans first name, last name and id number, so two people may share a
		// name as long as their id numbers differ.
		modelBuilder.Entity<People>(entity => {
			entity.ToTable("peopleRecord");
			entity.HasIndex(
			e => new
			{
				e.FirstName,
				e.LastName,
				e.IdNumber
			})
			.IsUnique(true);
			entity.HasNoKey();
			entity.Property(e => e.Company)
			.HasColumnType("CHAR(64)")
			.HasColumnName("company");
			entity.Property(e => e.Custom1Data)
			.HasColumnType("CHAR(64)")
			.HasColumnName("custom1Data");
			entity.Property(e => e.Custom1Label)
			.HasColumnType("CHAR(64)")
			.HasColumnName("custom1Label");
			entity.Property(e => e.Custom2Data)
			.HasColumnType("CHAR(64)")
			.HasColumnName("custom2Data");
			entity.Property(e => e.Custom2Label)
			.HasColumnType("CHAR(64)")
			.HasColumnName("custom2Label");
			entity.Property(e => e.Custom3Data)
			.HasColumnType("CHAR(64)")
			.HasColumnName("custom3Data");
			entity.Property(e => e.Custom3Label)
			.HasColumnType("CHAR(64)")
			.HasColumnName("custom3Label");
			entity.Property(e => e.Custom4Data)
			.HasColumnType("CHAR(64)")
			.HasColumnName("custom4Data");
			entity.Property(e => e.Custom4Label)
			.HasColumnType("CHAR(64)")
			.HasColumnName("custom4Label");
			entity.Property(e => e.FirstName)
			.IsRequired()
			.HasColumnType("CHAR(64)")
			.HasColumnName("firstName");
			entity.Property(e => e.IdNumber)
			.IsRequired()
			.HasColumnType("CHAR(64)")
			.HasColumnName("idNumber");
			// The database default of 0 marks a newly added person as active when no value reaches
			// the column.
			entity.Property(e => e.Inactive)
			.IsRequired()
			.HasDefaultValueSql("0")
			.HasColumnType("BOOLEAN")
			.HasColumnName("inactive");
			entity.Property(e => e.LastName)
			.IsRequired()
			.HasColumnType("CHAR(64)")
			.HasColumnName("lastName");
			entity.Property(e => e.Location)
			.HasColumnType("CHAR(64)")
			.HasColumnName("location");
			entity.Property(e => e.PeopleNote)
			.HasColumnType("CHAR(64)")
			.HasColumnName("note");
			// DueDate, TestDate, Respirator and MaskSize are not columns of peopleRecord. The
			// dueDateRecord view exposes dueDate and maskDescription next to firstName, lastName
			// and idNumber.
			entity.Ignore("IsSelected");
			entity.Ignore("type");
			entity.Ignore("Respirator");
			entity.Ignore("MaskSize");
			entity.Ignore("MiddleName");
			entity.Ignore("DueDate");
			entity.Ignore("TestDate");
			entity.Ignore("MedicalClearance");
			entity.Ignore("LocalTempVal");
		});
		// The unique index allows one protocol per name and model pair. ProtocolID is stored in
		// the id column.
		modelBuilder.Entity<Protocol>(entity => {
			entity.ToTable("protocolRecord");
			entity.HasIndex(
			e => new
			{
				e.ProtocolName,
				e.Model
			})
			.IsUnique(true);
			entity.HasNoKey();
			entity.Property(e => e.Algorithm)
			.HasColumnName("algorithm");
			entity.Property(e => e.AmbientPurge)
			.HasColumnName("ambientPurge");
			entity.Property(e => e.AmbientSample)
			.HasColumnName("ambientSample");
			// EndOnExFitFactorFail is stored under the shorter column name endOnFail, as a
			// required BOOLEAN.
			entity.Property(e => e.EndOnExFitFactorFail)
			.IsRequired()
			.HasColumnType("BOOLEAN")
			.HasColumnName("endOnFail");
			entity.Property(e => e.MaskPurge)
			.HasColumnName("maskPurge");
			entity.Property(e => e.ProtocolID)
			.HasColumnName("id");
			entity.Property(e => e.Period)
			.IsRequired()
			.HasColumnType("CHAR(64)")
			.HasColumnName("period");
			entity.Property(e => e.Model)
			.IsRequired()
			.HasColumnName("protocolModel")
			.HasColumnType("CHAR(64)");
			entity.Property(e => e.ProtocolName)
			.IsRequired()
			.HasColumnName("protocolName")
			.HasColumnType("CHAR(64)");
			// The twelve exercise, mask sample and exclude slots are not stored in protocolRecord.
			// exerciseRecord holds those same fields as rows, each with a number and a protocolId.
			entity.Ignore("type");
			entity.Ignore("LocalTempVal");
			entity.Ignore("Exercise1");
			entity.Ignore("MaskSample1");
			entity.Ignore("Exclude1");
			entity.Ignore("Exercise2");
			entity.Ignore("MaskSample2");
			entity.Ignore("Exclude2");
			entity.Ignore("Exercise3");
			entity.Ignore("MaskSample3");
			entity.Ignore("Exclude3");
			entity.Ignore("Exercise4");
			entity.Ignore("MaskSample4");
			entity.Ignore("Exclude4");
			entity.Ignore("Exercise5");
			entity.Ignore("MaskSample5");
			entity.Ignore("Exclude5");
			entity.Ignore("Exercise6");
			entity.Ignore("MaskSample6");
			entity.Ignore("Exclude6");
			entity.Ignore("Exercise7");
			entity.Ignore("MaskSample7");
			entity.Ignore("Exclude7");
			entity.Ignore("Exercise8");
			entity.Ignore("MaskSample8");
			entity.Ignore("Exclude8");
			entity.Ignore("Exercise9");
			entity.Ignore("MaskSample9");
			entity.Ignore("Exclude9");
			entity.Ignore("Exercise10");
			entity.Ignore("MaskSample10");
			entity.Ignore("Exclude10");
			entity.Ignore("Exercise11");
			entity.Ignore("MaskSample11");
			entity.Ignore("Exclude11");
			entity.Ignore("Exercise12");
			entity.Ignore("MaskSample12");
			entity.Ignore("Exclude12");
		});
	}
}
