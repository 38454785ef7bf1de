/*
 * Creates a one-student class from a bill item, using the BillItemID, ProductID and StudentID
 * query values. On first load, Page_Load checks permissions, fills the lists and proposes a class
 * number and name. ddlSchool_SelectedIndexChanged narrows the classrooms to a school, and
 * cbxAutoID_CheckedChanged switches manual class-number entry. btnSubmit_Click validates the form
 * and inserts the class through db.TimeClass.InsertOneClassTran. It then stores the time rule, may
 * queue an SMS, and redirects, while GetLinkUrl filters the return link shown in a warning.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
using static VELLEREN.swq;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Affairs
{
    public partial class PostOneClass : autoUserInfo
    {
        /// <summary>
        /// The two purview calls run on every request, postbacks included, before any control is
        /// configured; data-bound setup happens only inside the !IsPostBack branch.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.教务管理权限);
            CallPurview(Purviews.教务_教务_选班处理);
            JScript.wpCalendar();
            swq.Web.setDictionary(tbxTimeRule, 1);
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxExpiryDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            ddlTeacher.Attributes.Add("onchange", "GetTID(this.value);");
            // The last row of tbSet is hidden on every request, not only the first load.
            tbSet.Rows[tbSet.Rows.Count - 1].Visible = false;

            // The entry date and time box stays editable only for users holding that purview.
            if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
                tbxDateAndTime.Enabled = false;

            if (!swq.CustomID)
                cbxAutoID.Enabled = false;
            if (!IsPostBack)
            {
                StringBuilder sb = new StringBuilder();
                // Ann1 is always assigned here, getting a link to the classroom page when the
                // cached classroom table is empty and an empty string otherwise.
                if (swq.Cache.GetClassroom().Rows.Count == 0)
                    sb.AppendFormat("<a href='{0}'>开班前请先创建教室</a>。", "../Class/Classroom.aspx");
                Ann1.Text = sb.ToString();

                trHeadTeacher.Visible = swq.HeadTeacher;

                // Each custom field row is routed by CustomIndex, and indices outside 1 to 5 are
                // ignored; for example a row with CustomIndex 3 and CustomWidth 120 sets c3's
                // visibility from CustomState (false when unreadable), tbxCustom3 to 120 pixels
                // and labCustom3 to CustomName.
                DataTable dt_custom = db.CustomFields.GetCustomFields("Class");
                foreach (DataRow dr in dt_custom.Rows)
                    switch ((int)dr["CustomIndex"])
                    {
                        case 1:
                            c1.Visible = swq.Data.GetBoolean(dr["CustomState"], false);
                            tbxCustom1.Width = new Unit((int)dr["CustomWidth"]);
                            labCustom1.Text = dr["CustomName"].ToString();
                            break;
                        case 2:
                            c2.Visible = swq.Data.GetBoolean(dr["CustomState"], false);
                            tbxCustom2.Width = new Unit((int)dr["CustomWidth"]);
                            labCustom2.Text = dr["CustomName"].ToString();
                            break;
                        case 3:
                            c3.Visible = swq.Data.GetBoolean(dr["CustomState"], false);
                            tbxCustom3.Width = new Unit((int)dr["CustomWidth"]);
                            labCustom3.Text = dr["CustomName"].ToString();
                            break;
                        case 4:
                            c4.Visible = swq.Data.GetBoolean(dr["CustomState"], false);
                            tbxCustom4.Width = new Unit((int)dr["CustomWidth"]);
                            labCustom4.Text = dr["CustomName"].ToString();
                            break;
                        case 5:
                            c5.Visible = swq.Data.GetBoolean(dr["CustomState"], false);
                            tbxCustom5.Width = new Unit((int)dr["CustomWidth"]);
                            labCustom5.Text = dr["CustomName"].ToString();
                            break;

                    }
                // The SMS box starts checked only when SMS is on and the enrolment event is
                // enabled; in every other case it is unchecked and disabled, overriding
                // SMSSelectBox.
                cbxSMS.Enabled = swq.SMSSelectBox;
                if (swq.SMSState)
                {
                    cbxSMS.Checked = true;
                    if (!swq.Web.SMSEvent(SMSEvent.录入选班信息后))
                    {
                        cbxSMS.Checked = false;
                        cbxSMS.Enabled = false;
                    }
                }
                else
                {
                    cbxSMS.Checked = false;
                    cbxSMS.Enabled = false;
                }
                // BillItemID must be an integer, or int.Parse throws; the bill item's first row
                // must exist, and its Amount becomes the default total lessons.
                int BillItemID = int.Parse(Request.QueryString["BillItemID"]);
                DataTable dtBillItem = db.Bill.GetBillItem(BillItemID);
                int Amount = Convert.ToInt32(dtBillItem.Rows[0]["Amount"]);
                tbxLessons.Text = Amount.ToString();
                tbxDateAndTime.Text = cDateTime.Now.ToString();
                // The entry time shown here is read back on submit through GetNowDateTime.
                SetNowDateTime(tbxDateAndTime.Text);
                DataTable courses = db.Course.GetCourse(int.Parse(Request.QueryString["ProductID"]));
                ddlCourse.DataSource = courses;
                ddlClassroom.DataSource = swq.Cache.Fill(swq.Cache.GetClassroom(), Rs.Strings.请选择);
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                ddlPostSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                // Teacher lists keep only IsTeacher=1 users when FilterUsers is set; the
                // head-teacher list gets a blank first item instead of the prompt, since zero
                // there means fall back to the main teacher.
                ddlTeacher.DataSource = swq.Cache.FillSchoolUsers(UserInfo, swq.FilterUsers ? "IsTeacher=1" : "", Rs.Strings.请选择);
                ddlHeadTeacher.DataSource = swq.Cache.FillSchoolUsers(UserInfo, swq.FilterUsers ? "IsTeacher=1" : "", " ");
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                SimpleCode1.DataSource = swq.Cache.FillSchoolUsers(UserInfo, "", null);
                SimpleCode3.DataSource = swq.Cache.FillSchoolUsers(UserInfo, "", null);
                // One DataBind binds every source set above; it must precede reading
                // ddlCourse.SelectedItem when the class name is built below.
                DataBind();
                // Earlier enrolments of this student in this product replace the Ann1 text with a
                // renewal warning, whose return link passes through GetLinkUrl and is
                // HTML-encoded.
                DataTable dt1 = db.TimeClass.GetStuClass(int.Parse(Request.QueryString["ProductID"]), int.Parse(Request.QueryString["StudentID"]), false);
                if (dt1.Rows.Count > 0)
                {
                    sb = new StringBuilder();
                    sb.AppendFormat("发现学员曾经购买过此课程，如果现在是续费，建议您回到上级选择“选择已选班级”。 <a href='{0}'>【点击返回】</a>", HttpUtility.HtmlEncode(GetLinkUrl(Request.QueryString["geturl"])));
                    Ann1.Text = sb.ToString();
                }
                // A course with LessonMinute above zero fixes and locks the minutes box, otherwise
                // the user types it; courses.Rows[0] requires the product to have at least one
                // course.
                if (swq.Tools.GetInt(courses.Rows[0]["LessonMinute"]) > 0)
                {
                    tbxLessonMinute.Text = courses.Rows[0]["LessonMinute"].ToString();
                    tbxLessonMinute.Enabled = false;
                }
                else
                {
                    tbxLessonMinute.Enabled = true;
                }
                // Called directly so the classroom list is filtered for the initially selected
                // school; if that value is not above zero the unfiltered list bound earlier stays.
                ddlSchool_SelectedIndexChanged(ddlSchool, new EventArgs());


                // The proposed number is the maximum for the current year plus one, the second
                // argument being the year followed by four zeros; a maximum of YYYY0007 proposes
                // YYYY0008.
                tbxClassID.Text = (db.Class.GetMaxClassID(cDateTime.Now.Year, int.Parse(cDateTime.Now.Year + "0000")) + 1).ToString();
                DataTable dtStudent = db.Student.GetStudent(int.Parse(Request.QueryString["StudentID"]));

                // For numbers of eight or more characters the name is course text, two-digit year,
                // dash, characters 5 to 8 parsed as an integer, student name in brackets and 班, so
                // ...0008 yields "-8"; shorter numbers give course text plus the bracketed name.
                if (tbxClassID.Text.Trim().Length >= 8)
                    tbxClassName.Text = ddlCourse.SelectedItem.Text + string.Format("{0}-{1}({2})", cDateTime.Now.ToString("yy"), int.Parse(tbxClassID.Text.Trim().Substring(4, 4)), dtStudent.Rows[0]["StudentName"]) + "班";
                else
                    tbxClassName.Text = ddlCourse.SelectedItem.Text + string.Format("({0})", dtStudent.Rows[0]["StudentName"]);
            }
        }
        /// <summary>
        /// Returns an empty string for null, empty or unparsable input, and for absolute URIs that
        /// are not http or https. For a relative value it also returns empty when a colon appears
        /// with no '/', '?' or '#', or before the first of them. For example "page.aspx?x=a:b" is
        /// kept because its colon follows the '?'.
        /// </summary>
        private static string GetLinkUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return "";
            url = url.Trim();
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out uri))
                return "";
            if (uri.IsAbsoluteUri)
                return (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps) ? url : "";
            int colon = url.IndexOf(':');
            if (colon >= 0)
            {
                int sep = url.IndexOfAny(new char[] { '/', '?', '#' });
                if (sep < 0 || colon < sep)
                    return "";
            }
            return url;
        }
        /// <summary>
        /// When checked, the number is computed on submit instead of taken from the disabled box.
        /// </summary>
        protected void cbxAutoID_CheckedChanged(object sender, EventArgs e)
        {
            if (cbxAutoID.Checked)
                tbxClassID.Enabled = false;
            else
                tbxClassID.Enabled = true;
        }
        /// <summary>
        /// SelectedValue must parse as an integer; only a value above zero rebinds the classrooms,
        /// filtered by SchoolID.
        /// </summary>
        protected void ddlSchool_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (int.Parse(ddlSchool.SelectedValue) > 0)
            {
                ddlClassroom.DataSource = swq.Cache.Fill(swq.Cache.GetClassroom(), "SchoolID=" + ddlSchool.SelectedValue, Rs.Strings.请选择);
                ddlClassroom.DataBind();
            }
        }
        /// <summary>
        /// Every failing check adds a message, and nothing is written unless CallValidate returns
        /// true; the trial class limit applies only when the query string carries no ClassID.
        /// </summary>
        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            Message m = new Message();
            if (tbxClassID.Text.Trim() == "") m.Add(Rs.Messages.请输入班号);
            if (tbxClassName.Text.Trim() == "") m.Add(Rs.Messages.请输入班名);
            if (ddlCourse.SelectedItem == null || ddlCourse.SelectedItem.Value == "0") m.Add(Rs.Messages.请选择课程);
            if (ddlTeacher.SelectedValue == "0") m.Add(Rs.Messages.请选择主讲老师);
            if (ddlSchool.SelectedItem == null || ddlSchool.SelectedItem.Value == "0") m.Add(Rs.Messages.请选择校区);
            if (ddlClassroom.SelectedItem == null || ddlClassroom.SelectedItem.Value == "0") m.Add(Rs.Messages.请选择教室);
            if (swq.Tools.GetInt(tbxLessons.Text) == 0) m.Add(Rs.Messages.请输入总课时);
            if (swq.Tools.GetInt(tbxLessonMinute.Text) == 0) m.Add(Rs.Messages.请输入课时分钟数);
            if (tbxStartDate.Text.Trim() == "") m.Add(Rs.Messages.请选择开课日期);
            if (ddlUser.SelectedValue == "0") m.Add(Rs.Messages.请选择录入员);
            if (ddlPostSchool.SelectedItem == null || ddlPostSchool.SelectedItem.Value == "0") m.Add(Rs.Messages.请选择报名点);
            if (swq.VersionType == VersionType.Trial && string.IsNullOrEmpty(Request.QueryString["ClassID"]))
                if (!(db.GetCount("Class") < swq.MaxClassCount)) m.Add(Rs.Messages.班级数超);
            if (m.CallValidate())
            {
                VerifyPost();
                // Blank or non-numeric sign-in time boxes are passed with a -1 fallback; only the
                // resulting SID is used in the insert.
                Kernel.ClassSignInTimeSet cas = new Kernel.ClassSignInTimeSet(int.Parse(ddlAutoAbsent.SelectedValue),
                    int.Parse(ddlAbsentDepleteLesson.SelectedValue),
                    int.Parse(ddlLeaveDepleteLesson.SelectedValue),
                    int.Parse(ddlAutoAttendLD.SelectedValue),
                    int.Parse(ddlAutoAttendLessons.SelectedValue),
                    swq.Tools.GetInt(tbxUpStart.Text.Trim(), -1),
                    swq.Tools.GetInt(tbxUpEndAndDownStart.Text.Trim(), -1),
                    swq.Tools.GetInt(tbxDownEnd.Text.Trim(), -1));
                // With automatic numbering the maximum is queried again at submit, so the stored
                // number can differ from the one shown on the page.
                int ClassID = cbxAutoID.Checked ? (db.Class.GetMaxClassID(cDateTime.Now.Year, int.Parse(cDateTime.Now.Year + "0000")) + 1) : int.Parse(tbxClassID.Text);
                // A head teacher value of zero stores the main teacher's ID and name instead. The
                // end and expiry dates go through GetDayMaxTime and AllowDBNull, and the time rule
                // through ToDBC.
                int n_ClassTranID = db.TimeClass.InsertOneClassTran(
                    int.Parse(Request.QueryString["BillItemID"]),
                    int.Parse(Request.QueryString["StudentID"]),
                    ClassID,
                    tbxClassName.Text.Trim(),
                    int.Parse(ddlCourse.SelectedValue),
                    ddlCourse.SelectedItem.Text,
                    1,
                    int.Parse(ddlTeacher.SelectedValue),
                    ddlTeacher.SelectedItem.Text,
                    int.Parse(ddlHeadTeacher.SelectedValue) == 0 ? int.Parse(ddlTeacher.SelectedValue) : int.Parse(ddlHeadTeacher.SelectedValue),
                    int.Parse(ddlHeadTeacher.SelectedValue) == 0 ? ddlTeacher.SelectedItem.Text : ddlHeadTeacher.SelectedItem.Text,
                    swq.Tools.ToDBC(tbxTimeRule.Text),
                    int.Parse(ddlClassroom.SelectedValue),
                    ddlClassroom.SelectedItem.Text,
                    tbxStartDate.Text,
                    swq.Tools.AllowDBNull(swq.Tools.GetDayMaxTime(tbxEndDate.Text.Trim())),
                    1,
                    swq.Tools.GetInt(tbxLessons.Text),
                    swq.Tools.AllowDBNull(swq.Tools.GetDayMaxTime(tbxExpiryDate.Text)),
                    swq.Tools.GetInt(tbxLessonMinute.Text),
                    swq.Tools.GetDecimal(tbxLessonCommission.Text),
                    tbxCustom1.Text.Trim(),
                    tbxCustom2.Text.Trim(),
                    tbxCustom3.Text.Trim(),
                    tbxCustom4.Text.Trim(),
                    tbxCustom5.Text.Trim(),
                    cas.SID,
                    int.Parse(ddlAutoAbsent.SelectedValue),
                    int.Parse(ddlAutoAttendLD.SelectedValue),
                    "",
                    int.Parse(ddlSchool.SelectedValue),
                    ddlSchool.SelectedItem.Text,
                    GetNowDateTime(tbxDateAndTime.Text),
                    int.Parse(ddlContinueReg.SelectedValue),
                    int.Parse(ddlPostSchool.SelectedValue),
                    ddlPostSchool.SelectedItem.Text,
                    int.Parse(ddlUser.SelectedValue),
                    ddlUser.SelectedItem.Text);

                // The typed time rule is saved under the same dictionary key 1 that Page_Load
                // passes for tbxTimeRule, and the cached dictionary is dropped so the next read
                // reloads it.
                string dic = string.Format("{0}‖1", tbxTimeRule.Text.Trim());
                db.Dictionary.setDictionary(dic);
                swq.Cache.RemoveCache("caDictionary");
                // The SMS is sent only if the box is checked and SMS is still on; any exception in
                // this block is swallowed, so the redirect below still runs.
                if (cbxSMS.Checked)
                    if (swq.SMSState)
                        try
                        {
                            // The event row is found by the enrolment event's key and used only
                            // when its LockState equals Normal.
                            DataRow dr_event = swq.Cache.GetSendEvent().Rows.Find((int)SMSEvent.录入选班信息后);
                            if ((int)dr_event["LockState"] == (int)swq.State.Normal)
                            {
                                string Body = (string)dr_event["Content"];
                                // The class is reloaded by the ClassID just inserted to fill the
                                // placeholders. Each pattern allows spaces inside the braces, so
                                // "{ 班号 }" becomes the class number. Two start-date placeholders
                                // both receive StartDate, and two classroom placeholders both
                                // receive ClassroomName.
                                DataTable dt_Class = db.Class.GetClass(ClassID);
                                DataRow drClass = dt_Class.Rows[0];
                                if (drClass != null)
                                {
                                    Body = Regex.Replace(Body, "{ *班级名称 *}", drClass["ClassName"].ToString(), RegexOptions.IgnoreCase);
                                    Body = Regex.Replace(Body, "{ *班号 *}", drClass["ClassID"].ToString(), RegexOptions.IgnoreCase);
                                    Body = Regex.Replace(Body, "{ *讲师 *}", drClass["TeacherName"].ToString(), RegexOptions.IgnoreCase);
                                    Body = Regex.Replace(Body, "{ *开班日期 *}", swq.Tools.GetClearTimeZone(drClass["StartDate"]), RegexOptions.IgnoreCase);
                                    Body = Regex.Replace(Body, "{ *开课时间 *}", swq.Tools.GetClearTimeZone(drClass["StartDate"]), RegexOptions.IgnoreCase);
                                    Body = Regex.Replace(Body, "{ *上课规律 *}", drClass["TimeRule"].ToString(), RegexOptions.IgnoreCase);
                                    Body = Regex.Replace(Body, "{ *上课教室 *}", drClass["ClassroomName"].ToString(), RegexOptions.IgnoreCase);
                                    Body = Regex.Replace(Body, "{ *教室 *}", drClass["ClassroomName"].ToString(), RegexOptions.IgnoreCase);
                                    Body = Regex.Replace(Body, "{ *上课校区 *}", drClass["SchoolName"].ToString(), RegexOptions.IgnoreCase);
                                }
                                // The message goes to the query-string student, delayed by the
                                // event's DelayMinute.
                                db.Sending.SendMsg(swq.Tools.GetInt(Request.QueryString["StudentID"]), Body, (int)dr_event["DelayMinute"]);
                            }
                        }
                        catch { }
                // Redirects to the GetUrl query value after a successful insert.
                swq.Web.Goto("GetUrl2", Request.QueryString["GetUrl"]);
            }
        }
    }
}
