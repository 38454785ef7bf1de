using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 报表
        /// <summary>
        /// 自定义报表（Report 表）：报表的 XSL 内容 Content、所用数据集 DataSetID、显示位置 Location、
        /// 状态 LockState（1 启用）、读权限 Allow 与 GroupAndUsers；IsDefault 为 1 的是其位置的默认单据报表
        /// </summary>
        public class Report
        {
            /// <summary>
            /// 取一个报表
            /// </summary>
            /// <param name="ReportID">报表编号</param>
            public static DataTable GetReport(int ReportID)
            {
                return Query("Select * from Report where ReportID = @ReportID", Param("@ReportID", OleDbType.Integer, ReportID));
            }

            /// <summary>
            /// 某位置启用的默认报表编号，没有时为 0
            /// </summary>
            /// <param name="Location">报表位置</param>
            public static int GetDefaultID(int Location)
            {
                object o = Scalar("Select Min(ReportID) from Report where Location = @Location and IsDefault = 1 and LockState = 1",
                    Param("@Location", OleDbType.Integer, Location));
                return o == null || o is System.DBNull ? 0 : System.Convert.ToInt32(o);
            }
        }
        #endregion
    }
}
