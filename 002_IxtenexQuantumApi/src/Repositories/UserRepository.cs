/*
 * Maps user-related operations onto stored-procedure calls: login checks, logout, screen and
 * action lookups, user listing, details, upsert and delete, time zones, roles, user files,
 * passwords and document mapping. Each method builds a list of SqlParameter, usually adding the
 * signed-in user's id from the authentication context, spreads it into an array, and runs a
 * procedure name taken from UserScripts through ICommonEntityService. Write operations declare
 * @OutId and @OutMsg output parameters and pass the ProcedureResponse through ValidateFetchResults
 * to get a RepositoryResponse, while lookups return the DataTable or DataSet as fetched. The class
 * keeps no state between calls beyond its injected services, and each method logs any exception
 * and rethrows it with `throw;`, so the caller still sees the original stack trace.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ixtenex.Quantum.Api.Extensions;
using Ixtenex.Quantum.Api.Models;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Quantum.Api.Models.Constant;
using Ixtenex.Quantum.Api.Models.LoanProfile;
using Ixtenex.Quantum.Api.Repositories.DataScripts;
using Ixtenex.Service.Common;
using Ixtenex.Service.Common.ApiResponse;
using Ixtenex.Service.Common.CommonHandler;
using Ixtenex.Service.Common.CommonService;
using Ixtenex.Service.Common.DataTransferModels;
using Ixtenex.Service.Common.UtilityManager;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace Ixtenex.Quantum.Api.Repositories
{
    /// <summary>
    /// Represents the User
    /// Repository class
    /// </summary>
    public class UserRepository : IUserRepository
    {
        /// <summary>
        /// Set once in the constructor and only read afterwards, so one instance can serve many
        /// calls without sharing per-call data.
        /// </summary>
        private readonly ICommonEntityService _commonEntityService;
        private readonly ILogger<UserRepository> _logger;
        /// <summary>
        /// Supplies the signed-in user's id and channel id; most methods await it before building
        /// their parameters, so a failure there is logged and rethrown before any procedure runs.
        /// </summary>
        private readonly IAuthenticationContext _authenticationContext;
        private readonly IRepositoryResponseHandler _responseHandler;
        /// <summary>
        /// Turns a whole request object into its parameter list; UpsertUser, ResetPassword and
        /// UpsertUserDocMap use it instead of listing parameters by hand.
        /// </summary>
        private readonly ISqlParameterHelper _sqlParameterHelper;

        /// <summary>
        /// Stores the injected services as they are, with no null checks.
        /// </summary>
        public UserRepository(ICommonEntityService commonEntityService, ILogger<UserRepository> logger, IAuthenticationContext authenticationContext, IRepositoryResponseHandler responseHandler, ISqlParameterHelper sqlParameterHelper)
        {
            _commonEntityService = commonEntityService;
            _logger = logger;
            _authenticationContext = authenticationContext;
            _responseHandler = responseHandler;
            _sqlParameterHelper = sqlParameterHelper;
        }

        /// <summary>
        /// Sends the login name, password and channel together with the caller-supplied uniqueId,
        /// and returns the raw ProcedureResponse without ValidateFetchResults, so the caller must
        /// read the outcome itself.
        /// </summary>
        public async Task<ProcedureResponse> CheckClient(LoginRequest loginRequest, string uniqueId)
        {
            try
            {
                // @OutId and @OutMsg carry the procedure's result id and message back; @OutMsg is
                // sized to 500 characters, so a longer message from the procedure arrives cut to
                // that length.
                var sqlParameters = new List<SqlParameter>
                {
                    new SqlParameter("@UniqueId", uniqueId),
                    new SqlParameter("@LoginName", loginRequest.LoginName),
                    new SqlParameter("@Password", loginRequest.Password),
                    new SqlParameter("@ChannelId", loginRequest.ChannelId),
                    new SqlParameter("@OutId", SqlDbType.BigInt) { Direction = ParameterDirection.Output },
                    new SqlParameter("@OutMsg", SqlDbType.NVarChar, 500) { Direction = ParameterDirection.Output }
                };

                // The collection expression `[.. sqlParameters]` copies the list into the array
                // the service expects; the same pattern appears in every call below.
                return await _commonEntityService.ExecuteProcedureWithResult(UserScripts.CheckClientProcedure(), [.. sqlParameters]);
            }
            catch (Exception ex)
            {
                // Only the message is logged here, not the stack trace, but `throw;` still hands
                // the caller the original exception unchanged.
                _logger.LogError(ex.Message);
                throw;
            }
        }

        public async Task<ProcedureResponse> ValidateUser(LoginRequest loginRequest)
        {
            try
            {
                var sqlParameters = new List<SqlParameter>
                {
                    new SqlParameter("@LoginName", loginRequest.LoginName),
                    new SqlParameter("@Password", loginRequest.Password),
                    new SqlParameter("@ChannelId", loginRequest.ChannelId),
                    new SqlParameter("@OutId", SqlDbType.BigInt) { Direction = ParameterDirection.Output },
                    new SqlParameter("@OutMsg", SqlDbType.NVarChar, 500) { Direction = ParameterDirection.Output }
                };

                return await _commonEntityService.ExecuteProcedureWithResult(UserScripts.ValidateCredentialsProcedure(), [.. sqlParameters]);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Signs out the current user for one device token; the user comes from the authentication
        /// context, not from the caller.
        /// </summary>
        public async Task<RepositoryResponse> Logout(string deviceToken)
        {
            try
            {
                var userId = await _authenticationContext.GetUserId();

                var sqlParameters = new List<SqlParameter>
                {
                    new SqlParameter("@User", userId),
                    new SqlParameter("@DeviceToken", deviceToken),
                    new SqlParameter("@OutId", SqlDbType.BigInt) { Direction = ParameterDirection.Output },
                    new SqlParameter("@OutMsg", SqlDbType.NVarChar, 500) { Direction = ParameterDirection.Output }
                };
                var response = await _commonEntityService.ExecuteProcedureWithResult(UserScripts.LogoutProcedure(), [.. sqlParameters]);
                // Converts the procedure's output values into the RepositoryResponse shape shared
                // by every write method in this class.
                return _responseHandler.ValidateFetchResults(response);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Fetches a single result set for the signed-in user and channel; both values come from
        /// the authentication context, awaited one after the other.
        /// </summary>
        public async Task<DataTable> GetScreens()
        {
            try
            {
                var userId = await _authenticationContext.GetUserId();

                var result = new DataTable();
                var sqlParameters = new List<SqlParameter> { new SqlParameter("@User", userId) };
                sqlParameters.Add(new SqlParameter("@ChannelId", await _authenticationContext.GetChannelId()));

                result = await _commonEntityService.ExecuteAndFetchDataTable(UserScripts.GetScreensProcedure(), [.. sqlParameters], false);
                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Takes exactly the same parameters as GetScreens; only the procedure differs, so any
        /// difference between the two results comes from the database side.
        /// </summary>
        public async Task<DataTable> GetUserScreens()
        {
            try
            {
                var userId = await _authenticationContext.GetUserId();

                var result = new DataTable();
                var sqlParameters = new List<SqlParameter> { new SqlParameter("@User", userId) };
                sqlParameters.Add(new SqlParameter("@ChannelId", await _authenticationContext.GetChannelId()));
                result = await _commonEntityService.ExecuteAndFetchDataTable(UserScripts.GetUserScreensProcedure(), [.. sqlParameters], false);
                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        public async Task<DataTable> GetUserAction(int screenId)
        {
            try
            {
                var userId = await _authenticationContext.GetUserId();
                var result = new DataTable();

                var sqlParameters = new List<SqlParameter>
                {
                    new SqlParameter("@Screen", screenId),
                    new SqlParameter("@UserId", userId)
                };

                result = await _commonEntityService.ExecuteAndFetchDataTable(UserScripts.GetUserActionProcedure(), [.. sqlParameters], false);
                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns object because the result has two possible shapes, decided by the final line.
        /// </summary>
        public async Task<object> GetUserSummary(int pageNo, int pageSize, string search)
        {
            try
            {
                var result = new DataSet();
                var userId = await _authenticationContext.GetUserId();
                // A null search is stored as a plain null Value, which ADO.NET treats as not
                // supplying the parameter at all, unlike UpdateUserFiles, which sends DBNull.
                var sqlParameters = new List<SqlParameter>
                {
                    new SqlParameter("@User", userId),
                    new SqlParameter("@Search", search),
                    new SqlParameter("@PageNo", pageNo),
                    new SqlParameter("@PageSize", pageSize),
                };

                result = await _commonEntityService.ExecuteAndFetchDataset(UserScripts.GetUserSummaryProcedure(), [.. sqlParameters], false);

                // When the procedure yields at least one table, the ProcessSummaryData extension
                // shapes the DataSet; with zero tables the empty DataSet itself is returned, so
                // callers must handle both cases.
                return result.Tables.Count > 0 ? result.ProcessSummaryData() : result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Looks a user up by the given id alone; unlike most methods here, it reads nothing from
        /// the authentication context.
        /// </summary>
        public async Task<DataTable> GetUserDetails(int id)
        {
            try
            {
                var result = new DataTable();
                var sqlParameters = new List<SqlParameter>
                {
                    new SqlParameter("@Id", id),
                };

                result = await _commonEntityService.ExecuteAndFetchDataTable(UserScripts.GetUserDetailsProcedure(), [.. sqlParameters], false);

                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// The parameter list, including any output parameters, comes entirely from the helper, so
        /// the procedure's parameter names must line up with what the helper produces for
        /// UserRequest.
        /// </summary>
        public async Task<RepositoryResponse> UpsertUser(UserRequest user)
        {
            try
            {
                var sqlParameters = await _sqlParameterHelper.CreateSqlParametersAsync(user);

                var response = await _commonEntityService.ExecuteProcedureWithResult(UserScripts.UpsertUserProcedure(), [.. sqlParameters]);
                return _responseHandler.ValidateFetchResults(response);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Sends the list of ids to delete as one table-valued parameter together with the acting
        /// user.
        /// </summary>
        public async Task<RepositoryResponse> DeleteUser(List<IdTableType> id)
        {
            try
            {
                var userId = await _authenticationContext.GetUserId();
                // Example: for a list of three ids, `id?.Count` is 3, so the list becomes a
                // table-valued parameter; for null, `id?.Count` is null and `null > 0` is false,
                // so param is null, the same as for an empty list.
                var param = id?.Count > 0 ? id.ToTableValuedParameter() : null;
                // The parameter name "@t_y_iId" is kept exactly as written, because it must match
                // the procedure's declaration.
                var sqlParameters = new List<SqlParameter> { new SqlParameter("@User", userId),
                    new SqlParameter("@t_y_iId", param),
                    new SqlParameter("@OutId", SqlDbType.BigInt) { Direction = ParameterDirection.Output },
                    new SqlParameter("@OutMsg", SqlDbType.NVarChar, 500) { Direction = ParameterDirection.Output }
                };
                var response = await _commonEntityService.ExecuteProcedureWithResult(UserScripts.DeleteUserProcedure(), [.. sqlParameters]);
                return _responseHandler.ValidateFetchResults(response);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Passes type and search through unchanged with the current user; how type filters the
        /// list is decided by the procedure.
        /// </summary>
        public async Task<DataTable> GetTimeZone(int type, string search)
        {
            try
            {
                var userId = await _authenticationContext.GetUserId();
                var result = new DataTable();

                var sqlParameters = new List<SqlParameter>
                {
                    new SqlParameter("@Type", type),
                    new SqlParameter("@User", userId),
                    new SqlParameter("@Search", search),
                };

                result = await _commonEntityService.ExecuteAndFetchDataTable(UserScripts.GetTimeZoneListProcedure(), [.. sqlParameters], false);
                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns the role list for the current user, filtered by search; a null search is sent as
        /// a plain null like in GetUserSummary.
        /// </summary>
        public async Task<DataTable> GetRole(string search)
        {
            try
            {
                var userId = await _authenticationContext.GetUserId();
                var result = new DataTable();

                var sqlParameters = new List<SqlParameter>
                {
                    new SqlParameter("@User", userId),
                    new SqlParameter("@Search", search),
                };

                result = await _commonEntityService.ExecuteAndFetchDataTable(UserScripts.GetRoleListProcedure(), [.. sqlParameters], false);
                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        public async Task<RepositoryResponse> UpdateUserFiles(int id, string image, string signature)
        {
            try
            {
                var userId = await _authenticationContext.GetUserId();

                // Casting to object lets `??` pick between a string and DBNull.Value; a null image
                // or signature is sent as SQL NULL instead of being left out.
                var sqlParameters = new List<SqlParameter>
                {
                    new SqlParameter("@NewUserId", id),
                    new SqlParameter("@Image", image ?? (object)DBNull.Value),
                    new SqlParameter("@Signature", signature ?? (object)DBNull.Value),
                    new SqlParameter("@User", userId),
                    new SqlParameter("@OutId", SqlDbType.BigInt) { Direction = ParameterDirection.Output },
                    new SqlParameter("@OutMsg", SqlDbType.NVarChar, 500) { Direction = ParameterDirection.Output }
                };

                var response = await _commonEntityService.ExecuteProcedureWithResult(UserScripts.UpdateUserFilesProcedure(), [.. sqlParameters]);
                return _responseHandler.ValidateFetchResults(response);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }


        public async Task<RepositoryResponse> DeleteFile(DeleteFileRequest deleteRequest)
        {
            try
            {
                var userId = await _authenticationContext.GetUserId();

                // @Type is whatever FieldType's ToString returns, so renaming those values changes
                // the text the procedure receives.
                var sqlParameters = new List<SqlParameter>
                {
                    new SqlParameter("@NewUserId", deleteRequest.Id),
                    new SqlParameter("@Type", deleteRequest.FieldType.ToString()),
                    new SqlParameter("@User", userId),
                    new SqlParameter("@OutId", SqlDbType.BigInt) { Direction = ParameterDirection.Output },
                    new SqlParameter("@OutMsg", SqlDbType.NVarChar, 500) { Direction = ParameterDirection.Output }
                };


                var response = await _commonEntityService.ExecuteProcedureWithResult(UserScripts.DeleteUserFileProcedure(), [.. sqlParameters]);
                return _responseHandler.ValidateFetchResults(response);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Sends the old and new password together with the signed-in user; the output parameters
        /// are listed in the reverse order from the methods above, and both are still declared.
        /// </summary>
        public async Task<RepositoryResponse> UpdatePassword(string oldPassword, string newPassword)
        {
            try
            {
                var userId = await _authenticationContext.GetUserId();

                var sqlParameters = new List<SqlParameter>
                {
                    new SqlParameter("@OldPassword", oldPassword),
                    new SqlParameter("@NewPassword", newPassword),
                    new SqlParameter("@User", userId),
                    new SqlParameter("@OutMsg", SqlDbType.NVarChar, 500) { Direction = ParameterDirection.Output },
                    new SqlParameter("@OutId", SqlDbType.BigInt) { Direction = ParameterDirection.Output }
                };


                var response = await _commonEntityService.ExecuteProcedureWithResult(UserScripts.UpdatePasswordProcedure(), [.. sqlParameters]);
                return _responseHandler.ValidateFetchResults(response);
            }
            catch (Exception ex)
            {
                // This catch logs the whole exception, stack trace included, rather than only its
                // message.
                _logger.LogError($"Error occurred updating password. {ex}");
                throw;
            }
        }

        public async Task<RepositoryResponse> UpdateOtherUserPassword(string password, int newUserId)
        {
            try
            {
                var userId = await _authenticationContext.GetUserId();

                var sqlParameters = new List<SqlParameter>
                {
                    new SqlParameter("@Password", password),
                    new SqlParameter("@User", userId),
                    new SqlParameter("@UserId", newUserId),
                    new SqlParameter("@OutMsg", SqlDbType.NVarChar, 500) { Direction = ParameterDirection.Output },
                    new SqlParameter("@OutId", SqlDbType.BigInt) { Direction = ParameterDirection.Output }
                };


                var response = await _commonEntityService.ExecuteProcedureWithResult(UserScripts.UpdateOtherUserPasswordProcedure(), [.. sqlParameters]);
                return _responseHandler.ValidateFetchResults(response);
            }
            catch (Exception ex)
            {
                _logger.LogError($"Error occurred updating password. {ex}");
                throw;
            }
        }

        /// <summary>
        /// Reads nothing from the authentication context: the login name, entity id and the
        /// caller-built link are all sent as given.
        /// </summary>
        public async Task<RepositoryResponse> ForgotPassword(ForgotPasswordRequest request, string link)
        {
            try
            {

                var sqlParameters = new List<SqlParameter>
                {
                    new SqlParameter("@LoginName", request.LoginName),
                    new SqlParameter("@Link", link),
                    new SqlParameter("@EntityId", request.EntityId),
                    new SqlParameter("@OutMsg", SqlDbType.NVarChar, 500) { Direction = ParameterDirection.Output },
                    new SqlParameter("@OutId", SqlDbType.BigInt) { Direction = ParameterDirection.Output }
                };

                var response = await _commonEntityService.ExecuteProcedureWithResult(UserScripts.ForgotPasswordProcedure(), [.. sqlParameters]);
                return _responseHandler.ValidateFetchResults(response);
            }
            catch (Exception ex)
            {
                _logger.LogError($"Error occurred. {ex}");
                throw;
            }
        }

        /// <summary>
        /// Calls the parameter helper with two extra arguments, null and false, instead of the
        /// single-argument form used by UpsertUser and UpsertUserDocMap.
        /// </summary>
        public async Task<RepositoryResponse> ResetPassword(ResetPasswordRequest request)
        {
            try
            {
                var sqlParameters = await _sqlParameterHelper.CreateSqlParametersAsync(request, null, false);

                var response = await _commonEntityService.ExecuteProcedureWithResult(UserScripts.ResetPasswordProcedure(), [.. sqlParameters]);
                return _responseHandler.ValidateFetchResults(response);
            }
            catch (Exception ex)
            {
                _logger.LogError($"Error occurred. {ex}");
                throw;
            }
        }

        /// <summary>
        /// Follows the same path as UpsertUser: the helper builds the parameters from the request,
        /// then the result goes through ValidateFetchResults.
        /// </summary>
        public async Task<RepositoryResponse> UpsertUserDocMap(UserDocMapRequest user)
        {
            try
            {
                var sqlParameters = await _sqlParameterHelper.CreateSqlParametersAsync(user);

                var response = await _commonEntityService.ExecuteProcedureWithResult(UserScripts.UpsertUserDocMapProcedure(), [.. sqlParameters]);
                return _responseHandler.ValidateFetchResults(response);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }
    }
}
