/*
 * Code-behind for a page that creates a class for one student, identified by the StudentID query
 * value, optionally tied to one of that student's usable course records. Page_Load runs the
 * permission calls, wires client-side calendars and handles refresh requests keyed by the
 * post-back argument. On the first request it also fills every list, the custom-field rows and the
 * default values. The ddlStuCourse choice drives SetTotalLessons, SetEnabled and BindCourse, which
 * limit the selectable courses by the record's UseScope and end in AutoName. btnSubmit_Click
 * collects every validation message first, then passes all form values to
 * StuClassManager.InsertOneClassTran, saves the time rule, and either redirects or calls back to
 * the parent window.
 */
using System;
using System.Text;
using System.Data;
using static VELLEREN.db;
using VELLEREN.Kernel;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Register
{
    /// <summary>
    /// 给学员报名
    /// </summary>
    public class PostOneClass : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.ScriptManager ScriptManager1;
        protected VELLEREN.UserCol.Ann Ann1;
        protected System.Web.UI.WebControls.DropDownList ddlStuType;
        protected System.Web.UI.WebControls.DropDownList ddlStuCourse;
        protected System.Web.UI.WebControls.TextBox tbxLessons;
        protected System.Web.UI.WebControls.TextBox tbxUnitPrice;
        protected System.Web.UI.HtmlControls.HtmlTableRow trExpiryDate;
        protected System.Web.UI.WebControls.TextBox tbxExpiryDate;
        protected System.Web.UI.WebControls.TextBox tbxDateAndTime;
        protected System.Web.UI.WebControls.TextBox tbxClassID;
        protected System.Web.UI.WebControls.CheckBox cbxAutoID;
        protected System.Web.UI.WebControls.TextBox tbxClassName;
        protected System.Web.UI.WebControls.DropDownList ddlCourseType;
        protected System.Web.UI.WebControls.DropDownList ddlCourse;
        protected VELLEREN.UserCol.SimpleCode SimpleCode2;
        protected System.Web.UI.WebControls.TextBox tbxStartDate;
        protected System.Web.UI.WebControls.TextBox tbxEndDate;
        protected System.Web.UI.WebControls.DropDownList ddlTeacher;
        protected VELLEREN.UserCol.SimpleCode SimpleCode1;
        protected System.Web.UI.HtmlControls.HtmlTableRow trHeadTeacher;
        protected System.Web.UI.WebControls.DropDownList ddlHeadTeacher;
        protected VELLEREN.UserCol.SimpleCode SimpleCode3;
        protected System.Web.UI.WebControls.TextBox tbxTimeRule;
        protected System.Web.UI.WebControls.DropDownList ddlSchool;
        protected System.Web.UI.WebControls.DropDownList ddlClassroom;
        protected System.Web.UI.WebControls.Label labSeatimgMsg;
        protected System.Web.UI.WebControls.TextBox tbxLessonMinute;
        protected System.Web.UI.WebControls.TextBox tbxLessonFee;
        protected System.Web.UI.WebControls.TextBox tbxTALessonFee;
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
        protected System.Web.UI.HtmlControls.HtmlTable tbSet;
        protected System.Web.UI.WebControls.DropDownList ddlAutoAbsent;
        protected System.Web.UI.WebControls.DropDownList ddlAbsentDepleteLesson;
        protected System.Web.UI.WebControls.DropDownList ddlLeaveDepleteLesson;
        protected System.Web.UI.WebControls.TextBox tbxUpStart;
        protected System.Web.UI.WebControls.TextBox tbxUpEndAndDownStart;
        protected System.Web.UI.WebControls.TextBox tbxDownEnd;
        protected System.Web.UI.WebControls.DropDownList ddlAutoAttendLD;
        protected System.Web.UI.WebControls.DropDownList ddlAutoAttendLessons;
        protected System.Web.UI.WebControls.DropDownList ddlSourceClass;
        protected System.Web.UI.WebControls.DropDownList ddlContinueReg;
        protected System.Web.UI.WebControls.DropDownList ddlPostSchool;
        protected System.Web.UI.WebControls.DropDownList ddlUser;
        protected System.Web.UI.WebControls.CheckBox cbxSMS;
        protected System.Web.UI.WebControls.Button btnSubmit;
        protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
        protected System.Web.UI.UpdatePanel up;
        protected VELLEREN.UserCol.Dictionary Dictionary1;

        #region 载入页时事件
        protected void Page_Load(object sender, EventArgs e)
        {
            // The permission calls come first, so they run before any control is set up on every
            // request, including post-backs.
            CallPurviewGroup(PurviewGroup.咨询报名权限);
            CallPurview(Purviews.客服_前台文员_学员选班登记);

            // The calendar script and the onfocus/onchange attributes are attributes, not view
            // state, so they are re-added on every request rather than only on the first load.
            swq.JScript.wpCalendar();
            swq.Web.setDictionary(tbxTimeRule, 1);

            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxExpiryDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            ddlTeacher.Attributes.Add("onchange", "GetTID(this.value);");

            // Hides the last row of tbSet on every request; later code never makes it visible
            // again.
            tbSet.Rows[tbSet.Rows.Count - 1].Visible = false;

            // The post-back argument lets client script ask for one list to be reloaded: "sxkc"
            // reloads courses, "sxfl" reloads course types and "sxjs" reloads classrooms. Any
            // other value, or no value at all, falls through without a change.
            string post = Request.Params.Get(postEventArgumentID);
            if (!String.IsNullOrEmpty(post))
            {
                switch (post)
                {
                    case "sxkc":
                        //刷新可用课程
                        ddlCourse.DataSource = swq.Cache.FillSchoolCourses(UserInfo, "", Rs.Strings.请选择);
                        ddlCourse.DataBind();
                        break;
                    case "sxfl":
                        //刷新课程分类
                        ddlCourseType.DataSource = swq.Cache.FillSchoolCourseType(UserInfo, "", Rs.Strings.请选择);
                        ddlCourseType.DataBind();
                        break;
                    case "sxjs":
                        //刷新教室
                        ddlClassroom.DataSource = swq.Cache.Fill(swq.Cache.GetClassroom(),
                            UserInfo.SchoolID != 0 ? "SchoolID=" + UserInfo.SchoolID : "", Rs.Strings.请选择);
                        ddlClassroom.DataBind();
                        break;
                }
            }
            //录入日期
            if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
            {
                // Without this permission the entry date keeps the value set on first load and
                // cannot be edited.
                tbxDateAndTime.Enabled = false;
            }
            //允许用户自定义ID
            if (!swq.CustomID)
            {
                // When custom IDs are off, the auto-ID checkbox is both disabled and hidden, so
                // its Checked state stays at whatever the markup gives it.
                cbxAutoID.Enabled = false;
                cbxAutoID.Visible = false;
            }
            //根据系统设置隐藏结课日期
            if (swq.MaxDateMaxLesson == 0 || swq.MaxDateMaxLesson == 2)
            {
                // The expiry-date row is shown only when MaxDateMaxLesson is neither 0 nor 2, for
                // example 1.
                trExpiryDate.Visible = false;
            }

            //班级设置表单
            if (!IsPostBack)
            {
                //载入未使用课时的消费
                DataTable dtStuCourse = StuCourseManager.GetUsableStuCourse(
                    int.Parse(Request.QueryString["StudentID"]), 0, 0);
                // The first entry has value "0", and every later step treats 0 as "no course
                // record": SetEnabled unlocks lessons, price and expiry, BindCourse clears the
                // course list, and AutoName may unlock lessons.
                ddlStuCourse.Items.Add(new System.Web.UI.WebControls.ListItem("无-(从钱包扣款)", "0"));
                foreach (DataRow r in dtStuCourse.Rows)
                {
                    // Each entry shows title, remaining lessons and scope text, with StuCourseID
                    // as its value. Example: Title "Piano", Remainder 10 gives "Piano(余课10)-"
                    // followed by the UseScope text.
                    ddlStuCourse.Items.Add(new System.Web.UI.WebControls.ListItem(string.Format("{0}(余课{1})-{2}", r["Title"].ToString(),
                        r["Remainder"].ToString(), swq.Web.UseScopeText((int)r["UseScope"])), r["StuCourseID"].ToString()));
                }
                StringBuilder sbAnn = new StringBuilder();
                // The notice links to the classroom page only when no classroom rows exist;
                // otherwise Ann1 gets an empty string.
                if (swq.Cache.GetClassroom().Rows.Count == 0)
                {
                    sbAnn.AppendFormat("<a href='{0}'>开班前请先创建教室</a>。", "../Class/Classroom.aspx");
                }
                Ann1.Text = sbAnn.ToString();

                trHeadTeacher.Visible = swq.HeadTeacher;

                #region 自定义
                // Only CustomIndex values 1 to 5 map to a row; other indexes are ignored. A row
                // whose index is not returned keeps its markup visibility. For each matched index,
                // CustomState sets visibility (false when GetBoolean falls back), CustomWidth sets
                // the textbox width and CustomName sets the label.
                DataTable dt = CustomFields.GetCustomFields("Class");
                foreach (DataRow dr in dt.Rows)
                {
                    switch ((int)dr["CustomIndex"])
                    {
                        case 1:
                            c1.Visible = swq.Data.GetBoolean(dr["CustomState"], false);
                            tbxCustom1.Width = (int)dr["CustomWidth"];
                            labCustom1.Text = dr["CustomName"].ToString();
                            break;
                        case 2:
                            c2.Visible = swq.Data.GetBoolean(dr["CustomState"], false);
                            tbxCustom2.Width = (int)dr["CustomWidth"];
                            labCustom2.Text = dr["CustomName"].ToString();
                            break;
                        case 3:
                            c3.Visible = swq.Data.GetBoolean(dr["CustomState"], false);
                            tbxCustom3.Width = (int)dr["CustomWidth"];
                            labCustom3.Text = dr["CustomName"].ToString();
                            break;
                        case 4:
                            c4.Visible = swq.Data.GetBoolean(dr["CustomState"], false); ;
                            tbxCustom4.Width = (int)dr["CustomWidth"];
                            labCustom4.Text = dr["CustomName"].ToString();
                            break;
                        case 5:
                            c5.Visible = swq.Data.GetBoolean(dr["CustomState"], false); ;
                            tbxCustom5.Width = (int)dr["CustomWidth"];
                            labCustom5.Text = dr["CustomName"].ToString();
                            break;
                    }
                }
                #endregion
                cbxSMS.Checked = true;
                // The same text is passed to SetNowDateTime and is later read back through
                // GetNowDateTime(tbxDateAndTime.Text) in btnSubmit_Click, so both calls must see
                // the same field.
                tbxDateAndTime.Text = cDateTime.Now.ToString();
                SetNowDateTime(tbxDateAndTime.Text);
                // These DataSource assignments only take effect through the page-wide DataBind
                // that follows. When swq.FilterUsers is set, both teacher lists are limited to
                // IsTeacher=1. The head-teacher list uses a blank first entry instead of the usual
                // prompt.
                ddlCourseType.DataSource = swq.Cache.FillSchoolCourseType(UserInfo, "", Rs.Strings.请选择);
                ddlClassroom.DataSource = swq.Cache.Fill(swq.Cache.GetClassroom(), Rs.Strings.请选择);
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                ddlPostSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                ddlTeacher.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(),
                    swq.FilterUsers ? "IsTeacher=1" : "", Rs.Strings.请选择);
                ddlHeadTeacher.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(),
                    swq.FilterUsers ? "IsTeacher=1" : "", " ");
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                //基本信息
                DataBind();

                //可选择的转班班级
                int StudentId = int.Parse(Request.QueryString["StudentID"]);
                // The source-class list is bound after the page DataBind. The blank entry with
                // value "0" is inserted only after its own DataBind, so the bind does not clear
                // it. On submit, "0" becomes DBNull.
                ddlSourceClass.DataSource = db.StuClass.GetStuClass(0, StudentId);
                ddlSourceClass.DataBind();
                // The next two handler calls run the change logic for the initial selections: the
                // classroom list is filtered by the first school, and course type, courses,
                // lessons and name are set from the first ddlStuCourse entry, which has value "0".
                ddlSourceClass.Items.Insert(0, new System.Web.UI.WebControls.ListItem(" ", "0"));
                //刷新教室
                ddlSchool_SelectedIndexChanged(ddlSchool, new EventArgs());
                //刷新课程类型与课程刷新
                ddlStuCourse_SelectedIndexChanged(ddlStuCourse, new EventArgs());

                //建议的编号
                tbxClassID.Text = db.Class.GetMaxClassID(cDateTime.Now.Year).ToString();
                DataTable dtStudent = Student.GetStudent(int.Parse(Request.QueryString["StudentID"]));

            }
        }
        #endregion

        #region 自动编号事件
        protected void cbxAutoID_CheckedChanged(object sender, EventArgs e)
        {
            // Checking auto-ID locks the class number box. On submit, the number typed there is
            // then replaced by a fresh GetMaxClassID value for the current year.
            if (cbxAutoID.Checked)
            { tbxClassID.Enabled = false; }
            else
            { tbxClassID.Enabled = true; }
        }
        #endregion

        #region 校区树事件
        protected void ddlSchool_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The classroom list is refiltered only for a school value above 0. Selecting the
            // prompt leaves the list as it was, either the full list or the last filter used.
            if (int.Parse(ddlSchool.SelectedValue) > 0)
            {
                ddlClassroom.DataSource = swq.Cache.Fill(swq.Cache.GetClassroom(), "SchoolID=" + ddlSchool.SelectedValue, Rs.Strings.请选择);
                ddlClassroom.DataBind();
            }
        }
        #endregion

        #region 创建班级
        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            // Each check below only adds a message and none returns early, so all missing fields
            // are reported together before anything is written.
            Message msg = new Message();

            // The class number must be non-blank. When auto-ID is off it must also parse as an
            // int. Example: "abc" with auto-ID off adds the message, but with auto-ID on it
            // passes, because the number is generated later.
            if (tbxClassID.Text.Trim() == "" || (!cbxAutoID.Checked && !int.TryParse(tbxClassID.Text, out _))) { msg.Add(Rs.Messages.请输入班号); }
            if (tbxClassName.Text.Trim() == "") { msg.Add(Rs.Messages.请输入班名); }

            if (ddlCourse.SelectedItem == null || ddlCourse.SelectedItem.Value == "0") msg.Add(Rs.Messages.请选择课程);
            if (ddlTeacher.SelectedValue == "0") { msg.Add(Rs.Messages.请选择主讲老师); }
            if (ddlSchool.SelectedItem == null || ddlSchool.SelectedItem.Value == "0") { msg.Add(Rs.Messages.请选择校区); }
            if (ddlClassroom.SelectedItem == null || ddlClassroom.SelectedItem.Value == "0") { msg.Add(Rs.Messages.请选择教室); }

            // A zero result counts as missing. Total lessons are read as decimal and minutes as
            // int, so "0.5" lessons passes this check.
            if (swq.Tools.GetDecimal(tbxLessons.Text, 0) == 0) { msg.Add(Rs.Messages.请输入总课时); }
            if (swq.Tools.GetInt(tbxLessonMinute.Text) == 0) { msg.Add(Rs.Messages.请输入课时分钟数); }

            if (tbxStartDate.Text.Trim() == "") { msg.Add(Rs.Messages.请选择开课日期); }
            if (ddlUser.SelectedValue == "0") { msg.Add(Rs.Messages.请选择录入员); }
            if (ddlPostSchool.SelectedItem == null || ddlPostSchool.SelectedItem.Value == "0") { msg.Add(Rs.Messages.请选择报名点); }

            //班级数量限制
            if (swq.VersionType == VersionType.Trial && string.IsNullOrEmpty(Request.QueryString["ClassID"]))
            {
                // The class-count limit is checked only for the trial version and only when no
                // ClassID query value is present. It compares db.GetCount("Class") against
                // swq.MaxClassCount, so reaching the maximum blocks the new class.
                if (!(db.GetCount("Class") < swq.MaxClassCount))
                {
                    msg.Add(Rs.Messages.班级数超);
                }
            }

            // Nothing below runs unless msg.CallValidate() returns true.
            if (msg.CallValidate())
            {
                // VerifyPost runs before any value is parsed or written.
                VerifyPost();

                // A missing selection or value "0" sends DBNull as the source class; any other
                // selection sends the selected value as a string.
                object SourceClassID = DBNull.Value;
                if (ddlSourceClass.SelectedItem == null || ddlSourceClass.SelectedValue == "0")
                { SourceClassID = DBNull.Value; }
                else
                {
                    SourceClassID = ddlSourceClass.SelectedValue;
                }


                // 统一创建SID
                ClassSignInTimeSet setUp = new ClassSignInTimeSet(
                    int.Parse(ddlAutoAbsent.SelectedValue),
                    int.Parse(ddlAbsentDepleteLesson.SelectedValue),
                    int.Parse(ddlLeaveDepleteLesson.SelectedValue),
                    int.Parse(ddlAutoAttendLD.SelectedValue),
                    int.Parse(ddlAutoAttendLessons.SelectedValue),
                    swq.Tools.GetInt(tbxUpStart.Text.Trim(), -1),
                    swq.Tools.GetInt(tbxUpEndAndDownStart.Text.Trim(), -1),
                    swq.Tools.GetInt(tbxDownEnd.Text.Trim(), -1)
                    );

                //不自动编号则已输入为主
                int ClassID = cbxAutoID.Checked ? db.Class.GetMaxClassID(cDateTime.Now.Year) : int.Parse(tbxClassID.Text);
                // When auto-ID is checked, the class number is taken from GetMaxClassID at submit
                // time; otherwise it comes from the validated text. The head teacher falls back to
                // the lecturer's ID and name when its list value is 0. The end date and expiry
                // date pass through GetDayMaxTime and AllowDBNull. setUp.SID carries the
                // attendance settings, and its three time fields get -1 as GetInt's second
                // argument.
                int NewClassID = StuClassManager.InsertOneClassTran(
                    int.Parse(ddlStuCourse.SelectedValue)
                    , int.Parse(Request.QueryString["StudentID"])
                    , ClassID
                    , tbxClassName.Text.Trim()
                    , int.Parse(ddlCourse.SelectedValue)
                    , ddlCourse.SelectedItem.Text
                    , 1, int.Parse(ddlTeacher.SelectedValue)
                    , ddlTeacher.SelectedItem.Text
                    , (int.Parse(ddlHeadTeacher.SelectedValue) == 0 ? int.Parse(ddlTeacher.SelectedValue) : int.Parse(ddlHeadTeacher.SelectedValue))
                    , (int.Parse(ddlHeadTeacher.SelectedValue) == 0 ? ddlTeacher.SelectedItem.Text : ddlHeadTeacher.SelectedItem.Text)
                    , swq.Tools.ToDBC(tbxTimeRule.Text), int.Parse(ddlClassroom.SelectedValue)
                    , ddlClassroom.SelectedItem.Text, tbxStartDate.Text
                    , swq.Tools.AllowDBNull(swq.Tools.GetDayMaxTime(tbxEndDate.Text.Trim()))
                    , 1, swq.Tools.GetDecimal(tbxLessons.Text),
                    swq.Tools.AllowDBNull(swq.Tools.GetDayMaxTime(tbxExpiryDate.Text)), swq.Tools.GetInt(tbxLessonMinute.Text),
                    swq.Tools.GetDecimal(tbxLessonFee.Text), swq.Tools.GetDecimal(tbxTALessonFee.Text),
                    tbxCustom1.Text.Trim(), tbxCustom2.Text.Trim(), tbxCustom3.Text.Trim(), tbxCustom4.Text.Trim(),
                    tbxCustom5.Text.Trim(), setUp.SID, int.Parse(ddlAutoAbsent.SelectedValue),
                    int.Parse(ddlAutoAttendLD.SelectedValue), "",
                    int.Parse(ddlSchool.SelectedValue), ddlSchool.SelectedItem.Text, GetNowDateTime(tbxDateAndTime.Text), SourceClassID,
                    int.Parse(ddlContinueReg.SelectedValue), int.Parse(ddlPostSchool.SelectedValue), ddlPostSchool.SelectedItem.Text,
                    int.Parse(ddlUser.SelectedValue), ddlUser.SelectedItem.Text
                    );


                // The time rule is saved with the suffix ‖1, matching the 1 given to setDictionary
                // for tbxTimeRule in Page_Load. The "caDictionary" cache entry is removed only
                // after the write.
                string strDict = string.Format("{0}‖1", tbxTimeRule.Text.Trim());
                db.Dictionary.setDictionary(strDict);
                swq.Cache.RemoveCache("caDictionary");

                // Runs only after the class insert, with the StudentID query value read through
                // GetInt.
                AttendManager.FingerFaceLog(swq.Tools.GetInt(Request.QueryString["StudentID"]));

                if (cbxSMS.Checked)
                {
                }
                // Without a "box" query value the page redirects to StuClass.aspx for the same
                // student, with PageIndex=2 and action=add. With one, it registers a script under
                // "__mt_setid" that calls parent.post with the new class ID.
                if (string.IsNullOrEmpty(Request.QueryString["box"]))
                {
                    swq.Web.GotoUrl(string.Format(@"StuClass.aspx?StudentID={0}&PageIndex=2&action=add", Request.QueryString["StudentID"]));
                }
                else
                {
                    swq.JScript.AddJs("__mt_setid", "parent.post(" + NewClassID + ");");
                }
            }
        }
        #endregion

        #region 课程分类联动课程
        protected void ddlCourseType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A real course type filters the courses by CourseTypeID, and the same table feeds
            // both ddlCourse and SimpleCode2. Type "0" empties ddlCourse and gives SimpleCode2
            // every course, with null as the prompt text.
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
        #endregion

        #region 选择课程自动命名班级
        /// <summary>
        /// 自动命名班级
        /// </summary>
        protected void ddlCourse_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selecting a course only re-runs AutoName, which refreshes lesson minutes, lesson
            // editability and the suggested class name.
            AutoName();
        }
        #endregion

        #region 剩余课程列表更改事件
        protected void ddlStuCourse_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The order matters. SetTotalLessons fills lessons, price and expiry; SetEnabled sets
            // which of them can be edited; BindCourse rebinds the courses and, through AutoName,
            // can override the editability of tbxLessons set just before.
            SetTotalLessons();
            SetEnabled();
            BindCourse();
        }
        #endregion

        #region 课程类型发生更改，变更相应的报名课程
        protected void ddlStuType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Changing the student type re-runs the same three steps as a course-record change,
            // because SetEnabled and AutoName read ddlStuType.
            SetTotalLessons();
            SetEnabled();
            BindCourse();
        }
        #endregion

        #region private设置剩余课时和单价
        /// <summary>
        /// 设置剩余课时
        /// </summary>
        private void SetTotalLessons()
        {
            // The fields are filled only when the selected record returns a row. For value "0"
            // with no row, they keep their previous text. Decimals are formatted with "0.##", so
            // 12.50 shows as "12.5" and 12.00 as "12".
            DataTable dtStuCourse = StuCourseManager.GetStuCourse(int.Parse(ddlStuCourse.SelectedValue));
            if (dtStuCourse.Rows.Count > 0)
            {
                tbxLessons.Text = ((decimal)dtStuCourse.Rows[0]["Lessons"]).ToString("0.##");
                tbxUnitPrice.Text = ((decimal)dtStuCourse.Rows[0]["UnitPrice"]).ToString("0.##");
                tbxExpiryDate.Text = dtStuCourse.Rows[0]["EndDate"].ToString();

            }
        }
        /// <summary>
        /// 根据课程类型设置能用性
        /// </summary>
        private void SetEnabled()
        {
            // All three fields are locked first, then unlocked case by case. With no record ("0"),
            // all three are editable. With a record, the expiry date is editable, lessons are
            // editable only for student type 2, and the unit price stays locked for every type.
            tbxLessons.Enabled = false;
            tbxUnitPrice.Enabled = false;
            tbxExpiryDate.Enabled = false;
            int iStuType = int.Parse(ddlStuType.SelectedValue);
            int iID = int.Parse(ddlStuCourse.SelectedValue);

            //选择无消费时，允许编辑报名课程
            if (iID == 0)
            {
                tbxLessons.Enabled = true;
                tbxUnitPrice.Enabled = true;
                tbxExpiryDate.Enabled = true;
            }
            else
            {
                tbxExpiryDate.Enabled = true;

                switch (iStuType)
                {
                    case 0: break;
                    case 1: break;
                    case 2:
                        tbxLessons.Enabled = true;
                        tbxExpiryDate.Enabled = true;
                        break;
                }
            }
        }
        /// <summary>
        /// 绑定课程
        /// </summary>
        private void BindCourse()
        {
            // A record ID above 0 restricts the course list by that record's UseScope. Otherwise
            // the else branch re-enables the course type and empties the course list.
            int customerCourseID = int.Parse(ddlStuCourse.SelectedValue);
            if (customerCourseID > 0)
            {
                DataTable dt = StuCourseManager.GetStuCourse(customerCourseID);
                int consumptionCourseID = (int)dt.Rows[0]["CourseID"];
                decimal consumptionUnitPrice = (decimal)dt.Rows[0]["UnitPrice"];
                int consumptionUseScope = (int)dt.Rows[0]["UseScope"];

                // UseScope 0, 1 and 2 lock the course-type list. Scope 3, or any other value,
                // leaves it as it already is; only the else branch below unlocks it.
                switch (consumptionUseScope)
                {
                    case 0: ddlCourseType.Enabled = false; break;
                    case 1: ddlCourseType.Enabled = false; break;
                    case 2: ddlCourseType.Enabled = false; break;
                    case 3: break;
                }

                // Copy gives a separate table, so the deletions below do not alter the table
                // returned by FillSchoolCourses.
                DataTable dtCourse = swq.Cache.FillSchoolCourses(UserInfo, "", "").Copy();
                int courseID;

                // Scope 1 keeps only the record's own course. Scope 2 deletes a course only when
                // both its CourseID and its UnitPrice differ from the record's, so a course that
                // matches either one stays. Example: record course 5 at 100 keeps course 7 at 100.
                // Every other scope keeps all courses.
                foreach (DataRow course in dtCourse.Rows)
                {
                    courseID = (int)course["CourseID"];
                    decimal coursePrice = (decimal)course["UnitPrice"];
                    int courseTypeID = (int)course["CourseTypeID"];

                    switch (consumptionUseScope)
                    {
                        case 1:
                            if (consumptionCourseID != courseID)
                            {
                                course.Delete();
                            }
                            break;
                        case 2:
                            if (consumptionCourseID != courseID && consumptionUnitPrice != coursePrice)
                            {
                                course.Delete();
                            }
                            break;
                    }
                }
                // AcceptChanges drops the rows marked deleted, so the bind below sees only the
                // kept courses.
                dtCourse.AcceptChanges();

                //绑定课程
                ddlCourse.DataSource = dtCourse;
                ddlCourse.DataBind();
                SimpleCode2.DataSource = dtCourse;
                // The record's course is preselected. When it ends up with a non-"0" value, its
                // CourseTypeID is looked up and selected in ddlCourseType under
                // HistoryKeys.CourseTypeID.
                swq.Web.Selected(ddlCourse, consumptionCourseID);

                if (ddlCourse.SelectedValue != "0")
                {
                    int ctid = (int)pi.db.getValue(String.Format(@"select CourseTypeID from Course where CourseID={0}", int.Parse(ddlCourse.SelectedValue)));
                    swq.Web.Selected(ddlCourseType, ctid, HistoryKeys.CourseTypeID);
                }

                // The name is refreshed only when at least one course row is left after filtering.
                if (dtCourse.Rows.Count > 0)
                {
                    //刷新班名
                    AutoName();
                }
            }
            else
            {
                // Items.Clear runs before binding to null, so ddlCourse ends up empty and
                // SimpleCode2 gets no data.
                ddlCourseType.Enabled = true;

                ddlCourse.Items.Clear();
                ddlCourse.DataSource = null;
                ddlCourse.DataBind();
                SimpleCode2.DataSource = null;
            }
        }
        /// <summary>
        /// 自动命名班级
        /// </summary>
        private void AutoName()
        {
            // AutoName does nothing when no course is selected or the selected value is not above
            // 0.
            if (ddlCourse.SelectedItem == null) return;

            if (int.Parse(ddlCourse.SelectedValue) > 0)
            {
                // When the course's first row has a positive LessonMinute, that value is copied
                // into the minutes box and the box is locked; otherwise the box is unlocked and
                // its text is kept.
                DataTable dt = db.Course.GetCourse(int.Parse(ddlCourse.SelectedValue));

                //如果标准课课程启用，则读取标准课课程课时分钟数
                if (swq.Tools.GetInt(dt.Rows[0]["LessonMinute"]) > 0)
                {
                    tbxLessonMinute.Text = dt.Rows[0]["LessonMinute"].ToString();
                    tbxLessonMinute.Enabled = false;
                }
                else
                {
                    tbxLessonMinute.Enabled = true;
                }

                //如果调班，则不允许编辑课时数
                if (string.IsNullOrEmpty(Request.QueryString["ClassID"]))
                {
                    // Without a ClassID query value, lessons are editable only for no course
                    // record ("0") or student type "2"; with a ClassID value they are always
                    // locked.
                    tbxLessons.Enabled = ddlStuCourse.SelectedValue == "0" || ddlStuType.SelectedValue == "2";
                }
                else
                {
                    tbxLessons.Enabled = false;
                }

                //如果编号已设置，则绑定班名
                if (tbxClassID.Text.Trim().Length >= 8 && int.TryParse(tbxClassID.Text.Trim().Substring(4, 4), out int no))
                {
                    // Builds the name as course text + two-digit year + "-" + the four characters
                    // after the first four of the class number, parsed as int so leading zeros
                    // drop. Example: number "12340015" gives 15, so the name is the course text,
                    // the year digits, then "-15个人班". A non-digit in those four characters leaves
                    // the name as it is.
                    tbxClassName.Text = ddlCourse.SelectedItem.Text + string.Format("{0}-{1}", cDateTime.Now.ToString("yy"), no) + "个人班";
                }
            }
        }
        #endregion

    }
}
