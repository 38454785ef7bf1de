/*
 * Registers a new student from the mobile sign-up form. Page_Load checks the registration
 * switches, may send a micromessenger browser through OAuth login, fills the school, media and
 * role lists and applies presets from the query string. Choosing a role runs
 * rblStudentType_SelectedIndexChanged, which shows only the form rows that role lists.
 * btnPost_Click collects validation and duplicate messages, then inserts the student with a photo
 * from GetPhotoBytes, records the event and may bind the micromessenger account. It finally goes
 * to a geturl that IsLocalReturnUrl accepts, or else to the student home page.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using VELLEREN;
using VELLEREN.Kernel;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Mobile
{
    /// <summary>
    /// 学员网上报名
    /// </summary>
    public partial class reg : m.staticUserInfo
    {
        /// <summary>
        /// autoMobile is set in the constructor, so it already holds true when the page events run.
        /// </summary>
        public reg()
        {
            this.autoMobile = true;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // There are two switches: SupportNetReg must be on for the software, and NetReg must
            // be set in the system parameters. btnPost is enabled only in the NetReg branch.
            if (!swq.SupportNetReg)
                Message.Show("软件不支持网上报名！", true);
            if (!swq.NetReg)//总部开关，暂时用于学员网上报名
                Message.Show("您没有开启网上报名，请在系统参数里设置！", true);
            else
                btnPost.Enabled = true;


            // The agreement link comes from configuration. tr_8 holds the birthday box; it is
            // hidden here and hidden again at the end of rblStudentType_SelectedIndexChanged.
            this.hlkService.NavigateUrl = swq.RegAgreementURL;
            tr_8.Visible = false;

            // In the enterprise mode, a micromessenger user agent with no login is redirected to
            // the OAuth handler, with the current path and query passed as geturl. Other browsers
            // carry on without logging in.
            if (swq.wx == swq.WX模式.微信企业版)
            {
                if (Request.UserAgent.ToLower().Contains("micromessenger"))
                {
                    VELLEREN.swq.wxUserInfo wx = new swq.wxUserInfo();
                    if (!wx.Login)
                    {
                        Response.Redirect(swq.SystemVirtualPath + @"weixin/oauth_login.ashx?action=go&geturl=" + swq.Web.PathAndQuery());
                    }
                }
            }

            switch (swq.VersionType)
            {
                case VersionType.Advanced:
                    if (swq.RewriteStudentForm)
                    {
                        toRewritePage();
                    }
                    break;
                default:
                    break;
            }

            // Pressing Enter in the form submits through btnPost.
            this.Form.DefaultButton = this.btnPost.ClientID;

            swq.JScript.VerifyPlugins();
            swq.JScript.RegisteredAvicap();
            swq.JScript.wpCalendar();
            // The form is filled and preset only on the first request; postbacks skip this block
            // so the posted values are kept.
            if (!this.IsPostBack)
            {
                this.Form.DefaultFocus = this.tbxStudentName.ClientID;
                if (!string.IsNullOrEmpty(Request.QueryString["name"]))
                {
                    this.tbxStudentName.Text = Request.QueryString["name"];
                }

                // swq.Cache.Fill adds a placeholder item, and btnPost_Click treats a selected
                // value of "0" as no choice. When MediaDef is set, the media list gets an empty
                // string instead of the placeholder text.
                this.ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                this.ddlMedia.DataSource = swq.Cache.Fill(swq.Cache.GetMedia(), swq.MediaDef ? "" : Rs.Strings.请选择);
                this.rblStudentType.DataSource = swq.Cache.GetStuRole();

                // Binding must come before swq.Web.Selected below, because the list items exist
                // only after DataBind.
                this.DataBind();

                swq.Web.Selected(this.ddlSchool, Request.QueryString["SchoolID"]);
                swq.Web.Selected(this.ddlMedia, Request.QueryString["MediaID"]);
                // A missing s_state or m_state counts as "1", so the list stays enabled. Only "0"
                // locks the preset choice; for example, SchoolID=3 with s_state=0 fixes the
                // school.
                if ((Request.QueryString["s_state"] ?? "1") == "0")
                {
                    this.ddlSchool.Enabled = false;
                }
                if ((Request.QueryString["m_state"] ?? "1") == "0")
                {
                    this.ddlMedia.Enabled = false;
                }

                // For a new registration (no StudentID in the query), the address selects start
                // empty, sex defaults to value "0" and the default role is picked.
                if (Request.QueryString["StudentID"] == null)
                {
                    swq.JScript.AddressInit("", "", "");
                    int defaultStudentID = db.Student.GetMaxStudentID(cDateTime.Now.Year);

                    // rblSex must hold an item with value "0"; otherwise FindByValue returns null
                    // and setting Selected throws.
                    this.rblSex.Items.FindByValue("0").Selected = true;

                    // The first role row with DefaultRole = 1 is used. If none exists, no role is
                    // preselected and the handler below is called only if an item is already
                    // selected.
                    DataRow[] defaultRoles = swq.Cache.GetStuRole().Select("DefaultRole = 1");
                    DataRow drStuRole = defaultRoles.Length > 0 ? defaultRoles[0] : null;
                    if (drStuRole != null)
                    {
                        swq.Web.Selected(this.rblStudentType, drStuRole["StuRoleID"]);
                    }
                    if (this.rblStudentType.SelectedItem != null)
                    {
                        // Selecting an item in code raises no SelectedIndexChanged event, so the
                        // handler is called directly to show the rows for the default role.
                        this.rblStudentType_SelectedIndexChanged(this.rblStudentType, new EventArgs());
                    }
                }
            }
            else
            {
                // On postback the address selects arrive as plain form fields, so their values are
                // read from Request.Form and passed back to restore the chosen province, city and
                // area.
                swq.JScript.AddressInit(Request.Form["ddlProvince"], Request.Form["ddlCity"], Request.Form["ddlArea"]);
            }
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
            // Each check adds to msg instead of returning, so the user sees every problem at once.
            // The insert runs only when msg.CallValidate() returns true.
            Message msg = new Message(true);
            if (this.tbxStudentName.Text.Trim() == "")
            {
                msg.Add(Rs.Messages.请输入姓名);
            }
            // A null selection and the value "0" both count as no school chosen.
            if (this.ddlSchool.SelectedItem == null || this.ddlSchool.SelectedItem.Value == "0")
            {
                msg.Add(Rs.Messages.请选择校区);
            }
            if (this.ddlMedia.SelectedItem == null || this.ddlMedia.SelectedItem.Value == "0")
            {
                msg.Add(Rs.Messages.请选择获知广告的方式);
            }
            if (!cbxXY.Checked)
            {
                msg.Add("未同意协议无法注册。");
            }

            {
                // Existing students are looked up by trimmed name, phone, email, QQ and ID card. A
                // match adds a summary line with the count, then one line per student with the
                // name and student ID passed through PrivacyName.
                DataTable dt = VELLEREN.Kernel.StudentManager.Repeat.GetStudent(this.tbxStudentName.Text.Trim(), "", this.tbxPhone.Text, "", "", "", this.tbxEmail.Text, this.tbxQQ.Text, this.tbxIDcard.Text.Trim());
                if (dt.Rows.Count > 0)
                {
                    msg.Add(string.Format("发现重复信息，正式{0}条。", dt.Rows.Count));
                }

                foreach (DataRow dr in dt.Rows)
                {
                    msg.Add(string.Format("正式学员：{0} 学号：{1} 顾问：{2}", PrivacyName(dr["StudentName"].ToString(), 1)
                        , PrivacyName(dr["StudentID"], 3), dr["ConsultantName"].ToString()));
                }
            }

            if (this.tbxPhone.Text.Trim() == "")
            {
                msg.Add("请输入手机号。");
            }

            // Trial versions cap the Student table: with MaxStudentCount 100 and 100 rows already
            // present, a message is added. Posts with a StudentID in the query are not counted.
            if (swq.VersionType == VersionType.Trial && string.IsNullOrEmpty(Request.QueryString["StudentID"]))
            {
                if(!(db.GetCount("Student") < swq.MaxStudentCount))
                {
                    msg.Add(Rs.Messages.学员数超);
                }
            }

            if (msg.CallValidate())
            {
                // Only new registrations insert a student; with StudentID in the query, a valid
                // post does nothing further here.
                if (Request.QueryString["StudentID"] == null)
                {
                    VerifyPost();

                    byte[] pb = this.GetPhotoBytes();

                    // The student ID and default password are worked out at submit time.
                    // GetStuDefPassword receives the ID, the birthday text and the phone text.
                    int defaultStudentID = db.Student.GetMaxStudentID(cDateTime.Now.Year);
                    string pass = "";
                    pass = swq.Tools.GetStuDefPassword(defaultStudentID, pass, this.tbxBirthday.Text, this.tbxPhone.Text,"123456");

                    // The arguments are positional, so their order must match InsertStudentTran. A
                    // missing photo is stored as DBNull, the birthday comes from GetBirthday using
                    // the birthday box or the ID card, and PotentialID defaults to 0. Sex, role,
                    // school, media and lock state must have numeric selected values, or int.Parse
                    // throws.
                    db.Student.InsertStudentTran(defaultStudentID, this.tbxStudentName.Text.Trim()
                                                 , swq.Tools.GetPYString(this.tbxStudentName.Text.Trim())
                                                 , ""
                                                 , ""
                                                 , int.Parse(this.rblSex.SelectedValue)
                                                 , int.Parse(this.rblStudentType.SelectedValue)
                                                 , swq.Tools.GetBirthday(this.tbxBirthday.Text.Trim(), this.tbxIDcard.Text.Trim())

                                                 , int.Parse(this.ddlSchool.SelectedValue)
                                                 , this.ddlSchool.SelectedItem.Text
                                                 , pb == null ? DBNull.Value : (object)pb

                                                 , pass
                                                 , 0
                                                 , cDateTime.Now.ToString()
                                                 , ""

                                                 , swq.Tools.ToDBC(this.tbxPhone.Text.Trim())
                                                 , ""
                                                 , ""
                                                 , ""
                                                 , swq.Tools.ToDBC(this.tbxQQ.Text.Trim())
                                                 , swq.Tools.ToDBC(this.tbxEmail.Text.Trim())
                                                 , ""
                                                 , ""

                                                 , this.tbxSchool.Text.Trim()
                                                 , this.ddlGrade.SelectedItem.Text.Trim()
                                                 , this.tbxClass.Text.Trim()
                                                 , ""
                                                 , ""
                                                 , ""
                                                 , DBNull.Value
                                                 , 1
                                                 , ""
                                                 , ""
                                                 , ""
                                                 , ""
                                                 , ""
                                                 , ""
                                                 , ""
                                                 , ""
                                                 , swq.Tools.ToDBC(this.tbxIDcard.Text.Trim())
                                                 , ""
                                                 , ""
                                                 , ""
                                                 , ""
                                                 , ""
                                                 , ""
                                                 , 1
                                                 , db.Users.GetNormalTrueName(1)
                                                 , int.Parse(this.ddlMedia.SelectedValue)
                                                 , this.ddlMedia.SelectedItem.Text
                                                 , this.tbxRemark.Text.Trim()
                                                 , DBNull.Value
                                                 , 0
                                                 , ""
                                                 , 1
                                                 , db.GetValue("Users", "TrueName", "UserID", 1).ToString()
                                                 , ""
                                                 , ""
                                                 , ""
                                                 , ""
                                                 , ""
                                                 , ""
                                                 , ""
                                                 , ""
                                                 , ""

                                                 , 0
                                                 , 0
                                                 , int.Parse(this.ddlLockState.SelectedValue)
                                                 , 1
                                                 , string.IsNullOrEmpty(Request.QueryString["PotentialID"]) ? 0 : int.Parse(Request.QueryString["PotentialID"])
                                                 );

                    // The registration event is recorded with the school and user IDs of the
                    // current UserInfo.
                    swq.SystemMsg.Event_Reg(defaultStudentID, UserInfo.SchoolID, UserInfo.UserID);

                    // The class and school text is saved to the dictionary, and the caDictionary
                    // cache is then cleared so the next read reloads it. For example, class 3A and
                    // school No.1 give ‖3;3A‖4;No.1‖8.
                    string d = string.Format("{0}‖3;{1}‖4;{2}‖8", "", this.tbxClass.Text.Trim(), this.tbxSchool.Text.Trim());
                    db.Dictionary.setDictionary(d);
                    swq.Cache.RemoveCache("caDictionary");

                    //20150612 处理学员微信绑定
                    if (swq.wx == swq.WX模式.微信企业版)
                    {
                        // Binding needs both the micromessenger user agent and a logged-in OAuth
                        // session; otherwise the student is created without a binding.
                        if (Request.UserAgent.ToLower().Contains("micromessenger"))
                        {
                            swq.wxUserInfo wx = new swq.wxUserInfo();
                            if (wx.Login)
                            {
                                // The openid is bound to the new student with the default password
                                // computed above.
                                db.wx_Binds.AddBindTran(wx.Openid, wx.Unionid ?? "", wx.Nickname, defaultStudentID, this.tbxStudentName.Text.Trim(), pass, cDateTime.Now.ToString(),wx.Sex,wx.Headimgurl,wx.Province,wx.City,wx.Country, 1);
                                // The student's wxState is set to 1. Coupons held by this openid
                                // with StudentID 0 are then moved to the new student; OleDb binds
                                // ? placeholders by position, so StudentID must stay before openid
                                // in the array.
                                pi.db.exc("Update Student set wxState = 1 where StudentID=" + defaultStudentID, new OleDbParameter[0]);
                                //20160512 修正优惠卷
                                pi.db.exc("Update wx_Coupon set StudentID = ? where wx_Coupon.StudentID= 0 and wx_Coupon.openid=?"
                                    , new OleDbParameter[] { new OleDbParameter("@StudentID", defaultStudentID), new OleDbParameter("@openid", wx.Openid) });
                            }
                        }
                    }
                    
                    string msg2 = string.Format("您的学号为{0}，初始密码为您的手机号码后六位。请认真牢记！！", defaultStudentID);

                    string geturl = Request.QueryString["geturl"];
                    // geturl is followed only when IsLocalReturnUrl accepts it; otherwise the page
                    // goes to Student/index.aspx.
                    if (!string.IsNullOrEmpty(geturl) && IsLocalReturnUrl(geturl))
                    {
                        Message.Show("报名成功。" + msg2, geturl, MessageMode.Script, true);
                    }
                    else
                    {
                        // A StuInfo is filled for the new student. Its password is Md5_32 applied
                        // to Md5 of the default password, and its name is read back from the saved
                        // row.
                        swq.StuInfo info = new swq.StuInfo();

                        info.StudentID = defaultStudentID;
                        info.Password = swq.Tools.Md5_32(swq.Tools.Md5(pass));

                        info.StudentName = db.GetValue("Student", "StudentName", "StudentID", defaultStudentID.ToString()).ToString();

                        // The login is logged and the cached face recognition data for this ID is
                        // cleared before the student home page is shown.
                        db.Student.LoginLog(defaultStudentID);
                        FaceManager.delFace(defaultStudentID.ToString());//清除人脸识别的缓存

                        Message.Show("报名成功。" + msg2, "Student/index.aspx", MessageMode.Script, true);
                    }
                }
            }
        }

        private bool IsLocalReturnUrl(string url)
        {
            // Quotes, angle brackets, backslashes and control characters are refused outright,
            // because the URL is handed to Message.Show in script mode.
            if (url.IndexOfAny(new char[] { '\'', '"', '<', '>', '\\' }) >= 0 || url.Any(char.IsControl))
                return false;
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out uri))
                return false;
            // A relative URL is accepted unless it starts with //, since that form is
            // protocol-relative and points the browser at another host. For example,
            // /Student/list.aspx passes and //other.host/x fails.
            if (!uri.IsAbsoluteUri)
                return !url.StartsWith("//");
            // An absolute URL passes only with the http or https scheme and the same host as this
            // request, compared without case; the port is not compared. A javascript: URL fails on
            // its scheme.
            return (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                && string.Equals(uri.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns the photo bytes or null. An uploaded file takes precedence and is read in
        /// thumbnail mode at swq.PicWidth by swq.PicHeight; otherwise the base64 text in
        /// imgByteString is decoded, and Convert.FromBase64String throws FormatException if that
        /// text is not valid base64.
        /// </summary>
        private byte[] GetPhotoBytes()
        {
            byte[] b = null;
            if (this.fileImage.Value != "")
            {
                ImageUpload upload = new ImageUpload();
                upload.UpMode = ImageUpload.ImageUpMode.ThumbnailImage;
                upload.ThumbnailImageWidth = swq.PicWidth;
                upload.ThumbnailImageHeight = swq.PicHeight;
                upload.PostedFile = this.fileImage.PostedFile;
                b = upload.GetBytes();
                // The preview is shown only when bytes were produced, and its image URL is set to
                // the posted file name.
                if (b != null)
                {
                    this.__mt_Preview.Visible = true;
                    this.__mt_Preview.ImageUrl = this.fileImage.Value;
                }
            }
            else
            {
                if (this.imgByteString.Value.Trim() != "")
                {
                    b = Convert.FromBase64String(this.imgByteString.Value);
                }
            }
            return b;
        }

        /// <summary>
        /// Each row tr_0 to tr_58 is shown only if its number is in the role's FieldStates list.
        /// For example, a list holding 2, 9 and 14 shows tr_2, tr_9 and tr_14 and hides tr_7;
        /// numbers with no matching row on the page are skipped.
        /// </summary>
        protected void rblStudentType_SelectedIndexChanged(object sender, EventArgs e)
        {
            DataTable dt = db.StuRole.GetStuRole(int.Parse(rblStudentType.SelectedValue));
            // GetStuRole must return at least one row for the selected role. An empty FieldStates
            // leaves the default StringID in place.
            string s = dt.Rows[0]["FieldStates"].ToString();
            VELLEREN.StringID strArr = new StringID();
            if (!string.IsNullOrEmpty(s))
            {
                strArr = new StringID(s);
            }

            Control c;
            for (int i = 0; i <= 58; i++)
            {
                c = this.Page.FindControl("tr_" + i);
                if (c != null)
                    c.Visible = strArr.Items.Contains(i);
            }

            // When tr_26 is visible, a startup script setting __addressInit = true is registered.
            // The key check keeps a repeat call from registering it twice.
            c = this.Page.FindControl("tr_26");
            if (c != null && c.Visible)
            {
                if (!this.Page.ClientScript.IsStartupScriptRegistered("__mt_js_addressInit_state"))
                {
                    string __mt_js_addressInit_state = "__addressInit = true;";
                    this.Page.ClientScript.RegisterStartupScript(typeof(String), "__mt_js_addressInit_state", __mt_js_addressInit_state, true);
                }
            }

            // tr_8 is hidden after the loop, so it stays hidden whatever the role lists.
            tr_8.Visible = false;
        }
    }
}
