/*
 * Builds an HTML fragment for one user: an optional avatar, the encoded name, then badges for each
 * bound sign-in method, and finally an encoded remark. Each value is HTML-encoded before it goes
 * into the markup.
 */
using System;
using System.Text;
using System.Web;

namespace VELLEREN.User
{
    public partial class Purview
    {
        /// <summary>
        /// 用户姓名及其头像，后附已登记的签到卡、手机、指纹与微信绑定
        /// </summary>
        public string ShowUser(object TrueName, object UserFace, object SignInID, object Phone, object FingerState, object FingerCode, string Remark, object wxState, object mtwxState)
        {
            StringBuilder sb = new StringBuilder();
            // Convert.ToString turns null or DBNull into an empty string, so a missing avatar adds
            // no image.
            string face = Convert.ToString(UserFace);
            if (face != "")
            {
                sb.AppendFormat("<img src=\"../{0}{1}\" width=\"20\" /> ", swq.UserFacePath, HttpUtility.HtmlAttributeEncode(face));
            }
            sb.Append(HttpUtility.HtmlEncode(Convert.ToString(TrueName)));
            // The card and phone badges appear only when the value is non-empty, and show that
            // value as the tooltip.
            if (Convert.ToString(SignInID) != "") sb.AppendFormat(" <span class=\"label label-info\" title=\"{0}\">卡</span>", HttpUtility.HtmlAttributeEncode(Convert.ToString(SignInID)));
            if (Convert.ToString(Phone) != "") sb.AppendFormat(" <span class=\"label label-info\" title=\"{0}\">手机</span>", HttpUtility.HtmlAttributeEncode(Convert.ToString(Phone)));
            // The fingerprint badge needs both state 1 and a non-empty code. The WeChat badge
            // shows if either WeChat state is 1.
            if (swq.Data.GetInt32(FingerState, 0) == 1 && Convert.ToString(FingerCode) != "") sb.Append(" <span class=\"label label-info\">指纹</span>");
            if (swq.Data.GetInt32(wxState, 0) == 1 || swq.Data.GetInt32(mtwxState, 0) == 1) sb.Append(" <span class=\"label label-success\">微信</span>");
            if (!string.IsNullOrEmpty(Remark)) sb.Append(" " + HttpUtility.HtmlEncode(Remark));
            return sb.ToString();
        }
    }
}
