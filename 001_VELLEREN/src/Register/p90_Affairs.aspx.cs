/*
 * Lets the user pick how a student is placed into classes for one bill item, using option 0, 1 or
 * 2 of rblType, each of which leads to a different page. On the first load it enables or disables
 * the options based on the student's existing classes for the product, the system switches and the
 * bill item's unit. A change of selection posts back to rblType_SelectedIndexChanged, which calls
 * Status. Status redirects and passes StudentID, ProductID, BillItemID and the current path along.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using VELLEREN;

namespace VELLEREN.Register
{
    public class Affairs : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected HtmlTable tabPost;
        protected RadioButtonList rblType;
        protected HtmlGenericControl __mt_labBack;

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.教务管理权限);
            CallPurview(Purviews.教务_教务_选班处理);
            if (!IsPostBack)
            {
                // Option 0 is enabled only when GetStuClass returns at least one row for this
                // product and student.
                DataTable dt = db.TimeClass.GetStuClass(int.Parse(Request.QueryString["ProductID"]), int.Parse(Request.QueryString["StudentID"]),
                    false);
                if (dt.Rows.Count > 0)
                {
                    rblType.Items.FindByValue("0").Enabled = true;
                }
                else
                {
                    rblType.Items.FindByValue("0").Enabled = false;
                }
                // Option 1 remains available if either HourBigClass or BigClass is on.
                if (!swq.HourBigClass && !swq.BigClass)
                {
                    rblType.Items.FindByValue("1").Enabled = false;
                }
                if (!swq.HourOneClass)
                {
                    rblType.Items.FindByValue("2").Enabled = false;
                }
                // Rows[0] requires BillItemID to match a bill item row. A UnitID of 1 disables
                // option 2 even when HourOneClass is on.
                int UnitID=(int)db.Bill.GetBillItem(int.Parse(Request.QueryString["BillItemID"])).Rows[0]["UnitID"];
                if (UnitID == 1)
                {
                    rblType.Items.FindByValue("2").Enabled = false;
                }
            }
        }

        private void Status()
        {
            string GetUrl2 = "";
            // When a geturl2 value is present, the URL-encoded GetUrl value is forwarded as
            // GetUrl2; otherwise GetUrl2 is passed empty.
            if (!string.IsNullOrEmpty(Request.QueryString["geturl2"]))
            {
                GetUrl2 = HttpContext.Current.Server.UrlEncode(Request.QueryString["GetUrl"]);
            }
            // Response.Redirect(url) ends the response, so at most one of these branches takes
            // effect. Option 0 goes to EditStuClass, option 2 to PostOneClass and option 1 to
            // PostStuClass, and only options 0 and 1 add module=1.
            if (int.Parse(rblType.SelectedValue) == 0)
            {
                Response.Redirect(string.Format("EditStuClass.aspx?module=1&StudentID={0}&ProductID={1}&BillItemID={2}&GetUrl={3}&GetUrl2={4}",
                    int.Parse(Request.QueryString["StudentID"]),int.Parse(Request.QueryString["ProductID"]),
                    int.Parse(Request.QueryString["BillItemID"]),swq.Web.PathAndQuery(),GetUrl2));
            }
            if (int.Parse(rblType.SelectedValue) == 2)
            {
                Response.Redirect(string.Format("PostOneClass.aspx?StudentID={0}&ProductID={1}&BillItemID={2}&GetUrl={3}&GetUrl2={4}",
                    int.Parse(Request.QueryString["StudentID"]), int.Parse(Request.QueryString["ProductID"]),
                    int.Parse(Request.QueryString["BillItemID"]), swq.Web.PathAndQuery(), GetUrl2));
            }
            if (int.Parse(rblType.SelectedValue) == 1)
            {
                Response.Redirect(string.Format("PostStuClass.aspx?module=1&StudentID={0}&ProductID={1}&BillItemID={2}&GetUrl={3}&GetUrl2={4}",
                    int.Parse(Request.QueryString["StudentID"]), int.Parse(Request.QueryString["ProductID"]),
                    int.Parse(Request.QueryString["BillItemID"]), swq.Web.PathAndQuery(), GetUrl2));
            }
        }

        protected void rblType_SelectedIndexChanged(object sender, EventArgs e)
        {
            Status();
        }
    }
}
