/*
 * Exports a DataSet as an .xls download. NPOI builds one sheet per table with a header row of
 * column names. The workbook is written under the site's Temp folder and then streamed through the
 * current HTTP response. GetText is a separate helper that turns HTML cell content into plain
 * text. The two-argument overload passes 0 for width and height to keep the defaults.
 */
using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace VELLEREN
{
    /// <summary>
    /// 把数据集导出为 Excel（.xls）下载：每个表一个工作表，首行为列名；文件先存到站点 Temp 目录
    /// </summary>
    public class ExportExcel
    {
        /// <summary>
        /// 去掉 HTML 标记，换行标记换成换行符
        /// </summary>
        public static string GetText(string html)
        {
            if (string.IsNullOrEmpty(html)) return "";
            // Line breaks are turned into newlines before the other tags are stripped; otherwise
            // they would vanish. For example, "a<br/>&amp;b" becomes "a\n&b".
            string t = Regex.Replace(html, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            t = Regex.Replace(t, "<[^>]*>", "");
            return HttpUtility.HtmlDecode(t);
        }

        /// <summary>
        /// 数据集导出至 Excel，列宽与行高取默认
        /// </summary>
        /// <param name="ds">数据集</param>
        /// <param name="FileName">Excel 文件名</param>
        public static void CreateExcel(DataSet ds, string FileName)
        {
            CreateExcel(ds, FileName, 0, 0);
        }

        /// <summary>
        /// 数据集导出至 Excel（课表等多行文字的单元格自动换行）
        /// </summary>
        /// <param name="ds">数据集</param>
        /// <param name="FileName">Excel 文件名</param>
        /// <param name="ColumnWidth">列宽（磅，同查询页导出的 ss:DefaultColumnWidth 54），0 为默认</param>
        /// <param name="RowHeight">数据行高（磅），0 为默认</param>
        public static void CreateExcel(DataSet ds, string FileName, decimal ColumnWidth, decimal RowHeight)
        {
            IWorkbook workbook = new HSSFWorkbook();
            // One wrapping, top-aligned style is created once and shared by every data cell rather
            // than one style per cell.
            ICellStyle style = workbook.CreateCellStyle();
            style.WrapText = true;
            style.VerticalAlignment = VerticalAlignment.Top;

            foreach (DataTable dt in ds.Tables)
            {
                // 图表列（ChartText、ChartValue）只供页面画图，表格不列，导出也不带，同查询页的导出
                if (dt.Columns.Contains("ChartText")) dt.Columns.Remove("ChartText");
                if (dt.Columns.Contains("ChartValue")) dt.Columns.Remove("ChartValue");
                // An unnamed table is named after the sheet count plus one. With two sheets
                // already made, it becomes "Sheet3".
                ISheet sheet = workbook.CreateSheet(string.IsNullOrEmpty(dt.TableName) ? "Sheet" + (workbook.NumberOfSheets + 1) : dt.TableName);
                IRow head = sheet.CreateRow(0);
                for (int c = 0; c < dt.Columns.Count; c++)
                {
                    head.CreateCell(c).SetCellValue(dt.Columns[c].ColumnName);
                    if (ColumnWidth > 0)
                    {
                        // 一个字符宽约 5.25 磅（7 像素）
                        sheet.SetColumnWidth(c, (int)Math.Min(255 * 256, ColumnWidth / 5.25m * 256));
                    }
                }
                for (int r = 0; r < dt.Rows.Count; r++)
                {
                    // Data rows start at 1, below the header row.
                    IRow row = sheet.CreateRow(r + 1);
                    if (RowHeight > 0)
                    {
                        row.HeightInPoints = (float)RowHeight;
                    }
                    for (int c = 0; c < dt.Columns.Count; c++)
                    {
                        ICell cell = row.CreateCell(c);
                        // Only data cells get the wrapping style; header cells keep the default.
                        cell.CellStyle = style;
                        object v = dt.Rows[r][c];
                        if (v == DBNull.Value)
                        {
                            cell.SetCellValue("");
                        }
                        else if (v is int || v is long || v is short || v is double || v is float || v is decimal)
                        {
                            // Numeric types are stored as doubles so Excel treats them as numbers.
                            // Everything else goes in as text.
                            cell.SetCellValue(Convert.ToDouble(v));
                        }
                        else if (v is DateTime)
                        {
                            // Dates go in as formatted text, not date cells.
                            cell.SetCellValue(((DateTime)v).ToString("yyyy-MM-dd HH:mm"));
                        }
                        else
                        {
                            cell.SetCellValue(v.ToString());
                        }
                    }
                }
            }
            // When the DataSet has no tables, this still gives the file one empty sheet.
            if (workbook.NumberOfSheets == 0)
            {
                workbook.CreateSheet("Sheet1");
            }

            string folder = swq.SystemPhysicalPath + "Temp\\";
            Directory.CreateDirectory(folder);
            // FileMode.Create overwrites an earlier export with the same name.
            using (FileStream fs = new FileStream(folder + FileName, FileMode.Create))
            {
                workbook.Write(fs);
            }

            HttpResponse r1 = HttpContext.Current.Response;
            r1.Clear();
            r1.ContentType = "application/vnd.ms-excel";
            // The file name is URL-encoded so non-ASCII names survive in the header.
            r1.AppendHeader("Content-Disposition", "attachment;filename=" + HttpUtility.UrlEncode(FileName));
            r1.WriteFile(folder + FileName);
            // Response.End stops the request, so code after the CreateExcel call in the caller
            // does not run.
            r1.End();
        }
    }
}
