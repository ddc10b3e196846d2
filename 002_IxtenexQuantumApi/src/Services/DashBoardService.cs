/*
 * Passes dashboard and notification calls straight to the injected repository. Each method awaits
 * the repository method of the same name with the same arguments and returns its result unchanged,
 * with no validation, mapping or error handling of its own.
 */
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Quantum.Api.Repositories;
using Ixtenex.Service.Common.ApiResponse;
using System.Data;

namespace Ixtenex.Quantum.Api.Services
{
    public class DashBoardService : IDashBoardService
    {
        private readonly IDashBoardRepository _dashBoardRepository;

        public DashBoardService(IDashBoardRepository dashBoardRepository)
        {
            _dashBoardRepository = dashBoardRepository;
        }

        /// <summary>
        /// The dashboard data comes back as the repository's string, unparsed.
        /// </summary>
        public async Task<string> GetDashBoardDetails(DashBoardRequest dashBoard)
        {
            return await _dashBoardRepository.GetDashBoardDetails(dashBoard);
        }

        public async Task<DataTable> GetNotification(int be, int type)
        {
            return await _dashBoardRepository.GetNotification(be, type);
        }

        public async Task<RepositoryResponse> UpdateNotification(UpdateNotificationRequest request)
        {

            return await _dashBoardRepository.UpdateNotification(request);
        }
        /// <summary>
        /// Unlike GetNotification, only the be value is forwarded, with no type argument.
        /// </summary>
        public async Task<DataTable> GetAllNotification(int be)
        {

            return await _dashBoardRepository.GetAllNotification(be);
        }

        public async Task<RepositoryResponse> UpdateNotificationStatus(UpdateNotificationRequest request)
        {

            return await _dashBoardRepository.UpdateNotificationStatus(request);
        }
    }
}
