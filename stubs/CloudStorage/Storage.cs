// 替身：厂商的云存储服务（001 的 Web 引用 CloudStorage，地址取自设置 CloudStorageUrl），以源码编入 001，只含
// HtmlBox/GetImage 调用的成员。云端在本机不可得，此替身不连任何服务器，把站点的 App_Data/CloudStorage 文件夹
// 当作云端的存储：Login 作为普通的登录替身，帐号不为空即登录成功；GetXML 列出其中一个子文件夹的内容，图片带缩略图。
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;

namespace VELLEREN.CloudStorage
{
    /// <summary>
    /// 云存储服务的客户端（替身）
    /// </summary>
    public class Storage : IDisposable
    {
        private bool login;

        /// <summary>
        /// 服务地址（设置 CloudStorageUrl）；替身只记下，不连接
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 保存登录会话的 Cookie
        /// </summary>
        public CookieContainer CookieContainer { get; set; }

        /// <summary>
        /// 存储的根文件夹：站点的 App_Data/CloudStorage（不在站点中时为程序所在目录下的 CloudStorage）
        /// </summary>
        public static string Root
        {
            get
            {
                string root = System.Web.Hosting.HostingEnvironment.MapPath("~/App_Data/CloudStorage");
                return root ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CloudStorage");
            }
        }

        /// <summary>
        /// 登录并指定版本号，返回 1 成功、0 失败；帐号为空时失败
        /// </summary>
        public int Login(string account, string password, decimal version)
        {
            login = !string.IsNullOrEmpty(account);
            return login ? 1 : 0;
        }

        /// <summary>
        /// 列出文件夹的内容（列 Name、Type、Length、Width、Height、ThumbnailImage、CreationTime；Type 0 文件夹，1 图片，2 其他文件）
        /// </summary>
        /// <param name="path">相对根文件夹的路径，空为根</param>
        public DataTable GetXML(string path)
        {
            if (!login)
            {
                throw new InvalidOperationException("未登录云存储。");
            }
            DataTable dt = new DataTable("File");
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("Type", typeof(int));
            dt.Columns.Add("Length", typeof(int));
            dt.Columns.Add("Width", typeof(int));
            dt.Columns.Add("Height", typeof(int));
            dt.Columns.Add("ThumbnailImage", typeof(byte[]));
            dt.Columns.Add("CreationTime", typeof(DateTime));
            dt.PrimaryKey = new DataColumn[] { dt.Columns["Name"], dt.Columns["Type"] };

            string root = Path.GetFullPath(Root);
            string dir = Path.GetFullPath(Path.Combine(root, (path ?? "").Replace('\\', '/').TrimStart('/')));
            if (!dir.StartsWith(root) || !Directory.Exists(dir))
            {
                return dt;
            }
            foreach (DirectoryInfo d in new DirectoryInfo(dir).GetDirectories())
            {
                dt.Rows.Add(d.Name, 0, 0, 0, 0, DBNull.Value, d.CreationTime);
            }
            foreach (FileInfo f in new DirectoryInfo(dir).GetFiles())
            {
                DataRow dr = dt.NewRow();
                dr["Name"] = f.Name;
                dr["Type"] = 2;
                dr["Length"] = (int)f.Length;
                dr["Width"] = 0;
                dr["Height"] = 0;
                dr["CreationTime"] = f.CreationTime;
                try
                {
                    using (Image img = Image.FromFile(f.FullName))
                    {
                        dr["Type"] = 1;
                        dr["Width"] = img.Width;
                        dr["Height"] = img.Height;
                        dr["ThumbnailImage"] = Thumbnail(img, 100);
                    }
                }
                catch (Exception)
                {
                    // 不是图片
                }
                dt.Rows.Add(dr);
            }
            return dt;
        }

        /// <summary>
        /// 长边不超过 size 的 JPEG 缩略图
        /// </summary>
        private static byte[] Thumbnail(Image img, int size)
        {
            double scale = Math.Min(1.0, (double)size / Math.Max(img.Width, img.Height));
            int w = Math.Max(1, (int)(img.Width * scale));
            int h = Math.Max(1, (int)(img.Height * scale));
            using (Bitmap bmp = new Bitmap(w, h))
            using (Graphics g = Graphics.FromImage(bmp))
            using (MemoryStream ms = new MemoryStream())
            {
                g.DrawImage(img, 0, 0, w, h);
                bmp.Save(ms, ImageFormat.Jpeg);
                return ms.ToArray();
            }
        }

        public void Dispose()
        {
        }
    }
}
