/*
 * Product, warehouse and BE ids for a stock query.
 */
namespace Ixtenex.Quantum.Api.Models.APIRequest
{
    public class StockRequest
    {
        public int Product { get; set; }
        public int Warehouse { get; set; }
        public int BE { get; set; }
    }
}
