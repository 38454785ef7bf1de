/*
 * Creates or edits one lesson session for a class, with the class ID and an optional session ID
 * read from the query string. On the first request, Page_Load stores the class row in ViewState,
 * binds the dropdowns, and either fills in defaults (create) or loads the existing session (edit).
 * Postbacks then adjust the form: the period shortcut sets times and lesson count, a lesson-count
 * change recomputes the end time, and the lesson type shows or hides ExtraLessons1, whose
 * selection copies another session's fields. btnPost_Click validates the form, re-checks
 * permissions, and inserts or updates before redirecting. Everything that reads ClassInfo depends
 * on ViewState being filled during the first load.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing.Imaging;
using NorvoVio;
using static VELLEREN.SafeConverter;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Mobile.Class
{
    public class PostLessonDegree : m.autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected VELLEREN.Mobile.User_Col.col_Header col_Header1;
        protected VELLEREN.Mobile.User_Col.col_ClassControlPanel col_ClassControlPanel1;
        protected System.Web.UI.WebControls.TextBox tbxSubject;
        protected System.Web.UI.WebControls.TextBox tbxStartDate;
        protected System.Web.UI.WebControls.TextBox tbxStartTime;
        protected System.Web.UI.WebControls.TextBox tbxEndTime;
        protected System.Web.UI.WebControls.DropDownList ddlPeriodTime;
        protected System.Web.UI.WebControls.DropDownList ddlLessons;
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
        protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;


        private DataRow ClassInfo
        {
            get { return (ViewState["ClassInfo"] as DataTable).Rows[0]; }
        }

        /// <summary>
        /// The setup above the IsPostBack check runs on every request. Everything inside the check
        /// runs only on the first load and relies on ViewState and control state to carry values
        /// across postbacks.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // The permission group check comes first, before any data is loaded or shown.
            CallPurviewGroup(PurviewGroup.教务管理权限);

            this.col_Header1.SelectedModule = VELLEREN.Mobile.User_Col.Module.jiaowu;
            this.col_ClassControlPanel1.SelectedButton = VELLEREN.Mobile.User_Col.ClassControlPanelButtons.kaoqin;

            swq.JScript.wpCalendar();
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

            // Event subscriptions are not kept between requests, so the Selected handler is
            // attached on every load. This lets ExtraLessons1 raise it during a postback.
            ExtraLessons1.Selected += new VELLEREN.UserCol.ExtraLessons.LessonTimeSelectedEventHandler(ExtraLessons1_Selected);
            ExtraLessons1.SchoolID = this.UserInfo.SchoolID;

            if (!IsPostBack)
            {
                // The ClassID query value is parsed with int.Parse, so a missing or non-numeric
                // value throws here.
                ViewState["ClassInfo"] = db.Class.GetClass(int.Parse(Request.QueryString["ClassID"]));

                ddlPeriodTime.DataSource = swq.Cache.Fill(swq.Cache.GetPeriodTime(), "快捷选择");
                // The classroom list is filtered by the class's SchoolID. When the user's SchoolID
                // is 0, an empty filter is passed instead.
                ddlClassroom.DataSource = swq.Cache.Fill(swq.Cache.GetClassroom(), UserInfo.SchoolID == 0 ? "" : "SchoolID=" + ClassInfo["SchoolID"], Rs.Strings.请选择);
                ddlTeacher.DataSource = swq.Cache.FillSchoolUsers(UserInfo, "", "");
                ddlAssistant.DataSource = swq.Cache.FillSchoolUsers(UserInfo, "", " ");
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);

                // Binds all the data sources assigned above. It must run before the
                // swq.Web.Selected calls below, because they pick items from the bound lists.
                this.DataBind();

                this.ExtraLessons1.Visible = false;
                this.ExtraLessons1.SelfClassID = (int)ClassInfo["ClassID"];
                this.ExtraLessons1.CourseID = (int)ClassInfo["CourseID"];

                // A missing LessonDegreeID means create mode, and any value means edit mode.
                // btnPost_Click uses the same test to choose between insert and update.
                if (Request.QueryString["LessonDegreeID"] == null)
                {
                    this.rblLessonType.SelectedIndex = 0;
                    // Create mode defaults to the first lesson type, today's date, and the class's
                    // own classroom.
                    this.tbxStartDate.Text = cDateTime.Now.ToShortDateString();
                    swq.Web.Selected(this.ddlClassroom, this.ClassInfo["ClassroomID"]);

                    this.tbxStartTime.Enabled = true;

                    // Users without the scheduling-management permission are checked against the
                    // narrower permission for entering a schedule.
                    bool b = this.IsPurview(Purviews.教务_教务_排课管理);
                    if (!b)
                    {
                        this.CallPurview(0, 0, null, Purviews.教务_排课专员_录入排课);
                    }

                }
                else
                {
                    // Edit mode loads the stored session and splits StartDate into a date text and
                    // an HH:mm start time. The end time keeps only EndDate's HH:mm, so its date is
                    // not shown.
                    DataTable dt = db.LessonDegree.GetLessonDegree(swq.Tools.GetInt(Request.QueryString["LessonDegreeID"]));

                    this.tbxSubject.Text = dt.Rows[0]["Subject"].ToString();
                    this.tbxStartDate.Text = ((DateTime)dt.Rows[0]["StartDate"]).ToShortDateString();
                    this.tbxStartTime.Text = ((DateTime)dt.Rows[0]["StartDate"]).ToString("HH:mm");
                    this.tbxEndTime.Text = ((DateTime)dt.Rows[0]["EndDate"]).ToString("HH:mm");
                    swq.Web.Selected(this.ddlLessons, dt.Rows[0]["Lessons"]);
                    swq.Web.Selected(this.rblLessonType, dt.Rows[0]["LessonType"]);
                    swq.Web.Selected(this.ddlClassroom, dt.Rows[0]["ClassroomID"], HistoryKeys.ClassroomID);

                    swq.Web.Selected(this.ddlTeacher, dt.Rows[0]["TeacherID"], HistoryKeys.UserID);
                    swq.Web.Selected(this.ddlAssistant, dt.Rows[0]["AssistantID"], HistoryKeys.UserID);
                    this.tbxRemark.Text = dt.Rows[0]["Remark"].ToString();
                    swq.Web.Selected(this.ddlUser, dt.Rows[0]["UserID"], HistoryKeys.UserID);

                    bool b = this.IsPurview(Purviews.教务_教务_排课管理);
                    if (!b)
                    {
                        // LeStateID 0 requires the permission for editing a session with that
                        // state, and any other value requires the second edit permission.
                        int LeStateID = (int)dt.Rows[0]["LeStateID"];
                        if (LeStateID == 0) this.CallPurview(0, 0, null, Purviews.教务_排课专员_编辑未上课排课);
                        else this.CallPurview(0, 0, null, Purviews.教务_排课专员_编辑已上课排课);
                    }

                    ExtraLessons1.NowDate = dt.Rows[0]["StartDate"].ToString();

                    // For lesson type 0, the extra-lessons control is shown and given the stored
                    // Place and ToLessonDegreeID. SetEditMode is called only after both values are
                    // set.
                    if ((int)dt.Rows[0]["LessonType"] == 0)
                    {
                        this.ExtraLessons1.Visible = true;
                        ExtraLessons1.Place = swq.Tools.GetInt(dt.Rows[0]["Place"]);
                        ExtraLessons1.LessonDegreeID = swq.Tools.GetInt(dt.Rows[0]["ToLessonDegreeID"]);
                        ExtraLessons1.SetEditMode();
                    }
                }
            }
        }

        /// <summary>
        /// Copies subject, date, times, lesson count, teacher, assistant and classroom from the
        /// chosen session into the form. Lesson type, remark and entry user stay as they are, and
        /// an ID of 0 or less is ignored.
        /// </summary>
        private void ExtraLessons1_Selected(object sender, UserCol.ExtraLessons.LessonTimeSelectedEventArgs e)
        {
            if (e.SelectedLessonTimeID > 0)
            {
                DataTable dt = db.LessonDegree.GetLessonDegree(e.SelectedLessonTimeID);

                DateTime st = (DateTime)dt.Rows[0]["StartDate"];
                DateTime et = (DateTime)dt.Rows[0]["EndDate"];

                this.tbxSubject.Text = dt.Rows[0]["Subject"].ToString();
                this.tbxStartDate.Text = st.ToString("d");
                this.tbxStartTime.Text = st.ToString("HH:mm");
                this.tbxEndTime.Text = et.ToString("HH:mm");
                swq.Web.Selected(this.ddlLessons, dt.Rows[0]["Lessons"]);
                swq.Web.Selected(this.ddlTeacher, dt.Rows[0]["TeacherID"]);
                swq.Web.Selected(this.ddlAssistant, dt.Rows[0]["AssistantID"]);
                swq.Web.Selected(this.ddlClassroom, dt.Rows[0]["ClassroomID"]);
            }
        }

        /// <summary>
        /// Collects all validation messages first and saves only if CallValidate passes. Create and
        /// edit then re-check their permissions, because the postback can arrive without the checks
        /// from the first load.
        /// </summary>
        protected void btnPost_Click(object sender, EventArgs e)
        {
            string StartDate = null;
            string EndDate = null;

            Message msg = new Message(true);

            if (rblLessonType.SelectedItem == null)
            {
                msg.Add(Rs.Messages.请选择上课类型);
            }
            else
            {
                // For lesson type "0" with Place 1, a session from another class must be picked,
                // meaning LessonDegreeID must be greater than 0.
                if (rblLessonType.SelectedValue == "0")
                {
                    if (ExtraLessons1.Place == 1)
                    {
                        if (this.ExtraLessons1.LessonDegreeID <= 0)
                            msg.Add("请选择其他班级课次。");
                    }
                }
            }

            if (tbxStartTime.Text.Trim() == "")
            {
                msg.Add(Rs.Messages.请录入上课时间);
            }

            if (swq.Tools.GetInt(this.ddlLessons.SelectedValue) == 0)
            {
                msg.Add(Rs.Messages.课时不能为零);
            }

            if (ddlTeacher.SelectedValue == "0")
            {
                msg.Add(Rs.Messages.请选择讲师);
            }

            if (ddlUser.SelectedValue == "0")
            {
                msg.Add(Rs.Messages.请选择录入员);
            }
            // Both timestamps share the date text, so the start and end fall on the same day. For
            // example, date text plus " 08:00" and " 09:30" gives the start and end strings passed
            // to the database.
            StartDate = tbxStartDate.Text + " " + tbxStartTime.Text;
            EndDate = tbxStartDate.Text + " " + tbxEndTime.Text;

            if (msg.CallValidate())
            {
                if (Request.QueryString["LessonDegreeID"] == null)
                {
                    if (!this.IsPurview(Purviews.教务_教务_排课管理))
                    {
                        this.CallPurview(0, 0, null, Purviews.教务_排课专员_录入排课);
                    }

                    // VerifyPost runs only on the insert path, after the permission check.
                    VerifyPost();
                    // Place is sent only for lesson type 0, and the other class's session ID only
                    // when Place is also 1. Otherwise DBNull.Value is stored. The assistant's
                    // display text is passed alongside its ID.
                    bool retValue = db.LessonDegree.InsertLessonDegreeTran(
                        swq.Tools.GetInt(Request.QueryString["ClassID"]),
                        this.tbxSubject.Text.Trim(),
                        StartDate,
                        EndDate,
                        Convert.ToInt32(this.ddlLessons.SelectedValue),
                        int.Parse(this.rblLessonType.SelectedValue),
                        int.Parse(this.ddlTeacher.SelectedValue),
                        int.Parse(this.ddlAssistant.SelectedValue),
                        this.ddlAssistant.SelectedItem.Text.Trim(),
                        int.Parse(this.ddlClassroom.SelectedValue),
                        this.tbxRemark.Text,
                        int.Parse(rblLessonType.SelectedValue) == 0 ? this.ExtraLessons1.Place : (object)DBNull.Value,
                        (int.Parse(rblLessonType.SelectedValue) == 0 && this.ExtraLessons1.Place == 1) ? this.ExtraLessons1.LessonDegreeID : (object)DBNull.Value,
                        int.Parse(this.ddlUser.SelectedValue)
                        );
                    
                    // Redirects only when the insert reports success, so on failure the form stays
                    // on screen with its values.
                    if (retValue)
                        swq.Web.Goto();
                }
                else
                {
                    // The current LeStateID is read again from the database on this path, so the
                    // edit permission follows the stored state.
                    if (!this.IsPurview(Purviews.教务_教务_排课管理))
                    {
                        DataTable dtCurrent = db.LessonDegree.GetLessonDegree(int.Parse(Request.QueryString["LessonDegreeID"]));
                        int LeStateID = (int)dtCurrent.Rows[0]["LeStateID"];
                        if (LeStateID == 0) this.CallPurview(0, 0, null, Purviews.教务_排课专员_编辑未上课排课);
                        else this.CallPurview(0, 0, null, Purviews.教务_排课专员_编辑已上课排课);
                    }

                    // Update takes the same arguments as insert plus the LessonDegreeID. Here the
                    // remark is trimmed before saving, while the insert path saves it untrimmed.
                    bool retValue = db.LessonDegree.UpdateLessonDegreeTran(
                        swq.Tools.GetInt(Request.QueryString["ClassID"]),
                        this.tbxSubject.Text.Trim(),
                        StartDate,
                        EndDate,
                        Convert.ToInt32(this.ddlLessons.SelectedValue),
                        int.Parse(this.rblLessonType.SelectedValue),
                        int.Parse(this.ddlTeacher.SelectedValue),
                        int.Parse(this.ddlAssistant.SelectedValue),
                        this.ddlAssistant.SelectedItem.Text.Trim(),
                        int.Parse(this.ddlClassroom.SelectedValue),
                        this.tbxRemark.Text.Trim(),
                        int.Parse(rblLessonType.SelectedValue) == 0 ? this.ExtraLessons1.Place : (object)DBNull.Value,
                        (int.Parse(rblLessonType.SelectedValue) == 0 && this.ExtraLessons1.Place == 1) ? this.ExtraLessons1.LessonDegreeID : (object)DBNull.Value,
                        int.Parse(this.ddlUser.SelectedValue),
                        int.Parse(Request.QueryString["LessonDegreeID"])
                        );

                    if (retValue)
                        swq.Web.Goto();
                }
            }
        }

        /// <summary>
        /// The selected period's text is split into start and end times. The lesson count is the
        /// period's minutes divided by the class's LessonMinute, using integer division. For
        /// example, 90 / 45 gives 2, and 100 / 45 also gives 2. A result above 9 shows a message,
        /// but the count is still selected afterwards.
        /// </summary>
        protected void ddlPeriodTime_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.ddlPeriodTime.SelectedValue != "快捷选择")
            {
                this.tbxStartTime.Text = swq.Tools.SplitTime(this.ddlPeriodTime.SelectedItem.Text)[0];
                this.tbxEndTime.Text = swq.Tools.SplitTime(this.ddlPeriodTime.SelectedItem.Text)[1];

                int MinuteQty = swq.Tools.GetMinute(this.ddlPeriodTime.SelectedValue) / Convert.ToInt32(this.ClassInfo["LessonMinute"]);

                if (MinuteQty > 9)
                {
                    Message.Show("每课次课时数不得大于9，请检查时间段。", true);
                }

                swq.Web.Selected(this.ddlLessons, MinuteQty);

            }
            else
            {
                // Choosing the "快捷选择" placeholder clears both time boxes.
                this.tbxStartTime.Text = "";
                this.tbxEndTime.Text = "";
            }
        }

        /// <summary>
        /// Sets the end time to the start plus the lesson count times LessonMinute. For example,
        /// 08:00 plus 2 × 45 gives 09:30. If the date and start time do not parse, it returns
        /// without changing anything.
        /// </summary>
        protected void ddlLessons_SelectedIndexChanged(object sender, EventArgs e)
        {
            DateTime dt1;
            if (!DateTime.TryParse(this.tbxStartDate.Text + " " + this.tbxStartTime.Text, out dt1))
            {
                return;
            }
            DateTime dt2 = dt1.AddMinutes(int.Parse(this.ddlLessons.SelectedValue) * Convert.ToInt32(this.ClassInfo["LessonMinute"]));
            this.tbxEndTime.Text = dt2.ToString("HH:mm");
        }

        /// <summary>
        /// Only lesson type 0 uses the extra-lessons picker, so the control is shown for that value
        /// and hidden for every other value.
        /// </summary>
        protected void rblLessonType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (int.Parse(this.rblLessonType.SelectedValue) == 0)
            {
                this.ExtraLessons1.Visible = true;
            }
            else
            {
                this.ExtraLessons1.Visible = false;
            }
        }

    }
}
