/*
 * Draws a table row by row straight onto a Graphics. It collects tr nodes in document order,
 * whether they sit under thead, tbody or tfoot or directly under the table. Each row and each cell
 * becomes a temporary Element whose parent is the table or the row, so styles pass down through
 * the row to the cell. The first row fixes a list of column widths, which later rows reuse for
 * cells that have no width of their own. The y offset then advances by each row's height.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

namespace NorvoVio
{
    /// <summary>
    /// 表格类，继承于Element类。依次画thead、tbody、tfoot（或直接写在table下）的tr，
    /// tr的height为行高，td的width为列宽（首行未指定的列平分余下的宽度，colspan按列数计；其后各行未指定的列沿用首行的列宽）；
    /// 样式由table传给tr、td，边框画在每个单元格上，padding为单元格内边距
    /// </summary>
    public class Table : Element
    {
        private XmlNode tableNode;

        public Table(XmlNode node, Element parent)
            : base(node, parent)
        {
            Style.Add("border:0;width:0;height:0;padding:null;background:null");
            accSelf();
            tableNode = node;
        }

        /// <summary>
        /// 表格中按顺序排列的行
        /// </summary>
        public List<XmlNode> Rows
        {
            get
            {
                List<XmlNode> rows = new List<XmlNode>();
                foreach (XmlNode child in tableNode.ChildNodes)
                {
                    // The name is lower-cased and trimmed so that TR or Tbody also match. Any
                    // other child of the table, such as a caption or text, is ignored.
                    string name = child.Name.ToLower().Trim();
                    if (name == "tr")
                        rows.Add(child);
                    else if (name == "thead" || name == "tbody" || name == "tfoot")
                        rows.AddRange(XmlHelper.GetChildNodes(child, "tr"));
                }
                return rows;
            }
        }

        public override bool Draw(Graphics g)
        {
            float y = CurrentY;
            List<float> columns = null;//首行各列的宽度，其后各行未指定宽度的列按列序取用
            foreach (XmlNode tr in Rows)
            {
                Element row = new Element(tr, this);
                row.Style.Add("width:0;height:0");
                row.accSelf();

                List<Element> cells = new List<Element>();
                List<int> spans = new List<int>();
                float fixedWidth = 0;
                int freeColumns = 0;
                foreach (XmlNode td in tr.ChildNodes)
                {
                    // This skips whitespace, text and comment nodes. The tag name itself is not
                    // checked, so every element child of a tr counts as a cell.
                    if (td.NodeType != XmlNodeType.Element)
                        continue;
                    Element cell = new Element(td, row);
                    cell.Style.Add("width:0;height:0");
                    cell.accSelf();
                    int span = XmlHelper.HasAttribute(td, "colspan") ? XmlHelper.GetInt(td, "colspan") : 1;
                    cells.Add(cell);
                    // A colspan of zero or below is treated as one column.
                    spans.Add(span < 1 ? 1 : span);
                    if (cell.Style.width > 0)
                        fixedWidth += cell.Style.width;
                    else
                        freeColumns += span < 1 ? 1 : span;
                }

                float height = row.Style.height;
                // Without an explicit row height, the row is one line of the row's font plus its
                // top and bottom padding.
                if (height <= 0)
                    height = row.Font.GetHeight(g) + row.Style.padding_top + row.Style.padding_bottom;
                float freeWidth = 0;
                // Columns without a width share whatever the table width leaves after the fixed
                // widths. If the table has no width, or the fixed cells already fill it, each free
                // column gets 20. Example: a width of 300, one fixed cell of 100 and two free
                // columns give (300-100)/2 = 100 each.
                if (freeColumns > 0)
                    freeWidth = Style.width > fixedWidth ? (Style.width - fixedWidth) / freeColumns : 20f;

                float x = CurrentX;
                int column = 0;
                bool firstRow = columns == null;
                if (firstRow)
                    columns = new List<float>();
                for (int i = 0; i < cells.Count; i++)
                {
                    Element cell = cells[i];
                    float w = cell.Style.width > 0 ? cell.Style.width : freeWidth * spans[i];
                    // Only the first row builds the column list, splitting each cell's width
                    // evenly over its span: a 120-wide cell with colspan 3 adds three entries of
                    // 40.
                    if (firstRow)
                    {
                        for (int c = 0; c < spans[i]; c++)
                            columns.Add(w / spans[i]);
                    }
                    else if (cell.Style.width <= 0 && column + spans[i] <= columns.Count)
                    {
                        w = 0;
                        for (int c = column; c < column + spans[i]; c++)
                            w += columns[c];
                    }
                    column += spans[i];
                    cell.CurrentX = x;
                    cell.CurrentY = y;
                    // The laid-out width and height are written back into the cell's style before
                    // its regions are read for drawing.
                    cell.Style.width = w;
                    cell.Style.height = height;
                    Brush brush = new SolidBrush(cell.Style.background_color);
                    SWDraw.Table.DrawCellBorders(g, new SWDraw.Pens(cell.Pen), cell.OriginalRegion, brush);
                    // Cell text comes from InnerText, so any markup nested inside a cell is drawn
                    // as plain text.
                    string text = formatSingleText(cell.CurrentNode.InnerText);
                    g.DrawString(text, cell.Font, new SolidBrush(cell.Style.color), cell.PaddingRegion, cell.StringFormat);
                    x += w;
                }
                y += height;
            }
            return false;
        }
    }
}
