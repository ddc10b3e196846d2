/*
 * Paged summary queries for two document families, one keyed by DocType and the other by
 * GsgDocType. Only the first has a Type filter.
 */
namespace Ixtenex.Quantum.Api.Models.APIRequest
{
    public class SummaryRequest
    {
        public Enums.DocType DocType {  get; set; }
        public int Be { get; set; }
        public int PageNumber { get; set; }
        public int PageSize { get; set; }
        public string? Search { get; set; }
        public int? Type { get; set; }
        /// <summary>
        /// RefreshFlag starts as true, so it reads true unless the client sends false.
        /// </summary>
        public bool RefreshFlag { get; set; } = true;
    }

    public class GsgSummaryRequest
    {
        public Enums.GsgDocType DocType { get; set; }
        public int Be { get; set; }
        public int PageNumber { get; set; }
        public int PageSize { get; set; }
        public string? Search { get; set; }
        public bool RefreshFlag { get; set; } = true;
    }
}
