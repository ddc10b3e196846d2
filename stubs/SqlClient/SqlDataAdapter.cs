// Replaces SQL Server's System.Data.SqlClient here, handing on to MySqlConnector/MariaDB.
using System.Data.Common;

namespace System.Data.SqlClient;

/// <summary>Fills a DataSet with every result set (tables Table, Table1, ...) or a DataTable with the first.</summary>
public sealed class SqlDataAdapter : DataAdapter
{
    private readonly SqlCommand? selectCommand;

    public SqlDataAdapter(SqlCommand selectCommand) => this.selectCommand = selectCommand;

    public override int Fill(DataSet dataSet) => selectCommand!.Read(false, reader => Fill(dataSet, "Table", reader, 0, 0)).GetAwaiter().GetResult();

    public int Fill(DataTable dataTable) => selectCommand!.Read(false, reader => Fill([dataTable], reader, 0, 0)).GetAwaiter().GetResult();
}
