namespace Ixtenex.Quantum.Api.Models.APIRequest
{
    /// <summary>
    /// Filters of the product list; page, size and search apply to the cached list. RefreshFlag
    /// defaults to true, as in SummaryRequest.
    /// </summary>
    public class ProductSummaryRequest
    {
        public int Be { get; set; }
        public int Category { get; set; }
        public int? SubCategory { get; set; }
        public int? ItemBrand { get; set; }
        public int? Type { get; set; }
        public int PageNumber { get; set; }
        public int PageSize { get; set; }
        public string? Search { get; set; }
        public bool RefreshFlag { get; set; } = true;
    }
}
