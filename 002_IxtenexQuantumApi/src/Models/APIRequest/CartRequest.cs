/*
 * Flat cart payload in which one request holds both header values and a single product line with
 * its quantity, rate, unit and amounts. Because there is one Product field, each product needs its
 * own request.
 */
namespace Ixtenex.Quantum.Api.Models.APIRequest
{
    public class CartRequest
    {
        public int TransId { get; set; }

        /// <summary>
        /// DataType(Date) is only format metadata, so the bound DateTime keeps any time part the
        /// client sends.
        /// </summary>
        [System.ComponentModel.DataAnnotations.DataType(System.ComponentModel.DataAnnotations.DataType.Date)]
        public DateTime Date { get; set; }
        public int Customer { get; set; }
        public int Warehouse { get; set; }
        public string Remarks { get; set; }
        public int DiscountType { get; set; }
        public string DiscountCouponRef { get; set; }
        public string DiscountRef { get; set; }
        public int SampleRequestedBy { get; set; }
        public int Product { get; set; }
        public decimal Qty { get; set; }
        public decimal Rate { get; set; }
        public int Unit { get; set; }
        public decimal TotalRate { get; set; }
        public decimal AddCharges { get; set; }
        public decimal Discount { get; set; }
        public decimal DiscountAmt { get; set; }
        public string DiscountRemarks { get; set; }
        /// <summary>
        /// BE is nullable here, so an omitted value binds as null rather than 0.
        /// </summary>
        public int? BE { get; set; }
    }
}
