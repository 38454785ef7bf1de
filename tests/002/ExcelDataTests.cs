/*
 * Builds a small .xls workbook with NPOI in the constructor and reads it back through the three
 * SafeConverter.Data OleDb helpers with the Jet provider name. xUnit makes a new instance per
 * test, so each test gets its own temp file, which Dispose then deletes.
 */
using System;
using System.Data;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using VELLEREN;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 002：Excel 导入所用的三个读取方法（经 stubs/OleDb 的 Excel 连接），读测试自建的 .xls。
    /// </summary>
    public class ExcelDataTests : IDisposable
    {
        private const string Provider = "Microsoft.Jet.OLEDB.4.0";
        /// <summary>
        /// The GUID keeps each instance's file name unique, so tests never share or overwrite a
        /// workbook.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), "excel-" + Guid.NewGuid().ToString("N") + ".xls");

        public ExcelDataTests()
        {
            // 学员表：一行合格，一行学号不足 9 位且没有姓名；另有一张空表
            IWorkbook book = new HSSFWorkbook();
            ISheet sheet = book.CreateSheet("学员");
            IRow head = sheet.CreateRow(0);
            head.CreateCell(0).SetCellValue("学号");
            head.CreateCell(1).SetCellValue("姓名");
            head.CreateCell(2).SetCellValue("手机");
            IRow r1 = sheet.CreateRow(1);
            r1.CreateCell(0).SetCellValue(201900001);
            r1.CreateCell(1).SetCellValue("张三");
            r1.CreateCell(2).SetCellValue("13800138000");
            IRow r2 = sheet.CreateRow(2);
            // The second data row breaks every rule the import checks: a five-digit number, no
            // name cell and the numeric phone 138.
            r2.CreateCell(0).SetCellValue(12345);
            r2.CreateCell(2).SetCellValue(138);
            // An empty sheet, so that the sheet list has two names.
            book.CreateSheet("Sheet2");
            using (FileStream fs = File.Create(file))
            {
                book.Write(fs);
            }
        }

        public void Dispose()
        {
            File.Delete(file);
        }

        [Fact]
        public void Sheet_names_then_rows_filtered_as_the_import_checks_them()
        {
            DataTable names = SafeConverter.Data.GetOleDbTableNames(Provider, file);
            // Sheet names come back with a trailing $, in workbook order.
            Assert.Equal(new[] { "学员$", "Sheet2$" }, new[] { names.Rows[0]["table_name"], names.Rows[1]["table_name"] });

            DataTable first = SafeConverter.Data.GetOleDbData(Provider, file, "SELECT top 1 * FROM [学员$]");
            Assert.Single(first.Rows);
            // A numeric column is typed double, so 201900001 is read as a number and not as text.
            Assert.Equal(typeof(double), first.Columns["学号"].DataType);
            Assert.Equal("13800138000", first.Rows[0]["手机"]);

            DataTable bad = SafeConverter.Data.GetOleDbData(Provider, file,
                "SELECT * FROM [学员$] where  姓名 = '' or 姓名 is null  or len(学号) <> 9 or len(TRIM(手机)) < 5");
            Assert.Single(bad.Rows);
            Assert.Equal(12345d, bad.Rows[0]["学号"]);
        }

        [Fact]
        public void Schema_table_lists_the_sheet_columns_with_type_names()
        {
            DataTable cols = SafeConverter.Data.GetOleDbSchemaTable(Provider, file, "学员$");
            Assert.Equal(3, cols.Rows.Count);
            Assert.Equal("学号", cols.Rows[0]["COLUMN_NAME"]);
            Assert.Equal("Double", cols.Rows[0]["DATA_TYPE"]);
            Assert.Equal("VarChar", cols.Rows[1]["DATA_TYPE"]);
            Assert.Equal(3, cols.Rows[2]["ORDINAL_POSITION"]);

            // The sheet name without its trailing $ finds no columns.
            Assert.Empty(SafeConverter.Data.GetOleDbSchemaTable(Provider, file, "学员").Rows);
        }
    }
}
