/*
 * Draws one text node. When a width is given, the text goes into its padding region and wraps and
 * aligns by StringFormat, with an optional background fill and border. Without a width it is drawn
 * at the padding origin with no wrapping box.
 */
using System.Drawing;
using System.Xml;

namespace NorvoVio
{
    /// <summary>
    /// 文本类，继承于Element类。指定width时在该宽度内换行，另指定height时在该区域内按对齐方式排列
    /// </summary>
    public class Text : Element
    {
        private XmlNode textNode;

        public Text(XmlNode node, Element parent)
            : base(node, parent)
        {
            Style.Add("border:0;width:0;height:0;padding:null");
            accSelf();
            textNode = node;
        }

        public override bool Draw(Graphics g)
        {
            // Only the exact lower-case value "true" selects multiline formatting; any other
            // value, or no attribute, uses single-line formatting.
            string text = XmlHelper.GetAttText(textNode, "multiline") == "true"
                ? formatMultilineText(textNode.InnerText)
                : formatSingleText(textNode.InnerText);
            Font font = this.Font;
            Brush brush = new SolidBrush(Style.color);
            if (Style.width > 0)
            {
                if (Style.height <= 0)
                {
                    // With no height given, the text is measured at the padding width against a
                    // tall limit, and the vertical padding is added to give the box height.
                    SizeF size = g.MeasureString(text, font, new SizeF(PaddingWidth, 10000f), StringFormat);
                    Style.height = size.Height + Style.padding_top + Style.padding_bottom;
                }
                if (Style.background_color.A > 0)
                    g.FillRectangle(new SolidBrush(Style.background_color), OriginalRegion);
                if (Style.border > 0)
                    g.DrawRectangle(Pen, CurrentX, CurrentY, Style.width, Style.height);
                g.DrawString(text, font, brush, PaddingRegion, StringFormat);
            }
            else
            {
                g.DrawString(text, font, brush, PaddingX, PaddingY);
            }
            return false;
        }
    }
}
