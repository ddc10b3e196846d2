/*
 * Passes city upserts, searches and id lookups straight to the injected city repository, awaiting
 * each call and returning its result unchanged. No validation, logging or mapping happens at this
 * layer.
 */
using Ixtenex.Security.WebApi.Models;
using System.Data;

namespace Ixtenex.Security.WebApi.Services
{
    public class CityService : ICityService
    {
        private readonly ICityRepository _cityRepository;
     
        public CityService(ICityRepository cityRepository)
        {
            _cityRepository = cityRepository;
        }
        public async Task<RepositoryResponse> UpsertCity(City city)
        {
            return await _cityRepository.UpsertCity(city);
        }
        public async Task<DataTable> GetCities(string search)
        {
            return await _cityRepository.GetCities(search);
        }
        public async Task<DataTable> GetCitybyId(int id)
        {
            return await _cityRepository.GetCitybyId(id);
        }
    }
}
