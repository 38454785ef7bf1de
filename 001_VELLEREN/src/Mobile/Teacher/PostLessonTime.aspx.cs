/*
 * Lets a teacher add or edit one lesson session for the class named by the ClassID query string; a
 * LessonTimeID query string switches the page to edit mode. On the first request Page_Load stores
 * the class row in ViewState, where ClassInfo and the period and lesson-count handlers read it on
 * later postbacks. It then binds the lists, fills the form with defaults or with the stored
 * lesson, and stops users who fail the purview checks or are neither the class's head teacher nor
 * its teacher (in edit mode, also the lesson's own teacher). ExtraLessons1 raises Selected to copy
 * another lesson's time and staff into the form. btnPost_Click repeats the access check, gathers
 * validation messages, and then inserts or updates through LesssonTimeManager.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using seltevio = VELLEREN.swq; using static VELLEREN.swq;
using VELLEREN.Kernel;
using static VELLEREN.SafeConverter;
using VELLEREN.UserCol;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Mobile.Teacher
{
    public partial class PostLessonTime : autoUserInfo
    {
        /// <summary>
        /// Only valid after the first request has put the class table into ViewState; before that
        /// the cast yields null and reading Rows throws.
        /// </summary>
        private DataRow ClassInfo
        {
            get { return ((DataTable)ViewState["ClassInfo"]).Rows[0]; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every request, postbacks included, before any form work.
            CallPurviewGroup( PurviewGroup.老师工作台权限 );

            col_Header1.SelectedModule = VELLEREN.Mobile.User_Col.Module.jiaowu;
            col_ClassControlPanel1.SelectedButton = VELLEREN.Mobile.User_Col.ClassControlPanelButtons.kaoqin;

            JScript.wpCalendar();
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            // Event handlers attached in code do not survive a postback, so Selected must be
            // re-wired on each load for ExtraLessons1_Selected to run.
            ExtraLessons1.Selected += new UserCol.ExtraLessons.LessonTimeSelectedEventHandler(ExtraLessons1_Selected);
            ExtraLessons1.SchoolID = UserInfo.SchoolID;

            if (!IsPostBack)
            {
                // int.Parse throws when ClassID is absent or not numeric.
                DataTable dt = db.Class.GetClass(int.Parse(Request.QueryString["ClassID"]));
                ViewState["ClassInfo"] = dt;

                ddlPeriodTime.DataSource = seltevio.Cache.Fill(seltevio.Cache.GetPeriodTime(), "快捷选择");
                // A user whose SchoolID is 0 gets an empty filter and sees every classroom;
                // otherwise the list is filtered by the class's school, e.g. "SchoolID=5".
                ddlClassroom.DataSource = seltevio.Cache.Fill(seltevio.Cache.GetClassroom(), UserInfo.SchoolID == 0 ? "" : "SchoolID=" + ClassInfo["SchoolID"], Rs.Strings.请选择);
                ddlTeacher.DataSource = seltevio.Cache.FillSchoolUsers(UserInfo,"", "");
                ddlAssistant.DataSource = seltevio.Cache.FillSchoolUsers(UserInfo, "", " ");
                ddlUser.DataSource = seltevio.Cache.Fill(seltevio.Cache.GetUsers(), Rs.Strings.请选择);
                // Binding must come before the Selected calls below, which can only pick items
                // that are already in the lists.
                DataBind();

                swq.Web.Selected(ddlTeacher, dt.Rows[0]["TeacherID"]);
                swq.Web.Selected(ddlAssistant, dt.Rows[0]["HeadTeacherID"]);
                // The teacher can't be changed here; edit mode below still reselects the lesson's
                // own teacher.
                ddlTeacher.Enabled = false;
                ExtraLessons1.Visible = false;
                ExtraLessons1.SelfClassID = (int)ClassInfo["ClassID"];
                ExtraLessons1.CourseID = (int)ClassInfo["CourseID"];

                if (Request.QueryString["LessonTimeID"] == null)
                {
                    rblLessonType.SelectedIndex = 0;
                    tbxStartDate.Text = cDateTime.Now.ToShortDateString();
                    swq.Web.Selected(ddlClassroom, ClassInfo["ClassroomID"]);
                    ddlPeriodTime.Enabled = true;
                    // New lessons need the purview to schedule one's own class, and the user must
                    // be the class's head teacher or teacher.
                    CallPurview(0, 0, null, Purviews.教师_教师_给自己班级排课);

                    // A missing head teacher reads as -1.
                    int HeadTeacherID = seltevio.Data.GetInt32(ClassInfo["HeadTeacherID"], -1);
                    int TeacherID = (int)ClassInfo["TeacherID"];
                    if (HeadTeacherID != UserInfo.UserID && TeacherID != UserInfo.UserID)
                    {
                        Message.Show("非法排课。", MessageMode.Redirect, true);
                    }

                    // With HandLessonTimeDays at 0 the date stays fixed at today, matching the
                    // "today only" rule enforced in btnPost_Click.
                    if (HandLessonTimeDays == 0)
                    { tbxStartDate.Enabled = false; }
                }
                else
                {
                    DataTable dtLessonTime = db.LessonTime.GetLessonTime(seltevio.Tools.GetInt(Request.QueryString["LessonTimeID"]));
                    tbxSubject.Text = dtLessonTime.Rows[0]["Subject"].ToString();
                    tbxStartDate.Text = ((DateTime)dtLessonTime.Rows[0]["StartDate"]).ToShortDateString();
                    swq.Web.Selected(ddlPeriodTime, seltevio.Tools.GetPeriodTime((DateTime)dtLessonTime.Rows[0]["StartDate"], (DateTime)dtLessonTime.Rows[0]["EndDate"]), HistoryKeys.Add);
                    // The "0.##" format drops trailing zeros: 2.50 shows as "2.5" and 2.00 as "2".
                    tbxLessons.Text = ((decimal)dtLessonTime.Rows[0]["Lessons"]).ToString("0.##");
                    swq.Web.Selected(rblLessonType, dtLessonTime.Rows[0]["LessonType"]);
                    swq.Web.Selected(ddlClassroom, dtLessonTime.Rows[0]["ClassroomID"], HistoryKeys.ClassroomID);
                    swq.Web.Selected(ddlTeacher, dtLessonTime.Rows[0]["TeacherID"], HistoryKeys.UserID);
                    swq.Web.Selected(ddlAssistant, dtLessonTime.Rows[0]["AssistantID"], HistoryKeys.UserID);
                    tbxRemark.Text = dtLessonTime.Rows[0]["Remark"].ToString();
                    swq.Web.Selected(ddlUser, dtLessonTime.Rows[0]["UserID"], HistoryKeys.UserID);

                    // LeStateID 0 selects the purview for editing an untaught lesson; any other
                    // value selects the one for a taught lesson.
                    int LeStateID = (int)dtLessonTime.Rows[0]["LeStateID"];
                    if (LeStateID == 0)
                    {
                        CallPurview(0, 0, null, Purviews.教师_教师_编辑未上课排课);
                    }
                    else
                    {
                        CallPurview(0, 0, null, Purviews.教师_教师_编辑已上课排课);
                    }

                    int HeadTeacherID = seltevio.Data.GetInt32(ClassInfo["HeadTeacherID"], -1);
                    int TeacherID = (int)ClassInfo["TeacherID"];
                    int LessonTimeTeacherID = (int)dtLessonTime.Rows[0]["TeacherID"];
                    // In edit mode the teacher assigned to this lesson may also edit it, even when
                    // not the class's teacher.
                    if (HeadTeacherID != UserInfo.UserID && TeacherID != UserInfo.UserID && LessonTimeTeacherID != UserInfo.UserID)
                    {
                        Message.Show("非法排课。", MessageMode.Redirect, true);
                    }

                    ExtraLessons1.NowDate = dtLessonTime.Rows[0]["StartDate"].ToString();
                    // Only LessonType 0 shows the ExtraLessons control, seeded with the stored
                    // Place and ToLessonTimeID before SetEditMode.
                    if ((int)dtLessonTime.Rows[0]["LessonType"] == 0)
                    {
                        ExtraLessons1.Visible = true;
                        ExtraLessons1.Place = seltevio.Tools.GetInt(dtLessonTime.Rows[0]["Place"]);
                        ExtraLessons1.ToLessonTimeID = seltevio.Tools.GetInt(dtLessonTime.Rows[0]["ToLessonTimeID"]);
                        ExtraLessons1.SetEditMode();
                    }

                    // A past lesson whose LeStateID is 1 keeps its date locked; the text parsed
                    // here was just written with ToShortDateString in the same culture.
                    if (DateTime.Parse(tbxStartDate.Text.Trim()).Date < cDateTime.Now.Date && LeStateID == 1)
                    {
                        tbxStartDate.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Copies subject, date, period, lesson count, teacher, assistant and classroom from the
        /// chosen lesson; an ID of 0 or less leaves the form as is.
        /// </summary>
        private void ExtraLessons1_Selected(object sender, UserCol.ExtraLessons.LessonTimeSelectedEventArgs e)
        {
            if (e.SelectedLessonTimeID > 0)
            {
                //更新时间值
                DataTable dt = db.LessonTime.GetLessonTime(e.SelectedLessonTimeID);
                DateTime StartDate = (DateTime)dt.Rows[0]["StartDate"];
                DateTime EndDate = (DateTime)dt.Rows[0]["EndDate"];
                tbxSubject.Text = dt.Rows[0]["Subject"].ToString();
                // "d" is the short date pattern, the same form Page_Load writes.
                tbxStartDate.Text = StartDate.ToString("d");
                swq.Web.Selected(ddlPeriodTime, seltevio.Tools.GetPeriodTime(StartDate, EndDate), HistoryKeys.Add);
                tbxLessons.Text = ((decimal)dt.Rows[0]["Lessons"]).ToString("0.##");
                swq.Web.Selected(ddlTeacher, dt.Rows[0]["TeacherID"]);
                swq.Web.Selected(ddlAssistant, dt.Rows[0]["AssistantID"]);
                swq.Web.Selected(ddlClassroom, dt.Rows[0]["ClassroomID"]);
            }
        }

        /// <summary>
        /// Reloads the class and lesson from their sources instead of ViewState, so a postback
        /// cannot rely on values stored earlier.
        /// </summary>
        private void CheckLessonTimeAccess()
        {
            DataRow classRow = db.Class.GetClass(int.Parse(Request.QueryString["ClassID"])).Rows[0];
            int HeadTeacherID = seltevio.Data.GetInt32(classRow["HeadTeacherID"], -1);
            int TeacherID = (int)classRow["TeacherID"];
            bool allowed = HeadTeacherID == UserInfo.UserID || TeacherID == UserInfo.UserID;
            if (Request.QueryString["LessonTimeID"] == null)
            {
                CallPurview(0, 0, null, Purviews.教师_教师_给自己班级排课);
            }
            else
            {
                DataTable dtLessonTime = db.LessonTime.GetLessonTime(seltevio.Tools.GetInt(Request.QueryString["LessonTimeID"]));
                if ((int)dtLessonTime.Rows[0]["LeStateID"] == 0)
                {
                    CallPurview(0, 0, null, Purviews.教师_教师_编辑未上课排课);
                }
                else
                {
                    CallPurview(0, 0, null, Purviews.教师_教师_编辑已上课排课);
                }
                // The lesson's own teacher is allowed too, but only if the stored lesson belongs
                // to the ClassID in the query string; otherwise access is refused.
                allowed = allowed || (int)dtLessonTime.Rows[0]["TeacherID"] == UserInfo.UserID;
                if (Convert.ToInt32(dtLessonTime.Rows[0]["ClassID"]) != int.Parse(Request.QueryString["ClassID"]))
                {
                    allowed = false;
                }
            }
            if (!allowed)
            {
                Message.Show("非法排课。", MessageMode.Redirect, true);
            }
        }

        /// <summary>
        /// The access check runs first; every failed rule then adds a message to m, and nothing is
        /// saved unless CallValidate passes.
        /// </summary>
        protected void btnPost_Click(object sender, EventArgs e)
        {
            CheckLessonTimeAccess();
            string StartTime = null;
            string EndTime = null;
            Message m = new Message(true);
            if (rblLessonType.SelectedItem == null)
            {
                m.Add(Rs.Messages.请选择上课类型);
            }
            else
            {
                if (rblLessonType.SelectedValue == "0")
                {
                    // For LessonType 0 with Place 1, a lesson from another class must be chosen.
                    if (ExtraLessons1.Place == 1)
                    {
                        if (!(ExtraLessons1.SelectedLessonTimeID > 0))
                            m.Add("请选择其他班级课次。");
                    }
                }
            }
            if (ddlPeriodTime.SelectedItem == null)
            {
                m.Add("请选择上课时间段。");
            }
            // Lessons must lie in (0, 30]: 0 and 30.5 fail, 30 passes.
            if (seltevio.Tools.GetDecimal(tbxLessons.Text) <= 0)
            {
                m.Add("课时不能小于或等于零。");
            }
            if (seltevio.Tools.GetDecimal(tbxLessons.Text) > 30)
            {
                m.Add("课时过大，范围0~30不包含0。");
            }
            if (ddlTeacher.SelectedValue == "0")
            {
                m.Add(Rs.Messages.请选择讲师);
            }
            if (ddlUser.SelectedValue == "0")
            {
                m.Add(Rs.Messages.请选择录入员);
            }
            if (!db.TimeLock.CallAddLessonTimeLock(DateTime.Parse(tbxStartDate.Text)))
            {
                m.Add("排课时间锁不允许此排课日期。");
            }
            if (Request.QueryString["LessonTimeID"] == null)
            {
                // Applies only to new lessons, and -1 turns the check off. With HandLessonTimeDays
                // 2 and today the 10th, a date on the 7th gives 7 + 2 = 9 < 10 and is rejected
                // with a limit of 3 days; the 8th passes.
                if (HandLessonTimeDays > -1)
                {
                    DateTime d = DateTime.Parse(tbxStartDate.Text).Date;
                    if (d.Date.AddDays(HandLessonTimeDays) < cDateTime.Now.Date)
                    {
                        if (HandLessonTimeDays == 0)
                            m.Add("补排课操作，上课日期限今天内。");
                        else
                            m.Add(string.Format("补排课操作，上课日期限{0}天内。", HandLessonTimeDays+1));
                    }
                }
            }

            // Start and end both combine the same date with the chosen period; the flag picks the
            // start (true) or the end (false).
            StartTime = seltevio.Tools.GetPeriodTime(DateTime.Parse(tbxStartDate.Text),
                ddlPeriodTime.SelectedValue, true).ToString();

            EndTime = seltevio.Tools.GetPeriodTime(DateTime.Parse(tbxStartDate.Text),
                ddlPeriodTime.SelectedValue, false).ToString();

            if (m.CallValidate())
            {
                if (Request.QueryString["LessonTimeID"] == null)
                {
                    VerifyPost();
                    // Place is sent only for LessonType 0, and the other class's lesson ID only
                    // when Place is also 1; otherwise both are DBNull.
                    bool t = LesssonTimeManager.InsertLessonTimeTran(seltevio.Tools.GetInt(Request.QueryString["ClassID"]), tbxSubject.Text.Trim(),
                        StartTime, EndTime, seltevio.Tools.GetDecimal(tbxLessons.Text),
                        int.Parse(rblLessonType.SelectedValue), int.Parse(ddlTeacher.SelectedValue), ddlTeacher.SelectedItem.Text.Trim(),
                        int.Parse(ddlAssistant.SelectedValue), ddlAssistant.SelectedItem.Text.Trim(), int.Parse(ddlClassroom.SelectedValue),
                        tbxRemark.Text,
                        int.Parse(rblLessonType.SelectedValue) == 0 ? (object)ExtraLessons1.Place : DBNull.Value,
                        int.Parse(rblLessonType.SelectedValue) == 0 && ExtraLessons1.Place == 1 ? (object)ExtraLessons1.SelectedLessonTimeID : DBNull.Value,
                        int.Parse(ddlUser.SelectedValue), 0, 0);

                    // The log entry and redirect happen only when the insert reports success;
                    // otherwise the page stays as it is.
                    if (t)
                    {
                        swq.Web.InsertSysLog(string.Format("{0}老师手工增加了一节课。班号：{1}，类型：{2}。", UserInfo.TrueName, Request.QueryString["ClassID"], rblLessonType.SelectedValue), false, UserEvent.Add);
                        swq.Web.Goto();
                    }
                }
                else
                {
                    LesssonTimeManager.UpdateLessonTimeTran(seltevio.Tools.GetInt(Request.QueryString["ClassID"]), tbxSubject.Text.Trim(),
                        StartTime, EndTime,
                        seltevio.Tools.GetDecimal(tbxLessons.Text),
                        int.Parse(rblLessonType.SelectedValue), int.Parse(ddlTeacher.SelectedValue),
                        ddlTeacher.SelectedItem.Text.Trim(), int.Parse(ddlAssistant.SelectedValue),
                        ddlAssistant.SelectedItem.Text.Trim(), int.Parse(ddlClassroom.SelectedValue),
                        tbxRemark.Text.Trim(), 
                        int.Parse(rblLessonType.SelectedValue) == 0 ? (object)ExtraLessons1.Place : DBNull.Value,
                        int.Parse(rblLessonType.SelectedValue) == 0 && ExtraLessons1.Place == 1 ? (object)ExtraLessons1.SelectedLessonTimeID : DBNull.Value, 
                        int.Parse(ddlUser.SelectedValue), int.Parse(Request.QueryString["LessonTimeID"]));

                    // After an update, progress is recounted for that lesson before the log entry
                    // and redirect.
                    ProgressManager.Recount_LessonTimeProgress(int.Parse(Request.QueryString["LessonTimeID"]));
                    swq.Web.InsertSysLog(string.Format("{0}老师编辑了一节课。班号：{1}，类型：{2}，排课号：{3}。", UserInfo.TrueName, Request.QueryString["ClassID"], rblLessonType.SelectedValue, Request.QueryString["LessonTimeID"]), false, UserEvent.Update);
                    swq.Web.Goto();
                }
            }
        }

        protected void ddlPeriodTime_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ddlPeriodTime.SelectedValue != "快捷选择")
            {
                // Lesson count equals the period's minutes divided by the class's LessonMinute: 90
                // / 45 gives "2" and 100 / 45 gives "2.22".
                decimal lesson = (decimal)seltevio.Tools.GetMinute(ddlPeriodTime.SelectedValue) /
                    Convert.ToDecimal(ClassInfo["LessonMinute"]);
                // Over 30 only shows a message; the computed value is still written below.
                if ((lesson) > 30)
                {
                    Message.Show("每课次课时数不得大于30，请检查时间段。",true);
                }
                tbxLessons.Text = lesson.ToString("0.##");
            }
        }

        protected void tbxLessons_TextChanged(object sender, EventArgs e)
        {
            DateTime startTime = seltevio.Tools.GetPeriodTime(DateTime.Parse(tbxStartDate.Text), ddlPeriodTime.SelectedValue, true);
            // The reverse of the period handler: end = start + lessons × LessonMinute, truncated
            // to whole minutes, so 1.5 × 45 = 67.5 gives 67 minutes; the matching period is then
            // selected.
            DateTime endTime = startTime.AddMinutes((int)(seltevio.Tools.GetDecimal(tbxLessons.Text) * Convert.ToInt32(ClassInfo["LessonMinute"])));
            swq.Web.Selected(ddlPeriodTime, seltevio.Tools.GetPeriodTime(startTime, endTime), HistoryKeys.Add);
        }

        protected void rblLessonType_SelectedIndexChanged(object sender, EventArgs e)
        {
        }
    }
}
