/*
 * Backs a mobile teacher page for editing one scheduled lesson of a class and for approving or
 * rejecting a lesson a student booked. On the first request Page_Load stores the class row in
 * ViewState and fills the dropdowns. When a LessonTimeID is in the query string, it also loads
 * that lesson into the form. Postback handlers read the stored row through ClassInfo and use its
 * LessonMinute to work out end times and lesson counts. Post validates, re-checks access and saves
 * the lesson, while btnNo_Click deletes it. Either path may then send the student a system
 * message.
 */
using Rs = VELLEREN.SafeConverter;
namespace VELLEREN.Mobile.Teacher
{
    using VELLEREN;
    using VELLEREN.Kernel;
    using VELLEREN.UserCol;
    using static VELLEREN.swq;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Web;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class SetStuTime : m.autoUserInfo
    {
        protected HtmlLink mobileCss;
        protected HtmlForm form1;
        protected Label labStudentName;
        protected Label labClassName;
        protected TextBox tbxSubject;
        protected TextBox tbxStartDate;
        protected TextBox tbxStartTime;
        protected TextBox tbxEndTime;
        protected DropDownList ddlPeriodTime;
        protected TextBox tbxLessons;
        protected Label labM;
        protected RadioButtonList rblLessonType;
        protected ExtraLessons ExtraLessons1;
        protected DropDownList ddlTeacher;
        protected SimpleCode SimpleCode1;
        protected DropDownList ddlAssistant;
        protected SimpleCode SimpleCode2;
        protected DropDownList ddlClassroom;
        protected TextBox tbxRemark;
        protected DropDownList ddlUser;
        protected HtmlGenericControl divPost;
        protected Button btnPost;
        protected Button btnNo2;
        protected HtmlGenericControl ykOK;
        protected TextBox tbxContent;
        protected Button btnYes;
        protected Button btnNo;
        protected HtmlGenericControl __mt_labBack;
        /// <summary>
        /// First row of the class table that Page_Load puts in ViewState on the first request.
        /// Postbacks read it from there instead of querying the class again. It throws if read
        /// before Page_Load has stored it.
        /// </summary>
        private DataRow ClassInfo
        {
            get
            {
                return ((DataTable)base.ViewState["ClassInfo"]).Rows[0];
            }
        }

        protected void btnNo_Click(object sender, EventArgs e)
        {
            // Missing query values become 0 rather than null. A value that is present but not
            // numeric still makes int.Parse throw.
            int classID = int.Parse(base.Request.QueryString["ClassID"] ?? "0");
            int lessonTimeID = int.Parse(base.Request.QueryString["LessonTimeID"] ?? "0");
            int iD = int.Parse(base.Request.QueryString["StudentID"] ?? "0");
            // The lesson is read before it is deleted, so its start date and class name are still
            // at hand for the student message afterwards.
            DataTable lessonTime = db.LessonTime.GetLessonTime(lessonTimeID);
            // CheckLessonTimeAccess has already shown a redirecting message when it returns false,
            // so the handler just stops and nothing is deleted.
            if (!this.CheckLessonTimeAccess(classID, lessonTime))
            {
                return;
            }
            LesssonTimeManager.DeleteLessonTimeTran_CreateType(classID, lessonTimeID);
            swq.Web.InsertSysLog(string.Format("老师：{0}，删除了预约课程，班级：{1}，排课号：{2}。", UserInfo.TrueName, classID, lessonTimeID), UserEvent.Delete);
            DataRow row = lessonTime.Rows[0];
            // CreateType 2 marks a lesson the student booked; rejecting it sends a "not approved"
            // message. For any other CreateType the student hears that the lesson was cancelled.
            // Both messages go only for lessons that had not started yet.
            if (int.Parse(base.Request.QueryString["CreateType"] ?? "0") == 2)
            {
                if (((DateTime)row["StartDate"]) > cDateTime.Now)
                {
                    string str = this.tbxContent.Text.Trim();
                    // Appends the optional reason from tbxContent with a prefix, and only when the
                    // teacher typed something.
                    if (str.Length > 0)
                    {
                        str = "原因：" + str;
                    }
                    // Only placeholders {1} and {2} are in the format, so the student sees the
                    // start date as month and day and the class name. For example, a lesson on 5
                    // March of class "Math A" is shown as 3月5日Math A.
                    string message = string.Format("您预约的{1}{2}课程，管理员未同意。 ", "", ((DateTime)row["StartDate"]).ToString("M月d日"), row["ClassName"], this.tbxStartTime.Text + "-" + this.tbxEndTime.Text, this.ddlClassroom.SelectedItem.Text, this.ddlTeacher.SelectedItem.Text) + str;
                    swq.SystemMsg.Send_Student(iD, message);
                }
            }
            else if (((DateTime)row["StartDate"]) > cDateTime.Now)
            {
                string str3 = string.Format("您预约的{1}{2}课程，被管理员取消。 ", "", ((DateTime)row["StartDate"]).ToString("M月d日"), row["ClassName"]);
                swq.SystemMsg.Send_Student(iD, str3);
            }
            // Leaves the page after the delete whether or not a message was sent.
            swq.Web.Goto();
        }

        /// <summary>
        /// Allows the change when the user is the class head teacher, the class teacher or the
        /// lesson's teacher, and the lesson really belongs to the class ID from the query string.
        /// The class-ID match stops a lesson of one class from being changed through another
        /// class's URL. Otherwise it shows a redirecting message and returns false.
        /// </summary>
        private bool CheckLessonTimeAccess(int classID, DataTable lessonTime)
        {
            DataTable classTable = db.Class.GetClass(classID);
            // HeadTeacherID may be empty and falls back to -1, which will not match a real user
            // ID. TeacherID is cast directly, so it must not be null.
            int headTeacherID = swq.Data.GetInt32(classTable.Rows[0]["HeadTeacherID"], -1);
            int classTeacherID = (int)classTable.Rows[0]["TeacherID"];
            int lessonTeacherID = (int)lessonTime.Rows[0]["TeacherID"];
            if ((((headTeacherID != UserInfo.UserID) && (classTeacherID != UserInfo.UserID)) && (lessonTeacherID != UserInfo.UserID)) || (swq.Tools.GetInt(lessonTime.Rows[0]["ClassID"]) != classID))
            {
                Message.Show("非法排课。", MessageMode.Redirect, true);
                return false;
            }
            return true;
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
            this.Post();
        }

        protected void btnYes_Click(object sender, EventArgs e)
        {
            this.Post();
        }

        /// <summary>
        /// Fills the form from the lesson chosen in the ExtraLessons control, copying its subject,
        /// date, times, lesson count, teacher, assistant and classroom. An ID of 0 or less means
        /// nothing was picked, and the form is left as it is.
        /// </summary>
        private void ExtraLessons1_Selected(object sender, ExtraLessons.LessonTimeSelectedEventArgs e)
        {
            if (e.SelectedLessonTimeID > 0)
            {
                DataTable lessonTime = db.LessonTime.GetLessonTime(e.SelectedLessonTimeID);
                DateTime time = (DateTime)lessonTime.Rows[0]["StartDate"];
                DateTime time2 = (DateTime)lessonTime.Rows[0]["EndDate"];
                this.tbxSubject.Text = lessonTime.Rows[0]["Subject"].ToString();
                this.tbxStartDate.Text = time.ToString("d");
                this.tbxStartTime.Text = time.ToString("HH:mm");
                this.tbxEndTime.Text = time2.ToString("HH:mm");
                // The format "0.##" drops trailing zeros, so 2.00 is shown as 2 and 1.50 as 1.5.
                this.tbxLessons.Text = ((decimal)lessonTime.Rows[0]["Lessons"]).ToString("0.##");
                swq.Web.Selected(this.ddlTeacher, lessonTime.Rows[0]["TeacherID"]);
                swq.Web.Selected(this.ddlAssistant, lessonTime.Rows[0]["AssistantID"]);
                swq.Web.Selected(this.ddlClassroom, lessonTime.Rows[0]["ClassroomID"]);
            }
        }

        protected void ddlPeriodTime_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The "快捷选择" entry is the placeholder item that swq.Cache.Fill adds; choosing it
            // clears the time boxes instead of filling them.
            if (this.ddlPeriodTime.SelectedValue != "快捷选择")
            {
                this.tbxStartTime.Text = swq.Tools.SplitTime(this.ddlPeriodTime.SelectedItem.Text)[0];
                this.tbxEndTime.Text = swq.Tools.SplitTime(this.ddlPeriodTime.SelectedItem.Text)[1];
                // Lesson count is the period's minutes divided by the class's minutes per lesson.
                // For example, a 90-minute period in a class with 45-minute lessons gives 2, shown
                // as "2". A 100-minute period gives 2.222…, shown as "2.22".
                decimal num = ((decimal)swq.Tools.GetMinute(this.ddlPeriodTime.SelectedValue)) / Convert.ToDecimal(this.ClassInfo["LessonMinute"]);
                // The warning is shown above 30 lessons, but the computed count is still written
                // into tbxLessons below.
                if (num > 30M)
                {
                    Message.Show("每课次课时数不得大于30，请检查时间段。", true);
                }
                this.tbxLessons.Text = num.ToString("0.##");
            }
            else
            {
                this.tbxStartTime.Text = "";
                this.tbxEndTime.Text = "";
            }
        }

        /// <summary>
        /// Collects every validation error into one Message before anything is saved, so the user
        /// sees all problems together.
        /// </summary>
        private void Post()
        {
            string startTime = null;
            string endTime = null;
            Message message = new Message(true);
            if (this.rblLessonType.SelectedItem == null)
            {
                message.Add(Rs.Messages.请选择上课类型);
            }
            else if (((this.rblLessonType.SelectedValue == "0") && (this.ExtraLessons1.Place == 1)) && !(this.ExtraLessons1.SelectedLessonTimeID > 0))
            {
                message.Add("请选择其他班级课次。");
            }
            if (this.tbxStartTime.Text.Trim() == "")
            {
                message.Add(Rs.Messages.请录入上课时间);
            }
            // A count that fails to parse is checked through GetDecimal, so the accepted range is
            // greater than 0 and at most 30.
            if (swq.Tools.GetDecimal(this.tbxLessons.Text) <= 0M)
            {
                message.Add("课时不能小于或等于零。");
            }
            if (swq.Tools.GetDecimal(this.tbxLessons.Text) > 30M)
            {
                message.Add("课时过大，范围0~30不包含0。");
            }
            if (this.ddlTeacher.SelectedValue == "0")
            {
                message.Add(Rs.Messages.请选择讲师);
            }
            if (this.ddlUser.SelectedValue == "0")
            {
                message.Add(Rs.Messages.请选择录入员);
            }
            // Both times use the single start date, so a lesson always starts and ends on the same
            // day.
            startTime = this.tbxStartDate.Text + " " + this.tbxStartTime.Text;
            endTime = this.tbxStartDate.Text + " " + this.tbxEndTime.Text;
            // Saving happens only when validation passes and a LessonTimeID is in the query
            // string. Without that ID this method saves nothing and does not leave the page.
            if (message.CallValidate() && (base.Request.QueryString["LessonTimeID"] != null))
            {
                // Access is checked again on postback because the query string can differ from the
                // one Page_Load checked.
                if (!this.CheckLessonTimeAccess(swq.Tools.GetInt(base.Request.QueryString["ClassID"]), db.LessonTime.GetLessonTime(int.Parse(base.Request.QueryString["LessonTimeID"]))))
                {
                    return;
                }
                // Place is stored only for lesson type 0 and is DBNull otherwise. The linked
                // lesson ID is stored only when the type is 0 and Place is 1.
                LesssonTimeManager.UpdateLessonTimeTran(swq.Tools.GetInt(base.Request.QueryString["ClassID"]), this.tbxSubject.Text.Trim(), startTime, endTime, swq.Tools.GetDecimal(this.tbxLessons.Text), int.Parse(this.rblLessonType.SelectedValue), int.Parse(this.ddlTeacher.SelectedValue), this.ddlTeacher.SelectedItem.Text.Trim(), int.Parse(this.ddlAssistant.SelectedValue), this.ddlAssistant.SelectedItem.Text.Trim(), int.Parse(this.ddlClassroom.SelectedValue), this.tbxRemark.Text.Trim(), (int.Parse(this.rblLessonType.SelectedValue) == 0) ? ((object)this.ExtraLessons1.Place) : DBNull.Value, ((int.Parse(this.rblLessonType.SelectedValue) == 0) && (this.ExtraLessons1.Place == 1)) ? ((object)this.ExtraLessons1.SelectedLessonTimeID) : DBNull.Value, int.Parse(this.ddlUser.SelectedValue), int.Parse(base.Request.QueryString["LessonTimeID"]));
                // Recounts the progress data that depends on this lesson once the update is saved.
                ProgressManager.Recount_LessonTimeProgress(int.Parse(base.Request.QueryString["LessonTimeID"]));
                // For a booked lesson (CreateType 2), saving counts as approval. The lesson's
                // CreateType state is set to 0, and a future lesson triggers a confirmation
                // message to the student.
                if (int.Parse(base.Request.QueryString["CreateType"] ?? "0") == 2)
                {
                    int lessonTimeID = int.Parse(base.Request.QueryString["LessonTimeID"] ?? "0");
                    int iD = int.Parse(base.Request.QueryString["StudentID"] ?? "0");
                    db.LessonTime.SetCreateTypeState(lessonTimeID, 0);
                    // The lesson is read again after the update, so the message uses the saved
                    // start date. The time, classroom and teacher come from the form.
                    DataRow row = db.LessonTime.GetLessonTime(lessonTimeID).Rows[0];
                    if (((DateTime)row["StartDate"]) > cDateTime.Now)
                    {
                        string str3 = this.tbxContent.Text.Trim();
                        if (str3.Length > 0)
                        {
                            str3 = "留言：" + str3;
                        }
                        // The message fills {1} to {5} with the date, class name, time range,
                        // classroom and teacher; {0} gets an empty string. The optional note from
                        // tbxContent is appended after it.
                        string str4 = string.Format("您预约的{1}{2}课程，上课时间：{3}，教室：{4}，讲师：{5}，管理员已同意，请准时上课！ ", "", ((DateTime)row["StartDate"]).ToString("M月d日"), row["ClassName"], this.tbxStartTime.Text + "-" + this.tbxEndTime.Text, this.ddlClassroom.SelectedItem.Text, this.ddlTeacher.SelectedItem.Text) + str3;
                        swq.SystemMsg.Send_Student(iD, str4);
                    }
                }
                swq.Web.Goto();
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Permission is checked on every request, postbacks included, before any data is
            // loaded.
            this.CallPurviewGroup(PurviewGroup.老师工作台权限);
            this.tbxStartDate.Enabled = false;
            // Event subscriptions do not survive a postback in ASP.NET, so the Selected handler
            // has to be attached on every request.
            this.ExtraLessons1.Selected += new ExtraLessons.LessonTimeSelectedEventHandler(this.ExtraLessons1_Selected);
            this.ExtraLessons1.SchoolID = UserInfo.SchoolID;
            int num = int.Parse(base.Request.QueryString["CreateType"] ?? "0");
            // CreateType 0 shows the normal save panel, divPost; any other value shows the
            // approve/reject panel, ykOK, instead.
            if (num == 0)
            {
                this.ykOK.Visible = false;
            }
            else
            {
                this.divPost.Visible = false;
            }
            if (!base.IsPostBack)
            {
                DataTable c = db.Class.GetClass(int.Parse(base.Request.QueryString["ClassID"]));
                // Stored in ViewState so that ddlPeriodTime and tbxLessons postbacks can read
                // LessonMinute through ClassInfo.
                base.ViewState["ClassInfo"] = c;
                this.labClassName.Text = this.ClassInfo["ClassName"] + "(" + this.ClassInfo["ClassID"] + ")";
                // The label is filled from the StudentID and StudentName values returned for this
                // class, shown as "name(id)".
                List<object> values = pi.db.getValues("Select StudentID,StudentName from StuClass where ClassID = " + this.ClassInfo["ClassID"]);
                this.labStudentName.Text = values[1] + "(" + values[0] + ")";
                this.ddlPeriodTime.DataSource = swq.Cache.Fill(swq.Cache.GetPeriodTime(), "快捷选择");
                // Classrooms are filtered to the class's school unless the user's SchoolID is 0,
                // in which case no filter string is passed.
                this.ddlClassroom.DataSource = swq.Cache.Fill(swq.Cache.GetClassroom(), (UserInfo.SchoolID == 0) ? "" : ("SchoolID=" + this.ClassInfo["SchoolID"]), Rs.Strings.请选择);
                this.ddlTeacher.DataSource = swq.Cache.FillSchoolUsers(UserInfo, "", "");
                this.ddlAssistant.DataSource = swq.Cache.FillSchoolUsers(UserInfo, "", " ");
                this.ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                // Dropdowns must be bound before the Selected calls below, or there would be no
                // items to select.
                base.DataBind();
                swq.Web.Selected(this.ddlTeacher, c.Rows[0]["TeacherID"]);
                swq.Web.Selected(this.ddlAssistant, c.Rows[0]["HeadTeacherID"]);
                // The teacher dropdown is locked to the class teacher, so the teacher cannot be
                // changed from this page.
                this.ddlTeacher.Enabled = false;
                this.ExtraLessons1.Visible = false;
                this.ExtraLessons1.SelfClassID = (int)this.ClassInfo["ClassID"];
                this.ExtraLessons1.CourseID = (int)this.ClassInfo["CourseID"];
                // Without a LessonTimeID the page prepares a new lesson dated today in the class's
                // own classroom. Only the class head teacher or class teacher may schedule it.
                if (base.Request.QueryString["LessonTimeID"] == null)
                {
                    this.rblLessonType.SelectedIndex = 0;
                    this.tbxStartDate.Text = cDateTime.Now.ToShortDateString();
                    swq.Web.Selected(this.ddlClassroom, this.ClassInfo["ClassroomID"]);
                    this.tbxStartTime.Enabled = true;
                    base.CallPurview(0, 0, null, Purviews.教师_教师_给自己班级排课);
                    int num2 = swq.Data.GetInt32(this.ClassInfo["HeadTeacherID"], -1);
                    int num3 = (int)this.ClassInfo["TeacherID"];
                    if ((num2 != UserInfo.UserID) && (num3 != UserInfo.UserID))
                    {
                        Message.Show("非法排课。", MessageMode.Redirect, true);
                    }
                }
                else
                {
                    DataTable lessonTime = db.LessonTime.GetLessonTime(swq.Tools.GetInt(base.Request.QueryString["LessonTimeID"]));
                    this.tbxSubject.Text = lessonTime.Rows[0]["Subject"].ToString();
                    this.tbxStartDate.Text = ((DateTime)lessonTime.Rows[0]["StartDate"]).ToShortDateString();
                    this.tbxStartTime.Text = ((DateTime)lessonTime.Rows[0]["StartDate"]).ToString("HH:mm");
                    this.tbxEndTime.Text = ((DateTime)lessonTime.Rows[0]["EndDate"]).ToString("HH:mm");
                    this.tbxLessons.Text = ((decimal)lessonTime.Rows[0]["Lessons"]).ToString("0.##");
                    swq.Web.Selected(this.rblLessonType, lessonTime.Rows[0]["LessonType"]);
                    swq.Web.Selected(this.ddlClassroom, lessonTime.Rows[0]["ClassroomID"], HistoryKeys.ClassroomID);
                    swq.Web.Selected(this.ddlTeacher, lessonTime.Rows[0]["TeacherID"], HistoryKeys.UserID);
                    swq.Web.Selected(this.ddlAssistant, lessonTime.Rows[0]["AssistantID"], HistoryKeys.UserID);
                    this.tbxRemark.Text = lessonTime.Rows[0]["Remark"].ToString();
                    swq.Web.Selected(this.ddlUser, lessonTime.Rows[0]["UserID"], HistoryKeys.UserID);
                    // LeStateID 0 needs the permission for editing a lesson not yet held; any
                    // other state needs the permission for editing a held lesson.
                    int num4 = (int)lessonTime.Rows[0]["LeStateID"];
                    if (num4 == 0)
                    {
                        base.CallPurview(0, 0, null, Purviews.教师_教师_编辑未上课排课);
                    }
                    else
                    {
                        base.CallPurview(0, 0, null, Purviews.教师_教师_编辑已上课排课);
                    }
                    int num5 = swq.Data.GetInt32(this.ClassInfo["HeadTeacherID"], -1);
                    int num6 = (int)this.ClassInfo["TeacherID"];
                    int num7 = (int)lessonTime.Rows[0]["TeacherID"];
                    if (((num5 != UserInfo.UserID) && (num6 != UserInfo.UserID)) && (num7 != UserInfo.UserID))
                    {
                        Message.Show("非法排课。", MessageMode.Redirect, true);
                    }
                    this.ExtraLessons1.NowDate = lessonTime.Rows[0]["StartDate"].ToString();
                    // Only lesson type 0 shows ExtraLessons1, restoring its stored Place and
                    // linked lesson ID before switching it to edit mode.
                    if ((int)lessonTime.Rows[0]["LessonType"] == 0)
                    {
                        this.ExtraLessons1.Visible = true;
                        this.ExtraLessons1.Place = swq.Tools.GetInt(lessonTime.Rows[0]["Place"]);
                        this.ExtraLessons1.ToLessonTimeID = swq.Tools.GetInt(lessonTime.Rows[0]["ToLessonTimeID"]);
                        this.ExtraLessons1.SetEditMode();
                    }
                }
            }
        }

        protected void rblLessonType_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Recomputes the end time from the start date and time plus lessons × LessonMinute. The
        /// minute count is cut to a whole number. For example, 09:00 with 1.5 lessons of 45 minutes
        /// gives 67.5, so 67 minutes are added and the end time is 10:07. DateTime.Parse throws if
        /// the date or start time box holds text it cannot read.
        /// </summary>
        protected void tbxLessons_TextChanged(object sender, EventArgs e)
        {
            DateTime time = DateTime.Parse(this.tbxStartDate.Text + " " + this.tbxStartTime.Text);
            DateTime time2 = time.AddMinutes((int)(swq.Tools.GetDecimal(this.tbxLessons.Text) * Convert.ToInt32(this.ClassInfo["LessonMinute"])));
            this.tbxEndTime.Text = time2.ToString("HH:mm");
        }
    }
}
