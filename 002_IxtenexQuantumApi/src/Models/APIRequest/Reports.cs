/*
 * Report filter payloads. ReportRequest holds the shared date range, paging, BE and Search values,
 * and each report type derives from it to add its own filters. VendorStatementReport stands apart:
 * it repeats paging and Search but takes only an end date and a vendor.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixtenex.Quantum.Api.Models.APIRequest
{
	public class ReportRequest
	{
		[DataType(DataType.Date)]
		public DateTime FromDate { get; set; }

		[DataType(DataType.Date)]
		public DateTime ToDate { get; set; }
		public int PageNo { get; set; }
		public int PageSize { get; set; }
		public int BE { get; set; }
		/// <summary>
		/// Search starts as an empty string, so it is null only when the client explicitly sends
		/// null.
		/// </summary>
		public string Search { get; set; } = "";
	}

	public class QuotationReport : ReportRequest
	{
		public int? Quotation { get; set; }
		public int? Vendor { get; set; }
		/// <summary>
		/// Status is a byte, so a value below 0 or above 255 fails to bind.
		/// </summary>
		public byte Status { get; set; }
		public int? Revision { get; set; }
	}

	public class PurchaseOrderReport : ReportRequest
	{
		public int? PO { get; set; }
		public int? Vendor { get; set; }
		public byte Status { get; set; }
	}

	public class RFQReport : ReportRequest
	{
		public int? PR { get; set; }
		public int? Vendor { get; set; }
		public byte Status { get; set; }
	}

	public class PurchaseRequestReport : ReportRequest
	{
		public byte Status { get; set; }
	}
	public class VendorStatementReport
	{
		public int? Vendor { get; set; }

		[DataType(DataType.Date)]
		public DateTime ToDate { get; set; }
		public int PageNo { get; set; }
		public int PageSize { get; set; }
		public int BE { get; set; }
		public string Search { get; set; } = "";
	}
	public class LogReport : ReportRequest
	{
		public int? DocType { get; set; }
		public int? Actions { get; set; }
		public int? SelectedUser { get; set; }
	}

    public class UnpostedReport : ReportRequest
    {
		[Display(Description = "HIDEINSQLPARAMETER")]
		public Enums.DocType DocType { get; set; }
    }
}
