/*
 * Code-behind for a page that builds a QR code image URL. Page_Load fills ddlSelect with preset
 * mobile and WeChat page URLs on the first request only. Choosing a preset copies its URL into
 * tbxBody, and btnPost_Click turns that text into a qrcode.ashx URL sized from ddlCC.
 */
namespace VELLEREN.weixin
{
    using System;
    using System.Drawing;
    using System.Web;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;

	public class awm2 : autoUserInfo
	{
		protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.TextBox tbxBody;
        protected System.Web.UI.WebControls.DropDownList ddlSelect;
        protected System.Web.UI.WebControls.DropDownList ddlCC;
        protected System.Web.UI.WebControls.Button btnPost;
        protected System.Web.UI.WebControls.Image imgTwoCode;
        protected System.Web.UI.WebControls.TextBox tbxUrl;
		
				
		protected void Page_Load(object sender, System.EventArgs e)
		{
			swq.JScript.regWin();
			if (!IsPostBack)
			{
				// The first item is a blank entry, so choosing it puts a single space in tbxBody.
				ddlSelect.Items.Add(new ListItem(" ", " "));
				// This URL holds a literal text in place of the class ID, which has to be edited
				// in tbxBody before the code is generated.
				ddlSelect.Items.Add(new ListItem("扫码学员购班页(具体班级，需要改班号)", swq.URLAuthority + "/mobile/student/index.aspx?goto=1&pageindex=10&classid=修改班号"));
				ddlSelect.Items.Add(new ListItem("扫码学员购班列表页", swq.URLAuthority + "/mobile/student/index.aspx?goto=1&pageindex=5"));
				ddlSelect.Items.Add(new ListItem("扫码在线报名", swq.URLAuthority + "/mobile/reg.aspx"));
				ddlSelect.Items.Add(new ListItem("扫码咨询登记", swq.URLAuthority + "/mobile/consult.aspx"));
				ddlSelect.Items.Add(new ListItem("扫码登录", swq.URLAuthority + "/weixin/oauth_login.ashx"));
                ddlSelect.Items.Add(new ListItem("扫码绑定(一个微信号可绑定多个学员)", swq.URLAuthority + "/weixin/oauth_login.ashx?action=bind"));
                ddlSelect.Items.Add(new ListItem("扫码微信签到", swq.URLAuthority + "/weixin/signIn.aspx"));
				ddlSelect.Items.Add(new ListItem("扫码领优惠券", swq.URLAuthority + "/mobile/student/couponlist.aspx"));
				ddlSelect.Items.Add(new ListItem("扫码查看我的优惠券", swq.URLAuthority + "/mobile/student/stucoupon.aspx"));

				ddlSelect.Items.Add(new ListItem("扫码学员钱包页", swq.URLAuthority + "/mobile/student/index.aspx?goto=1&pageindex=1"));
				ddlSelect.Items.Add(new ListItem("扫码学员订单页", swq.URLAuthority + "/mobile/student/index.aspx?goto=1&pageindex=2"));
				ddlSelect.Items.Add(new ListItem("扫码学员课表页", swq.URLAuthority + "/mobile/student/index.aspx?goto=1&pageindex=3"));
				ddlSelect.Items.Add(new ListItem("扫码学员班级页", swq.URLAuthority + "/mobile/student/index.aspx?goto=1&pageindex=4"));
				ddlSelect.Items.Add(new ListItem("扫码学员请假页", swq.URLAuthority + "/mobile/student/index.aspx?goto=1&pageindex=6"));
				ddlSelect.Items.Add(new ListItem("扫码学员基本信息页", swq.URLAuthority + "/mobile/student/index.aspx?goto=1&pageindex=11"));
				ddlSelect.Items.Add(new ListItem("扫码学员修改密码、解除绑定页", swq.URLAuthority + "/mobile/student/index.aspx?goto=1&pageindex=12"));
				
				// Runs only when the lists are first filled; on postbacks ViewState keeps the
				// items.
				this.DataBind();
			}
		}


		protected void btnPost_Click(object sender, System.EventArgs e)
		{
			string body = tbxBody.Text.Trim();
			// The text is trimmed first, so whitespace-only input, including the blank preset,
			// clears the image instead of producing a code.
			if (!String.IsNullOrEmpty(body))
			{
				// Width and height both come from ddlCC, so the image is always square, and the
				// content is URL-encoded so characters such as & and ? in a target URL survive as
				// one parameter.
				string u = swq.URLAuthority + "/mobile/qrcode.ashx?width="+ddlCC.SelectedValue+"&height="+ddlCC.SelectedValue+"&content=" + Server.UrlEncode(body);
				tbxUrl.Text = u;
				// The tick value makes each click a distinct URL, so the browser fetches a fresh
				// image; tbxUrl shows the URL without it.
				imgTwoCode.ImageUrl = u + "&s=" + cDateTime.Now.Ticks;
				// int.Parse throws if ddlCC's selected value is not an integer.
				imgTwoCode.Width = new Unit(int.Parse(ddlCC.SelectedValue), UnitType.Pixel);
                imgTwoCode.Height = new Unit(int.Parse(ddlCC.SelectedValue), UnitType.Pixel);
			}
			else
			{
				imgTwoCode.ImageUrl = null;
			}
		}

        protected void ddlSelect_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            tbxBody.Text = ddlSelect.SelectedValue;
        }

    }
}
