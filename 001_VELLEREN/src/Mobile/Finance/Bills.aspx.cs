/*
 * Lists bills twenty to a mobile page, optionally narrowed by a school chosen in ddlSchool and a
 * BillID read from the query string. The search button writes both filters into URL parameters.
 * repBlock commands update two ViewState properties, id and isOpen. Delete checks the
 * bill-management permission for the bill's own school before removing the bill and logging it.
 * Select loads the bill's items into reItems. Every command ends in a rebind, so
 * repBlock_ItemDataBound can emit the open or close script for the selected row and disable edit
 * and delete on rows the user may not manage.
 */
using Rs = VELLEREN.SafeConverter;
namespace VELLEREN.Mobile.Finance
{
    using VELLEREN.Kernel;
    using VELLEREN.Mobile.User_Col;
    using Newtonsoft.Json.Linq;
    using NPOI.HSSF.UserModel;
    using NPOI.SS.UserModel;
    using System;
    using System.Data;
    using System.Reflection;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using static VELLEREN.swq;
    using VELLEREN.Mobile.User_Col;
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.Data.SqlClient;
    using static VELLEREN.swq;
    using System.Security.Cryptography;

    /// <summary>
    /// 消费单录入列表
    /// </summary>
    public partial class Bills : m.autoUserInfo
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.财务管理权限);

            col_Header1.SelectedModule = User_Col.Module.caiwu;

            //注册确认弹出框
            ReportServer1.RegConfirm(ReportClass.Bill_DefaultID(), "消费单");

            if (!IsPostBack)
            {
                // The dropdown is filled from the cached school list together with
                // Rs.Strings.所有校区. Bind later parses the selected value with int.Parse, so every
                // item value must be an integer.
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.所有校区);
                ddlSchool.DataBind();

                //用户只能管理自己的校区
                if (ddlSchool.Enabled)
                    swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);

                Bind();
            }
        }

        /// <summary>
        /// 绑定
        /// </summary>
        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();

            record.PageSize = 20;
            record.AllShow = false;
            record.Mobile = true;

            // BillID is read from the query string with swq.Tools.GetInt64, and a positive value
            // narrows the list to that one bill.
            repBlock.DataSource = bind(record, int.Parse(ddlSchool.SelectedValue), swq.Tools.GetInt64(Request.QueryString["BillID"]));

            repBlock.DataBind();

            litPagerButton.Text = Pager.PagerButton(record);


        }
        /// <summary>
        /// 筛选
        /// </summary>
        private DataTable bind(VirtualRecord record, int PostSchoolID, Int64 BillID)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand comm = new OleDbCommand();
                comm.Connection = conn;

                string condition = null;

                // A PostSchoolID of zero or below leaves the school filter off.
                if (PostSchoolID > 0)
                {
                    condition += Data.And(condition) + "Bill.PostSchoolID = @PostSchoolID";
                    comm.Parameters.Add("@PostSchoolID", OleDbType.Integer).Value = PostSchoolID;
                }

                if (BillID > 0)
                {
                    condition += Data.And(condition) + "BillID=@BillID";
                    comm.Parameters.Add("@BillID", OleDbType.BigInt).Value = BillID;
                }

                // No fixed condition comes before the filters here, so they follow where directly;
                // bills are ordered newest first.
                condition = "Select Bill.* From Bill " + (String.IsNullOrEmpty(condition) ? "" : " where " + condition) + " order by Bill.DateAndTime desc";

                comm.CommandText = condition;

                // This call has to stay inside the using block, because the connection is closed
                // when the block ends.
                DataTable Records = Pager.accRecord(comm, record);

                return Records;
            }
        }


        /// <summary>
        /// 消费单所属校区
        /// </summary>
        private int GetPostSchoolID(Int64 BillID)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand comm = new OleDbCommand("Select Bill.PostSchoolID From Bill where Bill.BillID=@BillID", conn);
                comm.Parameters.Add("@BillID", OleDbType.BigInt).Value = BillID;

                object result = comm.ExecuteScalar();

                // A missing bill or a null PostSchoolID gives 0, and that value is then used as
                // the school in the permission check.
                return (result == null || result == DBNull.Value) ? 0 : Convert.ToInt32(result);
            }
        }

        protected void btnSearch_Click(object sender, System.EventArgs e)
        {
            UrlParameters urlParameters = new UrlParameters();

            // The filters travel as the SchoolID and BillID query values that Page_Load and Bind
            // read. An empty BillID box adds no BillID value.
            urlParameters.Add("SchoolID", ddlSchool.SelectedValue);

            if (tbxBillID.Text.Trim() != "")
            {
                urlParameters.Add("BillID", tbxBillID.Text.Trim());
            }
            urlParameters.Go();
        }



        /// <summary>
        /// 正在编辑的合计框编号
        /// </summary>
        public Int64 id
        {
            // Holds the selected or edited BillID across postbacks and reads as -1 until one is
            // stored.
            get { return Convert.ToInt64(ViewState["id"] ?? "-1"); }
            set { ViewState["id"] = value; }
        }

        public bool isOpen
        {
            get { return ViewState["isOpen"] == null ? true : (Boolean)ViewState["isOpen"]; }
            set { ViewState["isOpen"] = value; }
        }

        protected void repBlock_ItemCommand(object source, System.Web.UI.WebControls.RepeaterCommandEventArgs e)
        {

            //使用 else if 是为了提高性能
            if (e.CommandName == "Edit")
            {
                // Edit stores the row's argument in id, and Cancel below resets id to -1, its
                // unset value.
                id = int.Parse(e.CommandArgument.ToString());
            }
            else if (e.CommandName == "Cancel")
            {
                id = -1;
            }
            else if (e.CommandName == "Update")
            {

            }
            else if (e.CommandName == "Delete")
            {
                Int64 pid = Convert.ToInt64(e.CommandArgument);

                // The permission is checked against the bill's own school, looked up fresh.
                // Because of &&, DeleteBillTran runs only when the check passes, and the rebind
                // and log run only when it returns true.
                if (IsPurview(0, GetPostSchoolID(pid), null, Purviews.财务_财务_学员消费管理) && BillManager.DeleteBillTran(pid))
                {
                    Bind();

                    swq.Web.InsertSysLog(UserEvent.Delete);
                }

            }
            else if (e.CommandName == "Select")
            {
                Int64 pid = Convert.ToInt64(e.CommandArgument);

                // The selected bill's line items are bound to reItems for its detail panel.
                reItems.DataSource = db.Bill.GetBillItems(pid);
                reItems.DataBind();

                //查询选中的数据源
                if (id == pid)
                {
                    // Choosing the same bill again flips isOpen, while a different bill always
                    // sets it to false. For example, selecting bill 7 twice gives false, then
                    // true.
                    if (isOpen == false)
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
                id = pid;
            }

            // Every command, Edit and Cancel included, ends in a rebind, so ItemDataBound sees the
            // new id and isOpen.
            Bind();
        }
        protected void repBlock_ItemDataBound(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                DataRowView rowView = (DataRowView)e.Item.DataItem;

                var idValue = rowView["BillID"].ToString();

                // Only the row that matches id gets a script, and it is registered under the fixed
                // key __mt__SelectedID.
                if (idValue == id.ToString())
                {
                    String clientid = e.Item.FindControl("plItem").ClientID;

                    // When isOpen is false the row's panel is opened with CreateSubMenu; when it
                    // is true the panel is closed. A first selection therefore opens the panel.
                    if (isOpen == false)
                    {
                        ScriptManager.RegisterStartupScript(this, typeof(string), "__mt__SelectedID", "CreateSubMenu('" + clientid + "')", true);
                    }
                    else
                    {
                        ScriptManager.RegisterStartupScript(this, typeof(string), "__mt__SelectedID", "CloseSubMenu('" + clientid + "')", true);
                    }
                }
            }

            // This second check also skips header and footer items, whose DataItem is null.
            var rowViewData = e.Item.DataItem as DataRowView;
            if (rowViewData == null)
                return;

            // A null PostSchoolID counts as school 0 in the permission check.
            var PostSchoolID = rowViewData["PostSchoolID"] == DBNull.Value ? 0 : (int)rowViewData["PostSchoolID"];

            bool PurviewButton = IsPurview(0, PostSchoolID, null, Purviews.财务_财务_学员消费管理);

            // Without the permission, the edit link and delete button are disabled, the delete
            // client script is cleared, and the delete wrapper is styled as disabled.
            if (!PurviewButton)
            {
                HyperLink hlkEdit = (HyperLink)e.Item.FindControl("hlkEdit");
                hlkEdit.Enabled = false;

                LinkButton lbnDelete = (LinkButton)e.Item.FindControl("lbnDelete");
                HtmlContainerControl divDelete = (HtmlContainerControl)e.Item.FindControl("divDelete");
                lbnDelete.Enabled = false;
                lbnDelete.OnClientClick = "";
                divDelete.Attributes["class"] = "lab_button disabled";
            }
        }
    }
}
