/*
 * Shows one operator's takings for one day, with the operator from the UserID query value and the
 * day from today, defaulting to now. BindAll sums type 1 and 2 payments per pay method into
 * repAll. Choosing a method row calls Bind(pid), which lists that method's individual payments in
 * repBlock, fifty per page. Two ViewState-backed properties remember the last chosen method (id)
 * and whether its panel is open (isOpen) across postbacks. After each command the totals are
 * rebound.
 */
namespace VELLEREN.Mobile.Finance
{
    using VELLEREN.Kernel;
    using VELLEREN.Mobile.User_Col;
    using Newtonsoft.Json.Linq;
    using NPOI.HSSF.UserModel;
    using NPOI.SS.UserModel;
    using System;
    using System.Data;
    using System.Drawing;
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

    public partial class BillDetails : m.autoUserInfo
    {


        protected void Page_Load(object sender, System.EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.财务管理权限);
            col_Header1.SelectedModule = User_Col.Module.caiwu;

            if (!IsPostBack)
            {
                // UserID must be present and numeric in the query string, or int.Parse throws. The
                // title is that user's TrueName, read from Users by db.GetValue.
                labTitle.Text = (String)db.GetValue("Users", "TrueName", "UserID", int.Parse(Request.QueryString["UserID"]));
                BindAll();
            }
        }

        /// <summary>
        /// 绑定
        /// </summary>
        private void BindAll()
        {
            String DateStr = Request.QueryString["today"];

            // When no today value is given, the current time is used. Either value is turned back
            // into a date with DateTime.Parse, so it must be parseable.
            if (DateStr == null)
                DateStr = cDateTime.Now.ToString();

            String StartDate = DateStr;
            // The school filter comes from the signed-in user, not from the query string.
            repAll.DataSource = bindAll(int.Parse(Request.QueryString["UserID"]), UserInfo.SchoolID, DateTime.Parse(StartDate));
            repAll.DataBind();
        }


        /// <summary>
        /// 筛选
        /// </summary>
        private DataTable bindAll(int UserID, int SchoolID, DateTime DateAndTime)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand comm = new OleDbCommand();
                comm.Connection = conn;

                // OleDb binds parameters by position, so UserID, StartDate, EndDate and the
                // optional SchoolID are added in the order their placeholders appear in the SQL
                // below.
                string condition = null;
                //操作员
                comm.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;

                //日期
                comm.Parameters.Add("@StartDate", OleDbType.DBTimeStamp).Value = DateAndTime.Date.ToString();
                // The window runs from midnight up to, but not including, the next midnight. A
                // value of 14:30 on any day covers 00:00 that day through just before 00:00 the
                // next.
                comm.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value = DateAndTime.Date.AddDays(1).ToString();

                if (SchoolID > 0)
                {
                    condition += Data.And(condition) + "Payment.PostSchoolID = @SchoolID";
                    comm.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }


                // Returns one row per pay method with its summed PayMoney, ordered by PayMethodID.
                // repAll_ItemDataBound reads PayMethodID from these rows.
                condition = @"
                        Select 
                        Payment.PayMethodName, 
                        Payment.PayMethodID, 
                        sum(Payment.PayMoney) as PayMoney
                        from Payment 
                        where Payment.UserID = @UserID 
                        and Payment.DateAndTime >= @StartDate
                        and Payment.DateAndTime < @EndDate
                        and Payment.PaymentTypeID in (1,2)
                        " + (String.IsNullOrEmpty(condition) ? "" : " and " + condition) + " group by Payment.PayMethodName,Payment.PayMethodID order by Payment.PayMethodID asc";

                comm.CommandText = condition;
                OleDbDataAdapter dap = new OleDbDataAdapter();
                dap.SelectCommand = comm;
                DataSet ds = new DataSet();
                // The grouped totals are not paged, so they are filled directly through a data
                // adapter rather than through Pager.accRecord.
                dap.Fill(ds);
                DataTable Records = ds.Tables[0];

                return Records;

            }
        }
        /// <summary>
        /// 绑定
        /// </summary>
        private void Bind(int pid)
        {
            // Applies the same date defaulting as BindAll, so the detail list and the totals cover
            // the same day.
            String DateStr = Request.QueryString["today"];

            if (DateStr == null)
                DateStr = cDateTime.Now.ToString();

            String StartDate = DateStr;

            VirtualRecord record = new VirtualRecord();
            record.PageSize = 50;
            record.autoPageSize = false;
            record.Mobile = true;

            repBlock.DataSource = bind(record, int.Parse(Request.QueryString["UserID"]), UserInfo.SchoolID, DateTime.Parse(StartDate), pid);
            repBlock.DataBind();

            litPagerButton.Text = Pager.PagerButton(record);
        }


        /// <summary>
        /// 筛选
        /// </summary>
        private DataTable bind(VirtualRecord record, int UserID, int SchoolID, DateTime DateAndTime, int PayMethodID)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand comm = new OleDbCommand();
                comm.Connection = conn;

                string condition = null;
                //操作员
                comm.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;

                //日期
                comm.Parameters.Add("@StartDate", OleDbType.DBTimeStamp).Value = DateAndTime.Date.ToString();
                comm.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value = DateAndTime.Date.AddDays(1).ToString();

                if (SchoolID > 0)
                {
                    condition += Data.And(condition) + "Payment.PostSchoolID = @SchoolID";
                    comm.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }

                // A PayMethodID of zero or below drops the method clause and lists every type 1
                // and 2 payment of the day.
                if (PayMethodID > 0)
                {
                    condition += Data.And(condition) + "Payment.PayMethodID = @PayMethodID";
                    comm.Parameters.Add("@PayMethodID", OleDbType.Integer).Value = PayMethodID;
                }

                // Lists single payments, newest first. The school and method clauses come after
                // the date window, which keeps the placeholders in the order the parameters were
                // added.
                condition = @"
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
                        " + (String.IsNullOrEmpty(condition) ? "" : " and " + condition) + " order by Payment.DateAndTime desc";

                comm.CommandText = condition;

                DataTable Records = Pager.accRecord(comm, record);
                return Records;

            }
        }

        /// <summary>
        /// 正在编辑的合计框编号
        /// </summary>
        public Int64 id
        {
            // Holds the last selected PayMethodID across postbacks and reads as -1 until one is
            // stored.
            get { return Convert.ToInt64(ViewState["id"] ?? "-1"); }
            set { ViewState["id"] = value; }
        }

        public bool isOpen
        {
            // Reads as true until a value is stored.
            get { return ViewState["isOpen"] == null ? true : (Boolean)ViewState["isOpen"]; }
            set { ViewState["isOpen"] = value; }
        }

        protected void repAll_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Select")
            {
                // Choosing a different method sets isOpen to false; choosing the same method again
                // flips it. For example, three taps on method 2 give false, then true, then false.
                int pid = Convert.ToInt32(e.CommandArgument);
                //查询选中的数据源
                Bind(pid);

                if (id == pid)
                {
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
                // id is stored only after the comparison, so the next click is compared against
                // this selection.
                id = pid;
            }

            //重新绑定
            BindAll();
        }
        protected void repAll_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                DataRowView rowView = (DataRowView)e.Item.DataItem;

                // The value is unboxed straight to int, so the column must come back as a non-null
                // Int32.
                int payid = (int)rowView["PayMethodID"];
                // Rows for pay method 1 show their labPay amount in red.
                if (payid == 1)
                {
                    Label Pay = (Label)e.Item.FindControl("labPay");
                    Pay.ForeColor = Color.Red;
                }
            }
        }
    }

}
