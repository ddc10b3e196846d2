/*
 * Wraps the first table of a DataSet as Data and returns it in an anonymous object. When a second
 * table has rows, the TotalRows and TotalPages of its first row become Pagination. Both methods
 * throw ArgumentException for a null or tableless set. ProcessSummaryData also guarantees at least
 * one row.
 */
using System;
using System.Data;

namespace Ixtenex.Quantum.Api.Extensions
{
    public static class DataSetExtensions
    {
        public static object ProcessSummaryData(this DataSet summary)
        {
            if (summary == null || summary.Tables.Count == 0)
                throw new ArgumentException("Summary dataset is null or contains no tables.");

            var summaryTable = summary.Tables[0];
            var metaTable = summary.Tables.Count > 1 ? summary.Tables[1] : null;



            // An empty summary gets one blank row, so Data is never empty. AllowDBNull is relaxed
            // first because adding a row of nulls to a column that forbids nulls would throw. The
            // caller's table is changed in place.
            if (summaryTable.Rows.Count == 0)
            {
                foreach (DataColumn column in summaryTable.Columns)
                    column.AllowDBNull = true;

                summaryTable.Rows.Add(summaryTable.NewRow());
            }


            // With no second table, metaTable?.Rows.Count is null and null > 0 is false, so
            // Pagination is null.
            var pagination = metaTable?.Rows.Count > 0 ? new
            {
                TotalRows = metaTable.Rows[0]["TotalRows"],
                TotalPages = metaTable.Rows[0]["TotalPages"],
            } : null;

            return new
            {
                Data = summaryTable,
                Pagination = pagination
            };
        }

        public static object ProcessReportData(this DataSet report)
        {
            if (report == null || report.Tables.Count == 0)
                throw new ArgumentException("Report dataset is null or contains no tables.");

            var reportTable = report.Tables[0];
            var metaTable = report.Tables.Count > 1 ? report.Tables[1] : null;

            // Unlike ProcessSummaryData, an empty report table is returned as it is, with no blank
            // row added.
            var pagination = metaTable?.Rows.Count > 0 ? new
            {
                TotalRows = metaTable.Rows[0]["TotalRows"],
                TotalPages = metaTable.Rows[0]["TotalPages"],
            } : null;

            return new
            {
                Data = reportTable,
                Pagination = pagination
            };
        }
    }
}
