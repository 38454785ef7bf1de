/*
 * Renders a pie chart element and an optional legend table from its XML node. Draw first prints an
 * optional title. It then reads the pie rectangle from the body child and the legend layout from
 * the list child. It makes two passes over the body rows: the first sums the values, and the
 * second draws each slice and its legend row. All positions are in millimetres and are offset by
 * the inherited PaddingRegion. A footer row with the count, the total and 100% closes the legend.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Drawing.Drawing2D;
namespace NorvoVio
{
    /// <summary>
    /// 饼图类对象，继承Element类。基本属性为Element基本属性中的一部分
    /// 
    /// </summary>
    public class Caky : Element
    {
        /// <summary>
        /// The node this chart was built from. Draw looks up its title, body and list children
        /// again on every call.
        /// </summary>
        private XmlNode cakyNode;
        public Caky(XmlNode node)
            : base(node)
        {
            cakyNode = node;
        }
        /// <summary>
        /// Always returns false. Nothing is drawn unless the title, body or list children exist and
        /// carry at least one attribute.
        /// </summary>
        public override bool Draw(System.Drawing.Graphics g)
        {
            RectangleF pr;
            pr = new RectangleF();
            pr = this.PaddingRegion;
            float LeftX = 0;
            float TopY = 0;
            float Width = 0;
            float Height = 0;
            float tbl_x = 0;
            float tbl_y = 0;
            float tbl_cell_width = 100;
            float tbl_cell_width2 = 50;
            float tbl_cell_height = 18;

            XmlNode CakeT = XmlHelper.GetChildNode(cakyNode, "title");
            // The title is drawn only when the title child exists and has at least one attribute.
            // Its text is the child's InnerText with &nbsp; turned into spaces, and it uses the
            // element's own Style for font, colour and alignment.
            if (CakeT != null && CakeT.Attributes.Count > 0)
            {
                // Converts the point size to millimetres in the same way as Element.Font.
                Font f1 = new Font(Style.font_family,
                             Style.font_size * 25.4f / 72f, Style.font_style, GraphicsUnit.World);
                Brush b1 = new SolidBrush(Style.color);
                System.Drawing.StringFormat sf = new System.Drawing.StringFormat();
                sf.Alignment = Style.text_align;
                sf.LineAlignment = Style.text_valign;

                String s1 = CakeT.InnerText;
                s1 = s1.Replace("&nbsp;", " ");
                // Alignment only takes effect when both width and height are in the style, because
                // only then is there a box to align inside. Otherwise the text starts at a single
                // point.
                if (Style.Contains(StyleType.width) && Style.Contains(StyleType.height))
                {
                    System.Drawing.RectangleF pr2 = new RectangleF(X + pr.Left, Y + pr.Top, Style.width, Style.height);
                    g.DrawString(s1, f1, b1, pr2, sf);
                }
                else
                {
                    g.DrawString(s1, f1, b1, X + pr.Left, Y + pr.Top);
                }
            }

            // The body child holds the slices and also defines the pie's bounding rectangle. The
            // list child, when present with attributes, switches on the legend table.
            XmlNode CakeB = XmlHelper.GetChildNode(cakyNode, "body");
            XmlNode tabCake = XmlHelper.GetChildNode(cakyNode, "list");
            if (CakeB != null && CakeB.Attributes.Count > 0)
            {
                // GetDot reads these sizes as millimetres and gives 0 for a missing attribute. A
                // body without width or height therefore gives a zero-sized ellipse.
                LeftX = XmlHelper.GetDot(CakeB, "x") + pr.Left;
                TopY = XmlHelper.GetDot(CakeB, "y")+pr.Top;
                Width = XmlHelper.GetDot(CakeB, "width");
                Height = XmlHelper.GetDot(CakeB, "height");

                if (tabCake != null && tabCake.Attributes.Count > 0)
                {
                    // If list is absent, the legend keeps the defaults set above (100, 50, 18 at
                    // origin 0,0), but no legend rows are drawn.
                    tbl_x = XmlHelper.GetDot(tabCake, "x") + pr.Left;
                    tbl_y = XmlHelper.GetDot(tabCake, "y") + pr.Top;
                    if (XmlHelper.HasAttribute(tabCake, "colwidth"))
                    {
                        // Convert.ToInt32 rounds the millimetre value to the nearest integer, with
                        // ties going to even. For example, 12.5 becomes 12 and 13.5 becomes 14.
                        tbl_cell_width = Convert.ToInt32(XmlHelper.GetDot(tabCake, "colwidth"));
                    }
                    if (XmlHelper.HasAttribute(tabCake, "colwidth2"))
                    {
                        tbl_cell_width2 = Convert.ToInt32(XmlHelper.GetDot(tabCake, "colwidth2"));
                    }
                    if (XmlHelper.HasAttribute(tabCake, "rowheight"))
                    {
                        tbl_cell_height = Convert.ToInt32(XmlHelper.GetDot(tabCake, "rowheight"));
                    }
                }
                float LastA;
                // A start angle of 180 puts the first slice at the left side of the ellipse. GDI+
                // measures angles clockwise from the positive x-axis.
                float beginA = 180;
                float totalvalue = 0;
                // Counts every child node of body, and this count is printed in the footer as the
                // number of rows.
                int rowCount = CakeB.ChildNodes.Count;
                PointF Logo = new PointF(tbl_x, tbl_y);
                // Legend columns: swatch at tbl_x, name 40 mm to the right, value at
                // tbl_cell_width, percentage at tbl_cell_width + tbl_cell_width2. The separator
                // line runs 50 mm past the percentage column, 2 mm above the row.
                PointF ItemNamePos = new PointF(tbl_x + 40, tbl_y);
                PointF ItemValuePos = new PointF(tbl_x + tbl_cell_width, tbl_y);
                PointF ItemPercentagePos = new PointF(tbl_x + tbl_cell_width + tbl_cell_width2, tbl_y);
                PointF linep = new PointF(tbl_x, tbl_y - 2);
                PointF liner = new PointF(tbl_x + tbl_cell_width + tbl_cell_width2 + 50, tbl_y - 2);
                FontStyle fs = this.Font.Style;
                Font Itemf = this.Font;
                Brush Itemb = new SolidBrush(this.Style.color);

                if (rowCount > 0)
                {
                    // First pass: the total is needed before any slice can be sized. A row with no
                    // value child gives a null text, which Convert.ToSingle turns into 0.
                    foreach (XmlNode rq in CakeB.ChildNodes)
                    {
                        totalvalue += System.Convert.ToSingle(XmlHelper.GetChildNodeText(rq, "value"));
                    }
                    int tt = 0;
                    foreach (XmlNode rq in CakeB.ChildNodes)
                    {
                        // The sweep is this row's share of 360 degrees. For values 1 and 3 the
                        // total is 4, so the first slice sweeps 90 degrees from 180 to 270, and
                        // the second sweeps 270 degrees from 270.
                        LastA = System.Convert.ToSingle(XmlHelper.GetChildNodeText(rq, "value")) / totalvalue * 360;
                        // The slice and its legend swatch use the same index tt, so their colours
                        // always match.
                        g.FillPie(new SolidBrush(GetColor(tt)), LeftX, TopY, Width, Height, beginA, LastA);
                        g.DrawPie(System.Drawing.Pens.Black, LeftX, TopY, Width, Height, beginA, LastA);
                        g.CompositingQuality = CompositingQuality.HighQuality;
                        g.SmoothingMode = SmoothingMode.HighQuality;
                        // Adding each sweep to the start angle makes the slices follow each other
                        // around the ellipse without gaps.
                        beginA += LastA;
                        if (tabCake != null && tabCake.Attributes.Count > 0)
                        {
                            g.FillRectangle(new SolidBrush(GetColor(tt)), Logo.X, Logo.Y, 25, 10);
                            g.DrawRectangle(System.Drawing.Pens.Black, Logo.X, Logo.Y, 25, 10);
                            g.DrawString(XmlHelper.GetChildNodeText(rq, "name"), Itemf, Itemb, ItemNamePos);
                            g.DrawString(XmlHelper.GetChildNodeText(rq, "value"), Itemf, Itemb, ItemValuePos);
                            // Percentage is rounded to one decimal place. For example, 1 of 3
                            // gives 33.3%.
                            g.DrawString(
                            Math.Round(System.Convert.ToSingle(XmlHelper.GetChildNodeText(rq, "value")) / totalvalue * 100, 1)
                            +"%", Itemf, Itemb, ItemPercentagePos);
                            // All legend anchors move down together by one row height. After the
                            // loop they sit on the row below the last item, where the footer goes.
                            Logo.Y += tbl_cell_height;
                            ItemNamePos.Y += tbl_cell_height;
                            ItemValuePos.Y += tbl_cell_height;
                            ItemPercentagePos.Y += tbl_cell_height;
                            linep.Y += tbl_cell_height;
                            liner.Y += tbl_cell_height;
                        }
                        tt++;
                    }
                    if (tabCake != null && tabCake.Attributes.Count > 0)
                    {
                        // The footer line is drawn at the shifted linep/liner, just above the
                        // footer row. The footer shows a fixed total label, the number of body
                        // children, the summed value and a fixed 100%.
                        g.DrawLine(System.Drawing.Pens.Black, linep, liner);
                        g.DrawString("总计", Itemf, Itemb, Logo);
                        g.DrawString(rowCount.ToString(), Itemf, Itemb, ItemNamePos);
                        g.DrawString(totalvalue.ToString(), Itemf, Itemb, ItemValuePos);
                        g.DrawString("100%", Itemf, Itemb, ItemPercentagePos);
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Maps a slice index to its fill colour through Tools.GetColor. The pie and the legend
        /// both rely on this mapping.
        /// </summary>
        private Color GetColor(int itemIndex)
        {
            return Tools.GetColor(itemIndex);
        }
    }
}
