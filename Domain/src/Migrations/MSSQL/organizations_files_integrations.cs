using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Domain.Migrations.MSSQL
{
    public partial class organizations_files_integrations : Migration
    {

    }
}
