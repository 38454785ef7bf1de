/*
 * Serves a mobile form for registering a new prospective student or editing an existing one; the
 * presence of the PotentialID query string chooses edit mode. On the first request, Page_Load
 * fills the dropdowns and the custom-field rows. In edit mode it also checks the permission for
 * that record and copies the stored row into the controls. btnDetect_Click searches for matching
 * prospects and enrolled students and decides whether btnPost becomes usable; in new mode the post
 * button starts disabled, so detection has to run before saving. btnPost_Click collects validation
 * messages, repeats the duplicate search unless repeat consultations are allowed, then inserts or
 * updates the record, stores the typed school and class as dictionary entries and returns to
 * PotentialList.aspx.
 */
using Rs = VELLEREN.SafeConverter;
namespace VELLEREN.Mobile.Consultant
{
    using System;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using Unit = System.Web.UI.WebControls.Unit;
    using static VELLEREN.db;
    using VELLEREN.UserCol;
    using VELLEREN.Mobile.User_Col;
    using VELLEREN.Kernel;

    public partial class PostPotential : m.autoUserInfo
    {
        protected HtmlLink mobileCss;
        protected HtmlForm Form1;
        protected VELLEREN.Mobile.User_Col.col_Header col_Header1;
        protected ScriptManager ScriptManager1;
        protected TextBox tbxPotentialName;
        protected RadioButtonList rblSex;
        protected TextBox tbxAppellation;
        protected TextBox tbxFreeTimes;
        protected TextBox tbxBirthday;
        protected DropDownList ddlOldStudent;
        protected TextBox tbxStudentID;
        protected DropDownList ddlSchool;
        protected TextBox tbxDateAndTime;
        protected DropDownList ddlCourse;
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
        protected ListBox lbxVMsg;
        protected Button btnDetect;
        protected Label labDetectMsg;
        /// <summary>
        /// c1 to c5 are the table rows holding the five configurable custom fields; Page_Load shows
        /// or hides them and sets their labels and widths from the custom-field settings.
        /// </summary>
        protected HtmlTableRow c1;
        protected Label labCustom1;
        protected TextBox tbxCustom1;
        protected HtmlTableRow c2;
        protected Label labCustom2;
        protected TextBox tbxCustom2;
        protected HtmlTableRow c3;
        protected Label labCustom3;
        protected TextBox tbxCustom3;
        protected HtmlTableRow c4;
        protected Label labCustom4;
        protected TextBox tbxCustom4;
        protected HtmlTableRow c5;
        protected Label labCustom5;
        protected TextBox tbxCustom5;
        protected DropDownList ddlMedia;
        protected DropDownList ddlStatus;
        protected TextBox tbxRemark;
        protected TextBox tbxNextReplyDate;
        protected DropDownList ddlGather;
        protected TextBox tbxGatherers;
        protected DropDownList ddlUser;
        protected Button btnPost;
        protected UpdatePanel up;
        protected VELLEREN.UserCol.Dictionary Dictionary1;

        /// <summary>
        /// Some steps sit outside the IsPostBack test and so run on every request, postbacks
        /// included: the rewrite hand-off, the permission checks, the calendar hooks and the
        /// dictionary bindings. Control data is loaded only on the first request and is then
        /// carried by view state.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Only the Advanced version with RewritePotentialForm set hands off to toRewritePage,
            // and it does so before any permission check or data load below.
            if (swq.VersionType == VersionType.Advanced)
            {
                if (swq.RewritePotentialForm)
                {
                    toRewritePage();
                }
            }
            CallPurviewGroup(PurviewGroup.咨询报名权限);
            // Without this permission the entry date box is read-only, so the date that gets saved
            // is the one prefilled for a new record or loaded from the stored one.
            if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期)) { tbxDateAndTime.Enabled = false; }//检查权限
            swq.JScript.wpCalendar();
            // Focus on either date box runs the client function showCalendar with the box itself
            // as argument.
            tbxBirthday.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxNextReplyDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            //==== 输入框下拉选择数据绑定
            swq.Web.setDictionary(tbxClass, 4);
            // The school and class boxes get suggestion lists under keys 8 and 4; btnPost_Click
            // later writes the typed school and class back under the same keys.
            swq.Web.setDictionary(tbxSchool, 8);

            if (!IsPostBack)
            {
                // Each settings row configures one custom row. CustomIndex picks the row,
                // CustomState sets its visibility (false when it cannot be read as a boolean),
                // CustomWidth sets the text box width in pixels and CustomName sets the label.
                // Indexes outside 1 to 5 are ignored, and CustomIndex must hold an int for the
                // cast to succeed.
                System.Data.DataTable cf = db.CustomFields.GetCustomFields("Potential");
                foreach (System.Data.DataRow dr in cf.Rows)
                {
                    switch (((int)dr["CustomIndex"]))
                    {
                        case 1:
                            c1.Visible = swq.Data.GetBoolean(dr["CustomState"], false);
                            tbxCustom1.Width = new Unit((int)dr["CustomWidth"]);
                            labCustom1.Text = dr["CustomName"].ToString();
                            break;
                        case 2:
                            c2.Visible = swq.Data.GetBoolean(dr["CustomState"], false);
                            tbxCustom2.Width = new Unit((int)dr["CustomWidth"]);
                            labCustom2.Text = dr["CustomName"].ToString();
                            break;
                        case 3:
                            c3.Visible = swq.Data.GetBoolean(dr["CustomState"], false);
                            tbxCustom3.Width = new Unit((int)dr["CustomWidth"]);
                            labCustom3.Text = dr["CustomName"].ToString();
                            break;
                        case 4:
                            c4.Visible = swq.Data.GetBoolean(dr["CustomState"], false);
                            tbxCustom4.Width = new Unit((int)dr["CustomWidth"]);
                            labCustom4.Text = dr["CustomName"].ToString();
                            break;
                        case 5:
                            c5.Visible = swq.Data.GetBoolean(dr["CustomState"], false);
                            tbxCustom5.Width = new Unit((int)dr["CustomWidth"]);
                            labCustom5.Text = dr["CustomName"].ToString();
                            break;
                        default:
                            break;
                    }
                }

                // Fill is given each cached list together with a placeholder text. The validation
                // in btnPost_Click treats the value "0" as no choice. The media list gets an empty
                // placeholder text when MediaDef is set, and the gatherer list gets a single
                // space.
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                ddlCourse.DataSource = swq.Cache.Fill(swq.Cache.GetPotCourse(), Rs.Strings.请选择);
                ddlStatus.DataSource = swq.Cache.Fill(swq.Cache.GetStatus(), Rs.Strings.请选择);
                ddlMedia.DataSource = swq.Cache.Fill(swq.Cache.GetMedia(), swq.MediaDef ? "" : Rs.Strings.请选择);
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                ddlGather.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), " ");

                ddlSchool.DataBind();
                ddlCourse.DataBind();
                ddlStatus.DataBind();
                ddlMedia.DataBind();
                ddlUser.DataBind();
                ddlGather.DataBind();

                // Users outside group 1 cannot change the status, so it keeps the value preset for
                // a new record or loaded from the stored one.
                if (UserInfo.UserGroupContains(1) == false)
                {
                    ddlStatus.Enabled = false;
                }

                // The presence of PotentialID alone selects edit mode; when it is absent, the page
                // registers a new prospect.
                if (Request.QueryString["PotentialID"] == null)
                {
                    CallPurview(Purviews.客服_顾问_潜在学员登记);//加这句的原因是，不让没有权限的人使用此页面
                    // The sex list must contain an item with value "0"; otherwise FindByValue
                    // returns null and setting Selected throws.
                    this.rblSex.Items.FindByValue("0").Selected = true;
                    // The entry time defaults to the current time from cDateTime and is also
                    // handed to SetNowDateTime. The duplicate searches and the insert read the
                    // date back through GetNowDateTime(tbxDateAndTime.Text).
                    this.tbxDateAndTime.Text = cDateTime.Now.ToString();
                    SetNowDateTime(this.tbxDateAndTime.Text);

                    this.ddlStatus.SelectedValue = "1";
                    // Saving stays off until btnDetect_Click enables it, so a new record cannot be
                    // posted without running detection first. WebControl.Enabled is kept in view
                    // state, so the setting lasts across postbacks.
                    this.btnPost.Enabled = false;

                    //默认收集人是自己
                    swq.Web.Selected(this.ddlGather, this.UserInfo.UserID);
                }
                else
                {
                    // GetInt turns the query value into the record id. When no row comes back, the
                    // form is left empty and no per-record permission check is made here.
                    System.Data.DataTable dtPotential =
                        db.Potential.GetPotential(swq.Tools.GetInt(Request.QueryString["PotentialID"]));
                    if (dtPotential.Rows.Count > 0)
                    {
                        int schoolID = 0;
                        // When ConsultantAcrossSchool is on, 0 is passed to the permission check
                        // instead of the record's school.
                        if (!swq.ConsultantAcrossSchool)
                        {
                            schoolID = (int)dtPotential.Rows[0]["SchoolID"];
                        }
                        //有编辑权限，则只接入录入时的当前权限，否则接入数据库权限      创建目的在于，不至于进去时编辑失败，但只能访问自己的客户，解决此矛盾
                        CallPurview((int)dtPotential.Rows[0]["UserID"], schoolID, (DateTime)dtPotential.Rows[0]["InsertTime"], Purviews.客服_顾问_潜在学员编辑);

                        // Each control is filled from the single returned row. ToString turns
                        // DBNull into an empty string, so null columns show as blank boxes.
                        swq.Web.Selected(this.ddlCourse, dtPotential.Rows[0]["CourseID"]);
                        this.tbxPotentialName.Text = dtPotential.Rows[0]["PotentialName"].ToString();
                        swq.Web.Selected(this.rblSex, dtPotential.Rows[0]["Sex"]);
                        swq.Web.Selected(this.ddlOldStudent, dtPotential.Rows[0]["OldStudent"]);
                        this.tbxAppellation.Text = dtPotential.Rows[0]["Appellation"].ToString();
                        this.tbxFreeTimes.Text = dtPotential.Rows[0]["FreeTimes"].ToString();
                        this.tbxBirthday.Text = swq.Tools.DateFormat(dtPotential.Rows[0]["Birthday"], "d");
                        this.tbxTimeRule.Text = dtPotential.Rows[0]["TimeRule"].ToString();
                        this.tbxStudentID.Text = dtPotential.Rows[0]["StudentID"].ToString();
                        this.tbxTel.Text = dtPotential.Rows[0]["Tel"].ToString();
                        this.tbxPhone.Text = dtPotential.Rows[0]["Phone"].ToString();
                        this.tbxTel1.Text = dtPotential.Rows[0]["Tel1"].ToString();
                        this.tbxTel2.Text = dtPotential.Rows[0]["Tel2"].ToString();
                        this.tbxTel3.Text = dtPotential.Rows[0]["Tel3"].ToString();
                        this.tbxQQ.Text = dtPotential.Rows[0]["QQ"].ToString();
                        this.tbxWeiXin.Text = dtPotential.Rows[0]["WeiXin"].ToString();
                        this.tbxEmail.Text = dtPotential.Rows[0]["Email"].ToString();
                        this.tbxHomeAddress.Text = dtPotential.Rows[0]["HomeAddress"].ToString();
                        this.tbxPostCode.Text = dtPotential.Rows[0]["PostCode"].ToString();
                        this.tbxSchool.Text = dtPotential.Rows[0]["School"].ToString();
                        swq.Web.Selected(this.ddlGrade, dtPotential.Rows[0]["Grade"], dtPotential.Rows[0]["Grade"], true);
                        this.tbxClass.Text = dtPotential.Rows[0]["Class"].ToString();
                        this.tbxCustom1.Text = dtPotential.Rows[0]["Custom1"].ToString();
                        this.tbxCustom2.Text = dtPotential.Rows[0]["Custom2"].ToString();
                        this.tbxCustom3.Text = dtPotential.Rows[0]["Custom3"].ToString();
                        this.tbxCustom4.Text = dtPotential.Rows[0]["Custom4"].ToString();
                        this.tbxCustom5.Text = dtPotential.Rows[0]["Custom5"].ToString();
                        this.tbxRemark.Text = dtPotential.Rows[0]["Remark"].ToString();
                        // NextReplyDate is shown as a short date only when it holds a DateTime;
                        // DBNull or any other value gives an empty box.
                        this.tbxNextReplyDate.Text = (dtPotential.Rows[0]["NextReplyDate"] is DateTime) ? ((DateTime)dtPotential.Rows[0]["NextReplyDate"]).ToString("d") : "";
                        // Convert.ToDateTime throws on DBNull, so the DateAndTime column must hold
                        // a date for the edit page to load.
                        this.tbxDateAndTime.Text = Convert.ToDateTime(dtPotential.Rows[0]["DateAndTime"]).ToString();

                        this.tbxGatherers.Text = dtPotential.Rows[0]["Gatherers"].ToString();
                        //方法列表框选定值
                        swq.Web.Selected(this.ddlMedia, dtPotential.Rows[0]["MediaID"], VELLEREN.HistoryKeys.MediaID);
                        swq.Web.Selected(this.ddlStatus, dtPotential.Rows[0]["StatusID"], VELLEREN.HistoryKeys.StatusID);
                        swq.Web.Selected(this.ddlSchool, dtPotential.Rows[0]["SchoolID"], VELLEREN.HistoryKeys.SchoolID);
                        swq.Web.Selected(this.ddlGather, dtPotential.Rows[0]["GatherID"], VELLEREN.HistoryKeys.UserID);
                        swq.Web.Selected(this.ddlUser, dtPotential.Rows[0]["UserID"], VELLEREN.HistoryKeys.UserID);
                    }
                }
            }
        }

        /// <summary>
        /// Every problem found is added to m instead of stopping at the first one, so the user sees
        /// all messages together. Nothing is written unless m.CallValidate() returns true.
        /// </summary>
        protected void btnPost_Click(object sender, EventArgs e)
        {
            //消息灵活组合显示
            Message m = new Message(true);
            // For the dropdowns, both a missing selection and the value "0" count as nothing
            // chosen. For example, leaving the school placeholder selected and clearing the date
            // box produces two messages at once.
            if (ddlSchool.SelectedItem == null || ddlSchool.SelectedItem.Value == "0") { m.Add(Rs.Messages.请选择校区); }
            if (tbxDateAndTime.Text.Trim() == "") { m.Add(Rs.Messages.请输入日期); }
            if (ddlMedia.SelectedItem == null || ddlMedia.SelectedItem.Value == "0") { m.Add(Rs.Messages.请选择获知广告的方式); }
            if (ddlCourse.SelectedItem == null || ddlCourse.SelectedItem.Value == "0") { m.Add(Rs.Messages.请选择课程); }
            if (ddlUser.SelectedValue == "0") { m.Add(Rs.Messages.请选择录入员); }
            // At least one of the two main phone boxes must be filled; the three extra Tel boxes
            // do not satisfy this rule.
            if (tbxTel.Text.Trim() == "" && tbxPhone.Text.Trim() == "") { m.Add(Rs.Messages.电话或手机至少填写一个); }
            if (ddlStatus.SelectedValue == "0") { m.Add("请选择客户状态！"); }

            // When RepeatConsult is off, duplicate matches are added to m as messages, so
            // m.CallValidate() below weighs them together with the field checks.
            if (!swq.RepeatConsult)
            {
                // Prospects are matched on the trimmed name, the five phone numbers, email and QQ,
                // and the search also receives swq.PreDays and the entry date. DateTime.Parse
                // throws if the date text cannot be parsed, and that happens before any message is
                // shown.
                System.Data.DataTable dtPotential = VELLEREN.Kernel.PotentialManager.Repeat.GetPotential(
                   tbxPotentialName.Text.Trim(),
                   tbxTel.Text.Trim(),
                   tbxPhone.Text.Trim(),
                   tbxTel1.Text.Trim(),
                   tbxTel2.Text.Trim(),
                   tbxTel3.Text.Trim(),
                   tbxEmail.Text.Trim(),
                   tbxQQ.Text.Trim(),
                   swq.PreDays,
                   DateTime.Parse(GetNowDateTime(tbxDateAndTime.Text))
                   );

                // Enrolled students are searched with the same trimmed name and contact values,
                // with an empty string as the last argument.
                System.Data.DataTable dtStudent = VELLEREN.Kernel.StudentManager.Repeat.GetStudent(
                    tbxPotentialName.Text.Trim(),
                    tbxTel.Text.Trim(),
                    tbxPhone.Text.Trim(),
                    tbxTel1.Text.Trim(),
                    tbxTel2.Text.Trim(),
                    tbxTel3.Text.Trim(),
                    tbxEmail.Text.Trim(),
                    tbxQQ.Text.Trim(),
                    ""
                    );

                // Rows.Find needs dtPotential to have a primary key, or it throws
                // MissingPrimaryKeyException. Only the record being edited is dropped, so an
                // edited prospect never counts as its own duplicate.
                if (!string.IsNullOrEmpty(Request.QueryString["PotentialID"]))//排除自己
                {
                    int currPID = int.Parse(Request.QueryString["PotentialID"]);
                    System.Data.DataRow currdr = dtPotential.Rows.Find(currPID);
                    if (currdr != null)
                        dtPotential.Rows.Remove(currdr);
                }
                // 学号栏所填的学员即本条咨询的学员（已报名的咨询），不算重复
                foreach (System.Data.DataRow self in dtStudent.Select("StudentID = " + swq.Tools.GetInt(tbxStudentID.Text.Trim(), 0))) dtStudent.Rows.Remove(self);


                // New and edit requests report duplicates the same way: one summary line with the
                // prospect and student counts, then one line per matching prospect and per
                // matching student. For example, one prospect and two students give a summary with
                // counts 1 and 2, followed by three detail lines.
                if (Request.QueryString["PotentialID"] == null)//判断显示
                {
                    if (dtPotential.Rows.Count + dtStudent.Rows.Count > 0)
                    {
                        m.Add(string.Format("发现重复信息，咨询{0}条，正式{1}条。", dtPotential.Rows.Count, dtStudent.Rows.Count));
                    }

                    foreach (System.Data.DataRow dr in dtPotential.Rows)
                    {
                        m.Add(string.Format("潜在学员：{0} 顾问：{1}", dr["PotentialName"], (string)dr["TrueName"]));
                    }

                    foreach (System.Data.DataRow dr in dtStudent.Rows)
                    {
                        m.Add(string.Format("正式学员：{0} 学号：{1} 顾问：{2}", dr["StudentName"], dr["StudentID"], dr["ConsultantName"].ToString()));
                    }
                }
                else
                {
                    if (dtPotential.Rows.Count + dtStudent.Rows.Count > 0)
                    {
                        m.Add(string.Format("发现重复信息，咨询{0}条，正式{1}条。", dtPotential.Rows.Count, dtStudent.Rows.Count));
                    }

                    foreach (System.Data.DataRow dr in dtPotential.Rows)
                    {
                        m.Add(string.Format("潜在学员：{0} 顾问：{1}", dr["PotentialName"], (string)dr["TrueName"]));
                    }

                    foreach (System.Data.DataRow dr in dtStudent.Rows)
                    {
                        m.Add(string.Format("正式学员：{0} 学号：{1} 顾问：{2}", dr["StudentName"], dr["StudentID"], dr["ConsultantName"].ToString()));
                    }
                }
            }

            // Both the insert and the update redirect only when the data call returns true; on
            // false the page is shown again with the entered values.
            if (m.CallValidate())
            {
                if (Request.QueryString["PotentialID"] == null)//咨询数据录入
                {
                    VerifyPost();
                    // The new record takes its entry time through GetNowDateTime. Contact fields
                    // pass through swq.Tools.ToDBC, an empty student number becomes DBNull, and
                    // the next reply date goes through AllowDBNull. The int.Parse calls need
                    // numeric values in the selected items.
                    bool b = db.Potential.InsertPotentialTran(
                        tbxPotentialName.Text.Trim(),
                        int.Parse(ddlCourse.SelectedItem.Value),
                        ddlCourse.SelectedItem.Text,
                        0,
                        GetNowDateTime(tbxDateAndTime.Text),
                        int.Parse(rblSex.SelectedItem.Value),
                        tbxAppellation.Text.Trim(),
                        tbxFreeTimes.Text.Trim(),
                        swq.Tools.GetBirthday(tbxBirthday.Text.Trim(), ""),
                        int.Parse(ddlOldStudent.SelectedValue),
                        tbxStudentID.Text.Trim() == "" ? DBNull.Value : (object)tbxStudentID.Text,
                        swq.Tools.ToDBC(tbxTel.Text.Trim()),
                        swq.Tools.ToDBC(tbxPhone.Text.Trim()),
                        swq.Tools.ToDBC(tbxTel1.Text.Trim()),
                        swq.Tools.ToDBC(tbxTel2.Text.Trim()),
                        swq.Tools.ToDBC(tbxTel3.Text.Trim()),
                        swq.Tools.ToDBC(tbxQQ.Text.Trim()),
                        swq.Tools.ToDBC(tbxWeiXin.Text.Trim()),
                        swq.Tools.ToDBC(tbxEmail.Text.Trim()),
                        tbxHomeAddress.Text.Trim(),
                        swq.Tools.ToDBC(tbxPostCode.Text),
                        tbxSchool.Text.Trim(),
                        ddlGrade.SelectedItem.Text.Trim(),
                        tbxClass.Text.Trim(),
                        tbxCustom1.Text.Trim(),
                        tbxCustom2.Text.Trim(),
                        tbxCustom3.Text.Trim(),
                        tbxCustom4.Text.Trim(),
                        tbxCustom5.Text.Trim(),
                        tbxTimeRule.Text.Trim(),
                        int.Parse(ddlMedia.SelectedItem.Value),
                        ddlMedia.SelectedItem.Text,
                        int.Parse(ddlStatus.SelectedItem.Value),
                        ddlStatus.SelectedItem.Text,
                        tbxRemark.Text,
                        swq.Tools.AllowDBNull(tbxNextReplyDate.Text),
                        tbxGatherers.Text.Trim(),
                        int.Parse(ddlGather.SelectedValue),
                        ddlGather.SelectedItem.Text,
                        int.Parse(ddlUser.SelectedValue),
                        ddlUser.SelectedItem.Text,
                        Convert.ToInt32(ddlSchool.SelectedItem.Value),
                        ddlSchool.SelectedItem.Text,
                        0);

                    if (b)
                    {
                        // The typed school and class are saved as dictionary entries under keys 8
                        // and 4, the same keys Page_Load uses for the suggestion lists, with an
                        // empty value under 3. Removing caDictionary means later reads do not use
                        // the old cached list.
                        string onDisplayValue = string.Format("{0}‖8;{1}‖3;{2}‖4", tbxSchool.Text.Trim(), "", tbxClass.Text.Trim());
                        VELLEREN.db.Dictionary.setDictionary(onDisplayValue);
                        swq.Cache.RemoveCache("caDictionary");
                        swq.Web.Goto("PotentialList.aspx");
                    }
                }
                else //咨询数据修改
                {
                    // At save time the permission check is repeated against the stored owner,
                    // school and insert time, so the edit is checked on the posted request itself
                    // and not only when the page was loaded.
                    System.Data.DataTable current = db.Potential.GetPotential(swq.Tools.GetInt(Request.QueryString["PotentialID"]));
                    if (current.Rows.Count > 0)
                    {
                        CallPurview((int)current.Rows[0]["UserID"], swq.ConsultantAcrossSchool ? 0 : (int)current.Rows[0]["SchoolID"], (DateTime)current.Rows[0]["InsertTime"], Purviews.客服_顾问_潜在学员编辑);
                    }
                    // Unlike the insert, the update passes the date box text as typed and
                    // identifies the row by the PotentialID from the query string.
                    bool b = db.Potential.UpdatePotentialTran(
                        tbxPotentialName.Text.Trim(),
                        int.Parse(ddlCourse.SelectedItem.Value),
                        ddlCourse.SelectedItem.Text,
                        tbxDateAndTime.Text,
                        int.Parse(rblSex.SelectedItem.Value),
                        tbxAppellation.Text.Trim(),
                        tbxFreeTimes.Text.Trim(),
                        swq.Tools.GetBirthday(tbxBirthday.Text.Trim(), ""),
                        int.Parse(ddlOldStudent.SelectedValue),
                        tbxStudentID.Text.Trim() == "" ? DBNull.Value : (object)tbxStudentID.Text,
                        swq.Tools.ToDBC(tbxTel.Text.Trim()),
                        swq.Tools.ToDBC(tbxPhone.Text.Trim()),
                        swq.Tools.ToDBC(tbxTel1.Text.Trim()),
                        swq.Tools.ToDBC(tbxTel2.Text.Trim()),
                        swq.Tools.ToDBC(tbxTel3.Text.Trim()),
                        swq.Tools.ToDBC(tbxQQ.Text.Trim()),
                        swq.Tools.ToDBC(tbxWeiXin.Text.Trim()),
                        swq.Tools.ToDBC(tbxEmail.Text.Trim()),
                        tbxHomeAddress.Text.Trim(),
                        swq.Tools.ToDBC(tbxPostCode.Text),
                        tbxSchool.Text.Trim(),
                        ddlGrade.SelectedItem.Text.Trim(),
                        tbxClass.Text.Trim(),
                        tbxCustom1.Text.Trim(),
                        tbxCustom2.Text.Trim(),
                        tbxCustom3.Text.Trim(),
                        tbxCustom4.Text.Trim(),
                        tbxCustom5.Text.Trim(),
                        tbxTimeRule.Text.Trim(),
                        int.Parse(ddlMedia.SelectedItem.Value),
                        ddlMedia.SelectedItem.Text,
                        int.Parse(ddlStatus.SelectedItem.Value),
                        ddlStatus.SelectedItem.Text,
                        tbxRemark.Text,
                        swq.Tools.AllowDBNull(tbxNextReplyDate.Text),
                        tbxGatherers.Text.Trim(),
                        int.Parse(ddlGather.SelectedValue),
                        ddlGather.SelectedItem.Text,
                        int.Parse(ddlUser.SelectedValue),
                        ddlUser.SelectedItem.Text,
                        Convert.ToInt32(ddlSchool.SelectedItem.Value),
                        ddlSchool.SelectedItem.Text,
                        int.Parse(Request.QueryString["PotentialID"]));

                    if (b)
                    {
                        string onDisplayValue = string.Format("{0}‖8;{1}‖3;{2}‖4", tbxSchool.Text.Trim(), "", tbxClass.Text.Trim());
                        VELLEREN.db.Dictionary.setDictionary(onDisplayValue);
                        swq.Cache.RemoveCache("caDictionary");
                        // Only the update path writes a system log entry before redirecting.
                        swq.Web.InsertSysLog(UserEvent.Update);
                        swq.Web.Goto("PotentialList.aspx");
                    }
                }
            }
        }

        /// <summary>
        /// Shows matches for the typed data in lbxVMsg and labDetectMsg and decides whether btnPost
        /// becomes usable. The contact boxes are passed untrimmed here, and the student whose
        /// number is in the student number box is not removed from the results.
        /// </summary>
        protected void btnDetect_Click(object sender, EventArgs e)
        {
            // Clearing first keeps results from earlier clicks from piling up in the list.
            lbxVMsg.Items.Clear();

            System.Data.DataTable dtPotential = VELLEREN.Kernel.PotentialManager.Repeat.GetPotential(
                tbxPotentialName.Text.Trim(),
                tbxTel.Text,
                tbxPhone.Text,
                tbxTel1.Text,
                tbxTel2.Text,
                tbxTel3.Text,
                tbxEmail.Text,
                tbxQQ.Text,
                swq.PreDays,
                DateTime.Parse(GetNowDateTime(tbxDateAndTime.Text))
                );

            System.Data.DataTable dtStudent = VELLEREN.Kernel.StudentManager.Repeat.GetStudent(
                tbxPotentialName.Text.Trim(),
                tbxTel.Text,
                tbxPhone.Text,
                tbxTel1.Text,
                tbxTel2.Text,
                tbxTel3.Text,
                tbxEmail.Text,
                tbxQQ.Text,
                ""
                );

            // As in btnPost_Click, the record being edited is removed from the prospect matches so
            // it does not count against itself.
            if (!string.IsNullOrEmpty(Request.QueryString["PotentialID"]))//排除自己
            {
                int currPID = int.Parse(Request.QueryString["PotentialID"]);
                System.Data.DataRow currdr = dtPotential.Rows.Find(currPID);
                if (currdr != null)
                    dtPotential.Rows.Remove(currdr);
            }

            // With RepeatConsult off, 0 prospects and 2 students enable posting, while 1 prospect
            // leaves the button in its earlier state (disabled in new mode). With RepeatConsult
            // on, any result enables posting.
            if (dtPotential.Rows.Count + dtStudent.Rows.Count == 0)
            {
                this.labDetectMsg.Text = "未发现重复信息。";
                btnPost.Enabled = true;
            }
            else
            {
                this.labDetectMsg.Text = string.Format("发现重复信息，咨询{0}条，正式{1}条。", dtPotential.Rows.Count, dtStudent.Rows.Count);
                if (!swq.RepeatConsult) //判断系统是否允许录入重复的咨询和正式学员
                {
                    if (dtPotential.Rows.Count == 0)
                    {
                        btnPost.Enabled = true;
                    }
                }
                else //如果允许录入重复的信息，就不显示判断错误信息
                {
                    btnPost.Enabled = true;
                }
            }


            // Detail lines are added whether or not posting was enabled, prospects first and then
            // students.
            foreach (System.Data.DataRow dr in dtPotential.Rows)
            {
                this.lbxVMsg.Items.Add(
                    string.Format("潜在学员：{0} 顾问：{1}",
                        dr["PotentialName"],
                        (string)dr["TrueName"])
                    );
            }

            foreach (System.Data.DataRow dr in dtStudent.Rows)
            {
                this.lbxVMsg.Items.Add(
                    string.Format("正式学员：{0} 学号：{1} 顾问：{2}",
                        dr["StudentName"],
                        dr["StudentID"],
                        dr["ConsultantName"].ToString())
                    );
            }
        }
    }
}
