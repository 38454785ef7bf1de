/*
 * Backs a form that registers a new student or edits an existing one; the presence of the
 * StudentID query value chooses the mode throughout. Page_Load checks permissions, registers
 * client scripts and then, on first load only, binds the lists, sets up the custom fields and
 * either prepares a blank record or fills the form from the stored student row. The selected
 * student type decides which form rows are shown, through rblStudentType_SelectedIndexChanged.
 * btnPost_Click validates, then inserts or updates, then syncs fingerprint records, may queue an
 * SMS, stores dictionary entries and redirects. ViewState carries the original fingerprint state
 * and code, and a photo flag, from the first load to btnPost_Click and page_LoadComplete.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Text;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Mobile.Affairs
{
	/// <summary>
	/// Code-behind for the student form. The helpers called here without a receiver, such as
	/// CallPurviewGroup, CallPurview, VerifyPost, accTheme, SetNowDateTime and GetNowDateTime, are
	/// not declared in this class, and page_LoadComplete is an override, so all of these come from
	/// the base class chain.
	/// </summary>
	public class PostStudent: m.autoUserInfo
	{
		#region 控件声明
		/// <summary>
		/// Fields bound to the page markup. Rows named tr_0 through tr_57 are looked up by name in
		/// rblStudentType_SelectedIndexChanged, so a row that is renamed or removed breaks that
		/// loop. The custom rows c1 to c5 are handled apart from them.
		/// </summary>
		protected HtmlLink mobileCss;
		protected HtmlForm Form1;
		protected ScriptManager ScriptManager1;
		/// <summary>
		/// Page_Load sets the header's module first and then copies it into the student control
		/// panel.
		/// </summary>
		protected User_Col.col_Header col_Header1;
		protected User_Col.col_StuControlPanel col_StuControlPanel1;
		/// <summary>
		/// On first load this shows a link to create an advertising media entry when none exist,
		/// and empty text otherwise.
		/// </summary>
		protected UserCol.Ann Ann1;
		/// <summary>
		/// tr_4 控件。
		/// </summary>
		protected HtmlTableRow tr_4;
		/// <summary>rblStudentType 控件。
		/// </summary>
		protected RadioButtonList rblStudentType;
		/// <summary>
		/// tr_0 控件。
		/// </summary>
		protected HtmlTableRow tr_0;
		/// <summary>
		/// __mt_Preview 控件。
		/// </summary>
		protected Image __mt_Preview;

		/// <summary>
		/// lbnDelete 控件。
		/// </summary>
		protected LinkButton lbnDelete;

		/// <summary>
		/// fileImage 控件。
		/// </summary>
		protected HtmlInputFile fileImage;

		/// <summary>
		/// imgByteString 控件。
		/// </summary>
		protected HiddenField imgByteString;

		/// <summary>
		/// imgUrl 控件。
		/// </summary>
		protected HiddenField imgUrl;

		/// <summary>
		/// tr_1 控件。
		/// </summary>
		protected HtmlTableRow tr_1;

		/// <summary>
		/// tbxStudentID 控件。
		/// </summary>
		protected TextBox tbxStudentID;

		/// <summary>
		/// tr_2 控件。
		/// </summary>
		protected HtmlTableRow tr_2;

		/// <summary>
		/// UpdatePanel1 控件。
		/// </summary>
		protected System.Web.UI.UpdatePanel UpdatePanel1;

		/// <summary>
		/// tbxStudentName 控件。
		/// </summary>
		protected TextBox tbxStudentName;

		/// <summary>
		/// hlkNameShow 控件。
		/// </summary>
		protected HyperLink hlkNameShow;

		/// <summary>
		/// __StudentName 控件。
		/// </summary>
		protected RequiredFieldValidator __StudentName;

		/// <summary>
		/// tr_3 控件。
		/// </summary>
		protected HtmlTableRow tr_3;

		/// <summary>
		/// UpdatePanel2 控件。
		/// </summary>
		protected System.Web.UI.UpdatePanel UpdatePanel2;

		/// <summary>
		/// tbxPYSimple 控件。
		/// </summary>
		protected TextBox tbxPYSimple;

		/// <summary>
		/// tr_5 控件。
		/// </summary>
		protected HtmlTableRow tr_5;

		/// <summary>
		/// tbxByname 控件。
		/// </summary>
		protected TextBox tbxByname;

		/// <summary>
		/// tr_6 控件。
		/// </summary>
		protected HtmlTableRow tr_6;

		/// <summary>
		/// tbxAppellation 控件。
		/// </summary>
		protected TextBox tbxAppellation;

		/// <summary>
		/// tr_7 控件。
		/// </summary>
		protected HtmlTableRow tr_7;

		/// <summary>
		/// rblSex 控件。
		/// </summary>
		protected RadioButtonList rblSex;

		/// <summary>
		/// tr_8 控件。
		/// </summary>
		protected HtmlTableRow tr_8;

		/// <summary>
		/// tbxBirthday 控件。
		/// </summary>
		protected TextBox tbxBirthday;

		/// <summary>
		/// tr_9 控件。
		/// </summary>
		protected HtmlTableRow tr_9;

		/// <summary>
		/// ddlSchool 控件。
		/// </summary>
		protected DropDownList ddlSchool;

		/// <summary>
		/// _ddlSchool 控件。
		/// </summary>
		protected CompareValidator _ddlSchool;

		/// <summary>
		/// tr_10 控件。
		/// </summary>
		protected HtmlTableRow tr_10;

		/// <summary>
		/// tbxPassword 控件。
		/// </summary>
		protected TextBox tbxPassword;

		/// <summary>
		/// tr_11 控件。
		/// </summary>
		protected HtmlTableRow tr_11;

		/// <summary>
		/// tbxPoints 控件。
		/// </summary>
		protected TextBox tbxPoints;

		/// <summary>
		/// tr_12 控件。
		/// </summary>
		protected HtmlTableRow tr_12;

		/// <summary>
		/// tbxDateAndTime 控件。
		/// </summary>
		protected TextBox tbxDateAndTime;

		/// <summary>
		/// _tbxDateAndTime 控件。
		/// </summary>
		protected RequiredFieldValidator _tbxDateAndTime;

		/// <summary>
		/// tr_13 控件。
		/// </summary>
		protected HtmlTableRow tr_13;

		/// <summary>
		/// tbxTel 控件。
		/// </summary>
		protected TextBox tbxTel;

		/// <summary>
		/// tr_14 控件。
		/// </summary>
		protected HtmlTableRow tr_14;

		/// <summary>
		/// tbxMobileTel 控件。
		/// </summary>
		protected TextBox tbxMobileTel;

		/// <summary>
		/// tr_15 控件。
		/// </summary>
		protected HtmlTableRow tr_15;

		/// <summary>
		/// tbxTel1 控件。
		/// </summary>
		protected TextBox tbxTel1;

		/// <summary>
		/// tr_16 控件。
		/// </summary>
		protected HtmlTableRow tr_16;

		/// <summary>
		/// tbxTel2 控件。
		/// </summary>
		protected TextBox tbxTel2;

		/// <summary>
		/// tr_17 控件。
		/// </summary>
		protected HtmlTableRow tr_17;

		/// <summary>
		/// tbxTel3 控件。
		/// </summary>
		protected TextBox tbxTel3;

		/// <summary>
		/// tr_18 控件。
		/// </summary>
		protected HtmlTableRow tr_18;

		/// <summary>
		/// tbxQQ 控件。
		/// </summary>
		protected TextBox tbxQQ;

		/// <summary>
		/// tr_19 控件。
		/// </summary>
		protected HtmlTableRow tr_19;

		/// <summary>
		/// tbxWeiXin 控件。
		/// </summary>
		protected TextBox tbxWeiXin;

		/// <summary>
		/// tr_20 控件。
		/// </summary>
		protected HtmlTableRow tr_20;

		/// <summary>
		/// tbxEmail 控件。
		/// </summary>
		protected TextBox tbxEmail;

		/// <summary>
		/// tr_21 控件。
		/// </summary>
		protected HtmlTableRow tr_21;

		/// <summary>
		/// tbxHeight 控件。
		/// </summary>
		protected TextBox tbxHeight;

		/// <summary>
		/// tr_22 控件。
		/// </summary>
		protected HtmlTableRow tr_22;

		/// <summary>
		/// tbxWeight 控件。
		/// </summary>
		protected TextBox tbxWeight;

		/// <summary>
		/// tr_23 控件。
		/// </summary>
		protected HtmlTableRow tr_23;

		/// <summary>
		/// tbxHomeAddress 控件。
		/// </summary>
		protected TextBox tbxHomeAddress;

		/// <summary>
		/// tr_24 控件。
		/// </summary>
		protected HtmlTableRow tr_24;

		/// <summary>
		/// tbxCountry 控件。
		/// </summary>
		protected TextBox tbxCountry;

		/// <summary>
		/// tr_25 控件。
		/// </summary>
		protected HtmlTableRow tr_25;

		/// <summary>
		/// tbxNation 控件。
		/// </summary>
		protected TextBox tbxNation;

		/// <summary>
		/// tr_26 控件。
		/// </summary>
		protected HtmlTableRow tr_26;

		/// <summary>
		/// ddlProvince 控件。
		/// </summary>
		protected HtmlSelect ddlProvince;

		/// <summary>
		/// tr_27 控件。
		/// </summary>
		protected HtmlTableRow tr_27;

		/// <summary>
		/// ddlCity 控件。
		/// </summary>
		protected HtmlSelect ddlCity;

		/// <summary>
		/// tr_28 控件。
		/// </summary>
		protected HtmlTableRow tr_28;

		/// <summary>
		/// ddlArea 控件。
		/// </summary>
		protected HtmlSelect ddlArea;

		/// <summary>
		/// tr_29 控件。
		/// </summary>
		protected HtmlTableRow tr_29;

		/// <summary>
		/// tbxStreet 控件。
		/// </summary>
		protected TextBox tbxStreet;

		/// <summary>
		/// tr_30 控件。
		/// </summary>
		protected HtmlTableRow tr_30;

		/// <summary>
		/// tbxConsignee 控件。
		/// </summary>
		protected TextBox tbxConsignee;

		/// <summary>
		/// tr_31 控件。
		/// </summary>
		protected HtmlTableRow tr_31;

		/// <summary>
		/// tbxConsigneePhone 控件。
		/// </summary>
		protected TextBox tbxConsigneePhone;

		/// <summary>
		/// tr_32 控件。
		/// </summary>
		protected HtmlTableRow tr_32;

		/// <summary>
		/// tbxPostCode 控件。
		/// </summary>
		protected TextBox tbxPostCode;

		/// <summary>
		/// tr_33 控件。
		/// </summary>
		protected HtmlTableRow tr_33;

		/// <summary>
		/// tbxSchool 控件。
		/// </summary>
		protected TextBox tbxSchool;

		/// <summary>
		/// tr_34 控件。
		/// </summary>
		protected HtmlTableRow tr_34;

		/// <summary>
		/// tbxGrade 控件。
		/// </summary>
		protected TextBox tbxGrade;

		/// <summary>
		/// tr_35 控件。
		/// </summary>
		protected HtmlTableRow tr_35;

		/// <summary>
		/// tbxClass 控件。
		/// </summary>
		protected TextBox tbxClass;

		/// <summary>
		/// tr_36 控件。
		/// </summary>
		protected HtmlTableRow tr_36;

		/// <summary>
		/// tbxCompany 控件。
		/// </summary>
		protected TextBox tbxCompany;

		/// <summary>
		/// tr_37 控件。
		/// </summary>
		protected HtmlTableRow tr_37;

		/// <summary>
		/// tbxHeadship 控件。
		/// </summary>
		protected TextBox tbxHeadship;

		/// <summary>
		/// tr_38 控件。
		/// </summary>
		protected HtmlTableRow tr_38;

		/// <summary>
		/// tbxDiploma 控件。
		/// </summary>
		protected TextBox tbxDiploma;

		/// <summary>
		/// tr_39 控件。
		/// </summary>
		protected HtmlTableRow tr_39;

		/// <summary>
		/// tbxVIPLastDate 控件。
		/// </summary>
		protected TextBox tbxVIPLastDate;

		/// <summary>
		/// tr_40 控件。
		/// </summary>
		protected HtmlTableRow tr_40;

		/// <summary>
		/// tbxFatherName 控件。
		/// </summary>
		protected TextBox tbxFatherName;

		/// <summary>
		/// tr_41 控件。
		/// </summary>
		protected HtmlTableRow tr_41;

		/// <summary>
		/// tbxFatherMobileTel 控件。
		/// </summary>
		protected TextBox tbxFatherMobileTel;

		/// <summary>
		/// tr_42 控件。
		/// </summary>
		protected HtmlTableRow tr_42;

		/// <summary>
		/// tbxFatherUnit 控件。
		/// </summary>
		protected TextBox tbxFatherUnit;

		/// <summary>
		/// tr_43 控件。
		/// </summary>
		protected HtmlTableRow tr_43;

		/// <summary>
		/// tbxFatherHeadship 控件。
		/// </summary>
		protected TextBox tbxFatherHeadship;

		/// <summary>
		/// tr_44 控件。
		/// </summary>
		protected HtmlTableRow tr_44;

		/// <summary>
		/// tbxMotherName 控件。
		/// </summary>
		protected TextBox tbxMotherName;

		/// <summary>
		/// tr_45 控件。
		/// </summary>
		protected HtmlTableRow tr_45;

		/// <summary>
		/// tbxMotherMobileTel 控件。
		/// </summary>
		protected TextBox tbxMotherMobileTel;

		/// <summary>
		/// tr_46 控件。
		/// </summary>
		protected HtmlTableRow tr_46;

		/// <summary>
		/// tbxMotherUnit 控件。
		/// </summary>
		protected TextBox tbxMotherUnit;

		/// <summary>
		/// tr_47 控件。
		/// </summary>
		protected HtmlTableRow tr_47;

		/// <summary>
		/// tbxMotherHeadship 控件。
		/// </summary>
		protected TextBox tbxMotherHeadship;

		/// <summary>
		/// c1 控件。
		/// </summary>
		protected HtmlTableRow c1;

		/// <summary>
		/// labCustom1 控件。
		/// </summary>
		protected Label labCustom1;

		/// <summary>
		/// tbxCustom1 控件。
		/// </summary>
		protected TextBox tbxCustom1;

		/// <summary>
		/// c2 控件。
		/// </summary>
		protected HtmlTableRow c2;

		/// <summary>
		/// labCustom2 控件。
		/// </summary>
		protected Label labCustom2;

		/// <summary>
		/// tbxCustom2 控件。
		/// </summary>
		protected TextBox tbxCustom2;

		/// <summary>
		/// c3 控件。
		/// </summary>
		protected HtmlTableRow c3;

		/// <summary>
		/// labCustom3 控件。
		/// </summary>
		protected Label labCustom3;

		/// <summary>
		/// tbxCustom3 控件。
		/// </summary>
		protected TextBox tbxCustom3;

		/// <summary>
		/// c4 控件。
		/// </summary>
		protected HtmlTableRow c4;

		/// <summary>
		/// labCustom4 控件。
		/// </summary>
		protected Label labCustom4;

		/// <summary>
		/// tbxCustom4 控件。
		/// </summary>
		protected TextBox tbxCustom4;

		/// <summary>
		/// c5 控件。
		/// </summary>
		protected HtmlTableRow c5;

		/// <summary>
		/// labCustom5 控件。
		/// </summary>
		protected Label labCustom5;

		/// <summary>
		/// tbxCustom5 控件。
		/// </summary>
		protected TextBox tbxCustom5;

		/// <summary>
		/// tr_48 控件。
		/// </summary>
		protected HtmlTableRow tr_48;

		/// <summary>
		/// tbxIDcard 控件。
		/// </summary>
		protected TextBox tbxIDcard;

		/// <summary>
		/// tr_49 控件。
		/// </summary>
		protected HtmlTableRow tr_49;

		/// <summary>
		/// tbxSignInID 控件。
		/// </summary>
		protected TextBox tbxSignInID;

		/// <summary>
		/// tr_50 控件。
		/// </summary>
		protected HtmlTableRow tr_50;

		/// <summary>
		/// cbxSignInSMS 控件。
		/// </summary>
		protected CheckBox cbxSignInSMS;

		/// <summary>
		/// tr_51 控件。
		/// </summary>
		protected HtmlTableRow tr_51;

		/// <summary>
		/// ddlConsultant 控件。
		/// </summary>
		protected DropDownList ddlConsultant;

		/// <summary>
		/// _ddlConsultant 控件。
		/// </summary>
		protected CompareValidator _ddlConsultant;

		/// <summary>
		/// SimpleCode1 控件。
		/// </summary>
		protected UserCol.SimpleCode SimpleCode1;

		/// <summary>
		/// tr_52 控件。
		/// </summary>
		protected HtmlTableRow tr_52;

		/// <summary>
		/// ddlMedia 控件。
		/// </summary>
		protected DropDownList ddlMedia;

		/// <summary>
		/// _ddlMedia 控件。
		/// </summary>
		protected CompareValidator _ddlMedia;

		/// <summary>
		/// tr_53 控件。
		/// </summary>
		protected HtmlTableRow tr_53;

		/// <summary>
		/// tbxRemark 控件。
		/// </summary>
		protected TextBox tbxRemark;

		/// <summary>
		/// tr_54 控件。
		/// </summary>
		protected HtmlTableRow tr_54;

		/// <summary>
		/// tbxNextReplyDate 控件。
		/// </summary>
		protected TextBox tbxNextReplyDate;

		/// <summary>
		/// tr_55 控件。
		/// </summary>
		protected HtmlTableRow tr_55;

		/// <summary>
		/// ddlFingerState 控件。
		/// </summary>
		protected DropDownList ddlFingerState;

		/// <summary>
		/// tr_56 控件。
		/// </summary>
		protected HtmlTableRow tr_56;

		/// <summary>
		/// tbxFingerCode 控件。
		/// </summary>
		protected UserCol.FingerCode tbxFingerCode;

		/// <summary>
		/// tr_57 控件。
		/// </summary>
		protected HtmlTableRow tr_57;

		/// <summary>
		/// ddlUser 控件。
		/// </summary>
		protected DropDownList ddlUser;

		/// <summary>
		/// _ddlUser 控件。
		/// </summary>
		protected CompareValidator _ddlUser;

		/// <summary>
		/// tr_58 控件。
		/// </summary>
		protected HtmlTableRow tr_58;

		/// <summary>
		/// ddlLockState 控件。
		/// </summary>
		protected DropDownList ddlLockState;

		/// <summary>
		/// vsyMsgs 控件。
		/// </summary>
		protected ValidationSummary vsyMsgs;


		/// <summary>
		/// btnPost 控件。
		/// </summary>
		protected Button btnPost;

		/// <summary>
		/// __mt_labBack 控件。
		/// </summary>
		protected HtmlGenericControl __mt_labBack;

		/// <summary>
		/// up 控件。
		/// </summary>
		protected System.Web.UI.UpdatePanel up;

		/// <summary>
		/// Dictionary1 控件。
		/// </summary>
		protected UserCol.Dictionary Dictionary1;
		#endregion
		
		
		/// <summary>
		/// Runs on every request. The permission checks, the optional rewrite hand-off and the
		/// script and dictionary registration happen on postbacks too. The data binding and field
		/// filling only happen on the first load, because control values survive postbacks in view
		/// state.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
			// The group check runs first so it comes before any redirect below. It is repeated
			// further down, together with the edit permission.
			CallPurviewGroup(PurviewGroup.教务管理权限);
            col_Header1.SelectedModule = User_Col.Module.jiaowu;
            col_StuControlPanel1.SelectedButton = User_Col.ControlPanelButtons.jibeng;
            // Reads the module just set on the header, so this line must stay after the header
            // assignment.
            col_StuControlPanel1.SelectedModule = col_Header1.SelectedModule;
			// With no StudentID the page is registering a new student, and there is no record for
			// the control panel to act on, so the panel is hidden.
			if (Request.QueryString["StudentID"] == null)
			{
				col_StuControlPanel1.Visible = false;
			}

			// Only the Advanced version with RewriteStudentForm switched on hands off to
			// toRewritePage. Every other version goes on with this page.
			switch (swq.VersionType)
			{
				case VersionType.Advanced:
					if (swq.RewriteStudentForm) toRewritePage();
					break;
			}

			CallPurviewGroup(PurviewGroup.教务管理权限);
			CallPurview(Purviews.教务_教务_学员编辑);
			// Pressing Enter in the form submits through btnPost, so btnPost_Click runs.
			Form.DefaultButton = btnPost.ClientID;

			// These client script registrations are repeated on every request, including
			// postbacks, so the calendar and plugin scripts are still there after a partial or
			// full postback.
			swq.JScript.swCalendar();
			swq.JScript.VerifyPlugins();
			swq.JScript.RegisteredAvicap();
			swq.JScript.RegisteredFinger();

			// Links text boxes to dictionary categories by number. The same numbers reappear,
			// paired with the same boxes, in the data string that btnPost_Click saves. Father and
			// mother units share category 7, and the three headship boxes share category 5.
			swq.Web.setDictionary(tbxGrade, 3);
			swq.Web.setDictionary(tbxClass, 4);
			swq.Web.setDictionary(tbxHeadship, 5);
			swq.Web.setDictionary(tbxDiploma, 6);
			swq.Web.setDictionary(tbxFatherUnit, 7);
			swq.Web.setDictionary(tbxMotherUnit, 7);
			swq.Web.setDictionary(tbxFatherHeadship, 5);
			swq.Web.setDictionary(tbxMotherHeadship, 5);
			swq.Web.setDictionary(tbxSchool, 8);
			swq.JScript.wpCalendar();
			// Focusing either date box opens the client calendar through showCalendar.
			tbxVIPLastDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
			tbxNextReplyDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
			// With an Access database, the Business and Professional versions disable the
			// fingerprint state and code inputs. Other databases and versions leave them enabled.
			if (swq.DatabaseType == DatabaseType.Access)
			{
				switch (swq.VersionType)
				{
					case VersionType.Business:
					case VersionType.Professional:
						ddlFingerState.Enabled = false;
						tbxFingerCode.Enabled = false;
						break;
				}
			}

			// First-load setup. On a postback only the address selects are re-initialised, in the
			// else branch at the end.
			if (!IsPostBack)
			{
				Form.DefaultFocus = tbxStudentName.ClientID;

				StringBuilder sb = new StringBuilder();
				// The StringBuilder stays empty when media rows exist, so Ann1 is then set to an
				// empty string.
				if (swq.Cache.GetMedia().Rows.Count == 0)
				{
					sb.AppendFormat("<a href='{0}'>报名前请先创建广告媒体</a>。", "../ConsultManage/Media.aspx" );
				}
				this.Ann1.Text = sb.ToString();
				
				// Prefills the name from the query string. A PotentialID or an existing student
				// loaded below overwrites it.
				if (!string.IsNullOrEmpty(Request.QueryString["name"]))
				{
					tbxStudentName.Text = Request.QueryString["name"];
				}

				// Fill adds a placeholder item to the school list. btnPost_Click treats a selected
				// value of "0" as "nothing chosen".
				ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
				if (Request.QueryString["StudentID"] == null)
				{
					// For a new student the consultant placeholder reads "-自动-" unless the mode is
					// OnlyStaff. When editing, the placeholder is a single space instead. Outside
					// OnlyStaff the list is also disabled below.
					ddlConsultant.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), swq.ConsultantGatherMode != ConsultantGatherMode.OnlyStaff ? "-自动-" : Rs.Strings.请选择);
    			}
				else
				{
					ddlConsultant.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), swq.ConsultantGatherMode != ConsultantGatherMode.OnlyStaff ? " " : Rs.Strings.请选择);
				}
				
				ddlMedia.DataSource = swq.Cache.Fill(swq.Cache.GetMedia(), Rs.Strings.请选择);
				ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
				rblStudentType.DataSource = swq.Cache.GetStuRole();
				// Binds every data source assigned above in one call. It must run before any
				// Selected call, because rblStudentType and the drop-downs have no items until
				// then.
				DataBind();

				// Each custom field row's CustomIndex from 1 to 5 maps to row c1 to c5, and other
				// indexes are ignored. The visibility set here is overwritten whenever
				// rblStudentType_SelectedIndexChanged runs later in this method.
				DataTable dtFields = db.CustomFields.GetCustomFields("Student");
				foreach (DataRow dr in dtFields.Rows)
				{
					switch ((int)dr["CustomIndex"])
					{
						case 1:
							// A missing or unreadable CustomState counts as false, so the row is
							// hidden.
							c1.Visible = swq.Data.GetBoolean(dr["CustomState"], false);
							// CustomWidth is cast straight to int and used as a pixel width.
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
					}
				}

				// Outside OnlyStaff mode the consultant list is read-only, and its validator is
				// disabled too, so a placeholder selection does not block submission.
				if (swq.ConsultantGatherMode != ConsultantGatherMode.OnlyStaff)
				{
					ddlConsultant.Enabled = false;
					_ddlConsultant.Enabled = false;
				}

				// New-student branch: default values, the next student ID, the default role and an
				// optional prefill from a potential record.
				if (Request.QueryString["StudentID"] == null)
				{
					swq.JScript.AddressInit("", "", "");
					// GetMaxStudentID gets the current year and that year followed by five zeros,
					// for example 2030 gives 203000000. The box shows its result plus one.
					// btnPost_Click recomputes the ID at insert time and ignores this box, so the
					// shown number is only a preview.
					tbxStudentID.Text = (db.Student.GetMaxStudentID(cDateTime.Now.Year, int.Parse(cDateTime.Now.Year + "00000")) + 1).ToString();
					// Preselects the sex item whose value is "0".
					rblSex.Items.FindByValue("0").Selected = true;
					// The same timestamp text goes into the box and to SetNowDateTime. At insert,
					// GetNowDateTime receives the box text back.
					tbxDateAndTime.Text = cDateTime.Now.ToString();
					SetNowDateTime(tbxDateAndTime.Text);

					//设置学员状态为默认学员类型
					DataRow[] defaultRoles = swq.Cache.GetStuRole().Select("DefaultRole = 1");
					// Takes the first role flagged DefaultRole = 1, or null when no role is
					// flagged, in which case nothing is preselected.
					DataRow drStuRole = defaultRoles.Length > 0 ? defaultRoles[0] : null;
					if (drStuRole != null)
					{
						swq.Web.Selected(rblStudentType, drStuRole["StuRoleID"]);
					}

					// Runs the type-change handler by hand so row visibility matches the
					// preselected role. Without a selection the rows keep their markup visibility.
					if (rblStudentType.SelectedItem != null)
					{
						rblStudentType_SelectedIndexChanged(rblStudentType, new EventArgs());
					}

					// Prefills from a potential record. The code reads Rows[0] directly, so the ID
					// is expected to match a row, and a non-numeric ID makes int.Parse throw.
					if (!string.IsNullOrEmpty(Request.QueryString["PotentialID"]))
					{
						DataTable dtPotential = db.Potential.GetPotential(int.Parse(Request.QueryString["PotentialID"]));
						tbxStudentName.Text = dtPotential.Rows[0]["PotentialName"].ToString();
						swq.Web.Selected(rblSex, dtPotential.Rows[0]["Sex"]);
						tbxAppellation.Text = dtPotential.Rows[0]["Appellation"].ToString();
						tbxBirthday.Text = swq.Tools.DateFormat(dtPotential.Rows[0]["Birthday"], "d");
						tbxTel.Text = dtPotential.Rows[0]["Tel"].ToString();
						tbxMobileTel.Text = dtPotential.Rows[0]["Phone"].ToString();
						tbxQQ.Text = dtPotential.Rows[0]["QQ"].ToString();
						tbxEmail.Text = dtPotential.Rows[0]["Email"].ToString();
						tbxHomeAddress.Text = dtPotential.Rows[0]["HomeAddress"].ToString();
						tbxPostCode.Text = dtPotential.Rows[0]["PostCode"].ToString();
						tbxSchool.Text = dtPotential.Rows[0]["School"].ToString();
						tbxGrade.Text = dtPotential.Rows[0]["Grade"].ToString();
						tbxClass.Text = dtPotential.Rows[0]["Class"].ToString();
						tbxRemark.Text = dtPotential.Rows[0]["Remark"].ToString();
						swq.Web.Selected(ddlMedia, dtPotential.Rows[0]["MediaID"]);
						// The potential's UserID becomes the preselected consultant, even though
						// the list may be disabled in this mode.
						swq.Web.Selected(ddlConsultant, dtPotential.Rows[0]["UserID"]);
                        // 分校 从远程数据库同步上来的潜客 学校id不同，没法处理，此处 增加判断。

                        if (ddlSchool.Enabled)
                        {
							// The school is copied only while the school list is enabled. The
							// existing comment gives the reason for this check.
							swq.Web.Selected(ddlSchool, dtPotential.Rows[0]["SchoolID"]);
						}

						//学员姓名有可能是新建的，所以需要在下面处理
						tbxStudentName_TextChanged(tbxStudentName, new EventArgs());
					}
				}
				else
				{
					// Edit branch. GetInt converts the StudentID query value. When no row comes
					// back, the form keeps only its bound lists and defaults.
					DataTable dt = db.Student.GetStudent(swq.Tools.GetInt(Request.QueryString["StudentID"]));
					if (dt.Rows.Count != 0)
					{
						tbxStudentID.Text = dt.Rows[0]["StudentID"].ToString();
						// The student ID cannot be changed while editing. The update identifies
						// the record by the query StudentID instead.
						tbxStudentID.Enabled = false;
						tbxStudentName.Text = dt.Rows[0]["StudentName"].ToString();
						tbxPYSimple.Text = dt.Rows[0]["PYSimple"].ToString();
						tbxByname.Text = dt.Rows[0]["Byname"].ToString();
						tbxBirthday.Text = swq.Tools.DateFormat(dt.Rows[0]["Birthday"],"d");
						tbxPassword.Text = dt.Rows[0]["Password"].ToString();
						tbxPoints.Text = dt.Rows[0]["Points"].ToString();
						// Parses the stored value and formats it again, so the box shows it in the
						// server culture's default date and time format.
						tbxDateAndTime.Text = DateTime.Parse(dt.Rows[0]["DateAndTime"].ToString()).ToString();
						tbxAppellation.Text = dt.Rows[0]["Appellation"].ToString();
						tbxTel.Text = dt.Rows[0]["Tel"].ToString();
						tbxMobileTel.Text = dt.Rows[0]["Phone"].ToString();
						tbxTel1.Text = dt.Rows[0]["Tel1"].ToString();
						tbxTel2.Text = dt.Rows[0]["Tel2"].ToString();
						tbxTel3.Text = dt.Rows[0]["Tel3"].ToString();
						tbxEmail.Text = dt.Rows[0]["Email"].ToString();
						tbxQQ.Text = dt.Rows[0]["QQ"].ToString();
						tbxHomeAddress.Text = dt.Rows[0]["HomeAddress"].ToString();
						tbxPostCode.Text = dt.Rows[0]["PostCode"].ToString();
						tbxSchool.Text = dt.Rows[0]["School"].ToString();
						tbxGrade.Text = dt.Rows[0]["Grade"].ToString();
						tbxClass.Text = dt.Rows[0]["Class"].ToString();
						tbxCompany.Text = dt.Rows[0]["Company"].ToString();
						tbxHeadship.Text = dt.Rows[0]["Headship"].ToString();
						tbxIDcard.Text = dt.Rows[0]["IDcard"].ToString();
						tbxSignInID.Text = dt.Rows[0]["SignInID"].ToString();
						tbxRemark.Text = dt.Rows[0]["Remark"].ToString();
						// Only a real DateTime is formatted. DBNull or any other value leaves the
						// box empty.
						tbxNextReplyDate.Text = dt.Rows[0]["NextReplyDate"] is DateTime ? ((DateTime)dt.Rows[0]["NextReplyDate"]).ToString("d") : "";
						swq.Web.Selected(ddlFingerState, dt.Rows[0]["FingerState"]);
						tbxFingerCode.Text = dt.Rows[0]["FingerCode"].ToString();

						// Keeps the original fingerprint state and code. btnPost_Click compares
						// them with the submitted values to decide which fingerprint record to
						// add.
						ViewState["FingerState"] = swq.Tools.GetInt(dt.Rows[0]["FingerState"]);
						ViewState["FingerCode"] = dt.Rows[0]["FingerCode"].ToString();

						tbxDiploma.Text = dt.Rows[0]["Diploma"].ToString();
						tbxVIPLastDate.Text = swq.Tools.DateFormat(dt.Rows[0]["VIPLastDate"],"d");
						// The column is unboxed as int, and any value other than 否 ticks the box.
						cbxSignInSMS.Checked = ((int)dt.Rows[0]["SignInSMS"] != (int)OptionsOfEnum.否);
						tbxFatherName.Text = dt.Rows[0]["FatherName"].ToString();
						tbxFatherMobileTel.Text = dt.Rows[0]["FatherPhone"].ToString();
						tbxFatherUnit.Text = dt.Rows[0]["FatherUnit"].ToString();
						tbxFatherHeadship.Text = dt.Rows[0]["FatherHeadship"].ToString();
						tbxMotherName.Text = dt.Rows[0]["MotherName"].ToString();
						tbxMotherMobileTel.Text = dt.Rows[0]["MotherPhone"].ToString();
						tbxMotherUnit.Text = dt.Rows[0]["MotherUnit"].ToString();
						tbxMotherHeadship.Text = dt.Rows[0]["MotherHeadship"].ToString();
						tbxCustom1.Text = dt.Rows[0]["Custom1"].ToString();
						tbxCustom2.Text = dt.Rows[0]["Custom2"].ToString();
						tbxCustom3.Text = dt.Rows[0]["Custom3"].ToString();
						tbxCustom4.Text = dt.Rows[0]["Custom4"].ToString();
						tbxCustom5.Text = dt.Rows[0]["Custom5"].ToString();
						// A stored photo is shown through GetStudentPhoto.aspx. The ViewState flag
						// lets page_LoadComplete tell the client script that a photo exists.
						if (dt.Rows[0]["Photo"] is byte[])
						{
							__mt_Preview.Visible = true;
							__mt_Preview.ImageUrl = "../../GetStudentPhoto.aspx?StudentID=" + dt.Rows[0]["StudentID"].ToString();
							ViewState["photo"] = true;
						}
						swq.Web.Selected(rblSex, dt.Rows[0]["Sex"]);
						swq.Web.Selected(rblStudentType, dt.Rows[0]["StudentType"]);
						// School, consultant, media and user use the Selected overload that also
						// takes a HistoryKeys value.
						swq.Web.Selected(ddlSchool, dt.Rows[0]["SchoolID"], HistoryKeys.SchoolID);
						//自动获取课程顾问或者添加时指定课程顾问
						//学员可能有相同的课程顾问，但是系统指定不是原来的，修改的时候要保留之前的课程顾问
						swq.Web.Selected(ddlConsultant, dt.Rows[0]["ConsultantID"], HistoryKeys.UserID);
						
						swq.Web.Selected(ddlMedia, dt.Rows[0]["MediaID"], HistoryKeys.MediaID);
						swq.Web.Selected(ddlUser, dt.Rows[0]["UserID"], HistoryKeys.UserID);
						tbxCountry.Text = dt.Rows[0]["Country"].ToString();
						tbxNation.Text = dt.Rows[0]["Nation"].ToString();
						tbxStreet.Text = dt.Rows[0]["Street"].ToString();
						tbxConsignee.Text = dt.Rows[0]["Consignee"].ToString();
						tbxConsigneePhone.Text = dt.Rows[0]["ConsigneePhone"].ToString();
						tbxWeiXin.Text = dt.Rows[0]["WeiXin"].ToString();
						tbxHeight.Text = dt.Rows[0]["Height"].ToString();
						tbxWeight.Text = dt.Rows[0]["Weight"].ToString();
						swq.Web.Selected(ddlLockState, dt.Rows[0]["LockState"]);
						// Initialises the client address selects with the stored province, city
						// and area.
						swq.JScript.AddressInit(dt.Rows[0]["Province"].ToString(), dt.Rows[0]["City"].ToString(), dt.Rows[0]["Area"].ToString());

						//如果 rblStudentType.SelectedItem == null 则说明表单没有绑定过，
						//此时选中默认学员类型
						if (rblStudentType.SelectedItem != null)
						{
						    // The stored type matched a list item, so its field layout is applied.
						    rblStudentType_SelectedIndexChanged(rblStudentType, new EventArgs ());
						}
						else
						{
						    // No item matched the stored type. The default role is selected, or
						    // the item with value 1 when there is no default role, and the layout
						    // is applied either way.
						    DataRow[] defaultRoles = swq.Cache.GetStuRole ().Select ("DefaultRole = 1");
						    DataRow drStuRole = defaultRoles.Length > 0 ? defaultRoles[0] : null;
						    if (drStuRole != null)
						    {
						        swq.Web.Selected (rblStudentType, drStuRole["StuRoleID"]);
						        rblStudentType_SelectedIndexChanged (rblStudentType, new EventArgs ());
						    }
						    else
						    {
						        swq.Web.Selected (rblStudentType, 1);
						        rblStudentType_SelectedIndexChanged (rblStudentType, new EventArgs ());
						    }
						}
						

					}
				}
			}
			else
			{
				// The province, city and area selects are filled by client script. On postback
				// they are rebuilt from the values the browser posted, so the user's choice
				// survives.
				swq.JScript.AddressInit(Request.Form["ddlProvince"], Request.Form["ddlCity"], Request.Form["ddlArea"]);
			}
		}
		/// <summary>
		/// 删除图片
		/// </summary>
		protected void lbnDelete_Click(object sender, EventArgs e)
		{
			// Deletes the stored photo of the student in the query string. The preview and hidden
			// fields change only when the delete succeeds.
			bool flag;
			flag = db.Student.DeleteStudentPhoto(swq.Tools.GetInt(Request.QueryString["StudentID"]));
			if (flag)
			{
				// Resets the preview to the theme placeholder image.
				__mt_Preview.ImageUrl = accTheme("pic.gif");
				// Clearing both hidden fields matters because GetPhotoBytes falls back to
				// imgByteString when no file is chosen. Without this, the next save would write
				// the deleted photo back.
				imgByteString.Value = "";//清空上传图片值
				imgUrl.Value = "";//清空上传图片值
			}
		}
		//-----------提交后的处理
		protected void btnPost_Click(object sender, EventArgs e)
		{
			// Collects every validation message before anything is saved. The save runs only when
			// CallValidate returns true.
			Message msg = new Message(true);
			if (tbxStudentName.Text.Trim() == "") { msg.Add(Rs.Messages.请输入姓名); }
			// Value "0" is the placeholder item added by Fill, so choosing it counts as no school.
			if (ddlSchool.SelectedItem == null || ddlSchool.SelectedItem.Value == "0") { msg.Add(Rs.Messages.请选择校区); }
			if (tbxDateAndTime.Text.Trim() == "") { msg.Add(Rs.Messages.请输入日期); }
			if (ddlMedia.SelectedItem == null || ddlMedia.SelectedItem.Value == "0") { msg.Add(Rs.Messages.请选择获知广告的方式); }
			// Checks SelectedValue directly. "0" again stands for the placeholder.
			if (ddlUser.SelectedValue == "0") { msg.Add(Rs.Messages.请选择录入员); }
			// At least one of the phone and mobile boxes must be non-blank after trimming.
			if (tbxTel.Text.Trim() == "" && tbxMobileTel.Text.Trim() == "") { msg.Add(Rs.Messages.电话或手机至少填写一个); }
			// Only the Trial version has the student count limit.
			switch (swq.VersionType)
			{
				case VersionType.Trial:
					if (string.IsNullOrEmpty(Request.QueryString["StudentID"]))
					{
						// The trial edition limits the total number of students, and only new
						// registrations are checked against the limit.
						if (db.GetCount("Student") >= swq.MaxStudentCount) { msg.Add(Rs.Messages.学员数超); }
					}
					break;
			}
			if (msg.CallValidate())
			{
				// Insert path for a new student. The else branch updates the student named in the
				// query string.
				if (Request.QueryString["StudentID"] == null)
				{
					// Runs before any database write so a repeated submission is stopped before a
					// second insert.
					VerifyPost();//验证用户是否重复提交了表单
					// Read before the insert so the photo goes in the same call. null becomes
					// DBNull below.
					byte[] photoBytes = GetPhotoBytes();
					// Same formula as in Page_Load, recomputed now so the ID reflects students
					// added since the form was opened. This value, not the text box, is the ID
					// that is inserted.
					int iStuID = db.Student.GetMaxStudentID(cDateTime.Now.Year, int.Parse(cDateTime.Now.Year + "00000")) + 1;

					// A typed password is always kept. Only a blank one is replaced, according to
					// StuDefaultPassword: 1 uses the birthday, 2 the new student ID, 3 the last
					// six phone digits. Other positive values leave it blank.
					string _password = tbxPassword.Text.Trim();
					// Settings of 0 or less keep the blank password.
					if (_password == "" && swq.StuDefaultPassword > 0)
					{
						// The birthday becomes eight digits in yyyyMMdd order, year then month
						// then day.
						if (swq.StuDefaultPassword == 1)
						{
							// An unparsable birthday leaves the password blank, as an empty one
							// does.
							DateTime dtBirthday;
							if(tbxBirthday.Text.Trim().Length>0 && DateTime.TryParse(tbxBirthday.Text, out dtBirthday))
								_password = dtBirthday.ToString("yyyyMMdd");
							else
							{
								_password = "";
							}
						}
						else if (swq.StuDefaultPassword == 2) { _password = iStuID.ToString(); }
						else if (swq.StuDefaultPassword == 3)
						{
							// Uses the mobile number after ToDBC, for example "12345678901" gives
							// "678901". When it has fewer than six characters the phone number is
							// tried. When both are shorter, the password stays blank.
							string sMobile = swq.Tools.ToDBC(tbxMobileTel.Text.Trim());
							if (sMobile.Length >= 6)
							{
								_password = sMobile.Substring(sMobile.Length - 6, 6);
							}
							else
							{
								string sTel = swq.Tools.ToDBC(tbxTel.Text.Trim());
								if (sTel.Length >= 6)
								{
									_password = sTel.Substring(sTel.Length - 6, 6);
								}
							}
						}
					}

					// Arguments are positional and must match InsertStudentTran's parameter order.
					// The birthday comes from GetBirthday with both the birthday text and the ID
					// card. Province, city and area come from the raw form, with "" when missing.
					// PotentialID is 0 when absent.
					db.Student.InsertStudentTran(iStuID,
						tbxStudentName.Text.Trim(),
						tbxPYSimple.Text.Trim(),
						tbxByname.Text.Trim(),
						tbxAppellation.Text.Trim(),
						int.Parse(rblSex.SelectedValue),
						int.Parse(rblStudentType.SelectedValue),
						swq.Tools.GetBirthday(tbxBirthday.Text.Trim(), tbxIDcard.Text.Trim()),
						int.Parse(ddlSchool.SelectedValue), ddlSchool.SelectedItem.Text,
						(photoBytes == null ? DBNull.Value : (object)photoBytes),
						_password,
						swq.Tools.GetInt(tbxPoints.Text),
						GetNowDateTime(tbxDateAndTime.Text),
						swq.Tools.ToDBC(tbxTel.Text.Trim()),
						swq.Tools.ToDBC(tbxMobileTel.Text.Trim()),
						swq.Tools.ToDBC(tbxTel1.Text.Trim()),
						swq.Tools.ToDBC(tbxTel2.Text.Trim()),
						swq.Tools.ToDBC(tbxTel3.Text.Trim()),
						swq.Tools.ToDBC(tbxQQ.Text.Trim()),
						swq.Tools.ToDBC(tbxEmail.Text.Trim()),
						tbxHomeAddress.Text.Trim(),
						swq.Tools.ToDBC(tbxPostCode.Text),
						tbxSchool.Text.Trim(),
						tbxGrade.Text.Trim(),
						tbxClass.Text.Trim(),
						tbxCompany.Text.Trim(),
						tbxHeadship.Text.Trim(),
						tbxDiploma.Text.Trim(),
						swq.Tools.AllowDBNull(tbxVIPLastDate.Text),
						(cbxSignInSMS.Checked ? (int)OptionsOfEnum.是 : (int)OptionsOfEnum.否),
						tbxFatherName.Text.Trim(),
						swq.Tools.ToDBC(tbxFatherMobileTel.Text),
						tbxFatherUnit.Text.Trim(),
						tbxFatherHeadship.Text.Trim(),
						tbxMotherName.Text.Trim(),
						swq.Tools.ToDBC(tbxMotherMobileTel.Text),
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
						Request.Form["ddlProvince"] ?? "",
						Request.Form["ddlCity"] ?? "",
						Request.Form["ddlArea"] ?? "",
						tbxStreet.Text.Trim(),
						tbxConsignee.Text.Trim(),
						tbxConsigneePhone.Text.Trim(),
						tbxWeiXin.Text.Trim(),
						swq.Tools.GetInt(tbxHeight.Text),
						swq.Tools.GetInt(tbxWeight.Text),
						int.Parse(ddlLockState.SelectedValue), 0, // RegType：同桌面版，非列车学员报名
						(string.IsNullOrEmpty(Request.QueryString["PotentialID"]) ? 0 : int.Parse(Request.QueryString["PotentialID"]))
					);
					//更新指纹--------
					try
					{
						// A fingerprint record is added only when state 1 is chosen and a code was
						// entered. Any exception here is discarded, so the inserted student stays
						// saved.
						if (int.Parse(ddlFingerState.SelectedValue) == 1 && tbxFingerCode.Text.Trim() != "")
						{
							db.Finger.AddFinger(iStuID, tbxFingerCode.Text.Trim(), (int)FingerState.新添, (int)OptionsOfEnum.是);
						}
					}
					catch { }


					//发送短信：新生登记------
					if (swq.SMSState)
					{
						// The SMS step runs only when SMSState is on. If the event row is missing,
						// or a field is of the wrong type, the exception is swallowed and no
						// message is sent.
						try
						{
							// Rows.Find looks up the send-event table by primary key, using the
							// int value of the event.
							DataRow dr = swq.Cache.GetSendEvent().Rows.Find((int)SMSEvent.录入学员信息后);

							// A message is queued only when the event's LockState equals 是.
							if ((int)dr["LockState"] == (int)OptionsOfEnum.是)
							{
								db.Sending.SendMsg(iStuID,  //学员
									(string)dr["Content"],  //内容
									(int)dr["DelayMinute"]);//提前时间（0为不延时，其它为发送多少分钟内的短信）
							}
						}
						catch { }
					}

					//初始化字典内容
					string data = string.Format("{0}‖3;{1}‖4;{2}‖5;{3}‖5;{4}‖5;{5}‖7;{6}‖7;{7}‖8",
						tbxGrade.Text.Trim(),
						tbxClass.Text.Trim(),
						tbxHeadship.Text.Trim(),
						tbxFatherHeadship.Text.Trim(),
						tbxMotherHeadship.Text.Trim(),
						tbxFatherUnit.Text.Trim(),
						tbxMotherUnit.Text.Trim(),
						tbxSchool.Text.Trim());

					// The data string holds "value‖category" pairs separated by ";" with the same
					// category numbers as the setDictionary calls in Page_Load. A grade "G1" and
					// class "C2" start the string as "G1‖3;C2‖4;".
					db.Dictionary.setDictionary(data);
					// Drops the cached dictionary so later reads see the new entries.
					swq.Cache.RemoveCache("caDictionary");
					//回到单据列表界面时定位到该学员
					swq.Web.Goto("PostSellBill.aspx?StudentID=" + iStuID + "&PageIndex=2&action=add");
				}
				else
				{
					// The update passes photoBytes as is, which may be null when no new photo or
					// byte string was supplied.
					byte[] photoBytes = GetPhotoBytes();
					bool flag = false;
					// Unlike the insert, the update takes the date text as typed and the password
					// as typed, with no default-password rules. The last argument is the record ID
					// parsed from the query string. The result decides whether logging and the
					// redirect happen.
					flag = db.Student.UpdateStudentTran(tbxStudentName.Text.Trim(), tbxPYSimple.Text.Trim(), tbxByname.Text.Trim(), tbxAppellation.Text.Trim(), int.Parse(rblSex.SelectedValue), int.Parse(rblStudentType.SelectedValue),
						swq.Tools.GetBirthday(tbxBirthday.Text.Trim(), tbxIDcard.Text.Trim()),
						int.Parse(ddlSchool.SelectedValue), ddlSchool.SelectedItem.Text,
						photoBytes,
						tbxPassword.Text.Trim(),
						swq.Tools.GetInt(tbxPoints.Text),
						tbxDateAndTime.Text,
						swq.Tools.ToDBC(tbxTel.Text.Trim()),
						swq.Tools.ToDBC(tbxMobileTel.Text.Trim()),
						swq.Tools.ToDBC(tbxTel1.Text.Trim()),
						swq.Tools.ToDBC(tbxTel2.Text.Trim()),
						swq.Tools.ToDBC(tbxTel3.Text.Trim()),
						swq.Tools.ToDBC(tbxQQ.Text.Trim()),
						swq.Tools.ToDBC(tbxEmail.Text.Trim()),
						tbxHomeAddress.Text.Trim(),
						swq.Tools.ToDBC(tbxPostCode.Text),
						tbxSchool.Text.Trim(),
						tbxGrade.Text.Trim(),
						tbxClass.Text.Trim(),
						tbxCompany.Text.Trim(),
						tbxHeadship.Text.Trim(),
						tbxDiploma.Text.Trim(),
						swq.Tools.AllowDBNull(tbxVIPLastDate.Text),
						(cbxSignInSMS.Checked ? (int)OptionsOfEnum.是 : (int)OptionsOfEnum.否),
						tbxFatherName.Text.Trim(),
						swq.Tools.ToDBC(tbxFatherMobileTel.Text),
						tbxFatherUnit.Text.Trim(),
						tbxFatherHeadship.Text.Trim(),
						tbxMotherName.Text.Trim(),
						swq.Tools.ToDBC(tbxMotherMobileTel.Text),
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
						Request.Form["ddlProvince"] ?? "",
						Request.Form["ddlCity"] ?? "",
						Request.Form["ddlArea"] ?? "",
						tbxStreet.Text.Trim(),
						tbxConsignee.Text.Trim(),
						tbxConsigneePhone.Text.Trim(),
						tbxWeiXin.Text.Trim(),
						swq.Tools.GetInt(tbxHeight.Text),
						swq.Tools.GetInt(tbxWeight.Text),
						int.Parse(ddlLockState.SelectedValue),
						int.Parse(Request.QueryString["StudentID"])
						);

					//更新指纹--------
					try
					{
						// Compares the fingerprint values saved at first load with the submitted
						// ones. If the ViewState entries are missing, for example after a lookup
						// that found no record, the cast throws and the catch skips the sync.
						int iState = (int)ViewState["FingerState"];
						string sCode = ViewState["FingerCode"].ToString();
						int iState1 = int.Parse(ddlFingerState.SelectedValue);
						string sCode1 = tbxFingerCode.Text.Trim();
						if (iState != iState1 || sCode != sCode1)
						{
							if (iState != iState1)
							{
								// When the state changed: from 未定义 with a code, a 新添 record is
								// added. From 新添 with a non-empty code, a 删除 record with an empty
								// code is added. Other state changes add nothing.
								if (iState == (int)FingerState.未定义 && sCode1 != "") db.Finger.AddFinger(int.Parse(Request.QueryString["StudentID"]), sCode1, (int)FingerState.新添, (int)OptionsOfEnum.是);//原来是未定义状态
								if (iState == (int)FingerState.新添 && sCode1 != "") db.Finger.AddFinger(int.Parse(Request.QueryString["StudentID"]), "", (int)FingerState.删除, (int)OptionsOfEnum.是);//原来是完善信息状态
							}
							else
							{
								// When the state is unchanged, only state 新添 reacts to a code
								// change. Both codes non-empty adds 编辑指纹信息, a cleared code adds
								// 删除, and a previously empty code adds 新添.
								if (iState == (int)FingerState.新添)
								{
									if (sCode1 != sCode)
									{
										if (sCode1 != "" && sCode != "") db.Finger.AddFinger(int.Parse(Request.QueryString["StudentID"]), sCode1, (int)FingerState.编辑指纹信息, (int)OptionsOfEnum.是); //注册指纹状态但指纹内容修改
										if (sCode1 == "") db.Finger.AddFinger(int.Parse(Request.QueryString["StudentID"]), "", (int)FingerState.删除, (int)OptionsOfEnum.是);  //注册指纹状态但指纹内容修改
										if (sCode == "") db.Finger.AddFinger(int.Parse(Request.QueryString["StudentID"]), sCode1, (int)FingerState.新添, (int)OptionsOfEnum.是); //原来是未定义状态
									}
								}
							}
						}
					}
					catch { }
					//产生日志文件
					if (flag) 
					{
						// Logging, dictionary storage and the redirect happen only when
						// UpdateStudentTran reports success. Otherwise the page stays on the form.
						swq.Web.InsertSysLog(UserEvent.Update);
						//初始化字典内容
						string data = string.Format("{0}‖3;{1}‖4;{2}‖5;{3}‖5;{4}‖5;{5}‖7;{6}‖7;{7}‖8",
							tbxGrade.Text.Trim(),
							tbxClass.Text.Trim(),
							tbxHeadship.Text.Trim(),
							tbxFatherHeadship.Text.Trim(),
							tbxMotherHeadship.Text.Trim(),
							tbxFatherUnit.Text.Trim(),
							tbxMotherUnit.Text.Trim(),
							tbxSchool.Text.Trim());

						db.Dictionary.setDictionary(data);
						swq.Cache.RemoveCache("caDictionary");
						//回到单据列表界面时定位到该学员
						swq.Web.Goto("StudentShow.aspx?StudentID=" + int.Parse(Request.QueryString["StudentID"]));
					}
				}
			}
		}
		/// <summary>
		/// Returns the photo bytes to store. A newly chosen file takes priority over the hidden
		/// base64 string. When neither is present, the result is null.
		/// </summary>
		private byte[] GetPhotoBytes()
		{
			byte[] bytes = null;
			if (fileImage.Value != "")
			{
				ImageUpload imageUpload = new ImageUpload();//调用添加图片类
				// The upload is reduced to a thumbnail of the configured PicWidth by PicHeight.
				imageUpload.UpMode = ImageUpload.ImageUpMode.ThumbnailImage;
				imageUpload.ThumbnailImageWidth = swq.PicWidth;//设定缩略图大小
				imageUpload.ThumbnailImageHeight = swq.PicHeight;
				imageUpload.PostedFile = fileImage.PostedFile;
				// bytes stays null when the upload is not accepted as an image. The preview is
				// then left unchanged.
				bytes = imageUpload.GetBytes();// 判断录入的是否是图片的类型
				if (bytes != null)
				{
					__mt_Preview.Visible = true;
					// The preview points at fileImage.Value, the value the browser posted for the
					// file input.
					__mt_Preview.ImageUrl = fileImage.Value;
				}
			}
			else
			{
				if (imgByteString.Value.Trim() != "")
				{
					// The hidden field must hold valid base64, otherwise Convert.FromBase64String
					// throws a FormatException.
					bytes = Convert.FromBase64String(imgByteString.Value);
				}
			}
			return bytes;
		}
		//根据当前的学员姓名，测试是否有重名同学
		protected void tbxStudentName_TextChanged(object sender, EventArgs e)
		{
			// Counts students with the trimmed name. Page_Load also calls this method after a
			// potential prefill, so the duplicate hint appears there too.
			int iCount = db.Student.GetStudentNum(tbxStudentName.Text.Trim());
			if (iCount > 0)
			{
				hlkNameShow.Visible = true;
				// The name is URL-encoded so names with spaces or reserved characters reach
				// LikeStudent.aspx intact.
				hlkNameShow.NavigateUrl = "LikeStudent.aspx?name=" + Server.UrlEncode(tbxStudentName.Text);
				hlkNameShow.Text = string.Format(Rs.Messages.发现同名学员, iCount);
			}
			else
			{
				hlkNameShow.Visible = false;
			}
			// The pinyin box is regenerated from the name every time, replacing anything typed
			// there.
			tbxPYSimple.Text = swq.Tools.GetPYString(tbxStudentName.Text.Trim());
		}
		//当页面加载结束后
		public override void page_LoadComplete(object sender, EventArgs e)
		{
			// Registers both variables under the same key, "__sw_edit", so exactly one block is
			// emitted. In edit mode __mt_photo is true only when first load found a stored photo;
			// a missing ViewState entry counts as false.
			if (Request.QueryString["StudentID"] == null)
			{
				Page.ClientScript.RegisterClientScriptBlock(typeof(string), "__sw_edit", "var __mt_editmode = false;", true);
			}
			else
			{
				Page.ClientScript.RegisterClientScriptBlock(typeof(string), "__sw_edit", string.Format("var __mt_editmode = true; var __mt_photo = {0};", ((bool)(ViewState["photo"] ?? false) ? "true" : "false")), true);
			}
			// The base handler runs after the script block is registered.
			base.page_LoadComplete(sender, e);
		}
		//--------学员类型发生变化时，界面发生了变化
		protected void rblStudentType_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Loads the selected role, using Rows[0] directly. Its FieldStates string lists which
			// field rows to show. An empty string leaves the default StringID.
			DataTable dt = db.StuRole.GetStuRole(int.Parse(rblStudentType.SelectedValue));
			string fieldStates = dt.Rows[0]["FieldStates"].ToString();
			StringID sid = new StringID();
			if (!string.IsNullOrEmpty(fieldStates))
			{
				sid = new StringID(fieldStates);
			}

			// Row i is shown only when i is in the role's list, so the count of 58 must match rows
			// tr_0 to tr_57. A missing row makes FindControl return null, and setting Visible then
			// throws.
			for (int i = 0; i < 58; i++)
			{
				Page.FindControl("tr_" + i).Visible = sid.Items.Contains(i);
			}

			// The custom rows c1 to c5 follow the role's list through the StudentContainer values,
			// replacing the visibility set from the custom field table.
			c1.Visible = sid.Items.Contains((int)StudentContainer.自定义栏目1);
			c2.Visible = sid.Items.Contains((int)StudentContainer.自定义栏目2);
			c3.Visible = sid.Items.Contains((int)StudentContainer.自定义栏目3);
			c4.Visible = sid.Items.Contains((int)StudentContainer.自定义栏目4);
			c5.Visible = sid.Items.Contains((int)StudentContainer.自定义栏目5);
			
			// tr_26 holds the province select. When it is visible, a startup script sets
			// __addressInit once per request, and the IsStartupScriptRegistered check stops a
			// second registration when the handler runs twice.
			if (Page.FindControl("tr_26").Visible)
			{
				if (!Page.ClientScript.IsStartupScriptRegistered("__mt_js_addressInit_state"))
				{
					string __script = "var __addressInit = true;";
					Page.ClientScript.RegisterStartupScript(typeof(string), "__mt_js_addressInit_state", __script, true);
				}
			}
		}
	}
}
