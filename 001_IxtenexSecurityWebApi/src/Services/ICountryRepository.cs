/*
 * Country data contract to upsert one Country, search countries by text, or fetch one country by
 * id.
 */
using Ixtenex.Security.WebApi.Models;
using System.Data;

namespace Ixtenex.Security.WebApi.Services
{
    public interface ICountryRepository
    {

        Task<RepositoryResponse> UpsertCountry(Country country);

        Task<DataTable> GetCountry(string search);

        Task<DataTable> GetCountrybyId(int id);

    }
}
