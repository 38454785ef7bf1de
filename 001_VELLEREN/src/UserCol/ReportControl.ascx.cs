/*
 * Lists the enabled reports for one location as links that print with the current keyword. The
 * list is bound at PreRender, and each link's click script comes from PrintScript. The page must
 * also carry the control that registers __mt_ListPrint.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace VELLEREN.UserCol
{
    /// <summary>
    /// 报表链接：列出某位置（1 学员、2 班级、3 报班…）启用的报表，点击用 ReportServer 注册的 __mt_ListPrint 打印
    /// </summary>
    public partial class ReportControl : System.Web.UI.UserControl
    {
        protected Repeater repReports;

        /// <summary>
        /// 报表所用的关键字（学员号、班级号…）
        /// </summary>
        public object Keyword
        {
            get { return ViewState["Keyword"]; }
            set { ViewState["Keyword"] = value; }
        }

        /// <summary>
        /// 报表位置
        /// </summary>
        public int Location
        {
            get { return ViewState["Location"] is int ? (int)ViewState["Location"] : 0; }
            set { ViewState["Location"] = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding waits for PreRender, so a Location or Keyword set in a postback event
            // handler is used.
            this.PreRender += new EventHandler(ReportControl_PreRender);
        }

        void ReportControl_PreRender(object sender, EventArgs e)
        {
            repReports.DataSource = pi.db.getDT("SELECT ReportID, ReportName FROM Report WHERE Location = @Location AND LockState = 1 ORDER BY ReportID", false, false, new OleDbParameter("@Location", Location));
            repReports.DataBind();
        }

        /// <summary>
        /// 一个报表链接的点击脚本
        /// </summary>
        protected string PrintScript(object reportID)
        {
            // The keyword sits inside single quotes, so it is JavaScript-encoded. Report 5 with
            // keyword S001 gives return __mt_ListPrint(5,'S001',0);.
            return string.Format("return __mt_ListPrint({0},'{1}',0);", Convert.ToInt32(reportID), HttpUtility.JavaScriptStringEncode(Convert.ToString(Keyword)));
        }
    }
}
