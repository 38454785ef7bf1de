/*
 * Draws a bar (divPro inside divProBg) and a text line into litText during PreRender, so every
 * property can be set at any time before then. QType chooses the data source. Number divides
 * MinNum by MaxNum as done over total, Time uses the days elapsed between StartDate and
 * ExpiryDate, and any other value goes to Old, which mixes both and also follows Mode. All
 * settings sit in ViewState, and the constructor seeds Mode Number, MinNum 0, MaxNum 1 and Width
 * 40px. ProgressStyle turns the ratio into a pixel width, and the title cell shows only when
 * TitleText is set.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace VELLEREN.UserCol
{
    public partial class Progress : System.Web.UI.UserControl
    {
        public enum ProgressMode
        {
            /// <summary>
            /// 带有数值的显示
            /// </summary>
            Number = 1,

            /// <summary>
            /// 比例显示，仅仅是进度
            /// </summary>
            Proport = 0
        }
        public string Width
        {
            get
            {
                return ViewState["Width"] != null ? (string)ViewState["Width"] : "";
            }
            set
            {
                ViewState["Width"] = value;
            }
        }

        public object MinNum
        {
            get
            {
                // Whatever numeric type is stored comes back boxed as a decimal, which is why
                // callers can unbox it with (decimal); a missing entry gives 0.
                return ViewState["MinNum"] != null ? Convert.ToDecimal(ViewState["MinNum"]) :decimal.Zero;
            }
            set
            {
                ViewState["MinNum"] = value;
            }
        }

        public object MaxNum
        {
            get
            {
                // A missing entry gives -1, which fails every MaxNum > 0 check, so no percentage
                // width is set.
                return ViewState["MaxNum"] != null ? Convert.ToDecimal(ViewState["MaxNum"]) : decimal.MinusOne;
            }
            set
            {
                ViewState["MaxNum"] = value;
            }
        }

        public object StartDate
        {
            get
            {
                // The default is a boxed int 1, not a DateTime, so every "is DateTime" check
                // treats StartDate as unset until a DateTime is assigned. ExpiryDate works the
                // same way.
                return ViewState["StartDate"] != null ? ViewState["StartDate"] : (object)1;
            }
            set
            {
                ViewState["StartDate"] = value;
            }
        }

        public object ExpiryDate
        {
            get
            {
                return ViewState["ExpiryDate"] != null ? ViewState["ExpiryDate"] : (object)1;
            }
            set
            {
                ViewState["ExpiryDate"] = value;
            }
        }

        /// <summary>
        /// 时间文本宽度
        /// </summary>
        public string TextWidth
        {
            get
            {
                return ViewState["TextWidth"] != null ? (string)ViewState["TextWidth"] : "";
            }
            set
            {
                ViewState["TextWidth"] = value;
            }
        }

        /// <summary>
        /// 时间文本
        /// </summary>
        public string Text
        {
            get
            {
                return ViewState["Text"] != null ? (string)ViewState["Text"] : "";
            }
            set
            {
                ViewState["Text"] = value;
            }
        }

        public string TitleText
        {
            get
            {
                return ViewState["TitleText"] != null ? (string)ViewState["TitleText"] : "";
            }
            set
            {
                ViewState["TitleText"] = value;
            }
        }

        /// <summary>
        /// 显示模式
        /// </summary>
        public ProgressMode Mode
        {
            get
            {
                // Anything stored that is not a ProgressMode, such as a plain int, reads back as
                // Number.
                return ViewState["Mode"] is ProgressMode ? (ProgressMode)ViewState["Mode"] : ProgressMode.Number;
            }
            set
            {
                ViewState["Mode"] = value;
            }
        }


        /// <summary>
        /// 进度条模式
        /// </summary>
        public QType QType
        {
            get
            {
                return ViewState["QType"] is QType ? (QType)ViewState["QType"] :VELLEREN.QType.Number;
            }
            set
            {
                ViewState["QType"] = value;
            }
        }
        public Progress()
        {
            Mode = ProgressMode.Number;
            MinNum = 0;
            MaxNum = 1;
            Width = "40px";
            this.PreRender += new EventHandler(Progress_PreRender);
        }

        void Progress_PreRender(object sender, EventArgs e)
        {
            switch (QType)
            {
                case VELLEREN.QType.Number:
                    // The guard means a zero or negative total is never divided by. For 3 of 8, p
                    // is 37.5, and Math.Round with default banker's rounding gives 38%.
                    // ProgressStyle below then replaces this with a pixel width.
                    if ((decimal)MaxNum > decimal.Zero)
                    {
                        decimal p = (decimal)MinNum / (decimal)MaxNum * 100;
                        int pp = (int)Math.Round(p, 0);
                        divPro.Style[HtmlTextWriterStyle.Width] = pp + "%";
                    }

                    if (ExpiryDate is DateTime)
                    {
                        DateTime d = (DateTime)ExpiryDate;
                        // The done count is shown in red before the total, and "0.##" drops
                        // trailing zeros, so 2.50 and 8 show as 2.5/8. The expiry follows as
                        // yy-M-d, then Text.
                        litText.Text = string.Format("<span title='{0}/{1}到期时间：{2}'><span style=\"color:#ff0000\">{0}</span>/{1}({2}){3}</span>", ((decimal)MinNum).ToString("0.##"), ((decimal)MaxNum).ToString("0.##"), d.Date.ToString("yy-M-d"), Text);
                    }
                    else
                    {
                        litText.Text = string.Format("<span title='{0}/{1}'><span style=\"color:#ff0000\">{0}</span>/{1}{3}</span>", ((decimal)MinNum).ToString("0.##"), ((decimal)MaxNum).ToString("0.##"), "", Text);
                    }

                    ProgressStyle(QType.Number);
                    break;
                // Time mode needs StartDate to hold a DateTime as well. ProgressStyle draws no bar
                // when StartDate is not set.
                case VELLEREN.QType.Time:
                    if (ExpiryDate is DateTime)
                    {
                        DateTime dt = (DateTime)ExpiryDate;
                        // With a positive total the text shows date(done:total); otherwise it
                        // shows only the done count.
                        if ((decimal)MaxNum > decimal.Zero)
                        {
                            litText.Text = string.Format("<span title='到期时间：{2} 已上：{0}:{1}课时'>{2}(<span style=\"color:#ff0000\">{0}</span>:{1}){3}</span>", ((decimal)MinNum).ToString("0.##"), ((decimal)MaxNum).ToString("0.##"), dt.Date.ToString("yy-M-d"), Text);
                        }
                        else
                        {
                            litText.Text = string.Format("<span title='到期时间：{2} 已上：{0}课时'>{2}(<span style=\"color:#ff0000\">{0}</span>){3}</span>", ((decimal)MinNum).ToString("0.##"), "", dt.Date.ToString("yy-M-d"), Text);
                        }
                        ProgressStyle(QType.Time);
                    }
                    else
                    {
                        // Without an expiry date the bar is not sized at all.
                        litText.Text ="无到期时间" ;
                    }
                    break;
                default:
                    Old();
                    break;
            }



            // The title cell is hidden, not just emptied, when TitleText is empty.
            if (!string.IsNullOrEmpty(TitleText))
            {
                litTitleText.Text = TitleText;
                tdTitle.Visible = true;
            }
            else
            {
                tdTitle.Visible = false;
            }
        }

        private void ProgressStyle(QType qt)
        {
            if (qt == QType.Number)
            {
                // The bar width is the base width times the ratio. A width given in percent is
                // replaced by 40px because the arithmetic needs pixels, and this assignment is
                // stored in ViewState. For 2 of 3 and 40px, p is about 0.667 and w2 is 26 after
                // the int cast truncates.
                decimal p = Convert.ToDecimal(swq.Tools.ISNull(MinNum, "0")) / swq.Tools.ISNull(MaxNum, false);
                if (Width.Contains("%")) Width = "40px";
                int w = swq.Tools.GetInt(Width);
                int w2 = (int)(w * p);
                if (Width != "") divProBg.Style[HtmlTextWriterStyle.Width] = Width;
                if (TextWidth != "") spanText.Style[HtmlTextWriterStyle.Width] = TextWidth;
                divPro.Style[HtmlTextWriterStyle.Width] = w2 + "px";
            }

            


            // Time mode needs both dates. ExpiryDate is cast without a check because the only
            // caller has already tested it.
            if (qt == QType.Time && StartDate is DateTime)
            {
                DateTime startdate = (DateTime)StartDate;
                DateTime expdate = (DateTime)ExpiryDate;
                DateTime now = cDateTime.Now;
                decimal p = 0;
                if (expdate > startdate)
                {
                    // t is the period's length in whole days; a positive span under one day gives
                    // 0 and is raised to 1 so the division never hits zero. Before StartDate
                    // nothing has elapsed, and after ExpiryDate the bar is full. For a 30-day
                    // period 12 days in, p is 0.4 and a 40px bar gets 16px.
                    int t = (expdate - startdate).Days;
                    int t2 = 0;
                    if (t <= 0)
                    {
                        t = 1;
                    }
                    if (now < startdate)
                    {
                        t2 = 0;
                    }
                    else
                    {
                        t2 = (now - startdate).Days;
                    }
                    if (now > expdate)
                    {
                        t2 = t;
                    }
                    p = Convert.ToDecimal(swq.Tools.ISNull(t2, "0")) / swq.Tools.ISNull(t, false);
                }
                else
                {
                    // An expiry on or before the start date shows a full bar.
                    p =1;
                }
                if (Width.Contains("%")) Width = "40px";
                int w = swq.Tools.GetInt(Width);
                int w2 = (int)(w * p);
                if (Width != "") divProBg.Style[HtmlTextWriterStyle.Width] = Width;
                if (TextWidth != "") spanText.Style[HtmlTextWriterStyle.Width] = TextWidth;
                divPro.Style[HtmlTextWriterStyle.Width] = w2 + "px";
            }
        }

        private void Old()
        {
            // Reached for any QType other than Number and Time. With a positive total it sets a
            // percentage width as in Number mode. When both dates are DateTime and expiry is after
            // start, an empty Text is filled with the expiry date in brackets. Because Text lives
            // in ViewState, that value sticks on later renders. If expiry is not after start,
            // litText is left unchanged.
            if ((decimal)MaxNum > decimal.Zero)
            {
                decimal p = (decimal)MinNum / (decimal)MaxNum * 100;
                int pp = (int)Math.Round(p, 0);
                divPro.Style[HtmlTextWriterStyle.Width] = pp + "%";
            }


            if (StartDate is DateTime && ExpiryDate is DateTime)
            {
                DateTime startdate = (DateTime)StartDate;
                DateTime expdate = (DateTime)ExpiryDate;
                DateTime now = cDateTime.Now;
                if (expdate > startdate)
                {
                    int t = (expdate - startdate).Days;
                    int t2 = 0;
                    if (now < startdate)
                    {
                        t2 = 0;
                    }
                    else
                    {
                        t2 = (now - startdate).Days;
                    }
                    if (now > expdate)
                    {
                        t2 = t;
                    }

                    if (string.IsNullOrEmpty(Text))
                    {
                        Text = "(" + expdate.Date.ToString("yy-M-d") + ")";
                    }

                    // Number mode prints done/total with the expiry date in the tooltip. Proport
                    // prints elapsed days as a percentage of the period, for example 12 of 30 days
                    // as 40.
                    if (Mode == ProgressMode.Number)
                    {
                        litText.Text = "<span title='"+((decimal)MinNum).ToString("0.##")+"/"+((decimal)MaxNum).ToString("0.##")+"到期时间："+expdate.Date.ToString("d")+"'><span style=\"color:#ff0000\">" + ((decimal)MinNum).ToString("0.##") + "</span>/" + ((decimal)MaxNum).ToString("0.##") + Text + "</span>";
                    }
                    else
                    {
                        litText.Text = "<span>" + ((decimal)t2 / (t > 0 ? (decimal)t : decimal.One) * 100).ToString("0.##") + "</span>" + Text;
                    }
                    decimal p = Convert.ToDecimal(swq.Tools.ISNull(t2, "0")) / swq.Tools.ISNull(t, false);
                    if (Width.Contains("%")) Width = "40px";
                    int w = swq.Tools.GetInt(Width);
                    int w2 = (int)(w * p);
                    if (Width != "") divProBg.Style[HtmlTextWriterStyle.Width] = Width;
                    if (TextWidth != "") spanText.Style[HtmlTextWriterStyle.Width] = TextWidth;
                }
            }
            else
            {
                // Without both dates, Number mode prints done/total and Proport shows MinNum as a
                // percentage of MaxNum, dividing by 1 when MaxNum is not positive; 3 of 8 shows as
                // 37.5.
                if (Mode == ProgressMode.Number)
                    litText.Text = "<span style=\"color:#ff0000\">" + ((decimal)MinNum).ToString("0.##") + "</span>/" + ((decimal)MaxNum).ToString("0.##") + Text;
                else
                litText.Text = "<span>" + ((decimal)MinNum / ((decimal)MaxNum > decimal.Zero ? (decimal)MaxNum : decimal.One) * 100).ToString("0.##") + "</span>" + Text;
                
                decimal p = Convert.ToDecimal(swq.Tools.ISNull(MinNum, "0")) / swq.Tools.ISNull(MaxNum, false);
                if (Width.Contains("%")) Width = "40px";
                int w = swq.Tools.GetInt(Width);
                int w2 = (int)(w * p);
                if (Width != "") divProBg.Style[HtmlTextWriterStyle.Width] = Width;
                if (TextWidth != "") spanText.Style[HtmlTextWriterStyle.Width] = TextWidth;
            }
        }



        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
