using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Domain.Migrations.SQLite
{
    /// <inheritdoc />
    public partial class sqlite_bringup : Migration
    {
    }
}
