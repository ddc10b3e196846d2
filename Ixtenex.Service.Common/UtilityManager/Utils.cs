using System.Data;
using Newtonsoft.Json.Linq;

namespace Ixtenex.Service.Common.UtilityManager
{
    public static class Utils
    {
        /// <summary>
        /// One column per public property, in declaration order, one row per item; null becomes DBNull.
        /// </summary>
        public static DataTable ToTableValuedParameter<T>(this IEnumerable<T> items)
        {
            DataTable table = new DataTable(typeof(T).Name);
            var properties = typeof(T).GetProperties();
            foreach (var property in properties)
                table.Columns.Add(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
            foreach (var item in items)
                table.Rows.Add(properties.Select(p => (item == null ? null : p.GetValue(item)) ?? DBNull.Value).ToArray());
            return table;
        }

        /// <summary>
        /// The first line of a database message, for the client; the full text is logged by the caller.
        /// </summary>
        public static string ExtractMessage(this string? message)
        {
            return (message ?? string.Empty).Split('\n', 2)[0].Trim();
        }

        /// <summary>
        /// Strings stay as they are; other values (a DataTable, say) become JSON tokens, so any
        /// serializer writes them as JSON.
        /// </summary>
        public static object? SerializeData(object? value)
        {
            return value is null or string ? value : JToken.FromObject(value);
        }
    }
}
