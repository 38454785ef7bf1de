/*
 * Makes a four-character code from Chars, stores it in Session under "ValationNo" + swq.Partition
 * + the partition query value, then draws it in dark blue over six random light-gray lines on a
 * white 64×24 bitmap and sends it as an uncached PNG. The one static Random is shared by every
 * request, so each use of it is locked.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web;
using System.Web.SessionState;

namespace VELLEREN
{
    /// <summary>
    /// 验证码图片（UserCol/ValidateCode 的 imgCode）。验证码原文只写入 Session
    /// “ValationNo”+Partition+分块（ValidateCode、PostLogin 用它比较，用过即删）。
    /// </summary>
    public class GetCode : IHttpHandler, IRequiresSessionState
    {
        /// <summary>
        /// Each character is drawn independently and uniformly from this string.
        /// </summary>
        private const string Chars = "23456789abcdefghjkmnpqrstuvwxyz";
        private static readonly Random random = new Random();

        public void ProcessRequest(HttpContext context)
        {
            // With no partition value the key is just "ValationNo" + swq.Partition.
            string partition = context.Request.QueryString["partition"] ?? "";
            char[] code = new char[4];
            lock (random)
            {
                for (int i = 0; i < code.Length; i++) code[i] = Chars[random.Next(Chars.Length)];
            }
            string text = new string(code);
            // A new request overwrites the stored code, so only the latest image's text matches.
            context.Session["ValationNo" + swq.Partition + partition] = text;

            using (Bitmap bmp = new Bitmap(64, 24))
            using (Graphics g = Graphics.FromImage(bmp))
            using (Font font = new Font(FontFamily.GenericSansSerif, 13, FontStyle.Bold))
            using (MemoryStream ms = new MemoryStream())
            {
                g.Clear(Color.White);
                lock (random)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        g.DrawLine(Pens.LightGray, random.Next(64), random.Next(24), random.Next(64), random.Next(24));
                    }
                }
                g.DrawString(text, font, Brushes.DarkBlue, 4, 2);
                bmp.Save(ms, ImageFormat.Png);
                context.Response.ContentType = "image/png";
                // Without NoCache, a reused image could show text that differs from the Session
                // value.
                context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
                ms.WriteTo(context.Response.OutputStream);
            }
        }

        public bool IsReusable
        {
            get { return false; }
        }
    }
}
