/*
 * Shows a student's lessons on a mobile page. Each load fills the name, face image and school
 * labels, and only the first request binds the repeater to the lesson rows for the StuClassID in
 * the query string. The public helpers turn raw row values into display text: times, weekday
 * characters and attendance labels.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
namespace VELLEREN.Mobile.Student
{
	public partial class LessonList : autoStudentInfo
		{
			protected void Page_Load(object sender, EventArgs e)
			{
				labName.Text = StuInfo.StudentName;
				face.Style.Add("background-image", "url('" + base64Face() + "');");
				// The style is added again on every load, so there is no need to keep it in view
				// state.
				face.EnableViewState = false;
				labSchoolName.Text = swq.SchoolName;
				swq.JScript.regWin();
				// On postbacks the repeater is rebuilt from view state instead of querying again.
				if (!IsPostBack)
				{
		            Bind();
				}
			}
			
			/// <summary>
			/// 繫結這個學生有的課程
			/// </summary>
			private void Bind()
			{
				repBlock.DataSource = db.StuMobile.GetStuLessonTimes(StuInfo.StudentID,swq.Tools.GetInt(Request.QueryString["StuClassID"],0));
                repBlock.DataBind();
			}
			
			/// <summary>
			/// 轉型日期
			/// </summary>
			/// <param name="d"></param>
			/// <returns></returns>
			public string EndDate(object d)
			{
				// A database null shows "..." and any other value shows only hours and minutes,
				// for example 14:05.
				if (Convert.IsDBNull(d))
				{
					return "...";
				}
				else
				{
					return Convert.ToDateTime(d).ToString("HH:mm");
				}
			}
			
			/// <summary>
			/// 取得星期幾
			/// </summary>
			/// <param name="d"></param>
			/// <returns></returns>
			public string GetWeek(object d)
			{
				if (d is System.DateTime)
				{
					// DayOfWeek counts from Sunday as 0, so a Monday gives 1 and returns "一".
					switch ((int)((DateTime)d).DayOfWeek)
					{
						case 0:
							return "日";
						case 1:
							return "一";
						case 2:
							return "二";
						case 3:
							return "三";
						case 4:
							return "四";
						case 5:
							return "五";
						case 6:
							return "六";
						default:
							return "";
					}
				}
				return "";
			}
			
			/// <summary>
			/// 將課程單元出席狀態轉為中文
			/// </summary>
			/// <param name="N"></param>
			/// <returns></returns>
			public string GetAtState(object N)
			{
				// A database null becomes 0, which matches no case. That value, and any value
				// outside 1 to 5, returns null.
				int i = GetInt32(N,0);
				string r = null;
				switch (i)
				{
					case 1:
						r = "出勤";
						break;
					case 2:
						r = "迟到";
						break;
					case 3:
						r = "早退";
						break;
					case 4:
						r = "旷课";
						break;
					case 5:
						r = "请假";
						break;
				}
				return r;
			}

			/// <summary>
			/// 轉為整數，DBNull 時傳回預設值
			/// </summary>
			/// <param name="sourceValue"></param>
			/// <param name="defaultValue"></param>
			/// <returns></returns>
			public int GetInt32(object sourceValue, int defaultValue)
			{
				if (Convert.IsDBNull(sourceValue))
				{
					return defaultValue;
				}
				else
				{
					return Convert.ToInt32(sourceValue);
				}
			}
	}
}
