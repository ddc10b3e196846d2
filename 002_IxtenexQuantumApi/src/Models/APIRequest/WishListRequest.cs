/*
 * Wish-list entry with a decimal quantity; Customer, Remarks and BE are optional and start null.
 */
namespace Ixtenex.Quantum.Api.Models.APIRequest
{
    public class WishListRequest
    {
        public int TransId { get; set; }
        public int Product { get; set; }
        public decimal Quantity { get; set; }
        public int? Customer { get; set; }
        public string? Remarks { get; set; }
        public int? BE { get; set; }
    }
}
