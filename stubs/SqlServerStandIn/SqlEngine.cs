// Part of the SQL Server stand-in: runs T-SQL batches and stored procedures on SQLite.
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

/// <summary>
/// Runs SQL Server batches against SQLite, one file per database. Open adds a StandInProcedure
/// table. Execute strips dbo prefixes and (max) lengths, and keeps the body of a CREATE PROCEDURE
/// there as text. ExecuteProcedure later runs a kept body with the call's parameters. Run collects
/// every result set, taking each column's kind from its first non-null value and an integer's width
/// from the declared type.
/// </summary>
enum ColumnKind { SmallInt, Int, BigInt, Float, Text, Binary }

class ResultSet
{
    public string[] Names;
    public ColumnKind[] Kinds;
    public List<object[]> Rows = new List<object[]>();
}

class SqlEngine
{
    const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
    readonly string folder;

    public SqlEngine(string folder)
    {
        this.folder = folder;
        Directory.CreateDirectory(folder);
    }

    /// <summary>Opens the database's SQLite file; null when it does not exist and create is false.</summary>
    public SqliteConnection Open(string database, bool create)
    {
        string path = Path.Combine(folder, database + ".db");
        if (!create && !File.Exists(path))
            return null;
        var connection = new SqliteConnection("Data Source=" + path);
        connection.Open();
        Run(connection, "CREATE TABLE IF NOT EXISTS StandInProcedure (Name TEXT PRIMARY KEY COLLATE NOCASE, Body TEXT)", new Dictionary<string, object>(), out _);
        return connection;
    }

    /// <summary>Runs one batch. CREATE PROCEDURE keeps the procedure's body for later calls instead.</summary>
    public List<ResultSet> Execute(SqliteConnection database, string sql, Dictionary<string, object> parameters, out int rowsAffected)
    {
        // SQLite takes [bracketed] names as they are; the schema prefix and (MAX) lengths it does not.
        sql = Regex.Replace(sql, @"(\[dbo\]|\bdbo)\.", "", Options);
        sql = Regex.Replace(sql, @"\(\s*max\s*\)", "", Options);
        var procedure = Regex.Match(sql, @"^\s*CREATE\s+PROC(EDURE)?\s+\[?(\w+)\]?.*?\bAS\b(.*)$", Options);
        if (procedure.Success)
        {
            sql = "INSERT OR REPLACE INTO StandInProcedure (Name, Body) VALUES (@Name, @Body)";
            parameters = new Dictionary<string, object> { ["@Name"] = procedure.Groups[2].Value, ["@Body"] = procedure.Groups[3].Value };
        }
        return Run(database, sql, parameters, out rowsAffected);
    }

    /// <summary>Runs a kept procedure's body with the call's parameters bound by name.</summary>
    public List<ResultSet> ExecuteProcedure(SqliteConnection database, string name, Dictionary<string, object> parameters, out int rowsAffected)
    {
        // Unlike SQL Server, any schema prefix is dropped, so procedures are found by bare name
        // only, case-insensitively through the NOCASE key.
        name = Regex.Replace(name, @"^.*\.|[\[\]]", "");
        var body = Run(database, "SELECT Body FROM StandInProcedure WHERE Name = @Name", new Dictionary<string, object> { ["@Name"] = name }, out _);
        if (body.Count == 0 || body[0].Rows.Count == 0)
            throw new InvalidOperationException("Could not find stored procedure '" + name + "'.");
        return Run(database, (string)body[0].Rows[0][0], parameters, out rowsAffected);
    }

    static List<ResultSet> Run(SqliteConnection database, string sql, Dictionary<string, object> parameters, out int rowsAffected)
    {
        using var command = database.CreateCommand();
        command.CommandText = sql;
        foreach (var parameter in parameters)
            command.Parameters.AddWithValue(parameter.Key, parameter.Value);
        var results = new List<ResultSet>();
        using var reader = command.ExecuteReader();
        do
        {
            if (reader.FieldCount == 0)
                continue;
            var result = new ResultSet { Names = new string[reader.FieldCount], Kinds = new ColumnKind[reader.FieldCount] };
            var declared = new string[reader.FieldCount];
            while (reader.Read())
            {
                var row = new object[reader.FieldCount];
                reader.GetValues(row);
                if (result.Rows.Count == 0)
                    for (int i = 0; i < row.Length; i++)
                        declared[i] = reader.GetDataTypeName(i).ToUpperInvariant();
                result.Rows.Add(row);
            }
            for (int i = 0; i < result.Names.Length; i++)
            {
                result.Names[i] = reader.GetName(i);
                result.Kinds[i] = KindOf(declared[i] ?? "", result.Rows.Select(r => r[i]).FirstOrDefault(v => v != DBNull.Value));
            }
            results.Add(result);
        } while (reader.NextResult());
        rowsAffected = Math.Max(0, reader.RecordsAffected);
        return results;
    }

    /// <summary>The SQL Server type of a column: the width of whole numbers from the declared type, else from the values.</summary>
    static ColumnKind KindOf(string declared, object sample)
    {
        if (sample is long)
        {
            if (declared.Contains("SMALLINT") || declared.Contains("TINYINT"))
                return ColumnKind.SmallInt;
            return declared.Contains("INT") && !declared.Contains("BIGINT") && declared != "INTEGER" ? ColumnKind.Int : ColumnKind.BigInt;
        }
        if (sample is double)
            return ColumnKind.Float;
        return sample is byte[] ? ColumnKind.Binary : ColumnKind.Text;
    }
}
