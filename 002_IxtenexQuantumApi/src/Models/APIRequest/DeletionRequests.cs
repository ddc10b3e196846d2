/*
 * Payloads for updating a notification, deleting an uploaded file, deleting transaction
 * attachments and deleting transactions in bulk. The two bulk deletes differ only in the enum of
 * DocType, one using DocType and the other GsgDocType. Both take their targets as a list of ids.
 */
using Ixtenex.Quantum.Api.Enums;
using Ixtenex.Service.Common.Enums;

namespace Ixtenex.Quantum.Api.Models.APIRequest
{
	public class UpdateNotificationRequest
	{
		public int NotificationType { get; set; }
		public int TransId { get; set; }
		public int BE { get; set; }
	}

	public class DeleteFileRequest
	{
		public int Id { get; set; }
		public string FileName { get; set; }
		public FieldType FieldType { get; set; }
	}

	public class DeleteTransactionAttachments
	{
		public int TransId { get; set; }
		public int TransdtId { get; set; }
		public DocType DocType { get; set; }
		public int SlNo { get; set; }
		public int Type { get; set; }
		public int BE { get; set; }
		public string FileName { get; set; }
	}

	public class DeleteTransactionRequest
	{
		public DocType DocType { get; set; }
		public int BE { get; set; }
		public List<IdTableType> IdCollection { get; set; }
	}
	public class DeleteGsgTransactionRequest
	{
		public GsgDocType DocType { get; set; }
		public int BE { get; set; }
		public List<IdTableType> IdCollection { get; set; }
	}
}
