/*
 * Customer data contract: customer details come back as a DataTable, plus typed lists of
 * customers, one customer's orders, and products looked up by an integer id.
 */
using Microsoft.AspNetCore.Mvc;
using Ixtenex.Security.WebApi.Models;
using System.Data;

namespace Ixtenex.Security.WebApi.Services
{
    public interface ICustomerRepository
    {
        Task<DataTable> GetCustomerDetails();

        Task<IEnumerable<Customer>> GetAllCustomers();

        Task<IEnumerable<Order>> GetOrdersByCustomer(int customerId);

        Task<IEnumerable<Product>> GetProductsByOrder(int productId);

    }
}
