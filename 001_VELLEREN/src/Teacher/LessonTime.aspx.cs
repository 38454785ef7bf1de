/*
 * Shows the lesson times of one class, named by ClassID in the query string, in a paged grid. It
 * lets the class's head teacher or teacher add, clear or delete them. Page_Load loads the class
 * row into ViewState on every request and rejects other users. It binds the grid only on first
 * load, where Bind sets up the pager and bind runs the query through Pager.accRecord. Row binding
 * and row deletion both branch on LeStateID: state 0 uses one pair of permissions and any other
 * state the other. GetDataSet and GetLessonDates build schedule tables in memory, and
 * GetLessonDates expands weekly time slots into dated lessons.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
namespace VELLEREN.Teacher
{
    public class LessonTime : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected Button btnAddOneLessonTime;
        protected Button btnClearLessonTime;
        protected GridView GridView1;
        protected Literal litPagerButton;
        protected HtmlGenericControl __mt_labBack;

        /// <summary>
        /// Reads the first row of the class table stored in ViewState; Page_Load stores it before
        /// any read, and an empty table would throw here.
        /// </summary>
        private DataRow ClassInfo
        {
            get { return ((DataTable)ViewState["ClassInfo"]).Rows[0]; }
        }
       protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.老师工作台权限);
            CallPurview(Purviews.教师_教师_查看我的班级);

            // ClassID must be a numeric query value, since int.Parse throws otherwise.
            ViewState["ClassInfo"] = db.Class.GetClass(int.Parse(Request.QueryString["ClassID"]));

            // A missing head teacher becomes -1 through the default passed to GetInt32, while
            // TeacherID is cast directly and must hold an int.
            int headerTeacherID = swq.Data.GetInt32(ClassInfo["HeadTeacherID"], -1);
            int lessonTeacherID = (int)ClassInfo["TeacherID"];

            StringID codes = new StringID();
            codes.Items.Add(headerTeacherID);
            codes.Items.Add(lessonTeacherID);

            // Access passes only when the signed-in user matches one of those two IDs.
            bool passed = codes.Items.Contains(UserInfo.UserID);

            if (!passed)
            {
                // The return skips the rest of Page_Load for a rejected user.
                Message.Show("非法排课。", MessageMode.Redirect);
                return;
            }

            if (!IsPostBack)
            {
                Bind();
            }
        }
       #region 绑定数据
       private void Bind()
       {
           VirtualRecord record = new VirtualRecord();
           // Fifteen rows per page with next/previous paging. These settings, together with
           // TodayTopCount read for this class, are handed to bind and then to PagerButton.
           record.PageSize = 15;
           record.AllShow = true;
           record.PagerMode = PagerMode.NextPrev;
           record.CurrentPageDefalut = CurrentPageDefalut.Today;
           record.TodayTopCount = db.LessonTime.GetTodayLDTopCount(int.Parse(Request.QueryString["ClassID"]));
           GridView1.DataSource = bind(record, int.Parse(Request.QueryString["ClassID"]));
           GridView1.DataBind();
           litPagerButton.Text = VELLEREN.Pager.PagerButton(record);
       }

       private DataTable bind(VirtualRecord record, int ClassID)
       {
           using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
           {
               conn.Open();
               OleDbCommand cmd = new OleDbCommand();
               cmd.Connection = conn;
               // The join on ClassroomID keeps only lessons whose classroom exists in Classroom,
               // ordered by start time. ClassID is an int, so only digits enter the SQL text.
               string strSQL = @"Select LessonTime.*,Classroom.ClassroomName 
                                from LessonTime,Classroom 
                                where LessonTime.ClassroomID = Classroom.ClassroomID and ClassID=" + ClassID + " order by LessonTime.StartDate asc";
               cmd.CommandText = strSQL;

               // The connection stays open while accRecord fills the table and is disposed when
               // the using block ends.
               DataTable dt = Pager.accRecord(cmd, record);

               return dt;
           }
       }
       #endregion

       private DataSet GetDataSet()
       {
           // Builds a DataSet holding one empty table whose columns describe a weekly slot: class,
           // period, duration, lesson count, weekday, teacher and classroom.
           DataSet ds = new DataSet();

           DataTable dtLTime = new DataTable();

           dtLTime.Columns.Add("ClassID", System.Type.GetType("System.Int32"));
           dtLTime.Columns.Add("PeriodTimeID", System.Type.GetType("System.Int32"));
           dtLTime.Columns.Add("PeriodTimeName", System.Type.GetType("System.String"));
           dtLTime.Columns.Add("Minute", System.Type.GetType("System.Int32"));
           dtLTime.Columns.Add("Lessons", System.Type.GetType("System.Int32"));
           dtLTime.Columns.Add("Week", System.Type.GetType("System.Int32"));

           dtLTime.Columns.Add("TeacherID", System.Type.GetType("System.Int32"));
           dtLTime.Columns.Add("TeacherName", System.Type.GetType("System.String"));
           dtLTime.Columns.Add("ClassroomID", System.Type.GetType("System.Int32"));
           dtLTime.Columns.Add("ClassroomName", System.Type.GetType("System.String"));
           ds.Tables.Add(dtLTime);
           return ds;
       }

       /// <summary>
       /// Expands weekly slots into dated lessons. dataSource rows need Week, PeriodTimeName,
       /// Lessons, TeacherID and ClassroomID, as in the table from GetDataSet. Starting at
       /// startDate, it walks one day at a time, skips holiday dates and adds rows until the summed
       /// Lessons reaches the Lessons argument. The total can pass it: with Lessons 5 and slots of
       /// 2, three slots give 6 before the stop.
       /// </summary>
       private DataTable GetLessonDates(DataTable dataSource,string startDate, decimal Lessons)
       {
           List<DateTime> lstHoliday = swq.Cache.GetHoliday();
          
           DateTime dtStartDate = Convert.ToDateTime(startDate);//日程表的第一天

           int LessonCount = 0;
           DataTable dtLessonTime = new DataTable();
           dtLessonTime.Columns.Add("StartDate", System.Type.GetType("System.DateTime"));
           dtLessonTime.Columns.Add("EndDate", System.Type.GetType("System.DateTime"));
           dtLessonTime.Columns.Add("Lessons", System.Type.GetType("System.Int32"));
           dtLessonTime.Columns.Add("TeacherID", System.Type.GetType("System.Int32"));
           dtLessonTime.Columns.Add("ClassroomID", System.Type.GetType("System.Int32"));


           while (LessonCount < Lessons)//当课程数小于排课课程数的时候
           {
               // Contains compares the full DateTime, time of day included, against the holiday
               // list.
               if (!lstHoliday.Contains(dtStartDate))//如果不是节假日
               {
                   // The "d" format gives the weekday number, Sunday 0 through Saturday 6, which
                   // must match the Week column.
                   int Week = short.Parse(dtStartDate.DayOfWeek.ToString("d"));//返回今天是星期几--1代表星期一
                   DataRow[] drs = dataSource.Select("Week=" + Week);

                   for (int i = 0; i < drs.Length; i++)
                   {
                       DataRow dr = drs[i];

                       string setDate = dtStartDate.ToShortDateString();
                       // SplitTime is given the period name; its first and second parts become the
                       // start and end times appended to the date.
                       string sstartDate = setDate + " " + swq.Tools.SplitTime(dr["PeriodTimeName"].ToString())[0];
                       string sendDate = setDate + " " + swq.Tools.SplitTime(dr["PeriodTimeName"].ToString())[1];

                       // Only slots starting strictly after startDate count, so on the first day a
                       // slot at or before the given time is skipped.
                       if (DateTime.Parse(startDate) < DateTime.Parse(sstartDate))
                       {
                           DataRow r = dtLessonTime.NewRow();
                           r["StartDate"] = sstartDate;
                           r["EndDate"] = sendDate;
                           r["Lessons"] = (int)drs[i]["Lessons"];
                           r["TeacherID"] = drs[i]["TeacherID"];
                           r["ClassroomID"] = drs[i]["ClassroomID"];
                           dtLessonTime.Rows.Add(r);
                           LessonCount += (int)r["Lessons"];
                           // This break leaves only the inner loop; the while condition then ends
                           // the outer loop too.
                           if (LessonCount >= Lessons)
                           {
                               break;//如果排课数大于或等于Lessons，则停止排课
                           }
                       }
                   }
               }
               dtStartDate = dtStartDate.AddDays(1);//下一天
           }
           return dtLessonTime;
       }

       public string EndDate(object d)
       {
           // A null end time shows as "...", otherwise only hours and minutes are shown.
           if (Convert.IsDBNull(d))
               return "...";
           else
               return Convert.ToDateTime(d).ToString("HH:mm");
       }
       public string GetWeek(object d)
       {
           // Maps a DateTime to its one-character weekday label; any other value, DBNull included,
           // gives an empty string.
           if (d is DateTime)
           {
               switch (((DateTime)d).DayOfWeek)
               {
                   case DayOfWeek.Sunday: return "日";
                   case DayOfWeek.Monday: return "一";
                   case DayOfWeek.Tuesday: return "二";
                   case DayOfWeek.Wednesday: return "三";
                   case DayOfWeek.Thursday: return "四";
                   case DayOfWeek.Friday: return "五";
                   case DayOfWeek.Saturday: return "六";
                   default: return "";
               }
           }
           else
               return "";
       }
       protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
       {
           if (e.Row.RowType == DataControlRowType.DataRow)
           {
               DataRowView rv = (DataRowView)e.Row.DataItem;
               // LeStateID must be a non-null int here. State 0 checks the 未上课 edit and delete
               // permissions and any other state the 已上课 ones. The row's buttons are hidden for
               // each permission the user lacks.
               int LeStateID = (int)rv["LeStateID"];
               if (LeStateID == 0)
               {
                   bool edit = IsPurview(0, 0, null, Purviews.教师_教师_编辑未上课排课);
                   bool del = IsPurview(0, 0, null, Purviews.教师_教师_删除未上课排课);

                   if (!edit)
                       swq.Web.VisualEditButtons(e.Row);
                   if (!del)
                       swq.Web.VisualDelButtons(e.Row);
               }
               else
               {
                   bool edit = IsPurview(0, 0, null, Purviews.教师_教师_编辑已上课排课);
                   bool del = IsPurview(0, 0, null, Purviews.教师_教师_删除已上课排课);
                   if (!edit)
                       swq.Web.VisualEditButtons(e.Row);
                   if (!del)
                       swq.Web.VisualDelButtons(e.Row);
               }
           }
       }

       protected void btnAddOneLessonTime_Click(object sender, EventArgs e)
       {          
           // ClassID is parsed to an int before it goes into the URL, and the current path and
           // query go in encoded as GetUrl.
           Response.Redirect("../class/PostLessonTime.aspx?module=3&ClassID=" + int.Parse(Request.QueryString["ClassID"]) +
            "&GetUrl=" + Server.UrlEncode(Request.Url.PathAndQuery));
       }

       protected void btnClearLessonTime_Click(object sender, EventArgs e)
       {
           // Clearing checks only the 未上课 delete permission; DeleteLessonTimesTran then runs for
           // the whole class with true, and the grid is rebound.
           CallPurview(Purviews.教师_教师_删除未上课排课);
           VELLEREN.Kernel.LesssonTimeManager.DeleteLessonTimesTran(int.Parse(Request.QueryString["ClassID"]), true);
           Bind();
       }

       protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
       {
           // The lesson's state is read from the database by the row's data key, not from the
           // grid.
           int lessonTimeID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
           // Deleting requires the delete permission that matches the lesson's state.
           int leStateID = Convert.ToInt32(db.GetValue("LessonTime", "LeStateID", "LessonTimeID", lessonTimeID));
           CallPurview(leStateID == 0 ? Purviews.教师_教师_删除未上课排课 : Purviews.教师_教师_删除已上课排课);
           VELLEREN.Kernel.LesssonTimeManager.DeleteLessonTimeTran(int.Parse(Request.QueryString["ClassID"]), lessonTimeID);
           Bind();

           // The class name is read after the deletion and rebind, then logged with the lesson ID
           // and class ID as a Delete event.
           string cName = db.GetValue("Class", "ClassName", "ClassID", int.Parse(Request.QueryString["ClassID"])).ToString();
           //记录日志
           string strLessonTimes =string.Format( "<员工>于<日期>删除了{0}号课次，隶属于班级{1}。", lessonTimeID, cName + "(" + Request.QueryString["ClassID"] + ")");
           swq.Web.InsertSysLog(strLessonTimes, true, UserEvent.Delete); 
       }
    }
}
