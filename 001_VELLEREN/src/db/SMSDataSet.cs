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
                List<string> marks = new List<string>();
                foreach (string s in (StudentIDs ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int id;
                    if (!int.TryParse(s.Trim(), out id)) continue;
                    marks.Add("@P" + marks.Count);
                    ps.Add(Param(marks[marks.Count - 1], OleDbType.Integer, id));
                }
                if (marks.Count == 0) return Query("Select * from Student where 1 = 0");
                return Query("Select * from Student where StudentID in (" + string.Join(",", marks.ToArray()) + ") order by StudentID", ps.ToArray());
            }
        }
        #endregion
    }
}
