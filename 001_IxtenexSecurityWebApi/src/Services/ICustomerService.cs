/*
 * Contract returning customer details as NestedData items rather than as a flat DataTable.
 */
using Microsoft.AspNetCore.Http.HttpResults;
using Ixtenex.Security.WebApi.Models;

namespace Ixtenex.Security.WebApi.Services
{
    public interface ICustomerService
    {
        Task<IEnumerable<NestedData>> GetCustomerDetails();
    }
}
