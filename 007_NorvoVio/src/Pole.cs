/*
 * Bar charts and line charts read the same node layout. Draw places the title, axes, item names
 * and value labels, scaling each value against the largest one. It then hands the point list to
 * the virtual DrawSeries: Pole fills bars, and Linechart joins the points into a line.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

namespace NorvoVio
{
    /// <summary>
    /// 柱状图类，继承于Element类。节点与饼图（caky）相同：title为标题，
    /// body（x、y、width、height）下每一项有name、value子节点
    /// </summary>
    public class Pole : Element
    {
        protected XmlNode chartNode;

        public Pole(XmlNode node)
            : base(node)
        {
            chartNode = node;
        }

        public override bool Draw(Graphics g)
        {
            // The title and the chart area are both placed relative to the padding region. The
            // title is also offset by X and Y, while the body area is offset only by its own x and
            // y.
            RectangleF pr = this.PaddingRegion;
            Brush brush = new SolidBrush(Style.color);
            XmlNode title = XmlHelper.GetChildNode(chartNode, "title");
            if (title != null)
                g.DrawString(formatSingleText(title.InnerText), Font, brush, X + pr.Left, Y + pr.Top);

            XmlNode body = XmlHelper.GetChildNode(chartNode, "body");
            // Without a body node, only the title is drawn.
            if (body == null)
                return false;
            RectangleF area = new RectangleF(XmlHelper.GetDot(body, "x") + pr.Left, XmlHelper.GetDot(body, "y") + pr.Top,
                XmlHelper.GetDot(body, "width"), XmlHelper.GetDot(body, "height"));
            List<string> names = new List<string>();
            List<float> values = new List<float>();
            foreach (XmlNode item in body.ChildNodes)
            {
                if (item.NodeType != XmlNodeType.Element)
                    continue;
                names.Add(XmlHelper.GetChildNodeText(item, "name"));
                // The value is parsed with the current culture. Text that is not a number makes
                // Convert.ToSingle throw, which ends drawing.
                values.Add(Convert.ToSingle(XmlHelper.GetChildNodeText(item, "value")));
            }
            float max = 0;
            foreach (float v in values)
                max = Math.Max(max, v);
            // Because max starts at 0, nothing more is drawn when there are no items or no value
            // is above 0. In a mixed list, negative values plot below the axis.
            if (values.Count == 0 || max <= 0)
                return false;

            //坐标轴，下方留出项目名称的高度
            float labelHeight = Font.GetHeight(g);
            // One label height is reserved at the top for value labels and one at the bottom for
            // item names, so the plot is two label heights shorter than the area.
            RectangleF plot = new RectangleF(area.X, area.Y + labelHeight, area.Width, area.Height - 2 * labelHeight);
            g.DrawLine(Pens.Black, plot.Left, plot.Top, plot.Left, plot.Bottom);
            g.DrawLine(Pens.Black, plot.Left, plot.Bottom, plot.Right, plot.Bottom);
            float step = plot.Width / values.Count;
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            PointF[] points = new PointF[values.Count];
            for (int i = 0; i < values.Count; i++)
            {
                // Each point sits in the middle of its slot. For example, with a plot height of
                // 40, a max of 20 and a value of 10, the point is 20 above the bottom.
                points[i] = new PointF(plot.Left + step * i + step / 2, plot.Bottom - plot.Height * values[i] / max);
                g.DrawString(names[i], Font, brush, new RectangleF(plot.Left + step * i, plot.Bottom, step, labelHeight), sf);
                g.DrawString(values[i].ToString(), Font, brush, new RectangleF(points[i].X - step / 2, points[i].Y - labelHeight, step, labelHeight), sf);
            }
            DrawSeries(g, plot, step, points);
            return false;
        }

        /// <summary>
        /// 画数据：每项一根柱子
        /// </summary>
        protected virtual void DrawSeries(Graphics g, RectangleF plot, float step, PointF[] points)
        {
            for (int i = 0; i < points.Length; i++)
            {
                // Each bar takes the middle 60% of its slot and runs from the point down to the
                // axis.
                RectangleF bar = new RectangleF(points[i].X - step * 0.3f, points[i].Y, step * 0.6f, plot.Bottom - points[i].Y);
                g.FillRectangle(new SolidBrush(Tools.GetColor(i)), bar);
                g.DrawRectangle(Pens.Black, bar.X, bar.Y, bar.Width, bar.Height);
            }
        }
    }

    /// <summary>
    /// 折线图类，节点与柱状图（pole）相同，各项的值连成折线
    /// </summary>
    public class Linechart : Pole
    {
        public Linechart(XmlNode node)
            : base(node)
        {
        }

        protected override void DrawSeries(Graphics g, RectangleF plot, float step, PointF[] points)
        {
            // The line width is the border width when that is above 0, otherwise 0.5.
            Pen pen = new Pen(Tools.GetColor(0), Style.border > 0 ? Style.border : 0.5f);
            // DrawLines needs at least two points, so a single item is drawn only as its dot.
            if (points.Length > 1)
                g.DrawLines(pen, points);
            foreach (PointF p in points)
                g.FillEllipse(new SolidBrush(Tools.GetColor(0)), p.X - 1f, p.Y - 1f, 2f, 2f);
        }
    }
}
