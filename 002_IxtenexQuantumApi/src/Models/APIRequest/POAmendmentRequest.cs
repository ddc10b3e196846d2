/*
 * Transaction id and BE for a purchase-order amendment call.
 */
namespace Ixtenex.Quantum.Api.Models.APIRequest
{
	public class POAmendmentRequest
	{
		public int TransId { get; set; }
		public int BE { get; set; }
	}
}
