/*
 * Handles one student service given by the StuServiceID query value: the form records a new entry
 * for it, and GridView1 lists its earlier entries from StuServiceSub with edit and delete. On the
 * first request Page_Load fills the dropdowns, loads the service, keeps QType and LastBillItemID
 * in ViewState, shapes the form by QType through rblType_SelectedIndexChanged and then fills the
 * fields. Whenever the type or quantity changes, the price box is recomputed as
 * db.StuService.GetAveragePrice times the quantity. btnSave_Click validates the input, calls
 * db.StuServiceSub.InsertStuServiceSubTran and then swq.Web.Goto with the GetUrl query value. The
 * grid pages 20 rows through Pager and VirtualRecord, and RowDataBound gates edit and delete for
 * each module.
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
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Register
{
    // 学员服务处理
    public class StuServiceSub : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm Form1;
        protected HtmlGenericControl divSellInfo;
        protected HtmlGenericControl spanMissing;
        protected Label labMissing;
        protected Label labOtherFeeName;
        protected RadioButtonList rblType;
        protected HtmlTableRow trEndDate;
        protected TextBox tbxEndDate;
        protected HtmlTableRow trAmount;
        protected TextBox tbxAmount;
        protected HtmlTableRow trBackPrice;
        protected TextBox tbxBackPrice;
        protected Label labAveragePrice;
        protected TextBox tbxDateAndTime;
        protected TextBox tbxRemark;
        protected DropDownList ddlPostSchool;
        protected DropDownList ddlUser;
        protected Button btnSave;
        protected HtmlGenericControl __mt_labBack;
        protected GridView GridView1;
        protected Literal litPagerButton;
        protected HtmlGenericControl Label1;

        protected void Page_Load(object sender, EventArgs e)
        {
            switch (ModuleType)
            {
                case ModuleType.Register:
                    CallPurviewGroup(PurviewGroup.咨询报名权限);
                    Title = "其它服务处理-客服";
                    break;
                case ModuleType.Affairs:
                    CallPurviewGroup(PurviewGroup.教务管理权限);
                    Title = "其它服务处理-教务";
                    break;
                case ModuleType.Finance:
                    CallPurviewGroup(PurviewGroup.财务管理权限);
                    Title = "其它服务处理-财务";
                    break;
            }

            // Without this permission the entry-time box is read-only, here and in the grid's edit
            // rows, so it keeps the current time written on first load.
            if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
            {
                tbxDateAndTime.Enabled = false;
            }

            seltevio.JScript.wpCalendar();
            // The end-date box opens the calendar script registered by wpCalendar when it gains
            // focus.
            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

            if (!IsPostBack)
            {
                // Both lists get a 请选择 entry through Cache.Fill; btnSave_Click rejects the value
                // "0" for either list.
                ddlPostSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                ddlPostSchool.DataBind();
                ddlUser.DataBind();

                DataTable dtService = db.StuService.GetStuService(int.Parse(Request.QueryString["StuServiceID"]));
                // QType is taken from the first row; QType 1 hides the end date and selects type
                // item 1, any other QType hides the quantity row, disables item 1 and forces item
                // 0. The change handler is called by hand because setting SelectedIndex in code
                // raises no event.
                int QType = (int)dtService.Rows[0]["QType"];
                ViewState["QType"] = QType;
                ViewState["LastBillItemID"] = (int)dtService.Rows[0]["LastBillItemID"];
                if (QType == 1)
                {
                    trEndDate.Visible = false;
                    rblType.SelectedIndex = 1;
                    rblType_SelectedIndexChanged(rblType, new EventArgs());
                }
                else
                {
                    trAmount.Visible = false;
                    rblType.Items[1].Enabled = false;
                    rblType.SelectedIndex = 0;
                    trBackPrice.Visible = true;
                    rblType_SelectedIndexChanged(rblType, new EventArgs());
                }
                // Order matters: tbxAmount is set to 1 and its handler recomputes the price for
                // one unit, then tbxBackPrice is overwritten with the stored NextPrice, so first
                // load shows NextPrice in f2 form (120 becomes "120.00").
                if (dtService.Rows.Count > 0)
                {
                    tbxEndDate.Text = swq.Tools.DateFormat(dtService.Rows[0]["EndDate"], "d");
                    tbxAmount.Text = "1";
                    tbxAmount_TextChanged(tbxAmount, new EventArgs());
                    tbxDateAndTime.Text = DateTime.Now.ToString();
                    tbxBackPrice.Text = swq.Tools.GetDecimal(dtService.Rows[0]["NextPrice"]).ToString("f2");
                    tbxRemark.Text = dtService.Rows[0]["Remark"].ToString();
                    swq.Web.Selected(ddlPostSchool, dtService.Rows[0]["PostSchoolID"]);
                    swq.Web.Selected(ddlUser, dtService.Rows[0]["UserID"]);

                    // The linked bill item supplies the product name label and the OtherFeeID kept
                    // in ViewState.
                    DataTable dtBillItem = db.Bill.GetBillItem((int)dtService.Rows[0]["BillItemID"]);
                    if (dtBillItem.Rows.Count > 0)
                    {
                        labOtherFeeName.Text = dtBillItem.Rows[0]["ProductName"].ToString();
                        ViewState["OtherFeeID"] = (int)dtBillItem.Rows[0]["ProductID"];
                    }
                }

                Bind();
            }
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            // Every failed check adds a message and CallValidate decides whether to go on: the
            // price must be above 0, the quantity must parse as a decimal, and a user and a school
            // must be chosen.
            Message msg = new Message();
            {
                if (swq.Tools.GetDecimal(tbxBackPrice.Text) <= 0)
                {
                    msg.Add("请正确输入续费金额。");
                }
                decimal checkedAmount;
                if (!decimal.TryParse(tbxAmount.Text, out checkedAmount))
                {
                    msg.Add("请正确输入数量。");
                }
                if (ddlUser.SelectedValue == "0")
                {
                    msg.Add(Rs.Messages.请选择录入员);
                }
                if (ddlPostSchool.SelectedItem == null || ddlPostSchool.SelectedItem.Value == "0")
                {
                    msg.Add(Rs.Messages.请选择报名点);
                }
                if (msg.CallValidate())
                {
                    // The selected value, not the index, is parsed, so rblType's item values must
                    // be integers; only value 0 sends the entered price, any other leaves
                    // NextPrice at 0.
                    int rblType_SelectedIndex = int.Parse(rblType.SelectedValue);

                    int QType = (int)ViewState["QType"];
                    decimal Amount = 0;
                    decimal NextPrice = 0;

                    // The amount is validated above, so decimal.Parse accepts it here.
                    Amount = decimal.Parse(tbxAmount.Text);
                    if (rblType_SelectedIndex == 0) NextPrice = decimal.Parse(tbxBackPrice.Text);
                    db.StuServiceSub.InsertStuServiceSubTran(
                        int.Parse(Request.QueryString["StuServiceID"]),
                        rblType_SelectedIndex,
                        Amount,
                        NextPrice,
                        tbxDateAndTime.Text,
                        tbxEndDate.Text,
                        tbxRemark.Text,
                        int.Parse(ddlUser.SelectedValue),
                        ddlUser.SelectedItem.Text,
                        int.Parse(ddlPostSchool.SelectedValue),
                        ddlPostSchool.SelectedItem.Text
                        );

                    {

                        swq.Web.Goto("GetUrl2", Request.QueryString["GetUrl"]);
                    }
                }
            }
        }


        /// <summary>
        /// Moves date forward by Amount units of UnitName: 年 years, 月 months, 季 three months, 周
        /// seven days, 天 days; any other unit returns the date unchanged. Amount is cast to int,
        /// which truncates toward zero, so 季 with 2.9 gives (int)2.9 = 2 and AddMonths(6).
        /// </summary>
        private DateTime GetDate(DateTime date, string UnitName, decimal Amount)
        {
            switch (UnitName)
            {
                case "年":
                    date = date.AddYears(1 * (int)Amount);
                    break;
                case "月":
                    date = date.AddMonths(1 * (int)Amount);
                    break;
                case "季":
                    date = date.AddMonths(3 * (int)Amount);
                    break;
                case "周":
                    date = date.AddDays(7 * (int)Amount);
                    break;
                case "天":
                    date = date.AddDays(1 * (int)Amount);
                    break;
            }
            return date;
        }

        /// <summary>
        /// Acts only when no StuServiceID is in the query, looking up the student's earlier record
        /// for ProductID. With none, the end date is counted from now and type 0 is chosen;
        /// otherwise the earlier EndDate is extended, type 1 is chosen and the earlier fields are
        /// copied. ViewState must already hold UnitName, a decimal Amount and NextPrice, or the
        /// reads throw.
        /// </summary>
        protected void SetDate()
        {
            if (Request.QueryString["StuServiceID"] == null)
            {
                DataTable dtStuOtherFee = db.StuService.GetStuService(int.Parse(Request.QueryString["StudentID"]), int.Parse(Request.QueryString["ProductID"]));
                //如果历史记录中没有此收费项数据
                if (dtStuOtherFee.Rows.Count == 0)
                {
                    dtStuOtherFee = db.OtherFee.GetOtherFee((int)ViewState["OtherFeeID"]);

                    rblType.SelectedValue = "0";
                    DateTime date = GetDate(DateTime.Now, ViewState["UnitName"].ToString(), (decimal)ViewState["Amount"]);
                    tbxEndDate.Text = date.ToString("d");
                    tbxBackPrice.Text = ViewState["NextPrice"].ToString();
                }
                else
                {
                    DateTime date = (DateTime)dtStuOtherFee.Rows[0]["EndDate"];
                    date = GetDate(date, ViewState["UnitName"].ToString(), (decimal)ViewState["Amount"]);

                    rblType.SelectedValue = "1";
                    tbxEndDate.Text = date.ToString("d");
                    tbxDateAndTime.Text = dtStuOtherFee.Rows[0]["DateAndTime"].ToString();
                    tbxBackPrice.Text = swq.Tools.GetDecimal(dtStuOtherFee.Rows[0]["NextPrice"]).ToString("f2");
                    tbxRemark.Text = dtStuOtherFee.Rows[0]["Remark"].ToString();
                    swq.Web.Selected(ddlPostSchool, dtStuOtherFee.Rows[0]["PostSchoolID"]);
                    swq.Web.Selected(ddlUser, dtStuOtherFee.Rows[0]["UserID"]);
                }
            }
        }

        /// <summary>
        /// Type value 0 shows the price row and sets it to the average price times the whole-number
        /// quantity, so an average of 25.50 with quantity 3 gives "76.50"; any other value hides
        /// the row.
        /// </summary>
        protected void rblType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (int.Parse(rblType.SelectedValue) == 0)
            {
                trBackPrice.Visible = true;
                decimal AveragePrice = db.StuService.GetAveragePrice(int.Parse(Request.QueryString["StuServiceID"]));
                int Amount = swq.Tools.GetInt(tbxAmount.Text);
                tbxBackPrice.Text = (AveragePrice * Amount).ToString("f2");
            }
            else
            {
                trBackPrice.Visible = false;
            }
        }

        /// <summary>
        /// Repeats the price calculation whenever the quantity changes, but only while type value 0
        /// is selected.
        /// </summary>
        protected void tbxAmount_TextChanged(object sender, EventArgs e)
        {
            if (int.Parse(rblType.SelectedValue) == 0)
            {
                decimal AveragePrice = db.StuService.GetAveragePrice(int.Parse(Request.QueryString["StuServiceID"]));
                int Amount = swq.Tools.GetInt(tbxAmount.Text);
                tbxBackPrice.Text = (AveragePrice * Amount).ToString("f2");
            }
        }

        /// <summary>
        /// PageSize is 20 with AllShow set, and the pager markup built from the same record goes
        /// into litPagerButton.
        /// </summary>
        private void Bind()
        {
            VirtualRecord @record = new VirtualRecord();
            @record.PageSize = 20;
            @record.AllShow = true;
            GridView1.DataSource = bind(@record);
            GridView1.DataBind();

            litPagerButton.Text = Pager.PagerButton(@record);
        }

        private DataTable bind(VirtualRecord record)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;
                // StuServiceID goes through int.Parse before it is formatted into the SQL, so only
                // an integer reaches the text and anything else throws FormatException; entries
                // are newest first, ties broken by StuServiceSubID descending.
                cmd.CommandText = string.Format("Select * from StuServiceSub where StuServiceID={0} order by DateAndTime desc,StuServiceSubID desc", int.Parse(Request.QueryString["StuServiceID"]));
                DataTable dt = Pager.accRecord(cmd, record);
                return dt;
            }
        }

        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            Bind();
        }
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int StuServiceSubID = System.Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            // Remark receives the parent StuServiceID, read before the delete call, and is logged
            // as the service number.
            string Remark = db.GetValue("StuServiceSub", "StuServiceID", "StuServiceSubID", StuServiceSubID).ToString();
            bool b = db.StuServiceSub.DeleteStuServiceSubTran(StuServiceSubID);
            if (b)
            {
                Bind();
                string Loginfo = string.Format("<员工>于<日期>删除了{0}号服务流水单，隶属于服务单号{1}。", StuServiceSubID, Remark);
                swq.Web.InsertSysLog(Loginfo, false, UserEvent.Delete);
            }
        }
        
        /// <summary>
        /// Only the entry time, remark and school are changed; the school dropdown's value must
        /// parse as an integer, and edit mode ends only when the update succeeds.
        /// </summary>
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow gvr = GridView1.Rows[e.RowIndex];
            int StuServiceSubID = System.Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            DropDownList postschoolid = ((DropDownList)gvr.FindControl("ddlPostSchool"));
            TextBox datetime = ((TextBox)gvr.FindControl("tbxDateAndTime"));
            TextBox remark = ((TextBox)gvr.FindControl("tbxRemark"));

            bool b = db.StuServiceSub.UpdateStuServiceSubTran(datetime.Text, remark.Text, int.Parse(postschoolid.SelectedValue), postschoolid.SelectedItem.Text, StuServiceSubID);
            if (b)
            {
                GridView1.EditIndex = -1;
                Bind();
            }
        }

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            GridView1.EditIndex = e.NewEditIndex;
            Bind();

        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;

                int UserID = (int)drv["UserID"];
                DateTime InsertTime = (DateTime)drv["InsertTime"];
                int PostSchoolID = (int)drv["PostSchoolID"];

                // Register mode passes the row's creator and insert time to IsPurview, while
                // Finance and Affairs pass 0 and null; a false result applies VisualEditButtons
                // and VisualDelButtons to the row.
                if (ModuleType == ModuleType.Register)
                {
                    bool b = IsPurview(UserID, PostSchoolID, InsertTime);
                    if (!b)
                    {
                        swq.Web.VisualEditButtons(e.Row);
                        swq.Web.VisualDelButtons(e.Row);
                    }
                }

                if (ModuleType == ModuleType.Finance)
                {
                    bool b = IsPurview(0, PostSchoolID, null);
                    if (!b)
                    {
                        swq.Web.VisualEditButtons(e.Row);
                        swq.Web.VisualDelButtons(e.Row);
                    }
                }

                if (ModuleType == ModuleType.Affairs)
                {
                    bool b = IsPurview(0, PostSchoolID, null);
                    if (!b)
                    {
                        swq.Web.VisualEditButtons(e.Row);
                        swq.Web.VisualDelButtons(e.Row);
                    }
                }



                // Edit rows fill their school list from the cache with no placeholder and select
                // the row's school using HistoryKeys.SchoolID; users whose SchoolID is above 0
                // cannot change the school.
                if (e.Row.RowState == DataControlRowState.Edit || e.Row.RowState == (DataControlRowState.Edit | DataControlRowState.Alternate))
                {
                    DropDownList ddlPostSchool = (DropDownList)e.Row.FindControl("ddlPostSchool");
                    ddlPostSchool.DataSource = seltevio.Cache.Fill(seltevio.Cache.GetSchool(), null);
                    ddlPostSchool.DataBind();
                    swq.Web.Selected(ddlPostSchool, PostSchoolID, HistoryKeys.SchoolID);

                    if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
                    {
                        ((TextBox)e.Row.FindControl("tbxDateAndTime")).Enabled = false;
                    }
                    if (UserInfo.SchoolID > 0)
                    {
                        ddlPostSchool.Enabled = false;
                    }
                }
            }
        }

        protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
        {
        }
    }
}
