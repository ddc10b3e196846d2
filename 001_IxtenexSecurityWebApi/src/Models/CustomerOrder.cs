/*
 * Customer, Order and Product are flat rows linked through iOrderId and iProductId. NestedData
 * groups one customer with its orders, and OrderWithProducts groups each order with its products.
 */
namespace Ixtenex.Security.WebApi.Models;

public class Customer
{
    public int iCustomerId { get; set; }
    public string? sCustomerName { get; set; }
    public int iOrderId { get; set; }
}

public class NestedData
{
    public Customer? Customer { get; set; }
    public IEnumerable<OrderWithProducts>? Orders { get; set; }
}

public class Order
{
    public int iOrderId { get; set; }
    public string? sOrderName { get; set; }
    public string? sOrderNo { get; set; }
    public int iProductId { get; set; }
}

public class OrderWithProducts
{
    public Order? Order { get; set; }
    public IEnumerable<Product>? Products { get; set; }
}

public class Product
{
    public int iProductId { get; set; }
    public string? sProductName { get; set; }
    /// <summary>
    /// An int, so unit prices carry no fractional part.
    /// </summary>
    public int nUnitPrice { get; set; }
}
