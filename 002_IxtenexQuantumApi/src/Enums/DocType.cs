/*
 * Document kinds numbered 0 to 6 by declaration order, so reordering them changes their values.
 */
namespace Ixtenex.Quantum.Api.Enums;

public enum DocType
{
    Vendor,
    PR,
    RFQ,
    Quotation,
    PO,
    QuotationHS,
    PI
}
