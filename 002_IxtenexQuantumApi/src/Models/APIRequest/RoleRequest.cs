/*
 * Role with a name and a Details list of screen id and action id pairs.
 */
namespace Ixtenex.Quantum.Api.Models.APIRequest
{
	public class RoleRequest
	{
		public int Id { get; set; }
		public string Name { get; set; }

		public List<RoleBody> Details { get; set; }
	}

	public class RoleBody
	{
		public int ScreenId { get; set; }
		public int ActionId { get; set; }
	}
}
