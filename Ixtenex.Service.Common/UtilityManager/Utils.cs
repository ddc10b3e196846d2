using System.Data;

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
                table.Rows.Add(properties.Select(p => p.GetValue(item) ?? DBNull.Value).ToArray());
            return table;
        }
    }
}
