/*
 * Draws a page number line from a pageno node. The node's text serves as a format string that
 * receives the page number and the page total. The line is placed at the bottom of the page area
 * unless a y attribute gives its position.
 */
using System.Drawing;
using System.Xml;

namespace NorvoVio
{
    /// <summary>
    /// 页码：页面设置中的pageno节点，内容为格式（{0}为页码，{1}为总页数，默认“第{0}页 共{1}页”），
    /// 有y属性时画在页面区域顶端下y处，否则画在页面区域底部；默认居中
    /// </summary>
    public class PageNO : Element
    {
        private XmlNode pageNoNode;
        private int pageIndex;
        private int pageCount;

        public PageNO(XmlNode node, int pageIndex, int pageCount)
            : base(node)
        {
            this.pageNoNode = node;
            this.pageIndex = pageIndex;
            this.pageCount = pageCount;
            // Centering is applied only when the node's own style gave no text-align.
            if (!Style.Contains(StyleType.text_align))
                Style.Add("text-align:center");
        }

        /// <summary>
        /// 页码文字
        /// </summary>
        public string PageText
        {
            get
            {
                string format = pageNoNode.InnerText.Trim();
                if (format == "")
                    format = "第{0}页 共{1}页";
                // pageIndex is zero-based, so index 0 of 5 pages prints page 1 of 5. A format that
                // uses a placeholder beyond {0} and {1} makes string.Format throw.
                return string.Format(format, pageIndex + 1, pageCount);
            }
        }

        /// <summary>
        /// 画页码
        /// </summary>
        /// <param name="g">画布</param>
        /// <param name="pageRect">页面中去掉页边距的区域（mm）</param>
        /// <param name="lineShow">是否在页码上方画一条分隔线</param>
        public void Draw(Graphics g, RectangleF pageRect, bool lineShow)
        {
            Font font = this.Font;
            float h = font.GetHeight(g);
            float top = XmlHelper.HasAttribute(pageNoNode, "y") ? pageRect.Top + Y : pageRect.Bottom - h;
            // The width shrinks by X so the box still ends at the right edge of the page area.
            RectangleF rect = new RectangleF(pageRect.Left + X, top, pageRect.Width - X, h);
            if (lineShow)
                g.DrawLine(Pen, rect.Left, rect.Top, rect.Right, rect.Top);
            StringFormat sf = this.StringFormat;
            g.DrawString(PageText, font, new SolidBrush(Style.color), rect, sf);
        }
    }
}
