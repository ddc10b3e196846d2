/*
 * Contract for running a callback inside one SQL connection and transaction, as
 * DbTransactionService does.
 */
using System.Data.SqlClient;

namespace Ixtenex.Security.WebApi.CommonService
{
    public interface IDbTransactionService
    {
        Task ExecuteTransactionAsync(Func<SqlConnection, SqlTransaction, Task> transactionAction);
    }
}
