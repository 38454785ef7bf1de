/*
 * Lists a student's bills in GridView1 and, when a row is selected, that bill's line items in
 * gvItems. Page_Load sets the permission group, title and hidden columns from ModuleType. It then
 * binds the grid on the first request, or on a postback whose event argument is billbind. During
 * binding, each data row is highlighted, given state icons and payment links, and stripped of edit
 * and delete rights where the user lacks them. Row selection toggles an expand icon whose index is
 * kept in ViewState["lastIndex"]. Deleting a bill rebinds the grid, clears that index and writes a
 * log entry.
 */
namespace VELLEREN.Register
{
    using VELLEREN.Kernel;
    using VELLEREN.UserCol;
    using System;
    using System.Data;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class StuBill : autoUserInfo
    {
        protected GridView GridView1;
        protected HtmlForm Form1;
        protected HtmlGenericControl divAddBill;
        protected HtmlLink linkStyle;
        protected HtmlGenericControl __mt_labBack;
        protected GridView gvItems;
        protected ReportServer ReportServer1;

        private void Bind()
        {
            // Loads every bill of the student given by the StudentID query value; a BillID query
            // value then preselects the matching row.
            DataTable table = db.Bill.GetBills(swq.Tools.GetInt((object) this.Request.QueryString["StudentID"]));
            this.GridView1.DataSource = table;
            this.GridView1.DataBind();
            if (this.Request.QueryString["BillID"] != null)
            {
                // DataKeys and Rows share indices, so a match at key i selects row i. For example,
                // BillID=42 found on the third row gives SelectedIndex 2, and the loop stops
                // there.
                for (int i = 0; i < this.GridView1.Rows.Count; i++)
                {
                    if (this.GridView1.DataKeys[i].Value.ToString() == this.Request.QueryString["BillID"])
                    {
                        this.GridView1.SelectedIndex = i;
                        this.GridView1.DataBind();
                        break;
                    }
                }
            }
        }

        protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
        {
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Runs once per row during DataBind; header, footer and pager rows are skipped.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView dataItem = (DataRowView) e.Row.DataItem;
                int num = (int) dataItem["StudentID"];
                int num2 = (int) dataItem["PayMethodID"];
                int num3 = (int) dataItem["UserID"];
                int num4 = (int) dataItem["PostSchoolID"];
                DateTime time = (DateTime) dataItem["InsertTime"];
                int num5 = (int) dataItem["PrintCount"];
                int num6 = (int) dataItem["BillTypeID"];
                int num7 = (int) dataItem["PaymentState"];
                decimal num8 = (decimal) dataItem["Payables"];
                long num9 = Convert.ToInt64(dataItem["BillID"]);
                // A missing BillID query value becomes 0, so only a row whose BillID equals a
                // supplied value gets the striking class; for example, ?BillID=15 marks bill 15.
                long num10 = long.Parse(this.Request.QueryString["BillID"] == null ? "0" : this.Request.QueryString["BillID"]);
                if (num9 == num10)
                {
                    e.Row.CssClass = "striking";
                }
                bool flag = false;
                // Only rows with BillTypeID 1 get a state icon and a payment link. For any other
                // type both links are hidden and the state text is set instead.
                if (num6 == 1)
                {
                    HyperLink link = (HyperLink) e.Row.FindControl("hlkState");
                    // PaymentState values 0 to 3 each get their own tooltip and icon colour; any
                    // other value leaves hlkState as the markup defined it.
                    switch (num7)
                    {
                        case 0:
                            link.ToolTip = "未支付";
                            link.CssClass = "glyphicon glyphicon-remove text-danger";
                            break;

                        case 1:
                            link.ToolTip = "已支付";
                            link.CssClass = "glyphicon glyphicon-ok text-success";
                            break;

                        case 2:
                            link.ToolTip = "支付不足";
                            link.CssClass = "glyphicon glyphicon-ok text-danger";
                            break;

                        case 3:
                            link.ToolTip = "支付过多";
                            link.CssClass = "glyphicon glyphicon-ok text-warning";
                            break;
                    }
                    // Unpaid bills with PayMethodID 3 get a QR payment link built from
                    // URLAuthority, SystemVirtualPath and the page name. For example, student 7,
                    // payable 120.50 and bill 15 give
                    // wxpayment.aspx?studentid=7&price=120.50&billid=15. The link points to "#",
                    // and the target travels in data-url.
                    if ((num2 == 3) && (num7 == 0))
                    {
                        HyperLink link4 = (HyperLink) e.Row.FindControl("hlkCode");
                        link4.ImageUrl = accLayer("images/2code_s.gif");
                        string url = swq.URLAuthority + swq.SystemVirtualPath + string.Format("wxpayment.aspx?studentid={0}&price={1}&billid={2}", new object[] { num, num8, num9, swq.Web.PathAndQuery() });
                        link4.NavigateUrl = "#";
                        link4.Attributes.Add("data-url", url);
                        link4.ToolTip = "微信二维码继续支付";
                    }
                    else
                    {
                        HyperLink link5 = (HyperLink) e.Row.FindControl("hlkCode");
                        // Placeholder {4} takes the fifth array element, the integer value of
                        // ModuleType, so the payment page receives the module this list was opened
                        // from.
                        string str2 = string.Format("gopayment.aspx?studentid={0}&price={1}&billid={2}&module={4}", new object[] { num, num8, num9, swq.Web.PathAndQuery(), (int) base.ModuleType });
                        link5.NavigateUrl = "#";
                        link5.Attributes.Add("data-url", str2);
                        link5.ToolTip = "支付记录管理";
                    }
                }
                else
                {
                    HyperLink link2 = (HyperLink) e.Row.FindControl("hlkCode");
                    HyperLink link3 = (HyperLink) e.Row.FindControl("hlkState");
                    link2.Visible = false;
                    link3.Visible = false;
                    link3.Text = "已退回";
                }
                // In Register, rights come from the bill's user, school and insert time, and are
                // withdrawn once PrintCount exceeds 1. In Finance, rights require the purview for
                // managing student consumption. Every other module gets no rights, and rows
                // without rights are passed to VisualEditButtons and VisualDelButtons.
                switch (base.ModuleType)
                {
                    case ModuleType.Register:
                        flag = IsPurview(num3, num4, time);
                        if (num5 > 1)
                        {
                            flag = false;
                        }
                        break;

                    case ModuleType.Finance:
                        flag = IsPurview(0, num4, null, Purviews.财务_财务_学员消费管理);
                        break;

                    default:
                        flag = false;
                        break;
                }
                if (!flag)
                {
                    swq.Web.VisualEditButtons(e.Row);
                    swq.Web.VisualDelButtons(e.Row);
                }
            }
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // The student name is read before the delete runs, so it is still available for the
            // log message.
            long num = Convert.ToInt64(this.GridView1.DataKeys[e.RowIndex].Value);
            string str = db.GetValue("Bill", "StudentName", "BillID", num).ToString();
            if (BillManager.DeleteBillTran(num))
            {
                // After a deletion the row indices shift, so the stored expanded index is cleared
                // rather than left pointing at a different row.
                this.Bind();
                this.ViewState["lastIndex"] = null;
                // The log entry is written only when DeleteBillTran reports success.
                string info = string.Format("<员工>于<日期>删除了{0}号消费单，隶属于学员{1}。", num, str);
                swq.Web.InsertSysLog(info, true, UserEvent.Delete);
            }
        }

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            long num = Convert.ToInt64(this.GridView1.DataKeys[e.NewEditIndex].Value);
        }

        protected void GridView1_SelectedIndexChanging(object sender, GridViewSelectEventArgs e)
        {
            long num = Convert.ToInt64(this.GridView1.DataKeys[e.NewSelectedIndex].Value);
            // The items of the clicked bill are always loaded, whether the click expands or
            // collapses the row.
            this.gvItems.DataSource = db.Bill.GetBillItems(num);
            this.gvItems.DataBind();
            // With no stored index, the clicked row is expanded. A different stored row is
            // collapsed and the clicked one expanded. The same row collapses and the index is
            // cleared. For example, clicking row 2 while row 0 is open closes row 0, opens row 2,
            // stores 2 and calls CreateSubMenu(3, column count), using the 1-based row number.
            if (this.ViewState["lastIndex"] is int)
            {
                int index = (int) this.ViewState["lastIndex"];
                if (index != e.NewSelectedIndex)
                {
                    ImageButton button = (ImageButton) this.GridView1.Rows[index].FindControl("ibnSelect");
                    button.ImageUrl = accTheme("node_close.gif");
                    ImageButton button2 = (ImageButton) this.GridView1.Rows[e.NewSelectedIndex].FindControl("ibnSelect");
                    button2.ImageUrl = accTheme("node_open.gif");
                    this.ViewState["lastIndex"] = e.NewSelectedIndex;
                    ScriptManager.RegisterStartupScript(this, typeof(string), "js", string.Format("CreateSubMenu({0},{1})", e.NewSelectedIndex + 1, this.GridView1.Columns.Count), true);
                }
                else
                {
                    ImageButton button3 = (ImageButton) this.GridView1.Rows[index].FindControl("ibnSelect");
                    button3.ImageUrl = accTheme("node_close.gif");
                    this.ViewState["lastIndex"] = null;
                }
            }
            else
            {
                ImageButton button4 = (ImageButton) this.GridView1.Rows[e.NewSelectedIndex].FindControl("ibnSelect");
                button4.ImageUrl = accTheme("node_open.gif");
                this.ViewState["lastIndex"] = e.NewSelectedIndex;
                ScriptManager.RegisterStartupScript(this, typeof(string), "js", string.Format("CreateSubMenu({0},{1})", e.NewSelectedIndex + 1, this.GridView1.Columns.Count), true);
            }
            // Cancelling keeps GridView1.SelectedIndex unchanged, so only the icon and the stored
            // index record the expanded row.
            e.Cancel = true;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            switch (base.ModuleType)
            {
                // Affairs users get a read-only view: the last four grid columns and the add-bill
                // block are hidden.
                case ModuleType.Affairs:
                    base.CallPurviewGroup(PurviewGroup.教务管理权限);
                    this.GridView1.Columns[this.GridView1.Columns.Count - 1].Visible = false;
                    this.GridView1.Columns[this.GridView1.Columns.Count - 2].Visible = false;
                    this.GridView1.Columns[this.GridView1.Columns.Count - 3].Visible = false;
                    this.GridView1.Columns[this.GridView1.Columns.Count - 4].Visible = false;
                    this.divAddBill.Visible = false;
                    this.Title = "学员消费单-教务";
                    break;

                case ModuleType.Finance:
                    base.CallPurviewGroup(PurviewGroup.财务管理权限);
                    this.Title = "学员消费单-财务";
                    break;

                case ModuleType.Register:
                // Any module not matched above is treated as Register.
                default:
                    base.CallPurviewGroup(PurviewGroup.咨询报名权限);
                    this.Title = "学员消费单-客服";
                    break;
            }
            // The report confirmation and script functions are registered on every request,
            // postbacks included.
            this.ReportServer1.RegConfirm(ReportClass.Bill_DefaultID(), "消费单");
            swq.JScript.RegFunction();
            // On postbacks the grid is rebuilt from ViewState rather than re-queried, unless
            // billbind arrives below.
            if (!this.IsPostBack)
            {
                this.Bind();
            }
            // Only the exact event argument billbind triggers a reload; any other argument is
            // ignored here.
            string str = this.Request.Params.Get(postEventArgumentID);
            if (!string.IsNullOrEmpty(str))
            {
                if (str == "billbind")
                {
                    this.Bind();
                }
            }
        }
    }
}
