/*
 * Page that offers three ways to choose a class for a student's bill item and redirects to the
 * matching page with the same StudentID, ProductID and BillItemID. On first load lbn00 is enabled
 * only when db.StuClass returns rows for the product and student, and lbn02 is disabled when the
 * bill item's UnitID is 2. Each button builds its target URL from the module number, the current
 * path and query as GetUrl, and a GetUrl2 value.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace VELLEREN.Register
{
    public class SelectClassMode : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected LinkButton lbn00;
        protected LinkButton lbn01;
        protected LinkButton lbn02;
        protected HtmlGenericControl __mt_labBack;
        protected void Page_Load(object sender, EventArgs e)
        {
            // The Register branch also covers any ModuleType other than Affairs.
            switch (ModuleType)//根据系统类型进入不同权限分支
            {
                case ModuleType.Register:
                default:
                    CallPurviewGroup(PurviewGroup.咨询报名权限);
                    CallPurview(Purviews.客服_前台文员_学员选班登记);
                    Title = "选班办理-客服";
                    break;
                case ModuleType.Affairs:
                    CallPurviewGroup(PurviewGroup.教务管理权限);
                    CallPurview(Purviews.教务_教务_选班处理);
                    Title = "选班办理-教务";
                    break;
            }

            if (!IsPostBack)
            {
                // The trailing false is passed as it stands, and only the row count of the result
                // is used.
                DataTable stuClass = db.StuClass.GetStuClass(int.Parse(Request.QueryString["ProductID"]), int.Parse(Request.QueryString["StudentID"]), false);
                if (stuClass.Rows.Count > 0)
                {
                    lbn00.Enabled = true;
                }
                else
                {
                    lbn00.Enabled = false;
                }
                // Rows[0] needs a bill item to exist for BillItemID.
                int UnitID = (int)db.Bill.GetBillItem(int.Parse(Request.QueryString["BillItemID"])).Rows[0]["UnitID"];
                if (UnitID == 2)
                {
                    lbn02.Enabled = false;
                }
            }
        }
        //修改选班
        protected void lbn00_Click(object sender, EventArgs e)
        {
            string geturl2 = "";
            if (!string.IsNullOrEmpty(Request.QueryString["geturl2"]))
            {
                geturl2 = HttpContext.Current.Server.UrlEncode(Request.QueryString["GetUrl"]);
            }
            // All three IDs go through int.Parse, so the redirect happens only when each one is an
            // integer; swq.Web.PathAndQuery() becomes GetUrl.
            Response.Redirect(String.Format("EditStuClass.aspx?module={0}&StudentID={1}&ProductID={2}&BillItemID={3}&GetUrl={4}&GetUrl2={5}", (int)ModuleType, int.Parse(Request.QueryString["StudentID"]), int.Parse(Request.QueryString["ProductID"]), int.Parse(Request.QueryString["BillItemID"]), swq.Web.PathAndQuery(), geturl2));
        }
        //直接选班
        protected void lbn01_Click(object sender, EventArgs e)
        {
            string geturl2 = "";
            if (!string.IsNullOrEmpty(Request.QueryString["geturl2"]))
            {
                geturl2 = HttpContext.Current.Server.UrlEncode(Request.QueryString["GetUrl"]);
            }
            // Same URL as lbn00, with PostStuClass.aspx as the target.
            Response.Redirect(String.Format("PostStuClass.aspx?module={0}&StudentID={1}&ProductID={2}&BillItemID={3}&GetUrl={4}&GetUrl2={5}", (int)ModuleType, int.Parse(Request.QueryString["StudentID"]), int.Parse(Request.QueryString["ProductID"]), int.Parse(Request.QueryString["BillItemID"]), swq.Web.PathAndQuery(), geturl2));
        }
        //按1V1选班
        protected void lbn02_Click(object sender, EventArgs e)
        {
            string geturl2 = "";
            if (!string.IsNullOrEmpty(Request.QueryString["geturl2"]))
            {
                geturl2 = HttpContext.Current.Server.UrlEncode(Request.QueryString["GetUrl"]);
            }
            // Same URL as lbn00, with PostOneClass.aspx as the target.
            Response.Redirect(String.Format("PostOneClass.aspx?module={0}&StudentID={1}&ProductID={2}&BillItemID={3}&GetUrl={4}&GetUrl2={5}", (int)ModuleType, int.Parse(Request.QueryString["StudentID"]), int.Parse(Request.QueryString["ProductID"]), int.Parse(Request.QueryString["BillItemID"]), swq.Web.PathAndQuery(), geturl2));
        }
    }
}
