/*
 * Creates or edits one scheduled lesson of a class on a mobile page. On first load it keeps the
 * class row in view state and binds the period, classroom, teacher, assistant and entry-user
 * lists. It then either fills defaults for a new lesson or loads the lesson named by LessonTimeID,
 * checking a different permission in each case. The ExtraLessons control can pick another lesson,
 * whose times and staff are copied into the form. On submit every field is checked into one
 * Message, then LesssonTimeManager inserts or updates the lesson; an update also recounts progress
 * and writes a system log line.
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
using VELLEREN.UserCol;

using Rs = VELLEREN.SafeConverter;

using VELLEREN.Mobile.User_Col;

namespace VELLEREN.Mobile.Class
{
    public class PostLessonTime : m.autoUserInfo
    {
        protected HtmlLink mobileCss;
        protected HtmlForm Form1;
        protected col_Header col_Header1;
        protected col_ClassControlPanel col_ClassControlPanel1;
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
        protected Button btnPost;
        protected HtmlGenericControl __mt_labBack;

        /// <summary>
        /// The class table is stored only on first load and survives postbacks through view state,
        /// so later handlers read it without another query. An empty table makes Rows[0] throw.
        /// </summary>
        private DataRow ClassInfo
        {
            get { return ((DataTable)this.ViewState["ClassInfo"]).Rows[0]; }
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.教务管理权限);
            col_Header1.SelectedModule = Module.jiaowu;
            col_ClassControlPanel1.SelectedButton = ClassControlPanelButtons.kaoqin;
            // This runs on every request, postbacks included, before the first-load branch.
            swq.JScript.wpCalendar();
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

            // Event subscriptions are not kept between requests, so the Selected handler is
            // attached on every request. Without it, a pick made in ExtraLessons1 would never
            // reach ExtraLessons1_Selected.
            ExtraLessons1.Selected +=new ExtraLessons.LessonTimeSelectedEventHandler(ExtraLessons1_Selected);
            ExtraLessons1.SchoolID = UserInfo.SchoolID;
            if (!IsPostBack)
            {
                // The class is loaded once from the ClassID query value. A non-numeric ClassID
                // throws here.
                this.ViewState["ClassInfo"] = (db.Class.GetClass(int.Parse(Request.QueryString["ClassID"])));
                ddlPeriodTime.DataSource = swq.Cache.Fill(swq.Cache.GetPeriodTime(), "快选");
                // Classrooms are filtered by the class's SchoolID. When the user's SchoolID is 0,
                // an empty filter string is passed instead.
                ddlClassroom.DataSource = swq.Cache.Fill(swq.Cache.GetClassroom(), UserInfo.SchoolID == 0 ? "" : "SchoolID=" + ClassInfo["SchoolID"], Rs.Strings.请选择);
                ddlTeacher.DataSource = swq.Cache.FillSchoolUsers(UserInfo, "", "");
                ddlAssistant.DataSource = swq.Cache.FillSchoolUsers(UserInfo, "", " ");
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                // A single page-level DataBind binds every list at once. It must follow the
                // DataSource assignments and come before the Selected calls that pick items in
                // those lists.
                DataBind();

                // ExtraLessons1 starts hidden. It is shown again only when an existing lesson has
                // LessonType 0.
                ExtraLessons1.Visible = false;
                ExtraLessons1.SelfClassID = (int)ClassInfo["ClassID"];
                ExtraLessons1.CourseID = (int)ClassInfo["CourseID"];
                // No LessonTimeID means a new lesson: the first lesson type is selected, the date
                // is today, the classroom is the class's own, and the entry permission is checked.
                if (Request.QueryString["LessonTimeID"] == null)
                {
                    rblLessonType.SelectedIndex = 0;
                    tbxStartDate.Text = cDateTime.Now.ToShortDateString();
                    swq.Web.Selected(ddlClassroom, ClassInfo["ClassroomID"]);
                    tbxStartTime.Enabled = true;
                    CallPurview(0, 0, null, Purviews.教务_排课专员_录入排课);

                }
                else
                {
                    // In edit mode the lesson row is read once and its start and end values are
                    // split into a date box and two HH:mm boxes. A 14:30 to 16:00 lesson fills
                    // 14:30 and 16:00. Lessons is shown with up to two decimals, so 1.50 appears
                    // as 1.5.
                    DataTable dt = db.LessonTime.GetLessonTime(swq.Tools.GetInt(Request.QueryString["LessonTimeID"]));
                    tbxSubject.Text = dt.Rows[0]["Subject"].ToString();
                    tbxStartDate.Text = ((DateTime)dt.Rows[0]["StartDate"]).ToShortDateString();
                    tbxStartTime.Text = ((DateTime)dt.Rows[0]["StartDate"]).ToString("HH:mm");
                    tbxEndTime.Text = ((DateTime)dt.Rows[0]["EndDate"]).ToString("HH:mm");
                    tbxLessons.Text = ((decimal)dt.Rows[0]["Lessons"]).ToString("0.##");

                    swq.Web.Selected(rblLessonType, dt.Rows[0]["LessonType"]);
                    // These Selected calls also pass a HistoryKeys value. The new-lesson path and
                    // the copy path use the two-argument form.
                    swq.Web.Selected(ddlClassroom, dt.Rows[0]["ClassroomID"], HistoryKeys.ClassroomID);
                    swq.Web.Selected(ddlTeacher, dt.Rows[0]["TeacherID"], HistoryKeys.UserID);
                    swq.Web.Selected(ddlAssistant, dt.Rows[0]["AssistantID"], HistoryKeys.UserID);
                    tbxRemark.Text = dt.Rows[0]["Remark"].ToString();
                    swq.Web.Selected(ddlUser, dt.Rows[0]["UserID"], HistoryKeys.UserID);

                    // LeStateID chooses which edit permission is checked: 0 uses the 未上课
                    // permission and any other value uses the 已上课 one.
                    int LeStateID = (int)dt.Rows[0]["LeStateID"];
                    if (LeStateID == 0)
                    {
                        //未上课
                        CallPurview(0, 0, null, Purviews.教务_排课专员_编辑未上课排课);
                    }
                    else
                    {
                        CallPurview(0, 0, null, Purviews.教务_排课专员_编辑已上课排课);
                    }
                    // NowDate is set for every edited lesson. The control is shown and put into
                    // edit mode only for LessonType 0, using the stored Place and ToLessonTimeID.
                    ExtraLessons1.NowDate = dt.Rows[0]["StartDate"].ToString();
                    if ((int)dt.Rows[0]["LessonType"] == 0)
                    {
                        ExtraLessons1.Visible = true;
                        ExtraLessons1.Place = swq.Tools.GetInt(dt.Rows[0]["Place"]);
                        ExtraLessons1.ToLessonTimeID = swq.Tools.GetInt(dt.Rows[0]["ToLessonTimeID"]);
                        ExtraLessons1.SetEditMode();
                    }
                }
            }
        }

        /// <summary>
        /// Handles a pick in ExtraLessons1 by copying the picked lesson's subject, date, times,
        /// lesson count and staff into the form. Ids of zero or below leave the form unchanged.
        /// </summary>
        private void ExtraLessons1_Selected(object sender, ExtraLessons.LessonTimeSelectedEventArgs e)
        {
            if (e.SelectedLessonTimeID > 0)
            {
                DataTable dt = db.LessonTime.GetLessonTime(e.SelectedLessonTimeID);
                DateTime dtStartDate = (DateTime)dt.Rows[0]["StartDate"];
                DateTime dtEndDate = (DateTime)dt.Rows[0]["EndDate"];
                tbxSubject.Text = dt.Rows[0]["Subject"].ToString();
                tbxStartDate.Text = dtStartDate.ToString("d");
                tbxStartTime.Text = dtStartDate.ToString("HH:mm");
                tbxEndTime.Text = dtEndDate.ToString("HH:mm");
                tbxLessons.Text = ((decimal)dt.Rows[0]["Lessons"]).ToString("0.##");

                // These selections do not pass a HistoryKeys value, unlike the edit-mode load.
                swq.Web.Selected(ddlTeacher, dt.Rows[0]["TeacherID"]);
                swq.Web.Selected(ddlAssistant, dt.Rows[0]["AssistantID"]);
                swq.Web.Selected(ddlClassroom, dt.Rows[0]["ClassroomID"]);
            }
        }        

        protected void btnPost_Click(object sender, EventArgs e)
        {
            string StartDate = null, EndDate = null;
            // Every failed check adds a message to msg instead of returning, so all problems are
            // gathered in one pass before CallValidate decides whether to save.
            Message msg = new Message(true);

            if (rblLessonType.SelectedItem == null)
            {
                msg.Add(Rs.Messages.请选择上课类型);
            }
            else
            {
                // Only LessonType "0" together with ExtraLessons1.Place 1 requires another lesson
                // to be chosen. Other places and types pass this check.
                if (rblLessonType.SelectedValue == "0")
                {
                    //正常课 检验一遍调课选择课
                    if (ExtraLessons1.Place == 1)
                    {
                        //调课，到上课
                        if (ExtraLessons1.SelectedLessonTimeID <= 0)
                        {
                            msg.Add("请选择其他班级课次。");
                        }
                    }
                }
            }
            if (tbxStartTime.Text.Trim() == "")
            {
                msg.Add(Rs.Messages.请录入上课时间);
            }
            // Lessons must be above 0 and at most 30: 0 and 30.5 fail, while 30 passes.
            if (swq.Tools.GetDecimal(tbxLessons.Text) <= 0)
            {
                msg.Add("课时不能小于或等于零。");
            }
            if (swq.Tools.GetDecimal(tbxLessons.Text) > 30)
            {
                msg.Add("课时过大，范围0~30不包含0。");
            }
            
            if (ddlTeacher.SelectedValue == "0")
            {
                msg.Add(Rs.Messages.请选择讲师);
            }
            if (ddlUser.SelectedValue == "0")
            {
                msg.Add(Rs.Messages.请选择录入员);
            }
            // Both strings share the date box, so start and end always fall on the same day. They
            // are used only after CallValidate passes.
            StartDate = tbxStartDate.Text + " " + tbxStartTime.Text;
            EndDate = tbxStartDate.Text + " " + tbxEndTime.Text;
            DateTime dtStartDate;
            // Only the date box is parsed here, and only a date that parses is checked against
            // CallAddLessonTimeLock. The time boxes are only checked for being non-empty.
            if (!DateTime.TryParse(tbxStartDate.Text, out dtStartDate))
            {
                msg.Add("请录入正确的上课日期。");
            }
            else if (!db.TimeLock.CallAddLessonTimeLock(dtStartDate))
            {
                msg.Add("排课时间锁不允许此排课日期。");
            }
            if (msg.CallValidate())
            {
                if (Request.QueryString["LessonTimeID"] == null)
                {
                    #region Insert
                    VerifyPost();
                    // Place is stored only for LessonType 0, and the chosen other lesson only when
                    // Place is also 1; otherwise DBNull.Value is passed. The page navigates away
                    // only when the insert returns true.
                    bool def = VELLEREN.Kernel.LesssonTimeManager.InsertLessonTimeTran(
                        swq.Tools.GetInt(Request.QueryString["ClassID"]),
                        tbxSubject.Text.Trim(),
                        StartDate,
                        EndDate,
                        swq.Tools.GetDecimal(tbxLessons.Text),
                        int.Parse(rblLessonType.SelectedValue),
                        int.Parse(ddlTeacher.SelectedValue),
                        ddlTeacher.SelectedItem.Text.Trim(),
                        int.Parse(ddlAssistant.SelectedValue),
                        ddlAssistant.SelectedItem.Text.Trim(),
                        int.Parse(ddlClassroom.SelectedValue),
                        tbxRemark.Text,
                        int.Parse(rblLessonType.SelectedValue) == 0 ? (object)ExtraLessons1.Place : DBNull.Value,
                        (int.Parse(rblLessonType.SelectedValue) == 0 && ExtraLessons1.Place == 1) ? (object)ExtraLessons1.SelectedLessonTimeID : DBNull.Value,
                        int.Parse(ddlUser.SelectedValue),
                        0,
                        0
                    );
                    if (def)
                    {
                        swq.Web.Goto();
                    }
                    #endregion
                }
                else
                {
                    #region Update
                    // Takes the same values as the insert, except that the remark is trimmed and
                    // LessonTimeID comes last in place of the two trailing zeros. Its result is
                    // not checked.
                    VELLEREN.Kernel.LesssonTimeManager.UpdateLessonTimeTran(
                        swq.Tools.GetInt(Request.QueryString["ClassID"]),
                        tbxSubject.Text.Trim(),
                        StartDate,
                        EndDate,
                        swq.Tools.GetDecimal(tbxLessons.Text),
                        int.Parse(rblLessonType.SelectedValue),
                        int.Parse(ddlTeacher.SelectedValue),
                        ddlTeacher.SelectedItem.Text.Trim(),
                        int.Parse(ddlAssistant.SelectedValue),
                        ddlAssistant.SelectedItem.Text.Trim(),
                        int.Parse(ddlClassroom.SelectedValue),
                        tbxRemark.Text.Trim(),
                        int.Parse(rblLessonType.SelectedValue) == 0 ? (object)ExtraLessons1.Place : DBNull.Value,
                        (int.Parse(rblLessonType.SelectedValue) == 0 && ExtraLessons1.Place == 1)? (object)ExtraLessons1.SelectedLessonTimeID : DBNull.Value,
                        int.Parse(ddlUser.SelectedValue),
                        int.Parse(Request.QueryString["LessonTimeID"])
                    );
                    // After the update, progress for this lesson is recounted and a log line with
                    // the user's TrueName and the lesson id is written, and only then does the
                    // page navigate away.
                    VELLEREN.Kernel.ProgressManager.Recount_LessonTimeProgress(int.Parse(Request.QueryString["LessonTimeID"]));
                    swq.Web.InsertSysLog(string.Format("老师：{0}修改了排课信息，排课号：{1}。", UserInfo.TrueName, Request.QueryString["LessonTimeID"]), UserEvent.Update);
                    swq.Web.Goto();

                    #endregion
                }
            }
        }

        /// <summary>
        /// A chosen period fills the start and end times from the item text. The lesson count is
        /// GetMinute of the item value divided by the class's LessonMinute, so 90 minutes with
        /// LessonMinute 45 gives 2. The 快选 placeholder clears both times instead.
        /// </summary>
        protected void ddlPeriodTime_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ddlPeriodTime.SelectedValue != "快选")
            {
                tbxStartTime.Text = swq.Tools.SplitTime(ddlPeriodTime.SelectedItem.Text)[0];
                tbxEndTime.Text = swq.Tools.SplitTime(ddlPeriodTime.SelectedItem.Text)[1];
                decimal Lessons = (decimal)swq.Tools.GetMinute(ddlPeriodTime.SelectedValue) / Convert.ToDecimal(ClassInfo["LessonMinute"]);
                // A count over 30 only shows a warning. The value is still written into the box,
                // and btnPost_Click rejects it later.
                if (Lessons > 30)
                {
                    Message.Show("每课次课时数不得大于30，请检查时间段。", true);
                }
                tbxLessons.Text = Lessons.ToString("0.##");
            }
            else
            {
                tbxStartTime.Text = "";
                tbxEndTime.Text = "";
            }
        }

        /// <summary>
        /// Sets the end time to start plus Lessons times LessonMinute minutes, cut down to whole
        /// minutes. For example, 1.5 lessons of 45 minutes gives 67 minutes, so 14:00 ends at
        /// 15:07. A start that does not parse leaves the end time as it was.
        /// </summary>
        protected void tbxLessons_TextChanged(object sender, EventArgs e)
        {
            DateTime dtStart;
            if (!DateTime.TryParse(tbxStartDate.Text + " " + tbxStartTime.Text, out dtStart))
            {
                return;
            }
            DateTime dtEnd = dtStart.AddMinutes((int)(swq.Tools.GetDecimal(tbxLessons.Text) * (decimal)Convert.ToInt32(ClassInfo["LessonMinute"])));
            tbxEndTime.Text = dtEnd.ToString("HH:mm");
        }

        protected void rblLessonType_SelectedIndexChanged(object sender, EventArgs e)
        {

        }
    }

    
}
