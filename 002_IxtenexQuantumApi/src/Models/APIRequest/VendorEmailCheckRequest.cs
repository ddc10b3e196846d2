/*
 * Email check query; Email has no default and starts null.
 */
using System;

namespace Ixtenex.Quantum.Api.Models.APIRequest
{
    public class VendorEmailCheckRequest
    {
        public string Email { get; set; }
        public int Type { get; set; }
        public int BE { get; set; }
    }
}
