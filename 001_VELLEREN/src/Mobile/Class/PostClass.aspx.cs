/*
 * Code-behind for a mobile page that both opens a new class and edits an existing one; the mode
 * depends on whether the ClassID query string is present. On first load, Page_Load checks
 * purviews, binds the classroom, school, teacher and user lists, and applies the class
 * custom-field settings. In edit mode it also copies the stored class row into the form and locks
 * the fields that are not to change. During postbacks the dropdown handlers keep dependent fields
 * in step: course type filters courses, school filters classrooms, and a course or class type
 * change runs AutoName to fill lesson data and a generated name. btnSubmit_Click gathers every
 * validation failure into one Message, then inserts or updates the class with its sign-in
 * settings, records the time rule in the dictionary and redirects.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.DataVisualization.Charting;
using VELLEREN;
using VELLEREN.Mobile.User_Col;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Mobile.Class
{
    /// <summary>
    /// UserInfo, CallPurviewGroup and CallPurview are used here without being declared in this
    /// class, so they are reached through the VELLEREN.m.autoUserInfo base.
    /// </summary>
    public class PostClass : VELLEREN.m.autoUserInfo
    {
        protected HtmlLink mobileCss;
        protected HtmlForm form1;
        protected col_Header col_Header1;
        protected ScriptManager ScriptManager1;
        protected col_ClassControlPanel col_ClassControlPanel1;
        protected VELLEREN.UserCol.Ann Ann1;
        protected System.Web.UI.WebControls.TextBox tbxClassID;
        protected System.Web.UI.WebControls.CheckBox cbxAutoID;
        protected System.Web.UI.WebControls.DropDownList ddlCourseType;
        protected System.Web.UI.WebControls.Label labCourseTypeName;
        protected System.Web.UI.WebControls.DropDownList ddlCourse;
        protected System.Web.UI.WebControls.Label labCourseName;
        protected VELLEREN.UserCol.SimpleCode SimpleCode2;
        protected System.Web.UI.WebControls.TextBox tbxClassName;
        protected System.Web.UI.WebControls.Label labPayment;
        protected System.Web.UI.WebControls.DropDownList ddlClassType;
        protected System.Web.UI.WebControls.DropDownList ddlTeacher;
        protected VELLEREN.UserCol.SimpleCode SimpleCode1;
        protected System.Web.UI.HtmlControls.HtmlTableRow trHeadTeacher;
        protected System.Web.UI.WebControls.DropDownList ddlHeadTeacher;
        protected VELLEREN.UserCol.SimpleCode SimpleCode3;
        protected System.Web.UI.WebControls.TextBox tbxStartDate;
        protected System.Web.UI.WebControls.TextBox tbxEndDate;
        protected System.Web.UI.WebControls.TextBox tbxTimeRule;
        protected System.Web.UI.WebControls.DropDownList ddlSchool;
        protected System.Web.UI.WebControls.TextBox tbxPlanCount;
        protected System.Web.UI.WebControls.DropDownList ddlClassroom;
        protected System.Web.UI.WebControls.Label labSeatimgMsg;
        protected System.Web.UI.WebControls.TextBox tbxLessons;
        protected System.Web.UI.WebControls.TextBox tbxLessonMinute;
        protected System.Web.UI.WebControls.TextBox tbxLessonFee;
        protected System.Web.UI.WebControls.TextBox tbxTALessonFee;
        protected System.Web.UI.WebControls.CheckBox cbxOpenDisplay;
        /// <summary>
        /// The last row of this table is hidden in both create and edit mode on first load.
        /// </summary>
        protected HtmlTable tbSet;
        protected System.Web.UI.WebControls.DropDownList ddlAutoAbsent;
        protected System.Web.UI.WebControls.DropDownList ddlAbsentDepleteLesson;
        protected System.Web.UI.WebControls.DropDownList ddlLeaveDepleteLesson;
        protected System.Web.UI.WebControls.TextBox tbxUpStart;
        protected System.Web.UI.WebControls.TextBox tbxUpEndAndDownStart;
        protected System.Web.UI.WebControls.TextBox tbxDownEnd;
        protected System.Web.UI.WebControls.DropDownList ddlAutoAttendLD;
        protected System.Web.UI.WebControls.DropDownList ddlAutoAttendLessons;
        /// <summary>
        /// c1 to c5 are the table rows for the five class custom fields; Page_Load sets their
        /// visibility from the "Class" custom-field settings.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlTableRow c1;
        protected System.Web.UI.WebControls.Label labCustom1;
        protected System.Web.UI.WebControls.TextBox tbxCustom1;
        protected System.Web.UI.HtmlControls.HtmlTableRow c2;
        protected System.Web.UI.WebControls.Label labCustom2;
        protected System.Web.UI.WebControls.TextBox tbxCustom2;
        protected System.Web.UI.HtmlControls.HtmlTableRow c3;
        protected System.Web.UI.WebControls.Label labCustom3;
        protected System.Web.UI.WebControls.TextBox tbxCustom3;
        protected System.Web.UI.HtmlControls.HtmlTableRow c4;
        protected System.Web.UI.WebControls.Label labCustom4;
        protected System.Web.UI.WebControls.TextBox tbxCustom4;
        protected System.Web.UI.HtmlControls.HtmlTableRow c5;
        protected System.Web.UI.WebControls.Label labCustom5;
        protected System.Web.UI.WebControls.TextBox tbxCustom5;
        protected System.Web.UI.WebControls.TextBox tbxRemark;
        protected System.Web.UI.WebControls.DropDownList ddlUser;
        protected System.Web.UI.WebControls.Button btnSubmit;
        protected HtmlGenericControl __mt_labBack;
        protected System.Web.UI.UpdatePanel up;
        protected VELLEREN.UserCol.Dictionary Dictionary1;

        /// <summary>
        /// The order matters: purview checks run before any data is bound. The list binding and
        /// form filling happen only on the first request, so postbacks keep what the user has
        /// entered.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // The same group check runs again inside ValidatePurview, which then adds the create
            // or edit purview.
            this.CallPurviewGroup(PurviewGroup.教务管理权限);

            col_Header1.SelectedModule = Module.jiaowu;
            col_ClassControlPanel1.SelectedButton = ClassControlPanelButtons.jibeng;
            // The class control panel only makes sense for an existing class, so it is hidden on
            // the create path.
            if (Request.QueryString["ClassID"] == null)
                col_ClassControlPanel1.Visible = false;
            ValidatePurview();
            swq.JScript.wpCalendar();
            swq.Web.setDictionary(tbxTimeRule, 1);
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            // When swq.CustomID is off, the auto-ID option is both disabled and hidden, which
            // leaves it unchecked, so btnSubmit_Click then requires a numeric class ID in the text
            // box.
            if (!swq.CustomID)
            {
                cbxAutoID.Enabled = false;
                cbxAutoID.Visible = false;
            }

            if (!IsPostBack)
            {
                // The classroom, school and teacher lists get a 请选择 entry through Fill. The
                // validation in btnSubmit_Click treats a selected value of "0" as "nothing
                // chosen".
                ddlClassroom.DataSource = swq.Cache.Fill(swq.Cache.GetClassroom(), Rs.Strings.请选择);
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                ddlTeacher.DataSource = swq.Cache.FillSchoolUsers(UserInfo, swq.FilterUsers ? "IsTeacher=1" : "", Rs.Strings.请选择);
                // The head teacher list uses a blank entry instead of 请选择, because a head teacher
                // is optional; on save, a value of 0 falls back to the lead teacher.
                ddlHeadTeacher.DataSource = swq.Cache.FillSchoolUsers(UserInfo, swq.FilterUsers ? "IsTeacher=1" : "", " ");
                SimpleCode1.DataSource = swq.Cache.FillSchoolUsers(UserInfo, "", null);
                SimpleCode3.DataSource = swq.Cache.FillSchoolUsers(UserInfo, "", null);
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                // Page.DataBind binds every control whose DataSource was set above in one pass, so
                // the sources must all be assigned before this call.
                DataBind();

                // Calling the school handler directly narrows the classroom list to the initially
                // selected school. It does nothing while the selected school value is not above
                // zero.
                ddlSchool_SelectedIndexChanged(ddlSchool, new EventArgs());
                // Each custom-field row configures one of five slots by its CustomIndex. An index
                // outside 1 to 5 matches no case and is ignored. A slot that has no row keeps its
                // markup defaults.
                DataTable cfDt = db.CustomFields.GetCustomFields("Class");
                foreach (DataRow cfDr in cfDt.Rows)
                {
                    switch ((int)cfDr["CustomIndex"])
                    {
                        case 1:
                            // A CustomState that GetBoolean cannot read as true is given the
                            // default false here, so the row stays hidden.
                            c1.Visible = swq.Data.GetBoolean(cfDr["CustomState"], false);
                            // new Unit(int) gives a pixel width, so a CustomWidth of 120 makes the
                            // box 120px wide.
                            tbxCustom1.Width = new Unit((int)cfDr["CustomWidth"]);
                            labCustom1.Text = cfDr["CustomName"].ToString();
                            break;
                        case 2:
                            c2.Visible = swq.Data.GetBoolean(cfDr["CustomState"], false);
                            tbxCustom2.Width = new Unit((int)cfDr["CustomWidth"]);
                            labCustom2.Text = cfDr["CustomName"].ToString();
                            break;
                        case 3:
                            c3.Visible = swq.Data.GetBoolean(cfDr["CustomState"], false);
                            tbxCustom3.Width = new Unit((int)cfDr["CustomWidth"]);
                            labCustom3.Text = cfDr["CustomName"].ToString();
                            break;
                        case 4:
                            c4.Visible = swq.Data.GetBoolean(cfDr["CustomState"], false);
                            tbxCustom4.Width = new Unit((int)cfDr["CustomWidth"]);
                            labCustom4.Text = cfDr["CustomName"].ToString();
                            break;
                        case 5:
                            c5.Visible = swq.Data.GetBoolean(cfDr["CustomState"], false);
                            tbxCustom5.Width = new Unit((int)cfDr["CustomWidth"]);
                            labCustom5.Text = cfDr["CustomName"].ToString();
                            break;
                    }
                }

                // Create mode: an empty or missing ClassID means a new class is being opened.
                if (string.IsNullOrEmpty(Request.QueryString["ClassID"]))
                {
                    //开班
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    // Both links can appear together. A school with neither courses nor classrooms
                    // sees both prompts in Ann1.
                    if (swq.Cache.GetCourse().Rows.Count == 0)
                        sb.AppendFormat("<a href='{0}'>请先创建课程</a>。", "../Admin/Course.aspx");
                    if (swq.Cache.GetClassroom().Rows.Count == 0)
                        sb.AppendFormat("<a href='{0}'>请先创建教室</a>。", "Classroom.aspx");
                    Ann1.Text = sb.ToString();
                    // Only the create path binds the course type list; in edit mode the course
                    // type is shown as a label instead.
                    ddlCourseType.DataSource = swq.Cache.FillSchoolCourseType(UserInfo, "", Rs.Strings.请选择);
                    ddlCourseType.DataBind();
                    // The proposed class ID comes from the database for the current year. If the
                    // auto-ID box is ticked, it is fetched again at save time.
                    tbxClassID.Text = db.Class.GetMaxClassID(cDateTime.Now.Year).ToString();
                    tbSet.Rows[tbSet.Rows.Count - 1].Visible = false;
                }
                else
                {
                    // Edit mode. If no row is found for the ID, the form keeps its empty
                    // first-load state.
                    DataTable clsDt = db.Class.GetClass(int.Parse(Request.QueryString["ClassID"]));
                    if (clsDt.Rows.Count > 0)
                    {
                        // The classroom list is rebound for the class's own school. When
                        // UserInfo.SchoolID is 0, the filter is empty and every classroom is
                        // listed.
                        ddlClassroom.DataSource = swq.Cache.Fill(swq.Cache.GetClassroom(), UserInfo.SchoolID == 0 ? "" : ("SchoolID=" + clsDt.Rows[0]["SchoolID"].ToString()), Rs.Strings.请选择);
                        ddlClassroom.DataBind();
                        // ClassType is read before the controls are filled, because it later
                        // decides whether plan count and lessons get locked.
                        int ClassType = (int)clsDt.Rows[0]["ClassType"];
                        //编辑班级
                        tbSet.Rows[tbSet.Rows.Count - 1].Visible = false;
                        tbxClassID.Text = clsDt.Rows[0]["ClassID"].ToString();
                        // The class ID is shown but cannot be changed. btnSubmit_Click reads it
                        // back from this box as the key for the update.
                        tbxClassID.Enabled = false;
                        cbxAutoID.Visible = false;
                        tbxClassName.Text = clsDt.Rows[0]["ClassName"].ToString();
                        // Each stored ID is passed to swq.Web.Selected together with a HistoryKeys
                        // entry that matches its kind: course, user, school or classroom.
                        swq.Web.Selected(ddlCourse, clsDt.Rows[0]["CourseID"], VELLEREN.HistoryKeys.CourseID);
                        swq.Web.Selected(ddlClassType, ClassType);
                        swq.Web.Selected(ddlTeacher, clsDt.Rows[0]["TeacherID"], VELLEREN.HistoryKeys.UserID);
                        swq.Web.Selected(ddlHeadTeacher, clsDt.Rows[0]["HeadTeacherID"], VELLEREN.HistoryKeys.UserID);
                        tbxTimeRule.Text = clsDt.Rows[0]["TimeRule"].ToString();
                        swq.Web.Selected(ddlSchool, clsDt.Rows[0]["SchoolID"], VELLEREN.HistoryKeys.SchoolID);
                        swq.Web.Selected(ddlClassroom, clsDt.Rows[0]["ClassroomID"], VELLEREN.HistoryKeys.ClassroomID);
                        tbxStartDate.Text = swq.Tools.ClearMTTime(clsDt.Rows[0]["StartDate"]);
                        tbxEndDate.Text = swq.Tools.ClearMTTime(clsDt.Rows[0]["EndDate"]);
                        tbxPlanCount.Text = clsDt.Rows[0]["PlanCount"].ToString();
                        tbxLessons.Text = clsDt.Rows[0]["Lessons"].ToString();
                        tbxLessonMinute.Text = clsDt.Rows[0]["LessonMinute"].ToString();
                        // The fee is formatted to two decimals only when the column holds a
                        // decimal; otherwise, for example DBNull, it shows "0.00". A value of 12.5
                        // is shown as "12.50".
                        tbxLessonFee.Text = (clsDt.Rows[0]["LessonFee"] is decimal) ? ((decimal)clsDt.Rows[0]["LessonFee"]).ToString("f2") : "0.00";
                        tbxTALessonFee.Text = (clsDt.Rows[0]["TALessonFee"] is decimal) ? ((decimal)clsDt.Rows[0]["TALessonFee"]).ToString("f2") : "0.00";
                        cbxOpenDisplay.Checked = swq.Data.GetBoolean(clsDt.Rows[0]["OpenDisplay"]);
                        tbxCustom1.Text = clsDt.Rows[0]["Custom1"].ToString();
                        tbxCustom2.Text = clsDt.Rows[0]["Custom2"].ToString();
                        tbxCustom3.Text = clsDt.Rows[0]["Custom3"].ToString();
                        tbxCustom4.Text = clsDt.Rows[0]["Custom4"].ToString();
                        tbxCustom5.Text = clsDt.Rows[0]["Custom5"].ToString();
                        tbxRemark.Text = clsDt.Rows[0]["Remark"].ToString();
                        // The sign-in settings are kept as one serialized SetParameters string.
                        // ClassSignInTimeSet parses it into the separate values that the dropdowns
                        // and boxes below show.
                        VELLEREN.Kernel.ClassSignInTimeSet sitSet = new VELLEREN.Kernel.ClassSignInTimeSet(clsDt.Rows[0]["SetParameters"].ToString());
                        swq.Web.Selected(ddlAutoAbsent, sitSet.AutoAbsent);
                        swq.Web.Selected(ddlAbsentDepleteLesson, sitSet.TruancyDepleteLesson);
                        swq.Web.Selected(ddlLeaveDepleteLesson, sitSet.LeaveDepleteLesson);
                        swq.Web.Selected(ddlAutoAttendLD, sitSet.AutoLT);
                        swq.Web.Selected(ddlAutoAttendLessons, sitSet.AutoAttendLessons);
                        swq.Web.Selected(ddlUser, clsDt.Rows[0]["UserID"], VELLEREN.HistoryKeys.UserID);
                        // -1 stands for "not set" and is shown as an empty box. The submit handler
                        // passes -1 to swq.Tools.GetInt for these same boxes, so an empty box and
                        // -1 match in both directions.
                        tbxUpStart.Text = (sitSet.UpStart == -1) ? "" : sitSet.UpStart.ToString();
                        tbxUpEndAndDownStart.Text = (sitSet.UpEndAndDownStart == -1) ? "" : sitSet.UpEndAndDownStart.ToString();
                        tbxDownEnd.Text = (sitSet.DownEnd == -1) ? "" : sitSet.DownEnd.ToString();
                        //课程类别单位显示
                        labCourseTypeName.Text = clsDt.Rows[0]["CourseTypeName"].ToString();
                        // The course type cannot be changed once a class exists, so its dropdown
                        // is replaced by the stored name in labCourseTypeName.
                        ddlCourseType.Visible = false;

                        //计费单位显示
                        ddlCourse.Enabled = false;
                        // The course row is loaded only to show its billing unit. This assumes the
                        // class's CourseID still has a course row.
                        DataTable course = db.Course.GetCourse((int)clsDt.Rows[0]["CourseID"]);
                        labPayment.Text = (string)course.Rows[0]["UnitName"];
                        // For a 个人培训 class, plan count and lessons are also locked, on top of the
                        // course lock above.
                        if (ClassType ==Convert.ToInt32(VELLEREN.Class.Types.个人培训))
                        {
                            tbxPlanCount.Enabled = false;
                            tbxLessons.Enabled = false;
                            ddlCourse.Enabled = false;
                            ddlCourseType.Visible = false;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Validation runs in full before anything is written, so the user sees every problem at
        /// once. The insert or update runs only when mes.CallValidate() returns true.
        /// </summary>
        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            Message mes = new Message(true);
            // When auto ID is ticked, any non-empty text passes, because the number is taken again
            // from GetMaxClassID at save. Without it, the text must parse as an int.
            if (tbxClassID.Text.Trim() == "" || (!cbxAutoID.Checked && !int.TryParse(tbxClassID.Text, out _)))
                mes.Add(Rs.Messages.请输入班号);
            if (tbxClassName.Text.Trim() == "")
                mes.Add(Rs.Messages.请输入班名);
            if (ddlCourse.SelectedItem == null || ddlCourse.SelectedItem.Value == "0")
                mes.Add(Rs.Messages.请选择课程);
            // Only ddlTeacher is checked against "0" through SelectedValue; the course, school and
            // classroom checks also allow for no selected item.
            if (ddlTeacher.SelectedValue == "0")
                mes.Add(Rs.Messages.请选择主讲老师);
            if (ddlSchool.SelectedItem == null || ddlSchool.SelectedItem.Value == "0")
                mes.Add(Rs.Messages.请选择校区);
            // A plan count that swq.Tools.GetInt reads as 0 is rejected, and so is a lesson total
            // that GetDecimal reads as 0.
            if (swq.Tools.GetInt(tbxPlanCount.Text) == 0)
                mes.Add(Rs.Messages.请输入计划人数);
            if (ddlClassroom.SelectedItem == null || ddlClassroom.SelectedItem.Value == "0")
                mes.Add(Rs.Messages.请选择教室);
            if (swq.Tools.GetDecimal(tbxLessons.Text, 0M) == 0)
                mes.Add(Rs.Messages.请输入总课时);
            if (swq.Tools.GetInt(tbxLessonMinute.Text) == 0)
                mes.Add(Rs.Messages.请输入课时分钟数);
            if (tbxStartDate.Text.Trim() == "")
                mes.Add(Rs.Messages.请选择开课日期);
            // The date order is checked only when both dates are filled in, so an empty end date
            // is accepted. An unparsable start date gets the same message as a missing one.
            if (tbxStartDate.Text.Trim() != "" && tbxEndDate.Text.Trim() != "")
            {
                DateTime startDate, endDate;
                if (!DateTime.TryParse(tbxStartDate.Text.Trim(), out startDate))
                    mes.Add(Rs.Messages.请选择开课日期);
                else if (!DateTime.TryParse(tbxEndDate.Text.Trim(), out endDate) || endDate < startDate)
                    mes.Add(Rs.Messages.结束不小于开始日期);
            }
            if (ddlUser.SelectedValue == "0")
                mes.Add(Rs.Messages.请选择录入员);

            // The class limit applies only when a Trial version opens a new class. With
            // swq.MaxClassCount at 10 and 10 classes already stored, the count is not below the
            // limit and the message is added.
            if (swq.VersionType == VersionType.Trial && string.IsNullOrEmpty(Request.QueryString["ClassID"]))
                if (!(db.GetCount("Class") < swq.MaxClassCount))
                    mes.Add(Rs.Messages.班级数超);
            if(mes.CallValidate())
            {
                if (string.IsNullOrEmpty(Request.QueryString["ClassID"]))
                {
                    // VerifyPost is called only on the create path, after validation has passed
                    // and before the record is built.
                    VerifyPost();
                    //开设班级
                    VELLEREN.Kernel.ClassSignInTimeSet sts = new VELLEREN.Kernel.ClassSignInTimeSet(
                        int.Parse(ddlAutoAbsent.SelectedValue),
                        int.Parse(ddlAbsentDepleteLesson.SelectedValue),
                        int.Parse(ddlLeaveDepleteLesson.SelectedValue),
                        int.Parse(ddlAutoAttendLD.SelectedValue),
                        int.Parse(ddlAutoAttendLessons.SelectedValue),
                        swq.Tools.GetInt(tbxUpStart.Text.Trim(), -1),
                        swq.Tools.GetInt(tbxUpEndAndDownStart.Text.Trim(), -1),
                        swq.Tools.GetInt(tbxDownEnd.Text.Trim(), -1)
                        );
                    // With auto ID ticked, the text box is ignored and a fresh ID for the current
                    // year is taken at the moment of saving.
                    int ClassID = cbxAutoID.Checked ? VELLEREN.db.Class.GetMaxClassID(cDateTime.Now.Year) : int.Parse(tbxClassID.Text);
                    // Both the IDs and the display texts of course, teachers, classroom, school
                    // and user are passed, so the class row stores the names as well as the keys.
                    bool b = VELLEREN.db.Class.InsertClassTran(
                        ClassID,
                        tbxClassName.Text.Trim(),
                        int.Parse(ddlCourse.SelectedValue),
                        ddlCourse.SelectedItem.Text,
                        int.Parse(ddlClassType.SelectedValue),
                        int.Parse(ddlTeacher.SelectedValue),
                        ddlTeacher.SelectedItem.Text,
                        int.Parse(ddlHeadTeacher.SelectedValue) == 0 ? int.Parse(ddlTeacher.SelectedValue) : int.Parse(ddlHeadTeacher.SelectedValue),
                        int.Parse(ddlHeadTeacher.SelectedValue) == 0 ? ddlTeacher.SelectedItem.Text : ddlHeadTeacher.SelectedItem.Text,
                        swq.Tools.ToDBC(tbxTimeRule.Text),
                        int.Parse(ddlClassroom.SelectedValue),
                        ddlClassroom.SelectedItem.Text,
                        tbxStartDate.Text,
                        swq.Tools.AllowDBNull(swq.Tools.GetDayMaxTime(tbxEndDate.Text.Trim())),
                        swq.Tools.GetInt(tbxPlanCount.Text),
                        swq.Tools.GetDecimal(tbxLessons.Text),
                        swq.Tools.GetInt(tbxLessonMinute.Text),
                        swq.Tools.GetDecimal(tbxLessonFee.Text),
                        swq.Tools.GetDecimal(tbxTALessonFee.Text),
                        cbxOpenDisplay.Checked ? 1 : 0,      //开班时该班级对外开放
                        tbxCustom1.Text.Trim(),
                        tbxCustom2.Text.Trim(),
                        tbxCustom3.Text.Trim(),
                        tbxCustom4.Text.Trim(),
                        tbxCustom5.Text.Trim(),
                        sts.SID,
                        int.Parse(ddlAutoAbsent.SelectedValue),
                        int.Parse(ddlAutoAttendLD.SelectedValue),
                        tbxRemark.Text,
                        int.Parse(ddlSchool.SelectedValue),
                        ddlSchool.SelectedItem.Text,
                        int.Parse(ddlUser.SelectedValue),
                        ddlUser.SelectedItem.Text);
                    // On failure the page stays put with a message; the dictionary update and the
                    // redirect below are skipped.
                    if (!b)
                    {
                        Ann1.Text = "班级开设失败。";
                        return;
                    }

                    // The time rule text is saved with "‖1", the same 1 that Page_Load passes to
                    // swq.Web.setDictionary for tbxTimeRule. The cached "caDictionary" entry is
                    // then removed so the new entry is not hidden by the cached copy.
                    string dictionaryText = string.Format("{0}‖1", tbxTimeRule.Text.Trim());
                    db.Dictionary.setDictionary(dictionaryText);
                    swq.Cache.RemoveCache("caDictionary");
                    swq.Web.Goto("ClassList.aspx");
                }
                else
                {
                    //编辑班级
                    VELLEREN.Kernel.ClassSignInTimeSet sst = new VELLEREN.Kernel.ClassSignInTimeSet(
                        int.Parse(ddlAutoAbsent.SelectedValue),
                        int.Parse(ddlAbsentDepleteLesson.SelectedValue),
                        int.Parse(ddlLeaveDepleteLesson.SelectedValue),
                        int.Parse(ddlAutoAttendLD.SelectedValue),
                        int.Parse(ddlAutoAttendLessons.SelectedValue),
                        swq.Tools.GetInt(tbxUpStart.Text.Trim(), -1),
                        swq.Tools.GetInt(tbxUpEndAndDownStart.Text.Trim(), -1),
                        swq.Tools.GetInt(tbxDownEnd.Text.Trim(), -1)
                        );
                    // The update takes the same fields as the insert, in the same order. The class
                    // ID, read from the locked text box, comes last as the key.
                    bool b = VELLEREN.db.Class.UpdateClassTran(
                        tbxClassName.Text.Trim(),
                        int.Parse(ddlCourse.SelectedValue),
                        ddlCourse.SelectedItem.Text,
                        int.Parse(ddlClassType.SelectedValue),
                        int.Parse(ddlTeacher.SelectedValue),
                        ddlTeacher.SelectedItem.Text,
                        int.Parse(ddlHeadTeacher.SelectedValue) == 0 ? int.Parse(ddlTeacher.SelectedValue) : int.Parse(ddlHeadTeacher.SelectedValue),
                        int.Parse(ddlHeadTeacher.SelectedValue) == 0 ? ddlTeacher.SelectedItem.Text : ddlHeadTeacher.SelectedItem.Text,
                        swq.Tools.ToDBC(tbxTimeRule.Text),
                        int.Parse(ddlClassroom.SelectedValue),
                        ddlClassroom.SelectedItem.Text,
                        tbxStartDate.Text,
                        swq.Tools.AllowDBNull(swq.Tools.GetDayMaxTime(tbxEndDate.Text.Trim())),
                        swq.Tools.GetInt(tbxPlanCount.Text),
                        swq.Tools.GetDecimal(tbxLessons.Text),
                        swq.Tools.GetInt(tbxLessonMinute.Text),
                        swq.Tools.GetDecimal(tbxLessonFee.Text),
                        swq.Tools.GetDecimal(tbxTALessonFee.Text),
                        cbxOpenDisplay.Checked ? 1 : 0,
                        tbxCustom1.Text.Trim(),
                        tbxCustom2.Text.Trim(),
                        tbxCustom3.Text.Trim(),
                        tbxCustom4.Text.Trim(),
                        tbxCustom5.Text.Trim(),
                        sst.SID,
                        int.Parse(ddlAutoAbsent.SelectedValue),
                        int.Parse(ddlAutoAttendLD.SelectedValue),
                        tbxRemark.Text,
                        int.Parse(ddlSchool.SelectedValue),
                        ddlSchool.SelectedItem.Text,
                        int.Parse(ddlUser.SelectedValue),
                        ddlUser.SelectedItem.Text,
                        int.Parse(tbxClassID.Text));
                    // Only the edit path writes a system log entry, with UserEvent.Update.
                    swq.Web.InsertSysLog(UserEvent.Update);
                    string dictionaryText = string.Format("{0}‖1", tbxTimeRule.Text.Trim());
                    db.Dictionary.setDictionary(dictionaryText);
                    swq.Cache.RemoveCache("caDictionary");
                    // The redirect goes back to the class page for the ID in the query string,
                    // which the update used through tbxClassID.
                    swq.Web.Goto("Class.aspx?ClassID=" + int.Parse(Request.QueryString["ClassID"]));
                }
            }
        }

        /// <summary>
        /// A course change reloads the lesson data and rebuilds the generated name through
        /// AutoName.
        /// </summary>
        protected void ddlCourse_SelectedIndexChanged(object sender, EventArgs e)
        {
            AutoName();
        }

        /// <summary>
        /// The classroom list is filtered to the chosen school. When the value is 0 or less, the
        /// current list stays bound.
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
        /// The check runs only when both a classroom and a plan count above zero are set. For
        /// example, a plan count of 40 in a room with Seating 30 sets the warning. A plan count of
        /// 30 or less leaves the label text as this handler found it.
        /// </summary>
        protected void ddlClassroom_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (int.Parse(ddlClassroom.SelectedValue) > 0 && swq.Tools.GetInt(tbxPlanCount.Text) > 0)
            {
                int seating = swq.Tools.GetInt(swq.Cache.GetClassroom().Select("ClassroomID = " + ddlClassroom.SelectedValue)[0]["Seating"].ToString());
                if (swq.Tools.GetInt(tbxPlanCount.Text) > seating)
                {
                    labSeatimgMsg.Text = string.Format("注意：此教室最大容纳人数为{0}人，达不到计划人数的要求！", seating);
                }
            }
        }

        /// <summary>
        /// This only switches whether the class ID box can be edited; the ID itself is chosen in
        /// btnSubmit_Click.
        /// </summary>
        protected void cbxAutoID_CheckedChanged(object sender, EventArgs e)
        {
            if (cbxAutoID.Checked)
            {
                tbxClassID.Enabled = false;
            }
            else
            {
                tbxClassID.Enabled = true;
            }

        }

        #region 按用户权限定义的访问限制
        /// <summary>
        /// 按用户权限定义的访问限制
        /// </summary>
        private void ValidatePurview()
        {
            // Create and edit need different purviews, so the same query-string test that picks
            // the page mode also picks the purview.
            CallPurviewGroup(PurviewGroup.教务管理权限);
            if (string.IsNullOrEmpty(Request.QueryString["ClassID"]))
                CallPurview(Purviews.教务_教务_班级开设);
            else
                CallPurview(Purviews.教务_教务_班级编辑);
        }
        #endregion

        /// <summary>
        /// Choosing a course type rebinds ddlCourse with only that type's courses, and gives
        /// SimpleCode2 the same table. Going back to "0" empties ddlCourse and gives SimpleCode2
        /// every course of the school.
        /// </summary>
        protected void ddlCourseType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ddlCourseType.SelectedValue != "0")
            {
                DataTable dt = swq.Cache.FillSchoolCourses(UserInfo, "CourseTypeID = " + ddlCourseType.SelectedValue, Rs.Strings.请选择);
                ddlCourse.DataSource = dt;
                ddlCourse.DataBind();
                SimpleCode2.DataSource = dt;
            }
            else
            {
                ddlCourse.DataSource = null;
                ddlCourse.DataBind();
                SimpleCode2.DataSource = swq.Cache.FillSchoolCourses(UserInfo, "", null);
            }
        }
        /// <summary>
        /// A class type change needs the same recalculation as a course change, because 个人培训
        /// changes the plan count and the name suffix.
        /// </summary>
        protected void ddlClassType_SelectedIndexChanged(object sender, EventArgs e)
        {
            AutoName();
        }

        /// <summary>
        /// 自动生成名称和课时
        /// </summary>
        private void AutoName()
        {
            // With no course item selected nothing changes, not even the plan count lock for the
            // class type.
            if (ddlCourse.SelectedItem == null) return;
            if (int.Parse(ddlCourse.SelectedValue) > 0)
            {
                DataTable dt = db.Course.GetCourse(int.Parse(ddlCourse.SelectedValue));
                // A course LessonMinute above zero is copied and locked. Otherwise the box stays
                // editable and keeps what the user typed.
                if (swq.Tools.GetInt(dt.Rows[0]["LessonMinute"]) > 0)
                {
                    tbxLessonMinute.Text = dt.Rows[0]["LessonMinute"].ToString();
                    tbxLessonMinute.Enabled = false;
                }
                else
                    tbxLessonMinute.Enabled = true;
                // The course's total lessons always overwrite the box, even when the user has
                // edited it.
                tbxLessons.Text = dt.Rows[0]["Lessons"].ToString();
                // The class name is derived from the class ID. The ID must be at least 8
                // characters long, and characters 4 to 7 are parsed as a number, so leading zeros
                // drop out. For example, ID 20230015 with course "Math" gives "Math" + two-digit
                // current year + "-15班". The name is left as it is if those four characters are
                // not digits.
                if (tbxClassID.Text.Trim().Length >= 8 && int.TryParse(tbxClassID.Text.Trim().Substring(4, 4), out int no))
                    tbxClassName.Text = ddlCourse.SelectedItem.Text + string.Format("{0}-{1}", cDateTime.Now.ToString("yy"), no) + "班";
                //计费单位显示
                labPayment.Text = (string)dt.Rows[0]["UnitName"];
            } if ((VELLEREN.Class.Types)int.Parse(ddlClassType.SelectedValue) == VELLEREN.Class.Types.个人培训)
            {
                if (!string.IsNullOrEmpty(Request.QueryString["ClassID"])) { }
                else
                {
                    // Only a new 个人培训 class is forced to a plan count of 1 with the box locked. In
                    // edit mode the stored plan count stays as it is.
                    tbxPlanCount.Text = "1";
                    tbxPlanCount.Enabled = false;
                }
                // For 个人培训 the name built above is replaced with one ending in "个人班". This uses
                // the same ID rule, so ID 20230015 gives a name ending "-15个人班".
                if (tbxClassID.Text.Trim().Length >= 8 && int.TryParse(tbxClassID.Text.Trim().Substring(4, 4), out int no))
                    tbxClassName.Text = ddlCourse.SelectedItem.Text + string.Format("{0}-{1}", cDateTime.Now.ToString("yy"), no) + "个人班";
            }
            else
                tbxPlanCount.Enabled = true;

        }

    }
}
