/*
 * Draws a rectangle element: an optional fill in the background color over the original region,
 * then a border at the current position with the styled width and height.
 */
using System.Drawing;
using System.Xml;

namespace NorvoVio
{
    /// <summary>
    /// 矩形类（节点名rectangle），继承于Element类：以边框样式画框，以背景色填充。
    /// 类名不用Rectangle，以免在本命名空间中遮住System.Drawing.Rectangle
    /// </summary>
    public class Rect : Element
    {
        public Rect(XmlNode node, Element parent)
            : base(node, parent)
        {
            Style.Add("width:0;height:0;padding:null;background:null");
            accSelf();
        }

        public override bool Draw(Graphics g)
        {
            // The fill is skipped when the background is fully transparent, as it is with the
            // default Color.Transparent.
            if (Style.background_color.A > 0)
                g.FillRectangle(new SolidBrush(Style.background_color), OriginalRegion);
            g.DrawRectangle(Pen, CurrentX, CurrentY, Style.width, Style.height);
            return false;
        }
    }
}
