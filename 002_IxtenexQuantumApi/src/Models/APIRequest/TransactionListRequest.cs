/*
 * List query whose nullable TransId and Type start at 0, not null, so an unset value reaches
 * consumers as 0.
 */
using Ixtenex.Quantum.Api.Enums;

namespace Ixtenex.Quantum.Api.Models.APIRequest
{
    public class TransactionListRequest
    {
        public DocType docType { get; set; }
        public int BE { get; set; }
        public string Search { get; set; } = string.Empty;
        public int? TransId { get; set; } = 0;
        public int? Type { get; set; } = 0;
    }
}
