/*
 * Lists the purchases recorded against one student class. Page_Load checks PurviewGroup.咨询报名权限 on
 * every request. Only on the first GET does Bind fetch rows from db.Bill.GetBuyLessons for the
 * StuClassID query value and bind them to GridView1; postbacks keep whatever the grid already
 * holds.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using seltevio = VELLEREN.swq; using static VELLEREN.swq;



namespace VELLEREN.Register
{
	public class BuyLessonsLog : autoUserInfo
	{
		protected System.Web.UI.HtmlControls.HtmlHead Head1;
		protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.WebControls.GridView GridView1;
		protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
	
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.咨询报名权限);
            if (!IsPostBack)
            {
                Bind();
            }
        }

        private void Bind()
        {
            // The query value is read through swq.Tools.GetInt and handed straight to the data
            // layer, and the returned table is the grid's only data source.
            DataTable dt = db.Bill.GetBuyLessons(swq.Tools.GetInt(Request.QueryString["StuClassID"]));
            GridView1.DataSource = dt;
            GridView1.DataBind();
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;

                int ServiceState = (int)drv["ServiceState"];
            }
        }
	}
}
