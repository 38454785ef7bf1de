/*
 * Creates or edits a single LessonDegree record for the class given by the ClassID query string.
 * On the first request the class row is loaded into ViewState["ClassInfo"], all dropdowns are
 * filled and bound, and the form is then set up. With no LessonDegreeID it takes defaults for a
 * new entry; with one it loads the stored values and checks an edit permission that depends on the
 * record's state. Choosing a period time or a lesson count fills the time boxes from the class's
 * LessonMinute. ExtraLessons1 is shown only for lesson type "0", and choosing a lesson in it
 * copies that lesson's values into the form. btnPost validates the input, joins the date with each
 * time, and calls the insert or update transaction, then swq.Web.Goto when that call succeeds.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Class
{
    public partial class PostLessonDegree : VELLEREN.autoUserInfo
    {
        /// <summary>
        /// Returns the first row of the class table saved in view state, so it also works on
        /// postbacks. It fails if read before the table is stored, or if the table has no rows.
        /// </summary>
        private DataRow ClassInfo
        {
            get
            {
                return (ViewState["ClassInfo"] as DataTable).Rows[0];
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.教务管理权限);
            swq.JScript.wpCalendar();
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

            // Event subscriptions and SchoolID are not kept between requests, so they are set
            // again on every request before the postback events run.
            ExtraLessons1.Selected += new UserCol.ExtraLessons.LessonTimeSelectedEventHandler(ExtraLessons1_Selected);
            ExtraLessons1.SchoolID = UserInfo.SchoolID;
            if (!IsPostBack)
            {
                // Must be stored before the classroom filter and the ExtraLessons1 setup below,
                // because both read ClassInfo.
                ViewState["ClassInfo"] = db.Class.GetClass(Int32.Parse(Request.QueryString["ClassID"]));
                ddlPeriodTime.DataSource = swq.Cache.Fill(swq.Cache.GetPeriodTime(), Rs.Strings.请选择);
                // A user with SchoolID 0 sees every classroom. Any other user gets a filter on the
                // class's school, so a class in school 3 produces "SchoolID=3".
                ddlClassroom.DataSource = swq.Cache.Fill(swq.Cache.GetClassroom(), UserInfo.SchoolID == 0 ? "" : "SchoolID=" + ClassInfo["SchoolID"], Rs.Strings.请选择);
                ddlTeacher.DataSource = swq.Cache.FillSchoolUsers(UserInfo, "", "");
                ddlAssistant.DataSource = swq.Cache.FillSchoolUsers(UserInfo, "", " ");
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                // Binds every control on the page after all data sources are set. This comes
                // before the swq.Web.Selected calls below, which need the items to exist.
                this.DataBind();
                ExtraLessons1.Visible = false;
                ExtraLessons1.SelfClassID = (int)ClassInfo["ClassID"];
                ExtraLessons1.CourseID = (int)ClassInfo["CourseID"];
                // Create mode starts with the first lesson type, today's date and the class's
                // usual classroom. A user without 教务_教务_排课管理 must pass the 教务_排课专员_录入排课 check
                // instead.
                if (Request.QueryString["LessonDegreeID"] == null)
                {
                    rblLessonType.SelectedIndex = 0;
                    tbxStartDate.Text = cDateTime.Now.ToShortDateString();
            
                    swq.Web.Selected(ddlClassroom, ClassInfo["ClassroomID"]);
                    tbxStartTime.Enabled = true;
                    bool home = IsPurview(Purviews.教务_教务_排课管理);
                    if (!home)
                    {
                        CallPurview(0, 0, null, Purviews.教务_排课专员_录入排课);
                    }
                }
                else
                {
                    // Edit mode fills every field from the record's first row. StartDate supplies
                    // both the date and the start time, and EndDate supplies only the end time.
                    DataTable dt = db.LessonDegree.GetLessonDegree(swq.Tools.GetInt(Request.QueryString["LessonDegreeID"]));
                    tbxSubject.Text = dt.Rows[0]["Subject"].ToString();
                    tbxStartDate.Text = ((DateTime)dt.Rows[0]["StartDate"]).ToShortDateString();
                    tbxStartTime.Text = ((DateTime)dt.Rows[0]["StartDate"]).ToString("HH:mm");
                    tbxEndTime.Text = ((DateTime)dt.Rows[0]["EndDate"]).ToString("HH:mm");
                    swq.Web.Selected(ddlLessons, dt.Rows[0]["Lessons"]);
                    swq.Web.Selected(rblLessonType, dt.Rows[0]["LessonType"]);
                    swq.Web.Selected(ddlClassroom, dt.Rows[0]["ClassroomID"], HistoryKeys.ClassroomID);
                    swq.Web.Selected(ddlTeacher, dt.Rows[0]["TeacherID"], HistoryKeys.UserID);
                    swq.Web.Selected(ddlAssistant, dt.Rows[0]["AssistantID"], HistoryKeys.UserID);
                    tbxRemark.Text = dt.Rows[0]["Remark"].ToString();
                    swq.Web.Selected(ddlUser, dt.Rows[0]["UserID"], HistoryKeys.UserID);
                    bool home = IsPurview(Purviews.教务_教务_排课管理);
                    if (!home)
                    {
                        // Without 教务_教务_排课管理, a record with LeStateID 0 needs 教务_排课专员_编辑未上课排课, and
                        // any other state needs 教务_排课专员_编辑已上课排课.
                        int leSateID = (int)dt.Rows[0]["LeStateID"];
                        if (leSateID == 0)
                        {
                            CallPurview(0, 0, null, Purviews.教务_排课专员_编辑未上课排课);
                        }
                        else
                        {
                            CallPurview(0, 0, null, Purviews.教务_排课专员_编辑已上课排课);
                        }
                    }
                    ExtraLessons1.NowDate = dt.Rows[0]["StartDate"].ToString();
                    // For lesson type 0 the stored Place and ToLessonDegreeID are put back into
                    // ExtraLessons1 before SetEditMode switches it to editing.
                    if ((int)dt.Rows[0]["LessonType"] == 0)
                    {
                        ExtraLessons1.Visible = true;
                        ExtraLessons1.Place = swq.Tools.GetInt(dt.Rows[0]["Place"]);
                        ExtraLessons1.LessonDegreeID = swq.Tools.GetInt(dt.Rows[0]["ToLessonDegreeID"]);
                        ExtraLessons1.SetEditMode();
                    }
                }
            }
        }

        /// <summary>
        /// Copies subject, date, times, lesson count, teacher, assistant and classroom from the
        /// chosen LessonDegree into the form. An id of 0 or less changes nothing.
        /// </summary>
        private void ExtraLessons1_Selected(object sender, UserCol.ExtraLessons.LessonTimeSelectedEventArgs e)
        {
            if (e.SelectedLessonTimeID > 0)
            {
                DataTable ldTb = db.LessonDegree.GetLessonDegree(e.SelectedLessonTimeID);

                DateTime std = (DateTime)ldTb.Rows[0]["StartDate"];
                DateTime etd = (DateTime)ldTb.Rows[0]["EndDate"];
                tbxSubject.Text = ldTb.Rows[0]["Subject"].ToString();
                tbxStartDate.Text = std.ToString("d");
                tbxStartTime.Text = std.ToString("HH:mm");
                tbxEndTime.Text = etd.ToString("HH:mm");
                swq.Web.Selected(ddlLessons, ldTb.Rows[0]["Lessons"]);
                swq.Web.Selected(ddlTeacher, ldTb.Rows[0]["TeacherID"]);
                swq.Web.Selected(ddlAssistant, ldTb.Rows[0]["AssistantID"]);
                swq.Web.Selected(ddlClassroom, ldTb.Rows[0]["ClassroomID"]);
            }
        }
        protected void btnPost_Click(object sender, EventArgs e)
        {
            string startTime = null;
            string endTime = null;
            Message msg = new Message();

            // Messages are collected without stopping, so the user sees every problem together.
            // For lesson type 0, when Place is 1, another class's lesson must also be chosen.
            if (rblLessonType.SelectedItem == null)
            {
                msg.Add(Rs.Messages.请选择上课类型);
            }
            else
            {
                if (rblLessonType.SelectedValue == "0")
                {
                    if (ExtraLessons1.Place == 1)
                    {
                        if (!(ExtraLessons1.LessonDegreeID > 0))
                        {
                            msg.Add("请选择其他班级课次。");
                        }
                    }
                }
            }
            if (tbxStartTime.Text.Trim() == "")
                msg.Add(Rs.Messages.请录入上课时间);
            // A lesson count that is empty or fails to parse is read as 0 and rejected here, as is
            // an explicit 0.
            if (swq.Tools.GetInt(ddlLessons.SelectedValue) == 0)
                msg.Add(Rs.Messages.课时不能为零);
            if (ddlTeacher.SelectedValue == "0")
                msg.Add(Rs.Messages.请选择讲师);
            if (ddlUser.SelectedValue == "0")
                msg.Add(Rs.Messages.请选择录入员);
            // The date text and the time text are joined with one space. The end uses the same
            // date text as the start, so this form cannot describe a lesson that ends on a later
            // day.
            startTime = (tbxStartDate.Text + " " + tbxStartTime.Text);
            endTime = (tbxStartDate.Text + " " + tbxEndTime.Text);
            // The save runs only when CallValidate returns true for the collected messages.
            if (msg.CallValidate())
            {
                if (Request.QueryString["LessonDegreeID"] == null)
                {
                    // VerifyPost runs only on the create path, before the insert.
                    VerifyPost();
                    // Place is passed only for lesson type 0, and the other lesson's id only for
                    // type 0 with Place 1. Otherwise both are DBNull. The assistant's display text
                    // is sent along with its id.
                    if (db.LessonDegree.InsertLessonDegreeTran(swq.Tools.GetInt(Request.QueryString["ClassID"]), tbxSubject.Text.Trim(),
                        startTime, endTime, Convert.ToInt32(ddlLessons.SelectedValue), int.Parse(rblLessonType.SelectedValue), int.Parse(ddlTeacher.SelectedValue),
                        int.Parse(ddlAssistant.SelectedValue), ddlAssistant.SelectedItem.Text.Trim(), int.Parse(ddlClassroom.SelectedValue), tbxRemark.Text,
                        int.Parse(rblLessonType.SelectedValue) == 0 ? (object)ExtraLessons1.Place : Convert.DBNull,
                        int.Parse(rblLessonType.SelectedValue) == 0 && ExtraLessons1.Place == 1 ? (object)ExtraLessons1.LessonDegreeID : Convert.DBNull,
                        int.Parse(ddlUser.SelectedValue)))
                    {
                        swq.Web.Goto();
                    }
                }
                else
                {
                    // Takes the same arguments as the insert, with the remark trimmed, and adds
                    // LessonDegreeID to name the record to change.
                    if (db.LessonDegree.UpdateLessonDegreeTran(swq.Tools.GetInt(Request.QueryString["ClassID"]), tbxSubject.Text.Trim(),startTime, endTime, Convert.ToInt32(ddlLessons.SelectedValue),
                        int.Parse(rblLessonType.SelectedValue), int.Parse(ddlTeacher.SelectedValue), int.Parse(ddlAssistant.SelectedValue), ddlAssistant.SelectedItem.Text.Trim(),
                        int.Parse(ddlClassroom.SelectedValue), tbxRemark.Text.Trim(),
                        int.Parse(rblLessonType.SelectedValue) == 0 ? (object)ExtraLessons1.Place : Convert.DBNull,
                        int.Parse(rblLessonType.SelectedValue) == 0 && ExtraLessons1.Place == 1 ? (object)ExtraLessons1.LessonDegreeID : Convert.DBNull,
                        int.Parse(ddlUser.SelectedValue),
                        int.Parse(Request.QueryString["LessonDegreeID"])))
                    {
                        swq.Web.Goto();
                    }
                }
            }

        }

        protected void ddlPeriodTime_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The placeholder entry 请选择 clears both time boxes instead of filling them.
            if (ddlPeriodTime.SelectedValue != Rs.Strings.请选择)
            {
                tbxStartTime.Text = swq.Tools.SplitTime(ddlPeriodTime.SelectedItem.Text)[0];
                tbxEndTime.Text = swq.Tools.SplitTime(ddlPeriodTime.SelectedItem.Text)[1];
                // The lesson count is the period's minutes divided by the class's LessonMinute
                // using integer division, so 100 minutes with 45-minute lessons gives 2.
                int minute = swq.Tools.GetMinute(ddlPeriodTime.SelectedValue) / Convert.ToInt32(ClassInfo["LessonMinute"]);
                if (minute > 9)
                {
                    // The message does not stop the step below, so the computed count is still
                    // passed to ddlLessons.
                    Message.Show("每课次课时数不得大于9，请检查时间段。");
                }
                swq.Web.Selected(ddlLessons, minute);
            }
            else
            {
                tbxStartTime.Text = "";
                tbxEndTime.Text = "";
            }
        }

        protected void ddlLessons_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The end time is the start plus lessons times lesson length, e.g. 09:00 + 2 × 45 min
            // = 10:30; an empty or bad date or time leaves the end time as it is.
            DateTime start;
            if (!DateTime.TryParse(tbxStartDate.Text + " " + tbxStartTime.Text, out start))
            {
                return;
            }
            DateTime end = start.AddMinutes(int.Parse(ddlLessons.SelectedValue) * Convert.ToInt32(ClassInfo["LessonMinute"]));
            tbxEndTime.Text = end.ToString("HH:mm");
        }

        protected void rblLessonType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // ExtraLessons1 is visible exactly when lesson type "0" is selected, which matches the
            // type-0 checks in btnPost.
            if (int.Parse(rblLessonType.SelectedValue) == 0)
            {
                ExtraLessons1.Visible = true;
            }
            else
            {
                ExtraLessons1.Visible = false;
            }
        }
    }
}
