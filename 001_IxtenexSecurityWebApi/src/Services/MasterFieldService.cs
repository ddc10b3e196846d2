/*
 * Fetches the field table for one member of the Masters enum by passing it straight to the
 * master-field repository, and returns the resulting DataTable as is.
 */
using Ixtenex.Security.WebApi.Enums;
using Ixtenex.Security.WebApi.Repositories;
using System.Data;

namespace Ixtenex.Security.WebApi.Services
{
    public class MasterFieldService : IMasterFieldService
    {
        private readonly IMasterFieldRepository _masterFieldRepository;
        public MasterFieldService(IMasterFieldRepository masterFieldRepository)
        {
            _masterFieldRepository = masterFieldRepository;
        }

        public async Task<DataTable> GetMastersField(Masters master)
        {
            return await _masterFieldRepository.GetMastersField(master);
        }
    }
}
