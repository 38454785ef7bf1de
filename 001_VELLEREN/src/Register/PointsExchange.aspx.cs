/*
 * Lets staff exchange a student's points for stocked commodities and edit or delete earlier
 * exchanges. Page_Load applies module-specific permissions. On the first GET it fills the
 * commodity and storeroom lists and calls Bind, which pages the student's exchange history into
 * GridView1 and shows the student's name and points. Picking a commodity rebuilds the storeroom
 * list with stock counts, and btnPost_Click records the exchange and rebinds. CanEditExchange
 * decides edit and delete rights on the server, and GridView1_RowDataBound applies the same rule
 * to hide the buttons.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using seltevio = VELLEREN.swq; using static VELLEREN.swq;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Register
{
	public class PointsExchange : autoUserInfo
	{
	
		protected System.Web.UI.HtmlControls.HtmlHead Head1;
		protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.WebControls.Label labStudentName;
		protected System.Web.UI.WebControls.Label labPoints;
		protected System.Web.UI.WebControls.DropDownList ddlCommodity;
		protected System.Web.UI.WebControls.TextBox tbxAmount;
		protected System.Web.UI.WebControls.Label labUnitName;
		protected System.Web.UI.WebControls.DropDownList ddlStoreroom;
		protected System.Web.UI.WebControls.Button btnPost;
		protected System.Web.UI.WebControls.GridView GridView1;
		protected System.Web.UI.WebControls.Literal litPagerButton;
		protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
	

		protected void Page_Load(object sender, EventArgs e)
		{
			// Each module has its own permission pair and title; unknown modules get the Register
			// checks.
			switch (this.ModuleType)
			{
				case ModuleType.Affairs:
					CallPurviewGroup(PurviewGroup.教务管理权限);
                    CallPurview(Purviews.教务_教务_学员积分管理);
                    Title = "积分兑换-教务";
					break;
				case ModuleType.Finance:
                    CallPurviewGroup(PurviewGroup.财务管理权限);
                    CallPurview(Purviews.财务_财务_学员积分管理);
                    Title = "积分兑换-财务";
					break;
				case ModuleType.Register:
				default:
					CallPurviewGroup(PurviewGroup.咨询报名权限);
                    CallPurview(Purviews.客服_前台文员_学员积分管理);
                    Title = "积分兑换-客服";
                    break;
			}
			if(!IsPostBack)
			{
				DataTable dt = db.Commodity.GetPointsCommoditys();
				ddlCommodity.Items.Add(new ListItem(Rs.Strings.请选择,"0"));
				foreach (DataRow dr in dt.Rows)
				{
					// The text shows the name and the points per unit, plus an out-of-stock marker
					// when Amount is zero or less; the value is the CommodityID.
					ddlCommodity.Items.Add(new ListItem(string.Format("{0} ({1}积分) {2}",dr["CommodityName"],dr["Points"],((int)dr["Amount"]<=0?"无货":"")),dr["CommodityID"].ToString()));
				}

                // Users whose SchoolID is above zero see only their school's storerooms, and when
                // the list has at least two items the one at index 1 is preselected.
                ddlStoreroom.DataSource = seltevio.Cache.Fill(seltevio.Cache.GetStoreroom(), UserInfo.SchoolID > 0 ? string.Format("SchoolID={0}", UserInfo.SchoolID) : "", Rs.Strings.请选择);
				ddlStoreroom.DataBind();
                if (UserInfo.SchoolID > 0 && ddlStoreroom.Items.Count >= 2)
                {
                    ddlStoreroom.SelectedIndex = 1;
                }

				Bind();
			}
		}

		/// <summary>
		/// Called after every change so the grid, the pager and the points label reflect the
		/// database. StudentID must be in the query string and must match a student, or int.Parse
		/// or Rows[0] throws.
		/// </summary>
		private void Bind()
		{
			VirtualRecord record=new VirtualRecord();
			record.PageSize=20;
            // The page query value is one-based: page=3 gives CurrentPageIndex 2, and a missing
            // value gives 0.
            record.CurrentPageIndex = Int32.Parse(Request.QueryString["page"] ?? "1") - 1;
			record.AllShow=true;
			GridView1.DataSource=bind(record);
			GridView1.DataBind();
			litPagerButton.Text=Pager.PagerButton(record);

            DataTable dt = db.Student.GetStudent(int.Parse(Request.QueryString["StudentID"]));
            labStudentName.Text = (string)dt.Rows[0]["StudentName"];
            labPoints.Text = dt.Rows[0]["Points"].ToString();
		}

		/// <summary>
		/// Builds the history query, newest exchange first, and lets Pager.accRecord run it for the
		/// requested page. StudentID goes through int.Parse, so a non-numeric value throws before
		/// any query runs.
		/// </summary>
		private DataTable bind(VirtualRecord record)
		{
			using(OleDbConnection con = new OleDbConnection(db.ConnectionString))
			{
				con.Open();
				OleDbCommand cmd = new OleDbCommand();
				cmd.Connection = con;
                string qText = @"Select PointsExchange.*,StoCommodity.CommodityID,StoCommodity.CommodityName,StoCommodity.StoreroomID,StoCommodity.StoreroomName 
                        from PointsExchange,StoCommodity 
                        where PointsExchange.StoCommodityID = StoCommodity.StoCommodityID and PointsExchange.StudentID = " + int.Parse(Request.QueryString["StudentID"]) + " order by PointsExchange.DateAndTime desc";
                cmd.CommandText = qText;
				DataTable dt = Pager.accRecord(cmd,record);
				return dt;
			}
		}

		/// <summary>
		/// Choosing the placeholder (value 0) changes nothing. A real commodity resets the amount
		/// to 1, shows its unit and lists only the storerooms that hold it.
		/// </summary>
		protected void ddlCommodity_SelectedIndexChanged(object sender, EventArgs e)
		{
			if(int.Parse(ddlCommodity.SelectedValue)>0)
			{
				DataTable dt = db.Commodity.GetCommodity(int.Parse(ddlCommodity.SelectedValue));
				tbxAmount.Text="1";
				labUnitName.Text = dt.Rows[0]["UnitName"].ToString();
				StoreroomShow(int.Parse(ddlCommodity.SelectedValue));
			}
		}

		private void StoreroomShow(int CommodityID)
		{
			if (CommodityID>0)
			{
				// The old selection is read before Items.Clear and passed to swq.Web.Selected
				// after the rebuild, so it can be selected again if that storeroom is still
				// listed.
				int StoreroomID=swq.Tools.GetInt(ddlStoreroom.SelectedValue);//记住原来选中的项。
				ddlStoreroom.Items.Clear();
				ddlStoreroom.Items.Add(new ListItem(Rs.Strings.请选择,"0"));
				DataRow[] drStoCommodity=db.StoCommodity.GetCommoditysInSto(CommodityID).Select(UserInfo.SchoolID>0?string.Format("SchoolID={0}",UserInfo.SchoolID):"");
				if(drStoCommodity.Length >0)
				{
					for(int i=0;i<drStoCommodity.Length;i++)
					{
						// Each item shows the storeroom name with its stock in parentheses and
						// uses StoreroomID as its value.
						ListItem li=new ListItem(drStoCommodity[i]["StoreroomName"].ToString()+"("+drStoCommodity[i]["Amount"].ToString()+")",drStoCommodity[i]["StoreroomID"].ToString());
						ddlStoreroom.Items.Add(li);
					}
				}
				swq.Web.Selected(ddlStoreroom, StoreroomID);
			}
		}

		/// <summary>
		/// All three checks add to one Message, so several errors can show at once; the amount must
		/// convert through GetInt to a value above zero.
		/// </summary>
		protected void btnPost_Click(object sender, EventArgs e)
		{
			Message msg=new Message();
			if (ddlCommodity.SelectedItem == null || ddlCommodity.SelectedItem.Value == "0")
			{
				msg.Add("请选择商品！");
			}
			if (swq.Tools.GetInt(tbxAmount.Text) <= 0)
			{
				msg.Add("数量输入不正确！");
			}
			if (ddlStoreroom.SelectedItem == null || ddlStoreroom.SelectedItem.Value == "0")
			{
				msg.Add("请选择仓库！");
			}
			if(msg.CallValidate())
			{
				// The commodity and storeroom pair maps to one StoCommodityID. Points per unit
				// come from the commodity record, and the student name comes from the label that
				// Bind filled.
				int StoCommodityID = db.StoCommodity.GetStoCommodityID(int.Parse(ddlCommodity.SelectedValue), int.Parse(ddlStoreroom.SelectedValue));
				DataTable dt = db.Commodity.GetCommodity(int.Parse(ddlCommodity.SelectedValue));
				db.StuPoints.InsertPointsExchangeTran(int.Parse(Request.QueryString["StudentID"]), labStudentName.Text, (int)dt.Rows[0]["Points"], swq.Tools.GetInt(tbxAmount.Text), StoCommodityID, UserInfo.UserID, UserInfo.TrueName);
				Bind();
				// Bind runs first so the new points total shows, then the commodity list returns
				// to its placeholder.
				ddlCommodity.SelectedIndex = 0;
			}
		}

		protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
		{
			// The grid needs its data again to render the row in edit mode.
			GridView1.EditIndex = e.NewEditIndex;
        	Bind();
		}

		protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
		{
			// Permission is checked against the stored record, looked up by the row's data key,
			// before any update.
			GridViewRow row = GridView1.Rows[e.RowIndex];
			int PointsExchangeID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
			if (!CanEditExchange(PointsExchangeID))
			{
				return;
			}
			// This local TextBox is the one inside the edited row, not the page-level tbxAmount
			// field.
			TextBox tbxAmount = (TextBox) row.FindControl("tbxAmount");
			bool bRow = db.StuPoints.UpdatePointsExchangeTran(swq.Tools.GetInt(tbxAmount.Text), UserInfo.UserID, UserInfo.TrueName, PointsExchangeID);
			// When the update reports failure, the row stays in edit mode and nothing is logged.
			if (bRow)
			{
				// Complete edit mode.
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

		/// <summary>
		/// Reads the exchange's owner and insert time; a missing row or the Affairs module denies.
		/// Finance asks IsPurview with no owner or time, while Register and other modules pass the
		/// row's owner and insert time.
		/// </summary>
		private bool CanEditExchange(int PointsExchangeID)
		{
			using (OleDbConnection con = new OleDbConnection(db.ConnectionString))
			{
				con.Open();
				OleDbCommand cmd = new OleDbCommand("Select UserID,InsertTime from PointsExchange where PointsExchangeID = @PointsExchangeID", con);
				cmd.Parameters.Add("@PointsExchangeID", OleDbType.Integer).Value = PointsExchangeID;
				using (OleDbDataReader dr = cmd.ExecuteReader())
				{
					if (!dr.Read())
					{
						return false;
					}
					int UserID = (int)dr["UserID"];
					DateTime insertTime = (DateTime)dr["InsertTime"];
					switch (this.ModuleType)
					{
						case ModuleType.Affairs:
							return false;
						case ModuleType.Finance:
							return IsPurview(0, 0, null);
						case ModuleType.Register:
						default:
							return IsPurview(UserID, 0, insertTime);
					}
				}
			}
		}

		/// <summary>
		/// The same permission check as RowUpdating runs first; the grid is rebound and the event
		/// logged only when the delete succeeds.
		/// </summary>
		protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
		{
			if (!CanEditExchange(Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value)))
			{
				return;
			}
			if(db.StuPoints.DeletePointsExchangeTran(Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value)))
			{
				Bind();
				swq.Web.InsertSysLog(UserEvent.Delete);
			}
		}

		protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
		{
			// Repeats the CanEditExchange rule using the bound row's own UserID and InsertTime, so
			// rows the user may not change lose their edit and delete buttons.
			if (e.Row.RowType == DataControlRowType.DataRow)
			{
				DataRowView drv = (DataRowView)e.Row.DataItem;
				int UserID = (int)drv["UserID"];
				int schoolId = 0;
				DateTime insertTime = (DateTime)drv["InsertTime"];
				bool VeditAll = false;
				switch (this.ModuleType)
				{
					case ModuleType.Affairs:
						VeditAll = false;
						break;
					case ModuleType.Finance:
						VeditAll = IsPurview(0, schoolId, null);
						break;
					case ModuleType.Register:
					default:
						VeditAll = IsPurview(UserID, schoolId, insertTime);
						break;
				}
				if(!VeditAll)
				{
					swq.Web.VisualEditButtons(e.Row);
					swq.Web.VisualDelButtons(e.Row);
				}
			}
		}
	}
}
