/*
 * Sales order payload in which OrderRequest holds the header values and a Body list of
 * OrderRequestBody lines. Most header choices and every line amount are nullable, so values a
 * client omits bind as null rather than 0. Only TransId, Date, Country and each line's Product are
 * non-nullable, and these fall back to 0 or the default date.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixtenex.Quantum.Api.Models.APIRequest
{
    public class OrderRequest
    {
        public int TransId { get; set; }

        [DataType(DataType.Date)]
        public DateTime Date { get; set; }
        public int Country { get; set; }
        public int? BE { get; set; }
        public int? iCustomer { get; set; }
        public string DeliveryAddress { get; set; }
		public string EventName { get; set; }
		public string Remarks { get; set; }
        public int? DiscountType { get; set; }
        public int? PayTerms { get; set; }
        public string DiscountCouponRef { get; set; }
        public string DiscountRef { get; set; }
        public int? SampleRequestBy { get; set; }
        public string DeliveryTerms { get; set; }

        [DataType(DataType.Date)]
        public DateTime? DeliveryDate { get; set; }

        /// <summary>
        /// The Display attribute holds the HIDEINSQLPARAMETER tag instead of a caption, which sets
        /// this nested list apart from the scalar header fields.
        /// </summary>
        [Display(Description = "HIDEINSQLPARAMETER")]
        public List<OrderRequestBody> Body { get; set; }
    }

    public class OrderRequestBody
    {
        public int? TransId { get; set; }
        public int Product { get; set; }
        public decimal? Qty { get; set; }
        public int? HeaderId { get; set; }
        public int? VoucherType { get; set; }
        public decimal? Rate { get; set; }
        public int? Unit { get; set; }
        public decimal? Vat { get; set; }
        public decimal? Addcharges { get; set; }
        public decimal? Discount { get; set; }
        public decimal? DiscountAmt { get; set; }
        public string DiscountRemarks { get; set; }
        public string Remarks { get; set; }
    }
}
