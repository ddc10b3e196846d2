/*
 * Reads and writes user records through stored procedures and SQL supplied by UserScripts. Writes
 * first get the acting user's id from the authentication context, then run inside a callback given
 * to the transaction service, which supplies the connection and transaction. UpsertUserDetails and
 * InsertUser send the same parameters to the same procedure. The first returns the procedure's
 * bool. The second reads back a table, and ValidateFetchResults turns negative ids in it into
 * conflict responses. Reads go through the common entity service, either as typed entities, as a
 * DataTable, or as that table serialized to JSON.
 */
using Ixtenex.Security.WebApi.CommonService;
using Ixtenex.Security.WebApi.Models;
using Ixtenex.Service.Common.UtilityManager;
using Ixtenex.Security.WebApi.Repositories.DataScripts;
using Newtonsoft.Json;
using System.Data;
using System.Data.SqlClient;
using Ixtenex.Security.WebApi.Enums;
using System;
using Microsoft.Extensions.Logging;

namespace Ixtenex.Security.WebApi.Services
{
    public class UserRepository : IUserRepository
    {
        private readonly IDbTransactionService _dbTransactionService;
        private readonly ICommonEntityService _commonEntityService;
        private readonly ILogger<IUserRepository> _logger;
        private readonly IAuthenticationContext _authenticationContext;

        public UserRepository(ICommonEntityService commonEntityService, IDbTransactionService dbTransactionService, ILogger<IUserRepository> logger,IAuthenticationContext authenticationContext)
        {
            _commonEntityService = commonEntityService;
            _dbTransactionService = dbTransactionService;
            _logger = logger;
            _authenticationContext = authenticationContext;
        }

        public async Task<bool> UpsertUserDetails(UserRequest user)
        {
            try
            {
                // The acting user's id is read before the transaction starts and is sent as
                // @iuserId alongside the record being saved.
                int userId=await _authenticationContext.GetUserId();
                bool returnValue = false;
                // The callback assigns the captured returnValue, so the method returns whatever
                // the procedure produced inside the transaction.
                await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
                {
                    // The parameters mirror the request one to one, except the password, which is
                    // sent as the output of PasswordHelper.Encrypt rather than as given.
                    var parameters = new List<SqlParameter>()
                    {
                        new("@iId",user.Id),
                        new("@sLoginName",user.LoginName),
                        new("@sUserName",user.UserName),
                        new("@sPassword",PasswordHelper.Encrypt(user.Password)),
                        new("@sPhoneNo",user.PhoneNumber),
                        new("@sEmail",user.Email),
                        new("@bWeb",user.IsWebUser),
                        new("@bMob",user.IsMobileUser),
                        new("@iRole",user.Role),
                        new("@iuserId",userId)
                    };
                    returnValue = await _commonEntityService.ExecuteStoredProcedure(connection, transaction, UserScripts.UpsertUserProcedure(), parameters.ToArray());
                });

                _logger.LogInformation("Transaction completed successfully");
                return returnValue;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }
        public async Task<IEnumerable<User>> GetAllUsers()
        {
            // No parameters are passed; the query is run as is and every row becomes a User.
            return await _commonEntityService.GetAllEntitiesAsync<User>(UserScripts.GetUserSql(),null);
        }
        public async Task<IEnumerable<UserResponse>> GetUser(string username)
        {
            var parameter = new List<SqlParameter>()
                {
                   new("@sUserName", username)
                };
            // Returns a sequence, so a name with no match yields an empty result and a name shared
            // by several rows yields them all.
            return await _commonEntityService.GetAllEntitiesAsync<UserResponse>(UserScripts.GetUserByNameSql(), parameter.ToArray());
        }
        public async Task<RepositoryResponse> InsertUser(UserRequest user)
        {
            try
            {
                // The empty table is only a starting value: the transaction callback replaces it
                // with the procedure's result.
                DataTable returnValue=new DataTable();
                int userId =await _authenticationContext.GetUserId();
                await _dbTransactionService.ExecuteTransactionAsync(async (connection, transaction) =>
                {
                    
                    var parameters = new List<SqlParameter>()
                    {
                        new("@iId",user.Id),
                        new("@sLoginName",user.LoginName),
                        new("@sUserName",user.UserName),
                        new("@sPassword",PasswordHelper.Encrypt(user.Password)),
                        new("@sPhoneNo",user.PhoneNumber),
                        new("@sEmail",user.Email),
                        new("@bWeb",user.IsWebUser),
                        new("@bMob",user.IsMobileUser),
                        new("@iRole",user.Role),
                        new("@iuserId",userId)
                    };
                    // Same procedure and parameters as UpsertUserDetails. Here the result table is
                    // kept, so its iId can carry the conflict codes read by ValidateFetchResults.
                    returnValue = _commonEntityService.ExecuteAndFetchDataTable(connection, transaction, UserScripts.UpsertUserProcedure(), parameters.ToArray());
                });
               
                _logger.LogInformation("Transaction completed successfully");
                return ValidateFetchResults(returnValue);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Converts the procedure's first-row iId into a response. -1 means the user exists, -2 the
        /// email exists, and -3 the mobile number exists; each is a CONFLICT with its message. Any
        /// other value, such as a new id of 42, gives ErrorType.NONE and a null message. A null
        /// table returns null instead of a response.
        /// </summary>
        private static RepositoryResponse ValidateFetchResults(DataTable? data)
        {
            string? message = null;
            ErrorType errorType = ErrorType.NONE;
            if (data is null)
            {
                return null;
            }

            // Only the first row is read, and it must have an iId column convertible to an int;
            // further rows are ignored.
            switch (Convert.ToInt32(data.Rows[0]["iId"]))
            {
                case -1:
                    errorType = ErrorType.CONFLICT;
                    message = "User already exists";
                    break;
                case -2:
                    errorType = ErrorType.CONFLICT;
                    message = "Email already exists";
                    break;
                case -3:
                    errorType = ErrorType.CONFLICT;
                    message = "Mobile Number exists";
                    break;
            }

            // The table is attached even for conflicts, so the caller receives both the code and
            // the raw result.
            return new RepositoryResponse
            {
                Data = data,
                ErrorType = errorType,
                ErrorMessage = message
            };
        }

        public async Task<DataTable> GetUserData()
        {
            try
            {
                DataTable resultdata = new DataTable();
                // The new table created above is discarded and replaced by the query result.
                resultdata = await _commonEntityService.GetDataTable(UserScripts.GetUserSql(), null);
                _logger.LogInformation("Transaction completed successfully");
                return resultdata;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }
        public async Task<string> GetUserCacheData()
        {
            try
            {
                DataTable resultdata = new DataTable();
                resultdata = await _commonEntityService.GetDataTable(UserScripts.GetUserSql(), null);
                // Newtonsoft.Json writes a DataTable as a JSON array with one object per row,
                // keyed by column name; an empty table becomes "[]".
                string json = JsonConvert.SerializeObject(resultdata);
                _logger.LogInformation("Transaction completed successfully");
                return json;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        } 
    }
}
