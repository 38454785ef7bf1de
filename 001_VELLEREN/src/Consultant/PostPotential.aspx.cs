/*
 * Registers a new consultation prospect, or edits an existing one when the PotentialID query
 * string is present. Page_Load checks purviews, binds the dropdowns from cache and shows the
 * configured custom fields. It then prefills the form from a student record (StudentID query) or
 * from the stored prospect. btnDetect_Click looks up prospects and students that match the entered
 * name and contact details and decides whether btnPost may be used; for a new entry btnPost starts
 * disabled, so detection has to run first. btnPost_Click validates the form, repeats the duplicate
 * lookup when repeat consultation is off, inserts or updates the record, writes the school and
 * class text to the dictionary, drops the cached dictionary and returns to PotentialList.aspx.
 */
namespace VELLEREN.Consultant
{
    using VELLEREN.Kernel;
    using static VELLEREN.SafeConverter;
    using System;
    using System.Data;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    /// <summary>
    /// Page code-behind built on autoUserInfo, whose base members UserInfo and toRewritePage are
    /// used below for role checks and for redirecting to the rewritten form.
    /// </summary>
    public class PostPotential : autoUserInfo
    {
        protected RadioButtonList rblSex;
        protected TextBox tbxPotentialName;
        protected HtmlForm Form1;
        protected ScriptManager ScriptManager1;
        protected HtmlLink linkStyle;
        protected UpdatePanel up;
        protected DropDownList ddlMedia;
        protected DropDownList ddlStatus;
        protected DropDownList ddlGather;
        protected DropDownList ddlUser;
        protected DropDownList ddlCourse;
        /// <summary>
        /// Next reply date is passed through swq.Tools.AllowDBNull when saved, and an empty stored
        /// value is shown as an empty box.
        /// </summary>
        protected TextBox tbxNextReplyDate;
        protected TextBox tbxFreeTimes;
        protected TextBox tbxGatherers;
        protected TextBox tbxRemark;
        /// <summary>
        /// Birthday text is converted with swq.Tools.GetBirthday when saved and shown with
        /// DateFormat "d" when edited.
        /// </summary>
        protected TextBox tbxBirthday;
        protected TextBox tbxTimeRule;
        protected TextBox tbxTel;
        protected TextBox tbxPhone;
        protected TextBox tbxTel1;
        protected TextBox tbxTel2;
        protected TextBox tbxTel3;
        protected TextBox tbxQQ;
        protected TextBox tbxWeiXin;
        protected TextBox tbxEmail;
        protected TextBox tbxHomeAddress;
        protected TextBox tbxPostCode;
        protected TextBox tbxSchool;
        protected DropDownList ddlGrade;
        protected TextBox tbxClass;
        protected TextBox tbxCustom1;
        protected TextBox tbxCustom2;
        protected TextBox tbxCustom3;
        protected TextBox tbxCustom4;
        protected TextBox tbxCustom5;
        /// <summary>
        /// Entry date and time; the handlers read it through GetNowDateTime and parse it with
        /// DateTime.Parse as the reference date for the PreDays duplicate window, so text that
        /// cannot be parsed throws there.
        /// </summary>
        protected TextBox tbxDateAndTime;
        protected TextBox tbxAppellation;
        /// <summary>
        /// Optional student number; when empty, DBNull is saved, and its integer value is used to
        /// drop the matching student from the duplicate list in btnPost_Click.
        /// </summary>
        protected TextBox tbxStudentID;
        /// <summary>
        /// Campus list; value "0" counts as no selection in btnPost_Click.
        /// </summary>
        protected DropDownList ddlSchool;

        /// <summary>
        /// Builds the duplicate report shown before posting: prospects within swq.PreDays of the
        /// entry date plus students with the same name or contact details, minus the record being
        /// edited.
        /// </summary>
        protected void btnDetect_Click(object sender, EventArgs e)
        {
            // Clears the previous report so that repeated clicks do not pile up old lines.
            this.lbxVMsg.Items.Clear();
            DataTable potential = VELLEREN.Kernel.PotentialManager.Repeat.GetPotential(this.tbxPotentialName.Text.Trim(), this.tbxTel.Text.Trim(), this.tbxPhone.Text.Trim(), this.tbxTel1.Text.Trim(), this.tbxTel2.Text.Trim(), this.tbxTel3.Text.Trim(), this.tbxEmail.Text.Trim(), this.tbxQQ.Text.Trim(), swq.PreDays, DateTime.Parse(GetNowDateTime(this.tbxDateAndTime.Text)));
            // The student lookup gets an empty string as its last argument, so no student is
            // excluded at this stage.
            DataTable student = VELLEREN.Kernel.StudentManager.Repeat.GetStudent(this.tbxPotentialName.Text.Trim(), this.tbxTel.Text.Trim(), this.tbxPhone.Text.Trim(), this.tbxTel1.Text.Trim(), this.tbxTel2.Text.Trim(), this.tbxTel3.Text.Trim(), this.tbxEmail.Text.Trim(), this.tbxQQ.Text.Trim(), "");
            // When editing, the prospect being edited would always match itself, so its row is
            // removed before counting; int.Parse throws on a non-numeric PotentialID.
            if (!string.IsNullOrEmpty(Request.QueryString["PotentialID"]))
            {
                int key = int.Parse(Request.QueryString["PotentialID"]);
                // DataRowCollection.Find looks up the row by the table's primary key and returns
                // null when no row has that key.
                DataRow row = potential.Rows.Find(key);
                if (row != null)
                {
                    potential.Rows.Remove(row);
                }
            }
            // With no matches at all, posting is allowed at once.
            if ((potential.Rows.Count + student.Rows.Count) == 0)
            {
                this.labDetectMsg.Text = "未发现重复信息。";
                this.btnPost.Enabled = true;
            }
            else
            {
                this.labDetectMsg.Text = string.Format("发现重复信息，咨询{0}条，正式{1}条。", potential.Rows.Count, student.Rows.Count);
                // When RepeatConsult is off, only student matches still allow posting: with 0
                // prospects and 2 students the button is enabled, while with 1 prospect and 2
                // students it keeps its current state and the label reads "consultation 1, formal
                // 2".
                if (!swq.RepeatConsult)
                {
                    if (potential.Rows.Count == 0)
                    {
                        this.btnPost.Enabled = true;
                    }
                }
                else
                {
                    // When RepeatConsult is on, duplicates are only reported and never block
                    // posting.
                    this.btnPost.Enabled = true;
                }
            }
            // One line per matching prospect with its consultant name, then one per matching
            // student with the student number and consultant.
            foreach (DataRow row2 in potential.Rows)
            {
                this.lbxVMsg.Items.Add(string.Format("潜在学员：{0} 顾问：{1}", row2["PotentialName"], (string)row2["TrueName"]));
            }
            foreach (DataRow row3 in student.Rows)
            {
                this.lbxVMsg.Items.Add(string.Format("正式学员：{0} 学号：{1} 顾问：{2}", row3["StudentName"], row3["StudentID"], row3["ConsultantName"].ToString()));
            }
        }

        /// <summary>
        /// Collects every validation error into one Message, and saves only when
        /// message.CallValidate() returns true.
        /// </summary>
        protected void btnPost_Click(object sender, EventArgs e)
        {
            Message message = new Message();
            // A missing selection or the "0" item both count as no campus chosen; course and media
            // are checked the same way.
            if ((this.ddlSchool.SelectedItem == null) || (this.ddlSchool.SelectedItem.Value == "0"))
            {
                message.Add(Messages.请选择校区);
            }
            if (this.tbxDateAndTime.Text.Trim() == "")
            {
                message.Add(Messages.请输入日期);
            }
            if ((this.ddlMedia.SelectedItem == null) || (this.ddlMedia.SelectedItem.Value == "0"))
            {
                message.Add(Messages.请选择获知广告的方式);
            }
            if ((this.ddlCourse.SelectedItem == null) || (this.ddlCourse.SelectedItem.Value == "0"))
            {
                message.Add(Messages.请选择课程);
            }
            // The entry user is checked through SelectedValue only, against the "0" item.
            if (this.ddlUser.SelectedValue == "0")
            {
                message.Add(Messages.请选择录入员);
            }
            // At least one of Tel and Phone must be filled; the other contact fields are optional.
            if ((this.tbxTel.Text.Trim() == "") && (this.tbxPhone.Text.Trim() == ""))
            {
                message.Add(Messages.电话或手机至少填写一个);
            }
            // Same "0" check for the customer status, with the message written inline.
            if (this.ddlStatus.SelectedValue == "0")
            {
                message.Add("请选择客户状态！");
            }
            // With RepeatConsult off, the duplicate lookup runs again on every post, because the
            // state left by btnDetect_Click is not trusted at save time; this lookup passes the
            // contact fields untrimmed.
            if (!swq.RepeatConsult)
            {
                DataTable potential = VELLEREN.Kernel.PotentialManager.Repeat.GetPotential(this.tbxPotentialName.Text.Trim(), this.tbxTel.Text, this.tbxPhone.Text, this.tbxTel1.Text, this.tbxTel2.Text, this.tbxTel3.Text, this.tbxEmail.Text, this.tbxQQ.Text, swq.PreDays, DateTime.Parse(GetNowDateTime(this.tbxDateAndTime.Text)));
                DataTable student = VELLEREN.Kernel.StudentManager.Repeat.GetStudent(this.tbxPotentialName.Text.Trim(), this.tbxTel.Text, this.tbxPhone.Text, this.tbxTel1.Text, this.tbxTel2.Text, this.tbxTel3.Text, this.tbxEmail.Text, this.tbxQQ.Text, "");
                // As in btnDetect_Click, the prospect being edited is removed so that it is not
                // reported as its own duplicate.
                if (!string.IsNullOrEmpty(Request.QueryString["PotentialID"]))
                {
                    int key = int.Parse(Request.QueryString["PotentialID"]);
                    DataRow row = potential.Rows.Find(key);
                    if (row != null)
                    {
                        potential.Rows.Remove(row);
                    }
                }
                // 学号栏所填的学员即本条咨询的学员（老学员再咨询、已报名的咨询），不算重复
                foreach (DataRow self in student.Select("StudentID = " + swq.Tools.GetInt(this.tbxStudentID.Text.Trim(), 0))) student.Rows.Remove(self);
                // Both branches add the same summary and detail lines to the Message that also
                // holds the validation errors.
                if (Request.QueryString["PotentialID"] == null)
                {
                    if ((potential.Rows.Count + student.Rows.Count) > 0)
                    {
                        message.Add(string.Format("发现重复信息，咨询{0}条，正式{1}条。", potential.Rows.Count, student.Rows.Count));
                    }
                    foreach (DataRow row2 in potential.Rows)
                    {
                        message.Add(string.Format("潜在学员：{0} 顾问：{1}", row2["PotentialName"], (string)row2["TrueName"]));
                    }
                    foreach (DataRow row3 in student.Rows)
                    {
                        message.Add(string.Format("正式学员：{0} 学号：{1} 顾问：{2}", row3["StudentName"], row3["StudentID"], row3["ConsultantName"].ToString()));
                    }
                }
                else
                {
                    if ((potential.Rows.Count + student.Rows.Count) > 0)
                    {
                        message.Add(string.Format("发现重复信息，咨询{0}条，正式{1}条。", potential.Rows.Count, student.Rows.Count));
                    }
                    foreach (DataRow row4 in potential.Rows)
                    {
                        message.Add(string.Format("潜在学员：{0} 顾问：{1}", row4["PotentialName"], (string)row4["TrueName"]));
                    }
                    foreach (DataRow row5 in student.Rows)
                    {
                        message.Add(string.Format("正式学员：{0} 学号：{1} 顾问：{2}", row5["StudentName"], row5["StudentID"], row5["ConsultantName"].ToString()));
                    }
                }
            }
            // Save happens only when CallValidate returns true; otherwise the page stays as it is.
            if (message.CallValidate())
            {
                // No PotentialID in the query string means a new record.
                if (Request.QueryString["PotentialID"] == null)
                {
                    this.VerifyPost();
                    // Contact fields go through swq.Tools.ToDBC, the grade is saved by its item
                    // text, and media, status, gatherer, user and campus are saved both as id and
                    // as shown text; int.Parse on the selected values throws if an item value is
                    // not numeric.
                    bool flag = VELLEREN.db.Potential.InsertPotentialTran(this.tbxPotentialName.Text.Trim(), int.Parse(this.ddlCourse.SelectedItem.Value), this.ddlCourse.SelectedItem.Text, 0, GetNowDateTime(this.tbxDateAndTime.Text), int.Parse(this.rblSex.SelectedItem.Value), this.tbxAppellation.Text.Trim(), this.tbxFreeTimes.Text.Trim(), swq.Tools.GetBirthday(this.tbxBirthday.Text.Trim(), ""), int.Parse(this.ddlOldStudent.SelectedValue), this.tbxStudentID.Text.Trim() == "" ? DBNull.Value : (object)this.tbxStudentID.Text, swq.Tools.ToDBC(this.tbxTel.Text.Trim()), swq.Tools.ToDBC(this.tbxPhone.Text.Trim()), swq.Tools.ToDBC(this.tbxTel1.Text.Trim()), swq.Tools.ToDBC(this.tbxTel2.Text.Trim()), swq.Tools.ToDBC(this.tbxTel3.Text.Trim()), swq.Tools.ToDBC(this.tbxQQ.Text.Trim()), swq.Tools.ToDBC(this.tbxWeiXin.Text.Trim()), swq.Tools.ToDBC(this.tbxEmail.Text.Trim()), this.tbxHomeAddress.Text.Trim(), swq.Tools.ToDBC(this.tbxPostCode.Text), this.tbxSchool.Text.Trim(), this.ddlGrade.SelectedItem.Text.Trim(), this.tbxClass.Text.Trim(), this.tbxCustom1.Text.Trim(), this.tbxCustom2.Text.Trim(), this.tbxCustom3.Text.Trim(), this.tbxCustom4.Text.Trim(), this.tbxCustom5.Text.Trim(), this.tbxTimeRule.Text.Trim(), int.Parse(this.ddlMedia.SelectedItem.Value), this.ddlMedia.SelectedItem.Text, int.Parse(this.ddlStatus.SelectedItem.Value), this.ddlStatus.SelectedItem.Text, this.tbxRemark.Text, swq.Tools.AllowDBNull(this.tbxNextReplyDate.Text), this.tbxGatherers.Text.Trim(), int.Parse(this.ddlGather.SelectedValue), this.ddlGather.SelectedItem.Text, int.Parse(this.ddlUser.SelectedValue), this.ddlUser.SelectedItem.Text, Convert.ToInt32(this.ddlSchool.SelectedItem.Value), this.ddlSchool.SelectedItem.Text, 0);
                    // On failure nothing is written to the dictionary and no redirect happens.
                    if (flag)
                    {
                        // Builds text‖number pairs joined by ';'; with school "No.1 Middle" and
                        // class "C3" it gives "No.1 Middle‖8;‖3;C3‖4", where 8 and 4 are the same
                        // numbers Page_Load passes to setDictionary for tbxSchool and tbxClass.
                        string str = string.Format("{0}‖8;{1}‖3;{2}‖4", this.tbxSchool.Text.Trim(), "", this.tbxClass.Text.Trim());
                        VELLEREN.db.Dictionary.setDictionary(str);
                        // The cached dictionary is removed so that the new school and class
                        // entries show up on the next load.
                        swq.Cache.RemoveCache("caDictionary");
                        swq.Web.Goto("PotentialList.aspx");
                    }
                }
                else
                {
                    // The edit purview is checked again here because Page_Load checks it only on
                    // the first request, not on this postback.
                    DataTable current = db.Potential.GetPotential(swq.Tools.GetInt(Request.QueryString["PotentialID"]));
                    if (current.Rows.Count != 0)
                    {
                        int currentSchoolID = 0;
                        // When ConsultantAcrossSchool is on, school 0 is passed instead of the
                        // record's SchoolID.
                        if (!swq.ConsultantAcrossSchool)
                        {
                            currentSchoolID = (int)current.Rows[0]["SchoolID"];
                        }
                        this.CallPurview((int)current.Rows[0]["UserID"], currentSchoolID, (DateTime)current.Rows[0]["InsertTime"], Purviews.客服_顾问_潜在学员编辑);
                    }
                    // Update takes the same values as the insert, except that the entry date is
                    // passed as the raw box text and the last argument is the PotentialID to
                    // update.
                    bool flag2 = VELLEREN.db.Potential.UpdatePotentialTran(this.tbxPotentialName.Text.Trim(), int.Parse(this.ddlCourse.SelectedItem.Value), this.ddlCourse.SelectedItem.Text, this.tbxDateAndTime.Text, int.Parse(this.rblSex.SelectedItem.Value), this.tbxAppellation.Text.Trim(), this.tbxFreeTimes.Text.Trim(), swq.Tools.GetBirthday(this.tbxBirthday.Text.Trim(), ""), int.Parse(this.ddlOldStudent.SelectedValue), this.tbxStudentID.Text.Trim() == "" ? DBNull.Value : (object)this.tbxStudentID.Text, swq.Tools.ToDBC(this.tbxTel.Text.Trim()), swq.Tools.ToDBC(this.tbxPhone.Text.Trim()), swq.Tools.ToDBC(this.tbxTel1.Text.Trim()), swq.Tools.ToDBC(this.tbxTel2.Text.Trim()), swq.Tools.ToDBC(this.tbxTel3.Text.Trim()), swq.Tools.ToDBC(this.tbxQQ.Text.Trim()), swq.Tools.ToDBC(this.tbxWeiXin.Text.Trim()), swq.Tools.ToDBC(this.tbxEmail.Text.Trim()), this.tbxHomeAddress.Text.Trim(), swq.Tools.ToDBC(this.tbxPostCode.Text), this.tbxSchool.Text.Trim(), this.ddlGrade.SelectedItem.Text.Trim(), this.tbxClass.Text.Trim(), this.tbxCustom1.Text.Trim(), this.tbxCustom2.Text.Trim(), this.tbxCustom3.Text.Trim(), this.tbxCustom4.Text.Trim(), this.tbxCustom5.Text.Trim(), this.tbxTimeRule.Text.Trim(), int.Parse(this.ddlMedia.SelectedItem.Value), this.ddlMedia.SelectedItem.Text, int.Parse(this.ddlStatus.SelectedItem.Value), this.ddlStatus.SelectedItem.Text, this.tbxRemark.Text, swq.Tools.AllowDBNull(this.tbxNextReplyDate.Text), this.tbxGatherers.Text.Trim(), int.Parse(this.ddlGather.SelectedValue), this.ddlGather.SelectedItem.Text, int.Parse(this.ddlUser.SelectedValue), this.ddlUser.SelectedItem.Text, Convert.ToInt32(this.ddlSchool.SelectedItem.Value), this.ddlSchool.SelectedItem.Text, int.Parse(Request.QueryString["PotentialID"]));
                    if (flag2)
                    {
                        string str2 = string.Format("{0}‖8;{1}‖3;{2}‖4", this.tbxSchool.Text.Trim(), "", this.tbxClass.Text.Trim());
                        VELLEREN.db.Dictionary.setDictionary(str2);
                        swq.Cache.RemoveCache("caDictionary");
                        // Only the update path writes a system log entry, with UserEvent.Update.
                        swq.Web.InsertSysLog(UserEvent.Update);
                        swq.Web.Goto("PotentialList.aspx");
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every request: the version redirect, the purview group check, the calendar
        /// scripts and the dictionary hookup always run, while list binding and prefilling run only
        /// on the first request.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            VersionType versionType = swq.VersionType;
            // In the Advanced version with RewritePotentialForm on, control moves to the rewritten
            // form through base.toRewritePage.
            if (versionType == VersionType.Advanced)
            {
                if (swq.RewritePotentialForm)
                {
                    base.toRewritePage();
                }
            }
            this.CallPurviewGroup(PurviewGroup.咨询报名权限);
            // Users without this purview cannot change the entry date, so it stays at the value
            // set below.
            if (!this.IsPurview(Purviews.其它_普通用户_允许修改录入日期))
            {
                this.tbxDateAndTime.Enabled = false;
            }
            swq.JScript.swCalendar();
            swq.JScript.wpCalendar();
            // Opens the calendar when the next-reply box gets focus.
            this.tbxNextReplyDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            // Hooks the class and school boxes to dictionary lists 4 and 8, the same numbers used
            // in the string written after saving.
            swq.Web.setDictionary(this.tbxClass, 4);
            swq.Web.setDictionary(this.tbxSchool, 8);
            // Page.postEventArgumentID names the __EVENTARGUMENT form field; a postback with one
            // of the codes below rebinds just that dropdown from cache, even on postbacks.
            string str = base.Request.Params.Get(postEventArgumentID);
            if (!string.IsNullOrEmpty(str))
            {
                switch (str)
                {
                    case "sxmt":
                        this.ddlMedia.DataSource = swq.Cache.Fill(swq.Cache.GetMedia(), Strings.请选择);
                        this.ddlMedia.DataBind();
                        break;

                    case "sxkc":
                        this.ddlCourse.DataSource = swq.Cache.Fill(swq.Cache.GetPotCourse(), Strings.请选择);
                        this.ddlCourse.DataBind();
                        break;

                    case "sxzt":
                        this.ddlStatus.DataSource = swq.Cache.Fill(swq.Cache.GetStatus(), Strings.请选择);
                        this.ddlStatus.DataBind();
                        break;
                }
            }
            // Everything below binds and prefills only on the first request, so that posted values
            // are not overwritten.
            if (!base.IsPostBack)
            {
                // Opened from a student: name and contact details are copied, old student is set
                // to "1", and the student number is locked to that student; Rows[0] requires the
                // lookup to return a row.
                if (!string.IsNullOrEmpty(Request.QueryString["StudentID"]))
                {
                    DataTable student = db.Student.GetStudent(int.Parse(Request.QueryString["StudentID"]));
                    this.tbxPotentialName.Text = student.Rows[0]["StudentName"].ToString();
                    this.tbxAppellation.Text = student.Rows[0]["Appellation"].ToString();
                    this.tbxTel.Text = student.Rows[0]["Tel"].ToString();
                    this.tbxPhone.Text = student.Rows[0]["Phone"].ToString();
                    this.tbxQQ.Text = student.Rows[0]["QQ"].ToString();
                    this.tbxEmail.Text = student.Rows[0]["Email"].ToString();
                    this.ddlOldStudent.SelectedValue = "1";
                    this.tbxStudentID.Text = student.Rows[0]["StudentID"].ToString();
                    this.ddlOldStudent.Enabled = false;
                    this.tbxStudentID.Enabled = false;
                    // Without role 3, the copied name and phone cannot be changed.
                    if (!base.UserInfo.PurviewRoleContains(3))
                    {
                        this.tbxPotentialName.Enabled = false;
                        this.tbxPhone.Enabled = false;
                    }
                }
                // Each custom field row configures one of the five optional rows by CustomIndex;
                // any other index is ignored.
                DataTable listData = db.CustomFields.GetCustomFields("Potential");
                foreach (DataRow row in listData.Rows)
                {
                    switch ((int)row["CustomIndex"])
                    {
                        case 1:
                            // GetBoolean with default false hides the row when CustomState cannot
                            // be read as true; new Unit(int) sets the width in pixels.
                            this.c1.Visible = swq.Data.GetBoolean(row["CustomState"], false);
                            this.tbxCustom1.Width = new Unit((int)row["CustomWidth"]);
                            this.labCustom1.Text = row["CustomName"].ToString();
                            break;

                        case 2:
                            this.c2.Visible = swq.Data.GetBoolean(row["CustomState"], false);
                            this.tbxCustom2.Width = new Unit((int)row["CustomWidth"]);
                            this.labCustom2.Text = row["CustomName"].ToString();
                            break;

                        case 3:
                            this.c3.Visible = swq.Data.GetBoolean(row["CustomState"], false);
                            this.tbxCustom3.Width = new Unit((int)row["CustomWidth"]);
                            this.labCustom3.Text = row["CustomName"].ToString();
                            break;

                        case 4:
                            this.c4.Visible = swq.Data.GetBoolean(row["CustomState"], false);
                            this.tbxCustom4.Width = new Unit((int)row["CustomWidth"]);
                            this.labCustom4.Text = row["CustomName"].ToString();
                            break;

                        case 5:
                            this.c5.Visible = swq.Data.GetBoolean(row["CustomState"], false);
                            this.tbxCustom5.Width = new Unit((int)row["CustomWidth"]);
                            this.labCustom5.Text = row["CustomName"].ToString();
                            break;
                    }
                }
                // Each list is filled from cache with a leading caption item; btnPost_Click treats
                // value "0" as no choice.
                this.ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Strings.请选择);
                this.ddlCourse.DataSource = swq.Cache.Fill(swq.Cache.GetPotCourse(), Strings.请选择);
                this.ddlStatus.DataSource = swq.Cache.Fill(swq.Cache.GetStatus(), Strings.请选择);
                // With MediaDef on, the media caption is empty instead of the please-select text.
                this.ddlMedia.DataSource = swq.Cache.Fill(swq.Cache.GetMedia(), swq.MediaDef ? "" : Strings.请选择);
                this.ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Strings.请选择);
                // The gatherer list uses a single space as its caption and is not validated when
                // saving.
                this.ddlGather.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), " ");
                this.ddlSchool.DataBind();
                this.ddlCourse.DataBind();
                this.ddlStatus.DataBind();
                this.ddlMedia.DataBind();
                this.ddlUser.DataBind();
                this.ddlGather.DataBind();
                // Only users in user group 1 can change the customer status.
                if (!UserInfo.UserGroupContains(1))
                {
                    this.ddlStatus.Enabled = false;
                }
                // New entry: checks the register purview, defaults sex to "0", the date to now and
                // status to "1", and keeps btnPost disabled until btnDetect_Click enables it.
                if (Request.QueryString["PotentialID"] == null)
                {
                    this.CallPurview(Purviews.客服_顾问_潜在学员登记);
                    this.rblSex.Items.FindByValue("0").Selected = true;
                    this.tbxDateAndTime.Text = cDateTime.Now.ToString();
                    // Stores the shown time through SetNowDateTime; the click handlers read it
                    // back through GetNowDateTime with the box text.
                    SetNowDateTime(this.tbxDateAndTime.Text);
                    this.ddlStatus.SelectedValue = "1";
                    this.btnPost.Enabled = false;
                }
                else
                {
                    // Edit: GetInt reads the PotentialID; if no row comes back, the form stays
                    // empty and no edit purview check runs here.
                    DataTable table3 = db.Potential.GetPotential(swq.Tools.GetInt(Request.QueryString["PotentialID"]));
                    if (table3.Rows.Count != 0)
                    {
                        int consultantID = 0;
                        // Like the save path, school 0 is passed when ConsultantAcrossSchool is
                        // on.
                        if (!swq.ConsultantAcrossSchool)
                        {
                            consultantID = (int)table3.Rows[0]["SchoolID"];
                        }
                        this.CallPurview((int)table3.Rows[0]["UserID"], consultantID, (DateTime)table3.Rows[0]["InsertTime"], Purviews.客服_顾问_潜在学员编辑);
                        swq.Web.Selected(this.ddlCourse, table3.Rows[0]["CourseID"]);
                        this.tbxPotentialName.Text = table3.Rows[0]["PotentialName"].ToString();
                        swq.Web.Selected(this.rblSex, table3.Rows[0]["Sex"]);
                        swq.Web.Selected(this.ddlOldStudent, table3.Rows[0]["OldStudent"]);
                        this.tbxAppellation.Text = table3.Rows[0]["Appellation"].ToString();
                        this.tbxFreeTimes.Text = table3.Rows[0]["FreeTimes"].ToString();
                        this.tbxBirthday.Text = swq.Tools.DateFormat(table3.Rows[0]["Birthday"], "d");
                        this.tbxTimeRule.Text = table3.Rows[0]["TimeRule"].ToString();
                        this.tbxStudentID.Text = table3.Rows[0]["StudentID"].ToString();
                        this.tbxTel.Text = table3.Rows[0]["Tel"].ToString();
                        this.tbxPhone.Text = table3.Rows[0]["Phone"].ToString();
                        this.tbxTel1.Text = table3.Rows[0]["Tel1"].ToString();
                        this.tbxTel2.Text = table3.Rows[0]["Tel2"].ToString();
                        this.tbxTel3.Text = table3.Rows[0]["Tel3"].ToString();
                        this.tbxQQ.Text = table3.Rows[0]["QQ"].ToString();
                        this.tbxWeiXin.Text = table3.Rows[0]["WeiXin"].ToString();
                        this.tbxEmail.Text = table3.Rows[0]["Email"].ToString();
                        this.tbxHomeAddress.Text = table3.Rows[0]["HomeAddress"].ToString();
                        this.tbxPostCode.Text = table3.Rows[0]["PostCode"].ToString();
                        this.tbxSchool.Text = table3.Rows[0]["School"].ToString();
                        // The grade value is passed twice, along with true.
                        swq.Web.Selected(this.ddlGrade, table3.Rows[0]["Grade"], table3.Rows[0]["Grade"], true);
                        this.tbxClass.Text = table3.Rows[0]["Class"].ToString();
                        this.tbxCustom1.Text = table3.Rows[0]["Custom1"].ToString();
                        this.tbxCustom2.Text = table3.Rows[0]["Custom2"].ToString();
                        this.tbxCustom3.Text = table3.Rows[0]["Custom3"].ToString();
                        this.tbxCustom4.Text = table3.Rows[0]["Custom4"].ToString();
                        this.tbxCustom5.Text = table3.Rows[0]["Custom5"].ToString();
                        this.tbxRemark.Text = table3.Rows[0]["Remark"].ToString();
                        // Only a DateTime value is formatted, so a DBNull next reply date shows as
                        // an empty box.
                        this.tbxNextReplyDate.Text = table3.Rows[0]["NextReplyDate"] is DateTime ? ((DateTime)table3.Rows[0]["NextReplyDate"]).ToString("d") : "";
                        // Convert.ToDateTime reformats the stored entry date as full date-and-time
                        // text for the box.
                        this.tbxDateAndTime.Text = Convert.ToDateTime(table3.Rows[0]["DateAndTime"]).ToString();
                        this.tbxGatherers.Text = table3.Rows[0]["Gatherers"].ToString();
                        // These selections also pass a HistoryKeys value alongside the stored id.
                        swq.Web.Selected(this.ddlMedia, table3.Rows[0]["MediaID"], HistoryKeys.MediaID);
                        swq.Web.Selected(this.ddlStatus, table3.Rows[0]["StatusID"], HistoryKeys.StatusID);
                        swq.Web.Selected(this.ddlSchool, table3.Rows[0]["SchoolID"], HistoryKeys.SchoolID);
                        swq.Web.Selected(this.ddlGather, table3.Rows[0]["GatherID"], HistoryKeys.UserID);
                        swq.Web.Selected(this.ddlUser, table3.Rows[0]["UserID"], HistoryKeys.UserID);
                    }
                }
            }
        }

        protected HtmlGenericControl __mt_labBack;
        protected HtmlTableRow trOldStudent;
        /// <summary>
        /// Old student flag; it is locked to "1" when the page is opened from a student.
        /// </summary>
        protected DropDownList ddlOldStudent;
        /// <summary>
        /// c1 to c5 are the table rows of the five custom fields, and their visibility comes from
        /// CustomState.
        /// </summary>
        protected HtmlTableRow c1;
        protected Label labCustom1;
        protected HtmlTableRow c2;
        protected Label labCustom2;
        protected HtmlTableRow c3;
        protected Label labCustom3;
        protected HtmlTableRow c4;
        protected Label labCustom4;
        protected HtmlTableRow c5;
        protected Label labCustom5;
        protected Button btnDetect;
        protected Label labDetectMsg;
        /// <summary>
        /// Save button; disabled for new entries until btnDetect_Click allows posting.
        /// </summary>
        protected Button btnPost;
        /// <summary>
        /// Shows one line per duplicate found by btnDetect_Click, and is cleared on each detection.
        /// </summary>
        protected ListBox lbxVMsg;
        protected VELLEREN.UserCol.Dictionary Dictionary1;
    }
}
