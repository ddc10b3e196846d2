/*
 * Runs the role stored procedures, covering role, profile and action lookups, master data, entry
 * restrictions, transaction rights, upsert and delete. The summary and masters reads make a single
 * GetDataTable call. Every call that takes an argument runs inside ExecuteTransactionAsync and
 * passes that callback's connection and transaction to the entity service. Reads return the raw
 * DataTable. DeleteRole and UpsertRole send their procedure's table through ValidateFetchResults,
 * which reads the first cell as a status code and turns -2 and -1 into conflict responses. Writes
 * add the current user id from the authentication context, and every method logs the exception
 * message and rethrows.
 */
using System.Data;
using System.Data.SqlClient;

using Ixtenex.Security.WebApi.CommonService;
using Ixtenex.Security.WebApi.Enums;
using Ixtenex.Security.WebApi.Models;
using Ixtenex.Security.WebApi.Repositories.DataScripts;
using Ixtenex.Service.Common.UtilityManager;

namespace Ixtenex.Security.WebApi.Repositories;

public class RoleRepository : IRoleRepository
{
    private readonly IDbTransactionService _dbTransactionService;
    private readonly ICommonEntityService _commonEntityService;
    private readonly ILogger<RoleRepository> _logger;
    private readonly IAuthenticationContext _authenticationContext;

    public RoleRepository(
        IDbTransactionService dbTransactionService,
        ICommonEntityService commonEntityService,
        ILogger<RoleRepository> logger,
        IAuthenticationContext authenticationContext)
    {
        _dbTransactionService = dbTransactionService;
        _commonEntityService = commonEntityService;
        _logger = logger;
        _authenticationContext = authenticationContext;
    }


    public async Task<DataTable> GetRoleSummary()
    {
        try
        {
            _logger.LogInformation("Fetching Role Summary ");
            DataTable roleSummaryData = new DataTable();
            // Called with null for the parameter list because the summary procedure takes no
            // arguments.
            roleSummaryData = await _commonEntityService.GetDataTable(RoleScripts.GetRoleSummaryProcedure(), null);
            return roleSummaryData;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex.Message);
            throw;
        }
    }


    public async Task<DataTable> GetProfiles(int roleId)
    {
        try
        {
            _logger.LogInformation("Fetching Profiles ");
            DataTable dt = new DataTable();
            await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
            {
                List<SqlParameter> parameters = new List<SqlParameter>()
                {
                    new SqlParameter("@iRoleId", roleId)
                };
                // Sends the role id as @iRoleId. GetRoleProfiles sends the same parameter but
                // calls a different procedure.
                dt = _commonEntityService.ExecuteAndFetchDataTable(connection, transaction, RoleScripts.GetProfilesProcedure(), parameters.ToArray());
            });
            return dt;

        }
        catch (Exception ex)
        {
            _logger.LogError(ex.Message);
            throw;
        }
    }


    public async Task<DataTable> GetRoleProfiles(int roleId)
    {
        try
        {
            _logger.LogInformation("Fetching Profiles for Role ");
            // Declared outside the callback so that the table fetched inside the transaction can
            // be returned after it completes.
            DataTable dt = new DataTable();

            await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
            {
                List<SqlParameter> parameters = new List<SqlParameter>()
                {
                    new SqlParameter("@iRoleId", roleId)
                };
                dt = _commonEntityService.ExecuteAndFetchDataTable(connection, transaction, RoleScripts.GetRoleProfilesProcedure(), parameters.ToArray());
            });
            return dt;

        }
        catch (Exception ex)
        {
            _logger.LogError(ex.Message);
            throw;
        }
    }


    public async Task<DataTable> GetRoleDetails(int roleId)
    {
        try
        {
            _logger.LogInformation("Fetching Details for Role ");
            DataTable dt = new DataTable();

            await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
            {
                List<SqlParameter> parameters = new List<SqlParameter>()
                {
                    new SqlParameter("@iRole", roleId)
                };
                dt = _commonEntityService.ExecuteAndFetchDataTable(connection, transaction, RoleScripts.GetRoleDetailsProcedure(), parameters.ToArray());
            });
            return dt;

        }
        catch (Exception ex)
        {
            _logger.LogError(ex.Message);
            throw;
        }
    }


    public async Task<DataTable> GetRoleActions(int menuId, string profileId)
    {
        try
        {
            _logger.LogInformation("Fetching Actions for Role ");
            DataTable dt = new DataTable();

            await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
            {
                // The profile id stays a string and is passed to @iProfile as given, next to the
                // integer menu id.
                List<SqlParameter> parameters = new List<SqlParameter>()
                {
                    new SqlParameter("@iMenu", menuId),
                    new SqlParameter("@iProfile", profileId)
                };
                dt = _commonEntityService.ExecuteAndFetchDataTable(connection, transaction, RoleScripts.GetRoleActionsProcedure(), parameters.ToArray());
            });
            return dt;

        }
        catch (Exception ex)
        {
            _logger.LogError(ex.Message);
            throw;
        }
    }


    public async Task<DataTable> GetAllMasters()
    {
        try
        {
            _logger.LogInformation("Fetching All Masters ");
            DataTable mastersData = new DataTable();
            // Called with null for the parameter list because the masters procedure takes no
            // arguments.
            mastersData = await _commonEntityService.GetDataTable(RoleScripts.GetMastersProcedure(), null);
            return mastersData;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex.Message);
            throw;
        }
    }

    public async Task<DataTable> GetEntryRestriction(int roleId)
    {
        try
        {
            _logger.LogInformation("Fetching Details for Role ");
            DataTable dt = new DataTable();

            await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
            {
                List<SqlParameter> parameters = new List<SqlParameter>()
                {
                    new SqlParameter("@iRoleId", roleId)
                };
                // Takes the same @iRoleId as the other role lookups and returns the
                // entry-restriction table unchanged.
                dt = _commonEntityService.ExecuteAndFetchDataTable(connection, transaction, RoleScripts.GetEntryRestrictionProcedure(), parameters.ToArray());
            });
            return dt;

        }
        catch (Exception ex)
        {
            _logger.LogError(ex.Message);
            throw;
        }
    }

    public async Task<DataTable> GetTransactionRights(int roleId)
    {
        try
        {
            _logger.LogInformation("Fetching Transaction Rights for Role ");
            DataTable dt = new DataTable();

            await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
            {
                List<SqlParameter> parameters = new List<SqlParameter>()
                {
                    new SqlParameter("@iRoleId", roleId)
                };
                // Returns the transaction-rights table exactly as the procedure produced it.
                dt = _commonEntityService.ExecuteAndFetchDataTable(connection, transaction, RoleScripts.GetTransactionRightsProcedure(), parameters.ToArray());
            });
            return dt;

        }
        catch (Exception ex)
        {
            _logger.LogError(ex.Message);
            throw;
        }
    }

    public async Task<RepositoryResponse> DeleteRole(string roleId)
    {
        try
        {
            _logger.LogInformation("Deleting Role");
            DataTable returnValue = new DataTable();

            await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
            {
                // The user id is read inside the transaction callback and is sent as @iUser
                // together with the role id string.
                int userId = await _authenticationContext.GetUserId();
                List<SqlParameter> parameters = new List<SqlParameter>()
                {
                    new SqlParameter("@iRole", roleId),
                    new SqlParameter("@iUser", userId)
                };
                returnValue = _commonEntityService.ExecuteAndFetchDataTable(connection, transaction, RoleScripts.DeleteRoleProcedure(), parameters.ToArray());
            });
            _logger.LogInformation("Validating Data Fetch Results");
            // The table is passed on for status checking. A -1 in its first cell becomes a
            // conflict saying users are still linked to the role.
            return ValidateFetchResults(returnValue);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex.Message);
            throw;
        }
    }

    public async Task<DataTable> GetMasterData(int masterId, string condition, int typeId)
    {
        try
        {
            _logger.LogInformation("Fetching Master Data for a Master");
            DataTable dt = new DataTable();

            await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
            {
                List<SqlParameter> parameters = new List<SqlParameter>()
                {
                    new SqlParameter("@iMaster", masterId),
                    new SqlParameter("@Condition",condition),
                    new SqlParameter("@iType",typeId)
                };
                dt = _commonEntityService.ExecuteAndFetchDataTable(connection, transaction, RoleScripts.GetMasterDataProcedure(), parameters.ToArray());
            });
            return dt;

        }
        catch (Exception ex)
        {
            _logger.LogError(ex.Message);
            throw;
        }
    }


    /// <summary>
    /// The three list arguments are optional and default to null. The single transRights object is
    /// always sent.
    /// </summary>
    public async Task<RepositoryResponse> UpsertRole(
    int roleId,
    string roleName,
    string profileId,
    RoleTransRightsTableType transRights,
    List<RolesMastersTableType> roleMaster = null,
    List<SelectedMenuActionTableType> menuActionAddition = null,
    List<SelectedMenuActionTableType> menuActionExclusion = null)
    {

        try
        {
            DataTable returnValue = new DataTable();
            await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
            {
                // Typed as object so that each value can hold either a DataTable or null before
                // being handed to the SqlParameter constructor.
                var tvpMasters = new object();
                var tvpMenuActionAdd = new object();
                var tvpMenuActionExc = new object();
                int userId = await _authenticationContext.GetUserId();
                // A null list and an empty list are treated alike. For example, a roleMaster with
                // 0 items leaves tvpMasters null, so the masters table parameter gets a null value
                // instead of an empty table.
                if (roleMaster != null && roleMaster.Count > 0)
                {
                    tvpMasters = Utils.ToTableValuedParameter(roleMaster);
                }
                else
                {
                    tvpMasters = null;
                }
                // The single rights object is wrapped in a one-item list because
                // ToTableValuedParameter builds its table from a list. The result is a table with
                // one row.
                List<RoleTransRightsTableType> rights = new List<RoleTransRightsTableType>();
                rights.Add(transRights);
                DataTable tvpTransRights = Utils.ToTableValuedParameter(rights);
                // Same rule as the masters list: additions are sent as a table only when at least
                // one item is present.
                if (menuActionAddition != null && menuActionAddition.Count > 0)
                {
                    tvpMenuActionAdd = Utils.ToTableValuedParameter(menuActionAddition);
                }
                else
                {
                    tvpMenuActionAdd = null;
                }
                // Exclusions follow the same rule, so leaving either menu-action list out sends
                // null for its parameter.
                if (menuActionExclusion != null && menuActionExclusion.Count > 0)
                {
                    tvpMenuActionExc = Utils.ToTableValuedParameter(menuActionExclusion);
                }
                else
                {
                    tvpMenuActionExc = null;
                }
                List<SqlParameter> parameters = new List<SqlParameter>()
                {
                    new SqlParameter("@iRoleId", roleId),
                    new SqlParameter("@sRoleName", roleName),
                    new SqlParameter("@iuser", userId),
                    new SqlParameter("@iProfiles", profileId),
                    new SqlParameter("@t_m_RolesMastersType", tvpMasters),
                    new SqlParameter("@t_s_RoleTransRights_Type", tvpTransRights),
                    new SqlParameter("@t_sec_type_Menu_Action_Add", tvpMenuActionAdd),
                    new SqlParameter("@t_sec_type_Menu_Action_Exc", tvpMenuActionExc)
                };

                returnValue = _commonEntityService.ExecuteAndFetchDataTable(connection, transaction, RoleScripts.UpsertRoleProcedure(), parameters.ToArray());
            });
            _logger.LogInformation("Validating Upsert result.");
            // A -2 in the first cell of the returned table means the role name is already taken.
            return ValidateFetchResults(returnValue);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex.Message);
            throw;
        }
    }

    /// <summary>
    /// Turns a procedure's result table into a RepositoryResponse. The first cell of the first row
    /// is read as an integer. A value of -2 gives "Role already exists." and -1 gives the
    /// users-still-linked message, both marked CONFLICT. Any other value, for example 5, gives
    /// ErrorType.NONE with a null message. The whole table is always returned in Data. Both
    /// DeleteRole and UpsertRole use it, so both codes are checked for either caller.
    /// </summary>
    private static RepositoryResponse ValidateFetchResults(DataTable data)
    {
        string? message = null;
        ErrorType errorType = ErrorType.NONE;
        if (data != null)
        {
            // Requires at least one row whose first cell converts to an int. Convert.ToInt32
            // accepts the numeric types and numeric strings that the procedure might return.
            int retVal = Convert.ToInt32(data.Rows[0][0]);
            switch (retVal)
            {
                case -2:
                    message = "Role already exists.";
                    errorType = ErrorType.CONFLICT;
                    break;
                case -1:
                    message = "Cannot Delete as Users are associated with this Role.";
                    errorType = ErrorType.CONFLICT;
                    break;
                default:
                    break;
            }
        }
        else
        {
            // With no table there is no response object at all, so callers get null instead of a
            // RepositoryResponse carrying an error.
            return null;
        }

        return new RepositoryResponse()
        {
            Data = data,
            ErrorType = errorType,
            ErrorMessage = message
        };
    }

}
