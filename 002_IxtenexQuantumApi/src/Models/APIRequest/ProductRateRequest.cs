/*
 * Keys for a product-rate lookup. Required on the non-nullable ProductId and UnitId can't fail,
 * since omitted values bind as 0.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixtenex.Quantum.Api.Models.APIRequest
{
    public class ProductRateRequest
    {
        [Required]
        public int ProductId { get; set; }

        [Required]
        public int UnitId { get; set; }
        public int Currency { get; set; }
        public int Account { get; set; }
        public int BE { get; set; }
    }
}
