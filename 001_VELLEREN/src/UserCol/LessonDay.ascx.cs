/*
 * Renders a day timetable from 7:00 to 23:00 as absolutely positioned HTML blocks inside one
 * relative container. Callers add lessons to Items on each request, since Items is not kept
 * between requests, and then call DataBind. DataBind converts each lesson's start offset and
 * length into pixels through Zoom, optionally draws hour ticks, and writes the markup into litDay.
 * BookLessonDay reuses StartHour and EndHour, so the two controls share one axis.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace VELLEREN.UserCol
{
    /// <summary>
    /// 一天的课表：按开始时间和时长把各节课画在 7:00—23:00 的时间轴上
    /// </summary>
    public partial class LessonDay : System.Web.UI.UserControl
    {
        /// <summary>
        /// 时间轴起止（时）
        /// </summary>
        internal const int StartHour = 7;
        /// <summary>
        /// The window is 16 hours, which is 960 minutes.
        /// </summary>
        internal const int EndHour = 23;

        protected Literal litDay;

        private readonly ItemCollection items = new ItemCollection();

        #region 属性
        /// <summary>
        /// 本次请求加入的课（不存入 ViewState，DataBind 时画出）
        /// </summary>
        public ItemCollection Items
        {
            get { return items; }
        }

        /// <summary>
        /// 是否画出左侧的整点刻度
        /// </summary>
        public bool TitleVisible
        {
            // Defaults to true, so hour ticks are drawn unless this is turned off.
            get { return ViewState["TitleVisible"] is bool ? (bool)ViewState["TitleVisible"] : true; }
            set { ViewState["TitleVisible"] = value; }
        }

        /// <summary>
        /// 每分钟的像素数
        /// </summary>
        public decimal Zoom
        {
            get { return ViewState["Zoom"] is decimal ? (decimal)ViewState["Zoom"] : 1M; }
            set { ViewState["Zoom"] = value; }
        }
        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 分钟换成像素
        /// </summary>
        private int Px(double minutes)
        {
            // Decimal rounding rounds halves to even: 45 minutes at Zoom 1.5 gives 67.5, which
            // becomes 68.
            return (int)Math.Round((decimal)minutes * Zoom);
        }

        public override void DataBind()
        {
            int height = Px((EndHour - StartHour) * 60);
            StringBuilder sb = new StringBuilder();
            // The container needs room for the 36 px label column only when ticks are shown.
            sb.AppendFormat("<div class=\"lessonday\" style=\"position:relative;height:{0}px;min-width:{1}px\">", height, TitleVisible ? 40 : 20);
            if (TitleVisible)
            {
                for (int h = StartHour; h < EndHour; h++)
                {
                    sb.AppendFormat("<div style=\"position:absolute;left:0;top:{0}px;font-size:9px;border-top:1px solid #ddd;width:100%\">{1}:00</div>", Px((h - StartHour) * 60), h);
                }
            }
            foreach (Item item in items)
            {
                // The offset is measured from 7:00 on the lesson's own date, so lessons on
                // different dates share one axis.
                double top = (item.StartDate - item.StartDate.Date.AddHours(StartHour)).TotalMinutes;
                // Lessons starting before 7:00 or at or after 23:00 are skipped rather than
                // clamped: a 6:30 start gives -30 and is dropped, while 22:59 gives 959 and is
                // drawn.
                if (top < 0 || top >= (EndHour - StartHour) * 60) continue;
                string box = string.Format("<div title=\"{0}\" style=\"position:absolute;left:{1}px;right:0;top:{2}px;height:{3}px;overflow:hidden;background:{4};border:1px solid #fff;font-size:9px\">{5}</div>",
                    item.Tip, TitleVisible ? 36 : 0, Px(top), Math.Max(Px(item.Length), 1), HttpUtility.HtmlAttributeEncode(item.Color), item.Text);
                if (!string.IsNullOrEmpty(item.Url))
                {
                    // A URL makes the whole block a link; without one the block is plain.
                    box = string.Format("<a href=\"{0}\">{1}</a>", HttpUtility.HtmlAttributeEncode(item.Url), box);
                }
                sb.Append(box);
            }
            sb.Append("</div>");
            litDay.Text = sb.ToString();
        }

        /// <summary>
        /// 一节课
        /// </summary>
        public class Item
        {
            /// <summary>
            /// 显示的文字（HTML）
            /// </summary>
            public string Text;

            /// <summary>
            /// 提示（HTML 属性文本，&amp;#13; 换行）
            /// </summary>
            public string Tip;

            public string Url;

            /// <summary>
            /// 时长（分钟）
            /// </summary>
            public int Length;

            public DateTime StartDate;

            /// <summary>
            /// 背景色（HTML 颜色）
            /// </summary>
            public string Color;
        }

        /// <summary>
        /// Adds lessons from loose values so callers need not build an Item themselves.
        /// </summary>
        public class ItemCollection : List<Item>
        {
            public void Add(string text, string tip, string url, int length, DateTime startDate, string color)
            {
                Item item = new Item();
                item.Text = text;
                item.Tip = tip;
                item.Url = url;
                item.Length = length;
                item.StartDate = startDate;
                // A null or empty colour falls back to the default light blue.
                item.Color = string.IsNullOrEmpty(color) ? "#9cc3e6" : color;
                Add(item);
            }

            public void Add(string text, string tip, string url, int length, DateTime startDate, System.Drawing.Color color)
            {
                // The System.Drawing colour is converted to an HTML colour string and passed to
                // the string overload.
                Add(text, tip, url, length, startDate, System.Drawing.ColorTranslator.ToHtml(color));
            }
        }
    }
}
