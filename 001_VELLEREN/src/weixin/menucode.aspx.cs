/*
 * Lets an administrator view, regenerate and publish the account's custom menu as JSON text. The
 * first load fetches the current menu into tbxCode and keeps a copy in ViewState. The auto button
 * replaces the text with a built-in three-menu template whose placeholders become site URLs. Only
 * the post button sends the text to weixinAPI.Menus.CreateMenu, and it reports the returned
 * errcode and errmsg.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using VELLEREN.api;

namespace VELLEREN.weixin
{
    public partial class menucode : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.媒体管理权限);

            CallPurview(Purviews.媒体_媒体管理员_微信基础设置);

            string postEventArgument = Request.Params.Get(postEventArgumentID);

            if (!string.IsNullOrEmpty(postEventArgument))
            {
                switch (postEventArgument)
                {
                    case "sxmt":
                        break;
                }
            }
            // The current menu is fetched only on the first load, so a postback keeps whatever the
            // user has typed into the textbox.
            if (!IsPostBack)
            {
                Bind();
            }
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
            // The trimmed textbox content is sent as is. errcode 0 counts as success, and any
            // other code is shown with errmsg in a script message.
            weixinAPI.ResponseInfo ri = weixinAPI.Menus.CreateMenu(tbxCode.Text.Trim());
            if (ri.errcode == 0)
            {
                Message.Show("保存成功。", MessageMode.Script);
            }
            else
            {
                Message.Show(string.Format("保存错误。错误码{0}，原因：{1}。", ri.errcode, ri.errmsg), MessageMode.Script);
            }
        }

        void Bind()
        {
            weixinAPI.Menus.ResponseMenu rm = weixinAPI.Menus.GetMenu();
            if (rm.errcode == 0)
            {
                // The textbox is filled and the ViewState copy stored only on errcode 0. On
                // failure both keep their current content.
                tbxCode.Text = JsonTools.GetJson(rm.menu);
                ViewState["menucode"] = tbxCode.Text;
            }
            else
            {
            }
        }

        protected void btnAutoMenu_Click(object sender, EventArgs e)
        {
            // Logs the menu text that Bind stored on the first load, not the text now in the
            // textbox, before the template overwrites it.
            swq.Web.SetLog("菜单代码保存：" + ViewState["menucode"]);
            string wechatGzhCode = @"
{
    ""button"": [
      {
        ""name"": ""微官网"",
        ""key"": null,
        ""type"": ""view"",
        ""url"": ""{wwz}"",
        ""sub_button"": [ ]
      },

      {
        ""name"": ""优惠&报名"",
        ""key"": null,
        ""type"": null,
        ""url"": null,
        ""sub_button"": [
          {
            ""name"": ""最新优惠"",
            ""key"": null,
            ""type"": ""view"",
            ""url"": ""{yhq}"",
            ""sub_button"": [ ]
          },
          {
            ""name"": ""最新公告"",
            ""key"": null,
            ""type"": ""view"",
            ""url"": ""{gg}"",
            ""sub_button"": [ ]
          },
          {
            ""name"": ""学员报名"",
            ""key"": null,
            ""type"": ""view"",
            ""url"": ""{xybm}"",
            ""sub_button"": [ ]
          },
          {
            ""name"": ""学员咨询"",
            ""key"": null,
            ""type"": ""view"",
            ""url"": ""{xyzx}"",
            ""sub_button"": [ ]
          }
        ]
      },
      {
        ""name"": ""我的"",
        ""key"": null,
        ""type"": null,
        ""url"": null,
        ""sub_button"": [
          {
            ""name"": ""登录/绑定"",
            ""key"": null,
            ""type"": ""view"",
            ""url"": ""{wydl}"",
            ""sub_button"": [ ]
          },
          {
            ""name"": ""我要签到"",
            ""key"": null,
            ""type"": ""view"",
            ""url"": ""{wyqd}"",
            ""sub_button"": [ ]
          },
          {
            ""name"": ""优惠券"",
            ""key"": null,
            ""type"": ""view"",
            ""url"": ""{wdyhq}"",
            ""sub_button"": [ ]
          }
        ]
      }
    ]
}
";

            wechatGzhCode = wechatGzhCode.Replace("{wwz}", (string.IsNullOrEmpty(swq.SiteUrl))
                ? swq.URLAuthority + swq.SystemVirtualPath + "mobile/error.aspx?text=" + Server.UrlEncode("管理员尚未设置微官网。")
                : (swq.SiteUrl.Trim().ToLower().StartsWith("http://") || swq.SiteUrl.Trim().ToLower().StartsWith("https://")) ? swq.SiteUrl.ToLower().Trim() : ("http://" + swq.SiteUrl.ToLower().Trim()));
            // Each remaining placeholder becomes URLAuthority plus SystemVirtualPath plus a fixed
            // relative page.
            wechatGzhCode = wechatGzhCode.Replace("{yhq}", swq.URLAuthority + swq.SystemVirtualPath + "mobile/student/couponlist.aspx");
            wechatGzhCode = wechatGzhCode.Replace("{gg}", swq.URLAuthority + swq.SystemVirtualPath + "mobile/ann.aspx");
            wechatGzhCode = wechatGzhCode.Replace("{wydl}", swq.URLAuthority + swq.SystemVirtualPath + "weixin/oauth_login.ashx");
            wechatGzhCode = wechatGzhCode.Replace("{wyqd}", swq.URLAuthority + swq.SystemVirtualPath + "weixin/signIn.aspx");
            wechatGzhCode = wechatGzhCode.Replace("{wdyhq}", swq.URLAuthority + swq.SystemVirtualPath + "mobile/student/stucoupon.aspx");
            wechatGzhCode = wechatGzhCode.Replace("{xybm}", swq.URLAuthority + swq.SystemVirtualPath + "mobile/reg.aspx");
            wechatGzhCode = wechatGzhCode.Replace("{xyzx}", swq.URLAuthority + swq.SystemVirtualPath + "mobile/consult.aspx");

            // Only the textbox changes here. The menu is not published until btnPost_Click sends
            // it.
            tbxCode.Text = wechatGzhCode;
        }
    }
}
