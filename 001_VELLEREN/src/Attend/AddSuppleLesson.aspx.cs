/*
 * Runs the page that enrols a student into a single scheduled lesson of a class, picked by the
 * LessonTimeID query-string value. The user finds a student with the keyword search, or through a
 * postback event argument. A single match redirects back to this page with StudentID in the query
 * string, and the first-load branch of Page_Load then shows the student and fills the list of
 * usable student courses. Changing the enrolment type, the chosen course or the lesson count
 * reruns SetTotalLessons and then SetEnabled. These refill the default lessons, unit price and
 * expiry date and lock or unlock those boxes. The post button passes the values to
 * AttendManager.OtherSuppleLesson and then navigates away with swq.Web.Goto.
 */
using VELLEREN.Kernel;
using static VELLEREN.swq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI.WebControls;

namespace VELLEREN.Attend
{
    /// <summary>
    /// 插班上课
    /// </summary>
    public partial class AddSuppleLesson : autoUserInfo
    {
        /// <summary>
        /// Permissions are checked first, by module type, before any postback event or query-string
        /// value is acted on.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            SetModuleType(ModuleType.Affairs);
            switch (ModuleType)
            {
                case VELLEREN.ModuleType.Register:
                    Title = "插班上课-前台";
                    CallPurviewGroup(PurviewGroup.咨询报名权限);
                    CallPurview(Purviews.客服_前台文员_今日上课);
                    CallPurview(Purviews.客服_前台文员_学员选班登记);
                    break;

                case VELLEREN.ModuleType.Affairs:
                    Title = "插班上课-教务";
                    CallPurviewGroup(PurviewGroup.教务管理权限);
                    CallPurview(Purviews.教务_教务_插班上课);
                    break;
                default:
                    break;
            }
            // The postback argument has the form "name" or "name$value", and only the text between
            // the first and second '$' becomes the value. For example, "pz$12345" gives the case
            // "pz" and searches for 12345. Any unrecognised name is itself used as the search
            // keyword.
            String eventArgument = Request.Params.Get(postEventArgumentID);
            if (!string.IsNullOrEmpty(eventArgument))
            {
                string value = "";
                if (eventArgument.Contains("$"))
                {
                    value = eventArgument.Split('$')[1];
                    eventArgument = eventArgument.Split('$')[0];
                }
                switch (eventArgument)
                {
                    case "sxmt":
                        this.tbxStudentID.Text = "";
                        // With the keyword box emptied, btnSearch_Click stops at its empty-keyword
                        // check, so this case clears the box and shows that message.
                        btnSearch_Click(tbxStudentID, new EventArgs());
                        break;

                    case "ct":
                        break;

                    case "pz":
                        this.tbxStudentID.Text = value;
                        btnSearch_Click(tbxStudentID, new EventArgs());
                        break;

                    default:
                        this.tbxStudentID.Text = eventArgument;
                        btnSearch_Click(tbxStudentID, new EventArgs());
                        break;
                }
            }
            swq.JScript.wpCalendar();
            tbxExpiryDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

            // LessonTimeID must be present and numeric on every request, because int.Parse throws
            // otherwise. The lesson must also exist, because li[0] and li[1] are read without a
            // count check.
            List<object> li = db.getValues("Select Class.ClassID,Class.ClassName from LessonTime,Class where LessonTime.ClassID = Class.ClassID and LessonTime.LessonTimeID=" + int.Parse(Request.QueryString["LessonTimeID"]));
            int classID = (int)li[0];
            string className = (string)li[1];
            labClassName.Text = className;

            // The student panel and course list are built only on the first request, so later
            // postbacks do not add the course items a second time.
            if (!IsPostBack)
            {
                if (!String.IsNullOrEmpty(Request.QueryString["StudentID"]))
                {
                    int studentID = int.Parse(Request.QueryString["StudentID"] ?? "0");
                    if (studentID > 0)
                    {
                        DataTable dt = db.Student.GetStudent(studentID);

                        labStudentName.Text = "";
                        // The stored photo bytes are embedded inline as a base64 data URI labelled
                        // jpg, so no separate image request is made.
                        if (dt.Rows[0]["Photo"] is byte[])
                        {
                            byte[] d = (byte[])dt.Rows[0]["Photo"];
                            string righttext = Convert.ToBase64String(d);
                            string imageSrc = string.Format("data:image/{0};base64,{1}", "jpg", righttext);
                            labStudentName.Text = string.Format("<img src='{0}' /><br />", imageSrc);
                        }
                        // The name, the phone number passed through PrivacyTelNumber with 3, and
                        // the control-panel link are each HTML-encoded. The link carries the
                        // current path and query as its return address.
                        labStudentName.Text += string.Format("姓名：<b>{0}</b> <br /> 电话：{1}<br /><a href='{2}' class='btn btn-default'>控制面板</a>", Server.HtmlEncode(Convert.ToString(dt.Rows[0]["StudentName"])),
                            Server.HtmlEncode(Convert.ToString(PrivacyTelNumber(dt.Rows[0]["Phone"], 3))),
                            Server.HtmlEncode(string.Format("../Register/StuControlPanel.aspx?StudentID={0}&module=1&geturl={1}", dt.Rows[0]["StudentID"], swq.Web.PathAndQuery())));
                        List<object> li2 = db.getValues("select CourseID from Class,LessonTime where Class.ClassID = LessonTime.ClassID and LessonTime.LessonTimeID = " + int.Parse(Request.QueryString["LessonTimeID"]));
                        int courseID = (int)li2[0];
                        // Each usable student course becomes an item whose value is the
                        // StuCourseID. For example, Title "Term A" with Remainder 12.5 shows as
                        // "Term A(余课12.5)-" followed by the scope text.
                        DataTable dtSC = StuCourseManager.GetUsableStuCourse(studentID, courseID, 0);
                        foreach (DataRow dr in dtSC.Rows)
                        {
                            string scTitle = dr["Title"].ToString();
                            this.ddlStuCourse.Items.Add(new ListItem(string.Format("{0}(余课{1})-{2}", scTitle, dr["Remainder"].ToString(), swq.Web.UseScopeText((int)dr["UseScope"])), dr["StuCourseID"].ToString()));
                        }
                        // The item with value "0" is always added last. SetEnabled treats 0 as the
                        // wallet case and unlocks all three input boxes.
                        this.ddlStuCourse.Items.Add(new ListItem("无-(从钱包扣款)", "0"));
                        // A student already in this class only gets the label note; nothing here
                        // stops the enrolment from being posted.
                        int c = db.getInt("Select Count(*) from StuClass where ClassID = " + classID + " and StudentID = " + studentID);
                        if (c > 0)
                        {
                            this.labClassMsg.Text = "(学员已加入)";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An enrolment type must be chosen before anything is posted. Lessons and unit price go
        /// through decimal.Parse, so an empty or non-numeric box throws instead of showing a
        /// message. StudentID comes from the query string, not from the search box.
        /// </summary>
        protected void btnPost_Click(object sender, EventArgs e)
        {
            Message msg = new Message();
            if (rblStuType.SelectedIndex == -1) msg.Add("请选择插班类型。");
            if (msg.CallValidate())
            {
                if (ddlStuCourse.SelectedItem != null && ddlStuCourse.SelectedIndex > -1)
                {
                    AttendManager.OtherSuppleLesson(int.Parse(Request.QueryString["StudentID"]),
                        int.Parse(Request.QueryString["LessonTimeID"]),
                        int.Parse(rblStuType.SelectedValue),
                        decimal.Parse(tbxLessons.Text),
                        decimal.Parse(tbxUnitPrice.Text),
                        swq.Data.GetDayMaxTime(tbxExpiryDate.Text.Trim()),
                        cbxAttend.Checked,
                        int.Parse(ddlStuCourse.SelectedValue), UserInfo.SchoolID, UserInfo.UserID);
                    swq.Web.Goto();
                }
            }
        }

        /// <summary>
        /// The keyword must be at least 2 characters, and a purely numeric keyword at least 5. For
        /// example, "ab" passes, "1234" is rejected and "12345" passes.
        /// </summary>
        protected void btnSearch_Click(object sender, EventArgs e)
        {
            labMsg.Text = "";
            if (tbxStudentID.Text.Trim() == "")
            {
                labMsg.Text = "：（关键字不能为空！";
                return;
            }
            if (tbxStudentID.Text.Trim().Length < 2)
            {
                labMsg.Text = "：（关键字至少两个字符！";
                return;
            }
            if (swq.Tools.IsNumber(tbxStudentID.Text.Trim()) && tbxStudentID.Text.Trim().Length < 5)
            {
                labMsg.Text = "：（纯数字关键字至少5位以上！";
                return;
            }
            DataTable dt = db.Student.FoundStudent(tbxStudentID.Text.Trim());
            // Exactly one match redirects to this same page with that StudentID, keeping
            // LessonTimeID and the URL-encoded geturl. The first-load branch of Page_Load then
            // builds the student panel.
            if (dt != null && dt.Rows.Count == 1)
            {
                String url = Request.Url.LocalPath + "?StudentID={0}&LessonTimeID={1}&GetUrl={2}";
                url = string.Format(url, dt.Rows[0]["StudentID"], Request.QueryString["LessonTimeID"], Server.UrlEncode(Request.QueryString["geturl"]));
                Response.Redirect(url);
                return;
            }
            if (dt == null || dt.Rows.Count == 0)
            {
                labMsg.Text = "：（没找到学员！";
            }
            else
            {
                // Results of more than 100 rows are refused rather than bound; results of 2 to 100
                // rows are listed for the user to pick from.
                if (dt.Rows.Count > 100)
                {
                    labMsg.Text = "查询到的数据太多，请调整关键字后重试！";
                    return;
                }
                gvStudents.DataSource = dt;
                gvStudents.DataBind();
            }
        }

        /// <summary>
        /// The select link is disabled only when the user has a school (SchoolID &gt; 0), the row
        /// is from a different school and swq.CrossSelectStu is false. Users whose SchoolID is 0 or
        /// less can select any row.
        /// </summary>
        protected void gvStudents_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView v = (DataRowView)e.Row.DataItem;
                int schoolID = (int)v["SchoolID"];
                if (UserInfo.SchoolID > 0)
                {
                    if (UserInfo.SchoolID != schoolID && swq.CrossSelectStu == false)
                    {
                        HyperLink hlk = (HyperLink)e.Row.FindControl("hlkSelect");
                        hlk.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// SetTotalLessons runs before SetEnabled, so the defaults are written first and the lock
        /// state is applied afterwards.
        /// </summary>
        protected void ddlStuCourse_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetTotalLessons();
            SetEnabled();
        }

        /// <summary>
        /// 设置课程总课时
        /// </summary>
        private void SetTotalLessons()
        {
            // Nothing is recalculated until a student, an enrolment type and a course item are all
            // present.
            if (Request.QueryString["StudentID"] == null) return;
            if (rblStuType.SelectedIndex == -1) return;
            if (ddlStuCourse.SelectedIndex == -1) return;

            // Looks up the student's existing StuClass row for the class of this lesson. If none
            // is found, stuClassID stays 0 and -1 is passed to CreateVirtualStuClass.
            List<object> li = db.getValues(
                    @"Select StuClass.StuClassID,StuClass.UnitPrice,StuClass.ExpiryDate 
            from StuClass,Class,LessonTime 
            where StuClass.ClassID = Class.ClassID 
            and Class.ClassID = LessonTime.ClassID 
            and StuClass.StudentID = " + int.Parse(Request.QueryString["StudentID"])
            + " and LessonTime.LessonTimeID = " + int.Parse(Request.QueryString["LessonTimeID"]));
            int stuClassID = 0;
            decimal unitPrice = 0;
            object expiryDate = null;
            if (li.Count > 0)
            {
                stuClassID = (int)li[0];
                unitPrice = (decimal)li[1];
                expiryDate = li[2];
            }
            List<object> li2 = db.getValues("Select LessonTime.Lessons,LessonTime.StartDate,Class.CourseID from LessonTime,Class where LessonTime.ClassID = Class.ClassID and LessonTime.LessonTimeID = " + int.Parse(Request.QueryString["LessonTimeID"]));
            decimal lessons = (decimal)li2[0];
            DateTime startDate = (DateTime)li2[1];
            int courseID = (int)li2[2];
            // The attend box is usable only for a lesson starting today, and it is ticked
            // automatically only while the start time is still ahead. For example, a lesson at
            // 18:00 seen at 14:00 is enabled and ticked; seen at 19:00 it is enabled but left as
            // it was; a lesson tomorrow is disabled and unticked.
            if (startDate.Date == cDateTime.Now.Date)
            {
                this.cbxAttend.Enabled = true;
                if (startDate > cDateTime.Now)
                {
                    this.cbxAttend.Checked = true;
                }
            }
            else
            {
                this.cbxAttend.Enabled = false;
                this.cbxAttend.Checked = false;
            }
            StuCourseManager.VirtualStuClassParameter parameter = StuCourseManager.CreateVirtualStuClass(int.Parse(rblStuType.SelectedValue), int.Parse(this.ddlStuCourse.SelectedValue), stuClassID > 0 ? stuClassID : -1);
            
            // The lesson count is only filled when the box is empty, so a value the user typed
            // survives the recalculation that tbxLessons_TextChanged triggers.
            if (tbxLessons.Text == "")
            {
                tbxLessons.Text = lessons.ToString("0.##");
            }
            // The price comes from the first source that applies: the custom parameter values,
            // then the existing StuClass price and expiry, then BillManager.GetMorePrice.
            // GetMorePrice uses the lesson count, read as 0 if it does not parse, and that branch
            // leaves the expiry box unchanged.
            if (parameter.Custom)
            {
                this.tbxUnitPrice.Text = parameter.UnitPrice.ToString("0.##");
                this.tbxExpiryDate.Text = parameter.EndDate.ToString();
            }
            else
            {
                if (stuClassID > 0)
                {
                    this.tbxUnitPrice.Text = unitPrice.ToString("0.##");
                    this.tbxExpiryDate.Text = expiryDate is DateTime ? expiryDate.ToString() : "";
                }
                else
                {
                    decimal morePrice = BillManager.GetMorePrice(courseID, UserInfo.SchoolID, swq.Tools.GetDecimal(tbxLessons.Text, 0));
                    this.tbxUnitPrice.Text = morePrice.ToString("0.##");
                }
            }
        }

        /// <summary>
        /// All three boxes are locked first. Then the wallet item (value 0) unlocks all three. With
        /// a real course, enrolment type 2 unlocks lessons and expiry but keeps the unit price
        /// locked, and every other type leaves all three locked.
        /// </summary>
        private void SetEnabled()
        {
            if (ddlStuCourse.SelectedIndex == -1) return;
            if (rblStuType.SelectedIndex == -1) return;

            tbxLessons.Enabled = false;
            tbxUnitPrice.Enabled = false;
            this.tbxExpiryDate.Enabled = false;

            int stuType = int.Parse(rblStuType.SelectedValue);
            int stuCourseID = int.Parse(this.ddlStuCourse.SelectedValue);
            if (stuCourseID == 0)
            {
                tbxLessons.Enabled = true;
                tbxUnitPrice.Enabled = true;
                tbxExpiryDate.Enabled = true;
                return;
            }
            switch (stuType)
            {
                case 0:
                    break;

                case 1:
                    break;

                case 2:
                    this.tbxLessons.Enabled = true;
                    this.tbxExpiryDate.Enabled = true;
                    break;

                default:
                    break;
            }
        }

        protected void rblStuType_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetTotalLessons();
            SetEnabled();
        }

        protected void tbxLessons_TextChanged(object sender, EventArgs e)
        {
            SetTotalLessons();
            SetEnabled();
        }
    }
}
