/*
 * Recomputes attendance summaries and stores them on a student-class row and on a lesson-time row,
 * and downloads the WeChat images attached to a stored message. Each summary method opens its own
 * OleDb connection and reuses one command for every query. It groups Attend rows by state, turns
 * the groups into counts and lesson sums, and writes them back in a single UPDATE.
 * LessonTimeProgress then passes that command to ProgressManager.Recount_LessonTimeLeStateID.
 * DownWXMedia saves each picture and marks the message as downloaded only when every picture
 * succeeded. It returns 1 when the work is finished or abandoned after more than 10 errors, and 0
 * otherwise.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;
using System.Web;
using System.Data;
using seltevio = VELLEREN.swq;

namespace VELLEREN.Kernel
{
    /// <summary>
    ///异步任务类
    /// </summary>
    public class AsyncClass
    {

        /// <summary>
        /// Reads db.ConnectionString on each access, so every task opens a new connection with the
        /// current setting.
        /// </summary>
        public static string connectionString
        {
            get
            {
                return db.ConnectionString;
            }
        }

        public static int tranTimeOut
        {
            get
            {
                return db.TranTimeOut;
            }
        }
        /// <summary>
        /// 异步任务 -- 学员班级进度更新
        /// </summary>
        /// <param name="StuClassID">学员班级ID</param>
        public static void StuClassProgress(int StuClassID)
        {

            using (OleDbConnection cn = new OleDbConnection(connectionString))
            {
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = cn;
                cn.Open();
                Dictionary<int, int> counts = new Dictionary<int, int>();
                cmd.Parameters.Clear();
                // The parameter goes on cmd before the grouped query runs, because getDT receives
                // that same command and its SQL refers to @StuClassID.
                cmd.Parameters.Add("@StuClassID", OleDbType.Integer).Value = StuClassID;
                DataTable rec = pi.db.getDT(cmd, "Select AtStateID,Count(*) from Attend where StuClassID = @StuClassID group by AtStateID");
                foreach (DataRow rdr in rec.Rows)
                {
                    int AtStateID = (int)rdr[0];
                    // Only states 1 to 5 are kept. GROUP BY yields one row per state, so Add never
                    // meets a duplicate key.
                    if (AtStateID > 0 && AtStateID < 6) counts.Add(AtStateID, (int)rdr[1]);
                }
                decimal CourseProgress = 0;
                object LastAttendDate = null;
                int Normal = counts.ContainsKey(1) ? counts[1] : 0;
                int Beileave = counts.ContainsKey(2) ? counts[2] : 0;
                int Cutting = counts.ContainsKey(3) ? counts[3] : 0;
                int Truancy = counts.ContainsKey(4) ? counts[4] : 0;
                int Leave = counts.ContainsKey(5) ? counts[5] : 0;
                // Attended means states 1, 2 and 3; truancy (4) and leave (5) are kept separately.
                // Example: groups {1:5, 3:2, 4:1} give Fact 7, Truancy 1 and Leave 0.
                int Fact = Normal + Beileave + Cutting;
                // Counts attended rows that are also flagged MakeUp = 1. The integer ID is
                // concatenated into the SQL instead of being bound.
                int MakeUp = pi.db.getInt(cmd, "select count(*) from Attend where Attend.AtStateID in(1,2,3) and Attend.MakeUp = 1 and StuClassID = " + StuClassID);

                // 已上课时：与同步计数（ProgressManager.Recount_StuClassProgress）相同，只计状态 1 至 3，旷课、请假另记
                CourseProgress = pi.db.getDecimal(cmd, @"Select Sum(Attend.Lessons) From Attend 
                where Attend.AtStateID in (1,2,3) and Attend.StuClassID = @StuClassID", true, pi.db.Param("@StuClassID", OleDbType.Integer, StuClassID));

                // Takes the newest StartDate among this class's lessons that have LeStateID = 1.
                // If there is none, the value stays empty, and it is converted by InputDateTime
                // when it is bound.
                LastAttendDate = pi.db.getValue(cmd, @"Select top 1 LessonTime.StartDate 
                From Attend,LessonTime 
                where Attend.LessonTimeID = LessonTime.LessonTimeID 
                and Attend.StuClassID = @StuClassID 
                and LessonTime.LeStateID = 1 
                order by LessonTime.StartDate desc", true, pi.db.Param("@StuClassID", OleDbType.Integer, StuClassID));

                // 旷课、请假的课时（同步计数的 KLessons、QLessons；学员自助请假按 QLessons 限数）
                decimal KLessons = pi.db.getDecimal(cmd, "Select Sum(Lessons) From Attend where AtStateID = 4 and StuClassID = @StuClassID", true, pi.db.Param("@StuClassID", OleDbType.Integer, StuClassID));
                // QLessons sums Lessons for leave rows (state 5), not the number of such rows.
                // Example: two leave rows of 1.5 lessons each store 3.0.
                decimal QLessons = pi.db.getDecimal(cmd, "Select Sum(Lessons) From Attend where AtStateID = 5 and StuClassID = @StuClassID", true, pi.db.Param("@StuClassID", OleDbType.Integer, StuClassID));
                // 补课课时（同步计数的 BLessons，评语页读它）
                decimal BLessons = pi.db.getDecimal(cmd, "Select Sum(Lessons) From Attend where AtStateID in (1,2,3) and MakeUp = 1 and StuClassID = @StuClassID", true, pi.db.Param("@StuClassID", OleDbType.Integer, StuClassID));

                // OleDb binds parameters by position, not by name. The Add calls below must
                // therefore follow the placeholder order in this statement, with @StuClassID last.
                cmd.CommandText = @"Update StuClass set CourseProgress=@CourseProgress,FactCount=@FactCount,MakeUpCount=@MakeUpCount,TruancyCount=@TruancyCount,LeaveCount=@LeaveCount,LastAttendDate=@LastAttendDate,KLessons=@KLessons,QLessons=@QLessons,BLessons=@BLessons where StuClass.StuClassID = @StuClassID";
                // Clearing drops the @StuClassID parameter added for the earlier queries, which
                // would otherwise sit first and shift every position.
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@CourseProgress", OleDbType.Decimal).Value = CourseProgress;
                cmd.Parameters.Add("@FactCount", OleDbType.Integer).Value = Fact;
                cmd.Parameters.Add("@MakeUpCount", OleDbType.Integer).Value = MakeUp;
                cmd.Parameters.Add("@TruancyCount", OleDbType.Integer).Value = Truancy;
                cmd.Parameters.Add("@LeaveCount", OleDbType.Integer).Value = Leave;
                cmd.Parameters.Add("@LastAttendDate", OleDbType.DBTimeStamp).Value = seltevio.Data.InputDateTime(LastAttendDate);
                cmd.Parameters.Add("@KLessons", OleDbType.Decimal).Value = KLessons;
                cmd.Parameters.Add("@QLessons", OleDbType.Decimal).Value = QLessons;
                cmd.Parameters.Add("@BLessons", OleDbType.Decimal).Value = BLessons;
                cmd.Parameters.Add("@StuClassID", OleDbType.Integer).Value = StuClassID;
                cmd.ExecuteNonQuery();

            }
        }
        /// <summary>
        /// 异步任务 -- 课次考勤情况更新
        /// </summary>
        public static void LessonTimeProgress(int LessonTimeID)
        {
            using (OleDbConnection cn = new OleDbConnection(connectionString))
            {
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = cn;
                cn.Open();
                Dictionary<int, int> counts = new Dictionary<int, int>();
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@LessonTimeID", OleDbType.Integer).Value = LessonTimeID;
                // Uses the same grouping as StuClassProgress, but over all students' Attend rows
                // for one lesson time rather than one student-class.
                DataTable rec = pi.db.getDT(cmd, "Select AtStateID,Count(*) from Attend where LessonTimeID = @LessonTimeID group by AtStateID");
                foreach (DataRow rdr in rec.Rows)
                {
                    int AtStateID = (int)rdr[0];
                    if (AtStateID > 0 && AtStateID < 6) counts.Add(AtStateID, (int)rdr[1]);
                }
                int Normal = counts.ContainsKey(1) ? counts[1] : 0;
                int Beileave = counts.ContainsKey(2) ? counts[2] : 0;
                int Cutting = counts.ContainsKey(3) ? counts[3] : 0;
                int Truancy = counts.ContainsKey(4) ? counts[4] : 0;
                int Leave = counts.ContainsKey(5) ? counts[5] : 0;
                int Fact = Normal + Beileave + Cutting;
                int MakeUp = pi.db.getInt(cmd, "select count(*) from Attend where Attend.AtStateID in(1,2,3) and Attend.MakeUp = 1 and LessonTimeID = " + LessonTimeID);

                // Writes the lesson's counts together with a provisional state, as one
                // positional-parameter statement. The Add order below matches it.
                cmd.CommandText = @"Update LessonTime set FactCount=@FactCount,MakeUpCount=@MakeUpCount,TruancyCount=@TruancyCount,LeaveCount=@LeaveCount,LeStateID=@LeStateID where LessonTime.LessonTimeID = @LessonTimeID";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@FactCount", OleDbType.Integer).Value = Fact;
                cmd.Parameters.Add("@MakeUpCount", OleDbType.Integer).Value = MakeUp;
                cmd.Parameters.Add("@TruancyCount", OleDbType.Integer).Value = Truancy;
                cmd.Parameters.Add("@LeaveCount", OleDbType.Integer).Value = Leave;
                // The lesson state becomes 1 when at least one student attended in state 1 to 3.
                // Example: a lesson with only leave rows has Fact 0 and gets 0.
                cmd.Parameters.Add("@LeStateID", OleDbType.Integer).Value = Fact > 0 ? 1 : 0;
                cmd.Parameters.Add("@LessonTimeID", OleDbType.Integer).Value = LessonTimeID;
                cmd.ExecuteNonQuery();
                // Runs after the UPDATE, on the same open connection and command, so it works on
                // the counts just written.
                ProgressManager.Recount_LessonTimeLeStateID(cmd, LessonTimeID);
            }
        }
        /// <summary>
        /// 异步任务 -- 下载微信媒体文件
        /// </summary>
        /// <param name="msgID">消息表ID</param>
        public static int DownWXMedia(int msgID,int errors)
        {
            int download = 0;
            int article_type = 0;
            string picurls = "";
            string voices = "";

            // Only the first returned row is read. With no row, picurls stays empty and the loop
            // below does nothing.
            DataTable msgTable = db.wx_Msgs.GetMsg(msgID);

            if (msgTable.Rows.Count > 0)
            {
                // The casts expect DownLoad and ArticleType to be non-null integers in the message
                // row.
                download = (int)msgTable.Rows[0]["DownLoad"];
                article_type = (int)msgTable.Rows[0]["ArticleType"];
                picurls = seltevio.Data.GetString(msgTable.Rows[0]["PicUrls"], "");
                voices = seltevio.Data.GetString(msgTable.Rows[0]["VoiceID"], "");
            }

            bool hasError = false;
            // Empty ids are skipped, so the loop does not run when PicUrls is empty or no
            // message row was found.
            foreach (string mid in picurls.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                try
                {
                    // Each media ID is fetched and saved on its own. An exception is logged and
                    // sets hasError, and the loop carries on with the next ID.
                    System.Drawing.Image mediaImage = weixinAPI.Media.OutputImage(mid);
                    //图片保存为：消息ID_媒体ID.jpg
                    mediaImage.Save(seltevio.SystemPhysicalPath + "weixin/downmedia/" +  msgID + "_" + mid + ".jpg");
                }
                catch (Exception exp)
                {
                    hasError = true;
                    seltevio.Web.SetLog("下载微信媒体失败：" + exp.ToString());
                }
            }

            // This branch is also taken when there were no pictures at all, so such messages are
            // marked downloaded at once.
            if (!hasError)
            {
                //所有状态更新为已下载
                pi.db.exc("update wx_Msgs set download = 1 where msgid=@msgid", true,
                        pi.db.Param("@msgid", OleDbType.Integer, msgID)
                    );
                return 1;
            }
            else
            {
                //发生错误，如果错误超过10次，返回“已完成”状态退出。
                if (errors > 10) return 1;
                // The caller supplies the error count. Example: errors 10 returns 0, while errors
                // 11 returns 1 without setting download = 1.
                return 0;
            }
        }
        /// <summary>
        /// Every other member is static, so instances carry no state.
        /// </summary>
        public AsyncClass()
        {
        }
    }
}
