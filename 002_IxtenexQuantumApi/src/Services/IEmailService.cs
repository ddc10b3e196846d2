/*
 * Takes a repository response and returns it paired with a sent flag.
 */
using System.Threading.Tasks;
using Ixtenex.Service.Common.ApiResponse;


namespace Ixtenex.Quantum.Api.Services;

public interface IEmailService
{
    Task<(RepositoryResponse repositoryResponse, bool isSent)> EmailContent(RepositoryResponse response);
}
