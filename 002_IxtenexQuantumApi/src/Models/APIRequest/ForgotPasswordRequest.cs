/*
 * Login name and link for a forgotten-password request. Unlike the other two members, EntityId
 * carries the HIDEINSQLPARAMETER tag.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixtenex.Quantum.Api.Models.APIRequest
{
	public class ForgotPasswordRequest
	{
		public string LoginName { get; set; }
		public string Link { get; set; }

		[Display(Description = "HIDEINSQLPARAMETER")]
		public int EntityId { get; set; }
	}
}
