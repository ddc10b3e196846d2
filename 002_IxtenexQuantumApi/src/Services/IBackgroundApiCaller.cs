/*
 * Triggers Focus posting, which is awaited for a status and message, and Focus deletion, which
 * returns void and cannot be awaited.
 */
using System.Threading.Tasks;

namespace Ixtenex.Quantum.Api.Services;

public interface IBackgroundApiCaller
{
    Task<(string status, string message)> TriggerFocusPostingForResponse(int transId, int docType, int be, string token);
    void TriggerDeleteInFocus(int transId, int docType, int be, string token);
    Task<(string status, string message)> TriggerFocusPostingForGsg(int transId, int docType, int be, int countryId, string token);
}
