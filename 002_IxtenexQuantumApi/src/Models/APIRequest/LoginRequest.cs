/*
 * Login payload with a login name and password, plus entity and channel ids.
 */
namespace Ixtenex.Quantum.Api.Models.APIRequest
{
	public class LoginRequest
	{
		public string LoginName { get; set; }
		public string Password { get; set; }
		public int EntityId { get; set; }
		public int ChannelId { get; set; }
	}
}
