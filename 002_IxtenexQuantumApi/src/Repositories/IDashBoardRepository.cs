/*
 * Data-access contract for dashboard details, returned as a string, and for notifications, which
 * are read as data tables by be value and type and updated through repository responses.
 */
using System.Data;
using System.Threading.Tasks;
using Ixtenex.Quantum.Api.Models;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Service.Common.ApiResponse;

namespace Ixtenex.Quantum.Api.Repositories;

public interface IDashBoardRepository
{
    Task<string> GetDashBoardDetails(DashBoardRequest dashBoard);
    Task<DataTable> GetNotification(int be, int type);
    Task<RepositoryResponse> UpdateNotification(UpdateNotificationRequest request);
    Task<DataTable> GetAllNotification(int be);
    Task<RepositoryResponse> UpdateNotificationStatus(UpdateNotificationRequest request);
}
