/*
 * Creates or edits a student's leave record. Without a LeaveID in the query, the form starts with
 * the current time and today's dates, optionally prefilled from a StudentID. With a LeaveID, it
 * loads that record and locks the student fields. On submit, required fields are validated, an end
 * date with no time of day is pushed to 23:59:59, and the record is inserted or updated before
 * returning to the leave list. The two GetClear helpers strip those times again for display, so a
 * stored date reads back as it was entered.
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
using seltevio = VELLEREN.swq; using static VELLEREN.swq;
using VELLEREN.UserCol;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Teacher
{
    public partial class PostLeave : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.老师工作台权限);
            CallPurview(Purviews.教师_教师_给学员请假);
            JScript.wpCalendar();
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxStudentName.Attributes.Add("onclick", "javascript:void(StudentBox());");
            // Without this purview the entry timestamp box is disabled, so the user cannot change
            // it.
            if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
            {
                tbxDateAndTime.Enabled = false;
            }
            // The user list and the starting field values are filled only on the first request, so
            // a postback does not overwrite what the user typed.
            if (!IsPostBack)
            {
                ddlUser.DataSource = seltevio.Cache.Fill(seltevio.Cache.GetUsers(), Rs.Strings.请选择);
                ddlUser.DataBind();

                if (Request.QueryString["LeaveID"] == null)
                {
                    tbxDateAndTime.Text = cDateTime.Now.ToString();
                    SetNowDateTime(tbxDateAndTime.Text);
                    tbxEndDate.Text = cDateTime.Now.ToShortDateString();
                    tbxStartDate.Text = cDateTime.Now.ToShortDateString();
                    // A StudentID in the query, which tbxStudentID_TextChanged supplies through a
                    // redirect, fills the student number, name and photo. Rows[0] is read without
                    // a count check, so the student has to exist.
                    if (!string.IsNullOrEmpty(Request.QueryString["StudentID"]))
                    {
                        DataTable dtStu = db.Student.GetStudent(int.Parse(Request.QueryString["StudentID"]));
                        tbxStudentID.Text = dtStu.Rows[0]["StudentID"].ToString();
                        tbxStudentName.Text = dtStu.Rows[0]["StudentName"].ToString();
                        accStuPhoto(int.Parse(tbxStudentID.Text));
                    }
                }
                else
                {
                    DataTable dt = db.Leave.GetLeave(int.Parse(Request.QueryString["LeaveID"]));


                    // An unknown LeaveID leaves the form at its empty defaults. The student fields
                    // are disabled because the update call takes no student.
                    if (dt.Rows.Count != 0)
                    {
                        tbxStudentID.Text = dt.Rows[0]["StudentID"].ToString();
                        tbxStudentName.Text = dt.Rows[0]["StudentName"].ToString();
                        tbxDateAndTime.Text = Convert.ToDateTime(dt.Rows[0]["DateAndTime"]).ToString();
                        // Start and end lose their time part when it is exactly midnight or
                        // 23:59:59, which matches what GetDayMaxTime writes on save.
                        tbxStartDate.Text = GetClearTimeZone(dt.Rows[0]["StartDate"]);
                        tbxEndDate.Text = GetClearMaxTime(dt.Rows[0]["EndDate"]);
                        tbxRemark.Text = dt.Rows[0]["Remark"].ToString();
                        seltevio.Web.Selected(ddlUser, dt.Rows[0]["UserID"], HistoryKeys.UserID);
                        tbxStudentID.Enabled = false;
                        tbxStudentName.Enabled = false;
                        accStuPhoto(int.Parse(tbxStudentID.Text));

                    }
                }
            }
        }
        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            Message m = new Message();
            // Each empty required field adds its own message, so all problems are reported
            // together, and a user value of "0" counts as none selected. Nothing is saved unless
            // m.CallValidate() returns true.
            if (ddlUser.SelectedValue == "0")
            {
                m.Add(Rs.Messages.请选择录入员);
            }
            if (tbxRemark.Text.Trim() == "")
            {
                m.Add(Rs.Messages.请输入内容);
            }
            if (tbxDateAndTime.Text.Trim() == "")
            {
                m.Add(Rs.Messages.请输入日期);
            }
            if (tbxStartDate.Text.Trim() == "")
            {
                m.Add(Rs.Messages.请输入开始日期);
            }
            if (tbxEndDate.Text.Trim() == "")
            {
                m.Add(Rs.Messages.请输入结束日期);
            }
            if (m.CallValidate())
            {
                // The same LeaveID check as Page_Load chooses between insert and update. Only the
                // update writes a system log entry, and in both cases a false result leaves the
                // user on the form.
                if (Request.QueryString["LeaveID"] == null)
                {
                    bool success = db.Leave.InsertLeave(
                            int.Parse(tbxStudentID.Text), tbxStudentName.Text, GetNowDateTime(tbxDateAndTime.Text),
                            tbxStartDate.Text, GetDayMaxTime(tbxEndDate.Text), int.Parse(ddlUser.SelectedValue)
                            , ddlUser.SelectedItem.Text, tbxRemark.Text);
                    if (success)
                    {
                        swq.Web.Goto("Leave.aspx");
                    }
                }
                else
                {

                    bool success = db.Leave.UpdateLeave(tbxDateAndTime.Text, tbxStartDate.Text,
                        GetDayMaxTime(tbxEndDate.Text), int.Parse(ddlUser.SelectedValue), ddlUser.SelectedItem.Text, tbxRemark.Text
                        , Convert.ToInt32(Request.QueryString["LeaveID"])
                        );
                    if (success)
                    {
                        swq.Web.InsertSysLog(UserEvent.Update);
                        swq.Web.Goto("Leave.aspx");
                    }
                }
            }
        }
        private void accStuPhoto(int StudentID)
        {
            // Points both the small preview and the large popup image at the same photo URL. The
            // hover handlers call client functions named from imgBig's ClientID; the string.Format
            // calls have no placeholders, so they return their text unchanged. The preview is
            // shown, 50 units high, only when db.Student.ExistPhoto is true.
            imgBig.ImageUrl = "../GetStudentPhoto.aspx?StudentID=" + StudentID;
            imgBig.Text = "学员相片";
            imgBig.DataBind();
            imgPhoto.ImageUrl = "../GetStudentPhoto.aspx?StudentID=" + StudentID;
            imgPhoto.Attributes.Add("onmouseover", imgBig.ClientID + string.Format("_Show(this,2)", ""));
            imgPhoto.Attributes.Add("onmouseout", imgBig.ClientID + string.Format("_Close(this)", ""));
            imgPhoto.ToolTip = "学员相片";
            if (db.Student.ExistPhoto(StudentID))
            {
                imgPhoto.Height = new Unit(50);
                imgPhoto.Visible = true;
            }
            else
            {
                imgPhoto.Visible = false;
            }
        }

        /// <summary>
        /// 取时间(DateTime)的最大值(23:59:59)
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        private string GetDayMaxTime(string dateTime)
        {
            DateTime dt = DateTime.Parse(dateTime);
            // Only a time of exactly midnight is moved to the end of the day: a date entered with
            // no time becomes 23:59:59 of that day, while 18:30 stays 18:30. DateTime.Parse throws
            // a FormatException on text it cannot read.
            if (dt.Hour == 0 && dt.Minute == 0 && dt.Second == 0)
            {
                dt = dt.AddHours(23);
                dt = dt.AddMinutes(59);
                dt = dt.AddSeconds(59);
            }
            return dt.ToString();
        }

        /// <summary>
        /// 去掉时间(DateTime)的 00:00:00
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        private string GetClearTimeZone(object dateTime)
        {
            string dt = dateTime.ToString();
            DateTime sdt = Convert.ToDateTime(dateTime);
            // Any other time, even a few seconds past midnight, keeps the full string from
            // dateTime.ToString().
            if (sdt.Hour == 0 && sdt.Minute == 0 && sdt.Second == 0)
            {
                dt = sdt.ToShortDateString();
            }
            return dt;
        }

        /// <summary>
        /// 去掉时间(DateTime)的 23:59:59
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        private string GetClearMaxTime(object dateTime)
        {
            string dt = dateTime.ToString();
            DateTime sdt = Convert.ToDateTime(dateTime);
            if (sdt.Hour == 23 && sdt.Minute == 59 && sdt.Second == 59)
            {
                dt = sdt.ToShortDateString();
            }
            return dt;
        }
        protected void tbxStudentID_TextChanged(object sender, EventArgs e)
        {
            // If a student matches, the page reloads with only StudentID in the query, and
            // Page_Load fills the name and photo on its new-leave path. Otherwise the name box
            // gets a fixed marker text and nothing else changes.
            DataTable dt = db.Student.GetStudent(seltevio.Tools.GetInt(tbxStudentID.Text));
            if (dt.Rows.Count > 0)
            {
                Response.Redirect(Request.Path + "?StudentID=" + tbxStudentID.Text.Trim());
            }
            else
            {
                tbxStudentName.Text = "不存在";
            }
        }
    }
}
