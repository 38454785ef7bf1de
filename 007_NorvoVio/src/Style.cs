/*
 * Parses CSS-like style text into typed fields used when drawing report elements. Add splits the
 * text into name:value pairs, and Set converts each pair: lengths to millimetres, font sizes to
 * points, colors through ColorTranslator, and alignments to StringAlignment. The shorthands
 * padding and border call Set again with the individual properties. Mark keeps the list that
 * Contains answers from, and a "null" value resets a field and removes its mark.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Text.RegularExpressions;

namespace NorvoVio
{
    /// <summary>
    /// 样式项的类型（与Style的字段同名）
    /// </summary>
    public enum StyleType
    {
        width, height,
        padding_left, padding_right, padding_top, padding_bottom,
        border, border_color, border_style,
        color, background_color,
        font_family, font_size, font_style,
        text_align, text_valign, text_formatflags, text_trimming
    }

    /// <summary>
    /// 元素的样式：解析“名称:值;”形式的样式文本，长度单位为mm（可写mm、cm、px、pt），字号单位为pt
    /// </summary>
    public class Style
    {
        /// <summary>
        /// The lengths below are in millimetres, as GetLength produces them; 0 is also the value
        /// after a null reset.
        /// </summary>
        public float width = 0;
        public float height = 0;
        public float padding_left = 0;
        public float padding_right = 0;
        public float padding_top = 0;
        public float padding_bottom = 0;
        public float border = 0;
        public Color border_color = Color.Black;
        public DashStyle border_style = DashStyle.Solid;
        public Color color = Color.Black;
        public Color background_color = Color.Transparent;
        /// <summary>
        /// Font name and size start from the page settings in the constructor; font_size is in
        /// points.
        /// </summary>
        public string font_family;
        public float font_size;
        public FontStyle font_style = FontStyle.Regular;
        public StringAlignment text_align = StringAlignment.Near;
        public StringAlignment text_valign = StringAlignment.Near;
        /// <summary>
        /// 0 means no StringFormatFlags are set; white-space:nowrap sets NoWrap.
        /// </summary>
        public StringFormatFlags text_formatflags = 0;
        public StringTrimming text_trimming = StringTrimming.Character;

        /// <summary>
        /// Holds each StyleType at most once, for items given a non-null value. PageNO, for
        /// example, uses Contains to apply its default alignment only when none was given.
        /// </summary>
        private List<StyleType> items = new List<StyleType>();

        /// <summary>
        /// 默认样式：字体、字号、颜色取页面设置（XmlHelper）
        /// </summary>
        public Style()
        {
            font_family = XmlHelper.FontName;
            font_size = XmlHelper.FontSize;
            // These values are captured now. Later changes to the page settings reach this style
            // only through a null reset, which reads them again.
            color = GetColor(XmlHelper.FontColor, Color.Black);
        }

        /// <summary>
        /// 是否指定了某一样式项
        /// </summary>
        public bool Contains(StyleType type)
        {
            return items.Contains(type);
        }

        /// <summary>
        /// 复制一份样式，供子元素继承
        /// </summary>
        public Style Copy()
        {
            Style s = (Style)this.MemberwiseClone();
            // MemberwiseClone would share the items list, so marks made on the copy would also
            // appear in the original; a new list prevents that. The other fields are value types
            // or strings, so the shallow copy is otherwise independent.
            s.items = new List<StyleType>(this.items);
            return s;
        }

        /// <summary>
        /// 加入样式文本，如“width:10mm;font-weight:bold;padding:null”，后加入的覆盖先加入的；值为null时恢复默认
        /// </summary>
        /// <param name="css">样式文本</param>
        public void Add(string css)
        {
            if (string.IsNullOrEmpty(css))
                return;
            foreach (string item in css.Split(';'))
            {
                int i = item.IndexOf(':');
                // Pieces without a colon, or with nothing before the colon, are skipped, such as
                // the empty piece after a trailing ';'.
                if (i <= 0)
                    continue;
                string name = item.Substring(0, i).Trim().ToLower();
                string value = item.Substring(i + 1).Trim();
                // An empty value is ignored rather than treated as a reset; only the word null
                // resets a field.
                if (value == "")
                    continue;
                // Set assigns directly, so in "width:10mm;width:2cm" the second entry wins and
                // width becomes 20.
                Set(name, value);
            }
        }

        #region 解析
        private void Set(string name, string value)
        {
            bool isNull = value.ToLower() == "null";
            // Names and most values are compared in lower case. The original value is kept for
            // colors and font family names.
            string v = value.ToLower();
            switch (name)
            {
                case "width":
                    width = isNull ? 0 : GetLength(v);
                    Mark(StyleType.width, isNull);
                    break;
                case "height":
                    height = isNull ? 0 : GetLength(v);
                    Mark(StyleType.height, isNull);
                    break;
                case "padding":
                    //一到四个长度；类样式中的空格已被去掉，如“1mm2mm”
                    List<string> p = new List<string>();
                    // Collects numbers with optional units. For example, "1mm2mm" gives 1mm and
                    // 2mm, so top and bottom become 1 and right and left become 2, following the
                    // one-to-four-value rule.
                    foreach (Match pm in Regex.Matches(v, @"[0-9.]+(mm|cm|px|pt)?"))
                        p.Add(pm.Value);
                    if (p.Count == 0)
                        p.Add("0");
                    float top = isNull ? 0 : GetLength(p[0]);
                    float right = isNull || p.Count < 2 ? top : GetLength(p[1]);
                    float bottom = isNull || p.Count < 3 ? top : GetLength(p[2]);
                    float left = isNull || p.Count < 4 ? right : GetLength(p[3]);
                    // Each side goes back through Set as a unitless millimetre string, which
                    // GetLength reads as mm. For null, the word itself is passed on, so every side
                    // resets and loses its mark. The padding shorthand itself is never marked.
                    Set("padding-top", isNull ? value : top.ToString(CultureInfo.InvariantCulture));
                    Set("padding-right", isNull ? value : right.ToString(CultureInfo.InvariantCulture));
                    Set("padding-bottom", isNull ? value : bottom.ToString(CultureInfo.InvariantCulture));
                    Set("padding-left", isNull ? value : left.ToString(CultureInfo.InvariantCulture));
                    break;
                case "padding-left":
                    padding_left = isNull ? 0 : GetLength(v);
                    Mark(StyleType.padding_left, isNull);
                    break;
                case "padding-right":
                    padding_right = isNull ? 0 : GetLength(v);
                    Mark(StyleType.padding_right, isNull);
                    break;
                case "padding-top":
                    padding_top = isNull ? 0 : GetLength(v);
                    Mark(StyleType.padding_top, isNull);
                    break;
                case "padding-bottom":
                    padding_bottom = isNull ? 0 : GetLength(v);
                    Mark(StyleType.padding_bottom, isNull);
                    break;
                case "border":
                    //如“1px solid black”；类样式中的空格已被去掉，如“0.2mmdashedred”
                    Match m = Regex.Match(v.Replace(" ", ""), @"^(?<w>[0-9.]+(mm|cm|px|pt)?)?(?<s>solid|dashed|dotted|dashdotdot|dashdot|none)?(?<c>.*)$");
                    // null or none only sets the width to 0; the style and color keep their
                    // earlier values.
                    if (isNull || m.Groups["s"].Value == "none")
                    {
                        Set("border-width", "0");
                        break;
                    }
                    if (m.Groups["w"].Success)
                        Set("border-width", m.Groups["w"].Value);
                    if (m.Groups["s"].Success)
                        Set("border-style", m.Groups["s"].Value);
                    if (m.Groups["c"].Value != "")
                        Set("border-color", m.Groups["c"].Value);
                    break;
                case "border-width":
                    border = isNull ? 0 : GetLength(v);
                    Mark(StyleType.border, isNull);
                    break;
                case "border-color":
                    // Text that is not a valid color keeps the previous border color.
                    border_color = isNull ? Color.Black : GetColor(value, border_color);
                    Mark(StyleType.border_color, isNull);
                    break;
                case "border-style":
                    // solid, null and any unknown word all give Solid.
                    switch (v)
                    {
                        case "dashed": border_style = DashStyle.Dash; break;
                        case "dotted": border_style = DashStyle.Dot; break;
                        case "dashdot": border_style = DashStyle.DashDot; break;
                        case "dashdotdot": border_style = DashStyle.DashDotDot; break;
                        default: border_style = DashStyle.Solid; break;
                    }
                    Mark(StyleType.border_style, isNull);
                    break;
                case "color":
                    // A null reset goes back to the page font color.
                    color = isNull ? GetColor(XmlHelper.FontColor, Color.Black) : GetColor(value, color);
                    Mark(StyleType.color, isNull);
                    break;
                case "background":
                case "background-color":
                    background_color = isNull ? Color.Transparent : GetColor(value, background_color);
                    Mark(StyleType.background_color, isNull);
                    break;
                case "font-family":
                    // Quotes around the family name are removed, and its case is kept.
                    font_family = isNull ? XmlHelper.FontName : value.Trim('\'', '"');
                    Mark(StyleType.font_family, isNull);
                    break;
                case "font-size":
                    font_size = isNull ? XmlHelper.FontSize : GetFontSize(v);
                    Mark(StyleType.font_size, isNull);
                    break;
                case "font-weight":
                    // bold or bolder sets the Bold bit. Any other value, including normal or null,
                    // clears it, and font_style is marked in either case.
                    SetFontStyle(FontStyle.Bold, v == "bold" || v == "bolder");
                    break;
                case "font-style":
                    SetFontStyle(FontStyle.Italic, v == "italic" || v == "oblique");
                    break;
                case "text-decoration":
                    // underline and line-through exclude each other, because setting one clears
                    // the other; any other value clears both.
                    SetFontStyle(FontStyle.Underline, v == "underline");
                    SetFontStyle(FontStyle.Strikeout, v == "line-through");
                    break;
                case "text-align":
                    text_align = GetAlignment(v);
                    Mark(StyleType.text_align, isNull);
                    break;
                case "vertical-align":
                case "text-valign":
                    text_valign = GetAlignment(v);
                    Mark(StyleType.text_valign, isNull);
                    break;
                case "white-space":
                    text_formatflags = v == "nowrap" ? StringFormatFlags.NoWrap : 0;
                    Mark(StyleType.text_formatflags, isNull);
                    break;
                case "text-overflow":
                    // ellipsis trims with an ellipsis, clip trims nothing, and any other value
                    // trims at a character.
                    text_trimming = v == "ellipsis" ? StringTrimming.EllipsisCharacter : (v == "clip" ? StringTrimming.None : StringTrimming.Character);
                    Mark(StyleType.text_trimming, isNull);
                    break;
            }
        }

        private void Mark(StyleType type, bool isNull)
        {
            // Removing first keeps each type in the list at most once; a null reset leaves it out.
            items.Remove(type);
            if (!isNull)
                items.Add(type);
        }

        private void SetFontStyle(FontStyle fs, bool on)
        {
            // Sets or clears a single bit and keeps the others: clearing Bold from Bold|Italic
            // leaves Italic.
            font_style = on ? (font_style | fs) : (font_style & ~fs);
            Mark(StyleType.font_style, false);
        }

        private static StringAlignment GetAlignment(string v)
        {
            switch (v)
            {
                // Vertical words are accepted too, so middle and bottom work for vertical-align.
                // top, left and unknown words give Near.
                case "center":
                case "middle":
                    return StringAlignment.Center;
                case "right":
                case "bottom":
                    return StringAlignment.Far;
                default:
                    return StringAlignment.Near;
            }
        }

        /// <summary>
        /// 长度转成mm：mm、cm、px（96dpi）、pt，无单位为mm
        /// </summary>
        public static float GetLength(string v)
        {
            v = v.Trim().ToLower();
            // At 96 dots per inch, 96px is 25.4mm, so 10px is about 2.65mm; 72pt is also 25.4mm.
            if (v.EndsWith("px"))
                return ParseFloat(v.Substring(0, v.Length - 2)) * 25.4f / 96f;
            if (v.EndsWith("pt"))
                return ParseFloat(v.Substring(0, v.Length - 2)) * 25.4f / 72f;
            if (v.EndsWith("cm"))
                return ParseFloat(v.Substring(0, v.Length - 2)) * 10f;
            if (v.EndsWith("mm"))
                return ParseFloat(v.Substring(0, v.Length - 2));
            // No unit means millimetres, and text that does not parse gives 0.
            return ParseFloat(v);
        }

        /// <summary>
        /// 字号转成pt：pt、px、mm，无单位为pt
        /// </summary>
        private static float GetFontSize(string v)
        {
            // Expects the value already lower-cased and trimmed, as Set passes it. For example,
            // 16px gives 12pt and 25.4mm gives 72pt.
            if (v.EndsWith("px"))
                return ParseFloat(v.Substring(0, v.Length - 2)) * 0.75f;
            if (v.EndsWith("mm"))
                return ParseFloat(v.Substring(0, v.Length - 2)) * 72f / 25.4f;
            if (v.EndsWith("pt"))
                return ParseFloat(v.Substring(0, v.Length - 2));
            return ParseFloat(v);
        }

        private static float ParseFloat(string v)
        {
            float f;
            // The invariant culture makes "0.5" parse the same on machines whose decimal separator
            // is a comma. A parse failure gives 0.
            return float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0;
        }

        /// <summary>
        /// 颜色：#rgb、#rrggbb或颜色名称
        /// </summary>
        public static Color GetColor(string value, Color defaultColor)
        {
            try
            {
                // Invalid text makes FromHtml throw, and a null value throws at Trim. Both cases,
                // and a result of Color.Empty, fall back to defaultColor.
                Color c = ColorTranslator.FromHtml(value.Trim());
                return c.IsEmpty ? defaultColor : c;
            }
            catch
            {
                return defaultColor;
            }
        }
        #endregion
    }
}
