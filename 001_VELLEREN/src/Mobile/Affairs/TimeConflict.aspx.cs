/*
 * Mobile page listing lesson-time conflicts for the StudentID and ClassID query values. Bind calls
 * db.LessonTime.Conflict and shows either the no-conflict block or the repeater filled with the
 * rows. The static bind method builds a separate paged query over the lesson times of all the
 * student's classes plus the given class. The id property keeps the row being edited in ViewState
 * across postbacks.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.OleDb;
using static VELLEREN.swq;
using VELLEREN.Kernel;

namespace VELLEREN.Mobile.Affairs
{
    public class TimeConflict : m.autoUserInfo
    {
        protected HtmlHead Head1;
        protected HtmlLink mobileCss;
        protected HtmlForm form1;
        protected HtmlGenericControl yesc;
        protected HtmlGenericControl noc;
        protected Repeater repBlock;
        protected HtmlGenericControl __mt_labBack;

        protected void Page_Load(object sender, EventArgs e)
        {
           
            CallPurviewGroup(PurviewGroup.教务管理权限);
            if (!IsPostBack)
            {
                Bind();
            }
          
           
        }
        private void Bind()
        {
            // StudentID is parsed with int.Parse and throws when missing, while ClassID goes
            // through swq.Tools.GetInt.
            DataTable dt=db.LessonTime.Conflict(int.Parse(Request.QueryString["StudentID"]),swq.Tools.GetInt(Request.QueryString["ClassID"]),false);
            // With no rows the noc block is shown and yesc hidden; any rows swap the two and bind
            // the repeater.
            if (dt.Rows.Count == 0)
            {
                noc.Visible = true;
                yesc.Visible = false;
            }
            else
            {
                noc.Visible = false;
                yesc.Visible = true;
                repBlock.DataSource = dt;
                repBlock.DataBind();
            }
        }

        public static DataTable bind( VirtualRecord record, int StudentID, int ClassID)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = conn;
                StringID id = new StringID();
                // Collects every ClassID the student is enrolled in from StuClass.
                Comm.CommandText = "Select ClassID from StuClass where StudentID=" + StudentID;
                Comm.Parameters.Clear();
                OleDbDataReader dr = Comm.ExecuteReader();
                while (dr.Read())
                {
                    id.Items.Add((int)dr[0]);
                }
                dr.Close();
                // The given ClassID is added only when absent: a student in classes 3 and 7 with
                // ClassID 9 yields 3, 7, 9, while ClassID 7 leaves 3, 7.
                if(!id.Items.Contains(ClassID))
                    id.Items.Add(ClassID);
                if (id.Items.Count > 0)
                {
                    string s = null;
                    // The IN filter is built only when StudentID or ClassID is positive; with both
                    // at 0 or below, the query has no class filter and covers every lesson time.
                    if (StudentID > 0 || ClassID > 0)
                    {
                        s += Data.And(s) + "LessonTime.ClassID in (" + id.Ids + ")";
                    }
                    // The right-hand side reads s before the assignment replaces it, so the filter
                    // built above is appended after the join conditions.
                    s = @"
                        Select 
                        LessonTime.*,
                        Users.TrueName as TeacherName,
                        Classroom.ClassroomName,
                        Class.ClassName

                        from LessonTime,Class,Users,Classroom
                        where 
                        LessonTime.TeacherID = Users.UserID
                        and LessonTime.ClassID = Class.ClassID
                        and LessonTime.ClassroomID = Classroom.ClassroomID " + (string.IsNullOrEmpty(s) ? "" : " and " + s) + " order by LessonTime.StartDate asc";

                    Comm.CommandText = s;

                    // The finished command is handed to VELLEREN.Pager.accRecord together with
                    // record.
                    DataTable dt = VELLEREN.Pager.accRecord(Comm, record);
                    return dt;
                }
                else return null;
            }
        }
        /// <summary>
        /// Formats an end time as hours and minutes, or returns "..." when the value is DBNull.
        /// </summary>
        public string EndDate(object d)
        {
            if (Convert.IsDBNull(d)) return "...";
            return Convert.ToDateTime(d).ToString("HH:mm");
        }
        /// <summary>
        /// Returns the single-character weekday name for a DateTime value, and an empty string for
        /// anything else, including DBNull.
        /// </summary>
        public string GetWeek(object d)
        {
            if (d is DateTime)
            {
                switch (((DateTime)d).DayOfWeek)
                {
                    case DayOfWeek.Sunday:
                        return "日";
                    case DayOfWeek.Monday:
                        return "一";
                    case DayOfWeek.Tuesday:
                        return "二";
                    case DayOfWeek.Wednesday:
                        return "三";
                    case DayOfWeek.Thursday:
                        return "四";
                    case DayOfWeek.Friday:
                        return "五";
                    case DayOfWeek.Saturday:
                        return "六";
                    default:
                        return "";
                }
            }
            else return "";
        }
        DateTime laststartdate = DateTime.MinValue;
        DateTime lastenddate = DateTime.MinValue;
        GridViewRow lastrow = null;
        /// <summary>
        /// 获取或设置编辑时间 -1代表没有编辑
        /// </summary>
        public int id
        {
            get
            {
                // Defaults to -1 when nothing is stored; the value survives postbacks in
                // ViewState.
                return Convert.ToInt32(ViewState["id"] ?? "-1");
            }
            set
            {
                ViewState["id"] = value;
            }
        }
        /// <summary>
        /// Edit stores the row's argument in id and Cancel resets it to -1; every command then ends
        /// with Bind, reloading the conflict list.
        /// </summary>
        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Edit")
            {
                id = int.Parse(e.CommandArgument.ToString());
            }
            else if (e.CommandName == "Cancel")
            {
                id = -1;
            }
            else if (e.CommandName == "Update")
            {
                int i = Convert.ToInt32(e.CommandArgument);
                TextBox classname = (TextBox)e.Item.FindControl("tbxClassroomName");
                TextBox seating = (TextBox)e.Item.FindControl("tbxSeating");
                DropDownList ddlShool = (DropDownList)e.Item.FindControl("ddlSchool");
                DropDownList ddlLockState = (DropDownList)e.Item.FindControl("ddlLockState");
            }
            else if (e.CommandName == "Delete")
            {
            }
            Bind();
        }
        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
        }
    }
}
