/*
 * Two address payloads. AddressRequest carries a full address whose country, state and city are
 * integer ids rather than names. AddressDetailsRequest carries only Id, Customer and BE.
 */
namespace Ixtenex.Quantum.Api.Models.APIRequest
{
	public class AddressRequest
	{
		public int Id { get; set; }
		public int Customer { get; set; }
		public string ContactName { get; set; }
        public string CompanyName { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string Landmark { get; set; }
        public int Country { get; set; }
        public int State { get; set; }
        public int City { get; set; }
        public string PinCode { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public int BE { get; set; }
    }

    public class AddressDetailsRequest
    {
        /// <summary>
        /// Required on a non-nullable int always passes, because the value can't be null. A missing
        /// Id or Customer binds as 0 and is still accepted.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required]
        public int Id { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public int Customer { get; set; }
        public int BE { get; set; }
    }
}
