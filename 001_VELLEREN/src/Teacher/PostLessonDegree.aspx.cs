/*
 * Creates or edits one scheduled lesson for the class given by the ClassID query value, and a
 * LessonDegreeID query value switches the page from create mode to edit mode. On first load the
 * class row is kept in view state and read back through ClassInfo. The lists are then filled and
 * bound, and either defaults are applied after an ownership and purview check, or the existing
 * lesson is loaded after an edit-purview check. The ExtraLessons picker appears only for
 * LessonType.常规课, and its Selected event copies another lesson's times, staff and room into the
 * form. btnPost_Click validates the form, refuses any change that would push the class's arranged
 * lessons past its total, and then inserts or updates in one call.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using VELLEREN.UserCol;
using static VELLEREN.swq;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Teacher
{
    public class PostLessonDegree : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm Form1;
        protected TextBox tbxSubject;
        protected TextBox tbxStartDate;
        protected TextBox tbxStartTime;
        protected TextBox tbxEndTime;
        protected DropDownList ddlPeriodTime;
        protected DropDownList ddlLessons;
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

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs before anything else on every request, including postbacks from the picker and
            // the list controls.
            CallPurviewGroup(PurviewGroup.老师工作台权限);

            JScript.wpCalendar();
            // Opens the calendar popup whenever the start-date box gets focus; JScript.wpCalendar
            // runs on every load, postbacks included.
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

            // Handlers attached in code are not kept between requests, so this subscription and
            // SchoolID are set on every load, or the Selected event would be lost on postback.
            ExtraLessons1.Selected += new ExtraLessons.LessonTimeSelectedEventHandler(this.ExtraLessons1_Selected);
            ExtraLessons1.SchoolID = UserInfo.SchoolID;

            if (!IsPostBack)
            {
                // ClassID must parse as an integer. The stored DataTable serves ClassInfo on later
                // postbacks, so LessonMinute and the class IDs are read without another query.
                ViewState["ClassInfo"] = VELLEREN.db.Class.GetClass(int.Parse(Request.QueryString["ClassID"]));

                ddlPeriodTime.DataSource = swq.Cache.Fill(swq.Cache.GetPeriodTime(), Rs.Strings.请选择);
                // The classroom list is filtered to the class's own school.
                ddlClassroom.DataSource = swq.Cache.Fill(swq.Cache.GetClassroom(), "SchoolID=" + ClassInfo["SchoolID"], Rs.Strings.请选择);
                ddlTeacher.DataSource = swq.Cache.FillSchoolUsers(this.UserInfo, "", "");
                ddlAssistant.DataSource = swq.Cache.FillSchoolUsers(this.UserInfo, "", " ");
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);

                // Binds every control on the page to the sources set above; it must come before
                // the Selected calls below, which pick items that exist only after binding.
                this.DataBind();

                // The picker starts hidden. It becomes visible only when an existing 常规课 lesson is
                // loaded below or when rblLessonType changes to 常规课.
                this.ExtraLessons1.Visible = false;

                // Gives the picker the current class and course, which it needs to offer other
                // lessons.
                this.ExtraLessons1.SelfClassID = (int)ClassInfo["ClassID"];
                this.ExtraLessons1.CourseID = (int)ClassInfo["CourseID"];


                // With no LessonDegreeID the page is in create mode and starts from defaults.
                if (Request.QueryString["LessonDegreeID"] == null)
                {
                    rblLessonType.SelectedIndex = 0;
                    this.tbxStartDate.Text = cDateTime.Now.ToShortDateString();
                    swq.Web.Selected(ddlClassroom, ClassInfo["ClassroomID"]);
                    this.tbxStartTime.Enabled = true; ;
                    //教师默认本班主讲。
                    swq.Web.Selected(ddlTeacher, ((DataTable)this.ViewState["ClassInfo"]).Rows[0]["TeacherID"].ToString());

                    //检查排课的合法性
                    int head = swq.Data.GetInt32(ClassInfo["HeadTeacherID"], -1);
                    // Only the class's head teacher or teacher may schedule; anyone else gets the
                    // message in redirect mode, and the purview check follows as a second,
                    // separate condition.
                    int teacher = (int)ClassInfo["TeacherID"];
                    if (head != this.UserInfo.UserID && teacher != this.UserInfo.UserID)
                    {
                        Message.Show("非法排课。", MessageMode.Redirect);
                    }

                    if (!this.IsPurview(Purviews.教师_教师_给自己排课))
                    {
                        Message.Show("您没有给是本班排课的权限。", MessageMode.Redirect);
                    }
                }
                else
                {
                    // Edit mode loads the stored lesson; Rows[0] assumes the LessonDegreeID
                    // exists.
                    DataTable dt = VELLEREN.db.LessonDegree.GetLessonDegree(swq.Tools.GetInt(Request.QueryString["LessonDegreeID"]));
                    tbxSubject.Text = dt.Rows[0]["Subject"].ToString();
                    tbxStartDate.Text = ((DateTime)dt.Rows[0]["StartDate"]).ToShortDateString();
                    // Only the HH:mm parts of StartDate and EndDate are kept. A 14:30 start fills
                    // tbxStartTime with 14:30, and btnPost later recombines both times with the
                    // single tbxStartDate, so the end date always follows the start date.
                    tbxStartTime.Text = ((DateTime)dt.Rows[0]["StartDate"]).ToString("HH:mm");
                    tbxEndTime.Text = ((DateTime)dt.Rows[0]["EndDate"]).ToString("HH:mm");

                    swq.Web.Selected(this.ddlLessons, dt.Rows[0]["Lessons"]);
                    swq.Web.Selected(rblLessonType, dt.Rows[0]["LessonType"]);
                    swq.Web.Selected(ddlClassroom, dt.Rows[0]["ClassroomID"], HistoryKeys.ClassroomID);
                    swq.Web.Selected(ddlTeacher, dt.Rows[0]["TeacherID"], HistoryKeys.UserID);
                    swq.Web.Selected(ddlAssistant, dt.Rows[0]["AssistantID"], HistoryKeys.UserID);

                    tbxRemark.Text = dt.Rows[0]["Remark"].ToString();
                    swq.Web.Selected(ddlUser, dt.Rows[0]["UserID"], HistoryKeys.UserID);

                    int UserID = (int)dt.Rows[0]["UserID"];
                    int LeStateID = (int)dt.Rows[0]["LeStateID"];

                    // The original lesson count is kept so that the over-scheduling check on
                    // update counts only the difference.
                    ViewState["oldLessons"] = Convert.ToInt32(dt.Rows[0]["Lessons"]);

                    // A head teacher who is not also the teacher is checked as themselves instead
                    // of as the lesson's recorded UserID, so they pass the owner part of
                    // CallPurview.
                    if (IsHeadTeacher())
                    {
                        UserID = UserInfo.UserID;
                    }
                    // LeStateID 0 and every other state require different edit purviews.
                    if (LeStateID == 0)
                    {
                        CallPurview(UserID, 0, null, Purviews.教师_教师_编辑自己未上课排课);
                    }
                    else
                    {
                        CallPurview(UserID, 0, null, Purviews.教师_教师_编辑自己已上课排课);
                    }

                    ExtraLessons1.NowDate = dt.Rows[0]["StartDate"].ToString();
                    // For a type-0 lesson the picker is restored with its stored Place and
                    // ToLessonDegreeID and switched to edit mode, so the linked lesson stays
                    // selected.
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

        private void ExtraLessons1_Selected(object sender, ExtraLessons.LessonTimeSelectedEventArgs e)
        {
            // IDs of zero or less are ignored, which leaves the form unchanged.
            if (e.SelectedLessonTimeID > 0)
            {
                DataTable dt = VELLEREN.db.LessonDegree.GetLessonDegree(e.SelectedLessonTimeID);
                DateTime sDate = (DateTime)dt.Rows[0]["StartDate"];
                DateTime eDate = (DateTime)dt.Rows[0]["EndDate"];

                tbxSubject.Text = dt.Rows[0]["Subject"].ToString();
                // The "d" format gives the short date, the same form ToShortDateString produces
                // for the start date above.
                tbxStartDate.Text = sDate.ToString("d");
                tbxStartTime.Text = sDate.ToString("HH:mm");
                tbxEndTime.Text = eDate.ToString("HH:mm");
                swq.Web.Selected(ddlLessons, dt.Rows[0]["Lessons"]);
                swq.Web.Selected(ddlTeacher, dt.Rows[0]["TeacherID"]);
                swq.Web.Selected(ddlAssistant, dt.Rows[0]["AssistantID"]);
                swq.Web.Selected(ddlClassroom, dt.Rows[0]["ClassroomID"]);
            }
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
            string sDate = null;
            string eDate = null;

            Message Msgbox = new Message();
            // A missing type adds a message. For 常规课 with Place 1, another class's lesson must
            // also be chosen, which means LessonDegreeID must be greater than zero.
            if (rblLessonType.SelectedItem == null)
            {
                Msgbox.Add(Rs.Messages.请选择上课类型);
            }
            else
            {
                if (rblLessonType.SelectedValue == ((int)LessonType.常规课).ToString())
                {
                    //上课地点
                    if (this.ExtraLessons1.Place == 1)
                    {
                        if (this.ExtraLessons1.LessonDegreeID <= 0)
                        {
                            Msgbox.Add("请选择其他班级课次。");
                        }
                    }
                }
            }

            if (this.tbxStartTime.Text.Trim() == "")
            {
                Msgbox.Add(Rs.Messages.请录入上课时间);
            }

            // A lesson count that GetInt reads as zero, whether empty or unparseable, is rejected.
            if (swq.Tools.GetInt(ddlLessons.SelectedValue) == 0)
                Msgbox.Add(Rs.Messages.课时不能为零);


            // A value of "0" in these lists is treated as nothing selected.
            if (ddlTeacher.SelectedValue == "0")
                Msgbox.Add(Rs.Messages.请选择讲师);
            if (ddlUser.SelectedValue == "0")
                Msgbox.Add(Rs.Messages.请选择录入员);

            // Both strings use the start date; they are built before validation but are used only
            // when CallValidate passes.
            sDate = this.tbxStartDate.Text + " " + this.tbxStartTime.Text;
            eDate = this.tbxStartDate.Text + " " + this.tbxEndTime.Text;


            if (Msgbox.CallValidate())
            {
                if (Request.QueryString["LessonDegreeID"] == null)
                {
                    this.VerifyPost(); //避免重复刷新表单内容
                    // The class is re-read from the database rather than taken from view state, so
                    // ArrangeLessons reflects lessons scheduled since the page was opened.
                    DataTable dt = VELLEREN.db.Class.GetClass(swq.Tools.GetInt(Request.QueryString["ClassID"]));
                    DataRow dr;

                    //检查是否符合超课时
                    dr = dt.Rows[0];

                    int ArrangeLessons = Convert.ToInt32(dr["ArrangeLessons"]);
                    int Lessons = Convert.ToInt32(dr["Lessons"]);
                    int willLessons = Convert.ToInt32(this.ddlLessons.SelectedValue);

                    // With Lessons 40 and ArrangeLessons 36, choosing 6 gives 40 - 42 = -2 and is
                    // refused, while choosing 4 gives exactly 0 and is allowed.
                    if ((Lessons - (ArrangeLessons + willLessons)) < 0)
                    {
                        Message.Show("不得超课时排课。", MessageMode.Script);
                        return;
                    }


                    // Place is sent only for 常规课, and the linked lesson ID only when Place is also
                    // LessonPlace.其中课堂; in every other case DBNull is stored.
                    bool flag = VELLEREN.db.LessonDegree.InsertLessonDegreeTran(
                        swq.Tools.GetInt(Request.QueryString["ClassID"]),
                        tbxSubject.Text.Trim(),
                        sDate,
                        eDate,
                        Convert.ToInt32(ddlLessons.SelectedValue),
                        int.Parse(rblLessonType.SelectedValue),
                        int.Parse(ddlTeacher.SelectedValue),
                        int.Parse(ddlAssistant.SelectedValue),
                        ddlAssistant.SelectedItem.Text.Trim(),
                        int.Parse(ddlClassroom.SelectedValue),
                        tbxRemark.Text,
                        int.Parse(rblLessonType.SelectedValue) == (int)LessonType.常规课 ? (object)ExtraLessons1.Place : Convert.DBNull,
                        int.Parse(rblLessonType.SelectedValue) == (int)LessonType.常规课 && ExtraLessons1.Place == (int)LessonPlace.其中课堂 ? (object)ExtraLessons1.LessonDegreeID : Convert.DBNull,
                        int.Parse(ddlUser.SelectedValue)
                        );
                    // Navigation happens only on success; a false result leaves the user on the
                    // page with no message.
                    if (flag)
                    {
                        swq.Web.Goto();
                    }
                }
                else
                {

                    #region 重写-检查是否符合超课时
                    DataTable dt = VELLEREN.db.Class.GetClass(swq.Tools.GetInt(Request.QueryString["ClassID"]));
                    DataRow dr;
                    dr = dt.Rows[0];


                    int ArrangeLessons = Convert.ToInt32(dr["ArrangeLessons"]);
                    int Lessons = Convert.ToInt32(dr["Lessons"]);
                    int oldLessons = (int)ViewState["oldLessons"];
                    int willLessons = Convert.ToInt32(this.ddlLessons.SelectedValue);

                    // ArrangeLessons already includes the old count, so only the change is added.
                    // With Lessons 40, ArrangeLessons 38 and an old count of 4, a new count of 6
                    // gives 40 - 40 = 0 and passes, while 7 gives -1 and is refused.
                    if ((Lessons - ((willLessons - oldLessons) + ArrangeLessons)) < 0)
                    {
                        Message.Show("不得超课时排课。", MessageMode.Script);
                        return;
                    }
                    #endregion

                    bool flag = VELLEREN.db.LessonDegree.UpdateLessonDegreeTran(
                        swq.Tools.GetInt(Request.QueryString["ClassID"]),
                        tbxSubject.Text.Trim(),
                        sDate,
                        eDate,
                        Convert.ToInt32(ddlLessons.SelectedValue),
                        int.Parse(rblLessonType.SelectedValue),
                        int.Parse(ddlTeacher.SelectedValue),
                        int.Parse(ddlAssistant.SelectedValue),
                        ddlAssistant.SelectedItem.Text.Trim(),
                        int.Parse(ddlClassroom.SelectedValue),
                        tbxRemark.Text.Trim(),
                        int.Parse(rblLessonType.SelectedValue) == (int)LessonType.常规课 ? (object)ExtraLessons1.Place : Convert.DBNull,
                        int.Parse(rblLessonType.SelectedValue) == (int)LessonType.常规课 && ExtraLessons1.Place == (int)LessonPlace.其中课堂 ? (object)ExtraLessons1.LessonDegreeID : Convert.DBNull,
                        int.Parse(ddlUser.SelectedValue),
                        int.Parse(Request.QueryString["LessonDegreeID"])
                        );


                    if (flag)
                    {
                        // The log text names the lesson ID and the class name, with the class ID
                        // in parentheses, taken from the query string.
                        string ClassName = db.GetValue("Class", "ClassName", "ClassID", int.Parse(Request.QueryString["ClassID"])).ToString();
                        string str = string.Format("<员工>于<日期>编辑了{0}号课次，隶属于班级{1}。",
                            Request.QueryString["LessonDegreeID"],
                            ClassName + "(" + Request.QueryString["ClassID"] + ")");
                        swq.Web.InsertSysLog(str, true, UserEvent.Update);
                        swq.Web.Goto();
                    }
                }
            }
        }

        protected void ddlPeriodTime_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ddlPeriodTime.SelectedValue != Rs.Strings.请选择)
            {
                // SplitTime turns the period's display text into start and end times, which are
                // index 0 and index 1.
                this.tbxStartTime.Text = swq.Tools.SplitTime(ddlPeriodTime.SelectedItem.Text)[0];
                this.tbxEndTime.Text = swq.Tools.SplitTime(ddlPeriodTime.SelectedItem.Text)[1];

                // The number of lessons is the period's minutes divided by LessonMinute using
                // integer division, so 100 minutes at 45 per lesson gives 2. Above 9 a message is
                // shown, but the value is still selected.
                int lessons = swq.Tools.GetMinute(ddlPeriodTime.SelectedValue) / Convert.ToInt32(ClassInfo["LessonMinute"]);
                if (lessons > 9)
                {
                    Message.Show("每课次课时数不得大于9，请检查时间段。");
                }
                swq.Web.Selected(this.ddlLessons, lessons);
            }
            else
            {
                // Choosing the placeholder clears both times and leaves ddlLessons as it was.
                this.tbxStartTime.Text = "";
                this.tbxEndTime.Text = "";
            }
        }
        protected void ddlLessons_SelectedIndexChanged(object sender, EventArgs e)
        {
            DateTime start;
            if (!DateTime.TryParse(tbxStartDate.Text + " " + tbxStartTime.Text, out start))
            {
                return;
            }
            // The end time is the start plus lessons times LessonMinute, so 14:00 with 2 lessons
            // of 45 minutes gives 15:30. An unparseable start returns early and leaves the end
            // time unchanged.
            DateTime end = start.AddMinutes(int.Parse(ddlLessons.SelectedValue) * Convert.ToInt32(ClassInfo["LessonMinute"]));
            tbxEndTime.Text = end.ToString("HH:mm");
        }

        private DataRow ClassInfo
        {
            get
            {
                // This depends on the view state set during the first load; before that it would
                // throw.
                return ((DataTable)ViewState["ClassInfo"]).Rows[0];
            }
        }

        private bool IsHeadTeacher()
        {
            int head = swq.Data.GetInt32(ClassInfo["HeadTeacherID"], -1);
            int teacher = (int)ClassInfo["TeacherID"];
            // When the same person is both head teacher and teacher, the result is false, so the
            // edit check uses the lesson's own UserID.
            if (head == teacher)
                return false;
            if (head == UserInfo.UserID)
            {
                return true;
            }
            return false;
        }
        protected void rblLessonType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Shows the picker only for type 常规课; any other value hides it.
            if (int.Parse(rblLessonType.SelectedValue) == (int)LessonType.常规课)
            {
                this.ExtraLessons1.Visible = true;
            }
            else
            {
                this.ExtraLessons1.Visible = false;
            }
        }
    }

    /// <summary>
    /// 排课的上课类型（LessonTime.LessonType）：0 时要选所补的课
    /// </summary>
    public enum LessonType
    {
        常规课 = 0
    }

    /// <summary>
    /// 补课的上课地点（ExtraLessons.Place）：1 为在其他班级的课堂中
    /// </summary>
    public enum LessonPlace
    {
        其中课堂 = 1
    }
}
