// Replaces SQL Server's System.Data.SqlClient here, handing on to MySqlConnector/MariaDB.
// Connection strings are MySqlConnector's. Added to them: AllowUserVariables (output parameters travel in
// @_oN session variables), ConvertZeroDateTime (DATETIME columns stay DateTime) and IgnoreCommandTransaction
// (every command of a connection runs in its open transaction, as the helper queries must).
// Column types are MySqlConnector's defaults: TINYINT(1)/BOOLEAN comes back as bool, like SQL Server's BIT;
// CHAR(36) comes back as Guid, like UNIQUEIDENTIFIER.
using MySqlConnector;

namespace System.Data.SqlClient;

public sealed class SqlConnection : IDisposable, IAsyncDisposable
{
    internal readonly MySqlConnection Inner;
    internal readonly string Key;

    public SqlConnection(string connectionString)
    {
        Key = connectionString;
        Inner = new MySqlConnection(new MySqlConnectionStringBuilder(connectionString)
        {
            AllowUserVariables = true,
            ConvertZeroDateTime = true,
            IgnoreCommandTransaction = true,
        }.ConnectionString);
    }

    public ConnectionState State => Inner.State;

    public Task OpenAsync() => SqlException.GuardAsync(async () => { await Inner.OpenAsync(); return 0; });

    public SqlTransaction BeginTransaction() => new(SqlException.Guard(() => Inner.BeginTransaction()));

    public void Dispose() => Inner.Dispose();

    public ValueTask DisposeAsync() => Inner.DisposeAsync();
}

public sealed class SqlTransaction : IDisposable
{
    private readonly MySqlTransaction inner;

    internal SqlTransaction(MySqlTransaction inner) => this.inner = inner;

    public void Commit() => SqlException.Guard(() => { inner.Commit(); return 0; });

    public void Rollback() => SqlException.Guard(() => { inner.Rollback(); return 0; });

    public void Dispose() => inner.Dispose();
}
