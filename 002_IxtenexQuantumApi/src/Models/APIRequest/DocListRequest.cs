/*
 * Document list query; Search starts as an empty string rather than null.
 */
using System;

namespace Ixtenex.Quantum.Api.Models.APIRequest
{
    public class DocListRequest
    {
        public string Search { get; set; } = string.Empty;
        public int Type { get; set; }
        public int BE { get; set; }
    }
}
