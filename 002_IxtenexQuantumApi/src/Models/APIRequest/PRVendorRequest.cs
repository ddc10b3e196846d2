/*
 * Vendor lookup query keyed by HeaderId_PR; Search starts empty rather than null, and the ints
 * start at 0.
 */
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace Ixtenex.Quantum.Api.Models.APIRequest
{
    public class PRVendorRequest
    {
        public string Search { get; set; } = string.Empty;
        public int HeaderId_PR { get; set; }
        public int BE { get; set; }
    }
}
