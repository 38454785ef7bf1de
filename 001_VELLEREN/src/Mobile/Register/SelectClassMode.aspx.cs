/*
 * Offers three ways to put a student's bill item into a class, and forwards the chosen one with
 * the same StudentID, ProductID and BillItemID. Page_Load checks permissions and keeps a topUrl
 * query value in the __stuclass_topurl cookie, which PostStuClass reads for its final redirect. On
 * first load it disables the first option when the student has no earlier registration for the
 * product, and the third when the bill item's unit is QType.时段.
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

namespace VELLEREN.Mobile.Register
{
    public partial class SelectClassMode : m.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.咨询报名权限);
            CallPurview(Purviews.客服_前台文员_学员选班登记);            
            if (!string.IsNullOrEmpty(Request.QueryString["topUrl"]))
            {
                // The value is URL-encoded here and decoded by PostStuClass, which uses it only if
                // it passes its local-URL check. The cookie is rewritten on postbacks too whenever
                // the query still carries topUrl.
                this.Page.Response.Cookies["__stuclass_topurl"].Value = HttpUtility.UrlEncode(Request.QueryString["topUrl"]);
            }

            if (!IsPostBack)
            {
                //判断老学员
                DataTable dt = db.StuClass.GetStuClass(int.Parse(Request.QueryString[ "ProductID"]), int.Parse(Request.QueryString[ "StudentID"]), false);
                // Existing rows from GetStuClass for this product and student keep the first
                // option usable. Each disabled option also has its label's class set to the
                // disabled style.
                if (dt.Rows.Count > 0)
                {
                    this.lbn00.Enabled = true; //老学员会员卡续费
                }
                else
                {
                    this.lbn00.Enabled = false; //老学员会员卡续费
                    this.lab00.Attributes[ "class"] = "lab_button disabled";
                }

                int nUnitID = (int)db.Bill.GetBillItem(int.Parse(Request.QueryString[ "BillItemID"])).Rows[0]["UnitID"];

                if (nUnitID == (int)QType.时段)
                {
                    this.lbn02.Enabled = false;
                    this.lab02.Attributes[ "class"] = "lab_button disabled";
                }
            }
        }


        protected void lbn00_Click(object sender, EventArgs e)
        {
            // The three handlers differ only in the target page. Each passes the current address
            // as GetUrl and topUrl, and int.Parse rewrites the ids as plain integers, throwing if
            // one is missing or not numeric.
            Response.Redirect(string.Format("EditStuClass.aspx?StudentID={0}&ProductID={1}&BillItemID={2}&GetUrl={3}&topUrl={4}", 
                int.Parse(Request.QueryString[ "StudentID"]),
                int.Parse(Request.QueryString[ "ProductID"]), 
                int.Parse(Request.QueryString[ "BillItemID"]),
                swq.Web.PathAndQuery(),
                swq.Web.topPathAndQuery()
                ));
        }

        protected void lbn01_Click(object sender, EventArgs e)
        {
            Response.Redirect(string.Format("SelectClass.aspx?StudentID={0}&ProductID={1}&BillItemID={2}&GetUrl={3}&topUrl={4}",
                int.Parse(Request.QueryString[ "StudentID"]),
                int.Parse(Request.QueryString[ "ProductID"]),
                int.Parse(Request.QueryString[ "BillItemID"]),
                swq.Web.PathAndQuery(),
                swq.Web.topPathAndQuery()
                ));
        }

        protected void lbn02_Click(object sender, EventArgs e)
        {
            Response.Redirect(string.Format("PostOneClass.aspx?StudentID={0}&ProductID={1}&BillItemID={2}&GetUrl={3}&topUrl={4}", 
                int.Parse(Request.QueryString[ "StudentID"]),
                int.Parse(Request.QueryString[ "ProductID"]), 
                int.Parse(Request.QueryString[ "BillItemID"]),
                swq.Web.PathAndQuery(),
                swq.Web.topPathAndQuery()
                ));
        }
    }
}
