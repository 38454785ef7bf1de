/*
 * Registers a new student leave or edits an existing one, depending on whether the query string
 * carries LeaveID. Page_Load checks the module's permissions, fills the drop-downs and prefills
 * the form on first load. It also redirects back to itself with a chosen student. btnSubmit_Click
 * validates the form and calls the insert or update. The three date helpers keep end dates at
 * 23:59:59 of the day when stored and show them as plain dates when read back.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using static VELLEREN.swq;
using Rs = VELLEREN.SafeConverter;
namespace VELLEREN.Register
{
    public partial class PostLeave : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            // Register, Finance and any unlisted module share the first branch, so an unknown
            // module still gets a permission check before the page continues.
            switch (ModuleType)
            {
                case ModuleType.Register:
                case ModuleType.Finance:
                default:
                    CallPurviewGroup(PurviewGroup.咨询报名权限);
                    CallPurview(Purviews.客服_前台文员_学员请假登记);
                    this.Title = "请假办理-教务";
                    break;
                case ModuleType.Affairs:
                    CallPurviewGroup(PurviewGroup.教务管理权限);
                    CallPurview(Purviews.教务_教务_学员请假管理);
                    this.Title = "请假办理-教务";
                    break;
                case ModuleType.Teacher:
                    CallPurviewGroup(PurviewGroup.老师工作台权限);
                    CallPurview(Purviews.教师_教师_学员请假登记);
                    this.Title = "请假办理-老师";
                    break;
            }

            // Registers the calendar script; the two date boxes open it on focus, and clicking the
            // name box runs StudentBox.
            JScript.wpCalendar();
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxStudentName.Attributes.Add("onclick", "javascript:void(StudentBox());");
            //录入信息时间权限加判断
            if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
            {
                // Without the permission, the entry time stays at the value set on first load and
                // cannot be edited.
                tbxDateAndTime.Enabled = false;
            }
            // The argument is split on '$'; for example "sid$42" reloads the page with
            // studentid=42 and the current module. That reload then takes the StudentID branch
            // below, because QueryString keys match regardless of case.
            string epostArg = Request.Params.Get(postEventArgumentID);
            if (!string.IsNullOrEmpty(epostArg))
            {
                string[] cpostArg = epostArg.Split('$');
                switch (cpostArg[0])
                {
                    case "sid":
                        if (cpostArg.Length > 1)
                            Response.Redirect(Request.Url.LocalPath + "?studentid=" + cpostArg[1] + "&module=" + (int)this.ModuleType);
                        break;
                }
            }

            // Runs only on first load, so a postback keeps what the user typed instead of being
            // overwritten by these defaults.
            if (!IsPostBack)
            {

                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                ddlUser.DataBind();

                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), " ");
                ddlSchool.DataBind();

                //录入
                if (Request.QueryString["LeaveID"] == null)
                {

                    // The same text goes to SetNowDateTime and to the box. The insert path reads
                    // the box back through GetNowDateTime, while the update path sends the box
                    // text unchanged.
                    tbxDateAndTime.Text = cDateTime.Now.ToString();
                    SetNowDateTime(tbxDateAndTime.Text);
                    tbxEndDate.Text = cDateTime.Now.ToShortDateString();
                    tbxStartDate.Text = cDateTime.Now.ToShortDateString();
                    if (!string.IsNullOrEmpty(Request.QueryString["StudentID"]))
                    {
                        // VSchool is called with the student id before the student row is read.
                        // The first row is then taken as the student.
                        VSchool(KeyName.StudentID, int.Parse(Request.QueryString["StudentID"]));
                        DataTable dtStudent = db.Student.GetStudent(int.Parse(Request.QueryString["StudentID"]));
                        tbxStudentID.Text = dtStudent.Rows[0]["StudentID"].ToString();
                        tbxStudentName.Text = dtStudent.Rows[0]["StudentName"].ToString();
                    }

                }
                //修改 
                else
                {
                    // Edit mode fills the form from the stored row. If no row is found, every
                    // field keeps its first-load default.
                    DataTable dtGoods = db.Leave.GetLeave(int.Parse(Request.QueryString["LeaveID"]));
                    if (dtGoods.Rows.Count != 0)
                    {
                        tbxStudentID.Text = dtGoods.Rows[0]["StudentID"].ToString();
                        tbxStudentName.Text = dtGoods.Rows[0]["StudentName"].ToString();
                        tbxDateAndTime.Text = Convert.ToDateTime(dtGoods.Rows[0]["DateAndTime"]).ToString();
                        // Both date helpers remove time parts that the save path added or that
                        // mark a whole day, so the user sees the plain date.
                        tbxStartDate.Text = GetClearTimeZone(dtGoods.Rows[0]["StartDate"]);
                        tbxEndDate.Text = GetClearMaxTime(dtGoods.Rows[0]["EndDate"]);
                        tbxRemark.Text = dtGoods.Rows[0]["Remark"].ToString();
                        swq.Web.Selected(ddlUser, dtGoods.Rows[0]["UserID"], HistoryKeys.UserID);
                        swq.Web.Selected(ddlSchool, dtGoods.Rows[0]["PostSchoolID"], HistoryKeys.SchoolID);
                        // The student fields are locked because UpdateLeave takes no student or
                        // school values and cannot change them.
                        tbxStudentID.Enabled = false;
                        tbxStudentName.Enabled = false;
                    }
                }
            }
        }
        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            Message ml = new Message();



            // The school must be selected and have a value above zero. The list is filled with a "
            // " entry, so a school must actually be chosen.
            if (ddlSchool.SelectedItem == null || !(int.Parse(ddlSchool.SelectedValue) > 0))
            { ml.Add("请选择办理校区。"); }
            if (ddlUser.SelectedValue == "0")
            {
                ml.Add(Rs.Messages.请选择录入员);
            }
            if (tbxRemark.Text.Trim() == "")
            {
                ml.Add(Rs.Messages.请输入内容);
            }
            if (tbxDateAndTime.Text.Trim() == "")
            {
                ml.Add(Rs.Messages.请输入日期);
            }
            if (tbxStartDate.Text.Trim() == "")
            {
                ml.Add(Rs.Messages.请输入开始日期);
            }
            if (tbxEndDate.Text.Trim() == "")
            {
                ml.Add(Rs.Messages.请输入结束日期);
            }

            // Nothing is saved unless CallValidate returns true after the checks above have added
            // their messages.
            if (ml.CallValidate())
            {

                if (Request.QueryString["LeaveID"] == null)
                {
                    // VerifyPost runs only on the insert path, not before an update.
                    VerifyPost();
                    bool b = db.Leave.InsertLeave(
                        int.Parse(tbxStudentID.Text)
                        , tbxStudentName.Text
                        , GetNowDateTime(tbxDateAndTime.Text)
                        , tbxStartDate.Text
                        , GetDayMaxTime(tbxEndDate.Text)
                        , int.Parse(ddlSchool.SelectedValue)
                        , ddlSchool.SelectedItem.Text
                        , int.Parse(ddlUser.SelectedValue)
                        , ddlUser.SelectedItem.Text
                        , tbxRemark.Text
                        );
                    // If the insert returns false, this code neither redirects nor shows a
                    // message.
                    if (b)
                    {
                        swq.Web.Goto("Leave.aspx?module=" + (int)ModuleType);
                    }
                }
                else
                {
                    bool b = db.Leave.UpdateLeave(
                        tbxDateAndTime.Text
                        , tbxStartDate.Text
                        , GetDayMaxTime(tbxEndDate.Text)
                        , int.Parse(ddlUser.SelectedValue)
                        , ddlUser.SelectedItem.Text
                        , tbxRemark.Text
                        , Convert.ToInt32(Request.QueryString["LeaveID"])
                        );
                    if (b)
                    {
                        // A system log entry is written only for a successful update, not for an
                        // insert.
                        swq.Web.InsertSysLog(UserEvent.Update);
                        swq.Web.Goto("Leave.aspx?module=" + (int)ModuleType);
                    }
                }
            }

        }
        /// <summary>
        /// 获得当天的最大时间（23:59:59）
        /// </summary>
        private string GetDayMaxTime(string dateTime)
        {
            // DateTime.Parse reads the text in the current culture and throws on text it cannot
            // read. Only an exact midnight is moved. For example, a date with no time becomes
            // 23:59:59 of that day, and 18:30:00 is returned unchanged.
            DateTime tempTime = DateTime.Parse(dateTime);
            if (tempTime.Hour == 0 && tempTime.Minute == 0 && tempTime.Second == 0)
            {
                tempTime = tempTime.AddHours(23);
                tempTime = tempTime.AddMinutes(59);
                tempTime = tempTime.AddSeconds(59);
            }
            return tempTime.ToString();
        }

        /// <summary>
        /// Returns the date alone when the value is exactly midnight; otherwise returns the value's
        /// full string, so a start time like 08:15:00 is kept visible.
        /// </summary>
        private string GetClearTimeZone(object dateTime)
        {
            string time = dateTime.ToString();
            DateTime tempTime = Convert.ToDateTime(dateTime);
            if (tempTime.Hour == 0 && tempTime.Minute == 0 && tempTime.Second == 0)
            {
                time = tempTime.ToShortDateString();
            }
            return time;
        }

        /// <summary>
        /// The reverse of GetDayMaxTime: a stored 23:59:59 shows as the bare date, which saving
        /// again turns back into 23:59:59. Any other time is shown in full.
        /// </summary>
        private string GetClearMaxTime(object dateTime)
        {
            string time = dateTime.ToString();
            DateTime tempTime = Convert.ToDateTime(dateTime);
            if (tempTime.Hour == 23 && tempTime.Minute == 59 && tempTime.Second == 59)
            {
                time = tempTime.ToShortDateString();
            }
            return time;
        }
        protected void tbxStudentID_TextChanged(object sender, EventArgs e)
        {
            // GetInt turns the typed id into an int for the lookup. The page reloads only when a
            // matching student is found.
            DataTable studentTable = db.Student.GetStudent(swq.Tools.GetInt(tbxStudentID.Text));
            if (studentTable.Rows.Count > 0)
            {
                // The trimmed id is what goes into the query string; the current module is carried
                // over as the "sid$" reload above does.
                Response.Redirect(Request.Path + "?StudentID=" + tbxStudentID.Text.Trim() + "&module=" + (int)this.ModuleType);
            }
            else
            {
                // Leaves a not-found marker in the name box. The id box keeps the unmatched text,
                // which the insert would later parse as the student id.
                tbxStudentName.Text = "不存在";
            }
        }
    }
}
