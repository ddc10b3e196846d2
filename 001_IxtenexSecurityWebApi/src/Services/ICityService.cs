/*
 * Service-level counterpart of ICityRepository, with the same three members: upsert, text search
 * and fetch by id.
 */
using Ixtenex.Security.WebApi.Models;
using System.Data;

namespace Ixtenex.Security.WebApi.Services
{
    public interface ICityService
    {

        Task<RepositoryResponse> UpsertCity(City city);


        Task<DataTable> GetCities(string search);

        Task<DataTable> GetCitybyId(int id);


    }
}
