/*
 * Lists a student's bill items, turns each row's processing state into a status badge and link,
 * lets unprocessed rows be checked for a refund, and changes a gift's state through a grid
 * command. Bind loads the items by the StudentID query value and runs on first load and after each
 * state change. RowDataBound picks the control to show by ProductType and DealWithState.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data;


namespace VELLEREN.Finance
{
    /// <summary>
    /// 财务系统-财务-学员购买产品
    /// </summary>
    public class StuProduct : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected GridView GridView1;
        protected Button btnBack;
        protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
        protected System.Web.UI.HtmlControls.HtmlInputButton Button1;

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.财务管理权限);
            if (!IsPostBack)
            {
                Bind();
            }
        }

        private void Bind()
        {
            // GetInt is used on StudentID here instead of int.Parse.
            DataTable dt = db.Bill.GetBillItems(swq.Tools.GetInt(Request.QueryString["StudentID"]));
            GridView1.DataSource = dt;
            GridView1.DataBind();
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "currentClass = this.className; this.className='mousebg';");
                e.Row.Attributes.Add("onmouseout", "this.className = currentClass;");
                DataRowView dr = (DataRowView)e.Row.DataItem;
                // Only items with DealWithState 0 can be checked. Processed (1) and refunded (-1)
                // rows stay disabled, so btnBack_Click can collect only untouched items.
                int dealWithState = (int)dr["DealWithState"];
                HtmlInputCheckBox cbx = (HtmlInputCheckBox)e.Row.FindControl("cbxProductID");
                if (dealWithState == 0)
                {
                    cbx.Disabled = false;
                }
                else
                {
                    cbx.Disabled = true;
                }
                HyperLink hlkState = (HyperLink)e.Row.FindControl("hlkState");
                LinkButton lbnState = (LinkButton)e.Row.FindControl("lbnState");
                HtmlContainerControl divState = (HtmlContainerControl)e.Row.FindControl("divState");
                // Each row has both a HyperLink and a LinkButton. Course and fee rows use the
                // hyperlink and hide the button, while gift rows do the reverse until they are
                // refunded.
                switch ((int)dr["ProductType"])
                {
                    case 1://课单
                        int stuNums = db.Course.GetCourseUnit((int)dr["ProductID"]);
                        if (e.Row.RowState == DataControlRowState.Edit || e.Row.RowState == (DataControlRowState.Alternate | DataControlRowState.Edit))
                        {
                            DropDownList ddlContinueReg = (DropDownList)e.Row.FindControl("ddlContinueReg");
                            swq.Web.Selected(ddlContinueReg, dr["ContinueReg"]);
                        }
                        lbnState.Text = "";
                        lbnState.Enabled = false;
                        lbnState.Visible = false;
                        switch (dealWithState)
                        {
                            // Only a course that already has a class chosen links to StuClass.
                            // GetUrl carries the current path and query so that page can return
                            // here.
                            case 1://已选班
                                hlkState.Text = "已选班";
                                divState.Attributes["class"] = "lab_button processed";
                                hlkState.NavigateUrl = string.Format("StuClass.aspx?StudentID={0}&ProductID={1}&BillItemID={2}&GetUrl={3}", dr["StudentID"], dr["ProductID"], dr["BillItemID"], swq.Web.PathAndQuery());
                                break;
                            case 0://未选班
                                hlkState.Text = "未选班";
                                divState.Attributes["class"] = "lab_button untreated";
                                break;
                            case -1://已退
                                hlkState.Text = "已退";
                                break;
                        }
                        break;
                    case 2://杂费
                        int feeItemId = (int)dr["ProductID"];
                        switch (dealWithState)
                        {
                            case 0://未处理
                                hlkState.Text = "未处理";
                                divState.Attributes["class"] = "lab_button untreated";
                                DataRow row = swq.Cache.GetFeeItem().Rows.Find(feeItemId);
                                if (row != null)
                                {
                                    // A fee item links onward only when its cached QuantifiedType
                                    // is above -1. Otherwise the status text is blanked too. If
                                    // the item is missing from the cache, the text stays but no
                                    // link is set.
                                    if ((int)row["QuantifiedType"] > -1)
                                    {
                                        hlkState.NavigateUrl = string.Format("PostStuFeeItem.aspx?StudentID={0}&ProductID={1}&BillItemID={2}&GetUrl={3}", dr["StudentID"], dr["ProductID"], dr["BillItemID"], swq.Web.PathAndQuery());
                                    }
                                    else
                                    {
                                        hlkState.Text = "";
                                        hlkState.NavigateUrl = "";
                                    }
                                }
                                break;
                            case 1://已处理
                                hlkState.Text = "已处理";
                                divState.Attributes["class"] = "lab_button processed";
                                DataRow row1 = swq.Cache.GetFeeItem().Rows.Find(feeItemId);
                                if (row1 != null)
                                {
                                    if ((int)row1["QuantifiedType"] > -1)
                                    {
                                        hlkState.NavigateUrl = string.Format("StuFeeItem.aspx?StudentID={0}&ProductID={1}&BillItemID={2}&GetUrl={3}", dr["StudentID"], dr["ProductID"], dr["BillItemID"], swq.Web.PathAndQuery());
                                    }
                                    else
                                    {
                                        hlkState.Text = "";
                                        hlkState.NavigateUrl = "";
                                    }
                                }
                                break;
                            case -1://已退
                                hlkState.Text = "已退";
                                break;
                        }
                        break;
                    case 8://礼品
                        hlkState.Text = "";
                        hlkState.Enabled = false;
                        hlkState.Visible = false;
                        switch (dealWithState)
                        {
                            case 0:
                                lbnState.Text = "未发";
                                divState.Attributes["class"] = "lab_button untreated";
                                break;
                            case 1:
                                lbnState.Text = "已发";
                                divState.Attributes["class"] = "lab_button processed";
                                break;
                            // A refunded gift hides the LinkButton and brings the hyperlink back
                            // to show the refunded text, so it can no longer trigger ChangeState.
                            case -1:
                                lbnState.Text = "";
                                lbnState.Enabled = false;
                                lbnState.Visible = false;
                                hlkState.Enabled = true;
                                hlkState.Visible = true;
                                hlkState.Text = "已退";
                                break;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Each checked box's Value is parsed as an int and collected, and the Ids from StringID
        /// are passed to PostOutBill along with the student and the return URL.
        /// </summary>
        protected void btnBack_Click(object sender, EventArgs e)
        {
            StringID ids = new StringID();
            foreach (GridViewRow row in GridView1.Rows)
            {
                HtmlInputCheckBox cbx = (HtmlInputCheckBox)row.FindControl("cbxProductID");
                if (cbx.Checked)
                {
                    ids.Items.Add(int.Parse(cbx.Value));
                }
            }
            Response.Redirect(string.Format("PostOutBill.aspx?StudentID={0}&BillItemID={1}&GetUrl={2}", Request.QueryString["StudentID"], ids.Ids, swq.Web.PathAndQuery()));
        }

        protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // BillItemState is called with 8 for the item in CommandArgument, and the grid is
            // rebound. DealWithState is then read back from BillItem so the log records the state
            // actually stored.
            if (e.CommandName == "ChangeState")
            {
                db.Bill.BillItemState(int.Parse(e.CommandArgument.ToString()), 8);
                Bind();
                int state = (int)db.GetValue("BillItem", "DealWithState", "BillItemID", int.Parse(e.CommandArgument.ToString()));
                swq.Web.InsertSysLog(string.Format("{0}将BillItemID={1}状态修改为{2}", UserInfo.TrueName, e.CommandArgument.ToString(), state), UserInfo, UserEvent.Update);
            }
        }
    }
}
