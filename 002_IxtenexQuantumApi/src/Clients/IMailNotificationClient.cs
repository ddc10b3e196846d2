/*
 * Declares sending an email model and getting back a string service result.
 */
using Ixtenex.Quantum.Api.Models;
using Ixtenex.Service.Common.Models;

namespace Ixtenex.Quantum.Api.Clients;

public interface IMailNotificationClient
{
    Task<ServiceResult<string>> SendEmail(EmailModel requestModel);
}
