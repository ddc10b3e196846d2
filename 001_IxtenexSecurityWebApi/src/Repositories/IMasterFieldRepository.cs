/*
 * Contract returning field data, as a DataTable, for one Masters kind.
 */
using Ixtenex.Security.WebApi.Enums;
using System.Data;

namespace Ixtenex.Security.WebApi.Repositories
{
    public interface IMasterFieldRepository
    {
        Task<DataTable> GetMastersField(Masters master);
    }
}
