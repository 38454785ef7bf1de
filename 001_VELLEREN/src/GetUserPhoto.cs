/*
 * Serves a user's photo as an image response and keeps one photo byte array in the application
 * cache. Page_Load lets a request through in one of two ways: the sin query value matches the MD5
 * of swq.myappid, or there is no sin and UserInfo.Login is true. Any other request gets an empty
 * response. Write then loads the Photo column for the UserID query value and streams it, or
 * streams the theme's pic.gif when there is no photo data. The cache helpers share one key built
 * from swq.Partition, so each partition holds a single photo.
 */
using System;
using System.Data.OleDb;

namespace VELLEREN
{
    /// <summary>
    /// GetUserPhoto照片读取类
    /// </summary>
    public class GetUserPhoto : staticUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        // 在此处放置用户代码以初始化页面
        protected void Page_Load(object sender, System.EventArgs e)
        {

            // A present but wrong sin value stops the request even for a logged-in user, because
            // login is checked only when sin is absent or empty.
            if (!string.IsNullOrEmpty(Request.QueryString["sin"]))//外访是sin参数携带值global_appid的md5散列
            {
                if (swq.Tools.Md5(swq.myappid) != Request.QueryString["sin"])// 验证参数校验
                    return;
            }
            else
            {
                if (!UserInfo.Login)
                    return;
            }
            Write();
        }

        //存储照片
        public void SetPhoto(byte[] b)
        {
            // Insert replaces any photo already cached under this key, and the sliding timeout of
            // swq.CacheTimeOut minutes restarts on every access.
            System.Web.HttpRuntime.Cache.Insert("caUserPhoto" + swq.Partition, b, null, System.Web.Caching.Cache.NoAbsoluteExpiration, new System.TimeSpan(0, swq.CacheTimeOut, 0));
        }
        //获得照片
        public byte[] GetPhoto()
        {
            if (Cache["caUserPhoto" + swq.Partition] != null)
            {
                return (byte[])Cache["caUserPhoto" + swq.Partition];
            }
            // Null means the entry was never set, has expired or was removed by ClearPhoto.
            return null;
        }
        //清除照片
        public void ClearPhoto()
        {
            Cache.Remove("caUserPhoto" + swq.Partition);
        }
        public void Write()
        {
            using (OleDbConnection con = new OleDbConnection(db.ConnectionString))
            {
                OleDbCommand cmd = new OleDbCommand("Select Photo from Users where UserID = @UserID", con);
                // int.Parse throws when UserID is missing or not an integer, so the request fails
                // instead of serving an image.
                cmd.Parameters.Add(new OleDbParameter("@UserID", int.Parse(Request.QueryString["UserID"])));

                con.Open();
                
                OleDbDataReader rdr = cmd.ExecuteReader();
                // No matching row leaves the response body empty.
                if (rdr.Read())
                {
                    // A NULL Photo value comes back as DBNull, not byte[], so it takes the
                    // fallback branch.
                    if (rdr[0] is byte[])
                    {
                        Response.ContentType = "image/jpeg";
                        byte[] b = (byte[])rdr[0];
                        Response.OutputStream.Write(b, 0, b.Length);
                    }
                    else
                    {
                        Response.ContentType = "image/gif";
                        // Clear discards anything already buffered, so the GIF is the only body
                        // written.
                        Response.Clear();
                        Response.WriteFile(Server.MapPath(accTheme("pic.gif")));//绝对路径
                    }
                }
                rdr.Close();
            }
        }

        //写入图像
        public void Write(byte[] b)
        {
            Response.ContentType = "image/jpeg";
            Response.OutputStream.Write(b, 0, b.Length);
        }
    }
}
