/*
 * Shows whether a student's lessons clash in time. Bind passes the StudentID and ClassID query
 * values to db.LessonTime.Conflict and shows either the no-conflict or the conflict block, binding
 * repBlock with any rows. The static bind builds a lesson listing for all classes of the student
 * plus the given class, ordered by start time. GridView1_RowDataBound compares each row with the
 * one before it through the last* fields, so it needs rows in start order, and GetWeek and EndDate
 * format values for display.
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
using m = VELLEREN.m;
using VELLEREN;
using VELLEREN.Kernel;

namespace VELLEREN.Mobile.Register
{
    public partial class TimeConflict : m.autoUserInfo
    {
        /// <summary>
        /// Hold the times and row of the previous data row; a new page instance starts them at
        /// MinValue, so the first row can only be marked through the following row.
        /// </summary>
        DateTime laststartdate = DateTime.MinValue, lastenddate = DateTime.MinValue;
        GridViewRow lastrow = null;
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.咨询报名权限);
            if (!IsPostBack)
            {
                Bind();
            }
        }
        private void Bind()
        {
            // StudentID must parse as an integer, while a missing or invalid ClassID goes through
            // GetInt.
            DataTable dt = db.LessonTime.Conflict(Int32.Parse(Request.QueryString["StudentID"]), swq.Tools.GetInt(Request.QueryString["ClassID"]), false);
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
        /// <summary>
        /// Gathers the ClassIDs of the student's StuClass rows, adds ClassID if it is not already
        /// there and lists those classes' lessons with teacher, room and class names.
        /// </summary>
        public static DataTable bind(VirtualRecord record, int StudentID, int ClassID)
        {
            using (OleDbConnection con = new OleDbConnection(db.ConnectionString))
            {
                con.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = con;
                StringID ids = new StringID();
                cmd.CommandText = "Select ClassID from StuClass where StudentID="
                                    + StudentID;

                cmd.Parameters.Clear();
                OleDbDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    // The cast needs ClassID to be an int column.
                    ids.Items.Add((int)dr[0]);
                }
                dr.Close();
                if (!ids.Items.Contains(ClassID))
                {
                    ids.Items.Add(ClassID);
                }

                if (ids.Items.Count > 0)
                {
                    string Where = null;
                    // The class filter is added only when StudentID or ClassID is above 0;
                    // otherwise lessons of every class are listed.
                    if (StudentID > 0 || ClassID > 0)
                        Where += swq.Data.And(Where) + "LessonDegree.ClassID in (" + ids.Ids + ")";//冲突排除

                    #region SQL
                    Where = @"
                        Select 
                        LessonDegree.*,
                        Users.TrueName as TeacherName,
                        Classroom.ClassroomName,
                        Class.ClassName

                        from LessonDegree,Class,Users,Classroom
                        where 
                        LessonDegree.TeacherID = Users.UserID
                        and LessonDegree.ClassID = Class.ClassID
                        and LessonDegree.ClassroomID = Classroom.ClassroomID " + (string.IsNullOrEmpty(Where) ? "" : " and " + Where)
                            + " order by LessonDegree.StartDate asc";
                    cmd.CommandText = Where;
                    DataTable dt = Pager.accRecord(cmd, record);
                    return dt;
                    #endregion
                }

                return null;
            }

        }

        #region 时间冲突
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;
                DateTime startDate = (DateTime)drv["StartDate"];
                DateTime endDate = (DateTime)drv["EndDate"];
                // A row clashes when its start lies in [previous start, previous end) or its end
                // in (previous start, previous end]: after 9:00-10:00, a 9:30-10:30 lesson starts
                // inside and both rows turn red. Only neighbouring rows are compared.
                if (startDate >= laststartdate && startDate < lastenddate
                    || endDate > laststartdate && endDate <= lastenddate)
                {
                    HtmlContainerControl span = (HtmlContainerControl)e.Row.FindControl("spanDate");
                    span.Attributes.Add("style", "font-weight:bold;color:red");
                    span.Attributes.Add("title", "时间冲突");
                    // lastrow is null for the first row, so only the current row is marked then.
                    if (lastrow != null)
                    {
                        span = (HtmlContainerControl)lastrow.FindControl("spanDate");
                        span.Attributes.Add("style", "font-weight:bold;color:red");
                        span.Attributes.Add("title", "时间冲突");
                    }
                }
                laststartdate = startDate;
                lastenddate = endDate;
                lastrow = e.Row;
            }
        }
        public string EndDate(object d)
        {
            // A null end time shows as "..."; otherwise only the hour and minute.
            if (Convert.IsDBNull(d)) { return "..."; }
            else
            {
                return Convert.ToDateTime(d).ToString("HH:mm");
            }
        }
        public string GetWeek(object d)
        {
            if (d is DateTime)
            {
                // DayOfWeek counts from Sunday as 0, so 0 maps to "日" and 1 to 6 to Monday through
                // Saturday.
                switch ((int)((DateTime)d).DayOfWeek)
                {
                    case 0: return "日";
                    case 1: return "一";
                    case 2: return "二";
                    case 3: return "三";
                    case 4: return "四";
                    case 5: return "五";
                    case 6: return "六";
                    default: return "";
                }
            }
            return "";
        }
        #endregion
        #region 操作
        //编辑模式
        public int id
        {
            get
            {
                // -1 is the default when ViewState holds no id.
                return Convert.ToInt32(ViewState["id"] ?? "-1");
            }
            set
            {
                ViewState["id"] = value;
            }
        }
        //按钮
        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Edit")
            {
                id = Int32.Parse(e.CommandArgument.ToString());
            }
            else if (e.CommandName == "Cancel")
            {
                id = -1;
            }
            else if (e.CommandName == "Update")
            {
                int Mode = Convert.ToInt32(e.CommandArgument);
                TextBox tbxClassroomName = (TextBox)e.Item.FindControl("tbxClassroomName");
                TextBox tbxSeating = (TextBox)e.Item.FindControl("tbxSeating");
                DropDownList ddlSchool = (DropDownList)e.Item.FindControl("ddlSchool");
                DropDownList ddlLockState = (DropDownList)e.Item.FindControl("ddlLockState");
            }
            else if (e.CommandName == "Delete")
            {

            }
            // Runs after every command, so conflicts are queried again after each click.
            Bind();
        }
        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {

        }
        #endregion
    }
}
