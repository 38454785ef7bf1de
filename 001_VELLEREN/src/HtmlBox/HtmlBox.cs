/*
 * Cleans HTML strings with regular expressions and provides an editor user control that keeps its
 * content in hidden form fields. FilterChar's static methods each take a string and return a
 * rewritten copy: FilterScript removes script-bearing elements and attributes, and FilterHTML
 * strips the markup Word adds when pasting, passing style blocks, tags and paragraphs through
 * match evaluators. HtmlBox syncs its edit mode between ViewState and a hidden field on every
 * load, then registers per-instance JavaScript. That script copies the content field into the
 * editing surface and writes it back on blur. Server code reads the raw content through Text or a
 * cleaned copy through FilterText, which chains FilterHTML and FilterScript.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using seltevio = VELLEREN.swq;

namespace VELLEREN.HtmlBox
{
    /// <summary>
    /// 过滤非法脚本
    /// </summary>
    public class FilterChar
    {
        #region 过滤脚本
        /// <summary>
        /// Runs four regex passes and then a tag-by-tag attribute pass. Each pass works on the
        /// previous pass's output, so the order decides what later patterns can still see. A null
        /// content makes Regex.Replace throw ArgumentNullException.
        /// </summary>
        public static string FilterScript(string content)
        {
            content = System.Text.RegularExpressions.Regex.Replace(content, "epression\\(.*\\);?", "", System.Text.RegularExpressions.RegexOptions.Singleline);//css表达式 
            // Removes an href or src attribute whose value starts with javascript: or vbscript:,
            // whether double-quoted, single-quoted or unquoted. The (?=>) lookahead needs '>'
            // right after the attribute, so only the last attribute in a tag matches: <a
            // href="javascript:f()"> becomes <a>.
            content = System.Text.RegularExpressions.Regex.Replace(content, @"\s*(href|src)\s*=\s*(""\s*(javascript|vbscript):[^""]+""|'\s*(javascript|vbscript):[^']+'|(javascript|vbscript):[^\s]+)\s*(?=>)", "", System.Text.RegularExpressions.RegexOptions.Singleline);//过滤非法的脚本
            // The lookbehind (?<=<[^>]*) only accepts an on... attribute that sits inside an open
            // tag, and the value may be double-quoted, single-quoted or bare. For example, <img
            // src=a.png onerror="x()"> becomes <img src=a.png>, because the trailing lookahead
            // sees '>'.
            content = System.Text.RegularExpressions.Regex.Replace(content, @"\s*\bon[a-z]+\s*=(?<=<[^>]*)\s*(""[^""]+""|'[^']+'|[^\s>]+)\s*(?=[\s/>])", "", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);//正则表达式过滤html中以on开头脚本，如onclick,onmouseover等 
            // Drops whole script, link, style and iframe elements together with their content and
            // any whitespace after them. The \1 back-reference forces the closing tag name to
            // equal the opening one, and the lazy .*? stops at the first such closing tag. An
            // element with no closing tag is not matched.
            content = System.Text.RegularExpressions.Regex.Replace(content, @"<(script|link|style|iframe).*?</\1>\s*", "", System.Text.RegularExpressions.RegexOptions.Singleline);
            // The attribute pass runs last, on the tags that survived the element removal above.
            content = StripScriptAttributesFromTags(content);
            return content;
        }
        #endregion
        #region 过滤 html 中的 javascript
        /// <summary>
        /// Builds the attribute pattern from the event-name list and lets StripAttributesHandler
        /// decide, tag by tag, what replaces each match.
        /// </summary>
        private static string StripScriptAttributesFromTags(string content)
        {
            // The alternation spells out the event attributes: onblur, onchange, onclick,
            // ondblclick, onfocus, onkeypress, onkeydown, onkeyup, onmousedown, onmouseup, onload,
            // onunload, onmousemove, onmouseout, onmouseover, onreset, onselect and onsubmit.
            string sAttrs = "on(blur|c(hange|lick)|dblclick|focus|keypress|(key|mouse)(down|up)|(un)?load|mouse(move|o(ut|ver))|reset|s(elect|ubmit))";
            // (?inx) turns on IgnoreCase, ExplicitCapture and IgnorePatternWhitespace. Under
            // ExplicitCapture only named groups are numbered, so (\3) is delim and the closing
            // quote must equal the opening one. Each step of the atomic repeat consumes either one
            // event or javascript href attribute, or one non-'>' character. A match therefore
            // spans a whole tag, and \s+ after the name skips tags without attributes such as
            // <br>.
            string sAttrPatt = string.Format(@"(?inx)<(\w+)\s+(?>(?'attribute'(?'attributeName'{0})\s*=\s*(?'delim'['""]?)(?'attributeValue'[^'"">]+)(\3))|(?'attribute'(?'attributeName'href)\s*=\s*(?'delim'['""]?)(?'attributeValue'javascript[^'"">]+)(\3))|[^>])*>", sAttrs);
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(sAttrPatt);
            // Every tag the pattern matches is replaced by whatever StripAttributesHandler returns
            // for it.
            return re.Replace(content, new System.Text.RegularExpressions.MatchEvaluator(StripAttributesHandler));
        }
        /// <summary>
        /// Receives one whole tag. A group that captured several times reports its last capture in
        /// Value, so the text removed is the last event or javascript href attribute found in that
        /// tag. string.Replace then deletes every occurrence of that text within the tag.
        /// </summary>
        private static string StripAttributesHandler(System.Text.RegularExpressions.Match m)
        {
            if (m.Groups["attribute"].Success)
            {
                // For <a href=x onclick="f()">, the attribute capture is onclick="f()" and the tag
                // comes back as <a href=x >.
                return m.Value.Replace(m.Groups["attribute"].Value, "");
            }
            else
            {
                // Tags in which neither attribute alternative matched are returned unchanged.
                return m.Value;
            }
        }
        #endregion
        #region 过滤a标签中的脚本
        /// <summary> 
        /// 过滤a标签中的脚本
        /// </summary> 
        public static string FilterAHrefScript(string content)
        {
            // Matches a space, href, anything up to '=', optional spaces and a double-quoted value
            // starting with javascript:. So <a href="javascript:go()"> becomes <a>, while
            // single-quoted or unquoted values are not matched.
            string str = " href[^=]*= *\" *javascript *:[^\"]*\"";
            return System.Text.RegularExpressions.Regex.Replace(content, str, string.Empty, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }
        #endregion
        #region 过滤Src
        /// <summary> 
        /// 过滤src中引用的脚本
        /// </summary> 
        public static string FilterSrc(string content)
        {
            // The attribute must follow a space and end in a quote. For <img src="a.js">, [^.]+
            // takes 'a', the dot takes '.', and the extension and closing quote complete the
            // match, leaving <img>.
            string str = " src *= *['\"]?[^.]+.(js|vbs|asp|aspx|php|jsp)['\"]";
            return System.Text.RegularExpressions.Regex.Replace(content, str, "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }
        #endregion
        #region 过滤Html
        /// <summary> 
        /// 过滤Html
        /// </summary> 
        public static string FilterHtml(string content)
        {
            // FilterScript runs first so that script and style elements vanish together with their
            // text. The tag pattern then removes only the tags themselves: <p>hi <b>you</b></p>
            // becomes 'hi you'.
            string SIscript = FilterScript(content);
            string str = "<[^>]*>";
            return System.Text.RegularExpressions.Regex.Replace(SIscript, str, string.Empty, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }
        #endregion
        #region 过滤Object
        /// <summary> 
        /// 过滤Object
        /// </summary> 
        public static string FilterObject(string content)
        {
            // The inline (?i) and the IgnoreCase option both make the match case-insensitive. One
            // match must contain both an opening and a closing Object tag, so a lone opening tag
            // is left in place.
            string str = "(?i)<Object([^>])*>(w|W)*</Object([^>])*>";
            return System.Text.RegularExpressions.Regex.Replace(content, str, string.Empty, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }
        #endregion
        #region 过滤Iframe
        /// <summary> 
        /// 过滤Iframe
        /// </summary> 
        public static string FilterIframe(string content)
        {
            // Same shape as FilterObject: both an opening and a closing Iframe tag are needed in
            // one match.
            string str = "(?i)<Iframe([^>])*>(w|W)*</Iframe([^>])*>";
            return System.Text.RegularExpressions.Regex.Replace(content, str,
            string.Empty, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }
        #endregion
        #region 过滤Frameset
        /// <summary> 
        /// 过滤Frameset
        /// </summary> 
        public static string FilterFrameset(string content)
        {
            // Same shape as FilterObject, applied to Frameset tags.
            string str = "(?i)<Frameset([^>])*>(w|W)*</Frameset([^>])*>";
            return System.Text.RegularExpressions.Regex.Replace(content, str,
            string.Empty, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }
        #endregion
        #region 屏蔽脏字的表达式
        #region FilterBadWords 屏蔽脏字的方法
        /// <summary>
        /// Masks text matching each configured pattern with asterisks, applying the patterns one
        /// after another to the same string.
        /// </summary>
        private static string FilterBadWords(string chkStr)
        {
            // A '#'-separated list of regular expressions; each piece becomes one pattern in the
            // loop below.
            string StrWords = "";
            // Empty input returns at once without building any regex.
            if (chkStr == "")
            {
                return "";
            }
            string[] regExStrMingans;
            // Split keeps every piece, and Trim below removes the spaces around each one before it
            // is used as a pattern.
            regExStrMingans = StrWords.Split('#');

            int nLen;
            string strMatch;

            // A reused buffer for the mask; it is emptied after every pattern so that stars never
            // carry over between patterns.
            System.Text.StringBuilder filterStars = new System.Text.StringBuilder();
            for (int i = 0; i < regExStrMingans.Length; i++)
            {
                strMatch = regExStrMingans[i].ToString().Trim();
                string exp = strMatch;
                // Multiline, IgnoreCase and Singleline are passed to both this Match and the
                // Replace below, so the two calls agree on what matches.
                System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(exp, System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
                System.Text.RegularExpressions.Match mc = r.Match(chkStr);
                if (mc.Success)
                {
                    nLen = mc.Value.Length;
                    // The mask length comes from the first match only, and Replace writes that
                    // same mask over every match: if the first match is 'abc', each match becomes
                    // '***'.
                    filterStars.Insert(0, "*", nLen);
                    string rp = filterStars.ToString();
                    chkStr = System.Text.RegularExpressions.Regex.Replace(chkStr, exp, rp, System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
                }
                // The buffer is cleared on every iteration, whether or not the pattern matched.
                filterStars.Remove(0, filterStars.Length);
            }
            return chkStr;
        }
        #endregion


        #region FilterAll 返回字符串内容被过滤后的值
        /// <summary> 
        /// 返回字符串内容被过滤后的值
        /// </summary> 
        public static string FilterAll(string content)
        {
            //过滤html
            content = FilterHtml(content);
            //过滤Script
            content = FilterScript(content);
            //过滤a标签中的Script
            content = FilterAHrefScript(content);
            //过滤Object
            content = FilterObject(content);
            //过滤Iframe
            content = FilterIframe(content);
            //过滤Frameset
            content = FilterFrameset(content);
            //过滤Src
            content = FilterSrc(content);
            //屏蔽脏字
            content = FilterBadWords(content);
            // FilterHtml runs first, so the later passes work on text whose tags are already
            // stripped; FilterBadWords comes last.
            return content;
        }
        #endregion 
        #endregion
        #region 过滤word粘贴过来的Html

        #region 过滤word粘贴过来的Html
        /// <summary>
        /// 过滤word粘贴过来的Html
        /// </summary>
        public static string FilterHTML(string html)
        {
            #region
            //清理<html>节点里面的Lang属性：

            html = System.Text.RegularExpressions.Regex.Replace(
             html,
             @"<html[^>]*>",
             "<html>",
             System.Text.RegularExpressions.RegexOptions.Singleline);

            //清理word中自动生成的meta：
            html = html.Replace(@"<meta name=ProgId content=Word.Document>" + "\r\n", "");

            //清理<link>节点：
            html = System.Text.RegularExpressions.Regex.Replace(
             html,
             @"(?i)<link[^>]+>",
             "",
             System.Text.RegularExpressions.RegexOptions.Singleline);
            //清理Word中的无用MSO格式

            //还原Word的list-style

            html = System.Text.RegularExpressions.Regex.Replace(
             html,
             @"(?i)<!-*\[if !supportLists\]>(.*?)<!\[endif\]-*>",
             "$1",
             System.Text.RegularExpressions.RegexOptions.Singleline);

            // A balancing-group pattern. The start and each nested opening push onto n, and each
            // endif pops it. (?(n)(?!)) fails while openings are still unclosed, so a match runs
            // from an opening conditional comment to its own endif even when others are nested
            // inside.
            string ifRegexStr =
             string.Format(
              @"(?<start>{0})(?<body>(?>{1}(?<n>)|{2}(?<-n>)|(?!{1}|{2}).)*(?(n)(?!)))(?<end>{2})",
              @"<!-*\[if [^\]]+\]>",
              @"<!-*\[if [^\]]+\]>",
              @"<!\[endif\]-*>");
            // Removes each conditional block together with everything inside it. For example,
            // <!--[if gte mso 9]><xml>...</xml><![endif]--> disappears entirely. The supportLists
            // blocks were unwrapped by the pass above, so their list markers survive this step.
            html = System.Text.RegularExpressions.Regex.Replace(
             html,
             ifRegexStr,
             "",
             System.Text.RegularExpressions.RegexOptions.Singleline);


            //替换不必要的样式项目

            html = System.Text.RegularExpressions.Regex.Replace(
             html,
             @"(?i)<style[^>]*>.*?</style>",
             new System.Text.RegularExpressions.MatchEvaluator(CSSProperty),
             System.Text.RegularExpressions.RegexOptions.Singleline);

            // Sends every tag not starting with '!' (so not comments or doctype) to Property,
            // closing tags included. At least two characters must sit between '<' and '>', so <p>
            // and <b> skip Property. The style blocks were already cleaned by CSSProperty.
            html = System.Text.RegularExpressions.Regex.Replace(
             html,
             @"(?i)<[^!][^>]+>",
             new System.Text.RegularExpressions.MatchEvaluator(Property),
             System.Text.RegularExpressions.RegexOptions.Singleline);

            //清理杂乱无意义的标记（如：<v:>、</o:>、<st1:>）：

            html = System.Text.RegularExpressions.Regex.Replace(
             html,
             "<v:[^>]+>",
             "",
             System.Text.RegularExpressions.RegexOptions.Singleline);

            // Each Office namespace prefix is removed with separate passes for opening and closing
            // tags. Only the tags go; the text between them stays.
            html = System.Text.RegularExpressions.Regex.Replace(
             html,
             @"</v:[^>]+>",
             "",
             System.Text.RegularExpressions.RegexOptions.Singleline);

            // Opening tags with the w: prefix; the next pass takes their closing tags.
            html = System.Text.RegularExpressions.Regex.Replace(
             html,
             @"<w:[^>]+>",
             "",
             System.Text.RegularExpressions.RegexOptions.Singleline);

            html = System.Text.RegularExpressions.Regex.Replace(
             html,
             @"</w:[^>]+>",
             "",
             System.Text.RegularExpressions.RegexOptions.Singleline);

            // With the o: passes, <o:p>&nbsp;</o:p> leaves just &nbsp;.
            html = System.Text.RegularExpressions.Regex.Replace(
             html,
             "<o:[^>]+>",
             "",
             System.Text.RegularExpressions.RegexOptions.Singleline);

            html = System.Text.RegularExpressions.Regex.Replace(
             html,
             @"</o:[^>]+>",
             "",
             System.Text.RegularExpressions.RegexOptions.Singleline);

            // Opening tags with the m: prefix; the next pass takes their closing tags.
            html = System.Text.RegularExpressions.Regex.Replace(
             html,
             "<m:[^>]+>",
             "",
             System.Text.RegularExpressions.RegexOptions.Singleline);

            html = System.Text.RegularExpressions.Regex.Replace(
             html,
             @"</m:[^>]+>",
             "",
             System.Text.RegularExpressions.RegexOptions.Singleline);

            // Opening tags with the st1: prefix; the next pass takes their closing tags.
            html = System.Text.RegularExpressions.Regex.Replace(
             html,
             "<st1:[^>]+>",
             "",
             System.Text.RegularExpressions.RegexOptions.Singleline);

            html = System.Text.RegularExpressions.Regex.Replace(
             html,
             @"</st1:[^>]+>",
             "",
             System.Text.RegularExpressions.RegexOptions.Singleline);

            //首先清理空的没有意义的span

            html = ClearSpan(html);




            // Runs after ClearSpan, so bold tags that span removal left empty are dropped too:
            // <b><span></span></b> becomes <b></b> and then nothing. Only whitespace may sit
            // between the tags.
            html =
             System.Text.RegularExpressions.Regex.Replace(
              html,
              @"(?i)<b[^>]*>\s*</b>",
              "",
              System.Text.RegularExpressions.RegexOptions.Singleline);


            //最后替换所有的<p>标记

            html =
             System.Text.RegularExpressions.Regex.Replace(
              html,
              @"(?i)<p(?<property>.*?)>(?<body>.*?)</p>",
              new System.Text.RegularExpressions.MatchEvaluator(PProperty),
              System.Text.RegularExpressions.RegexOptions.Singleline);
            #endregion

            // None of these steps removes script elements or event attributes; FilterText applies
            // FilterScript to this result afterwards.
            return html;
        }
        #endregion
        #region CSSProperty 清除style内的MSO样式
        /// <summary>

        /// 清除style内的MSO样式

        /// </summary>
        private static string CSSProperty(System.Text.RegularExpressions.Match m)
        {
            // m.Value is the whole style element, opening and closing tags included.
            string resultValue = m.Value;

            // Deletes each mso- declaration up to the next ';' or quote, together with its ';'. So
            // 'p {mso-style-name:Normal; margin:0}' becomes 'p { margin:0}'.
            resultValue =
             System.Text.RegularExpressions.Regex.Replace(
              resultValue,
              @"mso-[a-z\-]+\:[^;']+;?",
              "",
              System.Text.RegularExpressions.RegexOptions.Singleline);

            // Collapses a carriage return, any whitespace (including further line breaks) and a
            // line feed into one CRLF, so the blank lines left by removed declarations shrink to
            // one line break.
            resultValue =
             System.Text.RegularExpressions.Regex.Replace(
              resultValue,
              @"\r\s*\n",
              "\r\n",
              System.Text.RegularExpressions.RegexOptions.Singleline);

            // Runs of spaces left by the removals collapse to a single space.
            resultValue =
             System.Text.RegularExpressions.Regex.Replace(
              resultValue,
              @" +",
              " ",
              System.Text.RegularExpressions.RegexOptions.Singleline);

            return resultValue;
        }
        #endregion
        #region Property
        /// <summary>

        /// 清理Style方法
        /// </summary>
        private static string Property(System.Text.RegularExpressions.Match m)
        {
            // m.Value is a single tag, from '<' to the first '>'.
            string resultValue = m.Value;


            // Line breaks inside the tag become spaces first, so the later patterns see the whole
            // tag on one line.
            resultValue =
             System.Text.RegularExpressions.Regex.Replace(
              resultValue,
              @"\r\s*\n",
              " ", System.Text.RegularExpressions.RegexOptions.Singleline);

            // Same mso- removal as in CSSProperty. For <p class=MsoNormal
            // style='mso-margin-top-alt:auto'>, it leaves style=''.
            resultValue =
             System.Text.RegularExpressions.Regex.Replace(
              resultValue,
              @"mso-[a-z\-]+\:[^;']+;?",
              "",
              System.Text.RegularExpressions.RegexOptions.Singleline);

            // Removes a line-height given as a one- or two-digit percentage, such as
            // 'line-height:90%;'. A value like 150% does not match, because the percent sign must
            // follow the digits directly.
            resultValue =
             System.Text.RegularExpressions.Regex.Replace(
              resultValue,
              @"line-height:\s*\d{1,2}%;?",
              "",
              System.Text.RegularExpressions.RegexOptions.Singleline);


            // Drops a single-quoted style left empty by the removals above. The MsoNormal example
            // ends as <p class=MsoNormal>.
            resultValue =
             System.Text.RegularExpressions.Regex.Replace(
              resultValue,
              @" style=' *'",
              "",
              System.Text.RegularExpressions.RegexOptions.Singleline);

            // Collapses the double spaces that the removals leave inside the tag.
            resultValue =
             System.Text.RegularExpressions.Regex.Replace(
              resultValue,
              @" +",
              " ",
              System.Text.RegularExpressions.RegexOptions.Singleline);

            // Removes the v:shapes attribute with its double-quoted value; the lazy (.*?) stops at
            // the first closing quote.
            resultValue =
             System.Text.RegularExpressions.Regex.Replace(
              resultValue,
              "v:shapes=\"(.*?)\"",
              "",
              System.Text.RegularExpressions.RegexOptions.Singleline);
            return resultValue;
        }

        #endregion
        #region PProperty
        /// <summary>

        /// 清理<p>标记里面的冗余信息MSO
        /// </summary>
        private static string PProperty(System.Text.RegularExpressions.Match m)
        {
            // property is everything between '<p' and the first '>', so it holds the paragraph's
            // attributes.
            string property = m.Groups["property"].Value;
            string resultValue = m.Value;

            // Only a letter-only value written directly after the colon is picked up.
            // 'vertical-align:middle' matches, while '10px' or a space after the colon does not.
            System.Text.RegularExpressions.Match temp_m =
             System.Text.RegularExpressions.Regex.Match(
              property,
              @"vertical-align:(?<value>[a-zA-Z]+)",
              System.Text.RegularExpressions.RegexOptions.Singleline);

            if (temp_m.Success)
            {
                // Every img inside the paragraph gets the alignment as a leading style attribute.
                // <p style='vertical-align:middle'><img src=x></p> becomes <p
                // style='vertical-align:middle'><img style="vertical-align:middle;" src=x></p>;
                // the paragraph tag itself is kept.
                resultValue =
                 System.Text.RegularExpressions.Regex.Replace(
                  resultValue,
                  @"<img ",
                  string.Format(@"<img style=""vertical-align:{0};"" ", temp_m.Groups["value"].Value),
                  System.Text.RegularExpressions.RegexOptions.Singleline);
            }


            return resultValue;
        }
        #endregion
        #region ClearSpan 清除多余Span
        /// <summary>

        /// 清除span内的span标记
        /// </summary>
        public static string ClearSpan(string input)
        {
            // Unwraps only attribute-less spans (<span> or <span  >). The balancing groups end the
            // body at the span's own closing tag, so <span>a<span style=x>b</span></span> becomes
            // a<span style=x>b</span>. The loop repeats because unwrapping one span can expose
            // another bare span that Replace had already passed.
            while (System.Text.RegularExpressions.Regex.IsMatch(input,
              @"(?<start><span *>)(?<body>(?><span[^>]*>(?<n>)|</span>(?<-n>)|(?!<span[^>]*>|</span>).)*(?(n)(?!)))(?<end></span>)",
              System.Text.RegularExpressions.RegexOptions.Singleline))
            {
                // $2 is the body group: start, body, n and end are numbered 1 to 4, and the
                // pattern has no other capturing groups.
                input =
                  System.Text.RegularExpressions.Regex.Replace(
                  input,
                  @"(?<start><span *>)(?<body>(?><span[^>]*>(?<n>)|</span>(?<-n>)|(?!<span[^>]*>|</span>).)*(?(n)(?!)))(?<end></span>)",
                  "$2",
                  System.Text.RegularExpressions.RegexOptions.Singleline);
            }
            // Second loop: spans holding only whitespace are removed until none remain, since
            // removing an inner empty span can leave its outer span empty. For example,
            // <span><span> </span></span> shrinks to ' ' in two passes.
            while (System.Text.RegularExpressions.Regex.IsMatch(input,
              @"<span[^>]*>\s*</span>",
              System.Text.RegularExpressions.RegexOptions.Singleline))
            {
                // $2 is the whitespace between the tags, so <span class=x> </span> becomes ' '.
                input =
                  System.Text.RegularExpressions.Regex.Replace(
                   input,
                  @"<span([^>]*)>(\s*)</span>",
                  "$2",
                  System.Text.RegularExpressions.RegexOptions.Singleline);

            }
            return input;
        }
        #endregion 
        #endregion
    }

    /// <summary>
    /// Editor user control whose state lives in ViewState and two hidden inputs, with the
    /// client-side behaviour emitted as registered script.
    /// </summary>
    public class HtmlBox : System.Web.UI.UserControl
    {
        /// <summary>
        /// Outer container. It carries the size and background colour, and the data-url attribute
        /// set in Page_Load.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlGenericControl div_editParent;
        protected System.Web.UI.HtmlControls.HtmlGenericControl div_border;
        protected System.Web.UI.HtmlControls.HtmlGenericControl div_header;
        protected System.Web.UI.HtmlControls.HtmlGenericControl div_edit;
        /// <summary>
        /// Editing surface. The client script receives it as {1} and treats it as a window, reading
        /// web.document and web.window.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlGenericControl HtmlEdit;
        protected System.Web.UI.HtmlControls.HtmlGenericControl div_footer;
        protected System.Web.UI.HtmlControls.HtmlGenericControl BtnDesign;
        protected System.Web.UI.HtmlControls.HtmlGenericControl BtnSource;
        /// <summary>
        /// Holds the editor's HTML between postbacks. The client script loads it into the editing
        /// surface and writes it back on blur; Text and FilterText read it.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputHidden hidContent;
        /// <summary>
        /// Holds 'design' or 'source'. The client Design and Source functions set it, and Page_Load
        /// reads it on postback to restore EditMode.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputHidden hidMode;

  

        #region 页面生命周期
        /// <summary>
        /// Page_Load restores the mode, sets button states and attributes, then registers CSS and
        /// script. It runs on every request, postbacks included.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {

            // 在此处放置加载页的用户代码

            if (!IsPostBack)
            {
                // First request: EditMode (Design unless set) seeds the hidden field that the
                // client script reads.
                if (this.EditMode == EditMode.Design) { hidMode.Value = "design"; }
                else { hidMode.Value = "source"; }
            }

            if (IsPostBack)
            {
                // Postback: the hidden field, possibly switched in the browser, decides the mode.
                // Any value other than 'design' means Source.
                if (hidMode.Value == "design")
                { this.EditMode = EditMode.Design; }
                else { this.EditMode = EditMode.Source; }

            }


            // The startup script calls EditStatus once, which flips both buttons. So in Design
            // mode the page ends with BtnDesign disabled and the header shown, and swapping these
            // assignments would reverse the toolbar the user sees.
            if (this.EditMode == EditMode.Design)
            {
                BtnDesign.Disabled = false;
                BtnSource.Disabled = true;

            }
            else
            {
                BtnDesign.Disabled = true;
                BtnSource.Disabled = false;
            }



            // Sets IsIE6 when the browser is IE and reports the version string exactly "6.0". The
            // flag becomes {13} in the client script, where it switches SetBoxHeight to explicit
            // pixel sizes.
            if (seltevio.Web.CurrentBrowser() == BrowserType.IE)
            {
                if (Request.Browser.Version == "6.0")
                {
                    IsIE6 = true;
                }
            }



            // The name is derived from the control's ClientID, so several editors on one page get
            // distinct names.
            HtmlEdit.Attributes.Add("name", this.ClientID + "_HtmlEdit");





            // Points at ImageList.aspx in the control's own directory: '/HtmlBox/ImageList.aspx'
            // when TemplateSourceDirectory is '/HtmlBox'.
            div_editParent.Attributes.Add("data-url", GetTemplateSourceDirectory() + "ImageList.aspx");

            // Both registrations check their keys first, so calling them on every load emits each
            // block only once.
            Style();
            JS();
        }
        #endregion

        #region EditMode 属性
        /// <summary>
        /// 编辑模式，2种模式，设计(Design)和原始(Source)
        /// </summary>
        public EditMode EditMode
        {
            // Falls back to Design when ViewState holds nothing, or a value of another type, under
            // this key.
            get { return this.ViewState["EditMode"] is EditMode ? (EditMode)this.ViewState["EditMode"] : EditMode.Design; }
            set { this.ViewState["EditMode"] = value; }
        }
        #endregion

        #region BackColor Width Height
        /// <summary>
        /// 背景色
        /// </summary>
        public System.Drawing.Color BackColor { get { return System.Drawing.ColorTranslator.FromHtml(div_editParent.Style[HtmlTextWriterStyle.BackgroundColor]); } set { div_editParent.Style.Add("background-color", System.Drawing.ColorTranslator.ToHtml(value)); } }
        /// <summary>
        /// 宽度
        /// </summary>
        public Unit Width { get { return Unit.Parse(HtmlEdit.Style["width"]); } set { div_editParent.Style.Add("width", value.ToString()); } }
        /// <summary>
        /// 高度
        /// </summary>
        public Unit Height { get { return Unit.Parse(div_editParent.Style["height"]); } set { div_editParent.Style.Add("height", value.ToString()); } }
        #endregion
      
        #region Text
        /// <summary>
        /// Html内容(未过滤) 注意，必须在装载后 赋值。
        /// </summary>
        public string Text
        {
            // Returns exactly what the browser posted, markup and scripts included; FilterText
            // gives the cleaned copy.
            get { return hidContent.Value; }
            set { hidContent.Value = value; }
        }
        #endregion


        #region IsIE6  属性
        /// <summary>
        /// 是否指定使用IE6
        /// </summary>
        public bool IsIE6
        {
            // False until set, because a missing ViewState entry counts as false.
            get { return this.ViewState["isIE6"] != null && (bool)this.ViewState["isIE6"]; }
            set { this.ViewState["isIE6"] = value; }
        }

       
        #endregion

        #region CustomImageBoxFunction 属性
        /// <summary>
        /// 选择图片功能。自定义图片盒子。false=System自带的图片盒子；true=自定义图片盒子
        /// </summary>
        [Browsable(false),DesignOnly(true),Description("false=System自带的图片盒子；true=自定义图片盒子"),Category("Custom")]
        public bool CustomImageBoxFunction
        {
            // False by default; in that case JS() registers the built-in OpenImageBox popup
            // script, and when true that script is not registered.
            get { return this.ViewState["CustomImageBoxFunction"] != null && (bool)this.ViewState["CustomImageBoxFunction"]; }
            set { this.ViewState["CustomImageBoxFunction"] = value; }
        } 
        #endregion

        #region GetTemplateSourceDirectory
        /// <summary>
        /// 获取当前模板目录
        /// </summary>
        public string GetTemplateSourceDirectory()
        {
            // Appends a missing trailing slash, so '/HtmlBox' becomes '/HtmlBox/'. A null or empty
            // directory is returned as it is.
            if (!string.IsNullOrEmpty(this.TemplateSourceDirectory))
            {
                if (!TemplateSourceDirectory.EndsWith("/")) return this.TemplateSourceDirectory + "/";
                else
                {
                    return TemplateSourceDirectory;
                }
            }
            else
            { return this.TemplateSourceDirectory; }
        }
        #endregion

        #region FilterText 获取经系统过滤后的字符串
        /// <summary>
        /// 获取经系统过滤后的字符串
        /// </summary>
        public string FilterText
        {
            get
            {
                // Each read filters the hidden field's value afresh; the field itself is not
                // changed.
                string value = hidContent.Value;

                #region 如果本文本编辑器从网页直接Copy内容，防止非法代码注入
                // The Word cleanup runs before FilterScript, so script removal sees tags already
                // rewritten by Property and ClearSpan.
                value = FilterChar.FilterHTML(value);
                value = FilterChar.FilterScript(value);
                #endregion

                return value;
            }
        } 
        #endregion

        #region JS方法
        /// <summary>
        /// 原生JS
        /// </summary>
        public void JS()
        {
            // The template uses {0}..{15} placeholders filled by string.Replace below, because
            // string.Format would reject the script's own braces. {0} prefixes every function, {1}
            // is the editing surface, {2} the content field, {3} and {4} the buttons, and {6} the
            // header. {10} is the mode field, {11} and {12} are URLs, {13} is the IE6 flag, {14}
            // the IE-like flag and {15} the browser version.
            string script = @"

                                function {0}_Change()
                                {
                                    var web = {1};
                                    var design = {0}_IsDesignMode();

                                    if(design)
                                        document.forms[0].{2}.value =  ReplaceUrl(web.document.body.innerHTML);
                                    else
                                    {
                                        RenderingSource(web.document.body);
                                        document.forms[0].{2}.value = web.document.body.innerText;
                                    }
                                }

                                function  {0}_Onload(){  
                                    var web = {1};
                                    var design = {0}_IsDesignMode();

                                    web.document.open();
                                    web.document.close(); 


                                    if(design)
                                    {
                                        web.document.body.innerHTML = document.forms[0].{2}.value;
                                        web.document.body.style.fontSize='11pt';
                                        web.document.body.style.margin='4px';
                                        web.document.body.style.fontFamily = '宋体';
                                        web.document.head.innerHTML = '<style>img{max-width:90%;}</style>';
                                    }
                                    else
                                    {
                                        web.document.body.innerText = document.forms[0].{2}.value;
                                        RenderingSource(web.document.body);
                                        web.document.body.style.fontSize='9pt';
                                        web.document.body.style.margin='2px';
                                        web.document.body.style.fontFamily = '宋体';
                                    }

                                    web.document.body.onPaste = parent.pased;
                                    var ie = {14};
                                    var iev = {15};
                                    if(ie && iev >= 10)
                                    {
                                        web.window.onkeydown={0}_OnKeyDown; //换行
                                    }
                                    else
                                    {
                                        web.document.body.onkeydown={0}_OnKeyDown; //换行
                                    }
                                    web.document.body.onblur = {0}_Change; //编辑后调用样式
                                    web.window.onblur = {0}_Change; //编辑后调用样式
                                    web.document.body.contentEditable=true;
                                }
                                {0}_Onload();



                                function {0}_OnKeyDown()
                                {
                                    var web = {1};
                                    if(web.event.keyCode == 13)
                                    {
                                        {0}_insertHTML(""<br>"");

                                        var ie = {14};
                                        if(ie)
                                        {
                                            return false;
                                        }
                                        else
                                        {
                                            return true;
                                        }
                                    }
                                }

                                function {0}_insertHTML(html)
                                {
                                    var web = {1};
                                    var rng = null;

                                    if(web.document.createRange)//ff和标准2级dom
                                    {
                                        rng = web.document.createRange();
                                    }
                                    else if(web.document.selection && web.document.selection.createRange) //ie
                                    {
                                        rng =web.document.selection.createRange();
                                    }

                                    if (rng!=null)
                                    rng.pasteHTML(html);
//                                    InsertHTML(web,html);
                                }


                               function {0}_IsDesignMode()
                                {
                                    if(document.forms[0].{10}.value == 'design')
                                    return true;
                                    else 
                                    return false;
                                }

                               function {0}_Source()
                                {
                                   var BtnSource = document.getElementById('{4}');
                                    if(lastBtn == BtnSource)
                                    {return;}
                                    else
                                    {lastBtn = BtnSource;}
                                    var web = {1};
                                    web.document.body.innerText = ReplaceUrl(web.document.body.innerHTML);
                                    RenderingSource(web.document.body);
                                    web.document.body.style.fontSize='9pt';
                                    web.document.body.style.margin='2px';
                                    web.document.body.style.fontFamily = '宋体';
                                    document.forms[0].{10}.value = 'source';
                                }

                               function {0}_Design()
                                {
                                   var BtnDesign = document.getElementById('{3}');
                                    if(lastBtn == BtnDesign)
                                    {return;}
                                    else
                                    {lastBtn = BtnDesign;}
                                    var web = {1};
                                    web.document.body.innerHTML = web.document.body.innerText;
                                    web.document.body.style.fontSize='11pt';
                                    web.document.body.style.margin='4px';
                                    web.document.body.style.fontFamily = '宋体';
                                    document.forms[0].{10}.value = 'design';
                                }

                                var lastBtn;
                                var lastBtn2;

                               function {0}_EditStatus(sender)
                               {
                                   var BtnDesign = document.getElementById('{3}');
                                   var BtnSource = document.getElementById('{4}');

                                    if(sender != 'undefined' && sender != null)
                                    {
                                        if(sender == BtnSource)
                                        {
                                            if(lastBtn2 == BtnSource)
                                            {return;}
                                            else
                                            {lastBtn2 = BtnSource;}
                                        }
                                        else
                                        {
                                            if(lastBtn2 == BtnDesign)
                                            {return;}
                                            else
                                            {lastBtn2 = BtnDesign;}
                                        }
                                    }


                                   if(BtnDesign.disabled)
                                   {
                                        {6}.style.display = 'none';
                                        BtnDesign.disabled = false;
                                        BtnDesign.style.border = '0px';
                                        BtnDesign.style.background = '';

                                        BtnSource.disabled = true;
                                        BtnSource.style.border = '1px solid #316AC5';
                                        BtnSource.style.background = ' #ffffff ';
                                        {0}_SetBoxHeight();
                                   }
                                   else
                                    {
                                        {6}.style.display = '';
                                        BtnDesign.disabled = true;
                                        BtnDesign.style.border = '1px solid #316AC5';
                                        BtnDesign.style.background = ' #ffffff ';

                                        BtnSource.disabled = false;
                                        BtnSource.style.border = '0px';
                                        BtnSource.style.background = '';
                                        {0}_SetBoxHeight();
                                    }
                                    closedivPopup();
                               }

                                function {0}_SetBoxHeight() {
                                    var border = parseInt({0}_div_border.style.borderWidth.replace('px', ''));

                                    {0}_div_header.style.borderBottom = 'solid ' + border + 'px #B9B7AE';
                                    {0}_div_footer.style.borderTop = 'solid ' + border + 'px #B9B7AE';


                                    {0}_div_edit.style.left = border + 'px';
                                    {0}_div_edit.style.right = border + 'px';
                                    
                                    {0}_div_edit.style.bottom = {0}_div_footer.offsetHeight + 'px';


                                    {0}_div_footer.style.left = border + 'px';
                                    {0}_div_footer.style.right = border + 'px';
                                    

                                    if({6}.style.display == 'none')
                                    {
                                        {0}_div_edit.style.top = '1px';
                                        {0}_div_edit.style.height = 'auto';
                                    }
                                    else
                                    {
                                        {0}_div_edit.style.top = {0}_div_header.offsetHeight + border + 'px';
                                        {0}_div_edit.style.height = 'auto';
                                    }
                                    if({13})
                                    {
                                        {0}_div_edit.style.height = {0}_div_border.clientHeight - {0}_div_header.offsetHeight - {0}_div_footer.offsetHeight + 'px';
                                        {0}_div_footer.style.width = {0}_div_border.clientWidth + 'px';
                                    }
                                }

                                {0}_EditStatus();
                                window.onresize = {0}_SetBoxHeight;
//                                window.onload = {0}_EditStatus;

                                var dirUrl = ""{11}"";
                                var baseUrl = ""{12}"";";

            // Prefixing every function with the ClientID lets two editors on one page define
            // separate functions, such as ctl00_Editor1_Change and ctl00_Editor2_Change.
            script = script.Replace("{0}", this.ClientID);
            script = script.Replace("{1}", HtmlEdit.ClientID);
            // {2} ties the client code to hidContent. Onload copies its value into the surface, as
            // HTML in design mode and as text in source mode. Change, hooked to blur on both body
            // and window, writes the surface back.
            script = script.Replace("{2}", hidContent.ClientID);
            script = script.Replace("{3}", BtnDesign.ClientID);
            script = script.Replace("{4}", BtnSource.ClientID);
            script = script.Replace("{5}", div_editParent.ClientID);
            // EditStatus hides the header in source mode, and SetBoxHeight then starts the edit
            // area 1px from the top instead of below the header.
            script = script.Replace("{6}", div_header.ClientID);
            script = script.Replace("{7}", div_edit.ClientID);
            script = script.Replace("{8}", div_footer.ClientID);
            script = script.Replace("{9}", this.Page.Form.ClientID);
            // IsDesignMode reads 'design' or 'source' from this field, and Design and Source write
            // it; Page_Load reads it back on postback.
            script = script.Replace("{10}", hidMode.ClientID);


            // Scheme, host and any non-default port; the check below removes a trailing slash if
            // one is present.
            string host = Request.Url.GetComponents(UriComponents.SchemeAndServer, UriFormat.SafeUnescaped);
            //SchemeAndServer

            if (host.EndsWith("/")) host = host.Substring(0, host.Length - 1);

            // The directory of the requested page: a request for /Admin/Edit/Page.aspx gives
            // /Admin/Edit/.
            string dir = System.Web.VirtualPathUtility.GetDirectory(Request.Url.AbsolutePath);
            // The site root and an empty result both become '/', so dirUrl always ends with a
            // slash.
            if (dir == "/" || dir == "")
            {
                dir = "/";
            }
            else
            {
                if (!dir.EndsWith("/"))
                {
                    dir += "/";
                }
            }
            // dirUrl is host plus directory, and baseUrl is host alone; both are lowercased before
            // being written into the script.
            script = script.Replace("{11}", (host + dir).ToLower());
            script = script.Replace("{12}", host.ToLower());
            // bool.ToString gives 'True' or 'False', and lowercasing turns it into a JavaScript
            // literal.
            script = script.Replace("{13}", IsIE6.ToString().ToLower());


            // {14} is true for IE and for the se360 browser type. The client code uses it to
            // choose the keydown target and to cancel Enter's default action after inserting <br>.
            script = script.Replace("{14}", (seltevio.Web.CurrentBrowser() == BrowserType.se360 || seltevio.Web.CurrentBrowser() == BrowserType.IE) ? "true" : "false");
            // The version string is inserted unquoted, as a numeric literal such as 11.0 for the
            // iev >= 10 test.
            script = script.Replace("{15}", HttpContext.Current.Request.Browser.Version);




 


            // cancelBubble keeps the click from reaching outer handlers. EditStatus runs before
            // Design or Source, so the buttons and header flip first; lastBtn2 and lastBtn make a
            // repeated click on the same button do nothing.
            BtnDesign.Attributes.Add("onclick", "event.cancelBubble=true;" + this.ClientID + "_EditStatus(this);" + this.ClientID + "_Design();");
            BtnSource.Attributes.Add("onclick", "event.cancelBubble=true;" + this.ClientID + "_EditStatus(this);" + this.ClientID + "_Source();");



            // The key includes the ClientID, so each editor instance registers its script once
            // even though JS() runs on every load.
            if (!this.Page.ClientScript.IsStartupScriptRegistered(this.ClientID + "____HtmlTextBox"))
            {
                // Startup scripts render at the end of the form, after the elements they look up.
                // addScriptTags true wraps the text in a script element.
                this.Page.ClientScript.RegisterStartupScript(typeof(string), this.ClientID + "____HtmlTextBox", script, true);
            }


            if (!CustomImageBoxFunction)
            {
                // Stores the caller in Edit_Object and centres a 610×480 popup. On a 1920×1080
                // screen, top is (1080-480)/2 = 300 and left is (1920-610)/2 = 655.
                string openImageBoxScript = @"
                                    function OpenImageBox(obj)
                                    {
                                        Edit_Object = obj; 
                                        window.open(""{0}ImageList.aspx"",""ImageBox"",""Width=610px,Height=480px,toolbar=no,menubar=no,scrollbars=no,resizable=no,location=no,status=no,top=""+(screen.height-480)/2+"",left=""+(screen.width-610)/2);   
                                    }";
                // Same trailing-slash rule as GetTemplateSourceDirectory, applied to
                // TemplateSourceDirectory directly.
                openImageBoxScript = openImageBoxScript.Replace("{0}", this.TemplateSourceDirectory.EndsWith("/") ? this.TemplateSourceDirectory : this.TemplateSourceDirectory + "/");
                if (!this.Page.ClientScript.IsStartupScriptRegistered(this.ClientID + "____OpenImageBox"))
                {
                    this.Page.ClientScript.RegisterStartupScript(typeof(string), this.ClientID + "____OpenImageBox", openImageBoxScript, true);
                }
            }








            // Shared script files use fixed keys, so each is included once per page however many
            // editors it holds.
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered("__swjs_enderingSource"))
            {
                this.Page.ClientScript.RegisterClientScriptInclude("__swjs_enderingSource", seltevio.SystemVirtualPath + "JScript/RenderingHTML.js");
            }

            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered("__swjs_htmlEdit"))
            {
                this.Page.ClientScript.RegisterClientScriptInclude("__swjs_htmlEdit", seltevio.SystemVirtualPath + "JScript/HtmlEdit.js");
            }

        }

        public void Style()
        {
            // The block carries its own <style> element, which is why the registration below
            // passes false for addScriptTags.
            string script = @"
            <style type=""text/css"">
            .tools_btn
            {
                float: left;
                width: 22px;
                height: 22px;
                border-style: solid;
                padding: 1px;
                border: 0px;
                border-color: #E9E9E9;
                text-align: center;
                vertical-align: middle;
                line-height: 22px;
                margin-left: 2px;
                margin-right: 2px;
                background-position: center;
                background-repeat: no-repeat;
                margin: 1px;
            }
            .tools_select
            {
                float: left;
                width: 22px;
                height: 22px;
                border-style: solid;
                border: 0px;
                border-color: #E9E9E9;
                text-align: center;
                vertical-align: middle;
                line-height: 22px;
                margin-left: 2px;
                margin-right: 2px;
                background-position: center;
                background-repeat: no-repeat;
                margin: 1px;
            }
            .div_editbtn
            {
                float: left;
                width: 45px;
                height: 18px;
                color: #000000;
                text-align: center;
                vertical-align: middle;
                line-height: 18px;
                margin: 2px;
                margin-left: 4px;
                padding: 0px;
                font-size: 9.5pt;
                font-family: 宋体;
                cursor: default;
            }
        </style>";

            // The fixed key emits the CSS once per page even with several editors.
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered("__swjs_htmlEdit_style"))
            {
                this.Page.ClientScript.RegisterClientScriptBlock(typeof(string), "__swjs_htmlEdit_style", script, false);
            }
        }
                                    #endregion
    }
}
