/*
 * Shows a paged list of scheduled lessons filtered by school and start date, and lets staff act on
 * selected lessons, either through the null-lesson delete routine or by moving them to a make-up
 * date. Page_Load checks permissions and, on first load, reads SchoolID and StartDate from the
 * query string before calling Bind. Bind runs the filtered query through bind and Pager. The
 * search button does not rebind directly; it redirects with the filters in the query string so the
 * first-load path runs again. SignTimeState is public so the grid markup can color each lesson's
 * time span by the current sign-in window.
 */
using System;
using System.Data;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Management;

using VELLEREN.UserCol;
using static VELLEREN.swq;
using ZXing;
using System.Data.OleDb;
using System.Linq;
using System.Net.Mail;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Class
{
    public class ChangeLessons : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.DropDownList ddlSchool;
        protected System.Web.UI.WebControls.TextBox tbxStartDate;
        protected System.Web.UI.WebControls.Button btnPost;
        protected System.Web.UI.WebControls.GridView GridView1;
        protected System.Web.UI.WebControls.Literal litPagerButton;
        protected System.Web.UI.WebControls.RadioButtonList rblMode;
        protected System.Web.UI.WebControls.TextBox tbxToDate;
        protected System.Web.UI.WebControls.Button btnTo;

        /// <summary>
        /// Both permission calls run on every request, postbacks included, before any control is
        /// filled.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // 权限验证
            CallPurviewGroup(PurviewGroup.教务管理权限);
            CallPurview(Purviews.教务_教务_今日上课);

            JScript.CurTime();
            JScript.wpCalendar();

            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxToDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

            if (!IsPostBack)
            {
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), " ");
                ddlSchool.DataBind();

                // An empty or missing StartDate falls back to today's date in short format, so the
                // first view shows today's lessons.
                if (string.IsNullOrEmpty(Request.QueryString["StartDate"]))
                    tbxStartDate.Text = cDateTime.Now.ToString("d");
                else
                    tbxStartDate.Text = Request.QueryString["StartDate"];

                // The school from the query string is applied only when the list is enabled, so a
                // disabled list keeps its bound selection.
                if (ddlSchool.Enabled) swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);

                Bind();
                btnTo.OnClientClick = Rs.Messages.确定执行;
            }
        }
        void Bind()
        {
            // The same record object is passed to the query and then read by Pager.PagerButton, so
            // one instance must serve both calls.
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            record.AllShow = true;
            // The selected school value must parse as an integer; zero or less leaves the school
            // unfiltered in bind.
            GridView1.DataSource = bind(record,
                    int.Parse(ddlSchool.SelectedValue),
                    tbxStartDate.Text
                );
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }
        DataTable bind(VirtualRecord record,int SchoolID, string StartDate)
        {
            using (OleDbConnection objConnection = new OleDbConnection(db.ConnectionString))
            {
                objConnection.Open();
                OleDbCommand objCommand = new OleDbCommand();
                objCommand.Connection = objConnection;
                string SqlWhere = null;
                // Conditions are appended only for filters that are set, and swq.Data.And supplies
                // the joiner based on what SqlWhere already holds.
                if (SchoolID > 0)
                {
                    SqlWhere += swq.Data.And(SqlWhere) + "Class.SchoolID = @SchoolID";
                    // OleDb binds parameters by position, not by name, so they must be added in
                    // the same order as their placeholders appear in the final SQL: school first,
                    // then date.
                    objCommand.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }
                if (string.IsNullOrEmpty(StartDate) == false)
                {
                    // The date comparison text comes from swq.Data.CompareDateValue, and the raw
                    // input text is passed as the DBTimeStamp value for the provider to convert.
                    SqlWhere += swq.Data.And(SqlWhere) + swq.Data.CompareDateValue("LessonTime.StartDate", "@StartDate");
                    objCommand.Parameters.Add("@StartDate", OleDbType.DBTimeStamp).Value = StartDate;
                }
                // SqlWhere is reused to hold the full statement: a three-table join on ClassID and
                // ClassroomID, with the optional filter appended after "and" and rows ordered by
                // start time.
                SqlWhere = @"Select LessonTime.*,Class.ClassName, Class.SetParameters,Classroom.ClassroomName
                        from LessonTime,Class,Classroom 
                        where LessonTime.ClassID = Class.ClassID 
                        and LessonTime.ClassroomID = Classroom.ClassroomID" + (string.IsNullOrEmpty(SqlWhere) ? "" : " and " + SqlWhere) + " order by LessonTime.StartDate asc";
                objCommand.CommandText = SqlWhere;
                // Pager.accRecord executes the command with the paging record and returns the
                // table that gets bound; the connection closes when the using block ends.
                DataTable dt = Pager.accRecord(objCommand, record);
                return dt;
            }
        }
        /// <summary>
        /// Returns the lesson's "HH:mm~end" text, wrapped in green while sign-in is open and amber
        /// while sign-out is open. Offsets from SetParameters replace the swq defaults unless they
        /// are -1. Example: start 09:00, end 11:00, up 30, middle 10, last 30 gives green from
        /// 08:30 to before 10:50 and amber from 10:50 to before 11:30; outside both spans the text
        /// is plain.
        /// </summary>
        public string SignTimeState(object StartDate, object EndDate, object SetParameters)
        {
            DateTime startDate = (DateTime)StartDate;
            DateTime endDate = (DateTime)EndDate;
            string returnText = string.Format("{0}~{1}", startDate.ToString("HH:mm"), swq.Tools.EndDate(endDate));
            int up = swq.UpStart, middle = swq.UpEndAndDownStart, last = swq.DownEnd;
            if (SetParameters != null && SetParameters != System.DBNull.Value)
            {
                VELLEREN.Kernel.ClassSignInTimeSet _classSignInTimeSet = new VELLEREN.Kernel.ClassSignInTimeSet(SetParameters.ToString());
                up = _classSignInTimeSet.UpStart == -1 ? swq.UpStart : _classSignInTimeSet.UpStart;
                middle = _classSignInTimeSet.UpEndAndDownStart == -1 ? swq.UpEndAndDownStart : _classSignInTimeSet.UpEndAndDownStart;
                last = _classSignInTimeSet.DownEnd == -1 ? swq.DownEnd : _classSignInTimeSet.DownEnd;
            }
            DateTime start = startDate.AddMinutes((double)-1 * up);
            DateTime middle1 = endDate.AddMinutes((double)-1 * middle);
            DateTime end = endDate.AddMinutes((double)last);

            // The two spans meet without overlap and each excludes its end, so at most one wrapper
            // is applied.
            if (cDateTime.Now >= start && cDateTime.Now < middle1) returnText = "<span style='color:#5A8506' title='可以签到'><b>" + returnText + "</b></span>";
            if (cDateTime.Now >= middle1 && cDateTime.Now < end) returnText = "<span style='color:#E6A10E' title='可以签退'><b>" + returnText + "</b></span>";
            return returnText;
        }
        protected void btnPost_Click(object sender, EventArgs e)
        {
            // The filters go into the query string and the page reloads, so Page_Load's first-load
            // path rebinds with them.
            UrlParameters p = new UrlParameters();
            if (ddlSchool.SelectedItem != null) p.Add("SchoolID", ddlSchool.SelectedItem.Value);
            p.Add("StartDate", tbxStartDate.Text.Trim());
            p.Go();
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
            }
        }

        protected void btnTo_Click(object sender, EventArgs e)
        {
            // Mode "1" moves lessons to a new date and so needs that date; other modes skip this
            // check.
            if (rblMode.SelectedValue == "1")
            {
                if (tbxToDate.Text.Trim() == "")
                {
                    Message.Show("请输入补课日期。");
                    return;
                }
            }
            // Without the edit permission, the purview check is called explicitly for that
            // permission.
            bool IsDelete = IsPurview(Purviews.教务_排课专员_编辑未上课排课);
            if (IsDelete == false)
            {
                CallPurview(0, 0, null, Purviews.教务_排课专员_编辑未上课排课);
            }

            // Request.Form["id"] carries the ids of the checked rows; nothing happens when none
            // are posted.
            if (!string.IsNullOrEmpty(Request.Form["id"]))
            {
                StringID item = new StringID(Request.Form["id"]);
                foreach (int iC in item.Items)
                {
                    // Each selected id is handled separately; a mode other than "0" or "1" leaves
                    // it unchanged.
                    switch (rblMode.SelectedValue)
                    {
                        case "0":
                            // 更改【空课】
                            Kernel.LesssonTimeManager.DeleteNullLessonTimeTran(iC);
                            break;
                        case "1":
                            // 更改【补课】
                            db.LessonTime.UpdateLessonTimeDateTran(tbxToDate.Text.Trim(), iC);
                            break;
                    }
                }
                // The grid is rebound once, after all selected lessons have been processed.
                Bind();
            }
        }
    }
}
