/*
 * Builds a nested view of customers, each carrying its orders, and each order carrying its
 * products, from three separate repository reads joined in memory. Customers are group-joined to
 * orders on iOrderId, and each order's products are those with the same iProductId. The result is
 * returned as an unevaluated LINQ query, so the joins run only when the caller enumerates it,
 * after all three reads have finished.
 */
using Microsoft.Extensions.Logging;
using Ixtenex.Security.WebApi.Models;
using System.Collections;
using System.Data;

namespace Ixtenex.Security.WebApi.Services
{
    public class CustomerService : ICustomerService
    {
        private readonly ILogger<CustomerService> _logger;
        private readonly ICustomerRepository _customerRepository;

        public CustomerService(ICustomerRepository customerRepository, ILogger<CustomerService> logger)
        {
            _customerRepository = customerRepository;
            _logger = logger;
        }
        public async Task<IEnumerable<NestedData>> GetCustomerDetails()
        {
            try
            {
                _logger.LogInformation("Fetching Customers with Orders and Products");

                var customers = await _customerRepository.GetAllCustomers();
              
                var orders = await _customerRepository.GetOrdersByCustomer(1);
            
                 var products = await _customerRepository.GetProductsByOrder(1);

                // A group join keeps every customer, even one with no matching order, which then
                // gets an empty Orders sequence. For example, a customer with iOrderId 5, given
                // orders with ids 5 and 7, gets only order 5.
                var groupedData = from customer in customers
                                  join order in orders on customer.iOrderId equals order.iOrderId into customerWithOrder
                                  select new NestedData
                                  {
                                      Customer = customer,
                                      Orders = customerWithOrder.Select(custOrder => new OrderWithProducts
                                      {
                                          Order = custOrder,
                                          Products = products.Where(product => custOrder.iProductId == product.iProductId)
                                      })
                                  };

                return groupedData;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                // Logs the message, then rethrows with `throw;` so the original stack trace
                // reaches the caller.
                throw;
            }
        }
    }

}
