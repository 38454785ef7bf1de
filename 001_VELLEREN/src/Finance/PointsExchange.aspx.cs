/*
 * Lets a finance user trade a student's points for stock items and manage that student's exchange
 * history. On the first load it fills the commodity list and the storeroom list, limited to the
 * user's school when SchoolID is positive. Bind then shows the paged history and the student's
 * name and point balance. Choosing a commodity rebuilds the storeroom list with stock per
 * storeroom. Posting checks the three inputs and records the exchange through
 * StuPoints.InsertPointsExchangeTran. Grid edits and deletes go through the StuPoints transactions
 * and rebind. Every path needs a numeric StudentID in the query string.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using VELLEREN;
using static VELLEREN.db;
using static VELLEREN.swq;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Finance
{
    public partial class PointsExchange : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The group check and the narrower 财务_财务_学员积分管理 check both run on every request,
            // before any control is filled.
            CallPurviewGroup(PurviewGroup.财务管理权限);

            CallPurview(Purviews.财务_财务_学员积分管理);

            if (!IsPostBack)
            {
                DataTable dt = db.Commodity.GetPointsCommoditys();
                // The placeholder's value is "0", which btnPost_Click treats as no choice.
                ddlCommodity.Items.Add(new ListItem(Rs.Strings.请选择, "0"));
                foreach (DataRow dr in dt.Rows)
                {
                    // Each entry shows the name and point cost. When Amount is zero or less it
                    // also shows the 无货 marker, but the item stays selectable. The item's value is
                    // the CommodityID.
                    ddlCommodity.Items.Add(new ListItem(string.Format("{0} ({1}积分) {2}", dr["CommodityName"], dr["Points"],((int)dr["Amount"] <= 0 ? "无货" : "")), dr["CommodityID"].ToString()));
                }
                // A positive SchoolID becomes a row filter, so SchoolID 3 gives "SchoolID=3".
                // Otherwise the filter is empty and all storerooms remain.
                ddlStoreroom.DataSource = swq.Cache.Fill(swq.Cache.GetStoreroom(), UserInfo.SchoolID > 0 ? string.Format("SchoolID={0}", UserInfo.SchoolID) : "", Rs.Strings.请选择); 
                ddlStoreroom.DataBind();
                if (UserInfo.SchoolID > 0)
                {
                    // Index 0 is the placeholder, so a school-bound user with at least one real
                    // storeroom gets the first one preselected.
                    if (ddlStoreroom.Items.Count >= 2)
                    {
                        ddlStoreroom.SelectedIndex = 1;
                    }
                }
                Bind();
            }

        }
        /// <summary>
        /// Rebinds the history grid for the page named in the query string and refreshes the
        /// student's name and balance. Every change calls it, so the balance shown follows the
        /// stored data.
        /// </summary>
        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            // The page query value counts from 1 while CurrentPageIndex counts from 0. page=3
            // gives index 2, and a missing value gives index 0.
            record.CurrentPageIndex = int.Parse(Request.QueryString["page"] ?? "1") - 1;
            record.AllShow = true;
            GridView1.DataSource = bind(record);
            GridView1.DataBind();
            litPagerButton.Text=Pager.PagerButton(record);

            // Rows[0] throws if no student has this StudentID. The name shown here stays in the
            // label across postbacks, and btnPost_Click passes it to the insert.
            DataTable dt = Student.GetStudent(int.Parse(Request.QueryString["StudentID"]));
            labStudentName.Text =(string) dt.Rows[0]["StudentName"];
            labPoints.Text = dt.Rows[0]["Points"].ToString();
        }

        /// <summary>
        /// Joins PointsExchange to StoCommodity for this student, newest first, and gives the
        /// command and the paging record to Pager.accRecord for the result. StudentID goes through
        /// int.Parse before it is appended, so only an integer reaches the SQL text. The connection
        /// closes when the using block ends, after accRecord has returned.
        /// </summary>
        private DataTable bind(VirtualRecord record)
        {
            using (OleDbConnection myConn = new OleDbConnection(db.ConnectionString))
            {
                myConn.Open();

                OleDbCommand objCommand = new OleDbCommand();
                objCommand.Connection = myConn;

                objCommand.CommandText = @"Select PointsExchange.*,StoCommodity.CommodityID,StoCommodity.CommodityName,StoCommodity.StoreroomID,StoCommodity.StoreroomName 
                        from PointsExchange,StoCommodity 
                        where PointsExchange.StoCommodityID = StoCommodity.StoCommodityID and PointsExchange.StudentID = "
                                        + int.Parse(Request.QueryString["StudentID"]) + @" order by PointsExchange.DateAndTime desc";

                DataTable dt = Pager.accRecord(objCommand, record);

                return dt;
            }
        }
        /// <summary>
        /// Only a real commodity (value above 0) resets the amount to 1, shows the unit name and
        /// rebuilds the storerooms. Choosing the placeholder leaves the form unchanged.
        /// </summary>
        protected void ddlCommodity_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (int.Parse(ddlCommodity.SelectedValue) > 0)
            {
                DataTable dt = db.Commodity.GetCommodity(int.Parse(ddlCommodity.SelectedValue));
                tbxAmount.Text = "1";
                labUnitName.Text = dt.Rows[0]["UnitName"].ToString();
                StoreroomShow(int.Parse(ddlCommodity.SelectedValue));
            }
        }

        /// <summary>
        /// Rebuilds the storeroom list from the storerooms that hold this commodity, each labelled
        /// with its stock, for example a name followed by (12). The current storeroom is read
        /// before the list is cleared and reselected afterwards, so changing the commodity keeps
        /// that storeroom if it still appears. A positive SchoolID limits the rows to that school.
        /// </summary>
        private void StoreroomShow(int CommodityID)
        {
            if (CommodityID > 0)
            {
                int storeroomID = swq.Tools.GetInt(ddlStoreroom.SelectedValue);
                ddlStoreroom.Items.Clear();
                ddlStoreroom.Items.Add(new ListItem(Rs.Strings.请选择,"0"));
                DataRow[] drs = db.StoCommodity.GetCommoditysInSto(CommodityID).Select(UserInfo.SchoolID > 0 ? string.Format("SchoolID={0}", UserInfo.SchoolID) : "");
                if (drs.Length != 0)
                {
                    for (int i = 0; i < drs.Length; i++)
                    {
                        ListItem li = new ListItem(drs[i]["StoreroomName"].ToString() + "(" + drs[i]["Amount"].ToString() + ")", drs[i]["StoreroomID"].ToString());
                        ddlStoreroom.Items.Add(li);
                    }
                }
                swq.Web.Selected(ddlStoreroom, storeroomID);
            }
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
            Message message = new Message();
            if (ddlCommodity.SelectedItem==null || ddlCommodity.SelectedItem.Value == "0")
            {
                message.Add("请选择商品！");
            }
            // The amount must convert to a positive integer. Text that gives zero or less adds a
            // message.
            if (!(swq.Tools.GetInt(tbxAmount.Text) > 0))
            {
                message.Add("数量输入不正确！");
            }
            if (ddlStoreroom.SelectedItem == null || ddlStoreroom.SelectedItem.Value == "0")
            {
                message.Add("请选择仓库！");
            }
            // Every check adds to the same Message before CallValidate decides, so one post can
            // report several problems. The insert runs only when CallValidate returns true.
            if (message.CallValidate())
            {
                // The commodity and storeroom pair is turned into the StoCommodityID that the
                // history join uses. The point cost is read again from the commodity row, not
                // taken from the list text.
                int stoCommodityID = db.StoCommodity.GetStoCommodityID(int.Parse(ddlCommodity.SelectedValue), int.Parse(ddlStoreroom.SelectedValue));
                DataTable dt = db.Commodity.GetCommodity(int.Parse(ddlCommodity.SelectedValue));
                StuPoints.InsertPointsExchangeTran(int.Parse(Request.QueryString["StudentID"]),
                    labStudentName.Text,(int)dt.Rows[0]["Points"],
                    swq.Tools.GetInt(tbxAmount.Text),
                    stoCommodityID,
                    UserInfo.UserID,UserInfo.TrueName);
                // Bind refreshes the history and balance after the insert. The commodity list then
                // returns to the placeholder, while the amount and storeroom keep their values.
                Bind();
                ddlCommodity.SelectedIndex=0;

            }
        }

        #region 常规应用

        protected void GridView1_RowEditing(Object sender, GridViewEditEventArgs e)
        {
            GridView1.EditIndex = e.NewEditIndex;
            Bind();

        }

        /// <summary>
        /// Only the amount can be edited. The exchange id comes from DataKeys, and the amount from
        /// the row's own tbxAmount, which hides the page field of the same name. On success the row
        /// leaves edit mode, the grid rebinds and an Update event is logged. Otherwise the row
        /// stays in edit mode.
        /// </summary>
        protected void GridView1_RowUpdating(Object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow gr = GridView1.Rows[e.RowIndex];
            int id = System.Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

            TextBox tbxAmount = (TextBox)gr.FindControl("tbxAmount");

            bool theFlag = db.StuPoints.UpdatePointsExchangeTran(swq.Tools.GetInt(tbxAmount.Text),UserInfo.UserID,UserInfo.TrueName, id);
                
                if (theFlag == true)
                {
                        GridView1.EditIndex = -1;
                        Bind();
                        swq.Web.InsertSysLog(UserEvent.Update);
                    
                }
         }

        protected void GridView1_RowCancelingEdit(Object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            Bind();
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int id = System.Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            // The grid rebinds and the Delete event is logged only when the delete transaction
            // reports success.
            if(db.StuPoints.DeletePointsExchangeTran(id))
            {
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }  


        protected void GridView1_RowDataBound(Object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // On hover the row's class is saved in the page-wide currentClass and replaced by
                // mousebg. The mouseout handler puts it back.
                e.Row.Attributes.Add("onmouseover", "currentClass = this.className; this.className='mousebg';");
                e.Row.Attributes.Add("onmouseout", "this.className = currentClass;");
            }
        }
        #endregion
    }
}
