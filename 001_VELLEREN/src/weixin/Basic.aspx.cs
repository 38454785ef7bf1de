/*
 * WeChat settings page. On first load it shows callback URLs built from the site's authority and
 * virtual path, and the five current WeChat settings read from swq. btnReset writes the edited
 * settings into web.config appSettings, unloads the app domain so the application starts again,
 * and reloads the page. The page also manages verification text files whose names start with
 * "MP_verify" in the site's physical root: it uploads, lists them newest first, and deletes them.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System.IO;
using ZXing;
using System.Drawing.Imaging;
using System.Xml.Xsl;

namespace VELLEREN.WeiXin
{
    public partial class Basic : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_微信管理);

            if (!IsPostBack)
            {
                // These URLs are built by plain string joining from the site authority and the
                // virtual path, then shown for copying.
                tbxWX_ServerUrl.Text = swq.URLAuthority + swq.SystemVirtualPath + "weixin/valid.aspx";
                tbxWX_PayUrl.Text = swq.URLAuthority + swq.SystemVirtualPath + "weixin/";
                tbxWX_AutoLoginUrl.Text = swq.URLAuthority + swq.SystemVirtualPath + "weixin/autoLogin.aspx";
                tbxWX_WebLoginUrl.Text = swq.Host;
                Bind();
                BindV();
            }
        }

        private void Bind()
        {
            tbxWX_AppID.Text = swq.wx_appid;
            tbxWX_AppSecret.Text = swq.wx_secret;
            tbxWX_APIKey.Text = swq.wx_apikey;
            tbxWX_MCH_ID.Text = swq.wx_mch_id;
            tbxWX_Token.Text = swq.wx_token;
        }

        private void Save()
        {
            // accLayer("web.config") is mapped to a physical path, and each setting is written
            // with an empty third argument.
            WebConfig cfg = new WebConfig(Server.MapPath(accLayer("web.config")));
            cfg.SetAppSettingsNode("wx_appid", tbxWX_AppID.Text.Trim(), "");
            cfg.SetAppSettingsNode("wx_secret", tbxWX_AppSecret.Text.Trim(), "");
            cfg.SetAppSettingsNode("wx_apikey", tbxWX_APIKey.Text.Trim(), "");
            cfg.SetAppSettingsNode("wx_mch_id", tbxWX_MCH_ID.Text.Trim(), "");
            cfg.SetAppSettingsNode("wx_token", tbxWX_Token.Text.Trim(), "");
            cfg.Save();
        }

        protected void btnReset_Click(object sender, EventArgs e)
        {
            Save();
            // Unloading the app domain makes the application start again on the next request, so
            // the values just written to web.config are read afresh. The redirect then loads the
            // page in that new state.
            System.Web.HttpRuntime.UnloadAppDomain();
            Response.Redirect("Basic.aspx");
        }

        protected void btnUpV_Click(object sender, EventArgs e)
        {
            // A file name containing a semicolon is rejected before anything else is checked.
            if (fudV.FileName.Contains(";"))
            {
                Message.Show("非法路径。");
                return;
            }

            // The content type comes from the client's upload and must equal "text/plain" exactly.
            string ContentType = fudV.PostedFile.ContentType;
            if (!ContentType.Equals("text/plain"))
            {
                Message.Show("您上传的文件不正确，格式必须是txt。");
                return;
            }

            // The lowercased extension is looked up in the pipe-delimited list, and the file is
            // saved in the site root under its uploaded name.
            if (fudV.FileName.Length > 0 && "|.txt|".Contains(Path.GetExtension(fudV.FileName.ToLower())))
            {
                fudV.SaveAs(swq.SystemPhysicalPath + fudV.FileName);
                BindV();
            }
            else
            {
                Message.Show("上传路径或格式不正确。", MessageMode.Script);
            }
        }

        private string GetExtension()
        {
            // This fixed extension is the filter for the file listing in BindV.
            return ".txt";
        }

        private void BindV()
        {            
            DataTable dt = GetData();
            DirectoryInfo di = new DirectoryInfo(swq.SystemPhysicalPath);
            foreach (System.IO.FileSystemInfo fsi in di.GetFiles("*" + GetExtension()))
            {
                // Only names starting with "MP_verify" are listed, so other .txt files in the root
                // are not shown.
                if (fsi.Name.StartsWith("MP_verify"))                
                {
                    DataRow dr = dt.NewRow();
                    dr[0] = fsi.Name;
                    dr[1] = fsi.CreationTime;
                    dt.Rows.Add(dr);
                }
            }
            DataView dv = dt.DefaultView;
            // Sorting on the creation time column puts the newest file first.
            dv.Sort = "DateAndTime desc";
            GridView1.DataSource = dv;
            GridView1.DataBind();
        }

        private DataTable GetData()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("FileName", Type.GetType("System.String"));
            dt.Columns.Add("DateAndTime", Type.GetType("System.DateTime"));
            return dt;
        }

        protected void GridView1_RowDeleting(object sender, System.Web.UI.WebControls.GridViewDeleteEventArgs e)
        {
            // The row's data key is joined to the site root path to form the file to delete. The
            // list is then rebuilt from the directory.
            string keyValue = GridView1.DataKeys[e.RowIndex].Value.ToString();
            string filePath = swq.SystemPhysicalPath + keyValue;
            System.IO.File.Delete(filePath);
            BindV();
        }
    }
}
