/*
 * Plain bank account fields; none has a default, so each starts null.
 */
namespace Ixtenex.Quantum.Api.Models.APIRequest
{
    public class BankDetails
    {
        public string BankName { get; set; }
        public string AccountNo { get; set; }
        public string SwiftCode { get; set; }
    }
}
