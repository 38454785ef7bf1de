/*
 * Shows one user's payments on one day, first as totals per payment method and then, for a chosen
 * method, as a paged list of payments. BindAll fills repAll with per-method sums of payments of
 * type 1 or 2. Choosing a method, either by a repeater command or by a GET with show1 and typeid
 * in the query, calls Bind to fill repBlock. ViewState keeps the last chosen method and an open
 * flag that flips when the same method is chosen again. Both queries use the day given by the
 * today query value and filter by the user's school when one is set.
 */
using System;
using System.Data;
using System.Drawing;
using System.Data.OleDb;

using System.Web.UI.WebControls;

namespace VELLEREN.Finance
{
    /// <summary>
    /// 账户统计-账户统计详情
    /// </summary>
    public class dz_BillDetails : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Label labTitle;
        protected System.Web.UI.WebControls.Repeater repAll;
        protected System.Web.UI.WebControls.Repeater repBlock;
        protected System.Web.UI.WebControls.Literal litPagerButton;
        protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.财务管理权限);
            CallPurview(Purviews.财务_财务_财务统计);
            if (!IsPostBack)
            {
                // The title is the TrueName looked up for the query's UserID, followed by the
                // school name or the all-schools text.
                labTitle.Text = (string)db.GetValue("Users", "TrueName", "UserID", int.Parse(Request.QueryString["UserID"]))
                    + " （" + (UserInfo.SchoolID > 0 ? UserInfo.SchoolName : "所有校区") + "）";
                BindAll();
            }
            // This check sits outside the IsPostBack block so that pager links, which are GETs
            // carrying show1 and typeid, reopen the detail list for the same method.
            if (!String.IsNullOrEmpty(Request.QueryString["show1"]) && Request.HttpMethod=="GET")
            {
                Show(swq.Tools.GetInt(Request.QueryString["typeid"]));
            }
        }

        /// <summary>
        /// 合同缴费统计数据绑定
        /// </summary>
        private void BindAll()
        {
            string DateAndTime = Request.QueryString["today"];
            // When today is missing the current time is used; only its date part takes effect in
            // bindAll.
            if (DateAndTime == null)
            {
                DateAndTime = cDateTime.Now.ToString();
            }
            string StartDate = DateAndTime;
            repAll.DataSource = bindAll(int.Parse(Request.QueryString["UserID"]), UserInfo.SchoolID, DateTime.Parse(StartDate));
            repAll.DataBind();
        }
        private DataTable bindAll(int UserID, int SchoolID, DateTime DateAndTime)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand myCommand = new OleDbCommand();
                myCommand.Connection = conn;
                // Where collects the optional filters and is joined after " and " only when
                // non-empty; the same variable then receives the whole SQL text.
                string Where = null;


                // OleDb binds parameters by position, so the order of these Adds must match the
                // order of the placeholders in the text: user, start, end, then school.
                myCommand.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;             
                myCommand.Parameters.Add("@StartDate", OleDbType.DBTimeStamp).Value = DateAndTime.Date.ToString();
                // The range runs from the day's midnight up to, but not including, the next
                // midnight.
                myCommand.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value = DateAndTime.Date.AddDays(1).ToString();

                if (SchoolID > 0)
                {
                    Where += swq.Data.And(Where) + "Payment.PostSchoolID = @SchoolID";
                    myCommand.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }
                // Payments are summed per payment method and ordered by PayMethodID;
                // repAll_ItemDataBound reads PayMethodID from each resulting row.
                Where = @"
                        Select 
                        Payment.PayMethodName, 
                        Payment.PayMethodID, 
                        sum(Payment.PayMoney) as PayMoney
                        from Payment 
                        where Payment.UserID = @UserID 
                        and Payment.DateAndTime >= @StartDate
                        and Payment.DateAndTime < @EndDate
                        and Payment.PaymentTypeID in (1,2)
                        " + (String.IsNullOrEmpty(Where) ? "" : " and " + Where) +
                        " group by Payment.PayMethodName,Payment.PayMethodID order by Payment.PayMethodID asc";
                myCommand.CommandText = Where;
                System.Data.OleDb.OleDbDataAdapter ad = new System.Data.OleDb.OleDbDataAdapter();
                ad.SelectCommand = myCommand;
                DataSet ds = new DataSet();
                // Fill runs on the connection that is already open, and the using block closes it
                // after the table is taken out.
                ad.Fill(ds);
                DataTable DT = ds.Tables[0];
                return DT;
            }
        }
        /// <summary>
        /// 合同缴费统计详情数据绑定
        /// </summary>
        /// <param name="pid">缴费方式ID</param>
        private void Bind(int pid)
        {
            string DateAndTime = Request.QueryString["today"];
            if (DateAndTime == null)
            {
                DateAndTime = cDateTime.Now.ToString();
            }
            string StartDate = DateAndTime;
            VirtualRecord record = new VirtualRecord();
            // Detail pages hold 50 rows each; the same record object is given to accRecord and to
            // the pager.
            record.PageSize = 50;
            record.autoPageSize = false;
            record.Mobile = true;
            repBlock.DataSource = bind(record, int.Parse(Request.QueryString["UserID"]), UserInfo.SchoolID, DateTime.Parse(StartDate), pid);
            repBlock.DataBind();
            // The pager links keep the current query and add show1=1 and the chosen method's ID,
            // so a page change goes through Show in Page_Load.
            QueryString qstr = new QueryString(Request.Url.Query);
            qstr.Add("show1", "1");
            if (ViewState["ID"] != null) qstr.Add("typeid", ViewState["ID"].ToString());
            litPagerButton.Text = Pager.PagerButton(record, "", qstr.ToUrlString());
        }
        private DataTable bind(VirtualRecord record, int UserID, int SchoolID, DateTime DateAndTime, int PayMethodID)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand myCommand = new OleDbCommand();
                myCommand.Connection = conn;
                string Where = null;


                myCommand.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
             
                myCommand.Parameters.Add("@StartDate", OleDbType.DBTimeStamp).Value = DateAndTime.Date.ToString();
                myCommand.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value = DateAndTime.Date.AddDays(1).ToString();

                if (SchoolID > 0)
                {
                    Where += swq.Data.And(Where) + "Payment.PostSchoolID = @SchoolID";
                    myCommand.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }
                // A PayMethodID of 0 or less adds no method filter. When it is added, its
                // parameter comes after the school's, which matches the order of the placeholders.
                if (PayMethodID > 0)
                {
                    Where += swq.Data.And(Where) + "Payment.PayMethodID = @PayMethodID";
                    myCommand.Parameters.Add("@PayMethodID", OleDbType.Integer).Value = PayMethodID;
                }
                Where = @"
                        Select 
                        Payment.PaymentID, 
                        Payment.PaymentTypeName, 
                        Payment.PayMethodName, 
                        Payment.StudentID, 
                        Payment.StudentName, 
                        Payment.PayMoney,
                        Payment.DateAndTime
                        from Payment 
                        where Payment.UserID = @UserID 
                        and Payment.DateAndTime >= @StartDate
                        and Payment.DateAndTime < @EndDate
                        and Payment.PaymentTypeID in (1,2)
                        " + (String.IsNullOrEmpty(Where) ? "" : " and " + Where) +
                        " order by Payment.DateAndTime desc";
                myCommand.CommandText = Where;
                DataTable DT = Pager.accRecord(myCommand, record);
                return DT;
            }
        }
        /// <summary>
        /// 当前选中项
        /// </summary>
        public long id
        {
            get
            {
                // With no stored value the ID is -1, so the first choice of a method always counts
                // as a new one.
                return Convert.ToInt64(ViewState["id"] ?? "-1");
            }
            set
            {
                ViewState["id"] = value;
            }
        }
        /// <summary>
        /// 是否打开
        /// </summary>
        public bool isOpen
        {
            get
            {
                // An unset flag reads as open.
                return (ViewState["isOpen"] == null) || (bool)ViewState["isOpen"];
            }
            set
            {
                ViewState["isOpen"] = value;
            }
        }
        protected void repAll_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Select")
            {
                int ThisID = System.Convert.ToInt32(e.CommandArgument);
                ViewState["ID"] = ThisID;
                Bind(ThisID);
                // Choosing the same method again flips isOpen, and choosing a different one sets
                // it to false. For example, choosing method 3 twice from a fresh page goes id -1 →
                // 3 with isOpen false, then isOpen true.
                if (id == ThisID)
                {
                    isOpen = (!isOpen);
                }
                else
                {
                    isOpen = false;
                }
                id = ThisID;
            }
            // The summary is rebound after every repeater command, whatever its name.
            BindAll();
        }
        protected void Show(int ID)
        {
            Bind(ID);
            if (id == ID)
            {
                isOpen = (!isOpen);
            }
            else
            {
                isOpen = false;
            }
            id = ID;
            BindAll();
        }

        protected void repAll_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {

                DataRowView row = (DataRowView)e.Item.DataItem;
                int PayMethodID = (int)row["PayMethodID"];
                // Rows whose PayMethodID is 1 have their labPay label drawn in red.
                if (PayMethodID == 1)
                {
                    Label labPay = (Label)e.Item.FindControl("labPay");
                    labPay.ForeColor = Color.Red;
                }
            }
        }
    }
}
