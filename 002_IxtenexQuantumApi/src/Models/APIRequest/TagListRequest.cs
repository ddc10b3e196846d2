/*
 * Tag list query in which only Type is nullable, so an unset Type stays null while the other ints
 * default to 0.
 */
using System;

namespace Ixtenex.Quantum.Api.Models.APIRequest
{
    public class TagListRequest
    {
        public string Search { get; set; } = string.Empty;
        public int TagId { get; set; }
        public int LanguageId { get; set; }
        public int BE { get; set; }
        public int? Type { get; set; }
    }
}
