/*
 * Exchanges a student's points for stock items and lets staff edit or delete past exchanges, for
 * the student given by the StudentID query string. Page_Load applies the purview of one of three
 * module types. On the first request it fills the commodity list with stock notes, the storeroom
 * list narrowed to the user's school, the school list and the grid. Choosing a commodity resets
 * the amount and rebuilds the storeroom list with per-storeroom stock. Posting validates the
 * choices, resolves the stock item id from commodity and storeroom, and records the exchange.
 * Every change rebinds through Bind, which also refreshes the student's name and point balance.
 */
using Rs = VELLEREN.SafeConverter;
namespace VELLEREN.Register
{
    #region Imports

    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.Data.OleDb;
    using System.Data;

    #endregion

    public partial class PointExchange : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Label labStudentName;
        protected System.Web.UI.WebControls.Label labPoints;
        protected System.Web.UI.WebControls.DropDownList ddlSchool;
        protected System.Web.UI.WebControls.DropDownList ddlCommodity;
        protected System.Web.UI.WebControls.TextBox tbxAmount;
        protected System.Web.UI.WebControls.Label labUnitName;
        protected System.Web.UI.WebControls.DropDownList ddlStoreroom;
        protected System.Web.UI.WebControls.Button btnPost;
        protected System.Web.UI.WebControls.GridView GridView1;
        protected System.Web.UI.WebControls.Literal litPagerButton;
        protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;

        /// <summary>
        /// Register and any unlisted ModuleType share the default branch. Affairs and Finance each
        /// check their own group and purview before anything else runs.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            switch (ModuleType)
            {
                case ModuleType.Register:
                default:
                    //权限验证
                    CallPurviewGroup(PurviewGroup.咨询报名权限);
                    CallPurview(Purviews.客服_前台文员_学员积分增加);

                    Title = "积分兑换-客服";
                    break;
                case ModuleType.Affairs:
                    //权限验证
                    CallPurviewGroup(PurviewGroup.教务管理权限);
                    CallPurview(Purviews.教务_教务_学员积分管理);

                    Title = "积分兑换-教务";
                    break;
                case ModuleType.Finance:
                    //权限验证
                    CallPurviewGroup(PurviewGroup.财务管理权限);
                    CallPurview(Purviews.财务_财务_学员积分管理);

                    Title = "积分兑换-财务";
                    break;
            }

            if (!IsPostBack)
            {
                DataTable dt = db.Commodity.GetPointsCommoditys();

                // The placeholder carries the value "0", which btnPost_Click and
                // ddlCommodity_SelectedIndexChanged treat as no selection.
                ddlCommodity.Items.Add(new ListItem(Rs.Strings.请选择, "0"));

                foreach (DataRow dr in dt.Rows)
                {
                    // Example: CommodityName "Pen", Points 50 and Amount 0 give "Pen (50积分) 无货".
                    // Any Amount above 0 leaves the suffix empty. The cast needs Amount to be a
                    // non-null int.
                    ddlCommodity.Items.Add(new ListItem(string.Format("{0} ({1}积分) {2}", dr["CommodityName"], dr["Points"], (((int)dr["Amount"]) <= 0) ? "无货" : ""), dr["CommodityID"].ToString()));
                }

                // With UserInfo.SchoolID 5 the filter is "SchoolID=5". With 0 or less the filter
                // is empty.
                ddlStoreroom.DataSource = swq.Cache.Fill(swq.Cache.GetStoreroom(), UserInfo.SchoolID > 0 ? string.Format("SchoolID={0}", UserInfo.SchoolID) : "", Rs.Strings.请选择);
                ddlStoreroom.DataBind();
                // When a school is set and the list holds at least one storeroom after the
                // placeholder at index 0, the first real storeroom is preselected.
                if (UserInfo.SchoolID > 0)
                {
                    if (ddlStoreroom.Items.Count >= 2)
                    {
                        ddlStoreroom.SelectedIndex = 1;
                    }
                }

                // The school list gets " " as its placeholder. btnPost_Click rejects it through
                // the parse-and-positive test.
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), " ");
                ddlSchool.DataBind();

                Bind();
            }
        }

        /// <summary>
        /// 绑定数据
        /// </summary>
        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            record.AllShow = true;

            GridView1.DataSource = bind(record);
            GridView1.DataBind();

            litPagerButton.Text = Pager.PagerButton(record);

            DataTable dt = db.Student.GetStudent(int.Parse(Request.QueryString["StudentID"]));
            labStudentName.Text = (string)dt.Rows[0]["StudentName"];
            labPoints.Text = dt.Rows[0]["Points"].ToString();
        }

        /// <summary>
        /// 绑定数据
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        private DataTable bind(VirtualRecord record)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();

                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;
                // Because the join sits in the WHERE clause, only exchanges whose student and
                // stock item rows both exist are listed, newest first by DateAndTime.
                cmd.CommandText = @"Select PointExchange.*,Student.SchoolID,StoCommodity.CommodityID,StoCommodity.CommodityName,StoCommodity.StoreroomID,StoCommodity.StoreroomName 
                        from PointExchange,Student,StoCommodity 
                        where PointExchange.StudentID = Student.StudentID and PointExchange.StoCommodityID = StoCommodity.StoCommodityID and PointExchange.StudentID = " + int.Parse(Request.QueryString["StudentID"]) + @" order by PointExchange.DateAndTime desc";

                DataTable dt = Pager.accRecord(cmd, record);
                return dt;
            }
        }

        /// <summary>
        /// Selecting the placeholder, value 0, leaves the amount, unit label and storeroom list as
        /// they were.
        /// </summary>
        protected void ddlCommodity_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (int.Parse(ddlCommodity.SelectedValue) > 0)
            {
                DataTable dt = db.Commodity.GetCommodity(int.Parse(ddlCommodity.SelectedValue));

                // The amount is reset to 1 on each commodity change, so a previously typed
                // quantity is discarded.
                tbxAmount.Text = "1";
                labUnitName.Text = dt.Rows[0]["UnitName"].ToString();

                StoreroomShow(int.Parse(ddlCommodity.SelectedValue));
            }
        }

        /// <summary>
        /// 各仓库商品库存显示
        /// </summary>
        /// <param name="CommodityID"></param>
        private void StoreroomShow(int CommodityID)
        {
            // Remembers the current storeroom, rebuilds the list with stock counts for this
            // commodity, then tries to reselect the remembered value. Example: with storeroom 3
            // selected and 12 units there, the list gets an item showing the name followed by
            // "(12)" with value 3, and value 3 is selected again.
            if (CommodityID > 0)
            {
                int iVal = swq.Tools.GetInt(ddlStoreroom.SelectedValue);

                ddlStoreroom.Items.Clear();
                ddlStoreroom.Items.Add(new ListItem(Rs.Strings.请选择, "0"));
                // DataTable.Select with an empty filter returns all rows, so users without a
                // school see every storeroom holding the item.
                DataRow[] dr = db.StoCommodity.GetCommoditysInSto(CommodityID).Select(UserInfo.SchoolID > 0 ? string.Format("SchoolID={0}", UserInfo.SchoolID) : "");
                if (dr.Length > 0)
                {
                    for (int i = 0; i < dr.Length; i++)
                    {
                        ListItem lt = new ListItem(dr[i]["StoreroomName"].ToString() + "(" + dr[i]["Amount"].ToString() + ")", dr[i]["StoreroomID"].ToString());
                        ddlStoreroom.Items.Add(lt);
                    }
                }

                swq.Web.Selected(ddlStoreroom, iVal);
            }
        }

        /// <summary>
        /// 添加记录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnPost_Click(object sender, EventArgs e)
        {
            Message M = new Message();
            // SelectedItem is tested before int.Parse, so an empty list adds the message instead
            // of parsing.
            if (ddlSchool.SelectedItem == null || !(int.Parse(ddlSchool.SelectedValue) > 0))
            {
                M.Add("请选择办理校区。");
            }
            if (ddlCommodity.SelectedItem == null || ddlCommodity.SelectedItem.Value == "0")
            {
                M.Add("请选择商品！");
            }
            // The quantity must be a positive integer as read by GetInt.
            if (!(swq.Tools.GetInt(tbxAmount.Text) > 0))
            {
                M.Add("数量输入不正确！");
            }
            if (ddlStoreroom.SelectedItem == null || ddlStoreroom.SelectedItem.Value == "0")
            {
                M.Add("请选择仓库！");
            }

            if (M.CallValidate())
            {
                // The stock item id comes from the commodity and storeroom pair. Points per unit
                // are read fresh from the commodity row, not from the list text.
                int StoCommodityID = db.StoCommodity.GetStoCommodityID(int.Parse(ddlCommodity.SelectedValue), int.Parse(ddlStoreroom.SelectedValue));
                DataTable dt = db.Commodity.GetCommodity(int.Parse(ddlCommodity.SelectedValue));

                // The student name comes from the label set by the last Bind. The current user is
                // recorded as the one who entered the exchange.
                db.StuPoints.InsertPointExchangeTran(int.Parse(Request.QueryString["StudentID"]), labStudentName.Text, (int)dt.Rows[0]["Points"], swq.Tools.GetInt(tbxAmount.Text), StoCommodityID, int.Parse(ddlSchool.SelectedValue), ddlSchool.SelectedItem.Text, UserInfo.UserID, UserInfo.TrueName);

                Bind();
                // Only the commodity list returns to its placeholder. The storeroom list and
                // amount keep their values.
                ddlCommodity.SelectedIndex = 0;
            }
        }

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // Setting EditIndex and then rebinding makes the grid render that row with its edit
            // template.
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }

        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = GridView1.Rows[e.RowIndex];
            int ID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

            // The record's owner, school and insert time are looked up by its key, so the purview
            // check does not depend on what the grid shows.
            db.PurviewKeyClass p = db.PurviewKey.GetPurviewKeyData(ID, KeyName.PointExchangeID);

            switch (ModuleType)
            {
                case ModuleType.Register:
                default:
                    CallPurview(p.UserID, p.SchoolID, p.InsertTime);
                    break;
                case ModuleType.Affairs:
                    CallPurview(0, p.SchoolID, p.InsertTime, Purviews.教务_教务_学员积分兑换管理);
                    break;
                case ModuleType.Finance:
                    // Unlike the Affairs branch, Finance passes the record's owner as well as its
                    // school and time.
                    CallPurview(p.UserID, p.SchoolID, p.InsertTime, Purviews.财务_财务_学员积分兑换管理);
                    break;
            }

            // The control ids must match the edit template. A missing control leaves null and
            // throws when .Text is read.
            TextBox Amount = (TextBox)row.FindControl("tbxAmount");
            TextBox DateAndTime = (TextBox)row.FindControl("tbxDateAndTime");

            // The date goes through as trimmed text and the amount through GetInt. The current
            // user is passed as the editor.
            bool res = db.StuPoints.UpdatePointExchangeTran(DateAndTime.Text.Trim(), swq.Tools.GetInt(Amount.Text), UserInfo.UserID, UserInfo.TrueName, ID);

            // On failure the row stays in edit mode and is not rebound.
            if (res)
            {
                GridView1.EditIndex = -1;
                Bind();

                swq.Web.InsertSysLog(UserEvent.Update);
            }
        }

        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            // EditIndex -1 leaves edit mode, and the rebind shows the stored values again.
            GridView1.EditIndex = -1;
            Bind();
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int ID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

            // Delete uses the same per-record lookup and per-module purview check as update.
            db.PurviewKeyClass p = db.PurviewKey.GetPurviewKeyData(ID, KeyName.PointExchangeID);

            switch (ModuleType)
            {
                case ModuleType.Register:
                default:
                    CallPurview(p.UserID, p.SchoolID, p.InsertTime);
                    break;
                case ModuleType.Affairs:
                    CallPurview(0, p.SchoolID, p.InsertTime, Purviews.教务_教务_学员积分兑换管理);
                    break;
                case ModuleType.Finance:
                    CallPurview(p.UserID, p.SchoolID, p.InsertTime, Purviews.财务_财务_学员积分兑换管理);
                    break;
            }

            // The grid is rebound and the delete is logged only when DeletePointExchangeTran
            // reports success.
            if (db.StuPoints.DeletePointExchangeTran(ID))
            {
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;

                int UserID = (int)drv["UserID"];
                int SchoolID = (int)drv["PostSchoolID"];
                DateTime time = (DateTime)drv["InsertTime"];
                bool EditPrem = false;

                // Affairs and Finance both pass 0 and null here, so buttons depend on the school
                // only, while the Finance update and delete checks also pass the owner and time.
                switch (ModuleType)
                {
                    case ModuleType.Register:
                    default:
                        EditPrem = IsPurview(UserID, SchoolID, time);
                        break;
                    case ModuleType.Affairs:
                        EditPrem = IsPurview(0, SchoolID, null);
                        break;
                    case ModuleType.Finance:
                        EditPrem = IsPurview(0, SchoolID, null);
                        break;
                }

                // Both the edit and delete buttons are hidden together. The handlers still run
                // their own server-side checks.
                if (!EditPrem)
                {
                    swq.Web.VisualEditButtons(e.Row);
                    swq.Web.VisualDelButtons(e.Row);
                }

                // In the row being edited, the date box is disabled unless the user holds the
                // purview to change entry dates.
                if (swq.Web.IsEdit(e.Row))
                {
                    if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
                    {
                        TextBox dt = (TextBox)e.Row.FindControl("tbxDateAndTime");

                        dt.Enabled = false;
                    }
                }
            }
        }
    }
}
