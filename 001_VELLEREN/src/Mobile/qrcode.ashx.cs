/*
 * Builds a QR code through swq.Tools.CreateQR_CODE from the width, height and content query
 * values, with a logo object passed along.
 */
using System.Web;
namespace VELLEREN.Mobile
{
    public class qrcode : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            object logo = null;

            // The logo defaults to the login logo path and is replaced only by a photo that is not
            // null.
            logo = swq.SystemPhysicalPath + swq.LoginLogo;

            string stuid = context.Request.QueryString["studentid"];
            if (!string.IsNullOrEmpty(stuid))
            {
                object o = db.Student.GetPhoto(int.Parse(stuid));
                if (o != null)
                {
                    logo = o;
                }
            }

            // This runs after the studentid check, so when both IDs yield a photo the user's photo
            // wins.
            string userid = context.Request.QueryString["userid"];
            if (!string.IsNullOrEmpty(userid))
            {
                object o = db.Users.GetPhoto(int.Parse(userid));
                if (o != null)
                {
                    logo = o;
                }
            }

            // width and height must be present and numeric, because int.Parse throws on null or
            // non-numeric text.
            swq.Tools.CreateQR_CODE(int.Parse(context.Request.QueryString["width"]), int.Parse(context.Request.QueryString["height"]), context.Request.QueryString["content"], logo, ZXing.BarcodeFormat.QR_CODE);
        }

        public bool IsReusable
        {
            get
            {
                // Returning false makes ASP.NET create a new handler instance for each request.
                return false;
            }
        }
    }
}
