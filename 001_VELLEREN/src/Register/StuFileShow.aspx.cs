/*
 * Streams one stored student file to the browser after permission checks. Page_Load checks the
 * module's permission group, then the per-file permission from the file's uploader and school,
 * then loads the file record by the id query value. It logs the access and writes the file either
 * inline or as a download, depending on the browser and the extension.
 */
using System;
using System.Data;
using VELLEREN.Register;
using System.IO;
using VELLEREN;
using seltevio = VELLEREN.swq;


namespace VELLEREN.Register
{
    public partial class StuFileShow : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            switch (this.ModuleType)
            {
                case VELLEREN.ModuleType.Register: CallPurviewGroup(PurviewGroup.咨询报名权限); Title = "学员档案查看-客服"; break;
                case VELLEREN.ModuleType.Affairs: CallPurviewGroup(PurviewGroup.教务管理权限); Title = "学员档案查看-教务"; break;
            }
            // Both the per-file permission lookup and the record load parse the same id query
            // value, so a missing or non-numeric id throws before any file is written.
            db.PurviewKeyClass pc = db.PurviewKey.GetPurviewKeyData(int.Parse(Request.QueryString["id"]), KeyName.StuFileID);
            CallPurview(pc.UserID, pc.SchoolID, null);
            DataTable dt = db.StuFile.GetStuFile(int.Parse(Request.QueryString["id"]));
            // FilePath 为站点内的虚拟路径（/UploadFiles/App_Data/…），写出前映射为物理路径
            string fileName = Server.MapPath(dt.Rows[0]["FilePath"].ToString());
            string fileTitle = dt.Rows[0]["FileName"].ToString();
            string ext = dt.Rows[0]["Extension"].ToString();

            seltevio.Web.InsertSysLog(string.Format("{1}(id:{0})查看或下载了文件：{2}{3}, 文件编号：{4}。", UserInfo.UserID, UserInfo.TrueName, fileTitle, ext, Request.QueryString["id"]), UserEvent.Search);

            string fileStr = System.IO.Path.GetFileName(fileName);

            if (seltevio.Web.CurrentBrowser() == BrowserType.IE)
            {
                // Only IE gets inline display, and only for these extensions in all-lower or
                // all-upper case; ".Jpg", for example, falls to the download branch.
                if (".jpg|.gif|.png|.txt|.JPG|.GIF|.PNG|.TXT".Contains(Path.GetExtension(fileStr)))
                {
                    Response.WriteFile(fileName);
                }
                else
                {
                    Response.Clear();
                    Response.ContentType = "application/octet-stream";
                    Response.HeaderEncoding = System.Text.Encoding.UTF8;
                    Response.AddHeader("Content-Disposition", "attachment; filename=" + fileStr);
                    // Flush sends the headers before the body, and End stops page processing so no
                    // page markup is appended after the file bytes.
                    Response.Flush();
                    Response.WriteFile(fileName);
                    Response.End();
                }
            }
            else
            {
                Response.Clear();
                Response.ContentType = "application/octet-stream";
                Response.HeaderEncoding = System.Text.Encoding.UTF8;
                Response.AddHeader("Content-Disposition", "attachment; filename=" + fileStr);
                Response.Flush();
                Response.WriteFile(fileName);
                Response.End();
            }
        }
    }
}
