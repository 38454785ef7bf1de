// 替身（stubs/OleDb）：Excel 工作簿的 OLE DB 连接（Jet/ACE 提供程序，Extended properties='Excel 8.0;HDR=YES;IMEX=1'）。
// 以 NPOI 读入 .xls/.xlsx，每个工作表成为内存 SQLite 库中名为“工作表名$”的表，
// 于是 SELECT * FROM [Sheet1$] … 与 GetOleDbSchemaTable 照常可用。
// HDR=YES 时首行为列名（空的列名为 F1、F2…）；一列全是数字为 Double、全是日期为 DateTime，否则为文字（同 IMEX=1）。
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text;
using Mono.Data.Sqlite;
using NPOI.SS.UserModel;

namespace Stubs
{
    /// <summary>
    /// Excel 工作簿 → 内存中的 SQLite 库
    /// </summary>
    internal static class ExcelWorkbook
    {
        /// <summary>连接字符串指向 Excel 工作簿时返回其路径，否则为 null</summary>
        internal static string GetWorkbook(DbConnectionStringBuilder b)
        {
            object source, ext;
            if (!b.TryGetValue("Data Source", out source) || source == null) return null;
            string path = source.ToString().Trim();
            string e = Path.GetExtension(path).ToLowerInvariant();
            bool excel = e == ".xls" || e == ".xlsx" || e == ".xlsm"
                || (b.TryGetValue("Extended Properties", out ext) && ext != null && ext.ToString().IndexOf("Excel", StringComparison.OrdinalIgnoreCase) >= 0);
            return excel ? path : null;
        }

        /// <summary>把工作簿的各工作表写入 conn 所连的（内存）库</summary>
        internal static void Load(string path, DbConnectionStringBuilder b, SqliteConnection conn)
        {
            object ext;
            bool hdr = !(b.TryGetValue("Extended Properties", out ext) && ext != null
                && ext.ToString().Replace(" ", "").IndexOf("HDR=NO", StringComparison.OrdinalIgnoreCase) >= 0);
            IWorkbook book;
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // The sheets are copied into the in-memory database, so an INSERT or UPDATE
                // through this connection never reaches the workbook file. The Jet/ACE Excel
                // driver writes such changes back to the workbook.
                book = WorkbookFactory.Create(fs);
            }
            // Only worksheets become tables in this stub. The Excel driver also lists named ranges
            // as tables.
            for (int s = 0; s < book.NumberOfSheets; s++)
            {
                LoadSheet(book.GetSheetAt(s), hdr, conn);
            }
        }

        private static void LoadSheet(ISheet sheet, bool hdr, SqliteConnection conn)
        {
            List<object[]> rows = new List<object[]>();
            int width = 0;
            for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                if (row != null && row.LastCellNum > width) width = row.LastCellNum;
            }
            string[] names = new string[width];
            int first = sheet.FirstRowNum;
            if (hdr)
            {
                IRow head = sheet.GetRow(first);
                for (int c = 0; c < width; c++)
                {
                    object v = head == null ? null : Value(head.GetCell(c));
                    string name = v == null ? "" : Text(v).Trim();
                    if (name.Length == 0 || Array.IndexOf(names, name) >= 0) name = name + "F" + (c + 1);
                    names[c] = name;
                }
                first++;
            }
            else
            {
                for (int c = 0; c < width; c++) names[c] = "F" + (c + 1);
            }
            for (int r = first; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                if (row == null) continue;
                object[] values = new object[width];
                bool any = false;
                for (int c = 0; c < width; c++)
                {
                    values[c] = Value(row.GetCell(c));
                    if (values[c] != null) any = true;
                }
                if (any) rows.Add(values);
            }

            // 列的类型
            string[] types = new string[width];
            // Each column's type is judged from every data row here. The Jet/ACE Excel driver by
            // default guesses from the first eight rows only.
            for (int c = 0; c < width; c++)
            {
                Type t = null;
                bool mixed = false;
                foreach (object[] v in rows)
                {
                    if (v[c] == null) continue;
                    if (t == null) t = v[c].GetType(); else if (t != v[c].GetType()) mixed = true;
                }
                types[c] = mixed || t == null || t == typeof(string) ? "nvarchar(255)" : t == typeof(double) ? "float" : t == typeof(DateTime) ? "datetime" : "bit";
            }

            string table = "\"" + (sheet.SheetName + "$").Replace("\"", "\"\"") + "\"";
            StringBuilder create = new StringBuilder("create table " + table + " (");
            StringBuilder insert = new StringBuilder("insert into " + table + " values (");
            for (int c = 0; c < width; c++)
            {
                create.Append((c > 0 ? ", " : "") + "\"" + names[c].Replace("\"", "\"\"") + "\" " + types[c]);
                insert.Append((c > 0 ? ", " : "") + "@c" + c);
            }
            if (width == 0) create.Append("F1 nvarchar(255)");
            using (SqliteCommand cmd = new SqliteCommand(create.Append(")").ToString(), conn))
            {
                cmd.ExecuteNonQuery();
            }
            if (width == 0) return;
            using (SqliteTransaction tran = conn.BeginTransaction())
            using (SqliteCommand cmd = new SqliteCommand(insert.Append(")").ToString(), conn))
            {
                cmd.Transaction = tran;
                foreach (object[] v in rows)
                {
                    cmd.Parameters.Clear();
                    for (int c = 0; c < width; c++)
                    {
                        object x = v[c];
                        if (x != null && types[c] == "nvarchar(255)") x = Text(x);
                        else if (x is DateTime) x = TSql.FormatDate((DateTime)x);
                        else if (x is bool) x = (bool)x ? 1L : 0L;
                        cmd.Parameters.Add(new SqliteParameter("@c" + c, x ?? DBNull.Value));
                    }
                    cmd.ExecuteNonQuery();
                }
                tran.Commit();
            }
        }

        /// <summary>单元格的值：数字为 double，日期为 DateTime，文字为 string，逻辑值为 bool；空为 null</summary>
        private static object Value(ICell cell)
        {
            if (cell == null) return null;
            CellType t = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (t)
            {
                case CellType.Numeric:
                    if (DateUtil.IsCellDateFormatted(cell)) return DateUtil.GetJavaDate(cell.NumericCellValue);
                    return cell.NumericCellValue;
                case CellType.String:
                    string s = cell.StringCellValue;
                    return string.IsNullOrEmpty(s) ? null : s;
                case CellType.Boolean:
                    return cell.BooleanCellValue;
                default:
                    return null;
            }
        }

        /// <summary>值作文字列时的写法</summary>
        private static string Text(object v)
        {
            if (v is double) return ((double)v).ToString(CultureInfo.InvariantCulture);
            if (v is DateTime)
            {
                DateTime d = (DateTime)v;
                return d.TimeOfDay == TimeSpan.Zero ? d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : TSql.FormatDate(d);
            }
            if (v is bool) return (bool)v ? "TRUE" : "FALSE";
            return v.ToString();
        }
    }
}
