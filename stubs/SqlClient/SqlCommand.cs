// Replaces SQL Server's System.Data.SqlClient here, handing on to MySqlConnector/MariaDB.
using System.Collections.Concurrent;
using System.Data.Common;
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace System.Data.SqlClient;

/// <summary>
/// Runs a procedure as <c>CALL name(...)</c> with the arguments the procedure declares (matched by name, NULL when the
/// caller leaves one out; OUT/INOUT through @_oN session variables, read back after the call), or a text query with
/// <c>[dbo].</c> prefixes dropped and <c>[x]</c> quoting turned into backticks. A text that is only a name is a procedure.
/// </summary>
public sealed class SqlCommand : IDisposable
{
    private static readonly ConcurrentDictionary<string, (string Name, bool Out)[]> Declared = new();
    private static readonly Regex TextParts = new(@"('(?:[^']|'')*')|\[dbo\]\s*\.|\bdbo\.|\[([^\]]+)\]", RegexOptions.IgnoreCase);
    private static readonly Regex OnlyName = new(@"^\s*(?:\[?dbo\]?\s*\.\s*)?\[?\s*\w+\s*\]?\s*$", RegexOptions.IgnoreCase);

    public SqlCommand(string cmdText) => CommandText = cmdText;

    public SqlCommand(string cmdText, SqlConnection connection) : this(cmdText) => Connection = connection;

    public string CommandText { get; set; } = "";

    public CommandType CommandType { get; set; } = CommandType.Text;

    public SqlConnection? Connection { get; set; }

    /// <summary>Kept for the callers; every command runs in its connection's open transaction.</summary>
    public SqlTransaction? Transaction { get; set; }

    public SqlParameterCollection Parameters { get; } = new();

    public Task<int> ExecuteNonQueryAsync() => Run(true, (command, _) => command.ExecuteNonQueryAsync());

    public Task<object?> ExecuteScalarAsync() => Run(true, (command, _) => command.ExecuteScalarAsync());

    public void Dispose() { }

    internal static bool SameName(string a, string b) => string.Equals(a.TrimStart('@'), b.TrimStart('@'), StringComparison.OrdinalIgnoreCase);

    /// <summary>"[dbo].[name] " -> "name".</summary>
    internal static string BareName(string name)
    {
        name = Regex.Replace(name, @"[\[\]\s]", "");
        return name[(name.LastIndexOf('.') + 1)..];
    }

    internal Task<T> Read<T>(bool async, Func<DbDataReader, T> consume) => Run(async, async (command, a) =>
    {
        using DbDataReader reader = a ? await command.ExecuteReaderAsync() : command.ExecuteReader();
        return consume(reader);
    });

    private Task<T> Run<T>(bool async, Func<MySqlCommand, bool, Task<T>> execute) => SqlException.GuardAsync(async () =>
    {
        SqlConnection connection = Connection ?? throw new InvalidOperationException("SqlCommand has no Connection.");
        using MySqlCommand command = new() { Connection = connection.Inner };
        List<(SqlParameter Parameter, string Variable)> outputs = [];
        if (CommandType == CommandType.StoredProcedure || OnlyName.IsMatch(CommandText))
        {
            string name = BareName(CommandText);
            List<string> args = [], sets = [];
            // Only the procedure's declared parameters are sent, so a caller's parameter the
            // procedure lacks is dropped silently. SQL Server instead fails the call, reporting it
            // is not a parameter for the procedure.
            foreach ((string declared, bool isOut) in await Procedure(connection, name, async))
            {
                SqlParameter? parameter = Parameters.Find(p => SameName(p.ParameterName, declared));
                if (!isOut)
                {
                    // A declared input the caller did not add is passed as NULL. SQL Server
                    // instead rejects a call that leaves out a parameter with no default.
                    args.Add(parameter == null ? "NULL" : Bind(command, parameter.Value));
                    continue;
                }
                string variable = "@_o" + (args.Count + 1);
                args.Add(variable);
                if (parameter == null)
                    continue;
                sets.Add(variable + " = " + Bind(command, parameter.Value));
                if (parameter.Direction != ParameterDirection.Input)
                    outputs.Add((parameter, variable));
            }
            command.CommandText = (sets.Count > 0 ? "SET " + string.Join(", ", sets) + "; " : "") + $"CALL `{name}`({string.Join(", ", args)})";
        }
        else
        {
            command.CommandText = TextParts.Replace(CommandText, m => m.Groups[1].Success ? m.Value : m.Groups[2].Success ? $"`{m.Groups[2].Value}`" : "");
            foreach (SqlParameter parameter in Parameters)
                command.Parameters.AddWithValue(parameter.ParameterName, ToServer(parameter.Value));
        }
        T result = await execute(command, async);
        if (outputs.Count > 0)
        {
            command.Parameters.Clear();
            command.CommandText = "SELECT " + string.Join(", ", outputs.Select(o => o.Variable));
            using DbDataReader reader = async ? await command.ExecuteReaderAsync() : command.ExecuteReader();
            reader.Read();
            for (int i = 0; i < outputs.Count; i++)
                outputs[i].Parameter.Value = FromServer(reader.GetValue(i), outputs[i].Parameter.Type);
        }
        return result;
    });

    /// <summary>The procedure's parameters in order, from information_schema; cached per connection string and name.</summary>
    private static async Task<(string Name, bool Out)[]> Procedure(SqlConnection connection, string name, bool async)
    {
        string key = connection.Key + "|" + name.ToLowerInvariant();
        if (Declared.TryGetValue(key, out var found))
            return found;
        using MySqlCommand command = new("SELECT PARAMETER_NAME, PARAMETER_MODE FROM information_schema.PARAMETERS WHERE SPECIFIC_SCHEMA = DATABASE() " +
            "AND SPECIFIC_NAME = @name AND ROUTINE_TYPE = 'PROCEDURE' AND PARAMETER_MODE IS NOT NULL ORDER BY ORDINAL_POSITION", connection.Inner);
        command.Parameters.AddWithValue("@name", name);
        List<(string, bool)> list = [];
        using (DbDataReader reader = async ? await command.ExecuteReaderAsync() : command.ExecuteReader())
            while (reader.Read())
                list.Add((reader.GetString(0), reader.GetString(1) != "IN"));
        // A name not found (yet) is not cached, so a procedure created later is seen.
        return list.Count > 0 ? Declared[key] = [.. list] : [];
    }

    private static string Bind(MySqlCommand command, object? value)
    {
        string name = "@p" + command.Parameters.Count;
        command.Parameters.AddWithValue(name, ToServer(value));
        return name;
    }

    /// <summary>null -> NULL; a DataTable (table-valued parameter) -> JSON array of objects keyed by column name.</summary>
    private static object ToServer(object? value) => value switch
    {
        null => DBNull.Value,
        DataTable table => JsonSerializer.Serialize(table.Rows.Cast<DataRow>().Select(row => table.Columns.Cast<DataColumn>().ToDictionary(
            column => column.ColumnName,
            column => row[column] switch
            {
                DBNull => null,
                bool b => b ? 1 : 0,
                DateTime d => d.ToString("yyyy-MM-dd'T'HH:mm:ss.ffffff", CultureInfo.InvariantCulture),
                object v => v,
            }))),
        _ => value,
    };

    private static object FromServer(object value, SqlDbType? type) => value is DBNull || type == null ? value : type switch
    {
        SqlDbType.BigInt => Convert.ToInt64(value),
        SqlDbType.Int => Convert.ToInt32(value),
        SqlDbType.SmallInt => Convert.ToInt16(value),
        SqlDbType.TinyInt => Convert.ToByte(value),
        SqlDbType.Bit => Convert.ToInt64(value) != 0,
        SqlDbType.Decimal or SqlDbType.Money => Convert.ToDecimal(value),
        SqlDbType.Float => Convert.ToDouble(value),
        SqlDbType.DateTime or SqlDbType.DateTime2 or SqlDbType.Date => Convert.ToDateTime(value),
        _ => value is byte[] bytes ? Encoding.UTF8.GetString(bytes) : Convert.ToString(value, CultureInfo.InvariantCulture)!,
    };
}
