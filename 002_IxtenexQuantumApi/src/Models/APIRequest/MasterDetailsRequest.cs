/*
 * Three integer keys, Id, TagId and BE, for a master-details lookup.
 */
namespace Ixtenex.Quantum.Api.Models.APIRequest
{
    public class MasterDetailsRequest
    {
        public int Id { get; set; }
        public int TagId { get; set; }
        public int BE { get; set; }
    }

}
