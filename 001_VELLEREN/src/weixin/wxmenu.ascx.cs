/*
 * Shows only the input rows that a menu item of the chosen type needs. The string overload maps
 * each ddlType value to one call of the five-flag overload, which sets the key, URL, media id, app
 * id and page path rows in that order. Bind applies the current selection on first load, and the
 * dropdown's change handler applies it again, so the rows follow the selected type.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using static VELLEREN.weixinAPI;

namespace VELLEREN.weixin
{
    public partial class wxmenu : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
                Bind();
        }

        protected void ddlType_SelectedIndexChanged(object sender, EventArgs e)
        {
            string theType = ddlType.SelectedValue;
            ControlVisible(theType);
        }
        public void ControlVisible(string type)
        {
            // Click, the scan types, the picture types and location_select show only the key row;
            // view shows the URL; media_id and view_limited show the media id; miniprogram shows
            // URL, app id and page path. Any other value hides all five rows.
            switch (type)
            {
                case "click":
                    ControlVisible(true, false, false, false, false);
                    break;
                case "view":
                    ControlVisible(false, true, false, false, false);
                    break;
                case "scancode_push":
                    ControlVisible(true, false, false, false, false);
                    break;
                case "scancode_waitmsg":
                    ControlVisible(true, false, false, false, false);
                    break;
                case "pic_sysphoto":
                    ControlVisible(true, false, false, false, false);
                    break;
                case "pic_photo_or_album":
                    ControlVisible(true, false, false, false, false);
                    break;
                case "pic_weixin":
                    ControlVisible(true, false, false, false, false);
                    break;
                case "location_select":
                    ControlVisible(true, false, false, false, false);
                    break;
                case "media_id":
                    ControlVisible(false, false, true, false, false);
                    break;
                case "view_limited":
                    ControlVisible(false, false, true, false, false);
                    break;
                case "miniprogram":
                    ControlVisible(false, true, false, true, true);
                    break;
                default:
                    ControlVisible(false, false, false, false, false);
                    break;
            }
        }
        /// <summary>
        /// Hidden rows are not rendered. Visible is kept in view state between postbacks, which is
        /// why Bind only needs to run on first load.
        /// </summary>
        public void ControlVisible(bool key, bool url, bool mediaid, bool appid, bool pagepath)
        {
            this.trKey.Visible = key;
            this.trUrl.Visible = url;
            this.trMediaID.Visible = mediaid;
            this.trAppID.Visible = appid;
            this.trPagePath.Visible = pagepath;
        }

        /// <summary>
        /// Reads the dropdown's current value, so the rows match whatever item is selected at the
        /// moment of the call.
        /// </summary>
        public void Bind()
        {
            string theType = ddlType.SelectedValue;
            ControlVisible(theType);
        }
    }
}
