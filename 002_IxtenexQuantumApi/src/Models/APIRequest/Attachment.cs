/*
 * Optional attachment metadata: file name, reference, serial number and type, each nullable.
 */
namespace Ixtenex.Quantum.Api.Models.APIRequest
{
    public class Attachment
    {
        public string? FileName { get; set; }
        public string? RefNo { get; set; }
        public int? SlNo { get; set; }
        public int? AttachType { get; set; }
    }
}
