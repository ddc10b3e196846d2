/*
 * Declares one asynchronous operation that returns a string wrapped in a service result.
 */
using System.Net.Http.Headers;
using Ixtenex.Service.Common.Models;

namespace Ixtenex.Quantum.Api.Clients;

public interface IClientKeyEnroller {
    Task<ServiceResult<string>> GetEncryptedUniqueId();
}
