/*
 * Draws table cells with a separate pen for each side. Pens holds cloned pens, and
 * Table.DrawCellBorders fills a cell rectangle with a brush, then strokes each side whose pen has
 * a width above zero.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;

class SWDraw
{
    public SWDraw() { }

    /// <summary>
    /// 在表格內的記錄位置
    /// </summary>
    public enum Record { First, Last, Middle, One }

    public class Pens
    {
        private Pen _TopPen = null;
        private Pen _RightPen = null;
        private Pen _BottomPen = null;
        private Pen _LeftPen = null;
        private Pen _Pen = null;

        /// <summary>
        /// Every pen is left null, but DrawCellBorders reads each side pen's Width, so all four
        /// side pens must be set before drawing.
        /// </summary>
        public Pens()
        {
        }

        /// <summary>
        /// Each slot gets its own clone, so later changes to the caller's pen or to one side do not
        /// alter the others.
        /// </summary>
        public Pens(Pen p)
        {
            _Pen = (Pen)p.Clone();
            _TopPen = (Pen)p.Clone();
            _RightPen = (Pen)p.Clone();
            _BottomPen = (Pen)p.Clone();
            _LeftPen = (Pen)p.Clone();
        }

        public Pen Pen
        {
            get { return _Pen; }
            // The setters clone as well, so a null value throws.
            set { _Pen = (Pen)value.Clone(); }
        }

        public Pen TopPen
        {
            get { return _TopPen; }
            set { _TopPen = (Pen)value.Clone(); }
        }

        public Pen RightPen
        {
            get { return _RightPen; }
            set { _RightPen = (Pen)value.Clone(); }
        }

        public Pen BottomPen
        {
            get { return _BottomPen; }
            set { _BottomPen = (Pen)value.Clone(); }
        } 

        public Pen LeftPen
        {
            get { return _LeftPen; }
            set { _LeftPen = (Pen)value.Clone(); }
        }
    }

    /// <summary>
    /// 表格類別
    /// </summary>
    public class Table
    {
        /// <summary>
        /// Borders are drawn after the fill so they sit on top of it. Sides go clockwise from the
        /// top-left corner: for R = (10, 20, 100, 30), the top runs from (10, 20) to (110, 20) and
        /// the right from (110, 20) to (110, 50).
        /// </summary>
        public static void DrawCellBorders(Graphics g, Pens pens, RectangleF R, Brush brush)
        {
            float x = R.X;
            float y = R.Y;
            float Width = R.Width;
            float Height = R.Height;

            PointF[] polygon = {
                        new PointF(x, y),
                        new PointF(x + Width, y),
                        new PointF(x + Width, y + Height),
                        new PointF(x, y + Height),
                        new PointF(x, y) };
            g.FillPolygon(brush, polygon);

            // A width of 0 skips that side and leaves it without a border.
            if (pens.TopPen.Width > 0)
            {
                g.DrawLine(pens.TopPen, new PointF(x, y), new PointF(x + Width, y));
            }
            if (pens.RightPen.Width > 0)
            {
                g.DrawLine(pens.RightPen, new PointF(x + Width, y), new PointF(x + Width, y + Height));
            }
            if (pens.BottomPen.Width > 0)
            {
                g.DrawLine(pens.BottomPen, new PointF(x + Width, y + Height), new PointF(x, y + Height));
            }
            if (pens.LeftPen.Width > 0)
            {
                g.DrawLine(pens.LeftPen, new PointF(x, y + Height), new PointF(x, y));
            }
        }
    }
} 
