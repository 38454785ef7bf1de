/*
 * Sends one file from the ../Log folder to the browser as an attachment download, after the same
 * permission checks as the other cleanup pages.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;

namespace VELLEREN.Admin
{
    public class ShowTxt : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_系统清理);

            string fileFolder = Server.MapPath("../Log/");
            // Path.GetFileName keeps only the last segment of the filename query value, so the
            // file is looked up directly inside the Log folder.
            string fileName = Path.GetFileName(Request.QueryString["filename"]);

            Response.Clear();
            Response.ContentType = "application/octet-stream";
            Response.HeaderEncoding = System.Text.Encoding.Default;
            Response.AddHeader("Content-Disposition", "attachment; filename=" + HttpUtility.UrlEncode(fileName));

            Response.Flush();

            Response.WriteFile(fileFolder + fileName);

            // Ending the response stops the page, so no page markup is appended after the file
            // content.
            Response.End();



        }
    }
}
