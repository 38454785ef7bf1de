/*
 * Builds a report for the class named by the ClassID query value. Page_Load checks purview and
 * school, then on first load Complex binds the class row, fills four percentage bars and combines
 * four ratios from GetPercent into a quality score out of 100. A user outside PurviewGroup.教务管理权限
 * sees data only if they are in the 老师工作台权限 group and are the class's TeacherID or HeadTeacherID;
 * anyone else gets the page with nothing bound. Members of user group 1 also get the profit table,
 * built from the class fee, GetAttendPrice's summed attended price and teacher pay, plus a margin
 * score.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;
using static VELLEREN.swq;
using static VELLEREN.db;
using VELLEREN.UserCol;
using System.Web;
using VELLEREN.Kernel;

namespace VELLEREN.Class
{
    public class ClassReport : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected FormView fvClassInfo;
        protected Progress progress1;
        protected Progress progress2;
        protected Progress progress3;
        protected Progress progress4;
        protected Label labScore;
        protected HtmlTable tbProfit;
        protected Label labAllFee;
        protected Label labAttendPrice;
        protected Label labTeacherLessonFee;
        protected Label labCProfit;
        protected Label labAllProfit;
        protected Label labScore2;

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurview(Purviews.其它_普通用户_查询分析);
            // ClassID is parsed with int.Parse here and again before each query below, so a
            // missing or non-numeric value throws before any data is read.
            VSchool(KeyName.ClassID, int.Parse(Request.QueryString["ClassID"]));
            swq.JScript.wpCalendar();
            if (!IsPostBack)
            {
                Complex();
            }
          
           
        }
        /// <summary>
        /// Returns a/b as a fraction, or -1 when b is zero; Complex multiplies that -1 by its
        /// weight unchanged, so PlanCount 0 gives an enrolment term of 10 × -1 = -10.
        /// </summary>
        private decimal GetPercent(decimal a, decimal b)
        {
            if (b == 0m) return -1;
            return a / b;
        }
        /// <summary>
        /// Maps ctype 1 to the one-to-one labels and any other ctype to the large-class labels;
        /// within each, unitid 1 picks the lesson-hour label and any other unitid the term label.
        /// </summary>
        public string GetClassMode(int unitid, int ctype)
        {
            if (ctype == 1)
            {
                if (unitid == 1) return "课时制(1v1)";
                return "学期制";
            }
            else
            {
                if (unitid == 1) return "课时制(大班)";
                return "学期制(大班)";
            }
        }   
        private void Complex()
        {
            DataTable dt = VELLEREN.db.Class.GetClass(int.Parse(Request.QueryString["ClassID"]));
            if (!IsPurviewGroup(PurviewGroup.教务管理权限))
            {
                if (IsPurviewGroup(PurviewGroup.老师工作台权限))
                {
                    // Teacher-group users pass only if their UserID equals TeacherID or
                    // HeadTeacherID, with -1 passed as the fallback for HeadTeacherID.
                    int tid = Convert.ToInt32(dt.Rows[0]["TeacherID"]);
                    int htid = Data.GetInt32(dt.Rows[0]["HeadTeacherID"], -1);
                    if (UserInfo.UserID != tid && UserInfo.UserID != htid) return;
                }
                else { return; }
            }


            fvClassInfo.DataSource = dt;
            fvClassInfo.DataBind();
            ViewState["StartDate"] = dt.Rows[0]["StartDate"];
            ViewState["EndDate"] = dt.Rows[0]["EndDate"];
            ViewState["ClassType"] = dt.Rows[0]["ClassType"];
            ViewState["UnitID"] = dt.Rows[0]["UnitID"];
            ViewState["CourseProgress"] = dt.Rows[0]["CourseProgress"];

            decimal scount =0m, attendance=0m, finishlesson = 0m, change =0m;
            // The weights sum to 100, so every ratio at 1 with no changes scores 10 + 60 + 20 + 10
            // = 100.
            decimal sf = 10, attendancef = 60, finishlessonf = 20, changef = 10;
            
            progress1.MaxNum = Convert.ToInt32(dt.Rows[0]["PlanCount"]);
            progress1.MinNum = Convert.ToInt32(dt.Rows[0]["StuCount"]);
            progress1.Mode = Progress.ProgressMode.Proport;
            progress1.Text = "%";
            //计算学生开班率
            scount = GetPercent(Convert.ToInt32(dt.Rows[0]["StuCount"]), Convert.ToInt32(dt.Rows[0]["PlanCount"]));   

            progress2.Mode = Progress.ProgressMode.Proport;
            progress2.Text = "%";
            progress3.Mode = Progress.ProgressMode.Proport;
            progress3.Text = "%";
            progress4.Mode = Progress.ProgressMode.Proport;
            progress4.Text = "%";
            DataTable dtAttendance = MSChartReport.GetAttendance(int.Parse(Request.QueryString["ClassID"]),null,null);
            // With no attendance row the attendance ratio stays 0, and the 60-point term adds
            // nothing unless CourseProgress is 0 below.
            if (dtAttendance.Rows.Count > 0)
            {
                progress2.MaxNum = Convert.ToInt32(dtAttendance.Rows[0]["sAllCount"]);
                progress2.MinNum = Convert.ToInt32(dtAttendance.Rows[0]["sFactCount"]);
                progress2.Mode = Progress.ProgressMode.Proport;
                progress2.Text = "%";
                //算出实到率
                attendance = GetPercent(Convert.ToInt32(dtAttendance.Rows[0]["sFactCount"]), Convert.ToInt32(dtAttendance.Rows[0]["sAllCount"]));
            }

            DataTable dt2 = MSChartReport.GetFullLesson(int.Parse(Request.QueryString["ClassID"]));
            if (dt2.Rows.Count > 0)
            {
                // Compares StuClass_Lessons to Class_Lessons, with 0 as the fallback for each; no
                // row leaves finishlesson at 0.
                progress3.MaxNum = Data.GetDecimal(dt2.Rows[0]["Class_Lessons"], 0);
                progress3.MinNum = Data.GetDecimal(dt2.Rows[0]["StuClass_Lessons"], 0);
                progress3.Mode = Progress.ProgressMode.Proport;
                progress3.Text = "%";
                //算出学生的课时量的比例(自当前班级)
                finishlesson = GetPercent(Data.GetDecimal(dt2.Rows[0]["StuClass_Lessons"],0), Data.GetDecimal(dt2.Rows[0]["Class_Lessons"],0));
            }

            DataTable dtChange = MSChartReport.GetChange(int.Parse(Request.QueryString["ClassID"]));
            if (dtChange.Rows.Count > 0)
            {
                // Columns are read by position: column 0 is the total used as MaxNum and column 1
                // the part used as MinNum.
                progress4.MaxNum = Data.GetInt32(dtChange.Rows[0][0], 0);
                progress4.MinNum = Data.GetInt32(dtChange.Rows[0][1], 0);
                progress4.Mode = Progress.ProgressMode.Proport;
                progress4.Text = "%";

                // Enters the score as (1 - change) × 10: 2 of 20 changed gives change 0.1 and a
                // term of 9; no row keeps change at 0 and the full 10.
                change = GetPercent(Data.GetInt32(dtChange.Rows[0][1], 0), Data.GetInt32(dtChange.Rows[0][0], 0));
            }
            //如果课时制，不存在签到率的字段，将签到率作为 实到率
            if ((decimal)ViewState["CourseProgress"] == 0) attendance = 1;
            //得到一个课堂的质量分数
            decimal score = scount * sf + attendance * attendancef + finishlesson * finishlessonf + (1m - change) * changef;
            // Example: scount 0.8, attendance 0.9, finishlesson 0.5 and change 0.1 give 8 + 54 +
            // 10 + 9 = 81, shown green; exactly 60 is shown red.
            if (score > 60)
            {
                labScore.ForeColor = System.Drawing.Color.Green;
            }
            else
            {
                labScore.ForeColor = System.Drawing.Color.Red;
            }
            labScore.Text = score.ToString("f2");

            // Only members of user group 1 see the profit table; for everyone else it is hidden
            // and no fee queries run.
            if (UserInfo.UserGroupContains(1))
            {
                tbProfit.Visible = true;
                decimal allfee = MSChartReport.GetClassFee(int.Parse(Request.QueryString["ClassID"]));
                labAllFee.Text = allfee.ToString("c2");
                decimal attendPrice = GetAttendPrice();   
                labAttendPrice.Text = attendPrice.ToString("c2");

 

                decimal teacherfee =0m;

                DataTable dtTeacherFee = MSChartReport.GetTeacherFee(int.Parse(Request.QueryString["ClassID"]));
                if (dtTeacherFee.Rows.Count > 0)
                {
                    // A positive LessonFee selects ClassFee as the teacher pay, otherwise UserFee;
                    // with no row, zero pay is shown and teacherfee stays 0.
                    if (Convert.ToDecimal(dtTeacherFee.Rows[0]["LessonFee"]) > 0m)
                    {
                        teacherfee = Convert.ToDecimal(dtTeacherFee.Rows[0]["ClassFee"]);
                        labTeacherLessonFee.Text = teacherfee.ToString("c2");
                    }
                    else
                    {
                        teacherfee = Convert.ToDecimal(dtTeacherFee.Rows[0]["UserFee"]);
                        labTeacherLessonFee.Text = teacherfee.ToString("c2");
                    }
                }
                else { labTeacherLessonFee.Text = 0m.ToString("c2"); }

                // Class profit is attended price minus teacher pay, and overall profit is total
                // fee minus teacher pay, both formatted as currency.
                labCProfit.Text = (attendPrice - teacherfee).ToString("c2");
                labAllProfit.Text = (allfee - teacherfee).ToString("c2");
                decimal overScore = 0m;
                // A finished class (EndDate a DateTime on or before now) measures margin against
                // the whole fee, otherwise against the attended price. For example, fee 10000 and
                // pay 3000 give 7000 / 10000 × 100 = 70, shown green; a zero or negative base
                // yields 100.
                if (ViewState["EndDate"] is DateTime && (DateTime)ViewState["EndDate"] <= cDateTime.Now)
                {
                    if (allfee > 0m) overScore = ((allfee - teacherfee) / allfee) * 100m;
                    else overScore = 100m;
                }
                else
                {
                    if (attendPrice > 0m) overScore = ((attendPrice - teacherfee) / attendPrice) * 100m;
                    else overScore = 100m;
                }
                
                if (overScore > 60)
                {
                    labScore2.ForeColor = System.Drawing.Color.Green;
                }
                else
                {
                    labScore2.ForeColor = System.Drawing.Color.Red;
                }
                labScore2.Text = overScore.ToString("f2");
            }
            else
            {
                tbProfit.Visible = false;
            }
        }

        private decimal GetAttendPrice()
        {
            DataTable dt2 = null;
            dt2 = MSChartReport.GetAttendPrice(int.Parse(Request.QueryString["ClassID"]));
            
            // Sums attendPrice over every row returned for the class; Compute gives DBNull when
            // there is nothing to sum, which becomes 0.
            object o = dt2.Compute("sum(attendPrice)","");
            if (Convert.IsDBNull(o)) return 0m;
            return Convert.ToDecimal(o);
        }
    }
}
