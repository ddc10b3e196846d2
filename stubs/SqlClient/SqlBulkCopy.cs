// Replaces SQL Server's System.Data.SqlClient here, handing on to MySqlConnector/MariaDB.
namespace System.Data.SqlClient;

/// <summary>Inserts a DataTable's rows into DestinationTableName, columns matched by name, 1000 rows a statement.</summary>
public sealed class SqlBulkCopy : IDisposable
{
    private readonly SqlConnection connection;

    public SqlBulkCopy(SqlConnection connection) => this.connection = connection;

    public string DestinationTableName { get; set; } = "";

    public void Dispose() { }

    public async Task WriteToServerAsync(DataTable table)
    {
        // A closed connection is opened here; System.Data.SqlClient's SqlBulkCopy instead throws
        // InvalidOperationException when WriteToServer gets a connection that is not open.
        if (connection.State != ConnectionState.Open)
            await connection.OpenAsync();
        string columns = string.Join(", ", table.Columns.Cast<DataColumn>().Select(c => $"`{c.ColumnName}`"));
        foreach (DataRow[] rows in table.Rows.Cast<DataRow>().Chunk(1000))
        {
            SqlCommand command = new($"INSERT INTO `{SqlCommand.BareName(DestinationTableName)}` ({columns}) VALUES ", connection);
            command.CommandText += string.Join(", ", rows.Select(row => "(" + string.Join(", ", row.ItemArray.Select(value =>
            {
                command.Parameters.AddWithValue("@b" + command.Parameters.Count, value);
                return "@b" + (command.Parameters.Count - 1);
            })) + ")"));
            await command.ExecuteNonQueryAsync();
        }
    }
}
