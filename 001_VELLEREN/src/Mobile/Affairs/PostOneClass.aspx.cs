/*
 * Creates a one-student class from a bill item. On first load it checks permissions and sets up
 * the form from cached lookup lists, class custom-field settings and the query string values
 * BillItemID, ProductID, StudentID and geturl, then proposes a class number and name. On submit it
 * validates all fields, packs the attendance settings into a ClassSignInTimeSet and inserts the
 * class with InsertOneClassTran. It then stores the time rule in the dictionary, may queue a
 * templated SMS to the student, and redirects to StuClass.aspx. ddlSchool_SelectedIndexChanged
 * narrows the classroom list to the chosen school and is also called once from Page_Load after
 * binding.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using static VELLEREN.swq;
using static VELLEREN.swq.Data;
using Rs = VELLEREN.SafeConverter;
using VELLEREN.Mobile.User_Col;

namespace VELLEREN.Mobile.Affairs
{
    public partial class PostOneClass : m.autoUserInfo
    {
        /// <summary>
        /// The permission calls, module selection and client attributes run on every request,
        /// postbacks included; lists are loaded and bound only on the first GET, so a postback
        /// keeps what the user has entered.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {

            CallPurviewGroup(PurviewGroup.教务管理权限);
            CallPurview(Purviews.教务_教务_选班处理);

            // The control panel copies the header's module so both controls show the same section.
            col_Header1.SelectedModule = Module.jiaowu;
            col_StuControlPanel1.SelectedButton = ControlPanelButtons.xuanban;
            col_StuControlPanel1.SelectedModule = col_Header1.SelectedModule;
            swq.JScript.wpCalendar();
            // The time rule box gets suggestions from the remembered-rules dictionary item;
            // btnSubmit_Click writes each newly entered rule back to db.Dictionary.
            swq.Web.setDictionary(tbxTimeRule, DictionaryItems.班级上课规律记忆);

            // Each date box calls the client-side showCalendar picker on focus, and a change of
            // teacher calls the client function GetTID with the selected value.
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxExpiryDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            ddlTeacher.Attributes.Add("onchange", "GetTID(this.value);");
            // Hides only the last row of the tbSet settings table; the other rows stay visible.
            tbSet.Rows[tbSet.Rows.Count - 1].Visible = false;

            // Without the purview to change the entry date, the entry timestamp box is disabled,
            // so it keeps the value filled in on first load.
            if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
                tbxDateAndTime.Enabled = false;

            // When swq.CustomID is off, the user cannot switch auto-numbering on or off.
            if (!swq.CustomID) cbxAutoID.Enabled = false;

            if (!IsPostBack)
            {
                // If the classroom cache is empty, the notice links to Classroom.aspx, because the
                // classroom list would hold only its fill item and the classroom check in
                // btnSubmit_Click could not pass.
                var strInf = new System.Text.StringBuilder();
                if (swq.Cache.GetClassroom().Rows.Count == 0)
                    strInf.AppendFormat("<a href='{0}'>开班前请先创建教室</a>。", "../Class/Classroom.aspx");

                Ann1.Text = strInf.ToString();

                // The head teacher row is shown only when swq.HeadTeacher is set.
                trHeadTeacher.Visible = swq.HeadTeacher;

                // Each custom-field row for Class uses CustomIndex 1 to 5 to pick one
                // label/textbox pair. Its row is shown from CustomState, with false as the
                // default, sized from CustomWidth and captioned from CustomName. Any other index
                // is ignored.
                var dc = db.CustomFields.GetCustomFields("Class");
                foreach (DataRow drCF in dc.Rows)
                {
                    switch ((int)drCF["CustomIndex"])
                    {
                        case 1:
                            c1.Visible = swq.Data.GetBoolean(drCF["CustomState"], false);
                            tbxCustom1.Width = new Unit((int)drCF["CustomWidth"]);
                            labCustom1.Text = drCF["CustomName"].ToString();
                            break;
                        case 2:
                            c2.Visible = swq.Data.GetBoolean(drCF["CustomState"], false);
                            tbxCustom2.Width = new Unit((int)drCF["CustomWidth"]);
                            labCustom2.Text = drCF["CustomName"].ToString();
                            break;
                        case 3:
                            c3.Visible = swq.Data.GetBoolean(drCF["CustomState"], false);
                            tbxCustom3.Width = new Unit((int)drCF["CustomWidth"]);
                            labCustom3.Text = drCF["CustomName"].ToString();
                            break;
                        case 4:
                            c4.Visible = swq.Data.GetBoolean(drCF["CustomState"], false);
                            tbxCustom4.Width = new Unit((int)drCF["CustomWidth"]);
                            labCustom4.Text = drCF["CustomName"].ToString();
                            break;
                        case 5:
                            c5.Visible = swq.Data.GetBoolean(drCF["CustomState"], false);
                            tbxCustom5.Width = new Unit((int)drCF["CustomWidth"]);
                            labCustom5.Text = drCF["CustomName"].ToString();
                            break;
                    }
                }

                //短信开关
                cbxSMS.Enabled = swq.SMSSelectBox;
                // The SMS box starts checked only when SMS is on and the event for entering a
                // class selection is enabled. If either is off, the box is unchecked and disabled,
                // whatever swq.SMSSelectBox allowed.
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

                // int.Parse throws if BillItemID is missing or not numeric, and Rows[0] needs the
                // bill item to exist; its Amount becomes the default total lesson count.
                var contractID = int.Parse(Request.QueryString["BillItemID"]);
                var dt = VELLEREN.db.Bill.GetBillItem(contractID);

                var nLesson = Convert.ToInt32(dt.Rows[0]["Amount"]);
                tbxLessons.Text = nLesson.ToString();

                // The timestamp shown is also handed to SetNowDateTime; btnSubmit_Click reads it
                // back through GetNowDateTime.
                tbxDateAndTime.Text = cDateTime.Now.ToString();
                SetNowDateTime(tbxDateAndTime.Text);

                // The course list is bound only to the course for ProductID, so the product fixes
                // the course.
                var dtCourse = VELLEREN.db.Course.GetCourse(int.Parse(Request.QueryString["ProductID"]));
                ddlCourse.DataSource = dtCourse;

                ddlClassroom.DataSource = swq.Cache.Fill(swq.Cache.GetClassroom(), Rs.Strings.请选择);
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                ddlPostSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);

                // Teacher lists are limited to IsTeacher=1 when swq.FilterUsers is set. The head
                // teacher list gets a blank first item instead of 请选择, which lets btnSubmit_Click
                // fall back to the main teacher.
                ddlTeacher.DataSource = swq.Cache.FillSchoolUsers(UserInfo, swq.FilterUsers ? "IsTeacher=1" : "", Rs.Strings.请选择);
                ddlHeadTeacher.DataSource = swq.Cache.FillSchoolUsers(UserInfo, swq.FilterUsers ? "IsTeacher=1" : "", " ");
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);

                // The SimpleCode lists get all school users, unfiltered and with no extra first
                // item.
                SimpleCode1.DataSource = swq.Cache.FillSchoolUsers(UserInfo, "", null);
                SimpleCode3.DataSource = swq.Cache.FillSchoolUsers(UserInfo, "", null);

                // One DataBind binds every control given a DataSource above;
                // ddlCourse.SelectedItem, used below for the class name, exists only after this.
                DataBind();

                // If the student already has a class for this product, the classroom notice is
                // replaced by a hint to pick an existing class, with a back link built from geturl
                // by GetReturnHref.
                var dtStuClass = VELLEREN.db.TimeClass.GetStuClass(int.Parse(Request.QueryString["ProductID"]), int.Parse(Request.QueryString["StudentID"]), false);
                if (dtStuClass.Rows.Count > 0)
                {
                    strInf = new System.Text.StringBuilder();
                    strInf.AppendFormat("发现学员曾经购买过此课程，如果现在是续费，建议您回到上级选择“选择已选班级”。 <a href='{0}'>【点击返回】</a>", GetReturnHref(Request.QueryString["geturl"]));
                    Ann1.Text = strInf.ToString();
                }

                // A positive LessonMinute on the course fixes minutes per lesson and locks the
                // box. Otherwise the user types it, and btnSubmit_Click rejects 0.
                if (swq.Tools.GetInt(dtCourse.Rows[0]["LessonMinute"]) > 0)
                {
                    tbxLessonMinute.Text = dtCourse.Rows[0]["LessonMinute"].ToString();
                    tbxLessonMinute.Enabled = false;
                }
                else
                {
                    tbxLessonMinute.Enabled = true;
                }

                // Filters classrooms by the first selected school; it changes nothing when that
                // value is 0 or less.
                ddlSchool_SelectedIndexChanged(ddlSchool, new EventArgs());

                // The proposed number is the class ID GetMaxClassID returns for the current year,
                // plus one; the second argument is the year's digits followed by four zeros.
                tbxClassID.Text = (VELLEREN.db.Class.GetMaxClassID(cDateTime.Now.Year, int.Parse(cDateTime.Now.Year + "0000")) + 1).ToString();
                var dr = VELLEREN.db.Student.GetStudent(int.Parse(Request.QueryString["StudentID"]));
                // For an ID of 8 or more characters, characters 5 to 8 are read as an integer. For
                // example, 12340015 gives 15, so the name is the course name, the two-digit
                // current year, "-15", the student name in brackets and 班. Shorter IDs give the
                // course name plus the student name in brackets.
                if (tbxClassID.Text.Trim().Length >= 8)
                    tbxClassName.Text = ddlCourse.SelectedItem.Text + string.Format("{0}-{1}({2})", cDateTime.Now.ToString("yy"), int.Parse(tbxClassID.Text.Trim().Substring(4, 4)), dr.Rows[0]["StudentName"]) + "班";
                else
                    tbxClassName.Text = ddlCourse.SelectedItem.Text + string.Format("({0})", dr.Rows[0]["StudentName"]);
            }
        }

        private static string GetReturnHref(string url)
        {
            if (string.IsNullOrEmpty(url)) return "";
            var path = url.Trim();
            var end = path.IndexOfAny(new[] { '/', '?', '#' });
            var head = end < 0 ? path : path.Substring(0, end);
            if (head.IndexOf(':') >= 0)
            {
                Uri uri;
                if (!Uri.TryCreate(path, UriKind.Absolute, out uri) ||
                    (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                    return "";
            }
            return HttpUtility.HtmlAttributeEncode(path);
        }

        /// <summary>
        /// Auto-numbering disables manual entry; btnSubmit_Click then works out the ID again and
        /// ignores tbxClassID.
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

        /// <summary>
        /// Rebinds classrooms to the rows with the chosen SchoolID. A selection of 0 or less leaves
        /// the list as it was, and int.Parse needs a numeric value.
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
        /// Every failed check adds a message before any of them is acted on, so the user sees all
        /// problems at once; nothing is written unless m.CallValidate() returns true.
        /// </summary>
        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            var m = new VELLEREN.Message(true);

            if (tbxClassID.Text.Trim() == "") m.Add(Rs.Messages.请输入班号);
            if (tbxClassName.Text.Trim() == "") m.Add(Rs.Messages.请输入班名);
            if (ddlCourse.SelectedItem == null || ddlCourse.SelectedItem.Value == "0") m.Add(Rs.Messages.请选择课程);
            if (ddlTeacher.SelectedValue == "0") m.Add(Rs.Messages.请选择主讲老师);
            if (ddlSchool.SelectedItem == null || ddlSchool.SelectedItem.Value == "0") m.Add(Rs.Messages.请选择校区);
            if (ddlClassroom.SelectedItem == null || ddlClassroom.SelectedItem.Value == "0") m.Add(Rs.Messages.请选择教室);
            // A lesson count or minutes-per-lesson count that GetInt reads as 0 is rejected.
            if (swq.Tools.GetInt(tbxLessons.Text) == 0) m.Add(Rs.Messages.请输入总课时);
            if (swq.Tools.GetInt(tbxLessonMinute.Text) == 0) m.Add(Rs.Messages.请输入课时分钟数);
            if (tbxStartDate.Text.Trim() == "") m.Add(Rs.Messages.请选择开课日期);
            if (ddlUser.SelectedValue == "0") m.Add(Rs.Messages.请选择录入员);
            if (ddlPostSchool.SelectedItem == null || ddlPostSchool.SelectedItem.Value == "0") m.Add(Rs.Messages.请选择报名点);

            // When VersionType is 0 and the query string has no ClassID, creation is refused once
            // the Class table count reaches swq.MaxClassCount.
            if ((int)swq.VersionType == 0 && string.IsNullOrEmpty(Request.QueryString["ClassID"]))
                if (db.GetCount("Class") >= swq.MaxClassCount)
                    m.Add(Rs.Messages.班级数超);


            if (m.CallValidate())
            {
                VerifyPost();

                // The three time boxes pass -1 to GetInt as the fallback for blank or unreadable
                // text; the set's SID is stored with the class.
                var att = new Kernel.ClassSignInTimeSet(int.Parse(ddlAutoAbsent.SelectedValue),
                                             int.Parse(ddlAbsentDepleteLesson.SelectedValue),
                                             int.Parse(ddlLeaveDepleteLesson.SelectedValue),
                                             int.Parse(ddlAutoAttendLD.SelectedValue),
                                             int.Parse(ddlAutoAttendLessons.SelectedValue),
                                             swq.Tools.GetInt(tbxUpStart.Text.Trim(), -1),
                                             swq.Tools.GetInt(tbxUpEndAndDownStart.Text.Trim(), -1),
                                             swq.Tools.GetInt(tbxDownEnd.Text.Trim(), -1));

                // With auto-numbering the maximum plus one is worked out again at submit, so it
                // can differ from the number shown on load; otherwise the typed ID must parse as
                // an int.
                var iClassID = cbxAutoID.Checked ? db.Class.GetMaxClassID(cDateTime.Now.Year, int.Parse(cDateTime.Now.Year + "0000")) + 1 : int.Parse(tbxClassID.Text);

                // A head teacher value of 0 falls back to the main teacher's ID and name. End and
                // expiry dates go through GetDayMaxTime and AllowDBNull, and class type and the
                // value after the start and end dates are passed as the literal 1.
                var iClass = db.TimeClass.InsertOneClassTran(
                            int.Parse(Request.QueryString["BillItemID"]),//合同记录ID
                            int.Parse(Request.QueryString["StudentID"]),//学员
                            iClassID,
                            tbxClassName.Text.Trim(),//班名
                            int.Parse(ddlCourse.SelectedValue),
                            ddlCourse.SelectedItem.Text,//课程
                            1,//班级类型
                            int.Parse(ddlTeacher.SelectedValue),
                            ddlTeacher.SelectedItem.Text,//主讲老师
                            int.Parse(ddlHeadTeacher.SelectedValue) == 0 ? int.Parse(ddlTeacher.SelectedValue) : int.Parse(ddlHeadTeacher.SelectedValue),
                            int.Parse(ddlHeadTeacher.SelectedValue) == 0 ? ddlTeacher.SelectedItem.Text : ddlHeadTeacher.SelectedItem.Text, //班主任
                            swq.Tools.ToDBC(tbxTimeRule.Text),//规律
                            int.Parse(ddlClassroom.SelectedValue),
                            ddlClassroom.SelectedItem.Text,//教室
                            tbxStartDate.Text,
                            swq.Tools.AllowDBNull(swq.Tools.GetDayMaxTime(tbxEndDate.Text.Trim())),
                            1,
                            swq.Tools.GetInt(tbxLessons.Text),
                            swq.Tools.AllowDBNull(swq.Tools.GetDayMaxTime(tbxExpiryDate.Text)),
                            swq.Tools.GetInt(tbxLessonMinute.Text),
                            swq.Tools.GetDecimal(tbxLessonCommission.Text),
                            tbxCustom1.Text.Trim(), tbxCustom2.Text.Trim(), tbxCustom3.Text.Trim(), tbxCustom4.Text.Trim(), tbxCustom5.Text.Trim(),
                            att.SID,
                            int.Parse(ddlAutoAbsent.SelectedValue),
                            int.Parse(ddlAutoAttendLD.SelectedValue),
                            "",
                            int.Parse(ddlSchool.SelectedValue),
                            ddlSchool.SelectedItem.Text,
                            GetNowDateTime(tbxDateAndTime.Text),
                            int.Parse(ddlContinueReg.SelectedValue),
                            int.Parse(ddlPostSchool.SelectedValue),
                            ddlPostSchool.SelectedItem.Text,
                            int.Parse(ddlUser.SelectedValue),
                            ddlUser.SelectedItem.Text
                            );

                //记忆班级规律
                var strSetDict = string.Format("{0}‖1", tbxTimeRule.Text.Trim());
                // The rule is stored as the entered text followed by "‖1". The dictionary cache is
                // then removed so the next read gets the new entry.
                db.Dictionary.setDictionary(strSetDict);
                swq.Cache.RemoveCache(swq.Cache.KeyName.caDictionary);

                // A message is sent only if the box is checked, SMS is still on and the event
                // row's LockState is 1. Any exception during lookup, filling or sending is caught
                // and ignored, so the redirect still runs.
                if (cbxSMS.Checked) //如果短信按钮为选中状态
                {
                    if (swq.SMSState)
                    {
                        try
                        {
                            DataRow row = swq.Cache.GetSendEvent().Rows.Find((int)SMSEvent.录入选班信息后);
                            if ((int)row["LockState"] == 1)
                            {
                                var strSendContent = (string)row["Content"];
                                // The class is read back by iClassID, the same number passed to
                                // the insert, to fill the template.
                                var dt = db.Class.GetClass(iClassID);
                                DataRow dr = dt.Rows[0];
                                if (dr != null)
                                {
                                    // Each placeholder allows spaces inside the braces and ignores
                                    // case. Both 开班日期 and 开课时间 take StartDate, and both 上课教室 and
                                    // 教室 take ClassroomName.
                                    strSendContent = System.Text.RegularExpressions.Regex.Replace(strSendContent, @"{ *班级名称 *}", dr["ClassName"].ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                                    strSendContent = System.Text.RegularExpressions.Regex.Replace(strSendContent, @"{ *班号 *}", dr["ClassID"].ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                                    strSendContent = System.Text.RegularExpressions.Regex.Replace(strSendContent, @"{ *讲师 *}", dr["TeacherName"].ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                                    strSendContent = System.Text.RegularExpressions.Regex.Replace(strSendContent, @"{ *开班日期 *}", swq.Tools.GetClearTimeZone(dr["StartDate"]), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                                    strSendContent = System.Text.RegularExpressions.Regex.Replace(strSendContent, @"{ *开课时间 *}", swq.Tools.GetClearTimeZone(dr["StartDate"]), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                                    strSendContent = System.Text.RegularExpressions.Regex.Replace(strSendContent, @"{ *上课规律 *}", dr["TimeRule"].ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                                    strSendContent = System.Text.RegularExpressions.Regex.Replace(strSendContent, @"{ *上课教室 *}", dr["ClassroomName"].ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                                    strSendContent = System.Text.RegularExpressions.Regex.Replace(strSendContent, @"{ *教室 *}", dr["ClassroomName"].ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                                    strSendContent = System.Text.RegularExpressions.Regex.Replace(strSendContent, @"{ *上课校区 *}", dr["SchoolName"].ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                                }
                                // The message is queued for the student with the event row's
                                // DelayMinute.
                                db.Sending.SendMsg(swq.Tools.GetInt(Request.QueryString["StudentID"]), strSendContent, (int)row["DelayMinute"]);
                            }
                        }
                        catch { }
                    }
                }

                // Sends the "topUrl" target to the student's class list for the StudentID in the
                // query string.
                swq.Web.Goto("topUrl", string.Format("StuClass.aspx?StudentID={0}", Request.QueryString["StudentID"]));
            }
        }
    }
}
