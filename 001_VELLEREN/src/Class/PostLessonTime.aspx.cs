/*
 * A Web Forms page that creates or edits one scheduled lesson for the class named by the ClassID
 * query string. A LessonTimeID in the query string switches it to edit mode. On the first request,
 * Page_Load stores the class row in ViewState, binds the lookup lists and checks permissions for
 * the affairs or teacher module; in edit mode it also loads the existing lesson into the form.
 * Three helper handlers fill in the times and lesson count: from a period choice, from the lesson
 * count, or from another lesson picked in the ExtraLessons control. btnPost_Click re-checks the
 * query string against the stored state, validates the form, inserts or updates through
 * LesssonTimeManager, logs the action and then navigates away.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using VELLEREN;

using VELLEREN.UserCol;
using VELLEREN.Kernel;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using seltevio = VELLEREN.swq;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Class {
    /// <summary>
    /// State that must survive postbacks is the class row and the LessonTimeID seen on the first
    /// load, both kept in ViewState; every other value is read back from the controls.
    /// </summary>
    public class PostLessonTime : VELLEREN.autoUserInfo {
        protected HtmlLink linkStyle;
        protected HtmlForm Form1;
        protected System.Web.UI.WebControls.TextBox tbxSubject;
        protected System.Web.UI.WebControls.TextBox tbxStartDate;
        protected System.Web.UI.WebControls.TextBox tbxStartTime;
        protected System.Web.UI.WebControls.TextBox tbxEndTime;
        protected System.Web.UI.WebControls.DropDownList ddlPeriodTime;
        protected System.Web.UI.WebControls.TextBox tbxLessons;
        protected System.Web.UI.WebControls.Label labM;
        protected System.Web.UI.WebControls.RadioButtonList rblLessonType;
        protected VELLEREN.UserCol.ExtraLessons ExtraLessons1;
        protected System.Web.UI.WebControls.DropDownList ddlTeacher;
        protected VELLEREN.UserCol.SimpleCode SimpleCode1;
        protected System.Web.UI.WebControls.DropDownList ddlAssistant;
        protected VELLEREN.UserCol.SimpleCode SimpleCode2;
        protected System.Web.UI.WebControls.DropDownList ddlClassroom;
        protected System.Web.UI.WebControls.TextBox tbxRemark;
        protected System.Web.UI.WebControls.DropDownList ddlUser;
        protected System.Web.UI.WebControls.Button btnPost;
        protected HtmlGenericControl __mt_labBack;

        /// <summary>
        /// Reads the class table saved in ViewState on the first request, including on every
        /// postback. It must be set before anything touches this property, and the table needs at
        /// least one row.
        /// </summary>
        private DataRow ClassInfo {
            get { return ((DataTable)ViewState["ClassInfo"]).Rows[0]; }
        }

        protected void Page_Load(object sender, EventArgs e) {
            #region 页面权限
            // Any module type other than Teacher falls into the affairs branch through the shared
            // default label. The teacher branch also locks the teacher list, so the class teacher
            // selected later cannot be changed here.
            switch (ModuleType) {
                case ModuleType.Affairs:
                default:
                    CallPurviewGroup(PurviewGroup.教务管理权限);
                    break;
                case ModuleType.Teacher:
                    Title = "编辑排课-教师";
                    CallPurviewGroup(PurviewGroup.老师工作台权限);

                    ddlTeacher.Enabled = false;
                    break;
            }
            #endregion

            #region 校区
            // Parses ClassID directly, so that query value must be an integer on every request,
            // postbacks included.
            VSchool(KeyName.ClassID, int.Parse(Request.QueryString["ClassID"]));
            #endregion

            seltevio.JScript.wpCalendar();
            // The browser's focus handler returns whatever showCalendar returns when the date box
            // is entered.
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

            // Wired on every request, not just the first, because ASP.NET keeps no event
            // subscriptions across postbacks and the control raises Selected during a postback.
            ExtraLessons1.Selected += new VELLEREN.UserCol.ExtraLessons.LessonTimeSelectedEventHandler(ExtraLessons1_Selected);
            ExtraLessons1.SchoolID = UserInfo.SchoolID;

            if (!IsPostBack) {
                // Must run before the classroom list is filled below, because that filter reads
                // SchoolID through ClassInfo. The LessonTimeID kept here is compared with the
                // query string again in btnPost_Click.
                ViewState["ClassInfo"] = db.Class.GetClass(int.Parse(Request.QueryString["ClassID"]));
                ViewState["LessonTimeID"] = Request.QueryString["LessonTimeID"];

                ddlPeriodTime.DataSource = seltevio.Cache.Fill(seltevio.Cache.GetPeriodTime(), Rs.Strings.请选择);
                // A user whose SchoolID is zero gets no filter. Otherwise rooms are restricted to
                // the class's own school, not the user's.
                ddlClassroom.DataSource = seltevio.Cache.Fill(seltevio.Cache.GetClassroom(),
                    UserInfo.SchoolID == 0 ? "" : "SchoolID=" + ClassInfo["SchoolID"],
                    Rs.Strings.请选择);
                ddlTeacher.DataSource = seltevio.Cache.FillSchoolUsers(UserInfo, "", "");
                ddlAssistant.DataSource = seltevio.Cache.FillSchoolUsers(UserInfo, "", " ");
                ddlUser.DataSource = seltevio.Cache.Fill(seltevio.Cache.GetUsers(), Rs.Strings.请选择);
                // Binding happens before the Selected calls below, so the lists already hold the
                // items those calls look for.
                DataBind();

                ExtraLessons1.Visible = false;
                ExtraLessons1.SelfClassID = (int)ClassInfo["ClassID"];
                ExtraLessons1.CourseID = (int)ClassInfo["CourseID"];

                // For example, a class with LessonMinute 45 shows 【45分钟/课时】 beside the lesson
                // count.
                labM.Text = "【" + ClassInfo["LessonMinute"] + "分钟/课时】";
                if (Request.QueryString["LessonTimeID"] == null) {
                    #region 添加
                    switch (ModuleType) {
                        case ModuleType.Affairs:
                        default:
                            CallPurview(0, 0, null,
                                Purviews.教务_排课专员_录入排课);
                            break;
                        case ModuleType.Teacher:
                            // A missing HeadTeacherID is read as -1, the fallback passed to
                            // GetInt32, which matches no user.
                            int HeadTeacherID = seltevio.Data.GetInt32(ClassInfo["HeadTeacherID"], -1);
                            int ClassTeacherID = (int)ClassInfo["TeacherID"];
                            // A teacher may add lessons only to a class where they are head
                            // teacher or class teacher, and also needs the self-scheduling
                            // permission checked next.
                            if (HeadTeacherID != UserInfo.UserID && ClassTeacherID != UserInfo.UserID) {
                                Message.Show("非法排课。", MessageMode.Redirect);
                            }
                            if (!IsPurview(Purviews.教师_教师_给自己班级排课)) {
                                Message.Show("您没有给是本班排课的权限。", MessageMode.Redirect);
                            }
                            // With an allowance of zero, btnPost_Click accepts only today, so the
                            // date box is locked at its default of today.
                            if (seltevio.HandLessonTimeDays == 0) {
                                tbxStartDate.Enabled = false;
                            }
                            break;
                    }

                    // New lessons default to the first lesson type and to the class's own
                    // classroom and teacher.
                    rblLessonType.SelectedIndex = 0;
                    tbxStartDate.Text = cDateTime.Now.ToShortDateString();
                    seltevio.Web.Selected(ddlClassroom, ClassInfo["ClassroomID"]);
                    tbxStartTime.Enabled = true;
                    seltevio.Web.Selected(ddlTeacher, ClassInfo["TeacherID"]);
                    #endregion
                } else {
                    #region 编辑
                    // The record must belong to the class in ClassID. A LessonTimeID from another
                    // class is rejected before any field is filled.
                    DataTable dtLessonTime = db.LessonTime.GetLessonTime(seltevio.Tools.GetInt(Request.QueryString["LessonTimeID"]));
                    if (seltevio.Tools.GetInt(dtLessonTime.Rows[0]["ClassID"]) != (int)ClassInfo["ClassID"]) {
                        Message.Show("非法排课。", MessageMode.Redirect);
                        return;
                    }

                    tbxSubject.Text = dtLessonTime.Rows[0]["Subject"].ToString();
                    tbxStartDate.Text = ((DateTime)dtLessonTime.Rows[0]["StartDate"]).ToShortDateString();
                    tbxStartTime.Text = ((DateTime)dtLessonTime.Rows[0]["StartDate"]).ToString("HH:mm");
                    tbxEndTime.Text = ((DateTime)dtLessonTime.Rows[0]["EndDate"]).ToString("HH:mm");
                    // The "0.##" format drops trailing zeros, so 2.00 shows as 2 and 1.50 as 1.5.
                    tbxLessons.Text = ((decimal)dtLessonTime.Rows[0]["Lessons"]).ToString("0.##");
                    seltevio.Web.Selected(rblLessonType, dtLessonTime.Rows[0]["LessonType"]);
                    // These calls pass an extra HistoryKeys argument, unlike the add branch and
                    // ExtraLessons1_Selected.
                    seltevio.Web.Selected(ddlClassroom, dtLessonTime.Rows[0]["ClassroomID"], HistoryKeys.ClassroomID);
                    seltevio.Web.Selected(ddlTeacher, dtLessonTime.Rows[0]["TeacherID"], HistoryKeys.UserID);
                    seltevio.Web.Selected(ddlAssistant, dtLessonTime.Rows[0]["AssistantID"], HistoryKeys.UserID);
                    tbxRemark.Text = dtLessonTime.Rows[0]["Remark"].ToString();
                    seltevio.Web.Selected(ddlUser, dtLessonTime.Rows[0]["UserID"], HistoryKeys.UserID);

                    // LeStateID 0 selects the permission for lessons not yet held; any other value
                    // selects the one for lessons already held.
                    int LeStateID = (int)dtLessonTime.Rows[0]["LeStateID"];
                    switch (ModuleType) {
                        case ModuleType.Affairs:
                        default:
                            if (LeStateID == 0) {
                                CallPurview(0, 0, null,
                                    Purviews.教务_排课专员_编辑未上课排课);
                            } else {
                                CallPurview(0, 0, null,
                                    Purviews.教务_排课专员_编辑已上课排课);
                            }
                            break;
                        case ModuleType.Teacher:
                            // The check uses the user who entered the record. The exception is a
                            // head teacher who is not also the class teacher, who is checked as
                            // themselves.
                            int UserID = (int)dtLessonTime.Rows[0]["UserID"];
                            if (IsHeadTeacher()) {
                                UserID = UserInfo.UserID;
                            }
                            if (LeStateID == 0) {
                                CallPurview(UserID, 0, null,
                                    Purviews.教师_教师_编辑未上课排课);
                            } else {
                                CallPurview(UserID, 0, null,
                                    Purviews.教师_教师_编辑已上课排课);
                            }
                            // For teachers, a held lesson (LeStateID 1) dated before today keeps
                            // its date fixed. The date is parsed from the text filled from the
                            // record above.
                            if (DateTime.Parse(tbxStartDate.Text.Trim()).Date < cDateTime.Now.Date && LeStateID == 1) {
                                tbxStartDate.Enabled = false;
                            }
                            break;
                    }

                    ExtraLessons1.NowDate = dtLessonTime.Rows[0]["StartDate"].ToString();
                    // Only lesson type 0 uses the ExtraLessons control. Its saved Place and linked
                    // lesson are restored, and the control is put into edit mode.
                    if ((int)dtLessonTime.Rows[0]["LessonType"] == 0) {
                        ExtraLessons1.Visible = true;
                        ExtraLessons1.Place = seltevio.Tools.GetInt(dtLessonTime.Rows[0]["Place"]);
                        ExtraLessons1.ToLessonTimeID = seltevio.Tools.GetInt(dtLessonTime.Rows[0]["ToLessonTimeID"]);
                        ExtraLessons1.SetEditMode();
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// Copies subject, date, times, lesson count, teacher, assistant and classroom from the
        /// picked lesson into this form; a non-positive ID leaves the form unchanged. Lesson type,
        /// remark and entry user are not copied.
        /// </summary>
        private void ExtraLessons1_Selected(object sender, VELLEREN.UserCol.ExtraLessons.LessonTimeSelectedEventArgs e) {
            if (e.SelectedLessonTimeID > 0) {
                DataTable dt = db.LessonTime.GetLessonTime(e.SelectedLessonTimeID);
                DateTime sd = (DateTime)dt.Rows[0]["StartDate"];
                DateTime ed = (DateTime)dt.Rows[0]["EndDate"];
                tbxSubject.Text = dt.Rows[0]["Subject"].ToString();
                // The "d" format gives the same short date pattern as ToShortDateString in
                // Page_Load, so both paths fill the box alike.
                tbxStartDate.Text = sd.ToString("d");
                tbxStartTime.Text = sd.ToString("HH:mm");
                tbxEndTime.Text = ed.ToString("HH:mm");
                tbxLessons.Text = ((decimal)dt.Rows[0]["Lessons"]).ToString("0.##");
                seltevio.Web.Selected(ddlTeacher, dt.Rows[0]["TeacherID"]);
                seltevio.Web.Selected(ddlAssistant, dt.Rows[0]["AssistantID"]);
                seltevio.Web.Selected(ddlClassroom, dt.Rows[0]["ClassroomID"]);
            }
        }
        /// <summary>
        /// 是否是班主任
        /// </summary>
        private bool IsHeadTeacher() {
            // True only when the class has a separate head teacher and that person is the current
            // user. If head teacher and class teacher are the same person, the result is false
            // even for that user, and a missing head teacher reads as -1.
            int HeadTeacherID = seltevio.Data.GetInt32(ClassInfo["HeadTeacherID"], -1);
            int ClassTeacherID = (int)ClassInfo["TeacherID"];
            if (HeadTeacherID == ClassTeacherID) return false;
            if (HeadTeacherID == UserInfo.UserID) {
                return true;
            }
            return false;
        }

        protected void btnPost_Click(object sender, EventArgs e) {
            // Detects a query string changed between the first load and this postback: the class
            // must match the stored row and the LessonTimeID must match the stored one.
            // string.Equals treats two nulls as equal, which covers add mode.
            if ((int)ClassInfo["ClassID"] != int.Parse(Request.QueryString["ClassID"])
                || !string.Equals((string)ViewState["LessonTimeID"], Request.QueryString["LessonTimeID"])) {
                Message.Show("非法排课。", MessageMode.Redirect);
                return;
            }
            string StartDate = null;
            string EndDate = null;
            // Errors are collected in ms, and nothing is saved unless CallValidate returns true
            // below. Every check therefore runs, and all problems are reported together.
            Message ms = new Message();
            #region 合法
            if (rblLessonType.SelectedItem == null) {
                ms.Add(Rs.Messages.请选择上课类型);
            }
            else {
                // A lesson of type 0 with Place 1 must be linked to a lesson of another class
                // chosen in ExtraLessons1.
                if (rblLessonType.SelectedValue == "0") {
                    if (ExtraLessons1.Place == 1) {
                        if(!(ExtraLessons1.SelectedLessonTimeID > 0)) {
                            ms.Add("请选择其他班级课次。");
                        }
                    }
                }
            }
            if (tbxStartTime.Text.Trim() == "") {
                ms.Add(Rs.Messages.请录入上课时间);
            }
            // The lesson count must lie above 0 and at most 30: 0 and -1 fail the first check, 30
            // passes, and 30.5 fails the second.
            if (seltevio.Tools.GetDecimal(tbxLessons.Text) <= 0M) {
                ms.Add("课时不能小于或等于零。");
            }
            if (seltevio.Tools.GetDecimal(tbxLessons.Text) > 30M) {
                ms.Add("课时过大，范围0~30不包含0。");
            }
            // The value "0" marks an unselected teacher or entry user; the assistant and classroom
            // lists get no such check.
            if (ddlTeacher.SelectedValue == "0") {
                ms.Add(Rs.Messages.请选择讲师);
            }
            if (ddlUser.SelectedValue == "0") {
                ms.Add(Rs.Messages.请选择录入员);
            }

            //排课时间锁：
            DateTime dtStartDate;
            // The time lock is consulted only when the date text parses.
            if (!DateTime.TryParse(tbxStartDate.Text, out dtStartDate)) {
                ms.Add("请录入正确的上课日期。");
            }
            else if (!db.TimeLock.CallAddLessonTimeLock(dtStartDate)) {
                ms.Add("排课时间锁不允许此排课日期。");
            }

            if (Request.QueryString["LessonTimeID"] == null) {
                if (ModuleType == ModuleType.Teacher) {
                    // When adding a lesson, a teacher may back-date it by at most
                    // HandLessonTimeDays days; a value of -1 or below turns the limit off. For
                    // example, with 2 and today the 10th, the 8th passes (8+2 is not before 10),
                    // but the 7th fails (9 < 10) and the message reports 3 days, counting today.
                    if (seltevio.HandLessonTimeDays > -1) {
                        DateTime dtDate = dtStartDate.Date;
                        if (dtDate.Date.AddDays(seltevio.HandLessonTimeDays) < cDateTime.Now.Date) {
                            if (seltevio.HandLessonTimeDays == 0) {
                                ms.Add("补排课操作，上课日期限今天内。");
                            }
                            else {
                                ms.Add(string.Format("补排课操作，上课日期限{0}天内。", seltevio.HandLessonTimeDays + 1));
                            }
                        }
                    }
                }
            }

            #endregion
            // Both strings use the one start date, so a lesson ends on the day it starts. They are
            // built even when validation fails but are only used after it passes.
            StartDate = tbxStartDate.Text + " " + tbxStartTime.Text;
            EndDate = tbxStartDate.Text + " " + tbxEndTime.Text;

            #region 提交
            if (ms.CallValidate()) {
                if (Request.QueryString["LessonTimeID"] == null) {
                    VerifyPost();
                    // Place is written only for lesson type 0, and the linked lesson ID only when
                    // Place is also 1; otherwise DBNull is written. VerifyPost runs only on this
                    // insert path, and a false result shows an error and stays on the page.
                    bool SetOK =
                        VELLEREN.Kernel.LesssonTimeManager.InsertLessonTimeTran(
                            seltevio.Tools.GetInt(Request.QueryString["ClassID"]),
                            tbxSubject.Text.Trim(),
                            StartDate,
                            EndDate,
                            seltevio.Tools.GetDecimal(tbxLessons.Text),
                            int.Parse(rblLessonType.SelectedValue),
                            int.Parse(ddlTeacher.SelectedValue),
                            ddlTeacher.SelectedItem.Text.Trim(),
                            int.Parse(ddlAssistant.SelectedValue),
                            ddlAssistant.SelectedItem.Text.Trim(),
                            int.Parse(ddlClassroom.SelectedValue),
                            tbxRemark.Text,
                            int.Parse(rblLessonType.SelectedValue) == 0 ? (object)ExtraLessons1.Place : System.Convert.DBNull,
                            int.Parse(rblLessonType.SelectedValue) == 0 && ExtraLessons1.Place == 1 ? (object)ExtraLessons1.SelectedLessonTimeID : System.Convert.DBNull,
                            int.Parse(ddlUser.SelectedValue),
                            0, 0);
                    if (!SetOK) {
                        Message.Show("排课失败。");
                        return;
                    }
                    // The log records the user's name, the class and the lesson type value before
                    // Goto navigates away.
                    seltevio.Web.InsertSysLog(
                        string.Format(
                        "{0}老师手工增加了一节课。班号：{1}，类型：{2}。",
                        UserInfo.TrueName,
                        Request.QueryString["ClassID"],
                        rblLessonType.SelectedValue),
                        false,
                        UserEvent.Add);
                    seltevio.Web.Goto();
                }
                else {
                    // The update passes the same values plus the LessonTimeID already matched
                    // against ViewState. It converts the lesson count with Convert.ToDecimal
                    // rather than GetDecimal.
                    VELLEREN.Kernel.LesssonTimeManager.UpdateLessonTimeTran(
                            seltevio.Tools.GetInt(Request.QueryString["ClassID"]),
                            tbxSubject.Text.Trim(),
                            StartDate,
                            EndDate,
                            Convert.ToDecimal(tbxLessons.Text),
                            int.Parse(rblLessonType.SelectedValue),
                            int.Parse(ddlTeacher.SelectedValue),
                            ddlTeacher.SelectedItem.Text.Trim(),
                            int.Parse(ddlAssistant.SelectedValue),
                            ddlAssistant.SelectedItem.Text.Trim(),
                            int.Parse(ddlClassroom.SelectedValue),
                            tbxRemark.Text.Trim(),
                        int.Parse(rblLessonType.SelectedValue) == 0 ? (object)ExtraLessons1.Place : System.Convert.DBNull,
                            int.Parse(rblLessonType.SelectedValue) == 0 && ExtraLessons1.Place == 1 ? (object)ExtraLessons1.SelectedLessonTimeID : System.Convert.DBNull,
                            int.Parse(ddlUser.SelectedValue),
                            int.Parse(Request.QueryString["LessonTimeID"]));
                    // Called for the same LessonTimeID after the update, so it sees the values
                    // just written.
                    VELLEREN.Kernel.ProgressManager.Recount_LessonTimeProgress(
                        int.Parse(Request.QueryString["LessonTimeID"]));
                    seltevio.Web.InsertSysLog(
                        string.Format(
                        "{0}老师编辑了一节课。班号：{1}，类型：{2}，排课号：{3}。",
                        UserInfo.TrueName,
                        Request.QueryString["ClassID"],
                        rblLessonType.SelectedValue,
                        Request.QueryString["LessonTimeID"]),
                        false,
                        UserEvent.Update);
                    seltevio.Web.Goto();
                }
            }
            #endregion
        }

        /// <summary>
        /// Takes start and end times from the period's display text and derives the lesson count
        /// from its minutes. A 90-minute period with LessonMinute 45 gives 90/45 = 2, shown as "2";
        /// 100 minutes gives 2.222…, shown as "2.22".
        /// </summary>
        protected void ddlPeriodTime_SelectedIndexChanged(object sender, EventArgs e) {
            if (ddlPeriodTime.SelectedValue != Rs.Strings.请选择) {
                tbxStartTime.Text = seltevio.Tools.SplitTime(ddlPeriodTime.SelectedItem.Text)[0];
                tbxEndTime.Text = seltevio.Tools.SplitTime(ddlPeriodTime.SelectedItem.Text)[1];

                decimal _课时 =
                    (decimal)seltevio.Tools.GetMinute(ddlPeriodTime.SelectedValue)
                    / Convert.ToDecimal(ClassInfo["LessonMinute"]);
                // A count over 30 only triggers a warning: it is still written, and btnPost_Click
                // rejects it later.
                if (_课时 > 30M) {
                    Message.Show("每课次课时数不得大于30，请检查时间段。");
                }
                tbxLessons.Text = _课时.ToString("0.##");
            }
            else {
                // Choosing the placeholder clears both times but keeps the lesson count.
                tbxStartTime.Text = "";
                tbxEndTime.Text = "";
            }
        }

        protected void rblLessonType_SelectedIndexChanged(object sender, EventArgs e) {
        }

        /// <summary>
        /// Sets the end time to the start plus lessons times LessonMinute, truncated to whole
        /// minutes. For example, 1.5 lessons at 45 minutes from 09:00 is 67.5 minutes, cut to 67,
        /// giving 10:07. Only the time of day is kept, so a result past midnight wraps around.
        /// </summary>
        protected void tbxLessons_TextChanged(object sender, EventArgs e) {
            DateTime dt = DateTime.Parse(
                tbxStartDate.Text + " " + tbxStartTime.Text);
            DateTime dt1 = dt.AddMinutes(
                (int)(seltevio.Tools.GetDecimal(tbxLessons.Text) * Convert.ToInt32(ClassInfo["LessonMinute"])));
            tbxEndTime.Text = dt1.ToString("HH:mm");
        }
    }
}
