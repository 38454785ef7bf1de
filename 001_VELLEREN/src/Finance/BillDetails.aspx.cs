/*
 * Lists sale bills with one row per bill item, filtered by school, student, month and a payment
 * type, and lets a user edit an item's profit and remark. Filters travel through the query string:
 * btnSelect_Click puts the chosen values into the URL, and Page_Load reads them back into the
 * controls on the next first-time load. Bind then calls bind, which builds a WHERE clause and its
 * OleDb parameters together and pages the result through Pager.accRecord. The grid events switch
 * GridView1.EditIndex and rebind, so every edit action reruns the same query.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using Rs = VELLEREN.SafeConverter;



namespace VELLEREN.Finance
{
    public class BillDetails : VELLEREN.autoUserInfo
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        protected global::System.Web.UI.WebControls.DropDownList ddlSchool;
        protected global::System.Web.UI.WebControls.DropDownList ddlYear;
        protected global::System.Web.UI.WebControls.DropDownList ddlMonth;
        protected global::System.Web.UI.WebControls.DropDownList ddlType;
        protected global::System.Web.UI.WebControls.DropDownList ddlLeState;
        protected global::System.Web.UI.WebControls.TextBox tbxStudentID;
        protected global::System.Web.UI.WebControls.TextBox tbxStudentName;
        protected global::System.Web.UI.WebControls.Button btnSelect;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.Literal litPagerButton;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
        protected void Page_Load(object sender, EventArgs e)
        {
            // Both permission checks run on every request, before any data is loaded.
            this.CallPurviewGroup(PurviewGroup.财务管理权限);
            this.CallPurview(Purviews.财务_财务_学员消费管理);
            if (!IsPostBack)
            {
                int CurrentYear = cDateTime.Now.Year;
                // Builds a 20-year list centred on the current year: if the current year is Y, the
                // list runs from Y-10 through Y+9.
                for (int YearIndex = 0; YearIndex < 20; YearIndex++)
                {
                    ddlYear.Items.Add((CurrentYear - 10 + YearIndex).ToString());
                }

                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.所有校区);
                ddlSchool.DataBind();
                // The school from the URL is applied only when the dropdown is enabled, so a
                // disabled list keeps the value it was bound with.
                if (ddlSchool.Enabled)
                    swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
                swq.Web.Selected(ddlType, Request.QueryString["type"]);
                tbxStudentID.Text = Request.QueryString["StudentID"];
                tbxStudentName.Text = Request.QueryString["StudentName"];
                // The current year and month are selected first and the URL values second, so a
                // Year or Month passed in the query string takes precedence over today.
                swq.Web.Selected(ddlYear, CurrentYear);
                swq.Web.Selected(ddlMonth, cDateTime.Now.Month);
                swq.Web.Selected(ddlYear, Request.QueryString["Year"]);

                swq.Web.Selected(ddlMonth, Request.QueryString["Month"]);
                Bind();
            }
        }

        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            record.AllShow = false;
            // StudentName and StudentID come from the query string, not the textboxes, so typed
            // values take effect only after btnSelect_Click puts them into the URL. A missing
            // StudentID becomes 0, which bind treats as no filter. BillID can only arrive through
            // the URL.
            GridView1.DataSource = bind(record, int.Parse(ddlSchool.SelectedValue), swq.Tools.GetInt64(Request.QueryString["BillID"]), swq.Tools.GetInt(Request.QueryString["StudentID"], 0), Request.QueryString["StudentName"], int.Parse(ddlYear.SelectedValue), int.Parse(ddlMonth.SelectedValue),int.Parse(ddlType.SelectedValue));
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }

        private DataTable bind(VirtualRecord record, int PostSchoolID, long BillID, int StudentID, string StudentName, int Year, int Month,int type)
        {
            using (OleDbConnection Conn = new OleDbConnection(db.ConnectionString))
            {
                Conn.Open();

                OleDbCommand Cmd = new OleDbCommand();
                Cmd.Connection = Conn;
                // Search starts as null; C# string concatenation treats null as empty, and the
                // final IsNullOrEmpty check covers the case where no condition is added.
                string Search = null;
                if (!string.IsNullOrEmpty(StudentName))
                {
                    Search += swq.Data.And(Search) + "Bill.StudentName like @StudentName";
                    // OleDb binds parameters by position, not by name, so each Add must stay in
                    // the same order as its placeholder in Search. The pattern is wrapped in % on
                    // both sides, so the name can match anywhere in the column.
                    Cmd.Parameters.Add("@StudentName", OleDbType.VarChar, 20).Value = "%" + StudentName + "%";
                }

                if (PostSchoolID > 0)
                {
                    Search += swq.Data.And(Search) + "Bill.PostSchoolID = @PostSchoolID";
                    Cmd.Parameters.Add("@PostSchoolID", OleDbType.Integer).Value = PostSchoolID;
                }

                if (BillID > 0)
                {
                    Search += swq.Data.And(Search) + "Bill.BillID=@BillID";
                    Cmd.Parameters.Add("@BillID", OleDbType.BigInt).Value = BillID;
                }

                if (StudentID > 0) 
                {
                    Search += swq.Data.And(Search) + "Bill.StudentID=@StudentID";
                    Cmd.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                }

                // Type 0, and any value not listed, adds no condition. Type 1 keeps bills whose
                // payables exceed what was paid. Types 2 and 3 add fixed conditions with no
                // parameters.
                switch (type)
                { 
                  case 0:
                        break;
                    case 1:
                        Search += swq.Data.And(Search) + "(Bill.Payables - Bill.Payed) > 0";
                        break;
                    case 2:
                        Search += swq.Data.And(Search) + "PayCount > 1";
                        break;
                    case 3:
                        Search += swq.Data.And(Search) + "PayMethodID = 2";
                        break;                   
                }

                if (Year > 0 && Month > 0)
                {
                    // The start date is read again from the dropdowns rather than from Year and
                    // Month. Bind passes those same dropdown values, so the two agree.
                    DateTime st = new DateTime(int.Parse(ddlYear.SelectedValue), int.Parse(ddlMonth.SelectedValue), 1);
                    DateTime et = swq.Tools.GetMonthEnd(st);
                    Search += swq.Data.And(Search) + " Bill.DateAndTime >= @StartDate and Bill.DateAndTime < @EndDate";
                    Cmd.Parameters.Add("@StartDate", OleDbType.DBTimeStamp).Value = st.Date.ToString();
                    // The upper bound is midnight of the day after et, and the strict < keeps
                    // every time on et itself. Together with >= st, this covers the whole month
                    // without overlap.
                    Cmd.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value = et.AddDays(1).Date.ToString();
                }


                // The query has one row per bill item, so a bill with three items appears three
                // times. Only BillTypeID 1 is listed. Arrearage is computed as payables minus
                // paid, and the newest bills come first.
                string Sql = @"Select Bill.*,(Bill.Payables - Bill.Payed) as Arrearage,BillItem.BillItemID,BillItem.ProductID,BillItem.ProductName,BillItem.ProductType,BillItem.Amount,BillItem.UnitPrice,BillItem.UnitName,BillItem.Profit,BillItem.ServiceState,BillItem.ServiceID, BillItem.CakeCount, BillItem.CakeText,BillItem.CakeMoney,BillItem.Remark as BIRemark,BillItem.ContinueReg 
                                        From Bill,BillItem 
                                        where Bill.BillID = BillItem.BillID 
                                        and Bill.BillTypeID = 1 " + (string.IsNullOrEmpty(Search)?"":" and " + Search) + @"
                                        order by Bill.DateAndTime desc"; 
                Cmd.CommandText = Sql;
                // Paging is left to Pager.accRecord, using the page size set in Bind.
                DataTable tb = Pager.accRecord(Cmd, record);
                return tb;
            }
        }



        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Header, footer and pager rows have no DataItem, so only data rows go on.
            if (e.Row.RowType != DataControlRowType.DataRow)
                return;
            DataRowView drv = (DataRowView)e.Row.DataItem;
            // A direct (int) unboxing throws if the column holds DBNull or a non-Int32 value.
            int ServiceState = (int)drv["ServiceState"];
            int ProductType = (int)drv["ProductType"];
        }

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // Setting EditIndex only takes effect after the grid is bound again.
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }

        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow gr = GridView1.Rows[e.RowIndex];
            TextBox tbxProfit = (TextBox)gr.FindControl("tbxProfit");
            TextBox tbxRemark = (TextBox)gr.FindControl("tbxRemark");
            // The item id comes from the grid's DataKeys, so the DataKeyNames on the grid must
            // name BillItemID.
            int BillItemID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            bool flage = db.BillItem.UpdateBillItemTran( swq.Tools.GetDecimal(tbxProfit.Text), tbxRemark.Text.Trim(), BillItemID);
            // EditIndex is cleared and the change logged only when the update reports success; on
            // failure the row stays in edit mode with the user's input.
            if (flage)
            {
                GridView1.EditIndex = -1;
                Bind();
                swq.Web.InsertSysLog(UserEvent.Update);
            }
        }

        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            Bind();
        }

        public string GetCakePer(object value1, object value2)
        {
            // Any value that is not a decimal, including DBNull, is shown as 0. The "0.##" format
            // drops trailing zeros: 12.50 becomes "12.5" and 3 becomes "3".
            decimal v1 = 0, v2 = 0;
            if (value1 is decimal)
                v1 = (decimal)value1;
            if (value2 is decimal)
                v2 = (decimal)value2;
            return string.Format("{2}(<span style='color:red'>{0}</span>/{1})", v1.ToString("0.##"), v2.ToString("0.##"),swq.CurrentCurrencySymbol);
        }

        public string GetPerType(object value)
        {
            // Only 1 and 2 have labels; any other int, or a non-int such as DBNull, gives the
            // unknown label.
            if (value is int)
            {
                switch ((int)value)
                {
                    case 1:
                        return "新增";
                    case 2:
                        return "续费";
                    default:
                        return "未知";
                }
            }
            return "未知";
        }

        public string url(int StudentID, object BillID)
        {
            // The script calls onClickLink two frames up, passing the student panel URL for this
            // student and bill.
            string url = swq.SystemVirtualPath + "Register/StuControlPanel.aspx?module=2&StudentID=" + StudentID + "&pageindex=2&billid=" + BillID;
            return string.Format("parent.parent.onClickLink(this, '{0}');", url);
        }

        public string ContinueReg(object ContinueReg, object ProductType, object BillTypeID)
        {
            // Both arguments are unboxed as int, so a null or non-int value throws here. A label
            // is returned only for product type 1 on bill type 1; every other row gets an empty
            // string.
            if ((int)ProductType == 1 && (int)BillTypeID == 1)
                return "["+ Rs.Items.GetStuClassType(ContinueReg)+"]";
            else
                return "";
        }

        protected void ddlType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This rebinds in place without going through the URL, so the other filters keep the
            // values Page_Load last set from the query string.
            Bind();
        }



        protected void btnSelect_Click(object sender, EventArgs e)
        {
            // The keys added here match the names Page_Load reads back. Empty textboxes are left
            // out so the next load sees no filter for them, and BillID is not carried over.
            UrlParameters Arguments = new UrlParameters();
            Arguments.Add("Year", ddlYear.SelectedValue);
            Arguments.Add("Month", ddlMonth.SelectedValue);
            if (ddlSchool.SelectedItem != null)
            {
                Arguments.Add("SchoolID", ddlSchool.SelectedItem.Value);
            }
            if (tbxStudentID.Text.Trim() != "")
            {
                Arguments.Add("StudentID", tbxStudentID.Text.Trim());
            }
            if (tbxStudentName.Text.Trim() != "")
            {
                Arguments.Add("StudentName", tbxStudentName.Text.Trim());
            }
            if (ddlType.SelectedItem != null)
            {
                Arguments.Add("type", ddlType.SelectedItem.Value);
            }
            Arguments.Go();
        }
    }
}
