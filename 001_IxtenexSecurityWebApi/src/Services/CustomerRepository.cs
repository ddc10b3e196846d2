/*
 * Reads customer, order and product data through ICommonEntityService, either as a DataTable from
 * the View_01_CustomerDetails view or as typed lists from GetAllEntitiesAsync, which returns rows
 * as Customer, Order or Product objects. The SQL is written inline here rather than taken from the
 * DataScripts classes. Only GetCustomerDetails wraps its call in logging and rethrow; the other
 * methods let exceptions pass straight to the caller.
 */
using Ixtenex.Security.WebApi.CommonService;
using Ixtenex.Security.WebApi.Models;
using System.Data;
using System.Data.SqlClient;

namespace Ixtenex.Security.WebApi.Services
{
    public class CustomerRepository : ICustomerRepository
    {
        private readonly IDbTransactionService _dbTransactionService;
        private readonly ICommonEntityService _commonEntityService;
        private readonly ILogger<CustomerRepository> _logger;

        public CustomerRepository(ICommonEntityService commonEntityService, IDbTransactionService dbTransactionService, ILogger<CustomerRepository> logger)
        {
            _commonEntityService = commonEntityService;
            _dbTransactionService = dbTransactionService;
            _logger = logger;
        }

        public async Task<DataTable> GetCustomerDetails()
        {
            try
            {
                _logger.LogInformation($"Fetching Customer deatails ");
                var customer = new DataTable();

                // Plain SQL over the view with no parameters, so every row and column of the view
                // comes back.
                var query = "SELECT * FROM View_01_CustomerDetails";
                customer = await _commonEntityService.GetDataTable(query);
                return customer;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }
        public async Task<IEnumerable<Customer>> GetAllCustomers()
        {
            // Maps every Customers row to a Customer with no filter.
            return await _commonEntityService.GetAllEntitiesAsync<Customer>("SELECT * FROM Customers");
        }
        public async Task<IEnumerable<Order>> GetOrdersByCustomer(int customerId)
        {
            var parameters = new List<SqlParameter>
              {
                  new("@iCustomerId", customerId),
              };
            return await _commonEntityService.GetAllEntitiesAsync<Order>("select * from Orders");
        }
        public async Task<IEnumerable<Product>> GetProductsByOrder(int productId)
        {
            var parameters = new List<SqlParameter>
              {
                  new("@iCustomerId", productId),
              };
            return await _commonEntityService.GetAllEntitiesAsync<Product>("select * from Products");
        }
        /// <summary>
        /// Picks three SQL statements by customerId: above zero, each query is narrowed through
        /// Customers.iCustomerId, walking from Customers to Orders by iOrderId and from Orders to
        /// Products by iProductId; zero or below, including the default, every row of each table is
        /// read.
        /// </summary>
        public async Task<IEnumerable<Customer>> GetCustomerNestedData(int customerId = 0)
        {
            var optionList = new List<string>();
            if (customerId > 0)
            {
                optionList = new List<string>
                {
                     "SELECT * FROM Customers where iCustomerId=@iCustomerId",
                     "select * from Orders where iOrderId in (select distinct iOrderId from Customers where iCustomerId=@iCustomerId)",
                     "select * from Products where  iProductId in (select distinct iProductId from Orders where iOrderId in (select distinct iOrderId from Customers where iCustomerId=@iCustomerId))"
                };
            }
            else
            {
                optionList = new List<string>
                {
                    "SELECT * FROM Customers",
                    "select * from Orders",
                    "select * from Products",
                };
            }
            // Each call gets its own new @iCustomerId parameter, also sent to the unfiltered
            // queries that never reference it. With customerId 7, this returns the Customers rows
            // whose iCustomerId is 7.
            var customers = await _commonEntityService.GetAllEntitiesAsync<Customer>(optionList[0], [new SqlParameter("@iCustomerId", customerId)]);
            var ordersList =await _commonEntityService.GetAllEntitiesAsync<Order>(optionList[1], [new SqlParameter("@iCustomerId", customerId)]);

            var productsList = await _commonEntityService.GetAllEntitiesAsync<Product>(optionList[2], [new SqlParameter("@iCustomerId", customerId)]);
            
            return customers;
        }
    }
}
