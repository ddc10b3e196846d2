/*
 * Pairs a document type number with a level, both plain ints.
 */
namespace Ixtenex.Quantum.Api.Models.APIRequest
{
    public class UserDocMapRequest
    {
        public int DocType { get; set; }
        public int Level { get; set; }
    }
}
