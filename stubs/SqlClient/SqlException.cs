// Replaces SQL Server's System.Data.SqlClient here, handing on to MySqlConnector/MariaDB.
using System.Data.Common;
using MySqlConnector;

namespace System.Data.SqlClient;

/// <summary>A MariaDB error (or a SIGNAL raised by a procedure), with the server's message.</summary>
public sealed class SqlException : DbException
{
    public SqlException(string message, Exception? innerException) : base(message, innerException) { }

    internal static T Guard<T>(Func<T> action)
    {
        try { return action(); }
        catch (MySqlException e) { throw new SqlException(e.Message, e); }
    }

    internal static async Task<T> GuardAsync<T>(Func<Task<T>> action)
    {
        try { return await action(); }
        catch (MySqlException e) { throw new SqlException(e.Message, e); }
    }
}
