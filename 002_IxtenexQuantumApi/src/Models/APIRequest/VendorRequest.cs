using System.ComponentModel.DataAnnotations;

namespace Ixtenex.Quantum.Api.Models.APIRequest
{
    /// <summary>
    /// Supplier self-registration. The scalar fields become procedure parameters; the bank and
    /// attachment lists travel as table-valued parameters of their own.
    /// </summary>
    public class VendorRequest
    {
        public int Id { get; set; }
        public string CompanyName { get; set; }
        public int Country { get; set; }
        public string? Phone { get; set; }
        public string? Contact { get; set; }
        public string Email { get; set; }

        [Display(Description = "HIDEINSQLPARAMETER")]
        public List<BankDetails>? Body { get; set; }

        [Display(Description = "HIDEINSQLPARAMETER")]
        public List<Attachment>? Attachments { get; set; }
    }
}
