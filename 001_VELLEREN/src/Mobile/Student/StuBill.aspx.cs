/*
 * Shows the signed-in student's unfinished bills in a repeater. Each row can expand to list its
 * items, can be deleted while it has never been printed, and offers a WeChat payment link while
 * unpaid. The selected bill id and an open flag live in view state: repBlock_ItemCommand sets them
 * on a postback, and repBlock_ItemDataBound reads them while rebinding. Every command ends by
 * rebinding, which re-runs the data-bound logic for each row. Binding an unpaid row inside WeChat
 * writes a new payment log row each time.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;

namespace VELLEREN.Mobile.Student

{
    public class StuBill : autoStudentInfo
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl face;
        protected global::System.Web.UI.WebControls.Label labName;
        protected global::System.Web.UI.WebControls.Label labSchoolName;
        protected global::System.Web.UI.WebControls.Repeater repBlock;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
        protected global::System.Web.UI.WebControls.GridView gvItems;
        protected void Page_Load(object sender, EventArgs e)
        {

            // The face element's style is rebuilt from base64Face() on every request, and view
            // state is turned off for it so the inline image is not carried in the page state.
            labName.Text = StuInfo.StudentName;
            face.Style.Add("background-image", "url('" + base64Face() + "');");
            face.EnableViewState = false;

            labSchoolName.Text = swq.SchoolName;
            if (!IsPostBack)
            {
                // Called with swq.PayMinutes on the first request only, before the bills are
                // loaded.
                VELLEREN.Kernel.StuBuyManager.ClearLockClass(swq.PayMinutes);
                Bind();
            }
        }
        private void Bind()
        {
            DataTable dtblBill = db.Bill.GetNotFinishedBills(StuInfo.StudentID);
            repBlock.DataSource = dtblBill;
            repBlock.DataBind();
        }
        /// <summary>
        /// Holds the last payment log id created while binding this request, so that two rows bound
        /// in the same render do not get the same timestamp id.
        /// </summary>
        string lastPaymentLogId;
        /// <summary>
        /// The id of the selected bill, kept in view state across postbacks; it reads as -1 when
        /// nothing has been selected.
        /// </summary>
        public long id
        {
            get { return Convert.ToInt64(this.ViewState["id"] ?? "-1");}
            set { ViewState["id"] = value;}
        }

        /// <summary>
        /// Defaults to true when never set. True means the selected bill's row is drawn closed, and
        /// the Select command flips it on repeated clicks of the same bill.
        /// </summary>
        public bool isOpen
        {
            get { return this.ViewState["isOpen"] == null ? true : (bool)this.ViewState["isOpen"]; }
            set { ViewState["isOpen"] = value; }
        }

        #region 分梯返回信息
        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            //启用编辑功能
            if (e.CommandName == "Edit")
            {
                // Edit and Cancel only change the selected id; the shared Bind call at the end of
                // the method redraws the rows.
                id = int.Parse(e.CommandArgument.ToString());
            }
            //启用取消功能
            else if (e.CommandName == "Cancel")
            {
                id = -1;
            }
            else if (e.CommandName == "Update")
            {
            }
            //删除信息
            else if (e.CommandName == "Delete")
            {
                Int64 billid = Convert.ToInt64(e.CommandArgument);
                // Both values are read before the delete so that the log message can still name
                // the student afterwards.
                string StudentName = db.GetValue("Bill", "StudentName", "BillID", billid).ToString();
                int printCount = (int)db.GetValue("Bill", "PrintCount", "BillID", billid);
                // A bill is deleted only if it has never been printed; a printed bill is left as
                // it is and no message is shown.
                if (printCount == 0)
                {
                    if (VELLEREN.Kernel.BillManager.DeleteBillTran(billid))
                    {
                        Bind();
                        string LogMsg = string.Format("<员工>于<日期>删除了{0}号消费单，隶属于学员{1}。", billid, StudentName);
                        swq.Web.InsertSysLog(LogMsg, true, UserEvent.Delete);
                    }
                }
            }
            else if (e.CommandName == "Select")
            {

                // This local id hides the id property, so the property is reached through this.id
                // below.
                Int64 id = Convert.ToInt64(e.CommandArgument);
                gvItems.DataSource = db.Bill.GetBillItems(id);
                gvItems.DataBind();
                // Worked example: clicking bill 7 while bill 5 is selected sets isOpen to false
                // and id to 7, so row 7 opens. Clicking 7 again flips isOpen to true and row 7
                // closes, and a third click opens it again.
                if (this.id == id)
                {
                    if (!isOpen)
                    {
                        isOpen = true;
                    }
                    else
                    {
                        isOpen = false;
                    }
                }
                else
                {
                    isOpen = false;
                }
                this.id = id;
            }
            // Every command, including the empty Update branch, ends with a rebind.
            Bind();
        }

        #endregion

        #region 分梯将内容与控件关联
        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {

            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                System.Data.DataRowView drv
                        = (System.Data.DataRowView)e.Item.DataItem;
                // Every row other than the selected bill shows the closed node image.
                if (drv["BillID"].ToString() != id.ToString())
                {
                    ((ImageButton)e.Item.FindControl("ibnSelect")).ImageUrl = accTheme("node_close.gif");
                }
                else
                {
                    // The item panel's client id is passed to the start-up script. Both
                    // registrations share one key, so at most one CreateSubMenu or CloseSubMenu
                    // call is emitted per response.
                    string ItemId = e.Item.FindControl("plItem").ClientID;
                    if (!isOpen)
                    {
                        ((ImageButton)e.Item.FindControl("ibnSelect")).ImageUrl = accTheme("node_open.gif");
                        System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(string), "__mt__SelectedID", string.Format("CreateSubMenu('{0}')", ItemId), true);
                    }
                    else
                    {
                        ((ImageButton)e.Item.FindControl("ibnSelect")).ImageUrl = accTheme("node_close.gif");
                        System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(string), "__mt__SelectedID", string.Format("CloseSubMenu('{0}')", ItemId), true);
                    }
                }
                
                // These casts expect non-null integer and decimal columns.
                int PaymentState = (int)drv["PaymentState"];
                int BillTypeID = (int)drv["BillTypeID"];
                int PayMethodID = (int)drv["PayMethodID"];
                decimal Payables = (decimal)drv["Payables"];
                Int64 BillID = Convert.ToInt64(drv["BillID"]);

                // Only bill type 1 gets the payment-state icon and a possible payment link; any
                // other type is shown as returned to the account.
                if (BillTypeID == 1)
                {
                    System.Web.UI.WebControls.HyperLink linkState = (HyperLink)e.Item.FindControl("hlkState");
                    // States 0 to 3 map to the unpaid, paid, underpaid and overpaid tooltips with
                    // matching icon classes; any other value leaves the link unchanged.
                    switch (PaymentState)
                    {
                        case 0:
                            linkState.ToolTip = "未支付";
                            linkState.CssClass = "glyphicon glyphicon-remove text-danger";
                            break;
                        case 1:
                            linkState.ToolTip = "已支付";
                            linkState.CssClass = "glyphicon glyphicon-ok text-success";
                            break;
                        case 2:
                            linkState.ToolTip = "支付不足";
                            linkState.CssClass = "glyphicon glyphicon-ok text-danger";
                            break;
                        case 3:
                            linkState.ToolTip = "支付过多";
                            linkState.CssClass = "glyphicon glyphicon-ok text-warning";
                            break;
                        default:
                            break;
                    }
                    // The payment link appears only for pay method 3 while the bill is still
                    // unpaid.
                    if (PayMethodID == 3 && PaymentState == 0)
                    {
                        System.Web.UI.WebControls.HyperLink linkCode = (HyperLink)e.Item.FindControl("hlkCode");
                        linkCode.ImageUrl = accLayer("images/2code_s.gif");
                        linkCode.Visible = true;
                        if (!Request.UserAgent.ToLower().Contains("micromessenger"))
                        {
                            // Outside WeChat the link points to wxpayment.aspx with the student
                            // id, the amount due and the bill id, plus this page's path as geturl.
                            string geturl = swq.URLAuthority + swq.SystemVirtualPath + string.Format("wxpayment.aspx?studentid={0}&price={1}&billid={2}&geturl={3}", StuInfo.StudentID, Payables, BillID, swq.Web.PathAndQuery());
                            linkCode.NavigateUrl = geturl;
                            linkCode.ToolTip = "微信二维码继续支付";
                        }
                        else
                        {
                            // The id is the current time formatted as 20 digits, down to
                            // millionths of a second. The loop that follows spins until the clock
                            // yields a value that differs from the last id made here.
                            string paymentlogid = cDateTime.Now.ToString("yyyyMMddHHmmssffffff");
                            while (paymentlogid == lastPaymentLogId) paymentlogid = cDateTime.Now.ToString("yyyyMMddHHmmssffffff");
                            lastPaymentLogId = paymentlogid;
                            // A payment log row for the amount due is inserted while the row is
                            // being bound; the student's name is looked up by id.
                            db.PaymentLog.InsertPaymentLogTran(paymentlogid, Payables, StuInfo.StudentID, db.GetValue("Student", "StudentName", "StudentID", StuInfo.StudentID).ToString(), 1, BillID);

                            string geturl = swq.SystemVirtualPath + "weixin/payment.aspx?price=" + Payables + "&body=" + Server.UrlEncode("网上购课") + "&id=" + paymentlogid + "&geturl=" + swq.Web.PathAndQuery();
                            // The link assigns top.location, so the payment page replaces the
                            // whole window even when this page sits inside a frame.
                            linkCode.NavigateUrl = "javascript:void(top.location=\"" + geturl + "\");";
                            linkCode.ToolTip = "微信二维码继续支付";
                        }
                    }
                }
                else
                {
                    System.Web.UI.WebControls.HyperLink linkState = (HyperLink)e.Item.FindControl("hlkState");
                    linkState.CssClass = "glyphicon glyphicon-ok text-success";
                    linkState.ToolTip = "已退回帐户";
                }
                //设置按钮不可用
                if (PaymentState > 0)
                {
                    // A bill with a PaymentState above zero cannot be deleted from the list.
                    LinkButton lbnDelete = (LinkButton)e.Item.FindControl("lbnDelete");
                    lbnDelete.Enabled = false;
                }
            }
        }
        #endregion
    }

}
