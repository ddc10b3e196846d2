/*
 * Profile data contract: summaries, menus and menu actions come back as DataTables, and one
 * profile's details come back as a DataSet, alongside upsert and delete.
 */
using Ixtenex.Security.WebApi.Models;
using System.Data;

namespace Ixtenex.Security.WebApi.Repositories
{
    public interface IProfileRepository
    {
        Task<DataTable> GetProfileSummary();
        Task<DataTable> GetActions(int menuId);
        Task<DataTable> GetMenuData();
        /// <summary>
        /// The id, the name and the selected menu actions are saved in one call, and the result is
        /// a string rather than a status object.
        /// </summary>
        Task<string> UpsertProfile(int profileId, string profileName, List<SelectedMenuActionTableType> menuAction);
        Task<DataSet> GetProfileDetails(int profileId);

        /// <summary>
        /// Takes the profile id as a string, not as an int like the other members.
        /// </summary>
        Task<bool> DeleteProfile(string profileId);
    }
}
