/*
 * Three purchase-order payloads. InvoiceRequest sends a link with a list of ids, and
 * ProccessPORequest acts on one id with remarks and a Type code. PurchaseOrderRequest carries a
 * full order header with a Body list of POBody lines. The header money fields and most line fields
 * are nullable, so omitted values stay null instead of becoming 0. Each nested list carries the
 * HIDEINSQLPARAMETER tag, which sets it apart from the scalar fields.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixtenex.Quantum.Api.Models.APIRequest
{
    public class InvoiceRequest
    {
        public string Link { get; set; }
        public int BE { get; set; }

		[Display(Description = "HIDEINSQLPARAMETER")]
		public List<IdTableType> IdCollection { get; set; }
    }

    public class ProccessPORequest
    {
        public int Id { get; set; }
        public int BE { get; set; }
        public string Remarks { get; set; }
        public int Type { get; set; }

    }

    public class PurchaseOrderRequest
	{
		public int TransId { get; set; }
		public string DocNo { get; set; }

		/// <summary>
		/// Date is nullable here, so an order sent without a date keeps null rather than the
		/// default DateTime value.
		/// </summary>
		[DataType(DataType.Date)]
		public DateTime? Date { get; set; }
		public string DocRef { get; set; }
		public string PaymentTerms { get; set; }
		public string WarrantyTerms { get; set; }
		public string Incoterms { get; set; }
		public bool? DeliveryAddressConsidered { get; set; }
		public string OtherDetails { get; set; }

		[DataType(DataType.Date)]
		public DateTime? SubmisionDeadLine { get; set; }
		public string DeliveryLocation { get; set; }
		public string DeliveryTime { get; set; }
		public int? Currency { get; set; }
		public int? Vendor { get; set; }
		public decimal? TaxRate { get; set; }
		public decimal? Tax { get; set; }
		public decimal? Shipping { get; set; }
		public decimal? Other { get; set; }
		public decimal? NetValue { get; set; }
		public decimal? Gross { get; set; }
		public int BE { get; set; }
		public decimal? FreightCharges { get; set; }
		public decimal? CustomDuty { get; set; }
		public decimal? InsuranceCharge { get; set; }

		[Display(Description = "HIDEINSQLPARAMETER")]
		public List<POBody> Body { get; set; }
	}

	public class POBody
	{
		/// <summary>
		/// BodyId and Slno are non-nullable, so they bind as 0 when a line omits them.
		/// </summary>
		public int BodyId { get; set; }
		public int Slno { get; set; }
		public int Product { get; set; }
		public int? PartNo { get; set; }
		public string Description { get; set; }
		public int? Manufacturer { get; set; }
		public int? Model { get; set; }
		public int? Type { get; set; }
		public int? UOM { get; set; }
		public decimal? RequiredQty { get; set; }
		public decimal? OfferedQty { get; set; }
        public decimal? AcceptanceQty { get; set; }
        public decimal? UnitPrice { get; set; }
		public decimal? Gross { get; set; }
		public decimal? Discount { get; set; }
		public decimal? DiscountAmount { get; set; }
		public decimal? AdditionalCharge1 { get; set; }
		public string Remarks { get; set; }
		public decimal? AdditionalCharge2 { get; set; }
		public string Comments { get; set; }
		public int? Status { get; set; }

		/// <summary>
		/// DataType(Date) is only metadata on this string. The text is bound exactly as sent and is
		/// never parsed or checked as a date.
		/// </summary>
		[DataType(DataType.Date)]
		public string DeliveryDate { get; set; }
	}
}
