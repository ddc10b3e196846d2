/*
 * Purchase request payload with attachments at two levels. PurchaseRequest holds the header
 * values, a Body list of PurchaseRequestBody lines and its own Attachments, while each line holds
 * its own BodyAttachments. Both levels reuse TransactionAttachment, which carries TransId,
 * TransdtId, SlNo, Type and FileName.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixtenex.Quantum.Api.Models.APIRequest
{
	public class PurchaseRequest
	{
		public int TransId { get; set; }
		public string DocNo { get; set; }

		[DataType(DataType.Date)]
		public DateTime Date { get; set; }
		public int Department { get; set; }
		public int Company { get; set; }
		public int Category { get; set; }
		public int BusinessUnit { get; set; }
		public int Project { get; set; }
		public int Priority { get; set; }
		public string Remarks { get; set; }
		/// <summary>
		/// Draft is a plain bool, so a request that omits it binds as false.
		/// </summary>
		public bool Draft { get; set; }

		/// <summary>
		/// ExpectedDeliveryDate is nullable, unlike Date, which falls back to the default DateTime
		/// value when omitted.
		/// </summary>
		[DataType(DataType.Date)]
		public DateTime? ExpectedDeliveryDate { get; set; }
		public string DeliveryInstructions { get; set; }
		public int BE { get; set; }
		public int? Requestedby { get; set; }
		public int? RecipientIssueBy { get; set; }

		[Display(Description = "HIDEINSQLPARAMETER")]
		public List<PurchaseRequestBody> Body { get; set; }

		[Display(Description = "HIDEINSQLPARAMETER")]
		public List<TransactionAttachment> Attachments { get; set; }
	}

	public class PurchaseRequestBody
	{
		public int TransId { get; set; }
		public int Product { get; set; }
		public string Description { get; set; }
		public int? PartNo { get; set; }
		public int? Manufacturer { get; set; }
		public int? Model { get; set; }
		public int? MakeType { get; set; }
		public decimal? Qty { get; set; }
		public int? Unit { get; set; }
		public string Remarks { get; set; }

		[Display(Description = "HIDEINSQLPARAMETER")]
		public List<TransactionAttachment> BodyAttachments { get; set; }
	}
}
