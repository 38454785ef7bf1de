/*
 * Shows one class, chosen by the ClassID query value, with two progress bars and three report
 * frames. On the first load it binds the class row to fvClassInfo and fills the AttendanceProgress
 * bar from CourseProgress and Lessons. It fills the ContinueRegProgress bar from confirmed and
 * total counts, and shows the fee row only to users holding the finance permission. The class's
 * UnitID picks the ddlType value, and BindLink then writes the report URLs into the frames;
 * changing ddlType or ddlChart rebuilds them.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;

namespace VELLEREN.Chart {
    public class Affairs_Class : autoUserInfo {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected FormView fvClassInfo;
        protected DropDownList ddlType;
        protected DropDownList ddlChart;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ifReport;
        protected DropDownList ddlChart2;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ifReport1;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ifReport2;

        protected void Page_Load(object sender, EventArgs e) {
            CallPurview(Purviews.其它_普通用户_查询分析);

            if (!IsPostBack)
            {
                // The page expects ClassID to be an integer naming an existing class: int.Parse
                // throws otherwise, and later lines read dt.Rows[0] without checking that a row
                // exists.
                DataTable dt = db.Class.GetClass(int.Parse(Request.QueryString["ClassID"]));
                fvClassInfo.DataSource = dt;
                fvClassInfo.DataBind();

                #region 绑定出勤进度

                DataTable dtAttendanceInfo = db.Class.GetAttendance(int.Parse(Request.QueryString["ClassID"]));
                // With no attendance row, the bar keeps its defaults. Otherwise MinNum gets the
                // lessons done and MaxNum the total, so 12 done of 40 gives 12 and 40; missing
                // values count as 0.
                if (dtAttendanceInfo.Rows.Count > 0)
                {
                    VELLEREN.UserCol.Progress AttendanceProgress = (VELLEREN.UserCol.Progress)fvClassInfo.FindControl("AttendanceProgress");
                    AttendanceProgress.Mode = VELLEREN.UserCol.Progress.ProgressMode.Proport;
                    int CourseProgress = swq.Data.GetInt32(dtAttendanceInfo.Rows[0]["CourseProgress"], 0);
                    int Lessons = swq.Data.GetInt32(dtAttendanceInfo.Rows[0]["Lessons"], 0);
                    AttendanceProgress.MinNum = CourseProgress;
                    AttendanceProgress.MaxNum = Lessons;
                }
                #endregion

                #region 绑定续报率

                // A UnitID of 2 selects type 1, and anything else selects type 0. The same rule
                // sets ddlType below, so the report frames use the same type. The returned array
                // holds the total at index 0 and the confirmed count at index 1, both parsed as
                // ints.
                string[] classContinueRegInfo = db.Class.GetContinueReg(((int)dt.Rows[0]["UnitID"] == 2) ? 1 : 0, int.Parse(Request.QueryString["ClassID"]));
                VELLEREN.UserCol.Progress ContinueRegProgress = (VELLEREN.UserCol.Progress)fvClassInfo.FindControl("ContinueRegProgress");
                ContinueRegProgress.Mode = VELLEREN.UserCol.Progress.ProgressMode.Proport;
                int Confirmed = int.Parse(classContinueRegInfo[1]);
                int total = int.Parse(classContinueRegInfo[0]);
                ContinueRegProgress.MinNum = Confirmed;
                ContinueRegProgress.MaxNum = total;
                #endregion

                ddlType.SelectedValue = ((int)dt.Rows[0]["UnitID"] == 2) ? "1" : "0";
                
                // The fee row is revealed by clearing its inline style; otherwise it is hidden
                // with both visibility and display, and the label shows "-". "c2" formats the fee
                // as currency with two decimals in the current culture.
                if (IsPurview(Purviews.行政_决策者_财务分析))
                {
                    System.Web.UI.HtmlControls.HtmlControl trClassFee = (System.Web.UI.HtmlControls.HtmlControl)fvClassInfo.FindControl("trClassFee");
                    trClassFee.Style.Clear();

                    decimal ClassFee = db.Class.GetClassFee(int.Parse(Request.QueryString["ClassID"]));
                    Label labFee = (Label)fvClassInfo.FindControl("labFee");
                    labFee.Text = ClassFee.ToString("c2");
                }
                else
                {
                    System.Web.UI.HtmlControls.HtmlControl trClassFee = (System.Web.UI.HtmlControls.HtmlControl)fvClassInfo.FindControl("trClassFee");
                    trClassFee.Style.Add(System.Web.UI.HtmlTextWriterStyle.Visibility, "hidden");
                    trClassFee.Style.Add(System.Web.UI.HtmlTextWriterStyle.Display, "none");
                    Label labFee = (Label)fvClassInfo.FindControl("labFee");
                    labFee.Text = "-";
                }
                // BindLink runs after ddlType is set, so the first links already carry the class's
                // type.
                BindLink();
            }
        }

        /// <summary>
        /// Only the report names are URL-encoded; ClassID is copied from the query as it came. The
        /// first and third frames take their chart from ddlChart, the second from ddlChart2.
        /// </summary>
        private void BindLink()
        {
            string link = string.Format("../Report/SilverReport.aspx?reportDb={0}&ClassID={1}&Chart={2}&Type={3}",
            Server.UrlEncode("班级续报率"), Request.QueryString["ClassID"], ddlChart.SelectedValue, ddlType.SelectedValue);
            ifReport.Attributes.Add("src", link);

            link = string.Format("../Report/SilverReport.aspx?reportDb={0}&ClassID={1}&Chart={2}&Type={3}",
            Server.UrlEncode("班级流失率"), Request.QueryString["ClassID"], ddlChart2.SelectedValue, ddlType.SelectedValue);
            ifReport1.Attributes.Add("src", link);

            link = string.Format("../Report/SilverReport.aspx?reportDb={0}&ClassID={1}&Chart={2}&Type={3}",
            Server.UrlEncode("班级出勤趋势"), Request.QueryString["ClassID"], ddlChart.SelectedValue, ddlType.SelectedValue);
            ifReport2.Attributes.Add("src", link);
        }

        protected void ddlType_SelectedIndexChanged(object sender, EventArgs e)
        {
            BindLink();
        }
        protected void ddlChart_SelectedIndexChanged(object sender, EventArgs e)
        {
            BindLink();
        }
    }
}
