/*
 * Runs the profile stored procedures and returns their results as DataTables, a DataSet, a bool or
 * a status string. The summary and menu reads make a single GetDataTable call. Every call that
 * takes an argument runs inside ExecuteTransactionAsync and hands that callback's connection and
 * transaction to the entity service. Writes add the current user id from the authentication
 * context. UpsertProfile calls ProfileExists first when the id is 0, so the name check and the
 * insert run in two separate transactions. Every method except UpsertProfile logs the exception
 * message and rethrows, while UpsertProfile turns any failure into its failure string.
 */
using System.Data;
using System.Data.SqlClient;

using Ixtenex.Security.WebApi.CommonService;
using Ixtenex.Security.WebApi.Models;
using Ixtenex.Security.WebApi.Repositories.DataScripts;
using Ixtenex.Security.WebApi.Services;
using Ixtenex.Service.Common.UtilityManager;

namespace Ixtenex.Security.WebApi.Repositories;

public class ProfileRepository : IProfileRepository
{
    private readonly IDbTransactionService _dbTransactionService;
    private readonly ICommonEntityService _commonEntityService;
    private readonly ILogger<ProfileRepository> _logger;
    private readonly IAuthenticationContext _authenticationContext;
    private readonly IUserRepository _userRepository;

    public ProfileRepository(
        ICommonEntityService commonEntityService,
        IDbTransactionService dbTransactionService,
        ILogger<ProfileRepository>
        logger,
        IAuthenticationContext authenticationContext,
        IUserRepository userRepository)
    {
        _commonEntityService = commonEntityService;
        _dbTransactionService = dbTransactionService;
        _logger = logger;
        _authenticationContext = authenticationContext;
        _userRepository = userRepository;
    }

    public async Task<DataTable> GetProfileSummary()
    {
        try
        {
            _logger.LogInformation("Fetching Profile Summary ");
            // The empty table is replaced at once by GetDataTable's result, which is called with
            // null for its parameter list because the procedure takes no arguments.
            DataTable profileSummaryData = new DataTable();
            profileSummaryData = await _commonEntityService.GetDataTable(ProfileScripts.GetProfileSummaryProcedure(), null);
            return profileSummaryData;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex.Message);
            throw;
        }
    }

    public async Task<DataTable> GetActions(int menuId)
    {
        try
        {
            _logger.LogInformation("Fetching Actions ");
            // Declared outside the callback so that the table assigned inside the transaction can
            // be returned once ExecuteTransactionAsync has completed.
            DataTable dt = new DataTable();
            await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
            {
                List<SqlParameter> parameters = new List<SqlParameter>()
                {
                    new SqlParameter("@iMenu", menuId)
                };
                // The fetch uses the callback's connection and transaction, so it runs inside the
                // transaction that the transaction service opened.
                dt = _commonEntityService.ExecuteAndFetchDataTable(connection, transaction, ProfileScripts.GetActionsProcedure(), parameters.ToArray());
            });
            return dt;

        }
        catch (Exception ex)
        {
            _logger.LogError(ex.Message);
            throw;
        }
    }
    public async Task<DataTable> GetMenuData()
    {
        try
        {
            _logger.LogInformation("Fetching Menu Data ");
            DataTable menuData = new DataTable();
            // Same pattern as GetProfileSummary: a single GetDataTable call, with null for the
            // parameter list.
            menuData = await _commonEntityService.GetDataTable(ProfileScripts.GetMenuDataProcedure(), null);
            return menuData;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex.Message);
            throw;
        }
    }
    /// <summary>
    /// Returns a status string rather than throwing. It can return "Exists", "Updated
    /// Successfully", "Inserted Successfully" or "Upsert Failed." (also when an exception occurs).
    /// Callers must compare the text.
    /// </summary>
    public async Task<string> UpsertProfile(int profileId, string profileName, List<SelectedMenuActionTableType> menuAction)
    {
        try
        {

            // Starts as the failure text, so it is returned unchanged whenever the procedure
            // reports false.
            string returningMessage = "Upsert Failed.";
            bool isProfileAlreadyExist = false;
            bool returnValue = false;
            // Only a new profile (id 0) is checked by name. An update with any non-zero id skips
            // the check and leaves duplicate handling to the upsert procedure.
            if (profileId == 0)
            {
                // ProfileExists rethrows its errors, and the catch below turns them into "Upsert
                // Failed.", so a failed check never reaches the insert.
                isProfileAlreadyExist = await ProfileExists(profileName);
                if (isProfileAlreadyExist)
                {
                    returningMessage = "Exists";
                    return returningMessage;
                }
            }
            await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
            {
                // The user id is read inside the transaction callback and is sent as @iUser to
                // record who made the change.
                int userId = await _authenticationContext.GetUserId();
                // The selected menu actions are converted into a DataTable and sent as the
                // table-valued parameter @t_sec_type_Menu_Action.
                DataTable menuActionTable = Utils.ToTableValuedParameter(menuAction);
                List<SqlParameter> parameters = new List<SqlParameter>()
                {
                    new SqlParameter("@iProfile", profileId),
                    new SqlParameter("@sProfileName", profileName),
                    new SqlParameter("@iUser", userId),
                    new SqlParameter("@t_sec_type_Menu_Action", menuActionTable)
                };
                returnValue = await _commonEntityService.ExecuteStoredProcedure(connection, transaction, ProfileScripts.UpsertProfileProcedure(), parameters.ToArray());
            });
            if (returnValue)
            {
                // Only a positive id counts as an update. For example, id 12 with true gives
                // "Updated Successfully", while id 0 with true gives "Inserted Successfully". A
                // negative id with true also gives the insert text.
                if (profileId > 0)
                {
                    returningMessage = "Updated Successfully";
                }
                else
                {
                    returningMessage = "Inserted Successfully";

                }
            }
            return returningMessage;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex.Message);
            // The exception is logged and reported as the failure that callers recognise.
            return "Upsert Failed.";
        }
    }
    /// <summary>
    /// Returns true whenever the check procedure yields any table, even one with no rows. Any
    /// exception is logged and rethrown, so a failed check stops the insert.
    /// </summary>
    public async Task<bool> ProfileExists(string profileName)
    {
        try
        {
            bool returnValue = false;
            DataTable dt = new DataTable();
            await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
            {
                List<SqlParameter> parameters = new List<SqlParameter>();
                parameters.Add(new SqlParameter("@sProfileName", profileName));
                // The name is the only argument to the check procedure. The method then looks only
                // at whether a table came back, not at its contents.
                dt = _commonEntityService.ExecuteAndFetchDataTable(connection, transaction, ProfileScripts.CheckProfileNameProcedure(), parameters.ToArray());
            });
            if (dt != null)
            {
                returnValue = true;
            }
            return returnValue;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex.Message);
            throw;
        }
    }
    public async Task<DataSet> GetProfileDetails(int profileId)
    {
        try
        {
            _logger.LogInformation("Fetching Profile Details ");
            DataSet profileData = new DataSet();
            await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
            {
                List<SqlParameter> parameters = new List<SqlParameter>()
                {
                    new SqlParameter("@iProfile", profileId)
                };
                // A DataSet is fetched so that the procedure can return several result tables, for
                // example the profile row and its menu actions, in a single call.
                profileData = _commonEntityService.ExecuteAndFetchDataset(connection, transaction, ProfileScripts.GetProfileDetailsProcedure(), parameters.ToArray());
            });
            return profileData;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex.Message);
            throw;
        }
    }
    public async Task<bool> DeleteProfile(string profileId)
    {
        try
        {
            // Unlike UpsertProfile, the user id is read before the transaction opens. The profile
            // id stays a string and is passed to @iProfile as given.
            int userId = await _authenticationContext.GetUserId();
            bool returnValue = false;
            await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
            {
                List<SqlParameter> parameters = new List<SqlParameter>()
                {
                    new SqlParameter("@iProfile", profileId),
                    new SqlParameter("@iUser", userId)
                };
                returnValue = await _commonEntityService.ExecuteStoredProcedure(connection, transaction, ProfileScripts.DeleteProfileProcedure(), parameters.ToArray());
            });
            // Returns the procedure's bool result directly, with no status text.
            return returnValue;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex.Message);
            throw;
        }
    }
}
