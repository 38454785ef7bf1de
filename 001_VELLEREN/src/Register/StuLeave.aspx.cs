/*
 * Shows one student's leave records in GridView1 and lets rows be deleted, with checks chosen by
 * ModuleType. Page_Load makes the permission calls and VSchool on every request but binds the grid
 * only on the first load. RowDataBound hides a row's edit and delete buttons when IsPurview
 * returns false for it. RowDeleting repeats the per-record check before deleting and rebinding.
 * ClearZone is a public formatter for date values.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using static VELLEREN.db;

namespace VELLEREN.Register
{
    public partial class StuLeave : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            switch (ModuleType)
            {
                case ModuleType.Register:
                    CallPurviewGroup(PurviewGroup.咨询报名权限);
                    CallPurview(Purviews.客服_前台文员_学员请假登记);
                    break;
                case ModuleType.Affairs:
                    CallPurviewGroup(PurviewGroup.教务管理权限);
                    CallPurview(Purviews.教务_教务_学员请假管理);
                    break;
                case ModuleType.Finance:
                    CallPurviewGroup(PurviewGroup.咨询报名权限);
                    CallPurview(Purviews.客服_前台文员_学员请假登记);
                    break;
                case ModuleType.Teacher:
                    CallPurviewGroup(PurviewGroup.老师工作台权限);
                    CallPurview(Purviews.教师_教师_学员请假登记);
                    break;
                default:
                    CallPurviewGroup(PurviewGroup.咨询报名权限);
                    CallPurview(Purviews.客服_前台文员_学员请假登记);
                    break;
            }

            // VSchool is called with the StudentID on every request, postbacks included, so it
            // runs before any grid event handler.
            VSchool(KeyName.StudentID, int.Parse(Request.QueryString["StudentID"]));
            if (!IsPostBack)
            {
                Bind();
            }
        }

        private void Bind()
        {
            GridView1.DataSource = db.Leave.GetLeaves(swq.Tools.GetInt(Request.QueryString["StudentID"]));
            GridView1.DataBind();
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int id = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            // The grid key is the leave id; GetPurviewKeyData returns the record's UserID,
            // SchoolID and InsertTime, which the calls below use.
            db.PurviewKeyClass pkc = db.PurviewKey.GetPurviewKeyData(id, KeyName.LeaveID);

            switch (ModuleType)
            {
                case ModuleType.Register:
                case ModuleType.Student:
                    CallPurview(pkc.UserID, pkc.SchoolID, pkc.InsertTime);
                    break;
                case ModuleType.Affairs:
                    // Affairs passes 0 in place of the record's user and adds an explicit purview;
                    // every other module passes the record's user, school and time.
                    CallPurview(0, pkc.SchoolID, pkc.InsertTime, Purviews.教务_教务_学员请假管理);
                    break;
                case ModuleType.Finance:
                    CallPurview(pkc.UserID, pkc.SchoolID, pkc.InsertTime);
                    break;
                case ModuleType.Teacher:
                    CallPurview(pkc.UserID, pkc.SchoolID, pkc.InsertTime);
                    break;
                default:
                    CallPurview(pkc.UserID, pkc.SchoolID, pkc.InsertTime);
                    break;
            }
            // The grid is rebound and the delete is logged only when DeleteLeave returns true.
            bool OK = db.Leave.DeleteLeave(id);
            if (OK)
            {
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }

        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Header, footer and pager rows are skipped.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;
                int UserID = (int)drv["UserID"];
                int SchoolID = (int)drv["SchoolID"];
                DateTime date = (DateTime)drv["DateAndTime"];
                bool isPurview = false;
                switch (ModuleType)
                {
                    case ModuleType.Register:
                    case ModuleType.Student:
                        isPurview = IsPurview(UserID, SchoolID, date);
                        break;
                    case ModuleType.Affairs:
                        // Affairs ignores the record's user and date, passing 0 and null instead.
                        isPurview = IsPurview(0, SchoolID, null, Purviews.教务_教务_学员请假管理);
                        break;
                    case ModuleType.Finance:
                        isPurview = IsPurview(UserID, SchoolID, date);
                        break;
                    case ModuleType.Teacher:
                        isPurview = IsPurview(UserID, SchoolID, date);
                        break;
                    default:
                        isPurview = IsPurview(UserID, SchoolID, date);
                        break;
                }
                // Both button kinds are hidden together, so a row is either fully editable or
                // fully read-only.
                if (!isPurview)
                {
                    swq.Web.VisualEditButtons(e.Row);
                    swq.Web.VisualDelButtons(e.Row);
                }
            }
        }
        /// <summary>
        /// 去除时区
        /// </summary>
        public string ClearZone(object dateTime)
        {
            // Values at exactly 00:00:00 or 23:59:59 become the short date alone; any other time
            // keeps the full ToString text, so 08:30:00 stays with its time. Milliseconds are not
            // checked.
            string d = dateTime.ToString();
            DateTime dd = Convert.ToDateTime(dateTime);
            if (dd.Hour == 0 && dd.Minute == 0 && dd.Second == 0 || dd.Hour == 23 && dd.Minute == 59 && dd.Second == 59)
            {
                d = dd.ToShortDateString();
            }
            return d;
        }
    }
}
