/*
 * Reset token and new password, plus an EntityId that carries the HIDEINSQLPARAMETER tag.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixtenex.Quantum.Api.Models.APIRequest
{
    public class ResetPasswordRequest
    {
        public string Token { get; set; }
        public string NewPassword { get; set; }

        [Display(Description = "HIDEINSQLPARAMETER")]
        public int EntityId { get; set; }
    }
}
