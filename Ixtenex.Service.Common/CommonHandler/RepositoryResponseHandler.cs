using Ixtenex.Service.Common.ApiResponse;
using Ixtenex.Service.Common.Enums;

namespace Ixtenex.Service.Common.CommonHandler
{
    /// <summary>
    /// Sets ErrorType from @OutId and hands back the same ProcedureResponse:
    /// OutId &gt; 0 Success (the id of the saved or removed record), 0 Validation (invalid or not
    /// found), -1 Conflict (duplicate, in use), below -1 DatabaseError (a database failure caught
    /// by the procedure, its text in @OutMsg).
    /// </summary>
    public interface IRepositoryResponseHandler
    {
        RepositoryResponse ValidateFetchResults(ProcedureResponse response);
    }

    public class RepositoryResponseHandler : IRepositoryResponseHandler
    {
        public RepositoryResponse ValidateFetchResults(ProcedureResponse response)
        {
            response.ErrorType = response.OutputId switch
            {
                > 0 => ErrorType.Success,
                0 => ErrorType.Validation,
                -1 => ErrorType.Conflict,
                _ => ErrorType.DatabaseError
            };
            return response;
        }
    }
}
