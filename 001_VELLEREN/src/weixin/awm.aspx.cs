/*
 * Builds a link to the mobile consult page that carries the chosen school, course, media and user
 * ids, and shows that link as text and as a QR code image. Page_Load fills the four lists from the
 * cache on the first load and checks permissions by module type. btnPost_Click runs on a postback:
 * it reads the current selections, composes the URL, and points the image at qrcode.ashx at the
 * size picked in ddlCC.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace VELLEREN.weixin
{
    public partial class awm : autoUserInfo
    {
        /// <summary>
        /// Enabled is set on every request and is turned off in Register mode, on the first load
        /// and on postbacks.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            ddlUser.Enabled = this.ModuleType != ModuleType.Register;
            swq.JScript.regWin();
            if (!IsPostBack)
            {
                // Lists are bound only on the first load, so a postback does not rebind them and
                // reset the user's selections before btnPost_Click reads them.
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool() ," ");
                ddlCourse.DataSource = swq.Cache.Fill(swq.Cache.GetPotCourse(), " ");
                ddlMedia.DataSource = swq.Cache.Fill(swq.Cache.GetMedia() , " ");
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), " ");
                DataBind();

                // Register requires the enrolment-consult group; Affairs and every other value
                // fall into the default branch, which requires the media-management group and
                // purview.
                switch (this.ModuleType)
                {
                    case ModuleType.Register:
                        {
                            Title = "我的招生二维码-客服";
                            CallPurviewGroup(PurviewGroup.咨询报名权限);

                            ddlUser.Enabled = false;
                        }
                        break;
                    case ModuleType.Affairs:
                    default:
                        {
                            CallPurviewGroup(PurviewGroup.媒体管理权限); CallPurview(Purviews.媒体_媒体管理员_微信扫生二维码);
                        }
                        break;

                }
            }


        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
            string url = string.Format("{0}{1}mobile/consult.aspx", swq.URLAuthority, swq.SystemVirtualPath);
            UrlParameters ps = new UrlParameters();
            // A key is added only when its list has a selected item, so an empty list leaves that
            // parameter out of the query.
            if (ddlSchool.SelectedItem != null) ps.Add("schoolid", ddlSchool.SelectedValue);
            if (ddlCourse.SelectedItem != null) ps.Add("courseid", ddlCourse.SelectedValue);
            if (ddlMedia.SelectedItem != null) ps.Add("mediaid", ddlMedia.SelectedValue);
            if (ddlUser.SelectedItem != null) ps.Add("userid", ddlUser.SelectedValue);
            url += ps.Query();
            tbxUrl.Text = url;

            // The URL is encoded because it has its own query string, whose '&' would otherwise
            // split into the handler's parameters. The ticks value makes each click's image URL
            // different, and one ddlCC value sets both sides, so the code is square.
            imgTwoCode.ImageUrl = "../mobile/qrcode.ashx?width=" + ddlCC.SelectedValue + "&height=" + ddlCC.SelectedValue + "&content=" + Server.UrlEncode(url) + "&s=" + cDateTime.Now.Ticks;
            // int.Parse throws unless the ddlCC value is an integer; the shown size equals the
            // requested pixel size.
            imgTwoCode.Width = new Unit(int.Parse(ddlCC.SelectedValue), UnitType.Pixel);
            imgTwoCode.Height = new Unit(int.Parse(ddlCC.SelectedValue), UnitType.Pixel);
        }
    }
}
