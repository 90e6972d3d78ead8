using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Domain.Migrations.MSSQL
{
    // The SQL Server migrations' bodies are not in the tree; these empty halves let their classes
    // compile. Nothing in the native program migrates MsSqlDbContext.
    public partial class ChangeDateTimeToDateTimeOffsetForAll
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
        }
    }

    public partial class organizations_files_integrations
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
        }
    }
}
