/*
 * Shows and manages a mobile list of lessons, filtered by school and start date. On load it sends
 * the client to LessonDay.aspx with today's date. Bind builds a paging record of 20 rows, bind
 * runs the joined lesson query through Pager.accRecord with that record, and the same record then
 * drives the pager buttons. SignTimeState colours each lesson's time range by whether sign-in or
 * sign-out is open now. btnExc_Click records attendance for every posted lesson id and then
 * rebinds the grid.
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
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Mobile.Class
{
    public partial class TodayLessons : m.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The target page gets today's date, formatted with the short "d" pattern, in its
            // today query parameter.
            Response.Redirect("LessonDay.aspx?today=" + cDateTime.Now.ToString("d"));

            //权限验证
            CallPurviewGroup(PurviewGroup.教务管理权限);
            CallPurview(Purviews.教务_教务_今日上课);
            swq.JScript.CurTime();
            swq.JScript.wpCalendar();
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            if (!IsPostBack)
            {
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), " ");
                ddlSchool.DataBind();

                // With no StartDate in the query string, the date box defaults to today's short
                // date.
                if (string.IsNullOrEmpty(Request.QueryString["StartDate"]))
                {
                    tbxStartDate.Text = cDateTime.Now.ToString("d");
                }
                else
                {
                    tbxStartDate.Text = Request.QueryString["StartDate"];
                }
                if (ddlSchool.Enabled)
                {
                    swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
                }
                Bind();

                btnExc.OnClientClick = Rs.Messages.确定执行;
            }
        }

        private void Bind()
        {
            // Pager.accRecord gets this record together with the command, and Pager.PagerButton
            // then renders the pager from the same record.
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            record.AllShow = false;
            record.Mobile = true;
            GridView1.DataSource = bind(record, int.Parse(ddlSchool.SelectedValue.ToString()), tbxStartDate.Text);
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }

        private DataTable bind(VirtualRecord record, int SchoolID, string StartDate)
        {
            using (OleDbConnection cn = new OleDbConnection(db.ConnectionString))
            {
                cn.Open();
                OleDbCommand Command = new OleDbCommand();
                Command.Connection = cn;

                string where = null;
                // A SchoolID of zero or less adds no school condition, so lessons from every
                // school are listed.
                if (SchoolID > 0)
                {
                    where += swq.Data.And(where) + "Class.SchoolID = @SchoolID";
                    // OleDb binds parameters by position rather than by name, so they are added in
                    // the same order as their conditions join the filter text.
                    Command.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }

                if (!string.IsNullOrEmpty(StartDate))
                {
                    where += swq.Data.And(where) + swq.Data.CompareDateValue("LessonTime.StartDate", "@StartDate");
                    Command.Parameters.Add("@StartDate", OleDbType.DBTimeStamp).Value = StartDate;
                }
                where ="Select LessonTime.*,Class.ClassName, Class.SetParameters,Classroom.ClassroomName\r\n                        from LessonTime,Class,Classroom \r\n                        where LessonTime.ClassID = Class.ClassID \r\n                        and LessonTime.ClassroomID = Classroom.ClassroomID"
                        + (string.IsNullOrEmpty(where) ? "" : " and " + where) + " order by LessonTime.StartDate asc";
                // The filter is joined onto the fixed LessonTime/Class/Classroom join with " and "
                // only when it is non-empty, and rows are sorted by start time, earliest first.
                Command.CommandText = where;

                DataTable Dt = Pager.accRecord(Command, record);
                return Dt;
            }
        }

        /// <summary>
        /// 判断当前上课时间是否有效
        /// </summary>
        /// <param name="StartDate"></param>
        /// <param name="EndDate"></param>
        /// <param name="SetParameters"></param>
        /// <returns></returns>
        public string SignTimeState(object StartDate, object EndDate, object SetParameters)      
        {
            // Unboxing throws if a value is not a DateTime: InvalidCastException for DBNull,
            // NullReferenceException for null.
            DateTime _StartDate = (DateTime)StartDate;
            DateTime _EndDate = (DateTime)EndDate;
            //本节课的时间
            string dateStr = string.Format("{0}-{1}", _StartDate.ToString("HH:mm"), swq.Tools.EndDate(_EndDate));

            int UpStart = swq.UpStart;          //上课签到有效时间
            int UpEndAndDownStart = swq.UpEndAndDownStart;  //签到和签退的临界点
            int DownEnd = swq.DownEnd;          //签退有效时间

            if (SetParameters != null && SetParameters != DBNull.Value)
            {
                VELLEREN.Kernel.ClassSignInTimeSet ClassSignInTimeSet = new VELLEREN.Kernel.ClassSignInTimeSet(SetParameters.ToString());
                // A class-level setting of -1 falls back to the matching swq default.
                UpStart = ClassSignInTimeSet.UpStart == -1 ? swq.UpStart : ClassSignInTimeSet.UpStart;
                UpEndAndDownStart = ClassSignInTimeSet.UpEndAndDownStart == -1 ? swq.UpEndAndDownStart : ClassSignInTimeSet.UpEndAndDownStart;
                DownEnd = ClassSignInTimeSet.DownEnd == -1 ? swq.DownEnd : ClassSignInTimeSet.DownEnd;
            }

            // Example: a lesson from 10:00 to 11:00 with UpStart 15, UpEndAndDownStart 10 and
            // DownEnd 20 gives a sign-in window from 09:45 to 10:50 and a sign-out window from
            // 10:50 to 11:20.
            DateTime signAndUpStartDate = _StartDate.AddMinutes(-UpStart);         //签到时间
            DateTime upEndAndDownStart = _EndDate.AddMinutes(-UpEndAndDownStart);  //签到和签退的临界点
            DateTime downEndDate = _EndDate.AddMinutes(DownEnd);                   //签退时间

            // Both windows are half-open and meet at upEndAndDownStart, so at most one wrapper is
            // applied; outside both windows the range is returned as plain text.
            if (cDateTime.Now >= signAndUpStartDate && cDateTime.Now < upEndAndDownStart)
            {
                dateStr = "<span style='color:#5A8506' title='可以签到'><b>" + dateStr + "</b></span>";
            }
            if (cDateTime.Now >= upEndAndDownStart && cDateTime.Now < downEndDate)
            {
                dateStr = "<span style='color:#E6A10E' title='可以签退'><b>" + dateStr + "</b></span>";
            }

            return dateStr;
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
            UrlParameters parameters = new UrlParameters();

            if (ddlSchool.SelectedItem != null)
            {
                // SchoolID and StartDate are the names Page_Load reads back from the query string.
                parameters.Add("SchoolID", ddlSchool.SelectedItem.Value);
            }
            parameters.Add("StartDate", tbxStartDate.Text.Trim());

            parameters.Go();
        }

        protected void btnExc_Click(object sender, EventArgs e)
        {
            //权限验证
            CallPurview(0, 0, null, Purviews.教务_考勤专员_录入学员考勤);

            // "id" is a raw form field, which StringID splits into integer lesson ids.
            if (!string.IsNullOrEmpty(Request.Form["id"]))
            {
                StringID stringId = new StringID(Request.Form["id"]);
                foreach (int ID in stringId.Items)
                {
                    // When no option in rblTruancy is selected, SelectedValue is an empty string
                    // and int.Parse throws a FormatException.
                    db.Attend.InsertAttendTran(ID, int.Parse(rblTruancy.SelectedValue));
                }
                Bind();
            }
        }
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
            }
        }
    }
}
