/*
 * Service contract for dashboard details and notifications. Its members match the dashboard
 * repository's one for one in name and types, declared in a different order.
 */
using System.Data;
using System.Threading.Tasks;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Service.Common.ApiResponse;

namespace Ixtenex.Quantum.Api.Services;

public interface IDashBoardService
{
    Task<string> GetDashBoardDetails(DashBoardRequest dashBoard);
    Task<DataTable> GetNotification(int be, int type);
    Task<DataTable> GetAllNotification(int be);
    Task<RepositoryResponse> UpdateNotification(UpdateNotificationRequest request);
    Task<RepositoryResponse> UpdateNotificationStatus(UpdateNotificationRequest request);
}
