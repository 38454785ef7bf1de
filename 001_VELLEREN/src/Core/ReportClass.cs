/*
 * Gathers the report plumbing. It looks up the default report id for each document type by its
 * Location value, and reads and writes the XSL templates and dataset query files kept in
 * App_Data\Report. It also runs a dataset's query with one optional parameter.
 * SWDataSet.GetDataSet reads the dataset definition first and only falls back to the query file
 * when the stored query is effectively empty.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Text;

namespace VELLEREN
{
    /// <summary>
    /// 报表：各单据的默认报表（Report 表中 IsDefault = 1 的启用报表，按位置 Location 区分）、
    /// 站点 App_Data/Report 下的报表模板文件（sys_Report_编号.xsl）与数据集语句文件（DataSet_编号.txt），
    /// 以及按数据集与参数读出报表数据
    /// </summary>
    public class ReportClass
    {
        #region 报表位置

        /// <summary>
        /// 报表的位置（Report 表 Location 字段）；4 为班级学员名单（Teacher/ClassStudents、Mobile/Class/ClassStudents 的报表链接）
        /// </summary>
        public enum ReportLocation
        {
            /// <summary>
            /// 学员
            /// </summary>
            学员 = 1,
            /// <summary>
            /// 班级
            /// </summary>
            班级 = 2,
            /// <summary>
            /// 报班
            /// </summary>
            报班 = 3,
            /// <summary>
            /// 消费单
            /// </summary>
            消费单 = 5,
            /// <summary>
            /// 充值单
            /// </summary>
            充值单 = 6,
            /// <summary>
            /// 考勤单
            /// </summary>
            考勤单 = 7,
            /// <summary>
            /// 出入库单
            /// </summary>
            出入库单 = 8,
            /// <summary>
            /// 领用单
            /// </summary>
            领用单 = 9,
            /// <summary>
            /// 调拨单
            /// </summary>
            调拨单 = 10,
            /// <summary>
            /// 损溢单
            /// </summary>
            损溢单 = 11
        }

        #endregion

        #region 默认报表

        /// <summary>
        /// 消费单（含退货单）的默认报表编号，没有时为 0
        /// </summary>
        public static int Bill_DefaultID()
        {
            // Each *_DefaultID method passes its enum value as the Location to
            // db.Report.GetDefaultID and returns that result unchanged.
            return db.Report.GetDefaultID((int)ReportLocation.消费单);
        }

        /// <summary>
        /// 充值单的默认报表编号，没有时为 0
        /// </summary>
        public static int Payment_DefaultID()
        {
            return db.Report.GetDefaultID((int)ReportLocation.充值单);
        }

        /// <summary>
        /// 考勤单的默认报表编号，没有时为 0
        /// </summary>
        public static int Attend_DefaultID()
        {
            return db.Report.GetDefaultID((int)ReportLocation.考勤单);
        }

        /// <summary>
        /// 入库、退货批次单的默认报表编号，没有时为 0
        /// </summary>
        public static int Batch_DefaultID()
        {
            return db.Report.GetDefaultID((int)ReportLocation.出入库单);
        }

        /// <summary>
        /// 领用单的默认报表编号，没有时为 0
        /// </summary>
        public static int UseCommodity_DefaultID()
        {
            return db.Report.GetDefaultID((int)ReportLocation.领用单);
        }

        /// <summary>
        /// 调拨单的默认报表编号，没有时为 0
        /// </summary>
        public static int TuneOut_DefaultID()
        {
            return db.Report.GetDefaultID((int)ReportLocation.调拨单);
        }

        /// <summary>
        /// 损溢单的默认报表编号，没有时为 0
        /// </summary>
        public static int Scrapped_DefaultID()
        {
            return db.Report.GetDefaultID((int)ReportLocation.损溢单);
        }

        #endregion

        #region 模板与数据集文件

        /// <summary>
        /// App_Data/Report 下的文件路径
        /// </summary>
        private static string FileName(string name)
        {
            // A name such as "sys_Report_1.xsl" resolves to
            // BaseDirectory\App_Data\Report\sys_Report_1.xsl.
            return Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data"), Path.Combine("Report", name));
        }

        /// <summary>
        /// 报表模板文件是否存在
        /// </summary>
        /// <param name="XslName">模板文件名，如 sys_Report_1.xsl</param>
        public static bool ExistReport(string XslName)
        {
            return File.Exists(FileName(XslName));
        }

        /// <summary>
        /// 读报表模板文件的内容
        /// </summary>
        /// <param name="XslName">模板文件名，如 sys_Report_1.xsl</param>
        public static string GetReport(string XslName)
        {
            // Throws if the file is missing, so callers check ExistReport first.
            return File.ReadAllText(FileName(XslName), Encoding.UTF8);
        }

        /// <summary>
        /// 读数据集的语句文件，没有时为空串
        /// </summary>
        /// <param name="DataSetID">数据集编号</param>
        public static string GetDataSet(int DataSetID)
        {
            string f = FileName("DataSet_" + DataSetID + ".txt");
            // A missing file reads as an empty string rather than an error.
            return File.Exists(f) ? File.ReadAllText(f, Encoding.UTF8) : "";
        }

        /// <summary>
        /// 保存数据集的语句文件
        /// </summary>
        /// <param name="DataSetID">数据集编号</param>
        /// <param name="Content">查询语句</param>
        public static void SaveDataSet(int DataSetID, string Content)
        {
            string f = FileName("DataSet_" + DataSetID + ".txt");
            // The Report folder is created on the first save.
            Directory.CreateDirectory(Path.GetDirectoryName(f));
            File.WriteAllText(f, Content ?? "", Encoding.UTF8);
        }

        #endregion

        #region 读报表数据

        /// <summary>
        /// 按数据集读报表数据
        /// </summary>
        public static class SWDataSet
        {
            /// <summary>
            /// 以数据集（DataSet 表）的语句与参数读出报表数据；表中语句为空时用数据集语句文件
            /// </summary>
            /// <param name="DataSetID">数据集编号</param>
            /// <param name="KeyID">参数值（单据编号等），参数类型 ParamType 为 1 时按数字传入</param>
            public static DataSet GetDataSet(int DataSetID, string KeyID)
            {
                DataTable dt = db.ReportDataSet.GetDataSet(DataSetID);
                // Exactly one definition row is required. No row or duplicate rows both throw.
                if (dt.Rows.Count != 1)
                {
                    throw new Exception("没有编号为 " + DataSetID + " 的数据集。");
                }
                string sql = dt.Rows[0]["Content"].ToString();
                // Stored content shorter than 10 characters counts as empty and falls back to the
                // query file. For example, "  " reads DataSet_{id}.txt instead.
                if (string.IsNullOrEmpty(sql) || sql.Length < 10)
                {
                    sql = ReportClass.GetDataSet(DataSetID);
                }
                DataSet ds = new DataSet();
                using (OleDbConnection Conn = new OleDbConnection(db.ConnectionString))
                {
                    // The connection is not opened here; Fill opens and closes it itself.
                    OleDbCommand Comm = new OleDbCommand(sql, Conn);
                    string paramName = dt.Rows[0]["ParamName"].ToString();
                    // Without a ParamName the query runs with no parameters, and KeyID is ignored.
                    if (!string.IsNullOrEmpty(paramName))
                    {
                        if (Convert.ToInt32(dt.Rows[0]["ParamType"]) == 1)
                        {
                            // For ParamType 1 the KeyID must parse as a long. A non-numeric or
                            // null KeyID throws before the query runs.
                            Comm.Parameters.Add(db.Param(paramName, OleDbType.BigInt, long.Parse(KeyID)));
                        }
                        else
                        {
                            Comm.Parameters.Add(db.Param(paramName, OleDbType.VarWChar, KeyID ?? ""));
                        }
                    }
                    OleDbDataAdapter Adapter = new OleDbDataAdapter(Comm);
                    // A statement that returns several result sets fills several tables in the
                    // DataSet.
                    Adapter.Fill(ds);
                }
                return ds;
            }
        }

        #endregion
    }
}
