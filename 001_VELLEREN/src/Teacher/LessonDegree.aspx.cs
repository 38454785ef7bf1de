/*
 * Lists the scheduled lessons of one class, page by page, for its teacher or head teacher, and
 * lets them add, clear or delete lessons. Page_Load stores the class row in ViewState on every
 * request and checks that the current user is one of the class's two teachers. ClassInfo and
 * IsHeadTeacher read that stored row later in the same request. Bind sets up paging and bind runs
 * the query through Pager.accRecord. RowDataBound and RowDeleting apply per-lesson edit and delete
 * permissions, and a separate head teacher is judged as the lesson's owner.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Collections.Generic;
using seltevio = VELLEREN.swq; using static VELLEREN.swq;

namespace VELLEREN.Teacher
{
    public partial class LessonDegree : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.老师工作台权限);
            CallPurview(Purviews.教师_教师_查看我的班级);
            //班级信息
            ViewState["ClassInfo"] = db.Class.GetClass(int.Parse(Request.QueryString["ClassID"]));
            // The class row is reloaded into ViewState on each request, postbacks included, before
            // ClassInfo reads it. ClassInfo takes Rows[0], so a ClassID with no class row throws
            // here. A missing head teacher gets -1 as the fallback value.
            int headTeacherID = seltevio.Data.GetInt32(ClassInfo["HeadTeacherID"], -1);
            int TeacherID = (int)ClassInfo["TeacherID"];
            // A user who is neither the head teacher nor the class teacher is sent away with a
            // message, and the return keeps the grid from binding.
            if (headTeacherID != UserInfo.UserID && TeacherID != UserInfo.UserID)
            {
                Message.Show("非法排课。", MessageMode.Redirect);
                return;
            }
            // The grid binds only on the first request; the event handlers rebind it themselves
            // after each change.
            if (!IsPostBack)
            {
                Bind();
            }
        }
        private DataRow ClassInfo
        {
            get
            {
                return ((DataTable)ViewState["ClassInfo"]).Rows[0];
            }
        }
        private void Bind()
        {
            //今天的课次
            var record = new VirtualRecord();

            record.PageSize = 15;
            // The query's page number is 1-based while CurrentPageIndex is 0-based: page=3 gives
            // index 2, and a missing page falls back to "1" and index 0.
            record.CurrentPageIndex = int.Parse(Request.QueryString["page"] ?? "1") - 1;
            record.AllShow = true;
            record.PagerMode = PagerMode.NextPrev;
            // ShowTodayPage is true only when the page parameter is missing or empty. The count
            // from db.LessonDegree.GetTodayLDTopCount goes to the pager alongside it.
            record.ShowTodayPage = string.IsNullOrEmpty(Request.QueryString["page"]) == true ? true : false;
            record.TodayTopCount = db.LessonDegree.GetTodayLDTopCount(int.Parse(Request.QueryString["ClassID"]));
            GridView1.DataSource = bind(record, int.Parse(Request.QueryString["ClassID"]));
            GridView1.DataBind();
            this.litPagerButton.Text = Pager.PagerButton(record);
        }
        /// <summary>
        /// Returns the requested page of the class's lessons, ordered by start time. The where
        /// clause joins LessonDegree to Users and Classroom, so a lesson whose teacher or classroom
        /// has no matching row is left out. The connection is disposed when the using block ends,
        /// so Pager.accRecord has to finish reading before it returns.
        /// </summary>
        private DataTable bind(VirtualRecord record, int ClassID)
        {
            using (OleDbConnection connection = new OleDbConnection(db.ConnectionString))
            {
                connection.Open();
                OleDbCommand command = new OleDbCommand();
                command.Connection = connection;
                string sqltext = "Select LessonDegree.*,Users.TrueName as TeacherName,Classroom.ClassroomName \r\n                                from LessonDegree,Users,Classroom \r\n                                where LessonDegree.TeacherID = Users.UserID \r\n                                and LessonDegree.ClassroomID = Classroom.ClassroomID and ClassID="
                    + ClassID + " order by LessonDegree.StartDate asc";
                command.CommandText = sqltext;
                DataTable table = Pager.accRecord(command, record);
                return table;
            }
        }

        private DataSet GetDataSet()
        {
            DataSet set = new DataSet();
            DataTable table = new DataTable();
            table.Columns.Add("ClassID", Type.GetType("System.Int32"));
            table.Columns.Add("PeriodTimeID", Type.GetType("System.Int32"));
            table.Columns.Add("PeriodTimeName", Type.GetType("System.String"));
            table.Columns.Add("Minute", Type.GetType("System.Int32"));
            table.Columns.Add("Lessons", Type.GetType("System.Int32"));
            table.Columns.Add("Week", Type.GetType("System.Int32"));
            table.Columns.Add("TeacherID", Type.GetType("System.Int32"));
            table.Columns.Add("TeacherName", Type.GetType("System.String"));
            table.Columns.Add("ClassroomID", Type.GetType("System.Int32"));
            table.Columns.Add("ClassroomName", Type.GetType("System.String"));
            set.Tables.Add(table);
            return set;
        }

        private DataTable GetLessonDates(DataTable dataSource, string startDate, int Lessons)
        {
            List<DateTime> holiday = seltevio.Cache.GetHoliday();
            DateTime currentDate = Convert.ToDateTime(startDate);
            int lesson = 0;
            DataTable newDates = new DataTable();
            newDates.Columns.Add("StartDate", Type.GetType("System.DateTime"));
            newDates.Columns.Add("EndDate", Type.GetType("System.DateTime"));
            newDates.Columns.Add("Lessons", Type.GetType("System.Int32"));
            newDates.Columns.Add("TeacherID", Type.GetType("System.Int32"));
            newDates.Columns.Add("ClassroomID", Type.GetType("System.Int32"));
            while (lesson < Lessons)
            {
                if (!holiday.Contains(currentDate))
                {
                    int i = Int16.Parse(currentDate.DayOfWeek.ToString("d"));
                    DataRow[] row = dataSource.Select("Week=" + i);
                    foreach (DataRow r in row)
                    {
                        string StartDate = currentDate.ToShortDateString() + " " + seltevio.Tools.SplitTime(r["PeriodTimeName"].ToString())[0];
                        string EndDate = currentDate.ToShortDateString() + " " + seltevio.Tools.SplitTime(r["PeriodTimeName"].ToString())[1];
                        if (DateTime.Parse(startDate) < DateTime.Parse(StartDate))
                        {
                            DataRow newRow = newDates.NewRow();
                            newRow["StartDate"] = StartDate;
                            newRow["EndDate"] = EndDate;
                            newRow["Lessons"] = (int)r["Lessons"];
                            newRow["TeacherID"] = r["TeacherID"];
                            newRow["ClassroomID"] = r["ClassroomID"];
                            newDates.Rows.Add(newRow);
                            lesson += (int)newRow["Lessons"];
                            if (lesson >= Lessons) break;
                        }
                    }
                }
                currentDate = currentDate.AddDays(1);
            }
            return newDates;
        }

        /// <summary>
        /// Formats the end-time column: a null end time shows as "...", and any other value shows
        /// only hour and minute, for example 14:05.
        /// </summary>
        public string EndDate(object d)
        {
            if (Convert.IsDBNull(d))
                return "...";
            return Convert.ToDateTime(d).ToString("HH:mm");
        }
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {


                // The mouseover handler saves the row's current CSS class in a script variable and
                // mouseout restores it, so the row gets back its own style after the highlight.
                e.Row.Attributes.Add("onmouseover", "currentClass = this.className; this.className='mousebg';");
                e.Row.Attributes.Add("onmouseout", "this.className = currentClass;");
                DataRowView row = (DataRowView)e.Row.DataItem;
                int UserID = (int)row["UserID"];
                int LeStateID = (int)row["LeStateID"];
                // When the current user is a head teacher distinct from the class teacher, the
                // permission is checked for the current user instead of the lesson's UserID.
                if (IsHeadTeacher())
                {
                    UserID = UserInfo.UserID;
                }
                // LeStateID 0 selects the first pair of edit and delete purviews, and any other
                // state uses the second pair. VisualEditButtons and VisualDelButtons are applied
                // to the row only when the matching check fails.
                if (LeStateID == 0)
                {
                    bool edit = IsPurview(UserID, 0, null, Purviews.教师_教师_编辑自己未上课排课);
                    bool del = IsPurview(UserID, 0, null, Purviews.教师_教师_删除自己未上课排课);

                    if (!edit)
                    {
                        swq.Web.VisualEditButtons(e.Row);

                    }
                    if (!del)
                    {
                        swq.Web.VisualDelButtons(e.Row);

                    }
                }
                else
                {
                    bool edit = IsPurview(UserID, 0, null, Purviews.教师_教师_编辑自己已上课排课);
                    bool del = IsPurview(UserID, 0, null, Purviews.教师_教师_删除自己已上课排课);

                    if (!edit)
                    {
                        swq.Web.VisualEditButtons(e.Row);

                    }
                    if (!del)
                    {
                        swq.Web.VisualDelButtons(e.Row);

                    }
                }
            }
        }
        /// <summary>
        /// Maps DayOfWeek (Sunday = 0 through Saturday = 6) to a one-character label. Any value
        /// that is not a DateTime, such as DBNull, gives an empty string.
        /// </summary>
        public string GetWeek(object d)
        {
            if (d is DateTime)
            {
                int iWeek = (int)((DateTime)d).DayOfWeek;
                switch (iWeek)
                {
                    case 0:
                        return "日";
                    case 1:
                        return "一";
                    case 2:
                        return "二";
                    case 3:
                        return "三";
                    case 4:
                        return "四";
                    case 5:
                        return "五";
                    case 6:
                        return "六";
                    default:
                        return "";
                }

            }
            return "";

        }
        protected void btnAddOneLessonDegree_Click(object sender, EventArgs e)
        {
            // ClassID is parsed to an integer before it goes into the URL, and the current path
            // and query are URL-encoded into GetUrl for the target page.
            Response.Redirect("PostLessonDegree.aspx?ClassID=" + int.Parse(Request.QueryString["ClassID"]) + "&GetUrl=" + Server.UrlEncode(Request.Url.PathAndQuery));
        }

        protected void btnClearLessonDegree_Click(object sender, EventArgs e)
        {
            // The permission is checked before anything is deleted. All of the class's lessons go
            // in one call, and the grid is then rebound.
            CallPurview(Purviews.教师_教师_删除自己未上课排课);
            db.LessonDegree.DeleteLessonDegreesTran(int.Parse(Request.QueryString["ClassID"]));
            Bind();
        }
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // The lesson's owner and state are read by ID from the table, not from the grid row.
            // The same head-teacher substitution and the same state-based choice of purview as in
            // RowDataBound then decide whether deleting is allowed.
            int LessonDegreeID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            int UserID = Convert.ToInt32(db.GetValue("LessonDegree", "UserID", "LessonDegreeID", LessonDegreeID));
            int LeStateID = Convert.ToInt32(db.GetValue("LessonDegree", "LeStateID", "LessonDegreeID", LessonDegreeID));
            if (IsHeadTeacher())
            {
                UserID = UserInfo.UserID;
            }
            bool del = IsPurview(UserID, 0, null, LeStateID == 0 ? Purviews.教师_教师_删除自己未上课排课 : Purviews.教师_教师_删除自己已上课排课);
            if (!del)
            {
                Message.Show("无权删除该课次。", MessageMode.Redirect);
                return;
            }
            db.LessonDegree.DeleteLessonDegreeTran(int.Parse(Request.QueryString["ClassID"]), LessonDegreeID);
            Bind();

            // After the delete and rebind, the class name is looked up and logged with the lesson
            // ID and the class ID, for example "Math(12)".
            string ClassName = db.GetValue("Class", "ClassName", "ClassID", int.Parse(Request.QueryString["ClassID"])).ToString();
            string logstr = string.Format("<员工>于<日期>删除了{0}号课次，隶属于班级{1}。",
                    LessonDegreeID,
                    ClassName + "(" + Request.QueryString["ClassID"] + ")");
            swq.Web.InsertSysLog(logstr, true, UserEvent.Delete);

        }
        /// <summary>
        /// Returns true only when the current user is the head teacher and the head teacher is not
        /// also the class teacher. When one person holds both roles the result is false, so the
        /// lesson's own UserID is checked.
        /// </summary>
        private bool IsHeadTeacher()
        {
            int headTeacherID = seltevio.Data.GetInt32(ClassInfo["HeadTeacherID"], -1);
            int TeacherID = (int)ClassInfo["TeacherID"];
            if (headTeacherID == TeacherID)
            {
                return false;
            }
            else if (headTeacherID == UserInfo.UserID)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        private int GetHeadTeacherID()
        {
            if (IsHeadTeacher()) //班主任
            {
                return UserInfo.UserID;
            }
            else
            {
                return 0;
            }
        }
    }
}
