/*
 * Turns an XML node into a report element according to its tag name, ignoring case; unknown tags
 * become Text. The static BaseAddress is copied into every Image created afterwards, so it must be
 * set before parsing.
 */
using System.Xml;

namespace NorvoVio
{
    /// <summary>
    /// 解析器：按节点名称创建报表元素
    /// </summary>
    public class Parser
    {
        private static string baseAddress = "";

        /// <summary>
        /// 图片所在的基础地址
        /// </summary>
        public static string BaseAddress
        {
            get { return baseAddress; }
            set { baseAddress = value; }
        }

        /// <summary>
        /// 创建节点对应的元素；非元素节点（注释、文本）返回不绘制任何内容的Element
        /// </summary>
        /// <param name="node">节点</param>
        /// <param name="parent">父元素</param>
        /// <returns></returns>
        public static Element CreateElement(XmlNode node, Element parent)
        {
            // Comments, text and other non-element nodes get a plain Element.
            if (node.NodeType != XmlNodeType.Element)
                return new Element();
            Element e = null;
            switch (node.Name.ToLower().Trim())
            {
                case "table":
                    e = new Table(node, parent);
                    break;
                case "image":
                    Image image = new Image(node, parent);
                    // A null base address is passed on as an empty string.
                    image.BaseAddress = baseAddress ?? "";
                    e = image;
                    break;
                case "line":
                    e = new Line(node, parent);
                    break;
                case "rectangle":
                    e = new Rect(node, parent);
                    break;
                case "caky":
                    e = new Caky(node);
                    break;
                case "pole":
                    e = new Pole(node);
                    break;
                case "linechart":
                    e = new Linechart(node);
                    break;
                default:
                    e = new Text(node, parent);
                    break;
            }
            // Caky and Pole, and Linechart, which derives from Pole, get no parent in their
            // constructors. Their start position is therefore taken from the parent's padding
            // here, and parent must be non-null for these tags.
            if (e is Caky || e is Pole)
            {
                //图表以节点自身解析样式，位置从父元素的内容区算起
                e.CurrentX = parent.PaddingX;
                e.CurrentY = parent.PaddingY;
            }
            return e;
        }
    }
}
