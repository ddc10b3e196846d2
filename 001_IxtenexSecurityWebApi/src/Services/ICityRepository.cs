/*
 * City data contract to upsert one City, search cities by text, or fetch one city by id.
 */
using Ixtenex.Security.WebApi.Models;
using System.Data;

namespace Ixtenex.Security.WebApi.Services
{
    public interface ICityRepository
    {

        Task<RepositoryResponse> UpsertCity(City city);

        Task<DataTable> GetCities(string search);

        Task<DataTable> GetCitybyId(int id);

    }
}
