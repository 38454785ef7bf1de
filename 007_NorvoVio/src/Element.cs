/*
 * Base element for every drawable item in the layout document, all in millimetres. It holds the
 * element's position, its Style and its node, and turns XML attributes into both. A top-level
 * element reads its own x and y. It then collects style from every ancestor and itself: width,
 * height, tag defaults, classes and inline style. A child element instead starts from a copy of
 * its parent's Style and is placed at the parent's padded origin plus its own x and y. Its
 * subclass then calls accSelf to add its own attributes. Static helpers convert unit strings,
 * clean text and compute printer margins in millimetres.
 */
using System;
using System.Text;
using System.Xml;
using System.Drawing;
using System.Drawing.Printing;
using System.Text.RegularExpressions;
namespace NorvoVio
{
    /// <summary>
    /// 基本元素类
    /// </summary>
    public class Element
    {

        /// <summary>
        /// Set from the node name by accElementType. Unknown names become Text.
        /// </summary>
        private ElementType elementType;
        private Style style;
        private XmlNode currentNode = null;
        /// <summary>
        /// Absolute position of the element's outer box. For child elements it is the parent's
        /// PaddingX/PaddingY plus x/y. The parentless constructor leaves it at 0.
        /// </summary>
        private float currentX = 0;
        private float currentY = 0;
        /// <summary>
        /// Offset read from the node's x and y attributes, in millimetres.
        /// </summary>
        private float x = 0;
        private float y = 0;
        /// <summary>
        /// 批示元素类型为默认元素类型，添加默认Style
        /// </summary>
        public Element()
        {
            Style = new Style();
        }
        /// <summary>
        /// 批示元素类型为默认元素类型，以node节点为实参解析默认元素类型，添加默认Style
        /// </summary>
        /// <param name="node">节点</param>
        public Element(XmlNode node)
        {
            currentNode = node;
            // The parentless constructor truncates x and y to whole millimetres with an int cast.
            // For example, "1.5cm" gives 15 and "2.7mm" gives 2. The parented constructor keeps
            // the fraction.
            accElementType(node.Name);
            Style = new Style();
            if (node.Attributes != null)
            {
                foreach (XmlAttribute a in node.Attributes)
                {
                    switch (a.Name)
                    {
                        case "x":
                            X = (int)Getmm(a.Value);
                            break;
                        case "y":
                            Y = (int)Getmm(a.Value);
                            break;
                    }
                }
                // XPath ancestor-or-self returns the root first and the node itself last, in
                // document order. The node's own width, height, classes and inline style are
                // therefore added to Style after those of its ancestors.
                accStyle(node, @"ancestor-or-self::*");
            }
        }
        /// <summary>
        /// 批示元素类型为默认元素类型，以node节点为实参解析默认元素类型，添加默认Style，以parent为实参添加Style
        /// </summary>
        /// <param name="node">节点</param>
        /// <param name="parent">元素</param>
        public Element(XmlNode node, Element parent)
        {
            currentNode = node;
            accElementType(node.Name);
            // A copy of the parent's Style is used so that the additions made later by accSelf
            // stay on this element. This constructor does not read ancestor styles itself, so a
            // subclass must call accSelf for the node's own attributes to apply.
            style = parent.Style.Copy();
            foreach (XmlAttribute a in node.Attributes)
            {
                switch (a.Name)
                {
                    case "x":
                        x = Getmm(a.Value);
                        break;
                    case "y":
                        y = Getmm(a.Value);
                        break;
                }
            }
            // Children are placed inside the parent's padding. For example, a parent at 10 mm with
            // 5 mm left padding and a child x of 3 gives currentX 18.
            currentX = parent.PaddingX + x;
            currentY = parent.PaddingY + y;
        }

        /// <summary>
        /// Inner width after subtracting left and right padding. For example, width 100 with
        /// padding 5 on each side gives 90.
        /// </summary>
        public float PaddingWidth
        {
            get
            {
                return Style.width - Style.padding_left - Style.padding_right;
            }
        }
        public float PaddingHeight
        {
            get
            {
                return Style.height - Style.padding_top - Style.padding_bottom;
            }
        }
        /// <summary>
        /// 不包含边距的区域的x轴坐标值
        /// </summary>
        public float CurrentX
        {
            get { return currentX; }
            set { currentX = value; }
        }
        /// <summary>
        /// 不包含边距的区域的y轴坐标值
        /// </summary>
        public float CurrentY
        {
            get { return currentY; }
            set { currentY = value; }
        }
        /// <summary>
        /// 包含边距的区域的x轴坐标值
        /// </summary>
        public float PaddingX
        {
            // Origin of the padded content area, which child elements use as their base position.
            get { return currentX + style.padding_left; }
        }
        /// <summary>
        /// 包含边距的区域的y轴坐标值
        /// </summary>
        public float PaddingY
        {
            get { return currentY + style.padding_top; }
        }
        /// <summary>
        /// 不包含边距的区域的x轴坐标值
        /// </summary>
        public float X
        {
            get { return x; }
            set { x = value; }
        }
        /// <summary>
        /// 不包含边距的区域的y轴坐标值
        /// </summary>
        public float Y
        {
            get { return y; }
            set { y = value; }
        }

        public Pen Pen
        {
            get
            {
                // Creates a new Pen on each read, from the style's border colour, width and dash
                // style.
                Pen p = new Pen(Style.border_color, Style.border);
                p.DashStyle = Style.border_style;
                return p;
            }
        }

        public ElementType ElementType
        {
            get { return elementType; }
            set { elementType = value; }
        }

        public Style Style
        {
            get { return style; }
            set { style = value; }
        }

        public Font Font
        {
            get
            {
                //字号为pt；画布的世界单位为mm（见Print.GetPage），字体以世界单位给出大小，文字与图形同一比例
                return new Font(Style.font_family, Style.font_size * 25.4f / 72f, Style.font_style, GraphicsUnit.World);
            }
        }
        /// <summary>
        /// 返回不包含margin、padding的区域
        /// </summary>
        public RectangleF OriginalRegion
        {
            // Outer box at the current position with the style's full width and height.
            get
            {
                return new RectangleF(CurrentX, CurrentY, Style.width, Style.height);
            }
        }

        /// <summary>
        /// 返回不包含margin但包含padding的区域
        /// </summary>
        public RectangleF PaddingRegion
        {
            get
            {
                // Inner box shifted by the top-left padding and shrunk by
                // PaddingWidth/PaddingHeight. Caky and others offset their content from this box.
                return new RectangleF(CurrentX + Style.padding_left, CurrentY + Style.padding_top,
                    PaddingWidth, PaddingHeight);
            }
        }

        public StringFormat StringFormat
        {
            get
            {
                // Creates a new StringFormat on each read, carrying the style's alignment, format
                // flags and trimming.
                StringFormat sf = new StringFormat();
                sf.Alignment = Style.text_align;
                sf.LineAlignment = Style.text_valign;
                sf.FormatFlags = Style.text_formatflags;
                sf.Trimming = Style.text_trimming;
                return sf;
            }
        }

        /// <summary>
        /// 元素呈现方法
        /// </summary>
        /// <param name="g">当前显示内容为屏幕时的画布对象</param>
        /// <returns></returns>
        public virtual bool Draw(Graphics g)
        {
            // The base class draws nothing. Every override in the program also returns false.
            return false;
        }

        public System.Xml.XmlNode CurrentNode
        {
            get { return currentNode; }

        }

        public string StyleString
        {
            get
            {
                // Returns the raw inline style attribute, or null when the node has none.
                if (currentNode.Attributes["style"] != null)
                {
                    return currentNode.Attributes["style"].Value;
                }
                else
                {
                    return null;
                }
            }
        }

        public string ClassString
        {
            get
            {
                // Returns the raw class attribute, or null when the node has none.
                if (currentNode.Attributes["class"] != null)
                {
                    return currentNode.Attributes["class"].Value;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Adds the current node's own style in a fixed order: width, height, tag defaults,
        /// classes, then inline style. Subclasses call this after their constructor sets their own
        /// defaults, so the node's values are added after those defaults.
        /// </summary>
        public void accSelf()
        {
            XmlNode node = currentNode;
            if (node.Attributes["width"] != null)
            {
                Style.Add(string.Format("width:{0};", node.Attributes["width"].Value));
            }
            if (node.Attributes["height"] != null)
            {
                Style.Add(string.Format("height:{0};", node.Attributes["height"].Value));
            }
            accSingle(node);
            if (node.Attributes["class"] != null)
            {
                accClass(node.Attributes["class"].Value);
            }
            if (node.Attributes["style"] != null)
            {
                Style.Add(node.Attributes["style"].Value);
            }
        }

        private void accSingle(XmlNode node)
        {
            // Only strong (bold) and em (italic) add anything. Other tag names leave the style
            // unchanged.
            switch (node.Name.Trim().ToLower())
            {
                case "strong":
                    Style.Add("font-weight:bold;");
                    break;
                case "em":
                    Style.Add("font-style:italic;");
                    break;
            }
        }

        /// <summary>
        /// Runs the same steps as accSelf for each node that the XPath expression selects, in the
        /// order the nodes are returned.
        /// </summary>
        private void accStyle(XmlNode node, string parentWhere)
        {
            XmlNodeList fatherNodes = node.SelectNodes(parentWhere);
            foreach (XmlNode fnode in fatherNodes)
            {
                if (fnode.Attributes["width"] != null)
                {
                    Style.Add(string.Format("width:{0};", fnode.Attributes["width"].Value));
                }
                if (fnode.Attributes["height"] != null)
                {
                    Style.Add(string.Format("height:{0};", fnode.Attributes["height"].Value));
                }
                accSingle(fnode);
                if (fnode.Attributes["class"] != null)
                {
                    accClass(fnode.Attributes["class"].Value);
                }
                if (fnode.Attributes["style"] != null)
                {
                    Style.Add(fnode.Attributes["style"].Value);
                }
            }
        }

        /// <summary>
        /// Does nothing when the shared StyleClass.Styles is null. Class names are lowercased and
        /// split on commas and spaces, so "A, b" yields a and b. Empty pieces and names not found
        /// in the registry are skipped.
        /// </summary>
        private void accClass(string classValue)
        {
            if (StyleClass.Styles != null)
            {
                StyleClass sct = StyleClass.Styles;
                string[] classnames = classValue.Trim().ToLower().Split(new char[] { ',', ' ' });
                foreach (string sn in classnames)
                {
                    if (sn.Trim() != "")
                    {
                        if (sct.Items.Contains(sn.Trim()))
                        {
                            Style.Add(sct.Items[sn.Trim()]);
                        }
                    }
                }
            }
        }

        private void accElementType(string name)
        {
            // The match ignores case and surrounding spaces. Any name not listed here, including a
            // typo, is treated as Text.
            switch (name.ToLower().Trim())
            {
                case "text":
                    this.ElementType = NorvoVio.ElementType.Text;
                    break;
                case "table":
                    this.ElementType = NorvoVio.ElementType.Table;
                    break;
                case "image":
                    this.ElementType = NorvoVio.ElementType.Image;
                    break;
                case "line":
                    this.ElementType = NorvoVio.ElementType.Line;
                    break;
                case "caky":
                    this.ElementType = NorvoVio.ElementType.Caky;
                    break;
                case "pole":
                    this.ElementType = NorvoVio.ElementType.Pole;
                    break;
                case "linechart":
                    this.ElementType = NorvoVio.ElementType.Linechart;
                    break;
                case "rectangle":
                    this.ElementType = NorvoVio.ElementType.Rectangle;
                    break;
                default:
                    this.ElementType = NorvoVio.ElementType.Text;
                    break;
            }
        }

        /// <summary>
        /// 转化成mm单位。如果单位为cm，则将cm乘以10转化成mm。如果是mm单位或无单位，则不做修改。
        /// </summary>
        /// <param name="valueUnit"></param>
        /// <returns></returns>
        public static float Getmm(string valueUnit)
        {
            float newvalue = 0;
            // Spaces are removed and the text is lowercased before the unit is checked. For
            // example, "1.5 CM" becomes "1.5cm", which gives 15. A bare "20" is read as 20 mm.
            // float.Parse throws on text that is not a number after the unit is stripped.
            valueUnit = valueUnit.Replace(" ", "").ToLower();
            if (valueUnit.Contains("cm"))
            {
                valueUnit = valueUnit.Replace("cm", "");
                newvalue = float.Parse(valueUnit) * 10;
            }
            else if (valueUnit.Contains("mm"))
            {
                valueUnit = valueUnit.Replace("mm", "");
                newvalue = float.Parse(valueUnit);
            }
            else
            {
                newvalue = float.Parse(valueUnit);
            }
            return newvalue;
        }
        public static string formatSingleText(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                // Line breaks and the indentation after them are removed first. This is why the
                // <br/> tags further down are the only way to keep a line break.
                value = Regex.Replace(value, @"\r\n *", "", RegexOptions.Singleline);
                value = Regex.Replace(value, @"\n *", "", RegexOptions.Singleline);
                // Removes spaces between two CJK ideographs. Then two or more spaces between word
                // characters become a single space, and any remaining run of two or more spaces is
                // removed entirely.
                value = Regex.Replace(value, "([\u4e00-\u9fa5]) +([\u4e00-\u9fa5])", "$1$2");
                value = Regex.Replace(value, @"\b  +\b", " ");//英文空格
                value = Regex.Replace(value, @"  +", "");
                value = value.Replace("&amp;", "&")
                    .Replace("&nbsp;", " ")
                    .Replace("&lt;", "<")
                    .Replace("&gt;", ">")
                    .Replace("<br/>", "\r\n").Replace("<br />", "\r\n");
            }
            return value;
        }
        public static string formatMultilineText(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                // Multiline text keeps its line breaks and spacing. Only &nbsp; is converted.
                value = value.Replace("&nbsp;", " ");
            }
            return value;
        }
        /// <summary>
        /// 将装置单位为mm尺寸，转换成打印机单位为Display的尺寸（DPI）
        /// </summary>
        /// <param name="mm"></param>
        /// <returns></returns>
        public static float Getin(float mm)
        {
            // Millimetres are turned into tenths of a millimetre and then into Display units
            // (hundredths of an inch). For example, 25.4 mm gives 254 tenths, which gives 100.
            return (float)PrinterUnitConvert.Convert(mm * 10, PrinterUnit.TenthsOfAMillimeter, PrinterUnit.Display);
        }

        /// <summary>
        /// 获取PrintPageEventArgs对象下的不含PageSettings.Margins的有效打印区域
        /// </summary>
        /// <param name="ev"></param>
        /// <returns></returns>
        public static Margins GetPhysicalMargins(System.Drawing.Printing.PrintPageEventArgs ev)
        {
            Margins marginF = new Margins();
            // PageBounds and PrintableArea are in hundredths of an inch, so multiplying by 0.254
            // gives millimetres. For example, 850 gives 215.9 mm.
            float pageBoundsWidth = ev.PageBounds.Width * 0.254f;
            float pageBoundsHeight = ev.PageBounds.Height * 0.254f;
            float printoutareaLeft = ev.PageSettings.PrintableArea.Left * 0.254f;
            float printoutareaTop = ev.PageSettings.PrintableArea.Top * 0.254f;
            float printoutareaWidth = ev.PageSettings.PrintableArea.Width * 0.254f;
            float printoutareaHeight = ev.PageSettings.PrintableArea.Height * 0.254f;

            // The printable area is treated as portrait-oriented. In landscape its width and
            // height and its left and top offsets are swapped, and the right and bottom margins
            // are measured against the swapped page size.
            if (ev.PageSettings.Landscape)
            {
                marginF.Width = printoutareaHeight;
                marginF.Height = printoutareaWidth;
                marginF.Left = printoutareaTop;
                marginF.Top = printoutareaLeft;
                marginF.Right = pageBoundsHeight - printoutareaWidth - printoutareaTop;
                marginF.Bottom = pageBoundsWidth - printoutareaHeight - printoutareaLeft;
            }
            else
            {
                marginF.Width = printoutareaWidth;
                marginF.Height = printoutareaHeight;
                marginF.Left = printoutareaLeft;
                marginF.Top = printoutareaTop;
                marginF.Right = pageBoundsWidth - printoutareaWidth - printoutareaLeft;
                marginF.Bottom = pageBoundsHeight - printoutareaHeight - printoutareaTop;
            }
            // All six values are clamped to zero, so a printable area larger than the page never
            // gives a negative margin.
            marginF.Width = marginF.Width < 0 ? 0 : marginF.Width;
            marginF.Height = marginF.Height < 0 ? 0 : marginF.Height;
            marginF.Left = marginF.Left < 0 ? 0 : marginF.Left;
            marginF.Top = marginF.Top < 0 ? 0 : marginF.Top;
            marginF.Right = marginF.Right < 0 ? 0 : marginF.Right;
            marginF.Bottom = marginF.Bottom < 0 ? 0 : marginF.Bottom;
            return marginF;
        }

        /// <summary>
        /// 获取PrintPageEventArgs对象下的PageSettings.Margins，单位为mm
        /// </summary>
        /// <param name="ev"></param>
        /// <returns></returns>
        public static Margins GetPageMargins(System.Drawing.Printing.PrintPageEventArgs ev)
        {
            // Same unit conversion as GetPhysicalMargins. For example, 850 bounds with 100 margins
            // on each side gives 215.9 − 25.4 − 25.4 = 165.1 mm of width. These values are not
            // clamped.
            float pageBoundsWidth_mm = ev.PageBounds.Width * 0.254f;
            float pageBoundsHeight_mm = ev.PageBounds.Height * 0.254f;
            float marginsLeft_mm = ev.PageSettings.Margins.Left * 0.254f;
            float marginsTop_mm = ev.PageSettings.Margins.Top * 0.254f;
            float marginsRight_mm = ev.PageSettings.Margins.Right * 0.254f;
            float marginsBottom_mm = ev.PageSettings.Margins.Bottom * 0.254f;

            Margins marginF = new Margins();
            marginF.Width = pageBoundsWidth_mm - marginsLeft_mm - marginsRight_mm;
            marginF.Height = pageBoundsHeight_mm - marginsTop_mm - marginsBottom_mm;
            marginF.Left = marginsLeft_mm;
            marginF.Top = marginsTop_mm;
            marginF.Right = marginsRight_mm;
            marginF.Bottom = marginsBottom_mm;
            return marginF;
        }
    }
}
