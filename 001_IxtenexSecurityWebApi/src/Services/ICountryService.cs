/*
 * Service-level counterpart of ICountryRepository, with the same three members: upsert, text
 * search and fetch by id.
 */
using Ixtenex.Security.WebApi.Models;
using System.Data;

namespace Ixtenex.Security.WebApi.Services
{
    public interface ICountryService
    {

        Task<RepositoryResponse> UpsertCountry(Country country);


        Task<DataTable> GetCountry(string search);

        Task<DataTable> GetCountrybyId(int id);


    }
}
