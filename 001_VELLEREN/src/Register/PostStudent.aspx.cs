/*
 * Runs one form for two jobs: registering a new student when the query string has no StudentID,
 * and editing that student when it has one. Page_Load sets up client scripts and permission
 * checks, fills the drop-down lists on the first request, and then loads the form either from a
 * potential-customer row or from the stored student row. The selected student type decides which
 * rows are visible, through rblStudentType_SelectedIndexChanged, and whether the address
 * drop-downs start up, through RegAddressSate. btnPost_Click validates the input, reads the photo
 * through GetPhotoBytes, and inserts or updates the record. It then records fingerprint and face
 * data, refreshes the dictionary entries and redirects. Province, city and area never come from
 * server controls; they are read from the raw posted form fields ddlProvince, ddlCity and ddlArea.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Text;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using VELLEREN;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Register
{
    /// <summary>
    /// 学员报名   学员信息修改
    /// </summary>
    public class PostStudent : autoUserInfo
    {
        /// <summary>
        /// Page controls bound from the markup; only the groups whose use in the code below is not
        /// plain get their own comments.
        /// </summary>
        protected HtmlLink linkStyle;
        protected HtmlForm Form1;
        protected ScriptManager ScriptManager1;

        protected VELLEREN.UserCol.Ann Ann1;

        #region [dtr]
        /// <summary>
        /// Each tr_N row is shown or hidden by its index N. rblStudentType_SelectedIndexChanged
        /// looks up tr_0 to tr_58 by name, so every index in that range must exist as a row
        /// control.
        /// </summary>
        protected HtmlTableRow tr_4;
        protected RadioButtonList rblStudentType;
        protected Literal litStuRole;

        protected HtmlTableRow tr_0;
        protected System.Web.UI.WebControls.Image __mt_Preview;
        protected LinkButton lbnDelete;
        protected HtmlInputFile fileImage;
        /// <summary>
        /// Holds camera capture data as text with a comma-separated prefix. GetPhotoBytes decodes
        /// the part after the comma when no file was chosen, and lbnDelete_Click clears it.
        /// </summary>
        protected HiddenField imgByteString;
        /// <summary>
        /// Client-side image URL. rblStudentType_SelectedIndexChanged copies it back into the
        /// preview's src, so the preview survives a postback that rebuilds the rows.
        /// </summary>
        protected HiddenField imgUrl;

        protected HtmlTableRow tr_1;
        protected TextBox tbxStudentID;
        protected CheckBox cbxAutoID;

        protected HtmlTableRow tr_2;
        protected UpdatePanel UpdatePanel1;
        protected TextBox tbxStudentName;
        protected HyperLink hlkNameShow;
        protected RequiredFieldValidator __StudentName;

        protected HtmlTableRow tr_3;
        protected UpdatePanel UpdatePanel2;
        protected TextBox tbxPYSimple;
        protected HtmlTableRow tr_5;
        protected TextBox tbxByname;
        protected HtmlTableRow tr_6;
        protected TextBox tbxAppellation;
        protected HtmlTableRow tr_7;
        protected RadioButtonList rblSex;
        protected HtmlTableRow tr_8;
        protected TextBox tbxBirthday;
        protected HtmlTableRow tr_9;
        protected DropDownList ddlSchool;
        protected CompareValidator _ddlSchool;
        protected HtmlTableRow tr_10;
        protected TextBox tbxPassword;
        protected HtmlTableRow tr_11;
        protected TextBox tbxPoints;
        protected HtmlTableRow tr_12;
        protected TextBox tbxDateAndTime;
        protected RequiredFieldValidator _tbxDateAndTime;
        protected HtmlTableRow tr_13;
        protected TextBox tbxTel;
        protected HtmlTableRow tr_14;
        protected TextBox tbxPhone;
        protected RequiredFieldValidator __tbxPhone;
        protected HtmlTableRow tr_15;
        protected TextBox tbxTel1;
        protected HtmlTableRow tr_16;
        protected TextBox tbxTel2;
        protected HtmlTableRow tr_17;
        protected TextBox tbxTel3;
        protected HtmlTableRow tr_18;
        protected TextBox tbxQQ;
        protected HtmlTableRow tr_19;
        protected TextBox tbxWeiXin;
        protected HtmlTableRow tr_20;
        protected TextBox tbxEmail;
        protected HtmlTableRow tr_21;
        protected TextBox tbxHeight;
        protected HtmlTableRow tr_22;
        protected TextBox tbxWeight;
        protected HtmlTableRow tr_23;
        protected TextBox tbxHomeAddress;
        protected HtmlTableRow tr_24;
        protected TextBox tbxCountry;
        protected HtmlTableRow tr_25;
        protected TextBox tbxNation;
        /// <summary>
        /// Rows 26, 27 and 28 hold no server controls. RegAddressSate checks exactly these indexes
        /// to decide whether the province/city/area script starts, and their values reach the save
        /// calls through Request.Form.
        /// </summary>
        protected HtmlTableRow tr_26;
        
        protected HtmlTableRow tr_27;

        protected HtmlTableRow tr_28;
        
        protected HtmlTableRow tr_29;
        protected TextBox tbxStreet;
        protected HtmlTableRow tr_30;
        protected TextBox tbxConsignee;
        protected HtmlTableRow tr_31;
        protected TextBox tbxConsigneePhone;
        protected HtmlTableRow tr_32;
        protected TextBox tbxPostCode;
        protected HtmlTableRow tr_33;
        protected TextBox tbxSchool;
        protected HtmlTableRow tr_34;
        protected DropDownList ddlGrade;
        protected HtmlTableRow tr_35;
        protected TextBox tbxClass;
        protected HtmlTableRow tr_36;
        protected TextBox tbxCompany;
        protected HtmlTableRow tr_37;
        protected TextBox tbxHeadship;
        protected HtmlTableRow tr_38;
       protected TextBox tbxDiploma;
        protected HtmlTableRow tr_39;
        protected TextBox tbxVIPLastDate;
        protected HtmlTableRow tr_40;
        protected TextBox tbxFatherName;
        protected HtmlTableRow tr_41;
        protected TextBox tbxFatherPhone;
        protected HtmlTableRow tr_42;
        protected TextBox tbxFatherUnit;
        protected HtmlTableRow tr_43;
        protected TextBox tbxFatherHeadship;
        protected HtmlTableRow tr_44;
        protected TextBox tbxMotherName;
        protected HtmlTableRow tr_45;
        protected TextBox tbxMotherPhone;
        protected HtmlTableRow tr_46;
        protected TextBox tbxMotherUnit;
        protected HtmlTableRow tr_47;
        protected TextBox tbxMotherHeadship;

        /// <summary>
        /// The custom rows c1 to c5 are shown from the CustomState value in Page_Load.
        /// rblStudentType_SelectedIndexChanged later overrides them, using role field numbers 101
        /// to 105.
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

        protected HtmlTableRow tr_48;
        protected TextBox tbxIDcard;
        protected HtmlTableRow tr_49;
        protected TextBox tbxSignInID;
        protected HtmlTableRow tr_50;
        protected CheckBox cbxSignInSMS;
        /******************************************************/
        protected HtmlTableRow tr_51;
        /// <summary>
        /// Its first item depends on ConsultantGatherMode. When that mode is not 0, Page_Load
        /// disables both the list and its validator, so the placeholder item is what gets posted.
        /// </summary>
        protected DropDownList ddlConsultant;
        protected CompareValidator _ddlConsultant;
        protected VELLEREN.UserCol.SimpleCode SimpleCode1;
        protected HtmlTableRow tr_52;
        protected DropDownList ddlMedia;
        protected Literal litMedia;
        protected CompareValidator _ddlMedia;
        protected HtmlTableRow tr_53;
        protected TextBox tbxRemark;
        protected HtmlTableRow tr_54;
        protected TextBox tbxNextReplyDate;
        protected HtmlTableRow tr_55;
        protected DropDownList ddlFingerState;
        protected HtmlTableRow tr_56;
        protected VELLEREN.UserCol.FingerCode tbxFingerCode;
        protected HtmlTableRow tr_57;
        /// <summary>
        /// The person who entered the record. btnPost_Click rejects the placeholder value "0" with
        /// its own message.
        /// </summary>
        protected DropDownList ddlUser; // 录入员
        protected CompareValidator _ddlUser;
        protected HtmlTableRow tr_58;
        protected DropDownList ddlLockState;
        /******************************************************/
        protected Button btnPost;
        protected HtmlGenericControl __mt_labBack;
        #endregion
        protected ValidationSummary vsyMsgs;
        protected UpdatePanel up;
        protected VELLEREN.UserCol.Dictionary Dictionary1;

        /// <summary>
        /// The order of the steps matters. Permission checks and postback-event handling come
        /// first, then the script registration. After that, first-load data binding and
        /// mode-specific filling run. Finally comes the school override, which runs last so it wins
        /// over any disabling done earlier.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            #region [优化]
            // Builds the face-upload handler address by joining the site authority, the virtual
            // path, the handler path and the current user's ID. It then exposes that address to
            // the client as the script variable __mt_faceurl.
            string s = string.Format("var __mt_faceurl='{0}';", string.Concat(new object[] { swq.URLAuthority, swq.SystemVirtualPath, "Report/uploadlistening.ashx?uid=", UserInfo.UserID }));
            swq.JScript.AddJs("__mt_faceurl", s);
            #endregion
            #region [跳转编辑]
            // Only the Advanced version with RewriteStudentForm switched on hands off to
            // toRewritePage; every other combination continues with this form.
            if (swq.VersionType == VersionType.Advanced && swq.RewriteStudentForm)
            {
                toRewritePage();
            }
            #endregion

            // The student-role link stays visible only to members of the Admin group.
            if (!UserInfo.UserGroupContains(GroupID.Admin))
                litStuRole.Visible = false;
            // Any module type other than Affairs falls through to the Register permission group.
            // Affairs uses its own group and, when EnabledStudentName is set, locks the name box
            // for non-admins.
            switch (ModuleType)
            {
                case ModuleType.Register:
                default:
                    CallPurviewGroup(PurviewGroup.咨询报名权限);
                    break;
                case ModuleType.Affairs:
                    CallPurviewGroup(PurviewGroup.教务管理权限);
                    Title = "学员报名-教务";
                    if (swq.EnabledStudentName && !UserInfo.UserGroupContains(GroupID.Admin))
                        tbxStudentName.Enabled = false;
                    break;
            }
            #region [重定向的事件处理]
            // A non-empty event argument means another script posted back to this page. "sxmt"
            // rebinds the media list, so a newly created medium shows up without a full reload.
            // "sturole" calls swq.Web.Goto.
            string postEventArgument = Request.Params.Get(postEventArgumentID);
            if (!string.IsNullOrEmpty(postEventArgument))
            {
                switch (postEventArgument)
                {
                    case "sxmt":
                        ddlMedia.DataSource = swq.Cache.Fill(swq.Cache.GetMedia(), Rs.Strings.请选择);
                        ddlMedia.DataBind();
                        break;
                    case "sturole":
                        swq.Web.Goto();
                        break;
                }
            }
            else
                Form.DefaultButton = btnPost.ClientID;

            #endregion
            swq.JScript.swCalendar();
            swq.JScript.VerifyPlugins();
            swq.JScript.RegisteredAvicap();
            swq.JScript.RegisteredFinger();
            #region [初始化KEY]
            // Links text boxes to dictionary category numbers: class 4, headship 5, diploma 6,
            // work unit 7, school 8. Father and mother fields share the categories of their kind.
            swq.Web.setDictionary(tbxClass, 4);
            swq.Web.setDictionary(tbxHeadship, 5);
            swq.Web.setDictionary(tbxDiploma, 6);
            swq.Web.setDictionary(tbxFatherUnit, 7);
            swq.Web.setDictionary(tbxMotherUnit, 7);
            swq.Web.setDictionary(tbxFatherHeadship, 5);
            swq.Web.setDictionary(tbxMotherHeadship, 5);
            swq.Web.setDictionary(tbxSchool, 8);
            #endregion
            #region [窗体事件设置]
            swq.JScript.wpCalendar();
            tbxVIPLastDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxNextReplyDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            #endregion
            #region [支持指纹]
            // Without fingerprint support, the state list and the code box stay visible but cannot
            // be edited. Their current values are still parsed and saved on submit.
            if (!swq.SupportZF)
            {
                ddlFingerState.Enabled = false;
                tbxFingerCode.Enabled = false;
            }
            // When custom IDs are off, the auto-ID box is hidden. It then stays unchecked, so the
            // submit path uses whatever tbxStudentID holds, which is the prefilled maximum ID.
            if (!swq.CustomID)
            {
                cbxAutoID.Enabled = false;
                cbxAutoID.Visible = false;
            }
            #endregion
            // All control filling happens only on the first request. On postbacks the posted
            // values and view state are kept, and only the address script is rebuilt.
            if (!IsPostBack)
            {
                Form.DefaultFocus = tbxStudentName.ClientID;
                if (ModuleType == ModuleType.Register)
                {
                    StringBuilder sb = new StringBuilder();
                    // With no media rows at all, the notice links to the media page. Otherwise the
                    // notice text is set to an empty string.
                    if (swq.Cache.GetMedia().Rows.Count == 0)
                        sb.AppendFormat("<a href='{0}'>报名前请先创建广告媒体</a>。", "../ConsultManage/Media.aspx");
                    Ann1.Text = sb.ToString();

                    // A name passed in the query string only prefills the box in Register mode.
                    if (!string.IsNullOrEmpty(Request.QueryString["name"]))
                        tbxStudentName.Text = Request.QueryString["name"];
                }
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                // The placeholder text differs by mode only when ConsultantGatherMode is not 0:
                // "-自动-" for a new student and a blank item for an edit.
                if (Request.QueryString["StudentID"] == null)
                    ddlConsultant.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), swq.ConsultantGatherMode == 0 ? Rs.Strings.请选择 : "-自动-");
                else
                    ddlConsultant.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), swq.ConsultantGatherMode == 0 ? Rs.Strings.请选择 : " "); // 如果非编辑模式，并且分配方式为 自动 ，选择必选项为 -自动-，否则选择必选项默认值不能设置，不然分配方式无效。
                // When MediaDef is set, the first media item gets empty text instead of "please
                // select".
                ddlMedia.DataSource = swq.Cache.Fill(swq.Cache.GetMedia(), swq.MediaDef ? "" : Rs.Strings.请选择);
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                rblStudentType.DataSource = swq.Cache.GetStuRole();
                // A single DataBind binds every data source set above in one pass, so the sources
                // must be assigned before this call.
                DataBind();
                #region [自定义栏目]
                // Each row of the "Student" custom-field table sets the visibility, width and
                // label of one custom slot, chosen by its CustomIndex. Indexes outside 1 to 5 are
                // ignored.
                DataTable dtb = db.CustomFields.GetCustomFields("Student");
                foreach (DataRow item in dtb.Rows)
                {
                    switch ((int)item["CustomIndex"])
                    {
                        case 1:
                            c1.Visible = swq.Data.GetBoolean(item["CustomState"], false);
                            tbxCustom1.Width = new Unit((int)item["CustomWidth"]);
                            labCustom1.Text = item["CustomName"].ToString();
                            break;
                        case 2:
                            c2.Visible = swq.Data.GetBoolean(item["CustomState"], false);
                            tbxCustom2.Width = new Unit((int)item["CustomWidth"]);
                            labCustom2.Text = item["CustomName"].ToString();
                            break;
                        case 3:
                            c3.Visible = swq.Data.GetBoolean(item["CustomState"], false);
                            tbxCustom3.Width = new Unit((int)item["CustomWidth"]);
                            labCustom3.Text = item["CustomName"].ToString();
                            break;
                        case 4:
                            c4.Visible = swq.Data.GetBoolean(item["CustomState"], false);
                            tbxCustom4.Width = new Unit((int)item["CustomWidth"]);
                            labCustom4.Text = item["CustomName"].ToString();
                            break;
                        case 5:
                            c5.Visible = swq.Data.GetBoolean(item["CustomState"], false);
                            tbxCustom5.Width = new Unit((int)item["CustomWidth"]);
                            labCustom5.Text = item["CustomName"].ToString();
                            break;
                    }
                }
                #endregion
                // A non-zero gather mode means the consultant is not picked by hand, so the list
                // and its required check are both switched off.
                if (swq.ConsultantGatherMode != 0)
                {
                    ddlConsultant.Enabled = false;
                    _ddlConsultant.Enabled = false;
                }
                #region [编辑模式OR报名模式]
                // No StudentID means add mode. In the Affairs module, add mode only shows a
                // permission message.
                if (Request.QueryString["StudentID"] == null)    // 添加 ||--报名模式--|| 
                {
                    if(ModuleType==ModuleType.Register)
                        CallPurview(Purviews.客服_前台文员_学员报名登记);
                    else
                        Message.Show("学员报名权限不足。");
                    #region [基础数据设置]
                    // Prefills the next student ID for the current year. If cbxAutoID is checked
                    // at submit, the ID is computed again at that moment.
                    tbxStudentID.Text = db.Student.GetMaxStudentID(cDateTime.Now.Year).ToString();
                    rblSex.Items.FindByValue("0").Selected = true;
                    tbxDateAndTime.Text = cDateTime.Now.ToString();
                    // SetNowDateTime is handed the same text just written into tbxDateAndTime.
                    // btnPost_Click later passes the box text to GetNowDateTime when it inserts.
                    SetNowDateTime(tbxDateAndTime.Text);
                    #endregion
                    #region [报名类型默认选值]
                    // The first role with DefaultRole = 1 becomes the initial selection. If no
                    // role has it, nothing is selected, and both the row layout and the address
                    // setup are skipped.
                    DataRow[] rows = swq.Cache.GetStuRole().Select("DefaultRole = 1");
                    DataRow row = rows.Length > 0 ? rows[0] : null;
                    if (row != null)
                        swq.Web.Selected(rblStudentType, row["StuRoleID"]);
                    #endregion
                    #region [设置报名类型下主体表单的控件状态]
                    // The handler is called directly because setting the selection in code raises
                    // no event, and the rows would otherwise keep their markup visibility.
                    if (rblStudentType.SelectedItem != null)
                        rblStudentType_SelectedIndexChanged(rblStudentType, new EventArgs());
                    #endregion
                    #region [地址默认选值]
                    // Must follow the role selection, because RegAddressSate returns early when no
                    // type is selected. The empty arguments start the address pickers with nothing
                    // chosen.
                    RegAddressSate();
                    swq.JScript.AddressInit("", "", "");

                    #endregion

                    #region [来自潜在客户的报名]
                    // Converting a potential customer. The ID must parse as an int, and the first
                    // returned row is read without a count check. Its fields copy into the form
                    // field by field.
                    if (!string.IsNullOrEmpty(Request.QueryString["PotentialID"]))
                    {
                        DataTable dtbPotential = db.Potential.GetPotential(int.Parse(Request.QueryString["PotentialID"]));
                        tbxStudentName.Text = dtbPotential.Rows[0]["PotentialName"].ToString();
                        swq.Web.Selected(rblSex, dtbPotential.Rows[0]["Sex"]);
                        tbxAppellation.Text = dtbPotential.Rows[0]["Appellation"].ToString();
                        tbxBirthday.Text = swq.Tools.DateFormat(dtbPotential.Rows[0]["Birthday"], "d");
                        tbxTel.Text = dtbPotential.Rows[0]["Tel"].ToString();
                        tbxTel1.Text = dtbPotential.Rows[0]["Tel1"].ToString();
                        tbxTel2.Text = dtbPotential.Rows[0]["Tel2"].ToString();
                        tbxTel3.Text = dtbPotential.Rows[0]["Tel3"].ToString();
                        tbxPhone.Text = dtbPotential.Rows[0]["Phone"].ToString();
                        tbxQQ.Text = dtbPotential.Rows[0]["QQ"].ToString();
                        tbxEmail.Text = dtbPotential.Rows[0]["Email"].ToString();
                        tbxHomeAddress.Text = dtbPotential.Rows[0]["HomeAddress"].ToString();
                        tbxPostCode.Text = dtbPotential.Rows[0]["PostCode"].ToString();
                        tbxSchool.Text = dtbPotential.Rows[0]["School"].ToString();
                        // The grade value is passed twice together with true; the same call shape
                        // is used in the edit branch below.
                        swq.Web.Selected(ddlGrade, dtbPotential.Rows[0]["Grade"], dtbPotential.Rows[0]["Grade"], true);
                        tbxClass.Text = dtbPotential.Rows[0]["Class"].ToString();
                        tbxRemark.Text = dtbPotential.Rows[0]["Remark"].ToString();
                        swq.Web.Selected(ddlMedia, dtbPotential.Rows[0]["MediaID"]);
                        swq.Web.Selected(ddlConsultant, dtbPotential.Rows[0]["UserID"]);
                        // The school is only taken from the potential row if the school list is
                        // enabled at this point. The override at the end of Page_Load may enable
                        // it afterwards.
                        if (ddlSchool.Enabled)
                            swq.Web.Selected(ddlSchool, dtbPotential.Rows[0]["SchoolID"]);
                        // Runs the name-change handler by hand, so the duplicate-name link and the
                        // pinyin abbreviation match the copied name.
                        tbxStudentName_TextChanged(tbxStudentName, new EventArgs());
                        // Without the permission to change phone numbers when adding a student,
                        // the mobile number copied from the potential row is locked.
                        if (!UserInfo.PurviewRoleContains(Purviews.客服_前台文员_添加学员修改电话))
                            tbxPhone.Enabled = false;
                    }

                    #endregion

                }
                else    // 编辑
                {
                    #region [学员档案信息]
                    // Edit mode. GetInt turns the StudentID query value into the ID to look up. If
                    // no row comes back, the form stays empty apart from the lists.
                    DataTable StuTbl = db.Student.GetStudent(swq.Tools.GetInt(Request.QueryString["StudentID"]));
                    if (StuTbl.Rows.Count != 0)
                    {
                        // The Affairs module skips the per-record check, which uses the owner, the
                        // school and the insert time.
                        if(ModuleType != ModuleType.Affairs)
                            CallPurview((int)StuTbl.Rows[0]["UserID"], (int)StuTbl.Rows[0]["SchoolID"], (DateTime)StuTbl.Rows[0]["InsertTime"]);
                        tbxStudentID.Text = StuTbl.Rows[0]["StudentID"].ToString();
                        // The student ID cannot be changed once the student exists, and the
                        // auto-ID option is hidden.
                        tbxStudentID.Enabled = false;
                        cbxAutoID.Visible = false;
                        tbxStudentName.Text = StuTbl.Rows[0]["StudentName"].ToString();
                        tbxPYSimple.Text = StuTbl.Rows[0]["PYSimple"].ToString();
                        tbxByname.Text = StuTbl.Rows[0]["Byname"].ToString();
                        tbxBirthday.Text = swq.Tools.DateFormat(StuTbl.Rows[0]["Birthday"], "d");
                        tbxPassword.Text = StuTbl.Rows[0]["Password"].ToString();
                        tbxPoints.Text = StuTbl.Rows[0]["Points"].ToString();
                        // Parsing the stored value and turning it back into text puts it in the
                        // same format that the add branch writes with cDateTime.Now.ToString().
                        tbxDateAndTime.Text = DateTime.Parse(StuTbl.Rows[0]["DateAndTime"].ToString()).ToString();
                        tbxAppellation.Text = StuTbl.Rows[0]["Appellation"].ToString();
                        tbxTel.Text = StuTbl.Rows[0]["Tel"].ToString();
                        tbxPhone.Text = StuTbl.Rows[0]["Phone"].ToString();
                        tbxTel1.Text = StuTbl.Rows[0]["Tel1"].ToString();
                        tbxTel2.Text = StuTbl.Rows[0]["Tel2"].ToString();
                        tbxTel3.Text = StuTbl.Rows[0]["Tel3"].ToString();
                        tbxEmail.Text = StuTbl.Rows[0]["Email"].ToString();
                        tbxQQ.Text = StuTbl.Rows[0]["QQ"].ToString();
                        tbxHomeAddress.Text = StuTbl.Rows[0]["HomeAddress"].ToString();
                        tbxPostCode.Text = StuTbl.Rows[0]["PostCode"].ToString();
                        tbxSchool.Text = StuTbl.Rows[0]["School"].ToString();
                        swq.Web.Selected(ddlGrade, StuTbl.Rows[0]["Grade"], StuTbl.Rows[0]["Grade"], true);
                        tbxClass.Text = StuTbl.Rows[0]["Class"].ToString();
                        tbxCompany.Text = StuTbl.Rows[0]["Company"].ToString();
                        tbxHeadship.Text = StuTbl.Rows[0]["Headship"].ToString();
                        tbxIDcard.Text = StuTbl.Rows[0]["IDcard"].ToString();
                        tbxSignInID.Text = StuTbl.Rows[0]["SignInID"].ToString();
                        tbxRemark.Text = StuTbl.Rows[0]["Remark"].ToString();
                        tbxNextReplyDate.Text = swq.Tools.ClearMTTime(StuTbl.Rows[0]["NextReplyDate"]);
                        swq.Web.Selected(ddlFingerState, StuTbl.Rows[0]["FingerState"]);
                        tbxFingerCode.Text = StuTbl.Rows[0]["FingerCode"].ToString();
                        tbxDiploma.Text = StuTbl.Rows[0]["Diploma"].ToString();
                        tbxVIPLastDate.Text = swq.Tools.ClearMTTime(StuTbl.Rows[0]["VIPLastDate"]);
                        // Any non-zero SignInSMS value counts as checked. For example, 1 gives
                        // true and 0 gives false.
                        cbxSignInSMS.Checked = (int)StuTbl.Rows[0]["SignInSMS"] == 0 ? false : true;

                        tbxFatherName.Text = StuTbl.Rows[0]["FatherName"].ToString();
                        tbxFatherPhone.Text = StuTbl.Rows[0]["FatherPhone"].ToString();
                        tbxFatherUnit.Text = StuTbl.Rows[0]["FatherUnit"].ToString();
                        tbxFatherHeadship.Text = StuTbl.Rows[0]["FatherHeadship"].ToString();

                        tbxMotherName.Text = StuTbl.Rows[0]["MotherName"].ToString();
                        tbxMotherPhone.Text = StuTbl.Rows[0]["MotherPhone"].ToString();
                        tbxMotherUnit.Text = StuTbl.Rows[0]["MotherUnit"].ToString();
                        tbxMotherHeadship.Text = StuTbl.Rows[0]["MotherHeadship"].ToString();

                        tbxCustom1.Text = StuTbl.Rows[0]["Custom1"].ToString();
                        tbxCustom2.Text = StuTbl.Rows[0]["Custom2"].ToString();
                        tbxCustom3.Text = StuTbl.Rows[0]["Custom3"].ToString();
                        tbxCustom4.Text = StuTbl.Rows[0]["Custom4"].ToString();
                        tbxCustom5.Text = StuTbl.Rows[0]["Custom5"].ToString();

                        // A stored photo shows up as a byte array. Then the preview points at the
                        // photo page for this ID, and ViewState remembers this for
                        // page_LoadComplete.
                        if (StuTbl.Rows[0]["Photo"] is byte[])
                        {
                            __mt_Preview.Visible = true;
                            __mt_Preview.ImageUrl = "../GetStudentPhoto.aspx?StudentID=" + StuTbl.Rows[0]["StudentID"].ToString();
                            ViewState["photo"] = true;
                        }

                        swq.Web.Selected(rblSex, StuTbl.Rows[0]["Sex"]);
                        swq.Web.Selected(rblStudentType, StuTbl.Rows[0]["StudentType"]);
                        // These selections pass a history key in addition to the value.
                        swq.Web.Selected(ddlSchool, StuTbl.Rows[0]["SchoolID"], HistoryKeys.SchoolID);
                        swq.Web.Selected(ddlConsultant, StuTbl.Rows[0]["ConsultantID"], HistoryKeys.UserID);
                        swq.Web.Selected(ddlMedia, StuTbl.Rows[0]["MediaID"], HistoryKeys.MediaID);
                        swq.Web.Selected(ddlUser, StuTbl.Rows[0]["UserID"], HistoryKeys.UserID);
                        tbxCountry.Text = StuTbl.Rows[0]["Country"].ToString();
                        tbxNation.Text = StuTbl.Rows[0]["Nation"].ToString();
                        tbxStreet.Text = StuTbl.Rows[0]["Street"].ToString();
                        tbxConsignee.Text = StuTbl.Rows[0]["Consignee"].ToString();
                        tbxConsigneePhone.Text = StuTbl.Rows[0]["ConsigneePhone"].ToString();
                        tbxWeiXin.Text = StuTbl.Rows[0]["WeiXin"].ToString();
                        tbxHeight.Text = StuTbl.Rows[0]["Height"].ToString();
                        tbxWeight.Text = StuTbl.Rows[0]["Weight"].ToString();
                        #region [锁定状态]
                        swq.Web.Selected(ddlLockState, StuTbl.Rows[0]["LockState"]);
                        #endregion
                        #region [设置报名类型下主体表单的控件状态]
                        // If the stored StudentType matches no item, the default role is used. If
                        // there is no default role, the value 1 is used. The row layout is then
                        // applied in all three cases.
                        if (rblStudentType.SelectedItem != null)
                            rblStudentType_SelectedIndexChanged(rblStudentType, new EventArgs());
                        else// 学生角色可能是第一次加载
                        {
                            DataRow[] rows = swq.Cache.GetStuRole().Select("DefaultRole = 1");
                            DataRow row = rows.Length > 0 ? rows[0] : null;
                            if (row != null)
                            {
                                swq.Web.Selected(rblStudentType, row["StuRoleID"]);
                                rblStudentType_SelectedIndexChanged(rblStudentType, new EventArgs());
                            }
                            else
                            {
                                swq.Web.Selected(rblStudentType, 1); // 1 代表学生类型
                                rblStudentType_SelectedIndexChanged(rblStudentType, new EventArgs());
                            }
                        }
                        #endregion
                        #region [地址默认选值]
                        // Restores the saved province, city and area into the address pickers,
                        // after the role selection that RegAddressSate depends on.
                        RegAddressSate();
                        swq.JScript.AddressInit(StuTbl.Rows[0]["Province"].ToString(), StuTbl.Rows[0]["City"].ToString(), StuTbl.Rows[0]["Area"].ToString());
                        #endregion
                    }
                    #endregion

                }
                #endregion

            }
            else
            {
                #region [地址默认选值]
                // On postback the pickers are started again from the raw posted values. These may
                // be null if the fields were not posted.
                RegAddressSate();
                swq.JScript.AddressInit(
                    Request.Form["ddlProvince"],
                    Request.Form["ddlCity"],
                    Request.Form["ddlArea"]);
                #endregion
            }
            #region [改变报名校区权限]
            // When ChangeStuSchoolID is set, the school list is always enabled. This runs last, so
            // it wins over any earlier state.
            if (swq.ChangeStuSchoolID)
            {
                ddlSchool.Enabled = true;
            }
            #endregion
        }

        /// <summary>
        /// Removes only the stored photo of the student named in the query string. The rest of the
        /// record is untouched.
        /// </summary>
        protected void lbnDelete_Click(object sender, EventArgs e)
        {
            DataTable StuTbl = db.Student.GetStudent(swq.Tools.GetInt(Request.QueryString["StudentID"]));
            // The owner/school/time permission check runs only when the row exists and the module
            // is not Affairs, the same rule used when loading and saving.
            if (StuTbl.Rows.Count != 0 && ModuleType != ModuleType.Affairs)
                CallPurview((int)StuTbl.Rows[0]["UserID"], (int)StuTbl.Rows[0]["SchoolID"], (DateTime)StuTbl.Rows[0]["InsertTime"]);
            bool r = db.Student.DeleteStudentPhoto(swq.Tools.GetInt(Request.QueryString["StudentID"]));
            // On success the preview shows the theme placeholder image. Both hidden fields are
            // cleared so a later save cannot re-submit the old camera capture.
            if (r)
            {
                __mt_Preview.ImageUrl = accTheme("pic.gif");
                imgByteString.Value = "";
                imgUrl.Value = "";
            }
        }

        /// <summary>
        /// Collects every validation message first, and only saves if CallValidate accepts the
        /// collected messages. The branch is then chosen by whether StudentID is in the query
        /// string.
        /// </summary>
        protected void btnPost_Click(object sender, EventArgs e)    // 报名学员
        {
            #region [字段合法性检查]
            Message msg = new Message();
            if (tbxStudentName.Text.Trim() == "")
                msg.Add(Rs.Messages.请输入姓名);
            // The value "0" is the placeholder item added by Cache.Fill, so choosing it counts as
            // making no choice.
            if (ddlSchool.SelectedItem == null || ddlSchool.SelectedItem.Value == "0")
                msg.Add(Rs.Messages.请选择校区);
            if (tbxDateAndTime.Text.Trim() == "")
                msg.Add(Rs.Messages.请输入日期);
            if (ddlMedia.SelectedItem == null || ddlMedia.SelectedItem.Value == "0")
                msg.Add(Rs.Messages.请选择获知广告的方式);
            if (ddlUser.SelectedValue == "0")
                msg.Add(Rs.Messages.请选择录入员);
            // At least one of the landline and the mobile number is needed. For example, an empty
            // landline with a mobile number filled in passes.
            if (tbxTel.Text.Trim() == "" && tbxPhone.Text.Trim() == "")
                msg.Add(Rs.Messages.电话或手机至少填写一个);
            // The trial limit only applies to new registrations. For example, with MaxStudentCount
            // 50 and 50 rows already counted, the 51st registration is refused, while edits still
            // work.
            if (swq.VersionType == VersionType.Trial && string.IsNullOrEmpty(Request.QueryString["StudentID"]))
            {
                if (db.GetCount("Student") >= swq.MaxStudentCount)
                    msg.Add(Rs.Messages.学员数超);
            }
            #endregion
            if (msg.CallValidate())
            {
                if (Request.QueryString["StudentID"] == null) // 添加 ||--报名模式--|| 
                {
                    if (ModuleType != ModuleType.Register)
                        Message.Show("学员报名权限不足。");
                    #region [报名]
                    // VerifyPost runs before any data is read or written.
                    VerifyPost();
                    byte[] photo = GetPhotoBytes();
                    // With auto-ID checked, the ID is computed again at save time, ignoring the
                    // prefilled text. Otherwise the typed text must parse as an int.
                    int studentID = cbxAutoID.Checked ? db.Student.GetMaxStudentID(cDateTime.Now.Year) : int.Parse(tbxStudentID.Text);
                    string password = tbxPassword.Text.Trim();
                    // The password actually stored comes from GetStuDefPassword, which receives
                    // the new ID, the typed password, the birthday and both phone numbers.
                    password = swq.Tools.GetStuDefPassword(studentID, password, tbxBirthday.Text, tbxPhone.Text, tbxTel.Text); // 生成默认密码
                    #region [postdate]
                    // The arguments are positional and must keep the order that InsertStudentTran
                    // expects. A missing photo is passed as DBNull.Value. The constant 0 and the
                    // PotentialID (0 when absent) come last.
                    db.Student.InsertStudentTran(
                        studentID,
                        tbxStudentName.Text.Trim(),
                        tbxPYSimple.Text.Trim(),
                        tbxByname.Text.Trim(),
                        tbxAppellation.Text.Trim(),
                        int.Parse(rblSex.SelectedValue),
                        int.Parse(rblStudentType.SelectedValue),
                        swq.Tools.GetBirthday(tbxBirthday.Text.Trim(),tbxIDcard.Text.Trim()),
                        int.Parse(ddlSchool.SelectedValue),
                        ddlSchool.SelectedItem.Text,
                        photo == null ? DBNull.Value : (object)photo,
                        password,
                        swq.Tools.GetInt(tbxPoints.Text),
                        GetNowDateTime(tbxDateAndTime.Text),
                        swq.Tools.ToDBC(tbxTel.Text.Trim()),
                        swq.Tools.ToDBC(tbxPhone.Text.Trim()),
                        swq.Tools.ToDBC(tbxTel1.Text.Trim()),
                        swq.Tools.ToDBC(tbxTel2.Text.Trim()),
                        swq.Tools.ToDBC(tbxTel3.Text.Trim()),
                        swq.Tools.ToDBC(tbxQQ.Text.Trim()),
                        swq.Tools.ToDBC(tbxEmail.Text.Trim()),
                        tbxHomeAddress.Text.Trim(),
                        swq.Tools.ToDBC(tbxPostCode.Text),
                        tbxSchool.Text.Trim(),
                        ddlGrade.SelectedItem.Text.Trim(),
                        tbxClass.Text.Trim(),
                        tbxCompany.Text.Trim(),
                        tbxHeadship.Text.Trim(),
                        tbxDiploma.Text.Trim(),
                        swq.Tools.AllowDBNull(tbxVIPLastDate.Text),
                        cbxSignInSMS.Checked ? 1 : 0,
                        tbxFatherName.Text.Trim(),
                        swq.Tools.ToDBC(tbxFatherPhone.Text),
                        tbxFatherUnit.Text.Trim(),
                        tbxFatherHeadship.Text.Trim(),
                        tbxMotherName.Text.Trim(),
                        swq.Tools.ToDBC(tbxMotherPhone.Text),
                        tbxMotherUnit.Text.Trim(),
                        tbxMotherHeadship.Text.Trim(),
                        swq.Tools.ToDBC(tbxIDcard.Text.Trim()),
                        tbxCustom1.Text.Trim(),
                        tbxCustom2.Text.Trim(),
                        tbxCustom3.Text.Trim(),
                        tbxCustom4.Text.Trim(),
                        tbxCustom5.Text.Trim(),
                        swq.Tools.ToDBC(tbxSignInID.Text.Trim()),
                        int.Parse(ddlConsultant.SelectedValue),
                        ddlConsultant.SelectedItem.Text,
                        int.Parse(ddlMedia.SelectedValue),
                        ddlMedia.SelectedItem.Text,
                        tbxRemark.Text.Trim(),
                        swq.Tools.AllowDBNull(tbxNextReplyDate.Text),
                        int.Parse(ddlFingerState.SelectedValue),
                        tbxFingerCode.Text.Trim(),
                        int.Parse(ddlUser.SelectedValue),
                        ddlUser.SelectedItem.Text,
                        tbxCountry.Text.Trim(),
                        tbxNation.Text.Trim(),
                        //1-11 add 因提交方式的改变，先取数值
                        Request.Form["ddlProvince"] ?? "",
                        Request.Form["ddlCity"] ?? "",
                        Request.Form["ddlArea"] ?? "",
                        //1-11 end
                        tbxStreet.Text.Trim(),
                        tbxConsignee.Text.Trim(),
                        tbxConsigneePhone.Text.Trim(),
                        tbxWeiXin.Text.Trim(),
                        swq.Tools.GetInt(tbxHeight.Text),
                        swq.Tools.GetInt(tbxWeight.Text),
                        int.Parse(ddlLockState.SelectedValue),
                        0,// 列车学员报名
                        string.IsNullOrEmpty(Request.QueryString["PotentialID"]) ? 0 : int.Parse(Request.QueryString["PotentialID"])
                        );
                    #endregion
                    #region [指纹处理]
                    // Fingerprint registration runs after the student insert, and any exception
                    // from it is swallowed, so the registration result does not depend on it.
                    try
                    {
                        db.Finger.AddFinger(studentID, int.Parse(ddlFingerState.SelectedValue), tbxFingerCode.Text.Trim(), 1);
                    }
                    catch { }
                    #endregion
                    #region [人脸处理]
                    // Face data is only recorded when a photo was actually supplied.
                    if (photo != null)
                        db.FaceLog.AddFace(studentID, 1, tbxStudentName.Text.Trim(), photo, 1);// 采集人脸信息到文件和数据库
                    #endregion
                    #region [通知]
                    swq.SystemMsg.Event_Reg(studentID, UserInfo.SchoolID, UserInfo.UserID);
                    #endregion
                    #region [字典项]
                    // Builds entries separated by semicolons, each a value followed by ‖ and its
                    // category number. For class "C2" with every other box empty, the string
                    // starts "‖3;C2‖4;‖5;". The empty first slot goes with category 3, and diploma
                    // is not included.
                    string a = string.Format("{0}‖3;{1}‖4;{2}‖5;{3}‖5;{4}‖5;{5}‖7;{6}‖7;{7}‖8",
                        "", tbxClass.Text.Trim(), tbxHeadship.Text.Trim(),
                        tbxFatherHeadship.Text.Trim(), tbxMotherHeadship.Text.Trim(),
                        tbxFatherUnit.Text.Trim(), tbxMotherUnit.Text.Trim(), tbxSchool.Text.Trim());// 为了避免bug:确保前面有继续的分隔符。
                    db.Dictionary.setDictionary(a);
                    // Removing the cached dictionary makes the next read pick up the values just
                    // saved.
                    swq.Cache.RemoveCache("caDictionary");
                    #endregion
                    #region [收费]
                    // A normal request continues to page 2 of AddStudent for the new ID. When a
                    // "box" parameter is present, the new ID is handed to the parent window's post
                    // function instead.
                    if (string.IsNullOrEmpty(Request.QueryString["box"]))
                        swq.Web.GotoUrl(string.Format("AddStudent.aspx?StudentID={0}&PageIndex=2&action=add", studentID));
                    else
                        swq.JScript.AddJs("__mt_setid", "parent.post(" + studentID + ");");
                    #endregion
                    #endregion
                }
                else    // 编辑
                {
                    #region [保存修改]
                    // The row is loaded again only for the same permission check that Page_Load
                    // applies.
                    DataTable StuTbl = db.Student.GetStudent(swq.Tools.GetInt(Request.QueryString["StudentID"]));
                    if (StuTbl.Rows.Count != 0 && ModuleType != ModuleType.Affairs)
                        CallPurview((int)StuTbl.Rows[0]["UserID"], (int)StuTbl.Rows[0]["SchoolID"], (DateTime)StuTbl.Rows[0]["InsertTime"]);
                    bool logged = false; // 防止日志膨胀
                    byte[] photo = GetPhotoBytes();
                    // Every value is passed in the order UpdateStudentTran expects, with the
                    // student ID last. Unlike the insert, the photo byte array goes in as it is,
                    // even when it is null. The password is the trimmed box text, and the date is
                    // the raw box text.
                    logged = db.Student.UpdateStudentTran(tbxStudentName.Text.Trim(),
                       tbxPYSimple.Text.Trim(),
                       tbxByname.Text.Trim(),
                       tbxAppellation.Text.Trim(),
                       int.Parse(rblSex.SelectedValue),
                       int.Parse(rblStudentType.SelectedValue),
                       swq.Tools.GetBirthday(tbxBirthday.Text.Trim(), tbxIDcard.Text.Trim()),
                       int.Parse(ddlSchool.SelectedValue),
                       ddlSchool.SelectedItem.Text,
                       photo,
                       tbxPassword.Text.Trim(),
                       swq.Tools.GetInt(tbxPoints.Text),
                       tbxDateAndTime.Text,
                       swq.Tools.ToDBC(tbxTel.Text.Trim()),
                       swq.Tools.ToDBC(tbxPhone.Text.Trim()),
                       swq.Tools.ToDBC(tbxTel1.Text.Trim()),
                       swq.Tools.ToDBC(tbxTel2.Text.Trim()),
                        swq.Tools.ToDBC(tbxTel3.Text.Trim()),
                       swq.Tools.ToDBC(tbxQQ.Text.Trim()),
                       swq.Tools.ToDBC(tbxEmail.Text.Trim()),
                       tbxHomeAddress.Text.Trim(),
                       swq.Tools.ToDBC(tbxPostCode.Text),
                       tbxSchool.Text.Trim(),
                       ddlGrade.SelectedItem.Text.Trim(),
                       tbxClass.Text.Trim(),
                       tbxCompany.Text.Trim(),
                       tbxHeadship.Text.Trim(),
                       tbxDiploma.Text.Trim(),
                       swq.Tools.AllowDBNull(tbxVIPLastDate.Text),
                       cbxSignInSMS.Checked ? 1 : 0,
                       tbxFatherName.Text.Trim(),
                       swq.Tools.ToDBC(tbxFatherPhone.Text),
                       tbxFatherUnit.Text.Trim(),
                       tbxFatherHeadship.Text.Trim(),
                       tbxMotherName.Text.Trim(),
                       swq.Tools.ToDBC(tbxMotherPhone.Text),
                       tbxMotherUnit.Text.Trim(),
                       tbxMotherHeadship.Text.Trim(),
                       swq.Tools.ToDBC(tbxIDcard.Text.Trim()),
                       tbxCustom1.Text.Trim(),
                       tbxCustom2.Text.Trim(),
                       tbxCustom3.Text.Trim(),
                       tbxCustom4.Text.Trim(),
                       tbxCustom5.Text.Trim(),
                       swq.Tools.ToDBC(tbxSignInID.Text.Trim()),
                       int.Parse(ddlConsultant.SelectedValue),
                       ddlConsultant.SelectedItem.Text,
                       int.Parse(ddlMedia.SelectedValue),
                       ddlMedia.SelectedItem.Text,
                       tbxRemark.Text.Trim(),
                       swq.Tools.AllowDBNull(tbxNextReplyDate.Text),
                       int.Parse(ddlFingerState.SelectedValue),
                       tbxFingerCode.Text.Trim(),
                       int.Parse(ddlUser.SelectedValue),
                       ddlUser.SelectedItem.Text,
                       tbxCountry.Text.Trim(),
                       tbxNation.Text.Trim(),
                       //1-11 add 因提交方式的改变，先取数值
                       Request.Form["ddlProvince"]??"",
                       Request.Form["ddlCity"] ?? "",
                       Request.Form["ddlArea"] ?? "",
                       //1-11 end
                       tbxStreet.Text.Trim(),
                       tbxConsignee.Text.Trim(),
                       tbxConsigneePhone.Text.Trim(),
                       tbxWeiXin.Text.Trim(),
                       swq.Tools.GetInt(tbxHeight.Text),
                       swq.Tools.GetInt(tbxWeight.Text),
                       int.Parse(ddlLockState.SelectedValue),
                       int.Parse(Request.QueryString["StudentID"])
                       );
                    #region [指纹]
                    try
                    {
                        // The fingerprint is stored again for the existing ID, and any exception
                        // is ignored as in add mode.
                        db.Finger.AddFinger(int.Parse(Request.QueryString["StudentID"]), int.Parse(ddlFingerState.SelectedValue), tbxFingerCode.Text.Trim(), 1);
                    }
                    catch { }
                    #endregion
                    #region [人脸]
                    db.FaceLog.AddFace(int.Parse(Request.QueryString["StudentID"]), 1, tbxStudentName.Text.Trim(), photo, 1);// 采集人脸信息到文件和数据库
                    #endregion
                    // The log entry, the dictionary refresh and the redirect happen only when
                    // UpdateStudentTran returns true. Otherwise the user stays on the form.
                    if (logged)
                    {
                        #region [UPDATE LOGS 值改变则记录!]
                        string log = string.Format("<员工>于<日期>编辑了学员{0}信息。", tbxStudentName.Text.Trim());
                        swq.Web.InsertSysLog(log, true, UserEvent.Update);
                        #endregion
                        #region [字典项]
                        string a = string.Format("{0}‖3;{1}‖4;{2}‖5;{3}‖5;{4}‖5;{5}‖7;{6}‖7;{7}‖8",
                            "", tbxClass.Text.Trim(), tbxHeadship.Text.Trim(),
                            tbxFatherHeadship.Text.Trim(), tbxMotherHeadship.Text.Trim(),
                            tbxFatherUnit.Text.Trim(), tbxMotherUnit.Text.Trim(), tbxSchool.Text.Trim());// 为了避免bug:确保前面有继续的分隔符。
                        db.Dictionary.setDictionary(a);
                        swq.Cache.RemoveCache("caDictionary");
                        #endregion
                        #region [GOTO]
                        // Goes to the detail page, carrying the student ID and the current module
                        // type as an integer.
                        swq.Web.Goto("StudentShow.aspx?StudentID=" + int.Parse(Request.QueryString["StudentID"])+"&module="+(int)ModuleType);
                        #endregion
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// Checking auto-ID locks the ID box, because btnPost_Click ignores its text in that case.
        /// </summary>
        protected void cbxAutoID_CheckedChanged(object sender, EventArgs e)
        {
            if (cbxAutoID.Checked)
                tbxStudentID.Enabled = false;
            else
                tbxStudentID.Enabled = true;
        }

        #region [GetPhotoBytes]
        /// <summary>
        /// Returns the photo to store, or null if none was supplied. A chosen file always wins over
        /// camera data. Both sources end up scaled to PicWidth by PicHeight.
        /// </summary>
        private byte[] GetPhotoBytes()
        {
            byte[] photo = null;
            ImageUpload d = new ImageUpload();
            // For an uploaded file, ImageUpload is set to thumbnail mode at the configured size.
            // If GetBytes returns data, the preview is switched to the file value.
            if (fileImage.Value != "")
            {
                d.UpMode = ImageUpload.ImageUpMode.ThumbnailImage;
                d.ThumbnailImageWidth = swq.PicWidth;
                d.ThumbnailImageHeight = swq.PicHeight;
                d.PostedFile = fileImage.PostedFile;
                photo = d.GetBytes();
                if (photo != null)
                {
                    __mt_Preview.Visible = true;
                    __mt_Preview.ImageUrl = fileImage.Value;
                }
            }
            else // 摄像头
            {
                // Camera data has a header before the first comma. Index 1 of the split is the
                // base64 payload, which is decoded, loaded as a bitmap and then resized through
                // GetImage.
                if (imgByteString.Value.Trim() != "")
                {
                    photo = Convert.FromBase64String(imgByteString.Value.Split(',')[1]);
                    MemoryStream stream = new MemoryStream(photo);
                    Bitmap source = new Bitmap(stream);
                    photo = d.GetImage(source, swq.PicWidth, swq.PicHeight, "", "");
                    stream.Close();
                }

            }
            return photo;
        }

        #endregion
        /// <summary>
        /// Counts students with the trimmed name. If there is at least one, a link to LikeStudent
        /// shows the count and carries the encoded name and the current path for returning. The
        /// pinyin abbreviation is always recomputed.
        /// </summary>
        protected void tbxStudentName_TextChanged(object sender, EventArgs e)
        {
            int cnt = db.Student.GetStudentNum(tbxStudentName.Text.Trim());
            if (cnt > 0)
            {
                hlkNameShow.Visible = true;
                hlkNameShow.NavigateUrl = "LikeStudent.aspx?name=" + Server.UrlEncode(tbxStudentName.Text) + "&geturl=" + swq.Web.PathAndQuery();
                hlkNameShow.Text = string.Format(Rs.Messages.发现同名学员, cnt);
            }
            else
                hlkNameShow.Visible = false;
            tbxPYSimple.Text = swq.Tools.GetPYString(tbxStudentName.Text.Trim());
        }

        /// <summary>
        /// Emits __mt_editmode for the client. In edit mode it also emits __mt_photo, which is true
        /// only when Page_Load stored the photo flag in ViewState and false when that entry is
        /// missing.
        /// </summary>
        public override void page_LoadComplete(object sender, EventArgs e)
        {
            if (Request.QueryString["StudentID"] == null)
                Page.ClientScript.RegisterClientScriptBlock(typeof(string), "__sw_edit", "var __mt_editmode = false;", true);
            else
                Page.ClientScript.RegisterClientScriptBlock(typeof(string), "__sw_edit", string.Format("var __mt_editmode = true; var __mt_photo = {0};",(bool)(ViewState["photo"]??false)?"true":"false"), true);
            base.page_LoadComplete(sender, e);
        }

        /// <summary>
        /// Applies the field layout of the selected student type: tr_N is visible exactly when N is
        /// in the role's FieldStates set. An empty FieldStates hides every row. It reads the first
        /// role row without a count check, so the selected value must match an existing role.
        /// </summary>
        protected void rblStudentType_SelectedIndexChanged(object sender, EventArgs e)
        {
            #region dha
            if (imgUrl.Value != "")
                __mt_Preview.Attributes.Add("src", imgUrl.Value);
            #endregion
            #region [配置化单项报名] - [学生角色字段配置]
            DataTable dtb = db.StuRole.GetStuRole(int.Parse(rblStudentType.SelectedValue));
            string states = dtb.Rows[0]["FieldStates"].ToString();//1-2;3-5
            StringID sid = new StringID();
            if (!string.IsNullOrEmpty(states))
                sid = new StringID(states);
            // The loop runs over 0 to 58 inclusive, which is 59 rows. Each one must be found,
            // because the result of the as cast is used without a null check.
            for (int i = 0; i <= 58; i++)
            {
                (Page.FindControl("tr_" + i) as HtmlTableRow).Visible = sid.Items.Contains(i);
            }
            #region [自定义字段显示]
            // Custom rows use the numbers 101 to 105. For example, a set containing 14 and 103
            // shows tr_14 and c3 and hides c1, c2, c4 and c5.
            c1.Visible = sid.Items.Contains(101);
            c2.Visible = sid.Items.Contains(102);
            c3.Visible = sid.Items.Contains(103);
            c4.Visible = sid.Items.Contains(104);
            c5.Visible = sid.Items.Contains(105);
            #endregion
            #endregion
        }

        /// <summary>
        /// 区域选择默认状态
        /// </summary>
        protected void RegAddressSate()
        {
            // Without a selected type there is no field set to check, and the address script flag
            // stays off.
            if (rblStudentType.SelectedItem == null)
                return;
            DataTable dtb = db.StuRole.GetStuRole(int.Parse(rblStudentType.SelectedValue));
            string states = dtb.Rows[0]["FieldStates"].ToString();//1-2;3-5
            StringID sid = new StringID();
            if (!string.IsNullOrEmpty(states))
                sid = new StringID(states);
            // The flag that starts the linked address pickers is written only when the role shows
            // at least one of rows 26, 27 or 28, the rows that hold the address pickers.
            if (sid.Items.Contains(26) || sid.Items.Contains(27) || sid.Items.Contains(28))//有联动的情况下运行
                swq.JScript.AddJs("addressInit_state", "var __addressInit = true;");
        }
    }
}
