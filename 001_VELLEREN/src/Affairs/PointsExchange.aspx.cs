/*
 * Lets staff record a student's redemption of points for a commodity taken from a chosen
 * storeroom, and list, edit or delete that student's past redemptions. Page_Load checks
 * permissions, then on the first request fills the commodity and storeroom lists and calls Bind.
 * Bind loads the paged redemption history and the student's name and points balance. Choosing a
 * commodity rebuilds the storeroom list from that commodity's stock. Posting and grid edits go
 * through the db.StuPoints transaction methods, then call Bind again, and every step reads
 * StudentID from the query string.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web;
using static VELLEREN.swq;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Affairs
{
    public class PointsExchange : autoUserInfo
    {
        protected HtmlHead Head1;
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected Label labStudentName;
        protected Label labPoints;
        protected DropDownList ddlCommodity;
        protected TextBox tbxAmount;
        protected Label labUnitName;
        protected DropDownList ddlStoreroom;
        protected Button btnPost;
        protected GridView GridView1;
        protected Literal litPagerButton;
        protected HtmlGenericControl __mt_labBack;
        protected HtmlInputButton Button1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Both checks run on every request, postbacks included, before any data is read.
            CallPurviewGroup(PurviewGroup.教务管理权限);
            CallPurview(Purviews.教务_教务_学员积分管理);
            if (!IsPostBack)
            {
                DataTable dt = db.Commodity.GetPointsCommoditys();
                // The "0" value is the placeholder that btnPost_Click rejects and
                // ddlCommodity_SelectedIndexChanged ignores.
                ddlCommodity.Items.Add(new ListItem(Rs.Strings.请选择, "0"));
                foreach (DataRow dr in dt.Rows)
                {
                    // For example, a row with Points 50 and Amount 0 reads "name (50积分) 无货"; it is
                    // only labelled out of stock and can still be selected.
                    ddlCommodity.Items.Add(new ListItem(string.Format("{0} ({1}积分) {2}", dr["CommodityName"],
                        dr["Points"], (int)dr["Amount"] <= 0 ? "无货" : ""), dr["CommodityID"].ToString()));
                }
                // For a user with SchoolID 3 the filter is "SchoolID=3"; for SchoolID 0 or below
                // an empty filter is passed.
                ddlStoreroom.DataSource = swq.Cache.Fill(swq.Cache.GetStoreroom(), UserInfo.SchoolID > 0 ? string.Format("SchoolID={0}", UserInfo.SchoolID) : "", Rs.Strings.请选择);
                ddlStoreroom.DataBind();

                if (UserInfo.SchoolID > 0) //校区工作人员，则默认选中本校区仓库
                {
                    // Index 0 is the placeholder, so index 1 is the first real storeroom; it is
                    // selected only when at least one storeroom follows the placeholder.
                    if (ddlStoreroom.Items.Count >= 2)
                    {
                        ddlStoreroom.SelectedIndex = 1;
                    }
                }

                // Bind runs only on the first request; postback handlers call it themselves after
                // they change data.
                Bind();
            }
        }

        /// <summary>
        /// Reloads the grid and rereads the student row, so the points label shows the balance
        /// after any insert, update or delete.
        /// </summary>
        void Bind()
        {
            VirtualRecord vr = new VirtualRecord();
            vr.PageSize = 20;
            // The query string page is 1-based: "?page=3" gives index 2, and a missing value gives
            // index 0.
            vr.CurrentPageIndex = int.Parse(Request.QueryString["page"] ?? "1") - 1;
            vr.AllShow = true;
            GridView1.DataSource = bind(vr);
            GridView1.DataBind();
            this.litPagerButton.Text = Pager.PagerButton(vr);

            // int.Parse throws if StudentID is missing or not a whole number.
            DataTable dt = db.Student.GetStudent(int.Parse(Request.QueryString["StudentID"]));
            labStudentName.Text = (string)dt.Rows[0]["StudentName"];
            labPoints.Text = dt.Rows[0]["Points"].ToString();
        }
        /// <summary>
        /// Joins each redemption to its StoCommodity row to get the commodity and storeroom names,
        /// newest first, and leaves paging to Pager.accRecord; the using block closes the
        /// connection after the table is returned.
        /// </summary>
        private DataTable bind(VirtualRecord record)
        {
            using (OleDbConnection conobj = new OleDbConnection(db.ConnectionString))
            {
                conobj.Open();
                OleDbCommand cmdobj = new OleDbCommand();
                cmdobj.Connection = conobj;
                string strQuery = @"Select PointsExchange.*,StoCommodity.CommodityID,StoCommodity.CommodityName,StoCommodity.StoreroomID,StoCommodity.StoreroomName 
                        from PointsExchange,StoCommodity 
                        where PointsExchange.StoCommodityID = StoCommodity.StoCommodityID and PointsExchange.StudentID = " + int.Parse(Request.QueryString["StudentID"]) + " order by PointsExchange.DateAndTime desc";
                cmdobj.CommandText = strQuery;
                DataTable dt = Pager.accRecord(cmdobj, record);
                return dt;
            }
        }
        protected void ddlCommodity_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The placeholder value 0 leaves the amount, unit and storeroom list as they are.
            if (int.Parse(ddlCommodity.SelectedValue) > 0)
            {
                DataTable dtCommodity = db.Commodity.GetCommodity(int.Parse(ddlCommodity.SelectedValue));
                tbxAmount.Text = "1";
                labUnitName.Text = dtCommodity.Rows[0]["UnitName"].ToString();
                StoreroomShow(int.Parse(ddlCommodity.SelectedValue));
            }
        }
        /// <summary>
        /// Remembers the current storeroom, rebuilds the list from only the storerooms that stock
        /// the commodity, then passes the remembered ID to swq.Web.Selected.
        /// </summary>
        private void StoreroomShow(int CommodityID)
        {
            if (CommodityID > 0)
            {
                int iStoreroomID = swq.Tools.GetInt(ddlStoreroom.SelectedValue);
                ddlStoreroom.Items.Clear();
                ddlStoreroom.Items.Add(new System.Web.UI.WebControls.ListItem(Rs.Strings.请选择, "0"));
                // DataTable.Select with an empty filter returns every row, so users with no school
                // see all storerooms.
                DataRow[] rows = db.StoCommodity.GetCommoditysInSto(CommodityID).Select(UserInfo.SchoolID > 0 ? string.Format("SchoolID={0}", UserInfo.SchoolID) : "");
                if (rows.Length != 0)
                {
                    for (int i = 0; i < rows.Length; i++)
                    {
                        // Each entry shows its stock in brackets, for example "Main(12)", with
                        // StoreroomID as the value.
                        System.Web.UI.WebControls.ListItem li = new System.Web.UI.WebControls.ListItem(rows[i]["StoreroomName"].ToString() + "(" + rows[i]["Amount"].ToString() + ")", rows[i]["StoreroomID"].ToString());
                        ddlStoreroom.Items.Add(li);
                    }
                }
                swq.Web.Selected(ddlStoreroom, iStoreroomID);
            }
        }
        /// <summary>
        /// All three checks add their messages before CallValidate decides, so one post can report
        /// several problems at once.
        /// </summary>
        protected void btnPost_Click(object sender, EventArgs e)
        {
            Message message = new Message();
            if (ddlCommodity.SelectedItem == null || ddlCommodity.SelectedItem.Value == "0")
            {
                message.Add("请选择商品！");
            }
            if (swq.Tools.GetInt(tbxAmount.Text) <= 0)
            {
                message.Add("数量输入不正确！");
            }
            if (ddlStoreroom.SelectedItem == null || ddlStoreroom.SelectedItem.Value == "0")
            {
                message.Add("请选择仓库！");
            }
            if (message.CallValidate())
            {
                // The stock row is looked up from the commodity and storeroom pair the user chose.
                int iStoCommodityID = db.StoCommodity.GetStoCommodityID(int.Parse(ddlCommodity.SelectedValue), int.Parse(ddlStoreroom.SelectedValue));
                DataTable dtCommodity = db.Commodity.GetCommodity(int.Parse(ddlCommodity.SelectedValue));
                // Points per unit come from the commodity row. The student name is taken from the
                // label that Bind filled.
                db.StuPoints.InsertPointsExchangeTran(int.Parse(Request.QueryString["StudentID"]), labStudentName.Text, (int)dtCommodity.Rows[0]["Points"], swq.Tools.GetInt(tbxAmount.Text), iStoCommodityID, UserInfo.UserID, UserInfo.TrueName);
                Bind();
                // Only the commodity list goes back to the placeholder; the storeroom list keeps
                // its rebuilt entries.
                ddlCommodity.SelectedIndex = 0;
            }
        }
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // Setting EditIndex and rebinding switches that row to its edit template.
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = GridView1.Rows[e.RowIndex];
            int ExchangeID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            // This local tbxAmount is the row's own box and hides the page field of the same name.
            TextBox tbxAmount = (TextBox)row.FindControl("tbxAmount");
            bool b = db.StuPoints.UpdatePointsExchangeTran(swq.Tools.GetInt(tbxAmount.Text), UserInfo.UserID, UserInfo.TrueName, ExchangeID);
            // The row leaves edit mode, and the update is logged, only when the transaction
            // reports success.
            if (b)
            {
                GridView1.EditIndex = -1;
                Bind();
                swq.Web.InsertSysLog(UserEvent.Update);
            }
        }
        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            // Clearing EditIndex with -1 returns all rows to display mode.
            GridView1.EditIndex = -1;
            Bind();
        }
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int ExchangeID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            // The grid is rebound and the delete logged only when the transaction reports success.
            if (db.StuPoints.DeletePointsExchangeTran(ExchangeID))
            {
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // The row's class is stored in the page-wide script variable currentClass so that
                // onmouseout can restore it.
                e.Row.Attributes.Add("onmouseover", "currentClass = this.className; this.className='mousebg';");
                e.Row.Attributes.Add("onmouseout", "this.className = currentClass;");
            }
        }
    }
}
