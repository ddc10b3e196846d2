/*
 * Purchase invoice payload made of an optional TransId, a BE, and a list of attachments. Each
 * attachment carries its own invoice number, date, file name and serial number.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixtenex.Quantum.Api.Models.APIRequest
{
	public class PurchaseInvoiceRequest
	{
		public int? TransId { get; set; }
		public int BE { get; set; }

		[Display(Description = "HIDEINSQLPARAMETER")]
		public List<InvoiceAttachment> Attachments { get; set; }
	}

	public class InvoiceAttachment
	{
		public int PINo { get; set; }

		[DataType(DataType.Date)]
		public DateTime PIDate { get; set; }
		public string FileName { get; set; }
		public int SLNo { get; set; }
	}
}
