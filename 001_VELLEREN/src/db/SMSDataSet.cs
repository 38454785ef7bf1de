/*
 * Loads Student rows for a comma-separated list of IDs, in ID order, as recipient data for
 * messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 短信收件人
        /// <summary>
        /// 发短信、微信消息的收件人数据：各列可作为内容中的 {变量}
        /// </summary>
        public class SMSDataSet
        {
            /// <summary>
            /// 按学号（以逗号分隔）取学员
            /// </summary>
            public static DataTable GetStudents(string StudentIDs)
            {
                List<OleDbParameter> ps = new List<OleDbParameter>();
                string marks = IdParams(StudentIDs, ps);
                // With no usable ID, the always-false condition still returns a table with the
                // Student columns and no rows, so callers can rely on the schema.
                if (marks == "") return Query("Select * from Student where 1 = 0");
                return Query("Select * from Student where StudentID in (" + marks + ") order by StudentID", ps.ToArray());
            }
        }
        #endregion
    }
}
