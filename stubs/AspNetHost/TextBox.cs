using System;
using System.Web;
using System.Web.UI;

namespace VELLEREN.Host
{
    /// <summary>
    /// ASP.NET 主机的替身部分：.NET 的多行文本框在 textarea 中写一个换行（浏览器去掉它）和内容；Mono 换行后按输出的缩进补上制表符，
    /// 在表格、列表中编辑的内容（如 Mobile/SMS/sys_SendEvent 的短信内容）原样保存时前面多出制表符。
    /// 在 Web.config 的 pages/tagMapping 中替代页面上的 asp:TextBox。
    /// </summary>
    public class TextBox : System.Web.UI.WebControls.TextBox
    {
        protected override void Render(HtmlTextWriter writer)
        {
            if (TextMode != System.Web.UI.WebControls.TextBoxMode.MultiLine)
            {
                base.Render(writer);
                return;
            }
            RenderBeginTag(writer);
            writer.Write(Environment.NewLine + HttpUtility.HtmlEncode(Text));
            RenderEndTag(writer);
        }
    }
}
