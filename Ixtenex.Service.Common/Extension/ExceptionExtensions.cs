namespace Ixtenex.Service.Common.Extension
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The message of the innermost exception, which names the actual cause.
        /// </summary>
        public static string ExtractError(this Exception ex)
        {
            return ex.GetBaseException().Message;
        }
    }
}
