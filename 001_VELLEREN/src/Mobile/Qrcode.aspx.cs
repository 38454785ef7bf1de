/*
 * Shows two QR code images on a mobile page, both drawn by the qrcode.ashx handler at 300 by 300
 * pixels. The first encodes swq.URLAuthority; the second encodes a fixed download address and also
 * opens that address in a new window when tapped.
 */
using System;
using System.Web;
using System.Web.UI;

namespace VELLEREN.Mobile
{
    public partial class Qrcode : m.staticUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // In the Advanced version with RewriteStudentForm set, toRewritePage runs before any
            // script is registered; every other version skips it.
            switch (swq.VersionType)
            {
                case VersionType.Advanced:
                    if (swq.RewriteStudentForm)
                    {
                        toRewritePage();
                    }
                    break;
                default:
                    break;
            }

            swq.JScript.swCalendar();
            swq.JScript.VerifyPlugins();
            swq.JScript.RegisteredAvicap();
            swq.JScript.RegisteredFinger();
            swq.JScript.wpCalendar();
            // The image URLs and attributes are set only on the first request; on postbacks the
            // Image controls keep them through view state.
            if (!this.IsPostBack)
            {
                imgQrcode1.ImageUrl = "qrcode.ashx?width=300&height=300&content=" + VELLEREN.swq.URLAuthority;
                imgQrcode2.ImageUrl = "qrcode.ashx?width=300&height=300&content=http://downloads.example:3366/mobile/3.0/android/app-Aligned.apk";
                imgQrcode2.Attributes.Add("onclick","window.open('http://downloads.example:3366/mobile/3.0/android/app-Aligned.apk');");
                imgQrcode2.Attributes.Add("style", "cursor:pointer");
            }
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
        }
    }
}
