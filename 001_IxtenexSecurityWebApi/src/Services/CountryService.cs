/*
 * Passes country upserts, searches and id lookups straight to the injected country repository.
 * Each call is awaited and its response or table is returned unchanged, with no checks or logging
 * at this layer.
 */
using Ixtenex.Security.WebApi.Models;
using System.Data;

namespace Ixtenex.Security.WebApi.Services
{
    public class CountryService : ICountryService
    {
        private readonly ICountryRepository _countryRepository;
    
        public CountryService(ICountryRepository countryRepository)
        {
            _countryRepository = countryRepository;
        }

        public async Task<RepositoryResponse> UpsertCountry(Country country)
        {
            return await _countryRepository.UpsertCountry(country);
        }
        public async Task<DataTable> GetCountry(string search)
        {
            return await _countryRepository.GetCountry(search);
        }
        public async Task<DataTable> GetCountrybyId(int id)
        {
            return await _countryRepository.GetCountrybyId(id);
        }
    }
}
