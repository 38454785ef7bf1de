/*
 * Lists unpaid bills: those with Payed at or below zero and PayMethodID 5 or 3, joined to student
 * contact and school fields. They can be narrowed by school, a search key and a BillID, all read
 * from the query string. Results are paged 20 at a time through VirtualRecord and Pager. Row
 * binding picks a status icon and a payment link for each bill. Deleting a row removes the bill
 * through BillManager and writes a system log. Selecting a row loads its items into gvItems and
 * toggles an expand icon, with the open row tracked in ViewState["lastIndex"]. Searching writes
 * the inputs to the query string, and Page_Load rebinds from there.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web.UI;
using System.Web.UI.WebControls;
using static VELLEREN.db;
using VELLEREN.Kernel;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Finance
{
    public partial class Unpaid : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.财务管理权限);
            CallPurview(Purviews.财务_财务_欠费查看);
            swq.JScript.wpCalendar();
            if (!IsPostBack)
            {
                // The school list gets an all-schools entry. The query's SchoolID is applied only
                // when the list is enabled, and otherwise the list keeps its bound default.
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.所有校区);
                ddlSchool.DataBind();
                if (ddlSchool.Enabled)
                {
                    swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
                }
                // The key is copied into the text box because Bind reads the search term from
                // there, not from the query.
                tbxStudentID.Text = Request.QueryString["key"];
                Bind();
            }
        }

        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();

            record.PageSize = 20;
            record.AllShow = true;

            // The SchoolID filter is applied only when the value is above 0. The BillID is read
            // from the query through GetInt64, and only a value above 0 filters.
            GridView1.DataSource = bind(record, int.Parse(ddlSchool.SelectedValue), tbxStudentID.Text.Trim(),
                swq.Tools.GetInt64(Request.QueryString["BillID"]));
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }

        private DataTable bind(VirtualRecord record, int SchoolID, string key, long BillID)
        {
            using (OleDbConnection con = new OleDbConnection(db.ConnectionString))
            {
                con.Open();

                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = con;

                // filter starts as null. Each clause is appended after whatever swq.Data.And
                // returns for the text built so far, and an empty result adds no extra condition.
                string filter = null;

                if (SchoolID > 0)
                {
                    filter += swq.Data.And(filter) + "Student.SchoolID = @SchoolID";
                    cmd.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }

                if (BillID > 0)
                {
                    filter += swq.Data.And(filter) + "Bill.BillID=@BillID";
                    cmd.Parameters.Add("@BillID", OleDbType.BigInt).Value = BillID;
                }

                if (!string.IsNullOrEmpty(key))
                {
                    // The key is matched exactly against sign-in ID, phone, ID card and the
                    // StudentID cast to varchar, and as a substring against the name and PYSimple.
                    // For example, "12" finds StudentID 12 and any name containing "12".
                    filter += swq.Data.And(filter) + "(Student.SignInID = @Key or Student.StudentName like @Key2 or Student.PYSimple " +
                        "like @Key2 or Student.Phone = @Key or Student.IDcard = @Key or " + swq.Data.CAST("varchar", "Student.StudentID") + " = @Key)";
                    cmd.Parameters.Add("@key", OleDbType.VarChar).Value = key;
                    cmd.Parameters.Add("@key2", OleDbType.VarChar).Value = "%" + key + "%";
                }

                // Arrearage is computed per row as Payables minus Payed. Newest bills are listed
                // first.
                cmd.CommandText = "Select Bill.*,Student.Phone,Student.Tel,Student.SchoolID,Student.SchoolName," +
                    "(Bill.Payables - Bill.Payed) as Arrearage from Bill,Student where Bill.StudentID = Student.StudentID " +
                    "and Bill.Payed <= 0 and Bill.PayMethodID in (5,3) " + (string.IsNullOrEmpty(filter) ? "" : " and " + filter) +
                    " order by Bill.DateAndTime desc";
                // Pager.accRecord runs the command on the open connection, and the using block
                // closes that connection after the table is returned.
                DataTable dt = Pager.accRecord(cmd, record);
                return dt;
            }
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Header, footer and pager rows are skipped, because only data rows carry a
            // DataRowView.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;
                int studentid = (int)drv["StudentID"];
                int paymethodid = (int)drv["PayMethodID"];
                int userid = (int)drv["UserID"];
                int postschoolid = (int)drv["PostSchoolID"];
                DateTime insertTime = (DateTime)drv["InsertTime"];
                int printcount = (int)drv["PrintCount"];
                int BillTypeID = (int)drv["BillTypeID"];
                int paymentState = (int)drv["PaymentState"];
                decimal Payables = (decimal)drv["Payables"];
                long BillID = Convert.ToInt64(drv["BillID"]);
                bool result = false;
                // Only BillTypeID 1 gets a payment-state icon and a payment link. Every other type
                // shows pay1.gif with the 已退回帐户 tooltip.
                if (BillTypeID == 1)
                {
                    HyperLink hlk = (HyperLink)e.Row.FindControl("hlkState");
                    // A paymentState other than 0 to 3 leaves the link's tooltip and class
                    // unchanged.
                    switch (paymentState)
                    {
                        case 0:
                            hlk.ToolTip = "未支付";
                            hlk.CssClass = "glyphicon glyphicon-remove text-danger";
                            break;
                        case 1:
                            hlk.ToolTip = "已支付";
                            hlk.CssClass = "glyphicon glyphicon-ok text-success";
                            break;
                        case 2:
                            hlk.ToolTip = "支付不足";
                            hlk.CssClass = "glyphicon glyphicon-ok text-danger";
                            break;
                        case 3:
                            hlk.ToolTip = "支付过多";
                            hlk.CssClass = "glyphicon glyphicon-ok text-warning";
                            break;
                    }
                    // An unpaid method-3 bill gets an absolute wxpayment.aspx URL built from
                    // URLAuthority and SystemVirtualPath. Every other case links to the relative
                    // gopayment.aspx page.
                    if (paymethodid == 3 && paymentState == 0)
                    {
                        HyperLink btn = (HyperLink)e.Row.FindControl("hlkCode");
                        btn.ImageUrl = accLayer("images/2code_s.gif");
                        string url = swq.URLAuthority + swq.SystemVirtualPath +
                            string.Format("wxpayment.aspx?module=2&studentid={0}&price={1}&billid={2}&geturl={3}",
                            studentid, Payables, BillID, swq.Web.PathAndQuery());
                        btn.NavigateUrl = url;
                        btn.ToolTip = "微信二维码继续支付";
                    }
                    else
                    {
                        HyperLink btn = (HyperLink)e.Row.FindControl("hlkCode");
                        string url = string.Format("../Register/gopayment.aspx?module=2&studentid={0}&price={1}&billid={2}&geturl={3}",
                            studentid, Payables, BillID, swq.Web.PathAndQuery());
                        btn.NavigateUrl = url;
                        btn.ToolTip = "支付记录管理";
                    }
                }
                else
                {
                    HyperLink hlk = (HyperLink)e.Row.FindControl("hlkState");
                    hlk.ImageUrl = accLayer("images/pay1.gif");
                    hlk.ToolTip = "已退回帐户";
                }

                switch (ModuleType)
                {
                    case ModuleType.Register:
                    default:
                        result = IsPurview(userid, postschoolid, insertTime);
                        break;
                    case ModuleType.Finance:
                        result = IsPurview(0, postschoolid, null, Purviews.财务_财务_学员消费管理);
                        break;
                }
            }
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            long BillID = Convert.ToInt64(GridView1.DataKeys[e.RowIndex].Value);
            // The student name is read before the delete so the log entry can still name the
            // student.
            string StudentName = db.GetValue("Bill", "StudentName", "BillID", BillID).ToString();
            // Nothing is rebound or logged unless DeleteBillTran reports success.
            if (BillManager.DeleteBillTran(BillID))
            {
                Bind();
                // Rebinding can shift row positions, so the remembered open row is cleared.
                ViewState["lastIndex"] = null;
                string log = string.Format("<员工>于<日期>删除了{0}号暂不支付消费单，隶属于学员{1}。", BillID, StudentName);
                swq.Web.InsertSysLog(log, true, UserEvent.Delete);
            }
        }

        protected void GridView1_SelectedIndexChanging(object sender, GridViewSelectEventArgs e)
        {
            // DataKeys is indexed by the row's position on the current page.
            long BillID = Convert.ToInt64(GridView1.DataKeys[e.NewSelectedIndex].Value);
            gvItems.DataSource = db.Bill.GetBillItems(BillID);
            gvItems.DataBind();

            // There are three cases. If no row is open, the chosen one opens. If a different row
            // is open, it closes and the chosen one opens. If the same row is chosen again, it
            // closes.
            if (ViewState["lastIndex"] is int)
            {
                int LastIndex = (int)ViewState["lastIndex"];
                if (LastIndex != e.NewSelectedIndex)
                {
                    ImageButton btn = (ImageButton)GridView1.Rows[LastIndex].FindControl("ibnSelect");
                    btn.ImageUrl = accTheme("node_close.gif");
                    ImageButton ibn = (ImageButton)GridView1.Rows[e.NewSelectedIndex].FindControl("ibnSelect");
                    ibn.ImageUrl = accTheme("node_open.gif");
                    ViewState["lastIndex"] = e.NewSelectedIndex;

                    // The script receives the one-based row position and the column count. For
                    // example, row index 2 in a 9-column grid sends CreateSubMenu(3,9).
                    ScriptManager.RegisterStartupScript(this, typeof(string), "js",
                        string.Format("CreateSubMenu({0},{1})", e.NewSelectedIndex + 1, GridView1.Columns.Count), true);
                }
                else
                {
                    ImageButton btn = (ImageButton)GridView1.Rows[LastIndex].FindControl("ibnSelect");
                    btn.ImageUrl = accTheme("node_close.gif");
                    ViewState["lastIndex"] = null;
                }
            }
            else
            {
                ImageButton ibn = (ImageButton)GridView1.Rows[e.NewSelectedIndex].FindControl("ibnSelect");
                ibn.ImageUrl = accTheme("node_open.gif");
                ViewState["lastIndex"] = e.NewSelectedIndex;
                ScriptManager.RegisterStartupScript(this, typeof(string), "js",
                    string.Format("CreateSubMenu({0},{1})", e.NewSelectedIndex + 1, GridView1.Columns.Count), true);
            }
            // Cancelling keeps the GridView's own SelectedIndex unchanged, so lastIndex alone
            // records which row is expanded.
            e.Cancel = true;
        }

        protected void btnSearch_Click(object sender, EventArgs e)
        {
            UrlParameters urlp = new UrlParameters();
            // Search values go into the query string so that the non-postback Page_Load rebinds
            // from them.
            urlp.Add("SchoolID", ddlSchool.SelectedValue);
            urlp.Add("key", tbxStudentID.Text.Trim());
            urlp.Add("BillID", tbxBillID.Text.Trim());
            urlp.Add("barcode", "true");
            urlp.Go();
        }
    }
}
