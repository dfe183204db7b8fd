// Stand-in for ExcelDataReader.DataSet (not served): IExcelDataReader.AsDataSet(), built on the served ExcelDataReader 3.6.0.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ExcelDataReader
{
    public static class ExcelDataReaderExtensions
    {
        /// <summary>
        /// Reads every sheet from the first into a DataTable named after the sheet. No header row: every sheet row is
        /// a table row, columns are named Column0, Column1, …; a column whose cells all hold one type gets that type.
        /// </summary>
        public static DataSet AsDataSet(this IExcelDataReader reader)
        {
            if (reader == null) throw new ArgumentNullException(nameof(reader));
            reader.Reset();
            var dataSet = new DataSet();
            do
            {
                var rows = ExcelSheetReader.ReadRows(reader);
                var table = ExcelSheetReader.ToTable(reader.Name, rows, null, false);
                string name = table.TableName;
                for (int n = 1; dataSet.Tables.Contains(table.TableName); n++) table.TableName = name + "_" + n;
                dataSet.Tables.Add(table);
            } while (reader.NextResult());
            return dataSet;
        }
    }

    /// <summary>Sheet reading shared with the OleDb stand-in.</summary>
    internal static class ExcelSheetReader
    {
        /// <summary>All rows of the reader's current sheet, each as wide as the widest row; empty cells are null.</summary>
        internal static List<object[]> ReadRows(IExcelDataReader reader)
        {
            var rows = new List<object[]>();
            int width = 0;
            while (reader.Read())
            {
                var row = new object[reader.FieldCount];
                for (int i = 0; i < row.Length; i++)
                {
                    object v = reader.GetValue(i);
                    row[i] = v is DBNull ? null : v;
                }
                width = Math.Max(width, row.Length);
                rows.Add(row);
            }
            for (int r = 0; r < rows.Count; r++)
                if (rows[r].Length < width)
                {
                    var wider = new object[width];
                    Array.Copy(rows[r], wider, rows[r].Length);
                    rows[r] = wider;
                }
            return rows;
        }

        /// <summary>
        /// A table of the rows. <paramref name="columnNames"/> null: Column0, Column1, …. A column whose values share
        /// one type gets it; otherwise object, or string (values as text) when <paramref name="mixedAsText"/>.
        /// </summary>
        internal static DataTable ToTable(string tableName, List<object[]> rows, IList<string> columnNames, bool mixedAsText)
        {
            int width = rows.Count == 0 ? (columnNames?.Count ?? 0) : rows.Max(r => r.Length);
            if (columnNames != null) width = Math.Max(width, columnNames.Count);
            var table = new DataTable(tableName ?? "Table");
            var types = new Type[width];
            for (int c = 0; c < width; c++)
            {
                var seen = rows.Where(r => c < r.Length && r[c] != null).Select(r => r[c].GetType()).Distinct().ToList();
                types[c] = seen.Count == 1 ? seen[0] : (mixedAsText ? typeof(string) : typeof(object));
                string name = columnNames != null && c < columnNames.Count ? columnNames[c] : "Column" + c;
                table.Columns.Add(name, types[c]);
            }
            foreach (var r in rows)
            {
                var values = new object[width];
                for (int c = 0; c < width; c++)
                {
                    object v = c < r.Length ? r[c] : null;
                    if (v == null) values[c] = DBNull.Value;
                    else if (types[c] == typeof(string) && !(v is string)) values[c] = Convert.ToString(v, System.Globalization.CultureInfo.CurrentCulture);
                    else values[c] = v;
                }
                table.Rows.Add(values);
            }
            return table;
        }
    }
}
