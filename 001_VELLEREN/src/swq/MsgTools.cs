/*
 * Queues bulk messages, one per recipient. The SMS overloads insert into the sending queue through
 * db.Sending, and the app-message overloads insert through db.LocalMsg. The overloads that take
 * data rows plus Student records walk the rows through EachStudent, which keeps only the first row
 * per student number and pairs it with that student's record. The recipient-table overloads take
 * every row as it stands. Each message body is filled per row by FillContent, and each method
 * returns how many inserts it made, not how many rows it received.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;

namespace VELLEREN
{
    public static partial class swq
    {
        /// <summary>
        /// 按数据行给学员成批排队消息：短信进发送队列（Sending），软件消息进推送队列（AppSending）
        /// </summary>
        public static class MsgTools
        {
            #region 成批发送
            /// <summary>
            /// 给数据行（含“学号”列）中的学员排队短信：每个学员一条，内容中的 {列名} 与系统变量按该行填入；
            /// students 为这些学员的 Student 行（以 StudentID 为主键）。没有手机号的学员不发。返回排队的条数。
            /// </summary>
            public static int PostSMS(UserInfo ui, string Content, string DateAndTime, int UserLevel, DataTable Rows, DataTable Students)
            {
                // Resolved once before the loop, so the Users lookup in SchoolOf runs at most once
                // per batch.
                int schoolID = SchoolOf(ui);
                int count = 0;
                // The anonymous delegate captures count, so increments made inside it are seen by
                // the return below.
                EachStudent(Rows, Students, delegate (DataRow dr, DataRow s)
                {
                    // The phone comes from the Student record, not from the data row. An empty
                    // result from GetPhone means no usable number, and the student is skipped
                    // without being counted.
                    string phone = swq.Tools.GetPhone(Convert.ToString(s["Phone"]).Trim());
                    if (phone.Length == 0) return;
                    // Rows.Rows.Count is passed as the batch size even though duplicates and
                    // skipped students lower the number actually queued. For example, 10 rows for
                    // 8 distinct students, one of them without a phone, queue 7 messages with a
                    // size of 10. Placeholders are filled from dr, the data row.
                    db.Sending.InsertSendingTran((int)s["StudentID"], Convert.ToString(s["StudentName"]), phone,
                        FillContent(ui, Content, dr), DateAndTime, (int)DataLevel.正式学员, UserLevel, Rows.Rows.Count,
                        ui.UserID, ui.TrueName, schoolID);
                    count++;
                });
                return count;
            }

            /// <summary>
            /// 给数据行（含“学号”列）中的学员排队软件消息，每个学员一条。返回排队的条数。
            /// </summary>
            public static int PostApp(UserInfo ui, string Content, string DateAndTime, int UserLevel, DataTable Rows, DataTable Students)
            {
                int count = 0;
                EachStudent(Rows, Students, delegate (DataRow dr, DataRow s)
                {
                    // There is no phone check here: every matched student gets a message, and the
                    // raw Phone value is passed along untrimmed.
                    db.LocalMsg.InsertAppSendingTran((int)s["StudentID"], Convert.ToString(s["StudentName"]), (int)OfUserType.学生,
                        Convert.ToString(s["Phone"]), FillContent(ui, Content, dr), DateAndTime, UserLevel, 0, 1, 0, ui.TrueName, 0, 0, 0);
                    count++;
                });
                return count;
            }

            /// <summary>
            /// 给收件人表（Student 行或 Potential 行，按 DataLevel）中有手机号的每一行排队一条短信，内容按该行填入。返回排队的条数。
            /// </summary>
            public static int PostSMS(UserInfo ui, string Content, string DateAndTime, DataLevel DataLevel, int UserLevel, DataTable Rows)
            {
                int schoolID = SchoolOf(ui);
                // Chooses the column prefix. Prospect rows are read from PotentialID and
                // PotentialName, and every other level from StudentID and StudentName.
                string key = DataLevel == DataLevel.潜在学员 ? "Potential" : "Student";
                int count = 0;
                // Rows are not de-duplicated, so a recipient listed on two rows gets two messages.
                foreach (DataRow dr in Rows.Rows)
                {
                    string phone = swq.Tools.GetPhone(Convert.ToString(dr["Phone"]).Trim());
                    if (phone.Length == 0) continue;
                    // Convert.ToInt32 accepts any numeric column type, unlike the (int) cast used
                    // on Student records.
                    db.Sending.InsertSendingTran(Convert.ToInt32(dr[key + "ID"]), Convert.ToString(dr[key + "Name"]), phone,
                        FillContent(ui, Content, dr), DateAndTime, (int)DataLevel, UserLevel, Rows.Rows.Count, ui.UserID, ui.TrueName, schoolID);
                    count++;
                }
                return count;
            }

            /// <summary>
            /// 给收件人表（Student 行）中的每个学员排队一条软件消息。返回排队的条数。
            /// </summary>
            public static int PostApp(UserInfo ui, string Content, string DateAndTime, DataLevel DataLevel, int UserLevel, DataTable Rows)
            {
                int count = 0;
                foreach (DataRow dr in Rows.Rows)
                {
                    // Reads the StudentID and StudentName columns, so the recipient table must
                    // carry them.
                    db.LocalMsg.InsertAppSendingTran(Convert.ToInt32(dr["StudentID"]), Convert.ToString(dr["StudentName"]), (int)OfUserType.学生,
                        Convert.ToString(dr["Phone"]), FillContent(ui, Content, dr), DateAndTime, UserLevel, 0, 1, 0, ui.TrueName, 0, 0, 0);
                    count++;
                }
                return count;
            }
            #endregion

            #region 模板
            /// <summary>
            /// 以数据行的列与系统变量（日期时间、日期、时间、学校名称、校区名称、员工姓名）填入内容中的 {变量}
            /// </summary>
            public static string FillContent(UserInfo ui, string Content, DataRow dr)
            {
                // Null or empty content is returned unchanged, so a caller can get null back.
                if (string.IsNullOrEmpty(Content)) return Content;
                // A column placeholder must match the column name exactly, case included, with no
                // spaces inside the braces. Columns are replaced before the system variables.
                foreach (DataColumn dc in dr.Table.Columns)
                {
                    object v = dr[dc];
                    // DBNull becomes empty text through Convert.ToString. Decimals drop trailing
                    // zeros and keep at most four places: 12.50 gives 12.5, 3.0000 gives 3, and
                    // 1.23456 gives 1.2346.
                    string s = v is DateTime ? swq.Tools.GetClearTimeZone(v) : v is decimal ? ((decimal)v).ToString("0.####") : Convert.ToString(v);
                    Content = Content.Replace("{" + dc.ColumnName + "}", s);
                }
                // System variables allow spaces inside the braces, so { 日期 } matches as well as
                // {日期}. Each of these lines reads cDateTime.Now separately.
                Content = Regex.Replace(Content, "{ *日期时间 *}", cDateTime.Now.ToString());
                Content = Regex.Replace(Content, "{ *日期 *}", cDateTime.Now.ToShortDateString());
                Content = Regex.Replace(Content, "{ *时间 *}", cDateTime.Now.ToShortTimeString());
                Content = Regex.Replace(Content, "{ *学校名称 *}", swq.SchoolName);
                // A missing campus name or staff name on the user becomes empty text instead of
                // leaving the placeholder in place.
                Content = Regex.Replace(Content, "{ *校区名称 *}", ui.SchoolName ?? "");
                Content = Regex.Replace(Content, "{ *员工姓名 *}", ui.TrueName ?? "");
                return Content;
            }
            #endregion

            #region 私有
            /// <summary>
            /// Receives the data row that supplies placeholder values and the matching Student
            /// record.
            /// </summary>
            private delegate void RowAction(DataRow dr, DataRow student);

            /// <summary>
            /// 对每个学员的第一行数据执行 action（同一学号只发一次）
            /// </summary>
            private static void EachStudent(DataTable Rows, DataTable Students, RowAction action)
            {
                // Name of the student-number column in the data rows.
                string key = SafeConverter.Strings.学号;
                // Student numbers already handled. The first data row for a number wins, and later
                // rows with that number are ignored.
                System.Collections.Generic.List<int> done = new System.Collections.Generic.List<int>();
                foreach (DataRow dr in Rows.Rows)
                {
                    // Rows whose student number is not a boxed int, such as DBNull, are skipped.
                    if (!(dr[key] is int)) continue;
                    int id = (int)dr[key];
                    if (done.Contains(id)) continue;
                    // The number is marked before the lookup, so a number absent from Students is
                    // not looked up again.
                    done.Add(id);
                    // Rows.Find searches by primary key, so Students must have StudentID set as
                    // its key or the call throws.
                    DataRow s = Students.Rows.Find(id);
                    if (s != null) action(dr, s);
                }
            }

            private static int SchoolOf(UserInfo ui)
            {
                // A SchoolID of 0 or less on the user counts as unknown, and the value is then
                // read from the Users table for that UserID.
                return ui.SchoolID > 0 ? ui.SchoolID : Convert.ToInt32(db.GetValue("Users", "SchoolID", "UserID", ui.UserID));
            }
            #endregion
        }
    }
}
