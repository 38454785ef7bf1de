/*
 * Lists the bill items a student has bought, read for the StudentID query value, in GridView1 and
 * lets staff act on them according to the module the page is opened under (Register, Affairs or
 * Finance). Page_Load checks that module's permission group, sets the title, hides controls and
 * binds only on the first request. The edit, cancel, update and command handlers change
 * GridView1's EditIndex or the stored data and then call Bind again, so every redraw passes
 * through GridView1_RowDataBound. That handler decides, row by row, from ProductType and
 * ServiceState which state link or state button is shown and where it leads. btnBack_Click gathers
 * the checked rows and redirects to PostOutBill.aspx with their ids and this page's address as
 * GetUrl.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using seltevio = VELLEREN.swq; using static VELLEREN.swq;
using VELLEREN;
using cDateTime = System.DateTime;

namespace VELLEREN.Register
{
    // 学员已购项目
    public class StuProduct : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm Form1;
        protected Button btnBack;
        protected GridView GridView1;
        protected HtmlGenericControl __mt_labBack;

        protected void Page_Load(object sender, EventArgs e)
        {
            switch (ModuleType)
            {
                case ModuleType.Register:
                    CallPurviewGroup(PurviewGroup.咨询报名权限); 
                    Title = "已购项目-客服";
                    break;
                // Affairs mode checks its own permission group, hides the back button and, unless
                // AffairsColumnVisible is set, also hides the 单价, 优惠 and 合计 columns.
                case ModuleType.Affairs:
                    CallPurviewGroup(PurviewGroup.教务管理权限);
                    btnBack.Visible = false;
                    if (!AffairsColumnVisible)
                    {
                        Data.ColumnVisible(GridView1, "单价", false);
                        Data.ColumnVisible(GridView1, "优惠", false);
                        Data.ColumnVisible(GridView1, "合计", false);
                    }
                    Title = "已购项目-教务";
                    break;
                case ModuleType.Finance:
                    CallPurviewGroup(PurviewGroup.财务管理权限);
                    Title = "已购项目-财务";
                    break;
            }


            // Binding only on the first request lets posted-back checkbox and dropdown values
            // survive; every handler that changes data or edit mode calls Bind itself afterwards.
            if (!IsPostBack)
            {
                Bind();
            }
        }

        /// <summary>
        /// Reads StudentID through swq.Tools.GetInt and binds whatever db.Bill.GetBillItems
        /// returns; it runs on first load and after each edit, cancel, update and ChangeState
        /// command.
        /// </summary>
        void Bind()
        {
            DataTable dt = db.Bill.GetBillItems(swq.Tools.GetInt(Request.QueryString["StudentID"]));
            GridView1.DataSource = dt;
            GridView1.DataBind();
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // Affairs mode hides the selection checkbox on every data row, together with the
                // back button hidden in Page_Load.
                if (ModuleType == ModuleType.Affairs)
                {
                    e.Row.FindControl("cbxProductID").Visible = false;
                }
                // ServiceState is cast straight to int, so a DBNull in that column would throw
                // InvalidCastException; the branches below handle the values 0, 1 and -1.
                DataRowView drv = (DataRowView)e.Row.DataItem;
                int ServiceState = (int)drv["ServiceState"];
                HtmlInputCheckBox cbx = (HtmlInputCheckBox)e.Row.FindControl("cbxProductID");

                //如果不是编辑行，且不是课程项目，处理按钮状态
                if (e.Row.RowState != DataControlRowState.Edit && e.Row.RowState != (DataControlRowState.Edit | DataControlRowState.Alternate))
                {
                    // Only ProductType 1 rows keep a usable edit link, and edit mode is used here
                    // only to change the ContinueReg dropdown filled in the type 1 branch below.
                    if ((int)drv["ProductType"] != 1)
                    {
                        LinkButton btnlkbEdit = (LinkButton)e.Row.FindControl("lbnEdit");
                        btnlkbEdit.Enabled = false;
                        btnlkbEdit.Text = "--";
                        btnlkbEdit.Visible = false;
                    }
                }

                //如果服务还没有设置过，打钩状态
                if (ServiceState == 0)
                    cbx.Disabled = false;
                else
                    cbx.Disabled = true;


                // Each row carries both a HyperLink and a LinkButton for its state; types 1 and 2
                // use the hyperlink and hide the button, type 8 does the reverse, and any other
                // ProductType matches no case and keeps both controls as the template leaves them.
                HyperLink hlkState = (HyperLink)e.Row.FindControl("hlkState");
                LinkButton lbnState = (LinkButton)e.Row.FindControl("lbnState");
                HtmlContainerControl divState = (HtmlContainerControl)e.Row.FindControl("divState");

                switch ((int)drv["ProductType"])
                {
                    case 1:
                        int courseunit = db.Course.GetCourseUnit((int)drv["ProductID"]);
                        // In an edit row the ContinueReg dropdown is preselected from the row's
                        // stored value; GridView1_RowUpdating later reads the chosen value back
                        // from the same control.
                        if (e.Row.RowState == DataControlRowState.Edit || e.Row.RowState == (DataControlRowState.Edit | DataControlRowState.Alternate))
                        {
                            DropDownList ddlContinueReg = (DropDownList)e.Row.FindControl("ddlContinueReg");
                            swq.Web.Selected(ddlContinueReg, drv["ContinueReg"]);
                        }
                        else
                        {
                            LinkButton lbnEdit = (LinkButton)e.Row.FindControl("lbnEdit");
                            // Outside edit mode, whether the edit link works depends on a separate
                            // permission for each module; Finance can never edit.
                            switch (ModuleType)
                            {
                                case ModuleType.Register:
                                    lbnEdit.Enabled = IsPurview(Purviews.客服_前台文员_学员选班登记);
                                    break;
                                case ModuleType.Affairs:
                                    lbnEdit.Enabled = IsPurview(Purviews.教务_教务_学员选班处理);
                                    break;
                                case ModuleType.Finance:
                                    lbnEdit.Enabled = false;
                                    break;
                            }
                        }
                        lbnState.Text = "";
                        lbnState.Enabled = false;
                        lbnState.Visible = false;
                        // State 1 links to StuCourse.aspx and state 0 to PostStuCourse.aspx with
                        // geturl2=true, both carrying the module number, the row's StudentID,
                        // ProductID and BillItemID and this page's path and query as GetUrl; state
                        // -1 shows a disabled 已退 label.
                        switch (ServiceState)
                        {
                            case 1:
                                hlkState.Text = "已创建课时包";
                                hlkState.CssClass = "btn btn-success";

                                hlkState.NavigateUrl = string.Format("StuCourse.aspx?module={0}&StudentID={1}&ProductID={2}&BillItemID={3}&GetUrl={4}", (int)ModuleType, drv["StudentID"], drv["ProductID"], drv["BillItemID"], swq.Web.PathAndQuery());
                                break;
                            case 0:
                                hlkState.Text = "未创建课时包";
                                hlkState.CssClass = "btn btn-warning";
                                hlkState.NavigateUrl = string.Format("PostStuCourse.aspx?module={0}&StudentID={1}&ProductID={2}&BillItemID={3}&GetUrl={4}&geturl2=true", (int)ModuleType, drv["StudentID"], drv["ProductID"], drv["BillItemID"], swq.Web.PathAndQuery());
                                // Finance still sees that the package is missing but gets no link
                                // to create one.
                                if (ModuleType == ModuleType.Finance)
                                {
                                    hlkState.NavigateUrl = "";
                                    hlkState.Enabled = false;
                                }
                                break;
                            case -1:
                                hlkState.Text = "已退";
                                hlkState.CssClass = "btn btn-default";
                                hlkState.Enabled = false;
                                break;
                        }
                        break;
                    case 2:
                        lbnState.Text = "";
                        lbnState.Enabled = false;
                        lbnState.Visible = false;

                        int ProductID = (int)drv["ProductID"];
                        // QType is read with 0 as the fallback argument; only rows with a positive
                        // QType link to PostStuService.aspx (state 0) or StuService.aspx (state
                        // 1), otherwise the link is emptied and hidden.
                        int qtype = Data.GetInt32(drv["QType"], 0);
                        switch (ServiceState)
                        {
                            case 0:
                                hlkState.Text = "未处理";
                                hlkState.CssClass = "btn btn-warning";
                                if (qtype > 0)
                                {
                                    hlkState.NavigateUrl = string.Format("PostStuService.aspx?module={0}&StudentID={1}&ProductID={2}&BillItemID={3}&GetUrl={4}", (int)ModuleType, drv["StudentID"], drv["ProductID"], drv["BillItemID"], swq.Web.PathAndQuery());
                                }
                                else
                                {
                                    hlkState.Text = "";
                                    hlkState.NavigateUrl = "";
                                    hlkState.CssClass = "";
                                    hlkState.Visible = false;
                                }
                                break;
                            case 1:
                                hlkState.Text = "已处理";
                                hlkState.CssClass = "btn btn-success";
                                if (qtype > 0)
                                {
                                    hlkState.NavigateUrl = string.Format("StuService.aspx?module={0}&StudentID={1}&ProductID={2}&BillItemID={3}&GetUrl={4}", (int)ModuleType, drv["StudentID"], drv["ProductID"], drv["BillItemID"], swq.Web.PathAndQuery());
                                }
                                else
                                {
                                    hlkState.Text = "";
                                    hlkState.NavigateUrl = "";
                                    hlkState.CssClass = "";
                                    hlkState.Visible = false;
                                }
                                break;
                            case -1:
                                hlkState.Text = "已退";
                                hlkState.CssClass = "btn btn-default";
                                hlkState.Enabled = false;
                                break;

                        }

                        break;

                    case 8:

                        hlkState.Text = "";
                        hlkState.Enabled = false;
                        hlkState.Visible = false;

                        // Type 8 rows show the LinkButton as 未发 or 已发 and leave it enabled; state
                        // -1 instead hides the button and shows the hyperlink as a disabled 已退
                        // label, so that row offers no action.
                        switch (ServiceState)
                        {

                            case 0:
                                lbnState.Text = "未发";
                                lbnState.CssClass = "btn btn-warning";
                                break;
                            case 1:
                                lbnState.Text = "已发";
                                lbnState.CssClass = "btn btn-success";
                                break;
                            case -1:
                                lbnState.Text = "";
                                lbnState.Enabled = false;
                                lbnState.Visible = false;
                                hlkState.Enabled = true;
                                hlkState.Visible = true;
                                hlkState.Text = "已退";
                                hlkState.CssClass = "btn btn-default";
                                hlkState.Enabled = false;
                                break;
                        }
                        break;

                }
            }
        }

        /// <summary>
        /// Setting EditIndex does not redraw the grid by itself; the Bind call that follows renders
        /// the row with its edit template and lets RowDataBound preselect ContinueReg.
        /// </summary>
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {

            GridView1.EditIndex = e.NewEditIndex;

            Bind();
        }

        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            // The BillItemID comes from GridView1's DataKeys rather than a visible cell, and the
            // dropdown's value is parsed with int.Parse, so every ContinueReg option value must be
            // an integer.
            GridViewRow gvr = GridView1.Rows[e.RowIndex];
            DropDownList ddlContinueReg = ((DropDownList)gvr.FindControl("ddlContinueReg"));

            int BillItemIDS = System.Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            bool b = db.Bill.UpdateContinueReg(int.Parse(ddlContinueReg.SelectedValue), BillItemIDS);
            if (b)
            {

                // Edit mode is left, the grid rebound and the change logged only when
                // UpdateContinueReg reports success; otherwise the row stays open for editing.
                GridView1.EditIndex = -1;
                Bind();
                string StudentName = db.GetValue("Student", "StudentName", "StudentID", int.Parse(Request.QueryString["StudentID"])).ToString();
                string Loginfo = string.Format("<员工>于<日期>编辑了消费单收费项类型，收费项编号{0}，隶属于学员{1}。", BillItemIDS, StudentName);
                swq.Web.InsertSysLog(Loginfo, true, UserEvent.Update);
            }
        }

        protected void btnBack_Click(object sender, EventArgs e)
        {
            // Collects the Value of each checked cbxProductID box, parsed as int, into a StringID
            // whose Ids property becomes the BillItemID query value passed to PostOutBill.aspx.
            StringID s = new StringID();
            foreach (GridViewRow gvr in GridView1.Rows)
            {
                HtmlInputCheckBox cbx = (HtmlInputCheckBox)gvr.FindControl("cbxProductID");
                if (cbx.Checked)
                {
                    s.Items.Add(int.Parse(cbx.Value));
                }
            }
            Response.Redirect(string.Format("PostOutBill.aspx?StudentID={0}&BillItemID={1}&GetUrl={2}", HttpUtility.UrlEncode(Request.QueryString["StudentID"]), s.Ids, swq.Web.PathAndQuery()));

        }

        /// <summary>
        /// The command argument is parsed as a BillItemID and passed with 8 to
        /// db.Bill.BillItemState; after the rebind the item's ServiceState is read back, so the log
        /// records the state actually stored after the change.
        /// </summary>
        protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "ChangeState")
            {
                db.Bill.BillItemState(int.Parse(e.CommandArgument.ToString()), 8);
                Bind();

                int billItemState = (int)db.GetValue("BillItem", "ServiceState", "BillItemID", int.Parse(e.CommandArgument.ToString()));

                swq.Web.InsertSysLog(string.Format("{0}将BillItemID={1}状态修改为{2}", UserInfo.TrueName, e.CommandArgument.ToString(), billItemState), UserInfo, UserEvent.Update);
            }
        }
        /// <summary>
        /// Leaves edit mode without saving anything and rebinds so the row shows its normal
        /// template again.
        /// </summary>
        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            Bind();
        }


    }
}
