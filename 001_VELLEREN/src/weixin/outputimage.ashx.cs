/*
 * Sends the image that Media.OutputImage returns for the mediaid query value back to the client as
 * JPEG bytes.
 */
using System.Web;
using static VELLEREN.weixinAPI;
using System.Drawing;
using System.Drawing.Imaging;

namespace VELLEREN.weixin
{
    public class outputimage : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            Image image=Media.OutputImage(context.Request.QueryString["mediaid"]);
            context.Response.Clear();
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            // The image is re-encoded as JPEG into memory, so the response gets a complete byte
            // array whatever the source format was.
            image.Save(ms, ImageFormat.Jpeg);
            context.Response.ClearContent();
            context.Response.ContentType = "image/jpeg";
            context.Response.BinaryWrite(ms.ToArray());
        }

        /// <summary>
        /// Returning false makes ASP.NET use a new handler instance for each request.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
