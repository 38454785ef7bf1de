/*
 * Mobile student registration page. On first load it fills the school, consultant, media and
 * student-type lists and sets up to five custom-field rows. When no StudentID is in the query, it
 * also proposes the next student number and applies the default student type's field layout. On
 * each request it registers the calendar, plugin, capture and address scripts. btnPost_Click
 * checks the form, computes the student number again, picks a default password and inserts the
 * student with the photo from GetPhotoBytes. It then may queue an SMS, writes the typed dictionary
 * values back and redirects. rblStudentType_SelectedIndexChanged decides which form rows show;
 * Page_Load calls it after the custom-field loop, so the role's layout decides the visibility of
 * c1 to c5.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;

using VELLEREN;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Mobile
{
    public partial class Reg : m.staticUserInfo
    {
        /// <summary>
        /// Sets the base page's autoMobile flag at construction, before Page_Load runs.
        /// </summary>
        public Reg()
        {
            autoMobile = true;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!swq.NetReg) Message.Show("您没有开启网上报名，请在系统参数里设置！");

            // Only the Advanced version with RewriteStudentForm on leaves through toRewritePage;
            // every other version type falls through the switch.
            switch (swq.VersionType)
            {
                case VersionType.Advanced:
                    if (swq.RewriteStudentForm)
                    {
                        toRewritePage();
                    }
                    break;
            }


            Form.DefaultButton = btnPost.ClientID;

            swq.JScript.swCalendar();
            swq.JScript.VerifyPlugins();
            swq.JScript.RegisteredAvicap();
            swq.JScript.RegisteredFinger();

            // Each text box is paired with a dictionary group code: 3 grade, 4 class, 5 headships,
            // 7 units, 8 school. btnPost_Click pairs the typed values with these same codes when
            // it writes them back, so both places must change together.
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

            if (!IsPostBack)
            {
                Form.DefaultFocus = tbxStudentName.ClientID;

                StringBuilder mediamsg = new StringBuilder();
                if (swq.Cache.GetMedia().Rows.Count == 0)
                {
                    mediamsg.AppendFormat("<a href='{0}'>报名前请先创建广告媒体</a>。", "../ConsultManage/Media.aspx");
                }

                if (!string.IsNullOrEmpty(Request.QueryString["name"]))
                {
                    tbxStudentName.Text = Request.QueryString["name"];
                }

                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);

                // Outside Manual gathering mode, the first consultant item reads -自动- for a new
                // registration and is blank when a StudentID is given. In Manual mode both cases
                // use the 请选择 prompt.
                if (Request.QueryString["StudentID"] == null)
                {
                    ddlConsultant.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), swq.ConsultantGatherMode != ConsultantGatherMode.Manual ? "-自动-" : Rs.Strings.请选择);
                }
                else
                {
                    ddlConsultant.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), swq.ConsultantGatherMode != ConsultantGatherMode.Manual ? " " : Rs.Strings.请选择);
                }
                ddlMedia.DataSource = swq.Cache.Fill(swq.Cache.GetMedia(), Rs.Strings.请选择);
                rblStudentType.DataSource = swq.Cache.GetStuRole();
                // One DataBind binds the school, consultant, media and student-type lists
                // together, so every data source must be set before it.
                DataBind();

                // Each custom-field row's CustomIndex 1 to 5 selects slot c1 to c5; other indexes
                // are ignored. CustomState turns the slot on (false when unreadable), CustomWidth
                // sets the text box width in pixels, and CustomName sets the label.
                DataTable ct = db.CustomFields.GetCustomFields("Student");
                foreach (DataRow cvalue in ct.Rows)
                {
                    switch ((int)cvalue["CustomIndex"])
                    {
                        case 1:
                            c1.Visible = swq.Data.GetBoolean(cvalue["CustomState"], false);
                            tbxCustom1.Width = new Unit((int)cvalue["CustomWidth"]);
                            labCustom1.Text = cvalue["CustomName"].ToString();
                            break;
                        case 2:
                            c2.Visible = swq.Data.GetBoolean(cvalue["CustomState"], false);
                            tbxCustom2.Width = new Unit((int)cvalue["CustomWidth"]);
                            labCustom2.Text = cvalue["CustomName"].ToString();
                            break;
                        case 3:
                            c3.Visible = swq.Data.GetBoolean(cvalue["CustomState"], false);
                            tbxCustom3.Width = new Unit((int)cvalue["CustomWidth"]);
                            labCustom3.Text = cvalue["CustomName"].ToString();
                            break;
                        case 4:
                            c4.Visible = swq.Data.GetBoolean(cvalue["CustomState"], false);
                            tbxCustom4.Width = new Unit((int)cvalue["CustomWidth"]);
                            labCustom4.Text = cvalue["CustomName"].ToString();
                            break;
                        case 5:
                            c5.Visible = swq.Data.GetBoolean(cvalue["CustomState"], false);
                            tbxCustom5.Width = new Unit((int)cvalue["CustomWidth"]);
                            labCustom5.Text = cvalue["CustomName"].ToString();
                            break;
                    }
                }

                // In any gathering mode other than Manual the consultant cannot be chosen here, so
                // both consultant controls are disabled.
                if (swq.ConsultantGatherMode != ConsultantGatherMode.Manual)
                {
                    ddlConsultant.Enabled = false;
                    _ddlConsultant.Enabled = false;
                }

                if (Request.QueryString["StudentID"] == null)
                {
                    swq.JScript.AddressInit("", "", "");
                    // The second argument is the current year's digits followed by five zeros, so
                    // a four-digit year gives a nine-digit number; one is added to
                    // GetMaxStudentID's result. This value is only shown: btnPost_Click computes
                    // it again and never reads tbxStudentID back.
                    int maxid = db.Student.GetMaxStudentID(cDateTime.Now.Year, int.Parse(cDateTime.Now.Year.ToString() + "00000")) + 1;
                    tbxStudentID.Text = maxid.ToString();

                    // FindByValue returns null when no item has value 0, so the list must contain
                    // that value or this line throws.
                    rblSex.Items.FindByValue("0").Selected = true;

                    // Only the first role marked DefaultRole = 1 is preselected; with none marked
                    // nothing is selected and the layout call below is skipped.
                    DataRow[] defaultRoles = swq.Cache.GetStuRole().Select("DefaultRole = 1");
                    DataRow drow = defaultRoles.Length > 0 ? defaultRoles[0] : null;
                    if (drow != null)
                    {
                        swq.Web.Selected(rblStudentType, drow["StuRoleID"]);
                    }

                    // SelectedIndexChanged does not fire on first load, so the handler is called
                    // by hand to apply the role's field layout. Because it runs after the
                    // custom-field loop, it overrides the c1 to c5 visibility set there.
                    if (rblStudentType.SelectedItem != null)
                    {
                        rblStudentType_SelectedIndexChanged(rblStudentType, new EventArgs());
                    }

                }
            }
            else
            {
                // On postback the address script starts from the posted province, city and area
                // values, so the chosen address carries across the round trip.
                swq.JScript.AddressInit(Request.Form["ddlProvince"], Request.Form["ddlCity"], Request.Form["ddlArea"]);
            }
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
            // Messages collect in m and are reported together by CallValidate; nothing is inserted
            // unless it passes.
            Message m = new Message(true);

            if (tbxStudentName.Text.Trim() == "")
            {
                m.Add(Rs.Messages.请输入姓名);
            }

            // Value 0 counts as no choice for both school and media.
            if (ddlSchool.SelectedItem == null || ddlSchool.SelectedItem.Value == "0")
            {
                m.Add(Rs.Messages.请选择校区);
            }

            if (ddlMedia.SelectedItem == null || ddlMedia.SelectedItem.Value == "0")
            {
                m.Add(Rs.Messages.请选择获知广告的方式);
            }

            // At least one of telephone or mobile must be non-blank after trimming.
            if (tbxTel.Text.Trim() == "" && tbxMobileTel.Text.Trim() == "")
            {
                m.Add(Rs.Messages.电话或手机至少填写一个);
            }

            // The Personal version caps the Student table at MaxStudentCount, checked only for new
            // registrations; a count already equal to the cap fails.
            if (swq.VersionType == VersionType.Personal && string.IsNullOrEmpty(Request.QueryString["StudentID"]))
            {
                if (db.GetCount("Student") >= swq.MaxStudentCount)
                {
                    m.Add(Rs.Messages.学员数超);
                }
            }

            if (m.CallValidate())
            {
                // Only a registration without StudentID in the query is inserted here.
                if (Request.QueryString["StudentID"] == null)
                {
                    VerifyPost();

                    Byte[] imgbyte = GetPhotoBytes();

                    // Recomputed at post time, so students added since the page was first shown
                    // are taken into account.
                    int maxid = db.Student.GetMaxStudentID(cDateTime.Now.Year, int.Parse(cDateTime.Now.Year.ToString() + "00000")) + 1;

                    string password = tbxPassword.Text.Trim();

                    // A default is chosen only when the box is blank and StuDefaultPassword is
                    // above zero. Mode 1 uses the birthday as yyyyMMdd, or stays empty if missing
                    // or unparsable. Mode 2 uses the new student number. Mode 3 takes the last six
                    // characters of the mobile after ToDBC, falls back to the telephone, and stays
                    // empty if both are shorter than six.
                    if (password == "" && swq.StuDefaultPassword > 0)
                    {
                        if (swq.StuDefaultPassword == 1)
                        {
                            DateTime birthday;
                            if (tbxBirthday.Text.Trim().Length > 0 && DateTime.TryParse(tbxBirthday.Text, out birthday)) password = birthday.ToString("yyyyMMdd");
                            else
                            {
                                password = "";
                            }
                        }
                        else if (swq.StuDefaultPassword == 2)
                        {
                            password = maxid.ToString();
                        }
                        else if (swq.StuDefaultPassword == 3)
                        {
                            string mobilePassword = swq.Tools.ToDBC(tbxMobileTel.Text.Trim());
                            if (mobilePassword.Length >= 6)
                            {
                                // For an 11-character mobile, Substring(5, 6) keeps characters 6
                                // to 11.
                                password = mobilePassword.Substring(mobilePassword.Length - 6, 6);
                            }
                            else
                            {
                                string telPassword = swq.Tools.ToDBC(tbxTel.Text.Trim());
                                if (telPassword.Length >= 6)
                                {
                                    password = telPassword.Substring(telPassword.Length - 6, 6);
                                }
                            }
                        }
                    }


                    // Phone numbers, QQ, email, post code, ID card and sign-in ID pass through
                    // ToDBC. The birthday comes from GetBirthday using both the birthday text and
                    // the ID card. A missing photo is stored as DBNull, and PotentialID defaults
                    // to 0. Each int.Parse throws if its list has no numeric selection.
                    db.Student.InsertStudentTran(maxid, tbxStudentName.Text.Trim(), tbxPYSimple.Text.Trim(), tbxByname.Text.Trim(), tbxAppellation.Text.Trim(), int.Parse(rblSex.SelectedValue), int.Parse(rblStudentType.SelectedValue), swq.Tools.GetBirthday(tbxBirthday.Text.Trim(), tbxIDcard.Text.Trim()), int.Parse(ddlSchool.SelectedValue), ddlSchool.SelectedItem.Text, imgbyte == null ? DBNull.Value : (object)imgbyte, password, 0, cDateTime.Now.ToString(), swq.Tools.ToDBC(tbxTel.Text.Trim()), swq.Tools.ToDBC(tbxMobileTel.Text.Trim()), swq.Tools.ToDBC(tbxTel1.Text.Trim()), swq.Tools.ToDBC(tbxTel2.Text.Trim()), swq.Tools.ToDBC(tbxTel3.Text.Trim()), swq.Tools.ToDBC(tbxQQ.Text.Trim()), swq.Tools.ToDBC(tbxEmail.Text.Trim()), tbxHomeAddress.Text.Trim(), swq.Tools.ToDBC(tbxPostCode.Text), tbxSchool.Text.Trim(), tbxGrade.Text.Trim(), tbxClass.Text.Trim(), tbxCompany.Text.Trim(), tbxHeadship.Text.Trim(), tbxDiploma.Text.Trim(), DBNull.Value, cbxSignInSMS.Checked ? 1 : 0, tbxFatherName.Text.Trim(), swq.Tools.ToDBC(tbxFatherMobileTel.Text), tbxFatherUnit.Text.Trim(), tbxFatherHeadship.Text.Trim(), tbxMotherName.Text.Trim(), swq.Tools.ToDBC(tbxMotherMobileTel.Text), tbxMotherUnit.Text.Trim(), tbxMotherHeadship.Text.Trim(), swq.Tools.ToDBC(tbxIDcard.Text.Trim()), tbxCustom1.Text.Trim(), tbxCustom2.Text.Trim(), tbxCustom3.Text.Trim(), tbxCustom4.Text.Trim(), tbxCustom5.Text.Trim(), swq.Tools.ToDBC(tbxSignInID.Text.Trim()), int.Parse(ddlConsultant.SelectedValue), ddlConsultant.SelectedItem.Text, int.Parse(ddlMedia.SelectedValue), ddlMedia.SelectedItem.Text, tbxRemark.Text.Trim(), DBNull.Value, 0, "", 1, db.GetValue("Users", "TrueName", "UserID", 1).ToString(), tbxCountry.Text.Trim(), tbxNation.Text.Trim(), ddlProvince.Value, ddlCity.Value, ddlArea.Value, tbxStreet.Text.Trim(), tbxConsignee.Text.Trim(), tbxConsigneePhone.Text.Trim(), tbxWeiXin.Text.Trim(), swq.Tools.GetInt(tbxHeight.Text), swq.Tools.GetInt(tbxWeight.Text), int.Parse(ddlLockState.SelectedValue), string.IsNullOrEmpty(Request.QueryString["PotentialID"]) ? 0 : int.Parse(Request.QueryString["PotentialID"]));

                    // The SMS for send event 3 goes out only when SMS is on and that event's
                    // LockState is 1. Any exception in the lookup or the send is caught and
                    // ignored, so the student stays inserted and the success message still shows.
                    if (swq.SMSState)
                    {
                        try
                        {
                            DataRow drow = swq.Cache.GetSendEvent().Rows.Find(3);
                            if ((int)drow["LockState"] == 1)
                            {
                                db.Sending.SendMsg(maxid, (string)drow["Content"], (int)drow["DelayMinute"]);
                            }
                        }
                        catch
                        {
                        }
                    }
                    // Each value is joined to its group code by ‖ and the pairs are separated by
                    // semicolons; for example, grade A and class B start the string as A‖3;B‖4;.
                    // The cache entry is removed after the write so an older copy is not served.
                    string asc = string.Format("{0}‖3;{1}‖4;{2}‖5;{3}‖5;{4}‖5;{5}‖7;{6}‖7;{7}‖8", tbxGrade.Text.Trim(), tbxClass.Text.Trim(), tbxHeadship.Text.Trim(), tbxFatherHeadship.Text.Trim(), tbxMotherHeadship.Text.Trim(), tbxFatherUnit.Text.Trim(), tbxMotherUnit.Text.Trim(), tbxSchool.Text.Trim());
                    db.Dictionary.setDictionary(asc);
                    swq.Cache.RemoveCache("caDictionary");

                    string showmsg = string.Format("您的学号为{0}，初始密码为您的手机号码后六位。请认真牢记！！", maxid);
                    string geturl = Request.QueryString["geturl"];
                    // geturl is followed only when IsLocalUrl accepts it; otherwise the user goes
                    // to Login.aspx.
                    if (!string.IsNullOrEmpty(geturl) && IsLocalUrl(geturl)) Message.Show("报名成功。" + showmsg, geturl, MessageMode.Script); else Message.Show("报名成功。" + showmsg, "Login.aspx", MessageMode.Script);
                }
            }
        }

        /// <summary>
        /// Accepts an address only if, resolved against the current request URL, it is http or
        /// https on the same host, compared case-insensitively. Empty strings and anything
        /// containing a backslash are rejected before resolving. Example: /Mobile/Index.aspx
        /// resolves onto the current host and passes, while //elsewhere/x resolves to another host
        /// and fails.
        /// </summary>
        private bool IsLocalUrl(string url)
        {
            if (string.IsNullOrEmpty(url) || url.IndexOf('\\') != -1) return false;
            Uri target;
            if (!Uri.TryCreate(Request.Url, url, out target)) return false;
            return (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps)
                && string.Equals(target.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// An uploaded file wins over the hidden imgByteString field. The upload is scaled to a
        /// PicWidth by PicHeight thumbnail and, when bytes come back, shown in the preview.
        /// Otherwise imgByteString is read as Base64, which throws FormatException on malformed
        /// text. Returns null when neither source has data.
        /// </summary>
        private Byte[] GetPhotoBytes()
        {
            Byte[] b = null;

            if (fileImage.Value != "")
            {
                ImageUpload img = new ImageUpload();
                img.UpMode = ImageUpload.ImageUpMode.ThumbnailImage;
                img.ThumbnailImageWidth = swq.PicWidth;
                img.ThumbnailImageHeight = swq.PicHeight;
                img.PostedFile = fileImage.PostedFile;
                b = img.GetBytes();

                if (b != null)
                {
                    __mt_Preview.Visible = true;
                    __mt_Preview.ImageUrl = fileImage.Value;
                }
            }
            else
            {
                if (imgByteString.Value.Trim() != "")
                {
                    b = Convert.FromBase64String(imgByteString.Value);
                }
            }
            return b;
        }

        /// <summary>
        /// The role's FieldStates text lists the numbers of the rows to show. Rows tr_0 to tr_57
        /// that exist on the page are visible only if their number is listed, and custom rows c1 to
        /// c5 use numbers 101 to 105. The role must exist, since Rows[0] throws on an empty table.
        /// </summary>
        protected void rblStudentType_SelectedIndexChanged(object sender, EventArgs e)
        {
            DataTable dtb = db.StuRole.GetStuRole(int.Parse(rblStudentType.SelectedValue));
            string fieldstate = dtb.Rows[0]["FieldStates"].ToString();
            StringID ss = new StringID();
            if (!string.IsNullOrEmpty(fieldstate))
            {
                ss = new StringID(fieldstate);
            }

            Control ctl;

            for (int i = 0; i < 58; i++)
            {
                ctl = this.Page.FindControl("tr_" + i);
                if (ctl != null) ctl.Visible = ss.Items.Contains(i);
            }

            c1.Visible = ss.Items.Contains(101);
            c2.Visible = ss.Items.Contains(102);
            c3.Visible = ss.Items.Contains(103);
            c4.Visible = ss.Items.Contains(104);
            c5.Visible = ss.Items.Contains(105);

            // When address row tr_26 is visible, a startup script sets __addressInit to true; the
            // registration check keeps it from being added twice in one request.
            ctl = this.Page.FindControl("tr_26");
            if (ctl != null && ctl.Visible)
            {
                if (!this.Page.ClientScript.IsStartupScriptRegistered("__mt_js_addressInit_state"))
                {
                    string script = "__addressInit = true;";
                    this.Page.ClientScript.RegisterStartupScript(typeof(string), "__mt_js_addressInit_state", script, true);
                }
            }
        }
    }
}
