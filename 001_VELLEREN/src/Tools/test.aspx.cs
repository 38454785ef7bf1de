/*
 * On load, writes the URL and query rebuilt by QueryString from a fixed sample address. On button
 * click, answers the text box with canned Chinese replies chosen by GetContent.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace VELLEREN.Tools
{
	public class test : System.Web.UI.Page
	{
		protected HtmlLink mobileCss;
		protected HtmlForm form1;
		protected TextBox TextBox1;
		protected Button Button1;
		protected GridView GridView1;

		protected void Page_Load(object sender, EventArgs e)
		{
			QueryString qs = new QueryString("https://school.example/weixin/msg.aspx?id=LTE4NjM1NzQ2ODY=&reply=0&cid=202400001&public=true&cid=202400001&usertype=1&openid=OPENID_PLACEHOLDER&relation=%E5%A6%88%E5%A6%88");
			Response.Write(qs.UrlAndQuery());
		}

		protected void Button1_Click(object sender, EventArgs e)
		{
			string content = TextBox1.Text;
			switch(GetContent(content))
			{
				case "你好":
					Response.Write("你好！");
					break;
				case "你叫什么名字":
					Response.Write("我是小迪！");
					break;
				default:
					Response.Write("我听不懂你在说什么！");
					break;
			}
		}

		string GetContent(string text)
		{
			// Text containing both 你 and 好 anywhere, not necessarily next to each other, becomes
			// the greeting. Other text must exactly match a case or it gets the default reply.
			if(text.Contains("你")&&text.Contains("好"))
			{
				return "你好";
			}
			else
				return text;
		}
	}
}
