/*
 * Serves user administration reads and deletes against SQL Server, returning raw DataTables or
 * RepositoryResponse objects. Parameterless lists go straight through
 * ICommonEntityService.GetDataTable with a procedure name from UsersScripts. User details and
 * deletion instead run inside IDbTransactionService.ExecuteTransactionAsync, whose callback
 * assigns its table to a local captured by the lambda that is read only after the await. Upserts
 * are handed whole to IUserRepository. Each method logs only the exception message and rethrows
 * with throw;, which keeps the original stack trace.
 */
using Ixtenex.Security.WebApi.CommonService;
using Ixtenex.Security.WebApi.Models;
using Ixtenex.Security.WebApi.Repositories.DataScripts;
using Ixtenex.Security.WebApi.Services;
using System.Data;
using System.Data.SqlClient;
using Ixtenex.Security.WebApi.Enums;
using Ixtenex.Service.Common.UtilityManager;

namespace Ixtenex.Security.WebApi.Repositories
{
    public class UsersRepository : IUsersRepository
    {
        private readonly IDbTransactionService _dbTransactionService;
        private readonly ICommonEntityService _commonEntityService;
        private readonly ILogger<IUsersRepository> _logger;
        private readonly IAuthenticationContext _authenticationContext;
        /// <summary>
        /// Separate repository that UpsertUser hands requests to unchanged.
        /// </summary>
        private readonly IUserRepository _userRepository;

        public UsersRepository(ICommonEntityService commonEntityService, IDbTransactionService dbTransactionService, ILogger<IUsersRepository> logger, IAuthenticationContext authenticationContext, IUserRepository userRepository)
        {
            _commonEntityService = commonEntityService;
            _dbTransactionService = dbTransactionService;
            _logger = logger;
            _authenticationContext = authenticationContext;
            _userRepository = userRepository;
        }

        /// <summary>
        /// Runs the summary procedure with no parameters and returns its table as is.
        /// </summary>
        public async Task<DataTable> GetUserSummary()
        {
            try
            {
                _logger.LogInformation($"Fetching User Summary ");
                var userSummary = new DataTable();
                var commandText = UsersScripts.GetUserSummaryProcedure();
                userSummary = await _commonEntityService.GetDataTable(commandText);
                return userSummary;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        public async Task<DataTable> GetRoles()
        {
            try
            {
                _logger.LogInformation($"Fetching All Roles ");
                var roles = new DataTable();
                var commandText = UsersScripts.GetRolesProcedure();
                roles = await _commonEntityService.GetDataTable(commandText);
                return roles;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        public async Task<DataTable> GetUserDetails(int userId)
        {
            try
            {
                _logger.LogInformation($"Fetching Details for User ");
                var userDetails = new DataTable();
                // ExecuteAndFetchDataTable needs the connection and transaction handed to this
                // callback; the table it returns replaces the empty one in userDetails, so the
                // initial table is returned only if the callback never assigns it.
                await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
                {
                    var parameters = new List<SqlParameter>
               {
                   new("@iId", userId)
               };
                    userDetails = _commonEntityService.ExecuteAndFetchDataTable(connection, transaction, UsersScripts.GetUserDetailsProcedure(), parameters.ToArray());
                });
                // This runs after the await, once userDetails holds the procedure result;
                // DataColumnCollection.Remove throws ArgumentException if the returned table has
                // no sPassword column.
                if (userDetails != null)
                {
                    // The stored password never leaves the service.
                    userDetails.Columns.Remove("sPassword");
                }
                return userDetails;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        public async Task<RepositoryResponse> DeleteUsers(string usersId)
        {
            try
            {
                _logger.LogInformation($"Deleting User");
                var returnValue = new DataTable();
                await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
                {
                    // The caller's id is looked up inside the transaction callback and sent with
                    // usersId, which goes to @iId as the string it arrives as.
                    var userId = await _authenticationContext.GetUserId();
                    var parameters = new List<SqlParameter>
                 {
                     new("@iId", usersId),
                     new("@iUser", userId)
                 };
                    returnValue = _commonEntityService.ExecuteAndFetchDataTable(connection, transaction, UsersScripts.DeleteUserProcedure(), parameters.ToArray());
                });
                if (returnValue != null)
                {
                    // Only the first cell of the first row is read as a status: 1 is reported as
                    // full success, and -1 as success that kept the current user; both carry
                    // ErrorType.NONE with the text in ErrorMessage. A table with no rows throws on
                    // Rows[0].
                    if (Convert.ToInt32(returnValue.Rows[0][0]) == 1)
                        return new RepositoryResponse
                        {
                            Data = returnValue,
                            ErrorType = ErrorType.NONE,
                            ErrorMessage = "Deleted user(s) successfully"
                        };
                    if (Convert.ToInt32(returnValue.Rows[0][0]) == -1)
                        return new RepositoryResponse
                        {
                            Data = returnValue,
                            ErrorType = ErrorType.NONE,
                            ErrorMessage = "Deleted user(s) successfully except current user (you)"
                        };
                }
                // Reached for a null table or any other status, for example 0, giving
                // ErrorType.INVALID with the table still attached as Data.
                return new RepositoryResponse
                {
                    Data = returnValue,
                    ErrorType = ErrorType.INVALID,
                    ErrorMessage = "Delete Unsuccessful."
                };
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        public async Task<RepositoryResponse> UpsertUser(UserRequest user)
        {
            try
            {
                // The whole result comes from IUserRepository.InsertUser; this method only adds
                // logging when it throws.
                return await _userRepository.InsertUser(user);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }
    }
}
