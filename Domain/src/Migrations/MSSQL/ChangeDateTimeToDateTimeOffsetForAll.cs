using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Domain.Migrations.MSSQL
{
    [DbContext(typeof(MsSqlDbContext))]
    [Migration("20240123201015_ChangeDateTimeToDateTimeOffsetForAll")]
    public partial class ChangeDateTimeToDateTimeOffsetForAll : Migration
    {
    }
}
