/*
 * Lists, adds, edits, deletes and reorders time periods, each with a start time, an end time and a
 * group, after the academic-affairs permission checks. The grid filter comes from the GroupType
 * query value: btnGo_Click redirects with the chosen group, and Bind passes that value to bind,
 * which adds a parameterised GroupType condition when the value is not empty. A new period is
 * typed as "start~end" and split on the tilde, while edit rows use separate start and end boxes
 * and a group dropdown filled in GridView1_RowDataBound. Successful writes remove the
 * "caPeriodTime" cache entry and rebind, and updates and deletes also log.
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

namespace VELLEREN.Class
{
	///<summary>教务_教务_时间段设置</summary>
	public class PeriodTime : autoUserInfo
	{
		protected HtmlLink linkStyle;
		protected HtmlForm Form1;
		protected TextBox tbxPeriodTimeName;
		protected DropDownList ddlGroupType;
		protected Button btnGo;
		protected Button btnAdd;
		protected RegularExpressionValidator _tbxPeriodTimeName;
		protected GridView GridView1;
		protected Literal litPagerButton;

		protected void Page_Load(object sender, System.EventArgs e)
		{
            //校验用户权限
            CallPurviewGroup(PurviewGroup.教务管理权限);
            CallPurview(Purviews.教务_教务_时间段设置);

            // A posted argument of "ref" reloads ddlGroupType from swq.Cache.GetPeriodTimeGroup
            // and reselects the group from the URL, without rebinding the grid. Other values are
            // ignored.
            string postEvent = Request.Params.Get(postEventArgumentID);
            if (!string.IsNullOrEmpty(postEvent))
            {
                switch (postEvent)
                {
                    case "ref":
                        ddlGroupType.DataSource = swq.Cache.GetPeriodTimeGroup();
                        ddlGroupType.DataBind();
                        swq.Web.Selected(ddlGroupType, Request.QueryString["GroupType"]);
                        break;
                }
            }
            if (!base.IsPostBack)
            {
                ddlGroupType.DataSource = swq.Cache.GetPeriodTimeGroup();
                ddlGroupType.DataBind();
                swq.Web.Selected(ddlGroupType, Request.QueryString["GroupType"]);

                // The dropdown is filled and selected before Bind, but Bind itself filters by the
                // query string, not by the dropdown.
                Bind();
            }
		}

		/// <summary>
		/// 命令 编辑事件
		/// </summary>
		protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
		{
			this.GridView1.EditIndex = e.NewEditIndex;
            Bind();
		}

		/// <summary>
		/// 命令 更新事件
		/// </summary>
		protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
		{
            GridViewRow Row = GridView1.Rows[e.RowIndex];
            DropDownList ddlGroupType = (DropDownList)Row.FindControl("ddlGroupType");
            // Edit controls are found by ID here rather than by cell position. Each time is
            // trimmed, passed through ToDBC and then through PadTime.
            string StartTime = swq.Tools.PadTime(swq.Tools.ToDBC(((TextBox)Row.FindControl("tbxStartTime")).Text.Trim()));
            string EndTime = swq.Tools.PadTime(swq.Tools.ToDBC(((TextBox)Row.FindControl("tbxEndTime")).Text.Trim()));
			int PeriodTimeId = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

            // The group comes from the row's own ddlGroupType, which is filled and selected in
            // GridView1_RowDataBound.
            bool ok = db.PeriodTime.UpdatePeriodTime(StartTime, EndTime, int.Parse(ddlGroupType.SelectedValue), PeriodTimeId);
			if (ok)
			{
				GridView1.EditIndex = -1;
				swq.Cache.RemoveCache("caPeriodTime");
				Bind();
                swq.Web.InsertSysLog(UserEvent.Update);
            }
		}

		/// <summary>
		/// 命令 取消更新事件
		/// </summary>
		protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
		{
			this.GridView1.EditIndex = -1;
			Bind();
		}

		/// <summary>
		/// 命令 行事件
		/// </summary>
		protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
		{
			if (e.CommandName == "Up" || e.CommandName == "Do")
			{
				if (swq.Web.SetOrders("PeriodTime", "PeriodTimeID", GridView1, e))
				{
					Bind();
				}
			}
		}

		/// <summary>
		/// 行创建
		/// </summary>
		protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
		{
			if (e.Row.RowType == DataControlRowType.DataRow)
			{
				LinkButton btnUp = (LinkButton)e.Row.FindControl("btnUp");
				LinkButton btnDo = (LinkButton)e.Row.FindControl("btnDo");
				btnUp.CommandArgument = e.Row.RowIndex.ToString();
				btnDo.CommandArgument = e.Row.RowIndex.ToString();
			}
		}

		/// <summary>
		/// 命令  删除
		/// </summary>
		protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
		{
			int PeriodTimeId = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
			if (db.PeriodTime.DelPeriodTime(PeriodTimeId))
			{
				swq.Cache.RemoveCache("caPeriodTime");
				Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
		}

		/// <summary>
		/// 数据绑定
		/// </summary>
		private void Bind()
		{
			VirtualRecord record = new VirtualRecord();
			record.PageSize = 20;
            record.AllShow = true;
			// Picking a group in ddlGroupType does not filter anything until btnGo_Click's
			// redirect puts it in the query string.
			GridView1.DataSource = this.bind(record, Request.QueryString["GroupType"]);
			GridView1.DataBind();
			this.litPagerButton.Text = Pager.PagerButton(record);
		}

		/// <summary>
		/// 查询获得数据
		/// </summary>
		private DataTable bind(VirtualRecord record, string GroupType)
		{
			using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
			{
				conn.Open();
				OleDbCommand cmd = new OleDbCommand();
				cmd.Connection = conn;
				string where = null;
				// A missing or empty GroupType leaves where null, so no where clause is added and
				// all periods are listed.
				if (!string.IsNullOrEmpty(GroupType))
				{
					where += swq.Data.And(where) +" GroupType = @GroupType";
					// The value is bound as a VarChar of size 10, taken straight from the query
					// string.
					cmd.Parameters.Add("@GroupType", OleDbType.VarChar,10).Value = GroupType;
				}
                cmd.CommandText = "Select * from PeriodTime " + (string.IsNullOrEmpty(where) ? "" : " where " + where) + " order by Orders asc";
				DataTable dt = Pager.accRecord(cmd, record);
				return dt;
			}
		}

		/// <summary>
		/// 按钮添加事件
		/// </summary>
		protected void btnAdd_Click(object sender, System.EventArgs e)
		{
			if (tbxPeriodTimeName.Text != "")
			{
				// For "8:00~8:45" the split gives two parts. Text without a tilde gives one part
				// and is rejected, and any parts after the second are ignored.
				string[] time = tbxPeriodTimeName.Text.Trim().Split(new char[]{'~'});
				if (time.Length < 2)
				{
					Message.Show(Rs.Messages.非法的日期或时间格式);
					return;
				}
				// Each part is padded by PadTime first and then converted by ToDBC.
				bool ok = db.PeriodTime.InsertPeriodTime(swq.Tools.ToDBC(swq.Tools.PadTime(time[0])), swq.Tools.ToDBC(swq.Tools.PadTime(time[1])), swq.Tools.GetInt(ddlGroupType.SelectedValue));
				if (ok)
				{
					swq.Cache.RemoveCache("caPeriodTime");
					Bind();
					this.tbxPeriodTimeName.Text = "";
				}
			}
			else
			{
				Message.Show(Rs.Messages.名称不能空);
			}
		}

		/// <summary>
		/// 查询
		/// </summary>
		protected void btnGo_Click(object sender, System.EventArgs e)
		{
            if (this.ddlGroupType.SelectedItem != null)
            {
                Response.Redirect(string.Format("PeriodTime.aspx?GroupType={0}", this.ddlGroupType.SelectedItem.Value));
            }
		}

		/// <summary>
		/// 行绑定
		/// </summary>
		protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
		{
			if (e.Row.RowType == DataControlRowType.DataRow)
			{
				// This matches edit rows on both plain and alternating rows. Because these are
				// equality tests, a row that also carries any other state flag is skipped.
				if (e.Row.RowState == DataControlRowState.Edit || e.Row.RowState == (DataControlRowState.Alternate | DataControlRowState.Edit))
				{
					DataRowView dr = (DataRowView)e.Row.DataItem;
					// The unboxing cast needs the GroupType column to hold Int32 values.
					int GroupType = (int)dr["GroupType"];
					DropDownList ddlGroupType = (DropDownList)e.Row.FindControl("ddlGroupType");
                    // The dropdown is filled for each bound row, so it has items before the stored
                    // group is selected.
                    ddlGroupType.DataSource = swq.Cache.GetPeriodTimeGroup();
                    ddlGroupType.DataBind();
					swq.Web.Selected(ddlGroupType, GroupType, HistoryKeys.PeriodTimeGroupID);
				}
			}
		}

		/// <summary>
		/// 时间段组
		/// </summary>
		protected void btnGroup_Click(object sender, System.EventArgs e)
		{
			// Passes the current path and query to the group page as geturl.
			Response.Redirect(string.Format("PeriodTimeGroup.aspx?geturl={0}", swq.Web.PathAndQuery()));
		}
	}
}
