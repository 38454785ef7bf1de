/*
 * Static helpers used by every element to read its XML. They find attributes and child nodes by
 * name, and convert attribute text into sizes, integers, colours and line caps with defaults for
 * missing values. Each node name is lowercased and trimmed before it is compared with the
 * requested name, so callers must pass the name in lowercase for a match. When several attributes
 * or children match, the last one wins. A few static properties hold shared font defaults that any
 * caller can change.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;
namespace NorvoVio
{
    public class XmlHelper
    {
        /// <summary>
        /// Process-wide default font family, size and colour. Setting these affects every later
        /// reader.
        /// </summary>
        private static string _FontName = "微软雅黑";
        public static string FontName
        {
            get { return _FontName; }
            set { _FontName = value; }
        }
        private static int _FontSize = 12;
        public static int FontSize
        {
            get { return _FontSize; }
            set { _FontSize = value; }
        }
        private static string _FontColor = "Black";
        public static string FontColor
        {
            get { return _FontColor; }
            set { _FontColor = value; }
        }
        /// <summary>
        /// 判断该XML节点是否存在指定名称的属性
        /// </summary>
        /// <param name="xn">XmlNode类型XML节点</param>
        /// <param name="name">指定名称</param>
        /// <returns>若存在返回true，反之则false</returns>
        public static bool HasAttribute(System.Xml.XmlNode xn, string name)
        {
            bool isAtt = false;
            // Attribute names are lowercased and trimmed before the comparison, but name is not.
            // HasAttribute(xn, "Src") therefore never matches.
            foreach (XmlAttribute item in xn.Attributes)
            {
                if (item.Name.ToLower().Trim() == name) isAtt = true;
            }
            return isAtt;
        }
        /// <summary>
        /// 判断该XML节点是否存在指定名称的子节点
        /// </summary>
        /// <param name="xn">XmlNode类型XML节点</param>
        /// <param name="name">指定名称</param>
        /// <returns>若存在返回true，反之则false</returns>
        public static bool isChildNode(System.Xml.XmlNode xn, string name)
        {
            bool isChildNodes = false;
            foreach (XmlNode item in xn.ChildNodes)
            {
                if (item.Name.ToLower().Trim() == name) isChildNodes = true;
            }
            return isChildNodes;
        }
        /// <summary>
        /// 获取该XML节点中指定名称的属性值
        /// </summary>
        /// <param name="xn">XmlNode类型XML节点</param>
        /// <param name="name">指定名称</param>
        /// <returns>相应属性的值</returns>
        public static string GetAttText(XmlNode xn, string name)
        {
            // The value, not just the name, is lowercased and trimmed. Callers receive "true",
            // "1.5cm", or a lowercased path. The result is null when the attribute is missing.
            string textValue = null;
            foreach (XmlAttribute item in xn.Attributes)
            {
                if (item.Name.ToLower().Trim() == name)
                {
                    textValue = item.InnerText.ToLower().Trim();
                }
            }
            return textValue;
        }
        /// <summary>
        /// 获取该XML节点中指定名称的边框颜色
        /// </summary>
        /// <param name="xn">XmlNode类型XML节点</param>
        /// <param name="name">指定名称</param>
        /// <returns>边框颜色</returns>
        public static Color GetBorderColor(XmlNode xn, string name)
        {
            string textValue = GetAttText(xn, name);
            // A missing attribute falls back to the named colour Black.
            if (textValue == null) textValue = "Black";
            return Color.FromName(textValue);
        }
        /// <summary>
        /// 获取该XML节点中指定名称的尺寸
        /// </summary>
        /// <param name="xn">XmlNode类型XML节点</param>
        /// <param name="name">指定名称</param>
        /// <returns>尺寸</returns>
        public static float GetDot(XmlNode xn, string name)
        {
            string textValue = GetAttText(xn, name);
            // A missing attribute becomes "0", so the size is 0 mm. Present text goes through
            // Element.Getmm, which understands cm and mm suffixes.
            if (textValue == null) textValue = "0";
            return Element.Getmm(textValue);
        }
        /// <summary>
        /// 获取该XML节点中指定名称的整数类型值
        /// </summary>
        /// <param name="xn">XmlNode类型XML节点</param>
        /// <param name="name">指定名称</param>
        /// <returns>整数类型值</returns>
        public static int GetInt(XmlNode xn, string name)
        {
            string textValue = GetAttText(xn, name);
            if (textValue == null) textValue = "0";
            // A missing attribute gives 0. Present text must be a plain integer, otherwise
            // int.Parse throws.
            return int.Parse(textValue);
        }
        /// <summary>
        /// 获取端帽类型
        /// </summary>
        /// <param name="xn"></param>
        /// <param name="name"></param>
        /// <param name="Default"></param>
        /// <returns></returns>
        public static System.Drawing.Drawing2D.LineCap GetLineCap(XmlNode xn, string name, System.Drawing.Drawing2D.LineCap Default)
        {
            // Empty, missing or unrecognised values return the caller's Default. This overload is
            // the same as the one below except for that default.
            string textValue = GetAttText(xn, name);
            if (textValue == null || textValue.Trim() == "") return Default;
            switch (textValue.Trim())
            {
                case "anchormask": return System.Drawing.Drawing2D.LineCap.AnchorMask;
                case "arrowanchor": return System.Drawing.Drawing2D.LineCap.ArrowAnchor;
                case "custom": return System.Drawing.Drawing2D.LineCap.Custom;
                case "diamondanchor": return System.Drawing.Drawing2D.LineCap.DiamondAnchor;
                case "flat": return System.Drawing.Drawing2D.LineCap.Flat;
                case "noanchor": return System.Drawing.Drawing2D.LineCap.NoAnchor;
                case "round": return System.Drawing.Drawing2D.LineCap.Round;
                case "roundanchor": return System.Drawing.Drawing2D.LineCap.RoundAnchor;
                case "square": return System.Drawing.Drawing2D.LineCap.Square;
                case "squareanchor": return System.Drawing.Drawing2D.LineCap.SquareAnchor;
                case "triangle": return System.Drawing.Drawing2D.LineCap.Triangle;
            }
            return Default;
        }
        /// <summary>
        /// 获取端帽类型
        /// </summary>
        /// <param name="xn"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static System.Drawing.Drawing2D.LineCap GetLineCap(XmlNode xn, string name)
        {
            string textValue = GetAttText(xn, name);
            // Empty, missing or unrecognised values fall back to Square.
            if (textValue == null || textValue.Trim() == "") return System.Drawing.Drawing2D.LineCap.Square;
            switch (textValue.Trim())
            {
                case "anchormask": return System.Drawing.Drawing2D.LineCap.AnchorMask;
                case "arrowanchor": return System.Drawing.Drawing2D.LineCap.ArrowAnchor;
                case "custom": return System.Drawing.Drawing2D.LineCap.Custom;
                case "diamondanchor": return System.Drawing.Drawing2D.LineCap.DiamondAnchor;
                case "flat": return System.Drawing.Drawing2D.LineCap.Flat;
                case "noanchor": return System.Drawing.Drawing2D.LineCap.NoAnchor;
                case "round": return System.Drawing.Drawing2D.LineCap.Round;
                case "roundanchor": return System.Drawing.Drawing2D.LineCap.RoundAnchor;
                case "square": return System.Drawing.Drawing2D.LineCap.Square;
                case "squareanchor": return System.Drawing.Drawing2D.LineCap.SquareAnchor;
                case "triangle": return System.Drawing.Drawing2D.LineCap.Triangle;
            }
            return System.Drawing.Drawing2D.LineCap.Square;
        }
        /// <summary>
        /// 获取XmlDocument的根节点
        /// </summary>
        /// <param name="xdoc">XmlDocument类型的XML文档实例</param>
        /// <param name="name">预指定的名称</param>
        /// <returns></returns>
        public static XmlNode GetRootNode(XmlDocument xdoc, string name)
        {
            XmlNode xn = null;
            // Non-element children of the document are skipped. Any element with a different name
            // throws, and the result is null only when the document has no element at all.
            foreach (XmlNode item in xdoc.ChildNodes)
            {
                //xml声明、注释、处理指令等不是根节点
                if (item.NodeType != XmlNodeType.Element)
                    continue;
                if (item.Name.ToLower().Trim() == name)
                {
                    xn = item;
                }
                else
                {
                    throw (new Exception("找不到根节点" + name + "，请检查语法！"));
                }
            }
            return xn;
        }
        /// <summary>
        /// 获取该XML节点的符合某一指定名称的子节点集合
        /// </summary>
        /// <param name="xn">XmlNode类型XML节点</param>
        /// <param name="name">指定名称</param>
        /// <returns>子节点集合</returns>
        public static XmlNode GetChildNode(XmlNode xn, string name)
        {
            XmlNode xn1 = null;
            // Returns a single node: the last child whose name matches, or null when none matches.
            foreach (XmlNode item in xn.ChildNodes)
            {
                if (item.Name.ToLower().Trim() == name)
                {
                    xn1 = item;
                }
            }
            return xn1;
        }
        /// <summary>
        /// 获取该XML节点的符合某一指定名称的子节点集合
        /// </summary>
        /// <param name="xn">XmlNode类型XML节点</param>
        /// <param name="name">指定名称</param>
        /// <returns>子节点集合</returns>
        public static List<XmlNode> GetChildNodes(XmlNode xn, string name)
        {
            // Returns every matching child in document order. The list is empty, never null, when
            // there are no matches.
            List<XmlNode> xnl = new List<XmlNode>();
            foreach (XmlNode item in xn.ChildNodes)
            {
                if (item.Name.ToLower().Trim() == name)
                {
                    xnl.Add(item);
                }
            }
            return xnl;
        }
        /// <summary>
        /// 获取该XML节点的符合某一指定名称的子节点InnerText值
        /// </summary>
        /// <param name="xn">XmlNode类型XML节点</param>
        /// <param name="name">指定名称</param>
        /// <returns>子节点文本</returns>
        public static string GetChildNodeText(XmlNode xn, string name)
        {
            string TextValue = null;
            foreach (XmlNode item in xn.ChildNodes)
            {
                if (item.Name.ToLower().Trim() == name)
                {
                    // Returns InnerText as-is, not trimmed or lowercased, unlike GetAttText. When
                    // several children match, the last one wins. The result is null when no child
                    // matches.
                    TextValue = item.InnerText;
                }
            }
            return TextValue;
        }
    }
}
