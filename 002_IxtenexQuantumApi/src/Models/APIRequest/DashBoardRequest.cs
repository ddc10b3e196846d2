/*
 * Date range and BE for a dashboard query. Both dates are ordinary DateTime values that carry
 * date-only display metadata.
 */
using System.ComponentModel.DataAnnotations;

namespace Ixtenex.Quantum.Api.Models.APIRequest
{
    public class DashBoardRequest
    {
        [DataType(DataType.Date)]
        public DateTime FromDate { get; set; }

        [DataType(DataType.Date)]
        public DateTime ToDate { get; set; }
        public int Be { get; set; }
    }
}
