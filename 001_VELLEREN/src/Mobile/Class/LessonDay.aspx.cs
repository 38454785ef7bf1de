/*
 * Shows the lessons scheduled for one day in the user's school on the mobile site. Page_Load
 * requires a 'today' query value and, when it is missing, redirects to itself with the current
 * date. It then labels the page with that date and a Chinese weekday from GetWeek. On the first
 * load it binds the rows from GetLessonTimes_sc for that date and school to the repeater. EndDate
 * and GetWeek are public formatting helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web.UI.WebControls;
using VELLEREN.Kernel;
using System.Drawing;

namespace VELLEREN.Mobile.Class
{
    public partial class LessonDay : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            this.col_Header1.SelectedModule = Mobile.User_Col.Module.jiaowu;//header选中项

            DateTime today;
            if (string.IsNullOrEmpty(Request.QueryString["today"]))
            {
                //缺少参数时默认跳转提供默认参数
                Response.Redirect(string.Format("LessonDay.aspx?today={0}&geturl=" + Server.UrlEncode(Request.QueryString["geturl"]), Server.UrlEncode(cDateTime.Now.Date.ToString()))); return;
            }else 
            {
                // The redirect URL-encodes the date so it round-trips here. DateTime.Parse throws
                // on any value it cannot read.
                today = DateTime.Parse(Request.QueryString["today"]);
            }

            this.labDateAndTime.Text = string.Format("{0}   星期{1}", today.ToString("yyyy年M月d日"), GetWeek(today));
            if (!this.IsPostBack)
            {
                List<Color> colors = swq.Tools.GetColor();//获取自定义的16种时间段颜色
                DataTable dt = db.LessonTime.GetLessonTimes_sc(DateTime.Parse(Request.QueryString["today"]), this.UserInfo.SchoolID);//获取排课数据
                this.repBlock.DataSource = dt; 
                this.repBlock.DataBind();
            }
        }
        public string EndDate(object d)
        {
            // A DBNull end time shows as '...'; any other value shows as hours and minutes on a
            // 24-hour clock, for example 14:05.
            if (Convert.IsDBNull(d)) { return "..."; } else { return Convert.ToDateTime(d).ToString("HH:mm"); }
        }
        public string GetWeek(object d)
        {
            // Input that is not a DateTime yields an empty string. Otherwise the weekday maps to a
            // single character, for example Sunday to 日.
            if (d is DateTime)
            {
                switch (((DateTime)d).DayOfWeek)
                {
                    case DayOfWeek.Sunday: return "日";
                    case DayOfWeek.Monday: return "一";
                    case DayOfWeek.Tuesday: return "二";
                    case DayOfWeek.Wednesday: return "三";
                    case DayOfWeek.Thursday: return "四";
                    case DayOfWeek.Friday: return "五";
                    case DayOfWeek.Saturday: return "六";
                    default:return "";
                }
            }
            return "";
        }
        private ArrayList al = new ArrayList();
    }
}
