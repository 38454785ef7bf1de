/*
 * Edits, approves or rejects one lesson slot of a one-to-one class, chosen by the ClassID and
 * LessonTimeID query values. The first load stores the class row in ViewState, which ClassInfo
 * reads on every later request. That load also checks the user's rights, fills the dropdowns and
 * copies an existing lesson into the form. CreateType in the query picks the panel: 0 shows the
 * normal save row, and any other value shows the yes/no panel, whose buttons either save the
 * lesson or delete it. Saving and deleting both may message the student, then return with
 * swq.Web.Goto.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using VELLEREN.Kernel;
using VELLEREN.UserCol;
using static VELLEREN.swq;
using VELLEREN;
using static VELLEREN.db;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Class
{
    public class SetStuTime : autoUserInfo
    {
        protected HtmlLink linkStyle;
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
        protected HtmlTableRow trPost;
        protected Button btnPost;
        protected Button Button1;
        protected HtmlGenericControl ykOK;
        protected TextBox tbxContent;
        protected Button btnYes;
        protected Button btnNo;
        protected HtmlGenericControl __mt_labBack;

        /// <summary>
        /// Row 0 of the class table saved in ViewState on the first load. It is only valid after
        /// that load has run, and it throws if the class lookup returned no rows.
        /// </summary>
        DataRow ClassInfo
        {
            get
            {
                return ((DataTable)ViewState["ClassInfo"]).Rows[0];
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Teachers get the teacher workbench rights and cannot change the lecturer. Any other
            // module falls back to the academic affairs rights.
            switch (ModuleType)
            {
                case ModuleType.Affairs:
                default:
                    this.CallPurviewGroup(PurviewGroup.教务管理权限);
                    break;
                case ModuleType.Teacher:
                    this.Title = "一对一约课管理-教师";
                    this.CallPurviewGroup(PurviewGroup.老师工作台权限);
                    ddlTeacher.Enabled = false;
                    break;
            }

            // ClassID is required: int.Parse throws when it is missing or not a number.
            VSchool(KeyName.ClassID, int.Parse(Request.QueryString["ClassID"]));

            tbxStartDate.Enabled = false;
            // The handler and SchoolID are set on every request, postbacks included, because
            // neither survives between requests and the selection event is raised during a
            // postback.
            ExtraLessons1.Selected += new ExtraLessons.LessonTimeSelectedEventHandler(ExtraLessons1_Selected);
            ExtraLessons1.SchoolID = UserInfo.SchoolID;

            // CreateType 0 keeps the plain save row and hides ykOK. Any other value, such as the 2
            // that StuTime sends for red slots, hides the save row so only the yes/no panel with
            // tbxContent remains.
            int CreateType = int.Parse(Request.QueryString["CreateType"] ?? "0");

            if (CreateType == 0)
            {
                ykOK.Visible = false;
            }
            else
            {
                trPost.Visible = false;
            }

            if (!IsPostBack)
            {
                // Kept in ViewState so that postbacks can reach ClassInfo without looking the
                // class up again.
                this.ViewState["ClassInfo"] = db.Class.GetClass(int.Parse(Request.QueryString["ClassID"]));



                labClassName.Text = ClassInfo["ClassName"] + "(" + ClassInfo["ClassID"] + ")";

                // getValues returns the selected columns in order, so index 0 is StudentID and
                // index 1 is StudentName.
                List<object> ls = pi.db.getValues("Select StudentID,StudentName from StuClass where ClassID = " + (int)ClassInfo["ClassID"]);
                labStudentName.Text = ls[1] + "(" + ls[0] + ")";

                ddlPeriodTime.DataSource = swq.Cache.Fill(swq.Cache.GetPeriodTime(), Rs.Strings.请选择);
                // Classrooms are filtered to the class's SchoolID, except when the user's SchoolID
                // is 0; then an empty filter is passed.
                ddlClassroom.DataSource = swq.Cache.Fill(swq.Cache.GetClassroom(), UserInfo.SchoolID == 0 ? "" : "SchoolID=" + ClassInfo["SchoolID"], Rs.Strings.请选择);
                ddlTeacher.DataSource = swq.Cache.FillSchoolUsers(UserInfo, "", "");
                ddlAssistant.DataSource = swq.Cache.FillSchoolUsers(UserInfo, "", " ");
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                // Binds every list at once. It must come before the swq.Web.Selected calls below,
                // which pick from the bound items.
                DataBind();

                // The make-up picker starts hidden, and only the edit branch shows it, for make-up
                // lessons. It receives this class's ID and course.
                ExtraLessons1.Visible = false;
                ExtraLessons1.SelfClassID = (int)ClassInfo["ClassID"];
                ExtraLessons1.CourseID = (int)ClassInfo["CourseID"];

                labM.Text = "【" + ClassInfo["LessonMinute"] + "分钟/课时】";

                // No LessonTimeID means a new lesson: rights are checked first, then defaults are
                // taken from the class.
                if (Request.QueryString["LessonTimeID"] == null)
                {
                    //如果是教务管理员排课
                    switch (ModuleType)
                    {
                        case ModuleType.Affairs:
                        default:
                            this.CallPurview(0, 0, null, Purviews.教务_排课专员_录入排课);
                        break;
                        case ModuleType.Teacher:
                        int HeadTeacherID = swq.Data.GetInt32(ClassInfo["HeadTeacherID"], -1); //班主任ID
                        int TeacherID = (int)ClassInfo["TeacherID"]; //授课教师ID
                        //如果不是本班老师，或班主任
                        if (HeadTeacherID != UserInfo.UserID && TeacherID != UserInfo.UserID)
                        {
                            // A teacher must be the head teacher or the lecturer of this class,
                            // and must also hold the right to schedule their own class. Each
                            // failed check shows a message in redirect mode.
                            Message.Show("非法排课。", MessageMode.Redirect);
                        }
                        if (!IsPurview(Purviews.教师_教师_给自己班级排课))
                        {
                            Message.Show("您没有给是本班排课的权限。", MessageMode.Redirect);
                        }
                        break;
                    }
                    
                    // Defaults are the first lesson type, today's date, and the class's usual
                    // classroom and lecturer.
                    rblLessonType.SelectedIndex = 0;
                    tbxStartDate.Text = cDateTime.Now.ToShortDateString();
                    swq.Web.Selected(ddlClassroom, ClassInfo["ClassroomID"]);
                    tbxStartTime.Enabled = true;
                    swq.Web.Selected(ddlTeacher, ClassInfo["TeacherID"]);
                }
                else
                {
                    // Existing lesson: its row fills the form. A teacher passes if they are the
                    // head teacher, the class lecturer or this lesson's own lecturer.
                    DataTable tb = db.LessonTime.GetLessonTime(swq.Tools.GetInt(Request.QueryString["LessonTimeID"]));
                    if (ModuleType == ModuleType.Teacher)
                    {
                        int HeadTeacherID = swq.Data.GetInt32(ClassInfo["HeadTeacherID"], -1); //班主任ID
                        int TeacherID = (int)ClassInfo["TeacherID"]; //授课教师ID
                        //如果不是本班老师、班主任，或本节课的老师
                        if (HeadTeacherID != UserInfo.UserID && TeacherID != UserInfo.UserID && (int)tb.Rows[0]["TeacherID"] != UserInfo.UserID)
                        {
                            Message.Show("非法排课。", MessageMode.Redirect);
                        }
                    }
                    tbxSubject.Text = tb.Rows[0]["Subject"].ToString();
                    tbxStartDate.Text = ((DateTime)tb.Rows[0]["StartDate"]).ToShortDateString();
                    tbxStartTime.Text = ((DateTime)tb.Rows[0]["StartDate"]).ToString("HH:mm");
                    tbxEndTime.Text = ((DateTime)tb.Rows[0]["EndDate"]).ToString("HH:mm");
                    // Lessons is a decimal shown with at most two decimals, e.g. 1.50 becomes 1.5
                    // and 2.00 becomes 2.
                    tbxLessons.Text = ((decimal)tb.Rows[0]["Lessons"]).ToString("0.##");
                    swq.Web.Selected(rblLessonType, tb.Rows[0]["LessonType"]);
                    swq.Web.Selected(ddlClassroom, tb.Rows[0]["ClassroomID"], HistoryKeys.ClassroomID);
                    swq.Web.Selected(ddlTeacher, tb.Rows[0]["TeacherID"], HistoryKeys.UserID);
                    swq.Web.Selected(ddlAssistant, tb.Rows[0]["AssistantID"], HistoryKeys.UserID);
                    tbxRemark.Text = tb.Rows[0]["Remark"].ToString();
                    swq.Web.Selected(ddlUser, tb.Rows[0]["UserID"],HistoryKeys.UserID);
                    int LeStateID = (int)tb.Rows[0]["LeStateID"];

                    // The picker receives the lesson's start as text. For a make-up lesson it also
                    // gets the place and the linked lesson of another class before switching to
                    // edit mode.
                    ExtraLessons1.NowDate = tb.Rows[0]["StartDate"].ToString();


                    if ((int)tb.Rows[0]["LessonType"] == 0)//补课
                    {
                        ExtraLessons1.Visible = true;
                        ExtraLessons1.Place = swq.Tools.GetInt(tb.Rows[0]["Place"]);
                        ExtraLessons1.ToLessonTimeID = swq.Tools.GetInt(tb.Rows[0]["ToLessonTimeID"]);

                        ExtraLessons1.SetEditMode();
                    }
                }

                
            }
        }

        /// <summary>
        /// Raised by the make-up picker. When a lesson is chosen (ID above 0), its subject, date,
        /// times, lesson count, lecturer, assistant and classroom are copied into this form. An ID
        /// of 0 or below leaves the form unchanged.
        /// </summary>
        private void ExtraLessons1_Selected(object sender, ExtraLessons.LessonTimeSelectedEventArgs e)
        {
            if (e.SelectedLessonTimeID > 0)
            {
                DataTable tb = db.LessonTime.GetLessonTime(e.SelectedLessonTimeID);
                DateTime startDate = (DateTime)tb.Rows[0]["StartDate"];
                DateTime endDate = (DateTime)tb.Rows[0]["EndDate"];

                tbxSubject.Text = tb.Rows[0]["Subject"].ToString();
                tbxStartDate.Text = startDate.ToString("d");
                tbxStartTime.Text = startDate.ToString("HH:mm");
                tbxEndTime.Text = endDate.ToString("HH:mm");
                tbxLessons.Text = ((decimal)tb.Rows[0]["Lessons"]).ToString("0.##");

                swq.Web.Selected(ddlTeacher, tb.Rows[0]["TeacherID"]);
                swq.Web.Selected(ddlAssistant, tb.Rows[0]["AssistantID"]);
                swq.Web.Selected(ddlClassroom, tb.Rows[0]["ClassroomID"]);
            }
        }

        /// <summary>
        /// True only when the user is the head teacher and the head teacher is not also the
        /// lecturer. For example, head 5, lecturer 7, user 5 gives true, while head 5, lecturer 5,
        /// user 5 gives false. A null head teacher is read as -1.
        /// </summary>
        bool IsHeadTeacher()
        {
            int HeadTeacherID = swq.Data.GetInt32(ClassInfo["HeadTeacherID"], -1); //班主任ID
            int TeacherID = (int)ClassInfo["TeacherID"]; //授课教师ID
            //如果班主任ID==授课教师ID

            if (HeadTeacherID == TeacherID)
            {
                return false;
            }
            else if (HeadTeacherID == UserInfo.UserID)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Fills the start and end time from the first and second parts of the chosen period's
        /// text, then derives the lesson count. That count is the number swq.Tools.GetMinute
        /// returns for the selected value divided by the class's LessonMinute, e.g. 90 over 45
        /// gives 2. A count above 30 only raises a warning here and is still written, and Post
        /// rejects it. Choosing the placeholder clears both times but keeps the count.
        /// </summary>
        protected void ddlPeriodTime_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ddlPeriodTime.SelectedValue != Rs.Strings.请选择)
            {
                tbxStartTime.Text = swq.Tools.SplitTime(ddlPeriodTime.SelectedItem.Text)[0];
                tbxEndTime.Text = swq.Tools.SplitTime(ddlPeriodTime.SelectedItem.Text)[1];
                decimal SumLesson = ((decimal)swq.Tools.GetMinute(ddlPeriodTime.SelectedValue)) / Convert.ToDecimal(ClassInfo["LessonMinute"]);
                if (SumLesson > 30)
                {
                    Message.Show("每课次课时数不得大于30，请检查时间段。");
                }

                tbxLessons.Text = SumLesson.ToString("0.##");
            }
            else
            {
                tbxStartTime.Text = "";
                tbxEndTime.Text = "";
            }
        }

        protected void rblLessonType_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Recomputes the end time as start plus lessons × LessonMinute, truncated to whole
        /// minutes. For example, 1.5 lessons at 45 minutes gives 67.5, cut to 67, so a 09:00 start
        /// ends at 10:07. A start that cannot be parsed leaves the end unchanged. Only the time of
        /// day is written, so a span past midnight shows an earlier end than start.
        /// </summary>
        protected void tbxLessons_TextChanged(object sender, EventArgs e)
        {
            DateTime start;
            if (!DateTime.TryParse(tbxStartDate.Text + " " + tbxStartTime.Text, out start))
            {
                return;
            }
     
            DateTime end = start.AddMinutes((double)(int)(swq.Tools.GetDecimal(tbxLessons.Text) * Convert.ToInt32(ClassInfo["LessonMinute"])));
     
            tbxEndTime.Text = end.ToString("HH:mm");
        }
        #region 事件


        /// <summary>
        /// Reject or cancel: deletes the lesson and, if it has not started yet, tells the student.
        /// Missing query values become 0.
        /// </summary>
        protected void btnNo_Click(object sender, EventArgs e)
        {
            int ClassID = int.Parse(Request.QueryString["ClassID"] ?? "0");
            int LessonTimeID = int.Parse(Request.QueryString["LessonTimeID"] ?? "0");
            int StudentID = int.Parse(Request.QueryString["StudentID"] ?? "0");

            // The row is read before the delete because its date and class name are still needed
            // for the message afterwards.
            DataTable table= db.LessonTime.GetLessonTime(LessonTimeID);
            LesssonTimeManager.DeleteLessonTimeTran_CreateType(ClassID, LessonTimeID);
            
            //日志
            swq.Web.InsertSysLog(string.Format("老师：{0}，删除了预约课程，班级：{1}，排课号：{2}。", UserInfo.TrueName, ClassID, LessonTimeID), UserEvent.Delete);
            
            //发消息
            DataRow row = table.Rows[0];

            int CreateType = int.Parse(Request.QueryString["CreateType"] ?? "0");

            // CreateType 2 is a booking being refused, with the optional tbxContent text appended
            // as the reason. Any other type is reported to the student as a cancellation.
            if (CreateType == 2)
            {
                if ((DateTime)row["StartDate"] > cDateTime.Now)
                {
                    string Remark = tbxContent.Text.Trim();
                    if (Remark.Length > 0)
                    {
                        Remark = "原因：" + Remark + "。";
                    }

                    // Only arguments {1}, the date as month and day, and {2}, the class name,
                    // appear in the text.
                    string sMsg = string.Format("您预约的{1}{2}课程，管理员未同意。 ",
                                    "", ((DateTime)row["StartDate"]).ToString("M月d日"), row["ClassName"], tbxStartTime.Text + "-" + tbxEndTime.Text,
                                     ddlClassroom.SelectedItem.Text, ddlTeacher.SelectedItem.Text
                                     ) + Remark;
                    swq.SystemMsg.WeiXin.Send_MsgToStudent("约课未同意通知", "{姓名}同学-约课未同意。", sMsg, StudentID, 0, 0);
                }
            }
            else
            {
                if ((DateTime)row["StartDate"] > cDateTime.Now)
                {
                    string sMsg = string.Format("您预约的{1}{2}课程，被管理员取消。 ",
                                    "", ((DateTime)row["StartDate"]).ToString("M月d日"), row["ClassName"]);
                    swq.SystemMsg.WeiXin.Send_MsgToStudent("约课取消通知", "{姓名}同学-约课已取消。", sMsg, StudentID, 0, 0);
                }
            }
            

            // Returns to the calling page, as Post does after saving.
            swq.Web.Goto();
        }

        protected void btnYes_Click(object sender, EventArgs e)
        {
            Post();
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
            Post();
        }

        /// <summary>
        /// Shared by both save buttons. It collects every validation message first so the user sees
        /// them all together, and it updates only when m.CallValidate() returns true.
        /// </summary>
        void Post()
        {
            string startDate = null;
            string endDate = null;

            Message m = new Message();

            //必填内容，上课类型，上课时间，课时数，更改授课老师
            if (rblLessonType.SelectedItem == null)
            {
                m.Add(Rs.Messages.请选择上课类型);
            }
            else
            {
                // A make-up lesson at Place 1 must be tied to a lesson of another class chosen in
                // the picker.
                if (rblLessonType.SelectedValue == "0")//如果课程类型为补课，检验提示信息
                {
                    if (ExtraLessons1.Place == 1)//如果补课地点校区,检查校区课次是否选择
                    {
                        if (ExtraLessons1.SelectedLessonTimeID <= 0)
                        {
                            m.Add("请选择其他班级课次。");
                        }
                    }
                }
            }

            if (tbxStartTime.Text.Trim() == "")
            {
                m.Add(Rs.Messages.请录入上课时间);
            }

            // Lessons must be above 0 and at most 30, the same limit the period dropdown warns
            // about.
            if (swq.Tools.GetDecimal(tbxLessons.Text) <= 0)
            {
                m.Add("课时不能小于或等于零。");
            }
            if (swq.Tools.GetDecimal(tbxLessons.Text) > 30)
            {
                m.Add("课时过大，范围0~30不包含0。");
            }
            // A value of "0" counts as no selection in the lecturer and clerk lists.
            if (ddlTeacher.SelectedValue == "0")
            {
                m.Add(Rs.Messages.请选择讲师);
            }

           
            if (ddlUser.SelectedValue == "0")
            {
                m.Add(Rs.Messages.请选择录入员);
            }
           
            // Both strings use the start date, so the start and end always fall on the same day.
            startDate = tbxStartDate.Text + " " + tbxStartTime.Text;
            endDate = tbxStartDate.Text + " " + tbxEndTime.Text;

            if (m.CallValidate())
            {
                if (Request.QueryString["LessonTimeID"] == null)
                {
                }
                else
                {
                    // Place is stored only for make-up lessons, and the linked lesson only for
                    // make-up lessons at Place 1. In every other case DBNull is written instead.
                    LesssonTimeManager.UpdateLessonTimeTran(swq.Tools.GetInt(Request.QueryString["ClassID"]), tbxSubject.Text.Trim(), startDate, endDate
                                  , Convert.ToDecimal(tbxLessons.Text), int.Parse(rblLessonType.SelectedValue)
                                  , int.Parse(ddlTeacher.SelectedValue), ddlTeacher.SelectedItem.Text.Trim()
                                  , int.Parse(ddlAssistant.SelectedValue), ddlAssistant.SelectedItem.Text.Trim()
                                  , int.Parse(ddlClassroom.SelectedValue), tbxRemark.Text.Trim()
                                  ,int.Parse(rblLessonType.SelectedValue)== 0?ExtraLessons1.Place:(object)DBNull.Value
                                  ,(int.Parse(rblLessonType.SelectedValue)==0 && ExtraLessons1.Place==1)?ExtraLessons1.SelectedLessonTimeID:(object)DBNull.Value
                                  ,int.Parse(ddlUser.SelectedValue)
                                  , int.Parse(Request.QueryString["LessonTimeID"])
                        );
                    //计算课次进度
                    ProgressManager.Recount_LessonTimeProgress(int.Parse(Request.QueryString["LessonTimeID"]));

                    //发消息
                    int CreateType = int.Parse(Request.QueryString["CreateType"] ?? "0");

                    // Approving a booking (CreateType 2) resets its CreateType state to 0 and
                    // rereads the saved row. If the lesson is still ahead, the student is sent the
                    // approved time, classroom and lecturer, plus any note from tbxContent.
                    if (CreateType == 2)
                    {
                        int ClassID = int.Parse(Request.QueryString["ClassID"] ?? "0");
                        int LessonTimeID = int.Parse(Request.QueryString["LessonTimeID"] ?? "0");
                        int StudentID = int.Parse(Request.QueryString["StudentID"] ?? "0");
                        
                        db.LessonTime.SetCreateTypeState(LessonTimeID, 0);

                        DataTable table = db.LessonTime.GetLessonTime(LessonTimeID);
                        DataRow row = table.Rows[0];

                        if ((DateTime)row["StartDate"] > cDateTime.Now)
                        {
                            string Remark = tbxContent.Text.Trim();
                            if (Remark.Length > 0)
                            {
                                Remark = "留言：" + Remark;
                            }

                            string sMsg = string.Format("您预约的{1}{2}课程，上课时间：{3}，教室：{4}，讲师：{5}，管理员已同意，请准时上课！ ",
                                            "", ((DateTime)row["StartDate"]).ToString("M月d日"), row["ClassName"], tbxStartTime.Text + "-" + tbxEndTime.Text,
                                             ddlClassroom.SelectedItem.Text, ddlTeacher.SelectedItem.Text
                                             ) + Remark;

                            swq.SystemMsg.WeiXin.Send_MsgToStudent("约课同意通知", "{姓名}同学-约课已同意。", sMsg, StudentID, 0, 0);
                        }
                    }

                    swq.Web.Goto();
                }

            }
        }

        #endregion

    }
}
