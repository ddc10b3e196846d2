// Replaces SQL Server's System.Data.SqlClient here, handing on to MySqlConnector/MariaDB.
namespace System.Data.SqlClient;

/// <summary>A named value; null is sent as NULL, a DataTable as JSON text (see SqlCommand).</summary>
public sealed class SqlParameter
{
    internal SqlDbType? Type;

    public SqlParameter(string parameterName, object? value)
    {
        ParameterName = parameterName;
        Value = value;
    }

    public SqlParameter(string parameterName, SqlDbType dbType)
    {
        ParameterName = parameterName;
        Type = dbType;
    }

    public SqlParameter(string parameterName, SqlDbType dbType, int size) : this(parameterName, dbType) { }

    public string ParameterName { get; set; } = "";

    public object? Value { get; set; }

    public SqlDbType SqlDbType { get => Type ?? SqlDbType.NVarChar; set => Type = value; }

    public ParameterDirection Direction { get; set; } = ParameterDirection.Input;
}

public sealed class SqlParameterCollection : List<SqlParameter>
{
    public SqlParameter AddWithValue(string parameterName, object? value)
    {
        SqlParameter parameter = new(parameterName, value);
        Add(parameter);
        return parameter;
    }
}
