/*
 * Service-level counterpart of IProfileRepository, with the same six members for profile
 * summaries, menus, actions, details, upsert and delete.
 */
using Ixtenex.Security.WebApi.Models;
using System.Data;

namespace Ixtenex.Security.WebApi.Services
{
    public interface IProfileService
    {
        Task<DataTable> GetProfileSummary();
        Task<DataTable> GetActions(int menuId);
        Task<DataTable> GetMenuData();
        Task<string> UpsertProfile(int profileId, string profileName, List<SelectedMenuActionTableType> menuAction);
        Task<DataSet> GetProfileDetails(int profileId);

        /// <summary>
        /// Takes the profile id as a string, as the repository does.
        /// </summary>
        Task<bool> DeleteProfile(string profileId);
    }
}
