/*
 * Draws one day of booking as absolutely positioned divs on the same hour axis as LessonDay. The
 * caller fills Items each request and then calls DataBind, which turns minutes into pixels through
 * Zoom and writes the markup into litDay.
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
    /// 约课用的一天时间轴：已排的课作底色块，所约时段画在其上
    /// </summary>
    public partial class BookLessonDay : System.Web.UI.UserControl
    {
        protected Literal litDay;

        private readonly List<Item> items = new List<Item>();

        /// <summary>
        /// 本次请求加入的时段（DataBind 时画出）
        /// </summary>
        public List<Item> Items
        {
            get { return items; }
        }

        /// <summary>
        /// 每分钟的像素数
        /// </summary>
        public decimal Zoom
        {
            // Zoom is kept in ViewState and defaults to 1 pixel per minute.
            get { return ViewState["Zoom"] is decimal ? (decimal)ViewState["Zoom"] : 1M; }
            set { ViewState["Zoom"] = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Uses decimal Math.Round, which rounds halves to even: 45 minutes at Zoom 0.5 gives 22.5,
        /// which becomes 22.
        /// </summary>
        private int Px(double minutes)
        {
            return (int)Math.Round((decimal)minutes * Zoom);
        }

        public override void DataBind()
        {
            int startHour = LessonDay.StartHour, endHour = LessonDay.EndHour;
            StringBuilder sb = new StringBuilder();
            // At Zoom 1 the axis is 16 hours × 60 = 960 px tall.
            sb.AppendFormat("<div class=\"booklessonday\" style=\"position:relative;height:{0}px\">", Px((endHour - startHour) * 60));
            for (int h = startHour; h < endHour; h++)
            {
                sb.AppendFormat("<div style=\"position:absolute;left:0;right:0;top:{0}px;font-size:9px;border-top:1px solid #ddd\">{1}:00</div>", Px((h - startHour) * 60), h);
            }
            foreach (Item item in items)
            {
                // The offset is measured from StartHour on the item's own date. A 9:30 start is
                // 150 minutes, which is 150 px at Zoom 1.
                double top = (item.StartDate - item.StartDate.Date.AddHours(startHour)).TotalMinutes;
                // A start before StartHour is clamped to the top rather than skipped, and every
                // block is at least 1 px tall. Text and colour are encoded, while Tip is written
                // as given.
                sb.AppendFormat("<div title=\"{0}\" style=\"position:absolute;left:36px;right:0;top:{1}px;height:{2}px;overflow:hidden;background:{3};font-size:10px\">{4}</div>",
                    item.Tip, Px(Math.Max(top, 0)), Math.Max(Px(item.Minute), 1), HttpUtility.HtmlAttributeEncode(item.ColorF), HttpUtility.HtmlEncode(item.Text));
            }
            sb.Append("</div>");
            litDay.Text = sb.ToString();
        }

        /// <summary>
        /// 一个时段（可存入 ViewState）
        /// </summary>
        [Serializable]
        public class Item
        {
            public Item(string text, string tip)
            {
                Text = text;
                Tip = tip;
            }

            public string Text;

            /// <summary>
            /// 提示（HTML 属性文本）
            /// </summary>
            public string Tip;

            public DateTime StartDate;

            /// <summary>
            /// 时长（分钟）
            /// </summary>
            public int Minute;

            /// <summary>
            /// 背景色
            /// </summary>
            public string ColorF = "#c0c0c0";
        }
    }
}
