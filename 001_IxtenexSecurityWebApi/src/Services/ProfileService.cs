/*
 * Forwards profile operations to the profile repository, unchanged: the summary, menu and action
 * tables, the upsert, the detail read and the delete.
 */
using Ixtenex.Security.WebApi.Models;
using Ixtenex.Security.WebApi.Repositories;
using System.Data;

namespace Ixtenex.Security.WebApi.Services
{
    public class ProfileService : IProfileService
    {
        private readonly IProfileRepository _profileRepository;
        public ProfileService(IProfileRepository profileRepository)
        {
            _profileRepository = profileRepository;
        }
        public async Task<DataTable> GetProfileSummary()
        {
            return await _profileRepository.GetProfileSummary();
        }
        public async Task<DataTable> GetActions(int menuId)
        {
            return await _profileRepository.GetActions(menuId);
        }
        public async Task<DataTable> GetMenuData()
        {
            return await _profileRepository.GetMenuData();
        }
        /// <summary>
        /// The profile id, its name and the selected menu-action rows go to the repository in one
        /// call. The string it returns is passed back without interpretation.
        /// </summary>
        public async Task<string> UpsertProfile(int profileId, string profileName, List<SelectedMenuActionTableType> menuAction)
        {
            return await _profileRepository.UpsertProfile(profileId,profileName, menuAction);
        }
        /// <summary>
        /// A DataSet is returned, so the repository can supply several related tables for one
        /// profile.
        /// </summary>
        public async Task<DataSet> GetProfileDetails(int profileId)
        {
            return await _profileRepository.GetProfileDetails(profileId);
        }
        /// <summary>
        /// Unlike the other methods, which take an int, this one takes the profile id as a string
        /// and passes it on without parsing.
        /// </summary>
        public async Task<bool> DeleteProfile(string profileId)
        {
            return await _profileRepository.DeleteProfile(profileId);
        }
    }
}
