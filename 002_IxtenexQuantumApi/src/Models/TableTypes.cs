/*
 * Row types for ids, id and quantity pairs, and attachments. IdTableType fills the IdCollection
 * lists, and TransactionAttachment fills the attachment lists of the requests.
 */
namespace Ixtenex.Quantum.Api.Models
{
	public class IdQuantityTableType
	{
		public int Id { get; set; }
		public decimal? Qty { get; set; }
	}

	public class IdTableType
	{
		public int Id { get; set; }
	}

	public class TransactionAttachment
	{
		public int TransId { get; set; }
		public int TransdtId { get; set; }
		public int SlNo { get; set; }
		public int Type { get; set; }
		public string FileName { get; set; }
	}
}
