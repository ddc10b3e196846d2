/*
 * Approval input with an id, a status, a BE value and optional remarks, plus an optional
 * LoginLink.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixtenex.Quantum.Api.Models.APIRequest
{
    public class VendorApproveRequest
    {
        public int Id { get; set; }
        public int Status { get; set; }
        public int BE { get; set; }
        public string? Remarks { get; set; }

        /// <summary>
        /// LoginLink is the only property here tagged through the Display attribute's Description.
        /// </summary>
        [Display(Description = "HIDEINSQLPARAMETER")]
        public string? LoginLink { get; set; }
    }
}
