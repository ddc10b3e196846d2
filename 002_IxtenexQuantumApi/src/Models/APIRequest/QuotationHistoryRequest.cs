namespace Ixtenex.Quantum.Api.Models.APIRequest
{
    /// <summary>
    /// Revision history of one quotation; page, size and search apply to the cached list.
    /// </summary>
    public class QuotationHistoryRequest
    {
        [System.ComponentModel.DataAnnotations.Range(1, int.MaxValue, ErrorMessage = "Please provide a valid Id.")]
        public int Id { get; set; }
        public int Be { get; set; }
        public int PageNumber { get; set; }
        public int PageSize { get; set; }
        public string? Search { get; set; }
        public bool RefreshFlag { get; set; } = true;
    }
}
