/*
 * Builds a stored procedure's parameter list from a request object by reflection. The list starts
 * from the caller's extra parameters, so an extra parameter beats a property of the same name.
 * Each readable property then adds one parameter: structured for a DataTable or a collection, a
 * plain value for a simple type. Properties of any other type are skipped. Collections are
 * converted through Utils.ToTableValuedParameter, closed over the element type at run time. @User
 * and the two outputs come last, and the caller reads @OutId and @OutMsg after execution.
 */
using System.Collections;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using Ixtenex.Service.Common.CommonService;
using Ixtenex.Service.Common.UtilityManager;

namespace Ixtenex.Service.Common.CommonHandler
{
    /// <summary>
    /// Builds procedure parameters from a request model.
    /// </summary>
    public interface ISqlParameterHelper
    {
        /// <summary>
        /// The extra parameters first, then @PropertyName for each public property of the request
        /// (lists become table-valued parameters, empty ones null; properties marked
        /// [Display(Description = "HIDEINSQLPARAMETER")] or already in the extra list are left out),
        /// then @User (the caller's user id) when addUser, then the outputs @OutId (BigInt) and
        /// @OutMsg (NVarChar 500) when addOutput.
        /// </summary>
        Task<List<SqlParameter>> CreateSqlParametersAsync<T>(T request, List<SqlParameter>? extra = null, bool addUser = true, bool addOutput = true);
    }

    public class SqlParameterHelper : ISqlParameterHelper
    {
        public const string HideInSqlParameter = "HIDEINSQLPARAMETER";
        /// <summary>
        /// The open generic method is looked up once and closed over each element type in Table.
        /// </summary>
        private static readonly MethodInfo ToTable = typeof(Utils).GetMethod(nameof(Utils.ToTableValuedParameter))!;
        private readonly IAuthenticationContext _authenticationContext;

        public SqlParameterHelper(IAuthenticationContext authenticationContext)
        {
            _authenticationContext = authenticationContext;
        }

        public async Task<List<SqlParameter>> CreateSqlParametersAsync<T>(T request, List<SqlParameter>? extra = null, bool addUser = true, bool addOutput = true)
        {
            // Copying the list leaves the caller's list unchanged, though the SqlParameter objects
            // themselves are shared.
            var parameters = new List<SqlParameter>(extra ?? []);
            // Using the runtime type means a derived request adds its own properties. A null
            // request adds none, only @User and the outputs.
            foreach (var property in request?.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance) ?? [])
            {
                // Indexers are skipped because GetValue would need an index. Name matching ignores
                // '@' and case, so an extra "@productId" hides a ProductId property.
                if (!property.CanRead || property.GetIndexParameters().Length > 0
                    || property.GetCustomAttribute<DisplayAttribute>()?.Description == HideInSqlParameter || Has(parameters, property.Name))
                    continue;
                object? value = property.GetValue(request);
                // A Nullable type is unwrapped, so an int? that holds null is sent as DBNull.
                var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                // This tests the value, not the declared type, so a DataTable held in an
                // object-typed property is still structured.
                if (value is DataTable)
                    parameters.Add(new SqlParameter("@" + property.Name, value) { SqlDbType = SqlDbType.Structured });
                else if (type != typeof(string) && typeof(IEnumerable).IsAssignableFrom(type))
                    parameters.Add(new SqlParameter("@" + property.Name, Table(value, type)) { SqlDbType = SqlDbType.Structured });
                else if (IsSimple(type))
                    parameters.Add(new SqlParameter("@" + property.Name, value == null ? DBNull.Value : type.IsEnum ? Convert.ToInt32(value) : value));
            }
            // When the request or extra already supplies User, it takes the place of the token's
            // user id.
            if (addUser && !Has(parameters, "User"))
                parameters.Add(new SqlParameter("@User", await _authenticationContext.GetUserId()));
            if (addOutput)
            {
                parameters.Add(new SqlParameter("@OutId", SqlDbType.BigInt) { Direction = ParameterDirection.Output });
                parameters.Add(new SqlParameter("@OutMsg", SqlDbType.NVarChar, 500) { Direction = ParameterDirection.Output });
            }
            return parameters;
        }

        /// <summary>
        /// An extra list of 0 to n parameters means this scan is linear per property; names compare
        /// without '@' and case-insensitively.
        /// </summary>
        private static bool Has(List<SqlParameter> parameters, string name) =>
            parameters.Any(p => string.Equals(p.ParameterName.TrimStart('@'), name, StringComparison.OrdinalIgnoreCase));

        private static bool IsSimple(Type type) =>
            type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
            || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(DateOnly);

        private static object? Table(object? list, Type type)
        {
            // Takes the array element type, or the first generic argument for a type like List<T>.
            // A non-generic collection yields null.
            var elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments().FirstOrDefault();
            // A null, non-generic or empty collection produces a null value instead of an empty
            // table.
            if (list is not IEnumerable items || elementType == null || !items.Cast<object>().Any())
                return null;
            // The target is null because ToTableValuedParameter is static.
            return ToTable.MakeGenericMethod(elementType).Invoke(null, [list]);
        }
    }
}
