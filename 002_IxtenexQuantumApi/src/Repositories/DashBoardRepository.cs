/*
 * Reads and updates dashboard and notification data through stored procedures. Each method runs
 * one procedure whose name comes from DashBoardScripts. Each method builds a SqlParameter list
 * from its arguments, then appends the current user id and channel id awaited from the
 * authentication context, so callers never pass identity themselves. Reads return the scalar
 * string or DataTable from the common entity service as it comes back. The two update methods also
 * declare @OutId and @OutMsg as output parameters and hand the procedure result to the response
 * handler, which builds a RepositoryResponse. The class holds only injected services and keeps no
 * state between calls.
 */
using Microsoft.Extensions.Logging;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Service.Common.ApiResponse;
using Ixtenex.Service.Common.CommonHandler;
using Ixtenex.Service.Common.CommonService;
using Ixtenex.Service.Common.Constants;
using System.Data;
using Ixtenex.Quantum.Api.Repositories.DataScripts;
using System.Data.SqlClient;

namespace Ixtenex.Quantum.Api.Repositories
{
    public class DashBoardRepository : IDashBoardRepository
    {
        private readonly ICommonEntityService _commonEntityService;
        private readonly ILogger<DashBoardRepository> _logger;
        private readonly ISqlParameterHelper _sqlParameterHelper;
        /// <summary>
        /// Supplies the caller's user id and channel id; every method awaits these on each call
        /// instead of taking them as arguments.
        /// </summary>
        private readonly IAuthenticationContext _authenticationContext;
        /// <summary>
        /// Turns the result of the output-parameter procedures into the RepositoryResponse that
        /// both update methods return.
        /// </summary>
        private readonly IRepositoryResponseHandler _responseHandler;

        public DashBoardRepository(ICommonEntityService commonEntityService, ILogger<DashBoardRepository> logger,
            ISqlParameterHelper sqlParameterHelper,IAuthenticationContext authenticationContext, IRepositoryResponseHandler responseHandler)
        {
            _commonEntityService = commonEntityService;
            _logger = logger;
            _sqlParameterHelper = sqlParameterHelper;
            _authenticationContext = authenticationContext;
            _responseHandler = responseHandler;
        }

        /// <summary>
        /// Returns the single string value the dashboard procedure produces for the date range and
        /// BE, exactly as ExecuteScalar hands it back; any parsing of that string is up to the
        /// caller.
        /// </summary>
        public async Task<string> GetDashBoardDetails(DashBoardRequest dashBoard)
        {
            try
            {
                var result = string.Empty;

                var sqlParameter = new List<SqlParameter>
                {
                    new ("@FromDate",dashBoard.FromDate),
                    new ("@ToDate",dashBoard.ToDate),
                };

                // Identity values are appended after the request values and come from the
                // authentication context, not from the DashBoardRequest.
                sqlParameter.Add(new("@User", await _authenticationContext.GetUserId()));
                sqlParameter.Add(new("@ChannelId", await _authenticationContext.GetChannelId()));
                sqlParameter.Add(new("@BE", dashBoard.Be));

                result = await _commonEntityService.ExecuteScalar<string>(DashBoardScripts.GetDashboardDetailsProcedure(), sqlParameter.ToArray(), true);

                return result;

            }
            catch (Exception ex)
            {
                // Only the message is logged; the bare throw rethrows the same exception with its
                // original stack trace, so callers still see the failure.
                _logger.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Fetches notifications of one type for a BE, scoped to the current channel and user; the
        /// type integer is passed to the procedure unchanged.
        /// </summary>
        public async Task<DataTable> GetNotification(int be,int type)
        {
            try
            {
                var result = new DataTable();

                var sqlParameter = new List<SqlParameter>
                {
                    new ("@Type",type),
                    new ("@BE",be),
                };

                sqlParameter.Add(new("@ChannelId", await _authenticationContext.GetChannelId()));
                sqlParameter.Add(new("@User", await _authenticationContext.GetUserId()));

                result = await _commonEntityService.ExecuteAndFetchDataTable(DashBoardScripts.GetNotificationProcedure(), sqlParameter.ToArray(), true);

                return result;

            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// This method and UpdateNotificationStatus send identical parameters and differ only in
        /// the procedure they run.
        /// </summary>
        public async Task<RepositoryResponse> UpdateNotification(UpdateNotificationRequest request)
        {
            try
            {
              

                var sqlParameter = new List<SqlParameter>
                {
                    new("@TransId",request.TransId),
                    new("@BE",request.BE),
                    new("@NotificationType",request.NotificationType)
                };

                sqlParameter.Add(new("@User", await _authenticationContext.GetUserId()));
                sqlParameter.Add(new("@ChannelId", await _authenticationContext.GetChannelId()));
                // @OutId and @OutMsg are declared as output parameters so the procedure can report
                // an id and a message of up to 500 Unicode characters; they carry no input value.
                sqlParameter.Add(new("@OutId", SqlDbType.BigInt) { Direction = ParameterDirection.Output });
                sqlParameter.Add(new("@OutMsg", SqlDbType.NVarChar, 500) { Direction = ParameterDirection.Output });

                var response = await _commonEntityService.ExecuteProcedureWithResult(DashBoardScripts.UpdateNotificationProcedure(), sqlParameter.ToArray());

                // The raw procedure result is not returned directly; the handler decides which
                // RepositoryResponse it becomes.
                return _responseHandler.ValidateFetchResults(response);

            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Works like GetNotification but without the type filter, so only BE, channel and user are
        /// sent to narrow the result.
        /// </summary>
        public async Task<DataTable> GetAllNotification(int be)
        {
            try
            {
                var result = new DataTable();

                var sqlParameter = new List<SqlParameter>
                {
                    new ("@BE",be),
                };

                sqlParameter.Add(new("@ChannelId", await _authenticationContext.GetChannelId()));
                sqlParameter.Add(new("@User", await _authenticationContext.GetUserId()));

                result = await _commonEntityService.ExecuteAndFetchDataTable(DashBoardScripts.GetAllNotificationProcedure(), sqlParameter.ToArray(), true);

                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Sends the same parameters as UpdateNotification, including the output pair, but runs the
        /// status procedure instead.
        /// </summary>
        public async Task<RepositoryResponse> UpdateNotificationStatus(UpdateNotificationRequest request)
        {
            try
            {


                var sqlParameter = new List<SqlParameter>
                {
                    new("@TransId",request.TransId),
                    new("@BE",request.BE),
                    new("@NotificationType",request.NotificationType)
                };

                sqlParameter.Add(new("@User", await _authenticationContext.GetUserId()));
                sqlParameter.Add(new("@ChannelId", await _authenticationContext.GetChannelId()));
                sqlParameter.Add(new("@OutId", SqlDbType.BigInt) { Direction = ParameterDirection.Output });
                sqlParameter.Add(new("@OutMsg", SqlDbType.NVarChar, 500) { Direction = ParameterDirection.Output });

                var response = await _commonEntityService.ExecuteProcedureWithResult(DashBoardScripts.UpdateNotificationStatusProcedure(), sqlParameter.ToArray());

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
