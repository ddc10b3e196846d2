/*
 * Product and BE filter with a Search text that defaults to empty rather than null.
 */
namespace Ixtenex.Quantum.Api.Models.APIRequest
{
	public class ProductUnitRequest
	{
		public int Product { get; set; }
		public int BE { get; set; }
		public string Search { get; set; } = string.Empty;
	}
}
