/*
 * Service-level counterpart of IMasterFieldRepository: it returns field data for one Masters kind.
 */
using Ixtenex.Security.WebApi.Enums;
using System.Data;

namespace Ixtenex.Security.WebApi.Services
{
    public interface IMasterFieldService
    {
        Task<DataTable> GetMastersField(Masters master);
    }
}
