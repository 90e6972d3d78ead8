using Microsoft.EntityFrameworkCore;

namespace SharedLib.Tests;

/// <summary>
/// Builds a legacy SQLite file with the table and columns that a context maps for an entity, and
/// inserts a row into it: given values by column name, the rest left NULL or, where the column is NOT NULL, zero.
/// </summary>
static class LegacyDb
{
    public static void Insert(DbContext context, Type entity, Dictionary<string, object> values)
    {
        var type = context.Model.FindEntityType(entity)!;
        var table = Microsoft.EntityFrameworkCore.Metadata.StoreObjectIdentifier.Table(type.GetTableName()!);
        var columns = type.GetProperties().Select(p => (Name: p.GetColumnName(table)!, p.IsNullable, Type: p.GetColumnType()))
            .Where(c => c.Name != null).DistinctBy(c => c.Name.ToUpperInvariant()).ToList();
        var connection = context.Database.GetDbConnection();
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = $"CREATE TABLE IF NOT EXISTS \"{type.GetTableName()}\" ({string.Join(",", columns.Select(c => $"\"{c.Name}\" {c.Type}"))});" +
            $"INSERT INTO \"{type.GetTableName()}\" ({string.Join(",", columns.Select(c => $"\"{c.Name}\""))}) " +
            $"VALUES ({string.Join(",", columns.Select((c, i) => "$p" + i))})";
        for (int i = 0; i < columns.Count; i++)
        {
            var p = command.CreateParameter();
            p.ParameterName = "$p" + i;
            p.Value = values.TryGetValue(columns[i].Name, out var v) ? v : columns[i].IsNullable ? DBNull.Value : 0;
            command.Parameters.Add(p);
        }
        command.ExecuteNonQuery();
        connection.Close();
    }
}
