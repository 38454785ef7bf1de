/*
 * Loads the signed-in student's record into an editable profile form and saves it back. On first
 * load it binds the school, media and role lists, then fills every field from the single student
 * row. It then runs the role handler so that only the rows the role allows are shown. On save it
 * checks the required fields and builds the photo bytes from an upload or a hidden base64 field.
 * It writes everything in one update call, then refreshes the session password, the log and the
 * dictionary, and redirects to reload the page.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Mobile.Student
{
    /// <summary>
    /// 完善资料页面
    /// </summary>
    public partial class Basic : autoStudentInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            swq.JScript.RegisteredAvicap();
            VELLEREN.swq.JScript.wpCalendar();

            tbxBirthday.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

            // Whether the mobile number can be edited comes from a global setting, and this runs
            // on every request, postbacks included.
            tbxPhone.Enabled = swq.StuEditPhoneNO;

            if (!IsPostBack)
            {


                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                // The prompt text is passed only when MediaDef is false.
                ddlMedia.DataSource = swq.Cache.Fill(swq.Cache.GetMedia(), swq.MediaDef ? "" : Rs.Strings.请选择);

                rblStudentType.DataSource = swq.Cache.GetStuRole();

                // Binding comes before the record is loaded, so the Selected calls below find the
                // bound items to select.
                DataBind();

                DataTable bs = db.Student.GetStudent(StuInfo.StudentID);

                if (bs.Rows.Count != 0)
                {
                    tbxStudentID.Text = bs.Rows[0]["StudentID"].ToString();
                    // The ID is shown but locked; the save uses StuInfo.StudentID, not this box.
                    tbxStudentID.Enabled = false;
                    tbxStudentName.Text = bs.Rows[0]["StudentName"].ToString();
                    tbxBirthday.Text = swq.Tools.DateFormat(bs.Rows[0]["Birthday"], "d");
                    tbxPassword.Text = bs.Rows[0]["Password"].ToString();
                    tbxTel.Text = bs.Rows[0]["Tel"].ToString();
                    tbxPhone.Text = bs.Rows[0]["Phone"].ToString();
                    tbxTel1.Text = bs.Rows[0]["Tel1"].ToString();
                    tbxTel2.Text = bs.Rows[0]["Tel2"].ToString();
                    tbxTel3.Text = bs.Rows[0]["Tel3"].ToString();
                    tbxEmail.Text = bs.Rows[0]["Email"].ToString();
                    tbxQQ.Text = bs.Rows[0]["QQ"].ToString();
                    tbxHomeAddress.Text = bs.Rows[0]["HomeAddress"].ToString();
                    tbxPostCode.Text = bs.Rows[0]["PostCode"].ToString();
                    tbxSchool.Text = bs.Rows[0]["School"].ToString();
                    swq.Web.Selected(ddlGrade, bs.Rows[0]["Grade"], bs.Rows[0]["Grade"], true);
                    tbxClass.Text = bs.Rows[0]["Class"].ToString();
                    tbxCompany.Text = bs.Rows[0]["Company"].ToString();
                    tbxHeadship.Text = bs.Rows[0]["Headship"].ToString();
                    tbxIDcard.Text = bs.Rows[0]["IDcard"].ToString();
                    tbxSignInID.Text = bs.Rows[0]["SignInID"].ToString();
                    tbxDiploma.Text = bs.Rows[0]["Diploma"].ToString();
                    // The column must hold a boxed int for this cast; any nonzero value checks the
                    // box.
                    cbxSignInSMS.Checked = (int)bs.Rows[0]["SignInSMS"] == 0 ? false : true;
                    tbxFatherName.Text = bs.Rows[0]["FatherName"].ToString();
                    tbxFatherPhone.Text = bs.Rows[0]["FatherPhone"].ToString();
                    tbxFatherUnit.Text = bs.Rows[0]["FatherUnit"].ToString();
                    tbxFatherHeadship.Text = bs.Rows[0]["FatherHeadship"].ToString();
                    tbxMotherName.Text = bs.Rows[0]["MotherName"].ToString();
                    tbxMotherPhone.Text = bs.Rows[0]["MotherPhone"].ToString();
                    tbxMotherUnit.Text = bs.Rows[0]["MotherUnit"].ToString();
                    tbxMotherHeadship.Text = bs.Rows[0]["MotherHeadship"].ToString();
                    // The preview shows only when the column holds a byte array; otherwise the
                    // image is left as the page declares it.
                    if (bs.Rows[0]["Photo"] is byte[])
                    {
                        __mt_Preview.Visible = true;
                        __mt_Preview.ImageUrl = "GetStudentPhoto.aspx";
                        ViewState["photo"] = true;
                    }
                    swq.Web.Selected(rblSex, bs.Rows[0]["Sex"]);
                    swq.Web.Selected(rblStudentType, bs.Rows[0]["StudentType"]);
                    swq.Web.Selected(ddlSchool, bs.Rows[0]["SchoolID"], HistoryKeys.SchoolID);
                    swq.Web.Selected(ddlMedia, bs.Rows[0]["MediaID"], HistoryKeys.MediaID);

                    tbxCountry.Text = bs.Rows[0]["Country"].ToString();
                    tbxNation.Text = bs.Rows[0]["Nation"].ToString();
                    tbxStreet.Text = bs.Rows[0]["Street"].ToString();
                    tbxConsignee.Text = bs.Rows[0]["Consignee"].ToString();
                    tbxConsigneePhone.Text = bs.Rows[0]["ConsigneePhone"].ToString();
                    tbxHeight.Text = bs.Rows[0]["Height"].ToString();
                    tbxWeight.Text = bs.Rows[0]["Weight"].ToString();
                    swq.Web.Selected(ddlLockState, bs.Rows[0]["LockState"]);

                    // The address selects are filled by client script, so the stored province,
                    // city and area are handed to that script rather than set on the controls.
                    swq.JScript.AddressInit(bs.Rows[0]["Province"].ToString(), bs.Rows[0]["City"].ToString(), bs.Rows[0]["Area"].ToString());

                    // A list selection made in code does not raise SelectedIndexChanged, so the
                    // handler is called directly. The role falls back from the stored value to the
                    // first cached role with DefaultRole = 1, then to value 1.
                    if (rblStudentType.SelectedItem != null)
                    {
                        rblStudentType_SelectedIndexChanged(rblStudentType, new EventArgs());
                    }
                    else
                    {
                        DataRow[] defaultRoles = swq.Cache.GetStuRole().Select("DefaultRole = 1");
                        DataRow dr = defaultRoles.Length > 0 ? defaultRoles[0] : null;
                        if (dr != null)
                        {
                            swq.Web.Selected(rblStudentType, dr["StuRoleID"]);
                            rblStudentType_SelectedIndexChanged(rblStudentType, new EventArgs());
                        }
                        else
                        {
                            swq.Web.Selected(rblStudentType, 1);
                            rblStudentType_SelectedIndexChanged(rblStudentType, new EventArgs());
                        }
                    }
                }
            }
            else
            {
                // On postback the address choices exist only in the posted form, because script
                // fills the selects, so they are read from Request.Form to rebuild the script
                // state.
                swq.JScript.AddressInit(Request.Form["ddlProvince"], Request.Form["ddlCity"], Request.Form["ddlArea"]);
            }
        }

        /// <summary>
        /// Deletes the stored photo. On success it resets the preview and clears both hidden photo
        /// fields, so a later save cannot resend the old bytes through GetPhotoBytes.
        /// </summary>
        protected void lbnDelete_Click(object sender, EventArgs e)
        {
            bool b = db.Student.DeleteStudentPhoto(swq.Tools.GetInt(StuInfo.StudentID.ToString()));

            if (b)
            {
                __mt_Preview.ImageUrl = accTheme("pic.gif");
                imgByteString.Value = "";
                imgUrl.Value = "";
            }
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
            // Errors build up in msg, and the save runs only when CallValidate returns true.
            Message msg = new Message(true);

            if (tbxStudentName.Text.Trim() == "")
            {
                msg.Add(Rs.Messages.请输入姓名);
            }
            // A value of "0" is treated as the unselected prompt item.
            if (ddlSchool.SelectedItem == null || ddlSchool.SelectedItem.Value == "0")
            {
                msg.Add(Rs.Messages.请选择校区);
            }
            if (tbxPassword.Text.Trim() == "")
            {
                msg.Add("请设置密码！");
            }
            if (ddlMedia.SelectedItem == null || ddlMedia.SelectedItem.Value == "0")
            {
                msg.Add(Rs.Messages.请选择获知广告的方式);
            }
            // Passes when either the telephone or the mobile field is filled; it fails only when
            // both are blank.
            if (tbxTel.Text.Trim() == "" && tbxPhone.Text.Trim() == "")
            {
                msg.Add(Rs.Messages.电话或手机至少填写一个);
            }

            if (msg.CallValidate())
            {
                bool b = false;

                byte[] photoBytes = GetPhotoBytes();

                // int.Parse throws if a list has no numeric selection. The birthday is worked out
                // from both the birthday text and the ID card. Phone-like fields pass through
                // ToDBC. The address parts come from the raw form, with null turned into "".
                b = db.Student.UpdateStudentTran(tbxStudentName.Text.Trim(), int.Parse(rblSex.SelectedValue), int.Parse(rblStudentType.SelectedValue), swq.Tools.GetBirthday(tbxBirthday.Text.Trim(), tbxIDcard.Text.Trim()), int.Parse(ddlSchool.SelectedValue), ddlSchool.SelectedItem.Text, photoBytes, tbxPassword.Text.Trim(),
                    swq.Tools.ToDBC(tbxTel.Text.Trim()), swq.Tools.ToDBC(tbxPhone.Text.Trim()), swq.Tools.ToDBC(tbxTel1.Text.Trim()), swq.Tools.ToDBC(tbxTel2.Text.Trim()), swq.Tools.ToDBC(tbxTel3.Text.Trim()), swq.Tools.ToDBC(tbxQQ.Text.Trim()), swq.Tools.ToDBC(tbxEmail.Text.Trim()),
                    tbxHomeAddress.Text.Trim(), swq.Tools.ToDBC(tbxPostCode.Text),
                    tbxSchool.Text.Trim(), ddlGrade.SelectedItem.Text.Trim(), tbxClass.Text.Trim(), tbxCompany.Text.Trim(), tbxHeadship.Text.Trim(), tbxDiploma.Text.Trim(),
                    (cbxSignInSMS.Checked == true ? 1 : 0), tbxFatherName.Text.Trim(), swq.Tools.ToDBC(tbxFatherPhone.Text), tbxFatherUnit.Text.Trim(), tbxFatherHeadship.Text.Trim(),
                    tbxMotherName.Text.Trim(), swq.Tools.ToDBC(tbxMotherPhone.Text), tbxMotherUnit.Text.Trim(), tbxMotherHeadship.Text.Trim(), swq.Tools.ToDBC(tbxIDcard.Text.Trim()), swq.Tools.ToDBC(tbxSignInID.Text.Trim()),
                    int.Parse(ddlMedia.SelectedValue), ddlMedia.SelectedItem.Text, tbxCountry.Text.Trim(), tbxNation.Text.Trim(), Request.Form["ddlProvince"] ?? "", Request.Form["ddlCity"] ?? "", Request.Form["ddlArea"] ?? "", tbxStreet.Text.Trim(), tbxConsignee.Text.Trim(), tbxConsigneePhone.Text.Trim(), swq.Tools.GetInt(tbxHeight.Text), swq.Tools.GetInt(tbxWeight.Text),
                    int.Parse(ddlLockState.SelectedValue), StuInfo.StudentID);

                if (b)
                {
                    //改了密码仍在登录中（同修改密码页）
                    StuInfo.StuPassword = swq.Tools.Md5_32(swq.Tools.Md5(tbxPassword.Text.Trim()));
                    // The log text repeats the trimmed name in both {0} slots.
                    string ap = string.Format("{0}于<日期>编辑了学员{0}信息。", tbxStudentName.Text.Trim());

                    swq.Web.InsertSysLog(ap, false, UserEvent.Update);

                    // Builds one string of eight values, each followed by a numeric tag and joined
                    // by semicolons, with the first value left empty. For example, class "3B"
                    // becomes the segment "3B‖4".
                    string str = string.Format("{0}‖3;{1}‖4;{2}‖5;{3}‖5;{4}‖5;{5}‖7;{6}‖7;{7}‖8", "", tbxClass.Text.Trim(), tbxHeadship.Text.Trim(), tbxFatherHeadship.Text.Trim(), tbxMotherHeadship.Text.Trim(), tbxFatherUnit.Text.Trim(), tbxMotherUnit.Text.Trim(), tbxSchool.Text.Trim());

                    VELLEREN.db.Dictionary.setDictionary(str);
                    // Removing the cached dictionary forces the next read to reload the values
                    // setDictionary just wrote.
                    VELLEREN.swq.Cache.RemoveCache("caDictionary");
                    // Redirecting instead of staying on the postback reloads the form from the
                    // database.
                    swq.Web.Goto("Basic.aspx");
                }
            }
        }

        /// <summary>
        /// A chosen upload file takes priority over the hidden base64 string. The result is null
        /// when neither gives data, or when the upload yields no bytes.
        /// </summary>
        private byte[] GetPhotoBytes()
        {
            byte[] photoBytes = null;
            if (fileImage.Value != "")
            {
                ImageUpload ul = new ImageUpload();
                // The upload is reduced to a thumbnail sized by PicWidth and PicHeight.
                ul.UpMode = ImageUpload.ImageUpMode.ThumbnailImage;
                ul.ThumbnailImageWidth = swq.PicWidth;
                ul.ThumbnailImageHeight = swq.PicHeight;
                ul.PostedFile = fileImage.PostedFile;
                photoBytes = ul.GetBytes();

                if (photoBytes != null)
                {
                    __mt_Preview.Visible = true;
                    __mt_Preview.ImageUrl = fileImage.Value;
                }
            }
            else
            {
                if (imgByteString.Value.Trim() != "")
                {
                    // Throws FormatException if the hidden field is not valid base64.
                    photoBytes = Convert.FromBase64String(imgByteString.Value);
                }
            }

            return photoBytes;
        }

        /// <summary>
        /// Shows or hides form rows according to the FieldStates list of the selected role. Index 0
        /// maps to divFace and index i to tr_i.
        /// </summary>
        protected void rblStudentType_SelectedIndexChanged(object sender, EventArgs e)
        {
            DataTable dt = db.StuRole.GetStuRole(int.Parse(rblStudentType.SelectedValue));

            // Rows[0] requires the role lookup to return at least one row, or this throws.
            string fieldStates = dt.Rows[0]["FieldStates"].ToString();

            StringID sets = new StringID();

            if (!string.IsNullOrEmpty(fieldStates))
            {
                // When FieldStates is empty, the default-constructed set is kept.
                sets = new StringID(fieldStates);
            }

            // Loops over 0 through 58. Rows that do not exist on the page are skipped by the null
            // checks. For example, if FieldStates contains 26, tr_26 becomes visible.
            for (int i = 0; i <= 58; i++)
            {
                if (i == 0)
                {
                    HtmlControl div = (HtmlControl)Page.FindControl("divFace");
                    if (div != null) div.Visible = sets.Items.Contains(i);
                }
                else
                {
                    HtmlControl tr = (HtmlControl)Page.FindControl("tr_" + i);
                    if (tr != null) tr.Visible = sets.Items.Contains(i);
                }
            }

            if (Page.FindControl("tr_26").Visible)
            {
                // The flag script is registered once per page through the key check.
                if (!Page.ClientScript.IsStartupScriptRegistered("__mt_js_addressInit_state"))
                {
                    string stop = "var __addressInit = true;";
                    Page.ClientScript.RegisterStartupScript(typeof(string), "__mt_js_addressInit_state", stop, true);
                }

                // Registering through ScriptManager lets _addressInit() run after partial
                // UpdatePanel3 postbacks too, not only on full page loads.
                ScriptManager.RegisterStartupScript(this.UpdatePanel3, this.UpdatePanel3.GetType(), "", "_addressInit();", true);
            }
        }
    }
}
