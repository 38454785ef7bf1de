/*
 * Code-behind for a mobile page that either enrolls a student in a class or edits an existing
 * enrollment; which one depends on whether the StuClassID query value is present. Page_Load checks
 * permissions and fills the school and user lists. On first load it also reads course, bill item,
 * class or enrollment rows into ViewState and the QuantifiedCol1 control. ClassInfo builds the
 * lesson choices and stores class capacity and school details. btnSave_Click validates against
 * those ViewState values, inserts or updates the enrollment, may send a templated SMS for new
 * enrollments, and redirects, with IsLocalUrl filtering the return address taken from the query
 * string or a cookie.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using VELLEREN;
using System.Text.RegularExpressions;
using System.Data;
using static VELLEREN.swq;
using System.Web.SessionState;
using System.Web.Configuration;
using QuantifiedType = VELLEREN.QType;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Mobile.Affairs
{
    public partial class PostStuClass : m.autoUserInfo
    {
        /// <summary>
        /// Runs on every request, postbacks included. The permission calls come first, so the rest
        /// of the method only runs after those checks have been made.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            //权限控制
            CallPurviewGroup(PurviewGroup.教务管理权限);
            CallPurview(Purviews.教务_教务_选班处理);


            col_Header1.SelectedModule = User_Col.Module.jiaowu;
            col_StuControlPanel1.SelectedButton = User_Col.ControlPanelButtons.xuanban;
            col_StuControlPanel1.SelectedModule = col_Header1.SelectedModule;


            // The entry date box stays editable only for users holding the date-edit permission.
            // Everyone else keeps the value filled in below.
            if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
            {
                tbxDateAndTime.Enabled = false;
            }
            JScript.wpCalendar();
            // Lists and ViewState are only filled on the first request. btnSave_Click later
            // depends on the ViewState keys set here and in ClassInfo, such as ClassID, StuCount
            // and PlanCount.
            if (!IsPostBack)
            {
                ddlPostSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                ddlPostSchool.DataBind();
                ddlUser.DataBind();
                //短信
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

                // With no StuClassID this is a new enrollment. ProductID, BillItemID and ClassID
                // must all be in the query string; int.Parse throws if any is missing or not a
                // number.
                if (Request.QueryString["StuClassID"] == null)
                {
                    QuantifiedCol1.Visible = false;

                    // The course row found through ProductID supplies the unit. The bill item
                    // supplies the purchased amount and the unit name.
                    DataRow drow = db.Course.GetCourse_ProductID(int.Parse(Request.QueryString["ProductID"]));
                    ViewState["UnitID"] = (int)drow["UnitID"];

                    DataTable billItemTable = db.Bill.GetBillItem(int.Parse(Request.QueryString["BillItemID"]));
                    ViewState["Amount"] = Convert.ToInt32(billItemTable.Rows[0]["Amount"]);
                    ViewState["TermUnit"] = billItemTable.Rows[0]["UnitName"].ToString();

                    ViewState["ClassID"] = int.Parse(Request.QueryString["ClassID"]);

                    // ClassName, SchoolID and SchoolName set here are overwritten by ClassInfo
                    // when the class row exists.
                    DataTable classTable = db.Class.GetClass((int)ViewState["ClassID"]);
                    ViewState["ClassName"] = classTable.Rows[0]["ClassName"].ToString();
                    ViewState["SchoolID"] = (int)classTable.Rows[0]["SchoolID"];
                    ViewState["SchoolName"] = classTable.Rows[0]["SchoolName"].ToString();


                    // The current time is shown in the box and also handed to SetNowDateTime. On
                    // save, GetNowDateTime reads the box text back for the insert.
                    tbxDateAndTime.Text = cDateTime.Now.ToString();
                    SetNowDateTime(tbxDateAndTime.Text);

                    //--获取班级信息
                    ClassInfo();

                    // New enrollments are not in edit mode, so the progress control is hidden.
                    QuantifiedCol1.IsEdit = false;

                    QuantifiedCol1.colProgress.Visible = false;

                    QuantifiedCol1.UnitID = (int)drow["UnitID"];
                    // The same UnitID value is cast to QType and used as the quantified type.
                    QuantifiedCol1.QType = (QType)drow["UnitID"];
                    QuantifiedCol1.Amount = (decimal)billItemTable.Rows[0]["Amount"];
                    QuantifiedCol1.TermUnit = billItemTable.Rows[0]["UnitName"].ToString();
                    QuantifiedCol1.DataBind();
                }
                else
                {
                    QuantifiedCol1.Visible = true;

                    // Edit mode loads the existing enrollment row. If no row is found, nothing
                    // below runs and the page keeps its default values.
                    DataTable stuClassTable = db.StuClass.GetStuClass(int.Parse(Request.QueryString["StuClassID"]), KeyName.StuClassID);

                    if (stuClassTable.Rows.Count > 0)
                    {
                        int UnitID = (int)stuClassTable.Rows[0]["UnitID"];
                        string UnitName = (string)stuClassTable.Rows[0]["UnitName"];
                        int classType = (int)stuClassTable.Rows[0]["ClassType"];

                        ViewState["CourseID"] = (int)stuClassTable.Rows[0]["CourseID"];//用于课程购买可变班级计课
                        ViewState["StudentID"] = (int)stuClassTable.Rows[0]["StudentID"];

                        ViewState["UnitID"] = UnitID;
                        ViewState["ClassType"] = classType;
                        ViewState["Amount"] = (int)stuClassTable.Rows[0]["Lessons"];
                        ViewState["ClassID"] = (int)stuClassTable.Rows[0]["ClassID"];
                        ViewState["CourseProgress"] = (int)stuClassTable.Rows[0]["CourseProgress"];//已学课时

                        swq.Web.Selected(ddlPostSchool, stuClassTable.Rows[0]["PostSchoolID"], HistoryKeys.SchoolID);
                        swq.Web.Selected(ddlContinueReg, stuClassTable.Rows[0]["ContinueReg"]);
                        //--获取班级信息
                        ClassInfo();

                        tbxDateAndTime.Text = stuClassTable.Rows[0]["DateAndTime"].ToString();
                        tbxRemark.Text = stuClassTable.Rows[0]["Remark"].ToString();

                        // y is the larger of the class lesson count and the enrolled lessons,
                        // which sets how far the lesson list reaches. For example, Class_Lessons
                        // 20 and Lessons 24 give y = 24, so the list holds 0 through 24.
                        int y = 0;
                        if (Convert.ToInt32(stuClassTable.Rows[0]["Class_Lessons"]) < Convert.ToInt32(stuClassTable.Rows[0]["Lessons"]))
                        {
                            y = Convert.ToInt32(stuClassTable.Rows[0]["Lessons"]);
                        }
                        else
                        {
                            y = Convert.ToInt32(stuClassTable.Rows[0]["Class_Lessons"]);
                        }
                        QuantifiedCol1.IsEdit = true;
                        QuantifiedCol1.UIQuantifiedType = (QuantifiedType)(int)stuClassTable.Rows[0]["QuantifiedType"];
                        QuantifiedCol1.UnitID = UnitID;
                        QuantifiedCol1.TermUnit = UnitName;
                        QuantifiedCol1.ClassType = classType;
                        QuantifiedCol1.colExpiryDate.Text = swq.Tools.GetClearTimeZone(swq.Tools.GetClearMaxTime(stuClassTable.Rows[0]["ExpiryDate"]));
                        // Any nonzero stored flag ticks the matching sync checkbox.
                        QuantifiedCol1.colSyncClassLessons.Checked = ((int)stuClassTable.Rows[0]["SyncClassLessons"] == 0 ? false : true);
                        QuantifiedCol1.colSyncClassTime.Checked = ((int)stuClassTable.Rows[0]["SyncClassTime"] == 0 ? false : true);

                        // Progress can range from the lessons already studied up to the enrolled
                        // lesson count. For example, progress 5 and Lessons 24 give a range of 5
                        // to 24.
                        QuantifiedCol1.colProgress.MinNum = Convert.ToInt16(stuClassTable.Rows[0]["CourseProgress"]);
                        QuantifiedCol1.colProgress.MaxNum = Convert.ToInt16(stuClassTable.Rows[0]["Lessons"]);
                        // The maximum lessons box is left blank when Lessons is 0.
                        QuantifiedCol1.colMaxLessons.Text = ((int)stuClassTable.Rows[0]["Lessons"] > 0 ? stuClassTable.Rows[0]["Lessons"].ToString() : "");
                        QuantifiedCol1.colValidDate.Text = swq.Tools.GetClearTimeZone(swq.Tools.GetClearMaxTime(stuClassTable.Rows[0]["ExpiryDate"]));
                        QuantifiedCol1.colLessons.Items.Add("0");
                        for (int i = 0; i < y; i++)
                        {
                            QuantifiedCol1.colLessons.Items.Add((i + 1).ToString());
                        }
                        // Preselects the stored lesson count in the list just built.
                        swq.Web.Selected(QuantifiedCol1.colLessons, stuClassTable.Rows[0]["Lessons"]);

                        QuantifiedCol1.DataBind();
                        swq.Web.Selected(ddlScState, stuClassTable.Rows[0]["ScStateID"]);
                        swq.Web.Selected(ddlUser, stuClassTable.Rows[0]["UserID"]);
                        // SMS is never offered when editing an existing enrollment.
                        cbxSMS.Checked = false;
                        cbxSMS.Enabled = false;
                    }
                }
            }
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            // Each failed check below adds its text to msg, and the form is only saved when
            // msg.CallValidate() returns true.
            Message msg = new Message(true);

            // A selected value of "0" counts as no choice, since both lists begin with the
            // please-select entry.
            if (ddlUser.SelectedValue == "0")
            {
                msg.Add(Rs.Messages.请选择录入员);
            }
            if (ddlPostSchool.SelectedItem == null || ddlPostSchool.SelectedItem.Value == "0")
            {
                msg.Add(Rs.Messages.请选择报名点);
            }
            // Number-based enrollments need a lesson count above 0 unless syncing with the class
            // lesson count is ticked.
            if (QuantifiedCol1.UIQuantifiedType == QuantifiedType.Number)
            {
                if ((QuantifiedCol1.colLessons.SelectedItem == null || int.Parse(QuantifiedCol1.colLessons.SelectedValue) <= 0) && !QuantifiedCol1.colSyncClassLessons.Checked)
                {
                    msg.Add("请选择课时。");
                }
            }
            // Time-based enrollments need an expiry date unless syncing with the class time is
            // ticked.
            if (QuantifiedCol1.UIQuantifiedType == QuantifiedType.Time)
            {
                if (QuantifiedCol1.colExpiryDate.Text.Trim() == "" && !QuantifiedCol1.colSyncClassTime.Checked)
                {
                    msg.Add("请选择到期时间。");
                }
            }
            if (Request.QueryString["StuClassID"] == null)
            {
                // For a new enrollment, a StuClass row with the same ClassID and StudentID counts
                // as a duplicate.
                bool isExist = VELLEREN.db.IsExist("StuClass", "ClassID", ViewState["ClassID"].ToString()
                    , "StudentID=" + int.Parse(Request.QueryString["StudentID"]));
                if (isExist)
                {
                    msg.Add(Rs.Messages.班级已存在);
                }
                if (msg.Validate)
                {
                    // Capacity uses StuCount and PlanCount that ClassInfo stored on first load.
                    // For example, 30 enrolled against a plan of 30 adds the class-full message.
                    if ((int)ViewState["StuCount"] >= (int)ViewState["PlanCount"])
                    {
                        msg.Add(Rs.Messages.班级已招满);
                    }
                }
            }
            else
            {
                if (msg.Validate)
                {
                    // A result of 1 means the student has already attended lessons and must use
                    // transfer or withdrawal instead. A result of 2 means the target class already
                    // holds this student. Any other result adds nothing.
                    switch (db.StuClass.accNewClass(int.Parse(Request.QueryString["StuClassID"]), (int)ViewState["ClassID"]))
                    {
                        case 1: msg.Add("学员已经上课，不可更改班级。只能使用转班、退学等手续换班。"); break;
                        case 2: msg.Add("目标班级已存在，不能重复加入。"); break;
                    }
                }
            }
            if (msg.CallValidate())
            {
                if (Request.QueryString["StuClassID"] == null)
                {
                    VerifyPost();

                    QuantifiedType qtype = QuantifiedCol1.UIQuantifiedType;
                    object lessonValue = QuantifiedCol1.LessonValue;
                    // The expiry value is passed through GetDayMaxTime and AllowDBNull before it
                    // reaches the insert.
                    object dayValue = swq.Tools.AllowDBNull(swq.Tools.GetDayMaxTime(QuantifiedCol1.DataValue));

                    // The insert takes the bill item and student from the query string and the
                    // class and school details from ViewState. The sync checkboxes are sent as 1
                    // or 0.
                    int stuClassID = db.StuClass.InsertStuClassTran(int.Parse(Request.QueryString["BillItemID"]), swq.Tools.GetInt(Request.QueryString["StudentID"]), (int)ViewState["ClassID"], ViewState["ClassName"].ToString(), base.GetNowDateTime(tbxDateAndTime.Text)
                    , (int)qtype, Convert.ToInt32(lessonValue), dayValue, (QuantifiedCol1.colSyncClassLessons.Checked ? 1 : 0), (QuantifiedCol1.colSyncClassTime.Checked ? 1 : 0), short.Parse(ddlScState.SelectedValue), int.Parse(ddlContinueReg.SelectedValue), tbxRemark.Text.Trim(), (int)ViewState["SchoolID"], (string)ViewState["SchoolName"], int.Parse(ddlPostSchool.SelectedValue), ddlPostSchool.SelectedItem.Text,
                        int.Parse(ddlUser.SelectedValue), ddlUser.SelectedItem.Text);

                    if (cbxSMS.Checked)
                    {
                        if (swq.SMSState)
                        {
                            try
                            {
                                // The post-enrollment send event is looked up by its numeric key.
                                // The message is sent only when that row's LockState is 1.
                                DataRow sendEventRow = swq.Cache.GetSendEvent().Rows.Find((int)SMSEvent.录入选班信息后);
                                if ((int)sendEventRow["LockState"] == 1)
                                {
                                    string contentValue = (string)sendEventRow["Content"];
                                    DataTable classTable = db.Class.GetClass((int)ViewState["ClassID"]);
                                    DataRow classRow = classTable.Rows[0];
                                    if (classRow != null)
                                    {
                                        // Each placeholder allows spaces inside the braces and
                                        // ignores case. For example, "{ 班级名称 }" becomes the class
                                        // name. The start-date and start-time tags both take
                                        // StartDate, and both classroom tags take ClassroomName.
                                        contentValue = Regex.Replace(contentValue, @"{ *班级名称 *}",
                                            classRow["ClassName"].ToString(), RegexOptions.IgnoreCase);

                                        contentValue = Regex.Replace(contentValue, @"{ *班号 *}",
                                            classRow["ClassID"].ToString(), RegexOptions.IgnoreCase);

                                        contentValue = Regex.Replace(contentValue, @"{ *讲师 *}",
                                            classRow["TeacherName"].ToString(), RegexOptions.IgnoreCase);

                                        contentValue = Regex.Replace(contentValue, @"{ *开班日期 *}",
                                            swq.Tools.GetClearTimeZone(classRow["StartDate"]), RegexOptions.IgnoreCase);

                                        contentValue = Regex.Replace(contentValue, @"{ *开课时间 *}",
                                            swq.Tools.GetClearTimeZone(classRow["StartDate"]), RegexOptions.IgnoreCase);

                                        contentValue = Regex.Replace(contentValue, @"{ *上课规律 *}",
                                            classRow["TimeRule"].ToString(), RegexOptions.IgnoreCase);

                                        contentValue = Regex.Replace(contentValue, @"{ *上课教室 *}",
                                            classRow["ClassroomName"].ToString(), RegexOptions.IgnoreCase);

                                        contentValue = Regex.Replace(contentValue, @"{ *教室 *}",
                                            classRow["ClassroomName"].ToString(), RegexOptions.IgnoreCase);

                                        contentValue = Regex.Replace(contentValue, @"{ *上课校区 *}",
                                            classRow["SchoolName"].ToString(), RegexOptions.IgnoreCase);
                                    }
                                    // The message goes to the student from the query string,
                                    // delayed by the event's DelayMinute. Any exception in this
                                    // block is discarded, so the save still goes on to the
                                    // redirect.
                                    db.Sending.SendMsg(swq.Tools.GetInt(Request.QueryString["StudentID"]), contentValue, (int)sendEventRow["DelayMinute"]);
                                }
                            }
                            catch { }
                        }
                    }

                    // The return address starts from the GetUrl query value. A cookie value that
                    // passes IsLocalUrl replaces it, and if neither passes, the student's class
                    // list page is used.
                    string backUrl = Request.QueryString["GetUrl"];

                    HttpCookie pathCookies = Page.Request.Cookies["__stuclass_topurl"];
                    if (pathCookies != null)
                    {
                        // The cookie value is URL-decoded before it is checked, so the check sees
                        // the same text the redirect will use.
                        string cookieUrl = HttpUtility.UrlDecode(pathCookies.Value);
                        if (IsLocalUrl(cookieUrl))
                            backUrl = cookieUrl;
                    }

                    if (!IsLocalUrl(backUrl))
                        backUrl = string.Format("StuClass.aspx?StudentID={0}", swq.Tools.GetInt(Request.QueryString["StudentID"]));

                    swq.Web.GotoUrl(backUrl);
                }
                else
                {
                    QuantifiedType qtype = QuantifiedCol1.UIQuantifiedType;
                    object lessonValue = QuantifiedCol1.LessonValue;
                    object dayValue = swq.Tools.AllowDBNull(swq.Tools.GetDayMaxTime(QuantifiedCol1.DataValue));

                    // The update identifies the enrollment by StuClassID and passes the date box
                    // text as entered.
                    bool isSuccess = db.StuClass.UpdateStuClassTran(swq.Tools.GetInt(Request.QueryString["StudentID"]), (int)ViewState["ClassID"], ViewState["ClassName"].ToString(), tbxDateAndTime.Text
                    , (int)qtype, (int)lessonValue, dayValue, (QuantifiedCol1.colSyncClassLessons.Checked ? 1 : 0), (QuantifiedCol1.colSyncClassTime.Checked ? 1 : 0), short.Parse(ddlScState.SelectedValue), int.Parse(ddlContinueReg.SelectedValue), tbxRemark.Text.Trim(), (int)ViewState["SchoolID"], (string)ViewState["SchoolName"], int.Parse(ddlPostSchool.SelectedValue), ddlPostSchool.SelectedItem.Text,
                        int.Parse(ddlUser.SelectedValue), ddlUser.SelectedItem.Text, Convert.ToInt32(Request.QueryString["StuClassID"]));

                    // When the update returns false, no message is added and no redirect happens,
                    // so the page simply renders again.
                    if (isSuccess)
                    {
                        swq.Web.InsertSysLog(UserEvent.Update);
                        swq.Web.Goto("topUrl", string.Format("StuClass.aspx?StudentID={0}", Request.QueryString["StudentID"]));
                    }
                }
            }
        }

        /// <summary>
        /// 是否为本站地址
        /// </summary>
        private bool IsLocalUrl(string url)
        {
            // Empty values, and any value containing CR, LF or tab, are rejected before parsing.
            if (string.IsNullOrEmpty(url) || url.IndexOfAny(new[] { '\r', '\n', '\t' }) >= 0)
                return false;
            string value = url.TrimStart();
            Uri uri;
            // Relative and absolute forms are both accepted here; an absolute result is held to
            // http or https on the same host as the current request. Mono reads a site path
            // ("/Mobile/...", as FoundClass passes) as an absolute file address; it stays relative.
            if (!Uri.TryCreate(value, UriKind.RelativeOrAbsolute, out uri))
                return false;
            if (uri.IsAbsoluteUri && !value.StartsWith("/"))
                return (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                    && string.Equals(uri.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase);
            // Relative values pass unless they begin with "//", "/\" or "\", forms that browsers
            // can treat as pointing at another host. For example, "StuClass.aspx?StudentID=5"
            // returns true and "//host/x" returns false.
            return !value.StartsWith("//") && !value.StartsWith("/\\") && !value.StartsWith("\\");
        }

        /// <summary>
        /// 班级信息
        /// </summary>
        private void ClassInfo()
        {
            // Builds the lesson choices for the class in ViewState["ClassID"] and copies its
            // capacity and school into ViewState for btnSave_Click. A ClassID of 0 or less hides
            // the quantified control.
            int tbxClassID = (int)ViewState["ClassID"];
            if (tbxClassID > 0)
            {
                QuantifiedCol1.Visible = true;

                DataTable classTable2 = db.Class.GetClass(tbxClassID);
                // Convert.ToInt16 throws if a stored value falls outside the 16-bit range.
                int classLessons = Convert.ToInt16(classTable2.Rows[0]["Lessons"]);
                int courseProgress = Convert.ToInt16(classTable2.Rows[0]["CourseProgress"]);
                int lessons = 0;
                // Remaining lessons are the class total minus lessons already taught. For example,
                // 20 lessons with progress 0 gives 20, with progress 5 gives 15, and with progress
                // 25 stays 0.
                if (courseProgress == 0)
                {
                    lessons = classLessons;
                }
                else
                {
                    if (courseProgress < classLessons)
                        lessons = classLessons - courseProgress;
                }
                // When UnitID is 2, the list runs from 0 to the class lesson count, and the
                // remaining count is preselected only if it appears in that list.
                if ((int)ViewState["UnitID"] == 2)
                {

                    QuantifiedCol1.colLessons.Items.Clear();
                    QuantifiedCol1.colLessons.Items.Add("0");
                    for (int i = 0; i < classLessons; i++)
                    {
                        QuantifiedCol1.colLessons.Items.Add((i + 1).ToString());
                    }
                    if (QuantifiedCol1.colLessons.Items.FindByValue(lessons.ToString()) != null)
                        QuantifiedCol1.colLessons.SelectedValue = lessons.ToString();
                }
                else
                {
                    // For any other unit, the list holds only the purchased amount, which also
                    // caps the progress control.
                    QuantifiedCol1.colLessons.Items.Clear();
                    QuantifiedCol1.colLessons.Items.Add(ViewState["Amount"].ToString());
                    QuantifiedCol1.colProgress.MaxNum = (int)ViewState["Amount"];
                }
            }
            else
            {
                QuantifiedCol1.Visible = false;
            }

            // The class row is fetched again for the form view. StuCount and PlanCount are only
            // stored when the row exists.
            DataTable classTable = db.Class.GetClass((int)ViewState["ClassID"]);
            fvClass.DataSource = classTable;
            fvClass.DataBind();

            if (classTable.Rows.Count > 0)
            {
                ViewState["StuCount"] = (int)classTable.Rows[0]["StuCount"];
                ViewState["PlanCount"] = (int)classTable.Rows[0]["PlanCount"];
                ViewState["ClassName"] = classTable.Rows[0]["ClassName"].ToString();
                ViewState["SchoolID"] = (int)classTable.Rows[0]["SchoolID"];
                ViewState["SchoolName"] = classTable.Rows[0]["SchoolName"].ToString();
            }
        }
    }
}
