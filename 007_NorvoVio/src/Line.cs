/*
 * Draws a straight line with the element's style pen. The line runs from the element's own
 * position to an end point given by the endx/endy attributes. Both ends are measured from the
 * parent's padded origin.
 */
using System.Xml;
using System.Drawing;
namespace NorvoVio
{
    /// <summary>
    /// 直线类，继承于Element类
    /// </summary>
    public class Line : Element
    {
        private XmlNode lineNode;
        private Element Parent;

        public Line(XmlNode node, Element parent)
            : base(node, parent)
        {
            // Padding is reset before the node's own style is added. A line therefore ignores
            // inherited padding unless its own style sets one.
            Style.Add("padding:null");
            accSelf();
            lineNode = node;
            Parent = parent;
        }
        public override bool Draw(System.Drawing.Graphics g)
        {
            float x1 = CurrentX;
            float y1 = CurrentY;
            // The end point is relative to the parent's padded origin, the same base the
            // constructor uses for the start. For example, a parent PaddingX of 15 with endx 40
            // gives x2 = 55.
            float x2 = XmlHelper.GetDot(lineNode, "endx") + Parent.PaddingX;
            float y2 = XmlHelper.GetDot(lineNode, "endy") + Parent.PaddingY;
            g.DrawLine(Pen, x1, y1, x2, y2);
            return false;
        }
    }
}
