/*
 * Groups several MultiTransactionAttachment entries under one transaction id, DocType and BE. It
 * also defines AttachmentTableType, a flat row of serial number, file name, detail id and type.
 */
using Ixtenex.Quantum.Api.Enums;
using Ixtenex.Service.Common.Models;

namespace Ixtenex.Quantum.Api.Models.APIRequest
{
    public class TransactionAttachmentRequest
    {
        public int TransId { get; set; }
        public DocType DocType { get; set; }
        public int BE { get; set; }
        public List<MultiTransactionAttachment> AttachmentsRequest { get; set; }
    }
    public class AttachmentTableType
    {

        public int SLNo { get; set; }
        public string FileName { get; set; }
        public int TransDtId { get; set; }
        public int Type { get; set; }
    }
}
