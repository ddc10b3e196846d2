/*
 * Quotation payloads. QuotationNegotiationRequest sends comments for one vendor, and
 * QuotationAuthorizeRequest carries a bool action with remarks and an optional PR reference.
 * QuotationRequest carries a full quotation header with a Body list of QuotationBody lines and its
 * own Attachments. Each line also has Attachments, so files attach at both levels. The header and
 * line fields mostly match PurchaseOrderRequest and POBody, with added RFQ, approval, draft and PR
 * fields.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixtenex.Quantum.Api.Models.APIRequest
{
	public class QuotationNegotiationRequest
	{
		public int Id { get; set; }
		public int Vendor { get; set; }
		public int BE { get; set; }
		public string Comments { get; set; }
	}

	public class QuotationAuthorizeRequest
	{
		public int Id { get; set; }
		public int BE { get; set; }
		public string Remarks { get; set; }
		/// <summary>
		/// ActionType is a non-nullable bool, so an omitted value binds as false.
		/// </summary>
		public bool ActionType { get; set; }
		public int? PrHeaderId { get; set; }
		public string PrNo { get; set; }
	}

	public class QuotationRequest
	{
		public int TransId { get; set; }
		public int HeaderId { get; set; }
		public string DocNo { get; set; }
		public string RFQNo { get; set; }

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
		public int? Approve { get; set; }
		public string Remark { get; set; }
		public decimal? TaxRate { get; set; }
		public decimal? Tax { get; set; }
		public decimal? Shipping { get; set; }
		public decimal? Other { get; set; }
		public decimal? NetValue { get; set; }
		public decimal? Gross { get; set; }
		/// <summary>
		/// BE is nullable here, unlike the int BE of PurchaseOrderRequest, so a missing value stays
		/// null.
		/// </summary>
		public int? BE { get; set; }
		public decimal? FreightCharges { get; set; }
		public decimal? CustomDuty { get; set; }
		public decimal? InsuranceCharge { get; set; }
		/// <summary>
		/// Draft is non-nullable and binds as false when omitted.
		/// </summary>
		public bool Draft { get; set; }
		/// <summary>
		/// PrHeaderId and PrNo repeat the PR reference that QuotationAuthorizeRequest also carries.
		/// </summary>
		public int? PrHeaderId { get; set; }
		public string PrNo { get; set; }

		[Display(Description = "HIDEINSQLPARAMETER")]
		public List<QuotationBody> Body { get; set; }

		[Display(Description = "HIDEINSQLPARAMETER")]
		public List<TransactionAttachment> Attachments { get; set; }
	}

	public class QuotationBody
	{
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
		/// DeliveryDate is a plain string with no date metadata, so it is bound as sent without
		/// parsing.
		/// </summary>
		public string DeliveryDate { get; set; }

		[Display(Description = "HIDEINSQLPARAMETER")]
		public List<TransactionAttachment> Attachments { get; set; }
	}
}
