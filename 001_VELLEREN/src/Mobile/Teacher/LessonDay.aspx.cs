/*
 * Shows one day's lessons for the signed-in user. The day comes from the today query string and is
 * shown with its weekday. On the first load, that day and UserInfo.UserID are passed to
 * db.LessonTime.GetLessonTimes_t, and the returned table is bound to repBlock. EndDate and GetWeek
 * are public formatting helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Drawing;

namespace VELLEREN.Mobile.Teacher
{
    public partial class LessonDay : m.autoUserInfo
    {
        private ArrayList al = new ArrayList();
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.老师工作台权限);
            col_Header1.SelectedModule = VELLEREN.Mobile.User_Col.Module.laoshi;
            // DateTime.Parse throws when today is missing or is not a date, so the page must be
            // reached with it set, as the month calendar's day links do.
            DateTime today = DateTime.Parse(Request.QueryString["today"]);
            // Year, month and day print without leading zeros, followed by spaces, 星期 and the
            // single character from GetWeek.
            labDateAndTime.Text = string.Format("{0}   星期{1}", today.ToString("yyyy年M月d日"), GetWeek(today));
            if (!IsPostBack)
            {
                List<Color> c = swq.Tools.GetColor();
                DataTable dt = db.LessonTime.GetLessonTimes_t(DateTime.Parse(Request.QueryString["today"]), UserInfo.UserID);
                repBlock.DataSource = dt;
                repBlock.DataBind();
            }
        }
        
        public string EndDate(object d)
        {
            // A database null end time shows as an ellipsis; otherwise only hours and minutes, in
            // 24-hour form.
            if (Convert.IsDBNull(d))
            {
                return "...";
            }
            return Convert.ToDateTime(d).ToString("HH:mm");
        }

        public string GetWeek(object d)
        {
            // Any argument that is not a DateTime yields an empty string.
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
                }
            }
            return "";
        }
        
    }
}
