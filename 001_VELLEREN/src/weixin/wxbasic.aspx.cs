/*
 * Edits the wx settings kept in web.config appSettings: the mode, an account QR image and its
 * remark, app id, secret, API key, merchant id and token. It also manages the verification .txt
 * files in the site root. Bind copies the current swq values into the form and keeps the QR image
 * path in ViewState, where both the image upload and Save read it. btnReset_Click writes every
 * value through Save, unloads the app domain so the application restarts, and reloads the page.
 * The visible rows and the follow QR code depend on the saved swq.wx mode, not on the dropdown.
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
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using static VELLEREN.weixinAPI;
using static VELLEREN.swq;
using VELLEREN;
using System.IO;
using Newtonsoft.Json;

namespace VELLEREN.weixin
{
    public partial class basic : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.媒体管理权限);
            CallPurview(Purviews.媒体_媒体管理员_微信基础设置);
            if (!IsPostBack)
            {
                // With SupportWX false, the mode list is locked on value 0. The third item, index
                // 2, is enabled only when SchoolWX is true.
                if (swq.SupportWX == false)
                {
                    this.ddlWX.Enabled = swq.SupportWX;
                    ddlWX.SelectedValue = "0";
                }
                ddlWX.Items[2].Enabled = swq.SchoolWX;
                Bind();
                BindV();
            }
            // This switch runs on every request, postbacks included, and reads the saved swq.wx,
            // so a new ddlWX choice changes nothing here until it is saved and the application
            // restarts.
            switch (swq.wx)
            {
                // Mode 0 hides the help link, rows tr2 to tr9 and tr11.
                case 0:
                    hlkHelp.Visible = false;
                    tr2.Visible = false;
                    tr3.Visible = false;
                    tr4.Visible = false;
                    tr5.Visible = false;
                    tr6.Visible = false;
                    tr7.Visible = false;
                    tr8.Visible = false;
                    tr9.Visible = false;
                    tr11.Visible = false;
                    break;
                // Mode 1 shows the help link and the follow QR code, and hides the credential rows
                // tr2 to tr9.
                case 1:
                    hlkHelp.Visible = true;
                    tr2.Visible = false;
                    tr3.Visible = false;
                    tr4.Visible = false;
                    tr5.Visible = false;
                    tr6.Visible = false;
                    tr7.Visible = false;
                    tr8.Visible = false;
                    tr9.Visible = false;
                    string url = "http://service.vendor.example/wxy/oauth_login.ashx?action=school&username=" + swq.smsAccount;
                    if (!string.IsNullOrEmpty(url))
                    {
                        // The address, URL-encoded, becomes the content for the site's own
                        // qrcode.ashx at 300 by 300. The "&s=" tick count gives each request a
                        // different image URL, so a cached image is not reused.
                        var encodeUrl = swq.URLAuthority + "/mobile/qrcode.ashx?width=300&height=300&content=" + Server.UrlEncode(url);
                        imgTwoCode.ImageUrl = encodeUrl + "&s=" + cDateTime.Now.Ticks;
                        imgTwoCode.Width = new Unit(300, UnitType.Pixel);
                        imgTwoCode.Height = new Unit(300, UnitType.Pixel);
                    }
                    else
                    {
                        imgTwoCode.ImageUrl = null;
                    }
                    break;
                // Mode 2 shows the help link and rows tr2 to tr9 and hides tr11; any other mode
                // leaves visibility as the markup sets it.
                case 2:
                    hlkHelp.Visible = true;
                    tr2.Visible = true;
                    tr3.Visible = true;
                    tr4.Visible = true;
                    tr5.Visible = true;
                    tr6.Visible = true;
                    tr7.Visible = true;
                    tr8.Visible = true;
                    tr9.Visible = true;
                    tr11.Visible = false;
                    break;
                default:
                    break;
            }
        }
        private void Bind()
        {
            // ?? turns a null setting into an empty string, so the ToString calls here and in Save
            // never see null. The path stays in ViewState across postbacks until an image upload
            // replaces it.
            ViewState["wx_2code"] = swq.wx_2code ?? "";
            if (string.IsNullOrEmpty(ViewState["wx_2code"].ToString()))
            {
                imgAWM.Visible = false;
                
            }
            else
            {
                imgAWM.Visible = true;
                // The stored value is a path relative to the site, combined with SystemVirtualPath
                // to show the image.
                imgAWM.ImageUrl = swq.Path.autoPath(swq.SystemVirtualPath,swq.wx_2code);
            }

            tbxAWMRmark.Text = swq.wx_2coderemark;
            tbxWX_AppID.Text = swq.wx_appid;
            tbxWX_AppSecret.Text = swq.wx_secret;
            tbxWX_APIKey.Text = swq.wx_apikey;
            tbxWX_MCH_ID.Text = swq.wx_mch_id;
            tbxWX_Token.Text = swq.wx_token;

            swq.Web.Selected(ddlWX, swq.wx);
        }

        private void Save()
        {
            // The path from accLayer is mapped to a physical file. Every key below is set on wcfg
            // and written in one step by wcfg.Save.
            WebConfig wcfg = new WebConfig(Server.MapPath(accLayer("web.config")));

            wcfg.SetAppSettingsNode("wx", ddlWX.SelectedValue, "");
            wcfg.SetAppSettingsNode("wx_2code", ViewState["wx_2code"].ToString(), "");
            wcfg.SetAppSettingsNode("wx_2coderemark", tbxAWMRmark.Text.Trim(), "");
            wcfg.SetAppSettingsNode("wx_appid", tbxWX_AppID.Text.Trim(), "");
            wcfg.SetAppSettingsNode("wx_secret", tbxWX_AppSecret.Text.Trim(), "");
            wcfg.SetAppSettingsNode("wx_apikey", tbxWX_APIKey.Text.Trim(), "");
            wcfg.SetAppSettingsNode("wx_mch_id", tbxWX_MCH_ID.Text.Trim(), "");
            // The QR text is decoded from the image under SystemPhysicalPath only when a path is
            // set; with no image, any earlier wx_2code_text value is left as it is.
            if (!string.IsNullOrEmpty(ViewState["wx_2code"].ToString()))
                wcfg.SetAppSettingsNode("wx_2code_text", swq.Tools.DecodeQR_CODE(swq.SystemPhysicalPath + ViewState["wx_2code"].ToString()), "");
            wcfg.SetAppSettingsNode("wx_token", tbxWX_Token.Text.Trim(), "");
            wcfg.Save();
        }
        protected void btnReset_Click(object sender, EventArgs e)
        {
            Save();
            System.Web.HttpRuntime.UnloadAppDomain();
            //当配置文件检测到有变化时，asp.net的机制是重启它.
            //这里重启也得确定页面地址是对的.

            Response.Redirect("wxbasic.aspx");
        }
 

        protected void btnUpV_Click(object sender, EventArgs e)
        {
            // A ';' in the client file name is refused before anything is saved.
            if (fudV.FileName.Contains(";"))
            {
                Message.Show("非法路径。");
            }
            else
            {
                string ThisType = fudV.PostedFile.ContentType;
                // Two checks must both pass: the content type the browser reports must be
                // text/plain, and the extension must be .txt. E.g. "MP_verify_ab.TXT" lowers to
                // ".txt", which "|.txt|" contains.
                if (!(ThisType.Equals("text/plain")))
                {
                    Message.Show("您上传的文件不正确，格式必须是txt。");
                }
                else if (fudV.FileName.Length > 0 && "|.txt|".Contains(System.IO.Path.GetExtension(fudV.FileName.ToLower())))
                {
                    // The file is saved in the site root under its client name, replacing a file
                    // of that name. BindV then lists it if the name has one of the verify
                    // prefixes.
                    fudV.SaveAs(swq.SystemPhysicalPath + fudV.FileName);
                    BindV();
                }
                else
                {
                    Message.Show("上传路径或格式不正确。", MessageMode.Script);
                }
            }
        }
        private string GetExtension()
        {
            return ".txt";
        }
        /// <summary>
        /// Lists the .txt files in the site root whose names start with MP_verify or WW_verify,
        /// with their creation times, newest first; other text files are left out.
        /// </summary>
        private void BindV()
        {
            DataTable dt = GetData();
            System.IO.DirectoryInfo dinfo = new System.IO.DirectoryInfo(swq.SystemPhysicalPath);
            foreach (System.IO.FileSystemInfo fsi in dinfo.GetFiles("*" + GetExtension()))
            {
                if (fsi.Name.StartsWith("MP_verify") || fsi.Name.StartsWith("WW_verify"))
                {
                    DataRow dr = dt.NewRow();
                    // Positions 0 and 1 follow the column order set up in GetData: FileName, then
                    // DateAndTime.
                    dr[0] = fsi.Name;
                    dr[1] = fsi.CreationTime;
                    dt.Rows.Add(dr);
                }
            }

            DataView dataView = dt.DefaultView;
            // The sort names the DateAndTime column from GetData, so renaming that column there
            // needs the same change here.
            dataView.Sort = "DateAndTime desc";
            GridView1.DataSource = dataView;
            GridView1.DataBind();
            if (dt.Rows.Count > 0)
            {
            }
        }
        private DataTable GetData()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("FileName", Type.GetType("System.String"));
            dt.Columns.Add("DateAndTime", Type.GetType("System.DateTime"));
            return dt;
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // The row's data key is joined to SystemPhysicalPath as a file name. That file is
            // deleted and the list is rebuilt.
            string dt = GridView1.DataKeys[e.RowIndex].Value.ToString();
            string fullname = swq.SystemPhysicalPath + dt;
            System.IO.File.Delete(fullname);
            BindV();
        }

        protected void btnUpQYM_Click(object sender, EventArgs e)
        {
            // A name containing ';' is refused, and an empty file name does nothing.
            if (fudQYM.FileName.Contains(";"))
            {
                Message.Show("非法路径。");
            }
            else if (fudQYM.FileName.Length > 0)
            {
                // Only jpg, png and gif pass. The image is always saved as images/wx_gzh plus the
                // lowered extension; e.g. "Code.PNG" becomes images/wx_gzh.png and replaces an
                // earlier upload of that type.
                if ("|.jpg|.png|.gif|".Contains(System.IO.Path.GetExtension(fudQYM.FileName.ToLower())))
                {
                    fudQYM.SaveAs(swq.SystemPhysicalPath + "images/wx_gzh" + System.IO.Path.GetExtension(fudQYM.FileName.ToLower()));
                    this.imgAWM.ImageUrl = swq.Path.autoPath(swq.SystemVirtualPath, "images/wx_gzh" + System.IO.Path.GetExtension(fudQYM.FileName.ToLower()));
                    // Setting ViewState is what makes the next Save write the new path; nothing
                    // reaches web.config until btnReset_Click runs.
                    ViewState["wx_2code"] = "images/wx_gzh" + System.IO.Path.GetExtension(fudQYM.FileName.ToLower());
                    imgAWM.Visible = true;
                }
                else
                {
                    Message.Show("您上传的文件不是标准的图片文件，格式必须是jpg、png、gif。", MessageMode.Script);
                }
            }
        }
    }
}
