/*
 * Registers a student into a new one-student class created from a purchased bill item, on a mobile
 * form. The first load pre-fills the form: lesson count from the bill item, course from ProductID,
 * campus, classroom, teacher and user lists, the five configurable custom fields, and a proposed
 * class number and name. It also warns when the student already has a class for this course. On
 * submit the fields are validated, sign-in rules are packed into a ClassSignInTimeSet, and
 * StuClassManager.InsertOneClassTran creates the class in one transaction. The time rule is then
 * saved to the dictionary, an SMS is optionally sent, and the user is redirected to the student's
 * class list.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using VELLEREN.Kernel;
using VELLEREN.UserCol;
using VELLEREN.Mobile.User_Col;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Mobile.Register
{
    public partial class PostOneClass : m.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.咨询报名权限);
            CallPurview(Purviews.客服_前台文员_学员选班登记);

            col_Header1.SelectedModule = VELLEREN.Mobile.User_Col.Module.kefu;
            col_StuControlPanel1.SelectedButton = VELLEREN.Mobile.User_Col.ControlPanelButtons.xuanban;


            swq.JScript.wpCalendar();

            swq.Web.setDictionary(tbxTimeRule, 1);

            // The three date boxes open the calendar script registered by wpCalendar when they get
            // focus.
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxExpiryDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

            // The last row of tbSet is hidden on every request, postbacks included.
            tbSet.Rows[tbSet.Rows.Count - 1].Visible = false;

            // Without this permission the entry timestamp stays at the value filled in on first
            // load.
            if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期)) tbxDateAndTime.Enabled = false;

            if (!IsPostBack)
            {
                StringBuilder sb = new StringBuilder();
                // The classroom hint is built first; it is replaced further down if the student
                // already owns this course.
                if (swq.Cache.GetClassroom().Rows.Count == 0)
                {
                    sb.AppendFormat("<a href='{0}'>开班前请先创建教室</a>。", "../Class/Classroom.aspx");
                }
                Ann1.Text = sb.ToString();

                trHeadTeacher.Visible = swq.HeadTeacher;

                DataTable dtCustomFields = db.CustomFields.GetCustomFields("Class");
                foreach (DataRow row in dtCustomFields.Rows)
                {
                    // Only custom indexes 1 to 5 have controls, so rows with any other index are
                    // ignored. A row is hidden unless CustomState reads as true.
                    switch ((int)row["CustomIndex"])
                    {
                        case 1:
                            c1.Visible = swq.Data.GetBoolean(row["CustomState"], false);
                            tbxCustom1.Width = Unit.Pixel((int)row["CustomWidth"]);
                            labCustom1.Text = row["CustomName"].ToString();                            
                            break;
                        case 2:
                            c2.Visible = swq.Data.GetBoolean(row["CustomState"], false);
                            tbxCustom2.Width = Unit.Pixel((int)row["CustomWidth"]);
                            labCustom2.Text = row["CustomName"].ToString();
                            break;
                        case 3:
                            c3.Visible = swq.Data.GetBoolean(row["CustomState"], false);
                            tbxCustom3.Width = Unit.Pixel((int)row["CustomWidth"]);
                            labCustom3.Text = row["CustomName"].ToString();
                            break;
                        case 4:
                            c4.Visible = swq.Data.GetBoolean(row["CustomState"], false);
                            tbxCustom4.Width = Unit.Pixel((int)row["CustomWidth"]);
                            labCustom4.Text = row["CustomName"].ToString();
                            break;
                        case 5:
                            c5.Visible = swq.Data.GetBoolean(row["CustomState"], false);
                            tbxCustom5.Width = Unit.Pixel((int)row["CustomWidth"]);
                            labCustom5.Text = row["CustomName"].ToString();
                            break;
                    }
                }

                cbxSMS.Checked = true;
                // BillItemID must name an existing bill item: its first row's Amount becomes the
                // default total lessons.
                int stuClassID = int.Parse(Request.QueryString["BillItemID"]);
                DataTable dtStuClass = db.Bill.GetBillItem(stuClassID);
                decimal lessons = (decimal)dtStuClass.Rows[0]["Amount"];
                tbxLessons.Text = lessons.ToString();
                tbxDateAndTime.Text = cDateTime.Now.ToString();
                SetNowDateTime(tbxDateAndTime.Text);

                DataTable dtCourses = db.Course.GetCourse(int.Parse(Request.QueryString["ProductID"]));
                // The course list is bound from the single course named by ProductID, so the
                // purchased course is the one preselected.
                ddlCourse.DataSource = dtCourses; //点击订单上的【选班】之后，自动匹配该课程
                ddlClassroom.DataSource = swq.Cache.Fill(swq.Cache.GetClassroom(), Rs.Strings.请选择);
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                ddlPostSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                ddlTeacher.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), swq.FilterUsers ? "IsTeacher=1" : "", Rs.Strings.请选择);
                ddlHeadTeacher.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), swq.FilterUsers ? "IsTeacher=1" : "", " ");
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                // The page-level DataBind binds every data source assigned above in one pass.
                DataBind();

                // Any existing class for this product and student replaces the announcement with a
                // renewal hint. The return URL is passed through LinkUrl before being placed in
                // the href.
                DataTable dtStuClass2 = db.StuClass.GetStuClass(int.Parse(Request.QueryString["ProductID"]), int.Parse(Request.QueryString["StudentID"]), false);
                if (dtStuClass2.Rows.Count > 0)
                {
                    sb = new StringBuilder();
                    sb.AppendFormat("发现学员曾经购买过此课程，如果现在是续费，建议您回到上级选择“选择已选班级”。 <a href='{0}'>【点击返回】</a>", LinkUrl(Request.QueryString["geturl"]));
                    Ann1.Text = sb.ToString();
                }

                // A course with a positive LessonMinute fixes the minutes and locks the box;
                // otherwise the user must enter them.
                if (swq.Tools.GetInt(dtCourses.Rows[0]["LessonMinute"]) > 0)
                {
                    tbxLessonMinute.Text = dtCourses.Rows[0]["LessonMinute"].ToString();
                    tbxLessonMinute.Enabled = false;
                }
                else
                {
                    tbxLessonMinute.Enabled = true;
                }

                // Called by hand so the classroom list is filtered for the preselected campus; no
                // postback has occurred yet.
                ddlSchool_SelectedIndexChanged(ddlSchool, new EventArgs());

                tbxClassID.Text = db.Class.GetMaxClassID(cDateTime.Now.Year).ToString();
                DataTable dtStudent = db.Student.GetStudent(int.Parse(Request.QueryString["StudentID"]));

                // Class numbers shorter than 8 characters give "course(student)". For an 8-digit
                // number ending in 0015, Substring(4, 4) yields 15, giving "course" + two-digit
                // year + "-15(student)班".
                if (tbxClassID.Text.Trim().Length < 8)
                {
                    tbxClassName.Text = ddlCourse.SelectedItem.Text+
                        string.Format("({0})", dtStudent.Rows[0]["StudentName"]);
                }
                else
                {
                    tbxClassName.Text =ddlCourse.SelectedItem.Text+
                        string.Format("{0}-{1}({2})", cDateTime.Now.ToString("yy"), int.Parse(tbxClassID.Text.Trim().Substring(4, 4)), dtStudent.Rows[0]["StudentName"])+"班";
                }
            }
        }

        /// <summary>
        /// Returns an attribute-encoded link or an empty string. Empty input, unparseable input,
        /// and absolute URLs whose scheme is not http or https all yield "". A relative string with
        /// a colon before any '/', '?' or '#' also yields "". For example "a/b:c" is kept, while
        /// "x:y" is dropped.
        /// </summary>
        private static string LinkUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return "";
            url = url.Trim();
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out uri)) return "";
            if (uri.IsAbsoluteUri)
            {
                if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) return "";
            }
            else
            {
                int colon = url.IndexOf(':');
                if (colon >= 0 && url.IndexOfAny(new char[] { '/', '?', '#' }, 0, colon) < 0) return "";
            }
            return HttpUtility.HtmlAttributeEncode(url);
        }

        protected void ddlSchool_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Campus value 0 is the placeholder. In that case the classroom list keeps its last
            // binding instead of being filtered.
            if (int.Parse(ddlSchool.SelectedValue) > 0)
            {
                ddlClassroom.DataSource = swq.Cache.Fill(swq.Cache.GetClassroom(), "SchoolID=" + ddlSchool.SelectedValue, Rs.Strings.请选择);
                ddlClassroom.DataBind();
            }
        }

        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            // Every failing check below adds its own message, so the user sees all missing fields
            // at once.
            Message msg = new Message(true);

            if (tbxClassID.Text.Trim() == "") msg.Add(Rs.Messages.请输入班号);
            if (tbxClassName.Text.Trim() == "") msg.Add(Rs.Messages.请输入班名);
            if (ddlCourse.SelectedItem == null || ddlCourse.SelectedItem.Value == "0") msg.Add(Rs.Messages.请选择课程);
            if (ddlTeacher.SelectedValue == "0") msg.Add(Rs.Messages.请选择主讲老师);
            if (ddlSchool.SelectedItem == null || ddlSchool.SelectedItem.Value == "0") msg.Add(Rs.Messages.请选择校区);
            if (ddlClassroom.SelectedItem == null || ddlClassroom.SelectedItem.Value == "0") msg.Add(Rs.Messages.请选择教室);
            if (swq.Tools.GetDecimal(tbxLessons.Text) == 0) msg.Add(Rs.Messages.请输入总课时);
            if (swq.Tools.GetInt(tbxLessonMinute.Text) == 0) msg.Add(Rs.Messages.请输入课时分钟数);
            if (tbxStartDate.Text.Trim() == "") msg.Add(Rs.Messages.请选择开课日期);

            if (ddlUser.SelectedValue == "0") msg.Add(Rs.Messages.请选择录入员);
            if (ddlPostSchool.SelectedItem == null || ddlPostSchool.SelectedItem.Value == "0") msg.Add(Rs.Messages.请选择报名点);

            // Trial installations cap the total class count; the cap applies only when no ClassID
            // is in the query.
            if (swq.VersionType == VersionType.Trial && string.IsNullOrEmpty(Request.QueryString["ClassID"]))
            {
                if (db.GetCount("Class") >= swq.MaxClassCount) msg.Add(Rs.Messages.班级数超);
            }

            // The class is created only when CallValidate returns true for the messages gathered
            // above.
            if (msg.CallValidate())
            {
                VerifyPost();

                // Blank or non-numeric sign-in time boxes become -1.
                Kernel.ClassSignInTimeSet autoSet = new Kernel.ClassSignInTimeSet(
                    int.Parse(ddlAutoAbsent.SelectedValue),
                    int.Parse(ddlAbsentDepleteLesson.SelectedValue),
                    int.Parse(ddlLeaveDepleteLesson.SelectedValue),
                    int.Parse(ddlAutoAttendLD.SelectedValue),
                    int.Parse(ddlAutoAttendLessons.SelectedValue),
                    swq.Tools.GetInt(tbxUpStart.Text.Trim(), -1),
                    swq.Tools.GetInt(tbxUpEndAndDownStart.Text.Trim(), -1),
                    swq.Tools.GetInt(tbxDownEnd.Text.Trim(), -1)
                );


                // The class number is recomputed from GetMaxClassID at submit time rather than
                // read from tbxClassID.
                int classID = db.Class.GetMaxClassID(cDateTime.Now.Year);
                // The first argument is the ServiceID looked up from the BillItem row. A head
                // teacher value of 0 falls back to the lead teacher's ID and name. Blank end and
                // expiry dates are passed through AllowDBNull.
                int newClassID = StuClassManager.InsertOneClassTran(//添加一门事务性的操作，包括班级信息类操作、子班类操作
                    swq.Data.GetInt32(db.GetValue("BillItem", "ServiceID", "BillItemID", int.Parse(Request.QueryString["BillItemID"]))), int.Parse(Request.QueryString["StudentID"]), //课时包：消费明细的 ServiceID
                    classID, tbxClassName.Text.Trim(),
                    int.Parse(ddlCourse.SelectedValue), ddlCourse.SelectedItem.Text, 1, //班级信息表 课程名称、班数（此处强制为1）
                    int.Parse(ddlTeacher.SelectedValue), ddlTeacher.SelectedItem.Text, //班级信息表 主讲老师名称、ID
                    int.Parse(ddlHeadTeacher.SelectedValue) == 0 ? int.Parse(ddlTeacher.SelectedValue) : int.Parse(ddlHeadTeacher.SelectedValue), //班级信息表  班主任ID
                    int.Parse(ddlHeadTeacher.SelectedValue) == 0 ? ddlTeacher.SelectedItem.Text : ddlHeadTeacher.SelectedItem.Text, //班级信息表 班主任
                    swq.Tools.ToDBC(tbxTimeRule.Text), //班级信息表 时间安排规则
                    int.Parse(ddlClassroom.SelectedValue), ddlClassroom.SelectedItem.Text, tbxStartDate.Text, swq.Tools.AllowDBNull(swq.Tools.GetDayMaxTime(tbxEndDate.Text.Trim())),
                    1, swq.Tools.GetDecimal(tbxLessons.Text), swq.Tools.AllowDBNull(swq.Tools.GetDayMaxTime(tbxExpiryDate.Text)), 
                    swq.Tools.GetInt(tbxLessonMinute.Text), swq.Tools.GetDecimal(tbxLessonFee.Text), 
                    swq.Tools.GetDecimal(tbxTALessonFee.Text), tbxCustom1.Text.Trim(), 
                    tbxCustom2.Text.Trim(), tbxCustom3.Text.Trim(), tbxCustom4.Text.Trim(), tbxCustom5.Text.Trim(), 
                    autoSet.SID, int.Parse(ddlAutoAbsent.SelectedValue), int.Parse(ddlAutoAttendLD.SelectedValue), 
                    "", int.Parse(ddlSchool.SelectedValue), ddlSchool.SelectedItem.Text, GetNowDateTime(tbxDateAndTime.Text), DBNull.Value,
                    int.Parse(ddlContinueReg.SelectedValue), int.Parse(ddlPostSchool.SelectedValue), ddlPostSchool.SelectedItem.Text, 
                    int.Parse(ddlUser.SelectedValue), ddlUser.SelectedItem.Text);


                //更新字典
                string newDictionary = string.Format("{0}‖1", tbxTimeRule.Text.Trim());
                // The time rule is stored with a "‖1" suffix. The dictionary cache is then dropped
                // so the next read picks up the new entry.
                db.Dictionary.setDictionary(newDictionary);
                swq.Cache.RemoveCache("caDictionary");

                //发送短信
                if (cbxSMS.Checked) swq.SystemMsg.Event_StuClass(classID, swq.Tools.GetInt(Request.QueryString["StudentID"]));
                // Redirects through topUrl to the student's class list for the StudentID in the
                // query.
                swq.Web.Goto("topUrl", string.Format("StuClass.aspx?StudentID={0}", Request.QueryString["StudentID"]));
            }
        }
    }

}
