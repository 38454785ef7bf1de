/*
 * Admin page for WeChat settings. It shows the stored app ID, secret, API key, merchant ID and
 * token, plus callback URLs built from the site address. Saving writes the five settings into the
 * appSettings of web.config and unloads the application domain so that the new values are picked
 * up. It also uploads, lists and deletes the MP_verify text files kept in the system's physical
 * root folder.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace VELLEREN.Mobile.WeiXin
{
    /// <summary>
    /// 微信基础配置
    /// </summary>
    public class Basic : m.autoUserInfo
    {
        // 控件声明
        protected HtmlLink mobileCss;
        protected HtmlForm Form1;
        protected VELLEREN.Mobile.User_Col.col_Header col_Header1;
        protected TextBox tbxWX_AppID;
        protected TextBox tbxWX_AppSecret;
        protected TextBox tbxWX_AutoLoginUrl;
        protected TextBox tbxWX_WebLoginUrl;
        protected TextBox tbxWX_ServerUrl;
        protected TextBox tbxWX_Token;
        protected TextBox tbxWX_MCH_ID;
        protected TextBox tbxWX_APIKey;
        protected TextBox tbxWX_PayUrl;
        protected FileUpload fudV;
        protected Button btnUpV;
        protected GridView GridView1;
        protected Button btnReset;

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_微信管理);

            if (!IsPostBack)
            {
                // These URLs are built from the site's authority and virtual path for display
                // only; Save does not write them.
                tbxWX_ServerUrl.Text = swq.URLAuthority + swq.SystemVirtualPath + "weixin/valid.aspx";
                tbxWX_PayUrl.Text = swq.URLAuthority + swq.SystemVirtualPath + "weixin/";
                tbxWX_AutoLoginUrl.Text = swq.URLAuthority + swq.SystemVirtualPath + "weixin/autoLogin.aspx";
                tbxWX_WebLoginUrl.Text = swq.Host;

                // 绑定数据
                Bind();

                // 绑定验证文件
                BindV();
            }
        }

        #region  基础配置
        // 绑定基础配置
        private void Bind()
        {
            // Reads the values the running application loaded through swq.
            tbxWX_AppID.Text = swq.wx_appid;
            tbxWX_AppSecret.Text = swq.wx_secret;
            tbxWX_APIKey.Text = swq.wx_apikey;
            tbxWX_MCH_ID.Text = swq.wx_mch_id;
            tbxWX_Token.Text = swq.wx_token;           
        }

        // 保存基础配置
        private void Save()
        {
            // Only the five trimmed credential fields are written to web.config, found through
            // accLayer and Server.MapPath.
            WebConfig wc = new WebConfig(Server.MapPath(accLayer("web.config")));
            wc.SetAppSettingsNode("wx_appid", tbxWX_AppID.Text.Trim(), "");
            wc.SetAppSettingsNode("wx_secret", tbxWX_AppSecret.Text.Trim(), "");
            wc.SetAppSettingsNode("wx_apikey", tbxWX_APIKey.Text.Trim(), "");
            wc.SetAppSettingsNode("wx_mch_id", tbxWX_MCH_ID.Text.Trim(), "");
            wc.SetAppSettingsNode("wx_token", tbxWX_Token.Text.Trim(), "");

            wc.Save();
        }

        protected void btnReset_Click(object sender, EventArgs e)
        {
            Save();
            // The application domain is unloaded so that the changed settings take effect. The
            // redirect then reloads this page.
            System.Web.HttpRuntime.UnloadAppDomain();
            Response.Redirect("Basic.aspx");
        }
        #endregion

        #region  验证文件
        // 上传验证文件
        protected void btnUpV_Click(object sender, EventArgs e)
        {
            // A file name containing ";" is refused.
            if (fudV.FileName.Contains(";"))
            {
                Message.Show("非法路径。");
            }
            else
            {
                string type = fudV.PostedFile.ContentType;
                if (!type.Equals("text/plain"))
                {
                    Message.Show("您上传的文件不正确，格式必须是txt。");
                    return;
                }
                else if (fudV.FileName.Length > 0 && "|.txt|".Contains(System.IO.Path.GetExtension(fudV.FileName.ToLower())))
                {
                    // Path.GetFileName keeps only the name part, so the file is written directly
                    // into the system's physical root.
                    fudV.SaveAs(swq.SystemPhysicalPath + System.IO.Path.GetFileName(fudV.FileName));
                    BindV();
                }
                else
                {
                    Message.Show("上传路径或格式不正确。", MessageMode.Script);
                }
            }
        }

        // 后缀
        private string GetExtension()
        {
            return ".txt";
        }

        #region GetData 创建一个包含数据的表
        private System.Data.DataTable GetData()
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            dt.Columns.Add("FileName",System.Type.GetType("System.String"));
            dt.Columns.Add("DateAndTime",System.Type.GetType("System.DateTime"));
            return dt;
        }
        #endregion

        #region BindV() 绑定
        private void BindV()
        {
            System.Data.DataTable dt = GetData();
            System.IO.DirectoryInfo dif = new System.IO.DirectoryInfo(swq.SystemPhysicalPath);
            // Only .txt files whose names start with "MP_verify" are listed, newest creation time
            // first.
            System.IO.FileSystemInfo[] fsi = dif.GetFiles("*" + GetExtension());
            foreach (System.IO.FileSystemInfo i in fsi)
            {
                if (i.Name.StartsWith("MP_verify"))
                {
                    System.Data.DataRow dr = dt.NewRow();
                    dr[0] = i.Name;
                    dr[1] = i.CreationTime;
                    dt.Rows.Add(dr);
                }
            }

            System.Data.DataView dv = dt.DefaultView;
            dv.Sort = "DateAndTime" + " " + "desc";
            GridView1.DataSource = dv;
            GridView1.DataBind();
        }
        #endregion
        #endregion

        #region  行删除事件
        protected void GridView1_RowDeleting(object sender, System.Web.UI.WebControls.GridViewDeleteEventArgs e)
        {
            // The row's data key is used as the file name. Path.GetFileName strips any directory
            // part before the delete, then the list is rebuilt.
            string id = GridView1.DataKeys[e.RowIndex].Value.ToString();
            string path = swq.SystemPhysicalPath + System.IO.Path.GetFileName(id);

            System.IO.File.Delete(path);

            BindV();
        }
        #endregion
    }
}
