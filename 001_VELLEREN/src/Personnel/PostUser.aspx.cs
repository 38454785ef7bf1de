/*
 * Code-behind for a page that creates or edits one employee record. The presence of a UserID query
 * value selects edit mode everywhere in the class; without it the page adds a new employee.
 * Page_Load fills the form on the first request: lookup lists, custom-field labels and, in edit
 * mode, the stored record and its group memberships. Group changes made with the add and remove
 * buttons are recorded in an EditParams object kept in ViewState, which Page_Load must create
 * before any button handler casts it. btnPost_Click validates the input, reads the photo through
 * GetPhotoBytes, saves, clears caches and redirects, and page_LoadComplete passes the mode and
 * photo state to client script.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Personnel
{
    /// <summary>
    /// Inherits autoUserInfo, which provides the UserInfo, CallPurview, CallPurviewGroup, accTheme
    /// and page_LoadComplete members used below.
    /// </summary>
    public class PostUser : autoUserInfo
    {
        #region 代码生成器自动生成的变量
        protected HtmlLink linkStyle;
        protected HtmlForm Form1;

        protected ScriptManager ScriptManager1;
        protected TextBox tbxTrueName;
        protected RadioButtonList rblSex;
        protected Image __mt_Preview;
        protected LinkButton lbnDelete;
        protected TextBox tbxBirthday;
        /// <summary>
        /// The photo comes either from this file input or, if it is empty, from the Base64 text in
        /// imgByteString; GetPhotoBytes gives the file priority.
        /// </summary>
        protected HtmlInputFile fileImage;
        protected HiddenField imgByteString;
        protected HiddenField imgUrl;
        protected RadioButtonList rblPluralist;
        protected RadioButtonList rblIsTeacher;
        protected TextBox tbxComeDate;
        protected TextBox tbxContractDate;
        protected TextBox tbxOutDate;
        protected TextBox tbxCourse;
        protected TextBox tbxFinishSchool;
        protected TextBox tbxDiploma;
        protected TextBox tbxResume;
        protected TextBox tbxTel;
        protected TextBox tbxPhone;
        protected TextBox tbxUserEmail;
        protected TextBox tbxHomeAddress;
        protected TextBox tbxPostCode;
        protected TextBox tbxHeadship;
        protected TextBox tbxIDcard;
        protected TextBox tbxSignInID;
        protected TextBox tbxBasePay;
        protected TextBox tbxHourFee;
        protected TextBox tbxLiveBroadcast;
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
        protected DropDownList ddlSchool;
        protected HtmlTableRow trGroup;
        /// <summary>
        /// Holds the groups the employee will belong to. Values are plain group ids in edit mode
        /// and after btnAddUser2_Click, and "schoolId$groupId" pairs after btnAddUser_Click.
        /// </summary>
        protected ListBox lbxSelected;
        protected DropDownList ddlSchool0;
        protected Button btnAddUser;
        protected Button btnRemoveUser;
        protected ListBox lbxUserGroups;
        protected DropDownList ddlFingerState;
        protected VELLEREN.UserCol.FingerCode tbxFingerCode;
        protected RadioButtonList rblLockWeb;
        protected Button btnPost;
        protected HtmlGenericControl __mt_labBack;
        protected UpdatePanel up;
        protected VELLEREN.UserCol.Dictionary Dictionary1;
        #endregion 代码生成器自动生成的变量

        #region 页面初始化

        /// <summary>
        /// Runs on every request, but the form is filled only on the first one, inside the
        /// !IsPostBack block; on postbacks the controls keep their values from ViewState.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            this.CallPurviewGroup(PurviewGroup.人事管理权限);
            {
                // Emits a script variable __mt_faceurl holding the upload handler URL for the
                // signed-in user, built from URLAuthority, SystemVirtualPath and UserInfo.UserID.
                string url = string.Format("var __mt_faceurl='{0}';", VELLEREN.swq.URLAuthority + VELLEREN.swq.SystemVirtualPath + "report/uploadlistening.ashx?uid=" + UserInfo.UserID);
                VELLEREN.swq.JScript.AddJs("__mt_faceurl", url);
            }
            VELLEREN.swq.JScript.swCalendar();
            VELLEREN.swq.JScript.wpCalendar();
            VELLEREN.swq.JScript.VerifyPlugins();
            VELLEREN.swq.JScript.RegisteredAvicap();
            VELLEREN.swq.JScript.RegisteredFinger();

            // Runs on every request, outside the !IsPostBack block. The codes 6 and 5 are the same
            // ones btnPost_Click appends when it writes the diploma and headship values back.
            swq.Web.setDictionary(tbxDiploma, 6);
            swq.Web.setDictionary(tbxHeadship, 5);
            this.tbxComeDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            this.tbxOutDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            this.tbxContractDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            this.tbxBirthday.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

            // Set on every request, so pressing Enter in any field submits through btnPost.
            this.Form.DefaultButton = this.btnPost.ClientID;
            // Without AdvancedPurview the school selector used by btnAddUser_Click is hidden, and
            // the group buttons lose their fixed width.
            if (!VELLEREN.swq.AdvancedPurview)
            {
                this.btnAddUser.Width = Unit.Empty;
                this.btnRemoveUser.Width = Unit.Empty;
                ddlSchool0.Visible = false;
            }
            // When SupportZF is false, the finger state and code controls are disabled, but their
            // values are still passed to the save calls.
            if (!VELLEREN.swq.SupportZF)
            {
                ddlFingerState.Enabled = false;
                tbxFingerCode.Enabled = false;
            }
            if (!IsPostBack)
            {
                this.Form.DefaultFocus = this.tbxTrueName.ClientID;
                // ddlSchool gets a filler entry at the top. btnPost_Click treats the value "0" as
                // no school chosen.
                ddlSchool.DataSource = VELLEREN.swq.Cache.Fill(VELLEREN.swq.Cache.GetSchool(), Rs.Strings.请选择);
                this.lbxUserGroups.DataSource = VELLEREN.swq.Cache.GetUserGroup();
                this.lbxUserGroups.DataTextField = "UserGroupName"; this.lbxUserGroups.DataValueField = "UserGroupID";
                this.ddlSchool0.DataSource = VELLEREN.swq.Cache.Fill(VELLEREN.swq.Cache.GetSchool(), "全局");
                // A single DataBind on the page binds all three data sources set just above.
                this.DataBind();

                // Only CustomIndex values 1 to 5 are mapped to rows c1 to c5; other indexes are
                // ignored. Each cast to int throws if the column holds DBNull or a different type.
                DataTable dt = db.CustomFields.GetCustomFields("Users");
                foreach (DataRow dr in dt.Rows)
                {
                    switch ((int)dr["CustomIndex"])
                    {
                        case 1:
                            // GetBoolean falls back to false, so a custom row with no usable state
                            // stays hidden.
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
                    }
                }

                // Edit mode. The record is loaded only here, on the first request; every later
                // postback reloads it where it is needed.
                if (!string.IsNullOrEmpty(Request.QueryString["UserID"]))//编辑
                {
                    this.CallPurview(Purviews.人事_人事_员工信息编辑);
                    this.btnAddUser.Enabled = false;
                    this.btnRemoveUser.Enabled = false;
                    // Rows[0] is read without a row-count check, so the id must match a stored
                    // user.
                    DataTable dt1 = db.Users.GetUser(VELLEREN.swq.Tools.GetInt(Request.QueryString["UserID"]));
                    // This second check is passed the school of the loaded employee, so it can
                    // only run after the record has been read.
                    this.CallPurview(0, (int)dt1.Rows[0]["SchoolID"], null);
                    tbxTrueName.Text = dt1.Rows[0]["TrueName"].ToString();
                    VELLEREN.swq.Web.Selected(rblSex, dt1.Rows[0]["Sex"]);
                    // Empty date columns leave the box blank. Stored dates are shown with the "d"
                    // short-date pattern of the current culture, and this is the text that is
                    // posted back on save.
                    if (dt1.Rows[0]["Birthday"] != Convert.DBNull)
                    {
                        tbxBirthday.Text = Convert.ToDateTime(dt1.Rows[0]["Birthday"]).ToString("d");
                    }

                    // The preview points at the stored photo. The ViewState flag lets
                    // page_LoadComplete report the existing photo on every later postback.
                    if (dt1.Rows[0]["Photo"] is byte[]) //photo
                    {
                        this.__mt_Preview.Visible = true;
                        this.__mt_Preview.ImageUrl = "../GetUserPhoto.aspx?UserID=" + dt1.Rows[0]["UserID"].ToString();
                        this.ViewState["photo"] = true;
                    }

                    VELLEREN.swq.Web.Selected(rblPluralist, dt1.Rows[0]["Pluralist"]);
                    VELLEREN.swq.Web.Selected(rblIsTeacher, dt1.Rows[0]["IsTeacher"]);
                    if (dt1.Rows[0]["ComeDate"] != Convert.DBNull)
                    {
                        tbxComeDate.Text = Convert.ToDateTime(dt1.Rows[0]["ComeDate"]).ToString("d");
                    }
                    if (dt1.Rows[0]["ContractDate"] != Convert.DBNull)
                    {
                        tbxContractDate.Text = Convert.ToDateTime(dt1.Rows[0]["ContractDate"]).ToString("d");
                    }
                    if (dt1.Rows[0]["OutDate"] != Convert.DBNull)
                    {
                        tbxOutDate.Text = Convert.ToDateTime(dt1.Rows[0]["OutDate"]).ToString("d");
                    }

                    tbxCourse.Text = dt1.Rows[0]["Course"].ToString();
                    tbxFinishSchool.Text = dt1.Rows[0]["FinishSchool"].ToString();
                    tbxDiploma.Text = dt1.Rows[0]["Diploma"].ToString();
                    tbxResume.Text = dt1.Rows[0]["Resume"].ToString();
                    tbxTel.Text = dt1.Rows[0]["Tel"].ToString();
                    tbxPhone.Text = dt1.Rows[0]["Phone"].ToString();
                    tbxUserEmail.Text = dt1.Rows[0]["UserEmail"].ToString();
                    tbxHomeAddress.Text = dt1.Rows[0]["HomeAddress"].ToString();
                    tbxPostCode.Text = dt1.Rows[0]["PostCode"].ToString();
                    tbxHeadship.Text = dt1.Rows[0]["Headship"].ToString();
                    tbxIDcard.Text = dt1.Rows[0]["IDcard"].ToString();
                    tbxSignInID.Text = dt1.Rows[0]["SignInID"].ToString();

                    tbxBasePay.Text = VELLEREN.swq.Tools.DecimalFormat(dt1.Rows[0]["BasePay"]);
                    tbxHourFee.Text = VELLEREN.swq.Tools.DecimalFormat(dt1.Rows[0]["HourFee"]);

                    tbxLiveBroadcast.Text = dt1.Rows[0]["LiveBroadcast"].ToString();
                    tbxCustom1.Text = dt1.Rows[0]["Custom1"].ToString();
                    tbxCustom2.Text = dt1.Rows[0]["Custom2"].ToString();
                    tbxCustom3.Text = dt1.Rows[0]["Custom3"].ToString();
                    tbxCustom4.Text = dt1.Rows[0]["Custom4"].ToString();
                    tbxCustom5.Text = dt1.Rows[0]["Custom5"].ToString();
                    VELLEREN.swq.Web.Selected(ddlSchool, dt1.Rows[0]["SchoolID"], HistoryKeys.SchoolID); //校区
                    VELLEREN.swq.Web.Selected(rblLockWeb, dt1.Rows[0]["LockWeb"]);
                    VELLEREN.swq.Web.Selected(ddlFingerState, dt1.Rows[0]["FingerState"]);
                    tbxFingerCode.Text = dt1.Rows[0]["FingerCode"].ToString();
                    // In edit mode the group row is hidden and the add and remove buttons are
                    // disabled above, so the membership loaded here is shown read-only.
                    this.trGroup.Visible = false;
                    lbxSelected.Items.Clear();
                    DataTable dt2 = db.GroupUsers.GetUserGroups(int.Parse(Request.QueryString["UserID"]));
                    // The new EditParams is stored before it is read back, so the AddOriginal
                    // calls below change the same object that stays in ViewState.
                    this.ViewState["EditParams"] = new EditParams();
                    EditParams editParams = (EditParams)this.ViewState["EditParams"];
                    foreach (DataRow dr in dt2.Rows)
                    {
                        lbxSelected.Items.Add(new ListItem((string)dr["UserGroupName"], dr["UserGroupID"].ToString()));
                        // Original memberships are keyed "schoolId$groupId", the same format that
                        // btnAddUser_Click and btnRemoveUser_Click use, so later adds and removes
                        // can be matched against them.
                        editParams.AddOriginal(dr["SchoolID"] + "$" + dr["UserGroupID"], 0);
                    }
                }
                else//添加
                {
                    CallPurview(Purviews.人事_人事_员工信息录入);
                    // Add mode still needs an empty EditParams, because the group button handlers
                    // and the insert call cast ViewState["EditParams"] without a null check.
                    this.ViewState["EditParams"] = new EditParams();
                }
            }
        }

        #endregion 页面初始化

        #region 控件事件

        /// <summary>
        /// Every failed check adds its own message, so the user sees all problems at once; nothing
        /// is saved unless CallValidate returns true.
        /// </summary>
        protected void btnPost_Click(object sender, EventArgs e)
        {
            Message message = new VELLEREN.Message();

            if (tbxTrueName.Text.Trim() == "")
            {
                message.Add(Rs.Messages.请输入姓名);
            }
            if (rblSex.SelectedItem == null)
            {
                message.Add(Rs.Messages.请选择性别);
            }
            if ((ddlSchool.SelectedItem == null) || (ddlSchool.SelectedValue == "0"))
            {
                message.Add(Rs.Messages.请选择校区);
            }

            if (tbxBirthday.Text.Trim() == "")
            {
                message.Add(Rs.Messages.请输入出生日期);
            }
            if (tbxComeDate.Text.Trim() == "")
            {
                message.Add(Rs.Messages.请输入任聘日期);
            }
            if (rblPluralist.SelectedItem == null)
            {
                message.Add(Rs.Messages.请选择是否兼职);
            }
            if (rblIsTeacher.SelectedItem == null)
            {
                message.Add("请选择是否授课。");
            }

            // A group is required only when adding; in edit mode memberships are not changed from
            // this form.
            if (string.IsNullOrEmpty(Request.QueryString["UserID"]))
            {
                if (lbxSelected.Items.Count == 0)
                {
                    message.Add("请选择隶属组。");
                }
            }
            if (rblLockWeb.SelectedItem == null)
            {
                message.Add(Rs.Messages.请选择是否网站提取);
            }

            if (message.CallValidate())
            {
                // This branch tests for a null UserID, while validation tested IsNullOrEmpty; a
                // present but empty UserID therefore reaches the update branch.
                if (Request.QueryString["UserID"] == null)//添加
                {
                    // The permission is checked again because the checks in Page_Load ran only on
                    // the first request, not on this postback.
                    CallPurview(Purviews.人事_人事_员工信息录入);
                    byte[] bitmapBytes = GetPhotoBytes();

                    // An empty contract or out date is sent as DBNull, and a missing photo as
                    // DBNull. The text fields listed go through ToDBC first, and pay values go
                    // through GetDecimal.
                    int result = db.Employee.InsertUserTran(tbxTrueName.Text,
                    int.Parse(rblSex.SelectedValue),
                    tbxBirthday.Text,
                    (bitmapBytes == null ? Convert.DBNull : bitmapBytes),
                    int.Parse(rblPluralist.SelectedValue),
                    int.Parse(rblIsTeacher.SelectedValue),
                    tbxComeDate.Text,
                    (tbxContractDate.Text == "" ? Convert.DBNull : tbxContractDate.Text),
                    (tbxOutDate.Text == "" ? Convert.DBNull : tbxOutDate.Text),
                    tbxCourse.Text,
                    tbxFinishSchool.Text,
                    tbxDiploma.Text,
                    tbxResume.Text,
                    VELLEREN.swq.Tools.ToDBC(tbxTel.Text),
                    VELLEREN.swq.Tools.ToDBC(tbxPhone.Text),
                    VELLEREN.swq.Tools.ToDBC(tbxUserEmail.Text),
                    tbxHomeAddress.Text,
                    VELLEREN.swq.Tools.ToDBC(tbxPostCode.Text),
                    tbxHeadship.Text,
                    VELLEREN.swq.Tools.ToDBC(tbxIDcard.Text),
                    VELLEREN.swq.Tools.ToDBC(tbxSignInID.Text),
                    VELLEREN.swq.Tools.GetDecimal(tbxBasePay.Text),
                    VELLEREN.swq.Tools.GetDecimal(tbxHourFee.Text),
                    tbxLiveBroadcast.Text.Trim(),
                    tbxCustom1.Text.Trim(),
                    tbxCustom2.Text.Trim(),
                    tbxCustom3.Text.Trim(),
                    tbxCustom4.Text.Trim(),
                    tbxCustom5.Text.Trim(),
                    int.Parse(ddlSchool.SelectedValue),
                    ddlSchool.SelectedItem.Text,
                    int.Parse(rblLockWeb.SelectedValue),
                    int.Parse(ddlFingerState.SelectedValue),
                    tbxFingerCode.Text.Trim(),
                    (EditParams)this.ViewState["EditParams"]);
                    // Any exception from AddFinger is caught and dropped, so the outcome of the
                    // insert alone decides whether the page redirects.
                    try
                    {
                        db.Finger.AddFinger(result, int.Parse(ddlFingerState.SelectedValue), tbxFingerCode.Text.Trim(), 2);
                    }
                    catch { }
                    // A positive insert result counts as success; otherwise the page stays as it
                    // is.
                    if (result > 0)
                    {
                        // Builds "diploma‖6;headship‖5", for example "B‖6;H‖5" for diploma B and
                        // headship H, pairing each value with the code used in Page_Load.
                        string p = string.Format("{0}‖6;{1}‖5", tbxDiploma.Text.Trim(), tbxHeadship.Text.Trim());
                        db.Dictionary.setDictionary(p);
                        // The cache entries are removed after the writes so that later reads fetch
                        // the new dictionary and user data.
                        VELLEREN.swq.Cache.RemoveCache("caDictionary");
                        VELLEREN.swq.Cache.RemoveCache("caUsers");
                        VELLEREN.swq.Web.Goto("User.aspx");
                    }

                }
                else //修改
                {
                    CallPurview(Purviews.人事_人事_员工信息编辑);
                    // The record is reloaded so the school check uses the school currently stored,
                    // not the one chosen in the form.
                    DataTable dt1 = db.Users.GetUser(VELLEREN.swq.Tools.GetInt(Request.QueryString["UserID"]));
                    this.CallPurview(0, (int)dt1.Rows[0]["SchoolID"], null);
                    byte[] bitmapBytes = GetPhotoBytes();
                    // Unlike the insert, bitmapBytes is passed as is, possibly null, and a
                    // non-empty out date is parsed here with DateTime.Parse, which throws on text
                    // it cannot read before any update runs.
                    bool result = db.Employee.UpdateUserTran(tbxTrueName.Text,
                    int.Parse(rblSex.SelectedValue),
                    tbxBirthday.Text,
                    bitmapBytes,
                    int.Parse(rblPluralist.SelectedValue),
                    int.Parse(rblIsTeacher.SelectedValue),
                    tbxComeDate.Text,
                    (tbxContractDate.Text == "" ? Convert.DBNull : tbxContractDate.Text),
                    (tbxOutDate.Text == "" ? Convert.DBNull : (object)DateTime.Parse(tbxOutDate.Text)),
                    tbxCourse.Text,
                    tbxFinishSchool.Text,
                    tbxDiploma.Text,
                    tbxResume.Text,
                    VELLEREN.swq.Tools.ToDBC(tbxTel.Text),
                    VELLEREN.swq.Tools.ToDBC(tbxPhone.Text),
                    VELLEREN.swq.Tools.ToDBC(tbxUserEmail.Text),
                    tbxHomeAddress.Text,
                    VELLEREN.swq.Tools.ToDBC(tbxPostCode.Text),
                    tbxHeadship.Text,
                    VELLEREN.swq.Tools.ToDBC(tbxIDcard.Text),
                    VELLEREN.swq.Tools.ToDBC(tbxSignInID.Text),

                    VELLEREN.swq.Tools.GetDecimal(tbxBasePay.Text),
                    VELLEREN.swq.Tools.GetDecimal(tbxHourFee.Text),
                    tbxLiveBroadcast.Text.Trim(),
                    tbxCustom1.Text.Trim(),
                    tbxCustom2.Text.Trim(),
                    tbxCustom3.Text.Trim(),
                    tbxCustom4.Text.Trim(),
                    tbxCustom5.Text.Trim(),
                    int.Parse(ddlSchool.SelectedValue),
                    ddlSchool.SelectedItem.Text,
                    int.Parse(rblLockWeb.SelectedValue),
                    int.Parse(ddlFingerState.SelectedValue),
                    tbxFingerCode.Text.Trim(),
                    int.Parse(Request.QueryString["UserID"]),
                    (EditParams)this.ViewState["EditParams"]);
                    try
                    {
                        db.Finger.AddFinger(int.Parse(Request.QueryString["UserID"]), int.Parse(ddlFingerState.SelectedValue), tbxFingerCode.Text.Trim(), 2);
                    }
                    catch { }
                    if (result)
                    {
                        string p = string.Format("{0}‖6;{1}‖5", tbxDiploma.Text.Trim(), tbxHeadship.Text.Trim());
                        db.Dictionary.setDictionary(p);
                        VELLEREN.swq.Cache.RemoveCache("caDictionary");
                        VELLEREN.swq.Cache.RemoveCache("caUsers");
                        // Besides the shared caches, the cached permissions of the edited user are
                        // dropped, and the change is logged before the redirect.
                        VELLEREN.swq.Cache.RemoveUserPurviewCache(int.Parse(Request.QueryString["UserID"]));
                        VELLEREN.swq.Web.InsertSysLog(UserEvent.Update);
                        VELLEREN.swq.Web.Goto("User.aspx");
                    }
                }
            }
        }
        /// <summary>
        /// Returns the resized photo, or null when neither the file input nor imgByteString holds
        /// anything. Both paths scale to PicWidth by PicHeight.
        /// </summary>
        private byte[] GetPhotoBytes()
        {
            byte[] bitmapBytes = null;
            VELLEREN.ImageUpload upload = new ImageUpload();
            if (this.fileImage.Value != "")
            {
                upload.UpMode = VELLEREN.ImageUpload.ImageUpMode.ThumbnailImage;
                upload.ThumbnailImageWidth = VELLEREN.swq.PicWidth;
                upload.ThumbnailImageHeight = VELLEREN.swq.PicHeight;
                upload.PostedFile = this.fileImage.PostedFile;

                bitmapBytes = upload.GetBytes();
                if (bitmapBytes != null)
                {
                    this.__mt_Preview.Visible = true;
                    // The preview is pointed at the file input's posted value, not at a stored
                    // copy.
                    this.__mt_Preview.ImageUrl = fileImage.Value;
                }
            }
            else
            {
                if (imgByteString.Value.Trim() != "")
                {
                    // Only the text after the first comma is decoded as Base64. Input without a
                    // comma throws IndexOutOfRangeException, and a payload that is not valid
                    // Base64 throws FormatException.
                    bitmapBytes = Convert.FromBase64String(imgByteString.Value.Split(',')[1]);
                    System.IO.MemoryStream stream = new System.IO.MemoryStream(bitmapBytes);
                    System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(stream);
                    bitmapBytes = upload.GetImage(bitmap, VELLEREN.swq.PicWidth, VELLEREN.swq.PicHeight, "", "");
                    stream.Close();
                }
            }
            return bitmapBytes;
        }

        /// <summary>
        /// The photo is deleted straight away, without waiting for btnPost. The same two permission
        /// checks as the update path run first.
        /// </summary>
        protected void lbnDelete_Click(object sender, EventArgs e)
        {
            CallPurview(Purviews.人事_人事_员工信息编辑);
            DataTable dt1 = db.Users.GetUser(VELLEREN.swq.Tools.GetInt(Request.QueryString["UserID"]));
            this.CallPurview(0, (int)dt1.Rows[0]["SchoolID"], null);
            bool result = VELLEREN.db.Users.DeleteUserPhoto(VELLEREN.swq.Tools.GetInt(Request.QueryString["UserID"]));
            if (result)
            {
                this.__mt_Preview.ImageUrl = accTheme("pic.gif");
                // The hidden fields are cleared so that a later save does not send the captured
                // image again through GetPhotoBytes.
                imgByteString.Value = "";
                imgUrl.Value = "";
            }
        }

        /// <summary>
        /// Adds every group selected in lbxUserGroups, keyed by plain group id, and records each
        /// one with AddNew. Duplicates are skipped through FindByValue, and the selection in the
        /// source list is cleared.
        /// </summary>
        protected void btnAddUser2_Click(object sender, EventArgs e)
        {
            if (lbxUserGroups.SelectedItem != null)
            {
                foreach (ListItem item in lbxUserGroups.Items)
                {
                    if (item.Selected)
                    {
                        item.Selected = false;
                        if (lbxSelected.Items.FindByValue(item.Value) == null)
                        {
                            ListItem li = new ListItem();
                            li.Value = item.Value;
                            li.Text = item.Text;
                            li.Selected = false;
                            lbxSelected.Items.Add(li);
                            EditParams editParams = (EditParams)this.ViewState["EditParams"];
                            editParams.AddNew(int.Parse(item.Value), 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the selected groups, keyed by plain group id, and records each with AddDel.
        /// </summary>
        protected void btnRemoveUser2_Click(object sender, EventArgs e)
        {
            if (lbxSelected.SelectedItem != null)
            {
                // Selected items are collected first because removing from lbxSelected.Items while
                // looping over it would make the enumerator throw.
                List<ListItem> removeItems = new List<ListItem>();
                foreach (ListItem item in lbxSelected.Items)
                {
                    if (item.Selected)
                    {
                        removeItems.Add(item);
                    }
                }
                foreach (ListItem item in removeItems)
                {
                    lbxSelected.Items.Remove(item);
                    EditParams editParams = (EditParams)this.ViewState["EditParams"];
                    editParams.AddDel(int.Parse(item.Value), 0);
                }
            }
        }

        /// <summary>
        /// Adds the selected groups paired with the school chosen in ddlSchool0.
        /// </summary>
        protected void btnAddUser_Click(object sender, EventArgs e)
        {
            if (lbxUserGroups.SelectedItem != null)
            {
                foreach (ListItem item in lbxUserGroups.Items)
                {
                    if (item.Selected)
                    {
                        item.Selected = false;

                        // With school 3 and group 7 the key is "3$7", which FindByValue uses to
                        // skip a pair already in the list.
                        int up = int.Parse(ddlSchool0.SelectedValue);
                        if (lbxSelected.Items.FindByValue(up + "$" + item.Value) == null)
                        {
                            ListItem li = new ListItem();
                            // A school value above 0 adds the school name in brackets to the shown
                            // text; 0 or less shows the group name alone.
                            if (up > 0)
                            {
                                string xqm = db.GetValue("School", "SchoolName", "SchoolID", up).ToString();
                                li.Text = item.Text + "(" + xqm + ")";
                            }
                            else
                            {
                                li.Text = item.Text;
                            }
                            li.Value = up + "$" + int.Parse(item.Value);
                            li.Selected = false;
                            lbxSelected.Items.Add(li);
                            EditParams editParams = (EditParams)ViewState["EditParams"];
                            // The new pair is recorded with marker 1, while the originals loaded
                            // in Page_Load used 0.
                            editParams.AddNew(li.Value, 1);
                        }
                    }
                }
            }
        }

        protected void btnRemoveUser_Click(object sender, EventArgs e)
        {
            if (lbxSelected.SelectedItem != null)
            {
                List<ListItem> removeItems = new List<ListItem>();
                foreach (ListItem item in lbxSelected.Items)
                {
                    if (item.Selected)
                    {
                        removeItems.Add(item);
                    }
                }
                foreach (ListItem item in removeItems)
                {
                    // The group id is the part after "$". An item value without "$" throws here.
                    int uggid = int.Parse(item.Value.Split('$')[1]);
                    if (!string.IsNullOrEmpty(Request.QueryString["UserID"]))
                    {
                        // When editing user 1, the pair with group id 1 is never removed; it stays
                        // listed and is not passed to AddDel.
                        if (int.Parse(Request.QueryString["UserID"]) == 1 && uggid == 1)
                        {
                            continue;
                        }
                    }
                    lbxSelected.Items.Remove(item);
                    EditParams editParams = (EditParams)this.ViewState["EditParams"];
                    editParams.AddDel(item.Value, 0);
                }
            }
        }

        #endregion 控件事件

        /// <summary>
        /// Page_LoadCompleted
        /// </summary>
        public override void page_LoadComplete(object sender, EventArgs e)
        {
            // Add mode sets only __mt_editmode. Edit mode also sets __mt_photo from the ViewState
            // flag written when the stored record had a photo.
            if (Request.QueryString["UserID"] == null)
            {
                this.Page.ClientScript.RegisterClientScriptBlock(typeof(string), "__sw_edit", "var __mt_editmode = false;", true);
            }
            else
            {
                // Because the script is registered under the fixed key "__sw_edit" and type
                // string, a second registration of that key during the same request is ignored.
                this.Page.ClientScript.RegisterClientScriptBlock(typeof(string), "__sw_edit", string.Format("var __mt_editmode = true; var __mt_photo = {0};", (this.ViewState["photo"] == null ? false : true) ? "true" : "false"), true);
            }
            // The base handler runs last, after the mode script has been registered.
            base.page_LoadComplete(sender, e);
        }
    }
}
