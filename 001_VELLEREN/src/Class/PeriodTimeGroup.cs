/*
 * Lists, adds, edits, deletes and reorders time-period groups, each with a name and a lock state,
 * behind the same permission checks as the time-period page. Bind builds a 20-row VirtualRecord,
 * and bind reads PeriodTimeGroup ordered by Orders, hiding rows whose LockState is not 1 unless
 * swq.LockedVisible is set. Successful writes remove the "caPeriodTimeGroup" cache entry and
 * rebind, and updates and deletes also write a system log entry.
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
	/// <summary>教务_教务_时间段设置</summary>
	public class PeriodTimeGroup : autoUserInfo
	{
		protected HtmlLink linkStyle;
		protected HtmlForm Form1;
		protected Label labPeriodTimeGroupName;
		protected TextBox tbxPeriodTimeGroupName;
		protected Button btnAdd;
		protected GridView GridView1;
		protected Literal litPagerButton;
		protected HtmlGenericControl __mt_labBack;

		protected void Page_Load(object sender, System.EventArgs e)
		{
            //校验用户权限
            CallPurviewGroup(PurviewGroup.教务管理权限);
            // The permission checked is the time-period settings permission, the same one the
            // PeriodTime page checks.
            CallPurview(Purviews.教务_教务_时间段设置);

			if (!IsPostBack)
			{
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
			DropDownList ddlLockState = (DropDownList)Row.FindControl("ddlLockState");
			int PeriodTimeGroupId = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

			// Cell 1 must hold the name text box, the row's ddlLockState supplies the lock value,
			// and DataKeys supply the group ID.
			bool ok = db.PeriodTimeGroup.UpdatePeriodTimeGroupTran(((TextBox)Row.Cells[1].Controls[0]).Text, int.Parse(ddlLockState.SelectedItem.Value), PeriodTimeGroupId);
			if (ok)
			{
				// Edit mode ends only after a successful update, so a failed update keeps the row
				// open for editing.
				this.GridView1.EditIndex = -1;
				swq.Cache.RemoveCache("caPeriodTimeGroup");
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
				// SetOrders uses the row index from CommandArgument, which GridView1_RowCreated
				// sets on every row creation.
				if (swq.Web.SetOrders("PeriodTimeGroup", "PeriodTimeGroupID", GridView1, e))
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
				// These are set on postbacks too, because rows rebuilt from view state fire
				// RowCreated before RowCommand.
				btnUp.CommandArgument = e.Row.RowIndex.ToString();
				btnDo.CommandArgument = e.Row.RowIndex.ToString();
			}
		}

		/// <summary>
		/// 命令  删除
		/// </summary>
		protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
		{
			int PeriodTimeGroupId = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
			if (db.PeriodTimeGroup.DeletePeriodTimeGroupTran(PeriodTimeGroupId))
			{
				swq.Cache.RemoveCache("caPeriodTimeGroup");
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
			GridView1.DataSource = this.bind(record);
			GridView1.DataBind();
			this.litPagerButton.Text = Pager.PagerButton(record);
		}

		/// <summary>
		/// 查询获得数据
		/// </summary>
		private DataTable bind(VirtualRecord record)
		{
			using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
			{
				conn.Open();
				OleDbCommand cmd = new OleDbCommand();
				cmd.Connection = conn;
                // With swq.LockedVisible false the query becomes "Select * from PeriodTimeGroup
                // where PeriodTimeGroup.LockState = 1  order by Orders asc". With it true, the
                // where part is left out.
                cmd.CommandText = "Select * from PeriodTimeGroup " + (swq.LockedVisible? "": " where PeriodTimeGroup.LockState = 1 ")+ " order by Orders asc";
				DataTable dt = Pager.accRecord(cmd, record);
				return dt;
			}
		}

		/// <summary>
		/// 添加事件
		/// </summary>
		protected void btnAdd_Click(object sender, System.EventArgs e)
		{
			// The test compares the untrimmed text with an empty string, and the name is trimmed
			// only when it is inserted.
			if (tbxPeriodTimeGroupName.Text != "")
			{
				bool ok = db.PeriodTimeGroup.InsertPeriodTimeGroupTran(tbxPeriodTimeGroupName.Text.Trim());
				if (ok)
				{
					swq.Cache.RemoveCache("caPeriodTimeGroup");
					Bind();
					// The box is cleared only after a successful insert.
					this.tbxPeriodTimeGroupName.Text = "";
				}
			}
			else
			{
				Message.Show(Rs.Messages.名称不能空);
			}
		}

		/// <summary>
		/// 行绑定
		/// </summary>
		protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
		{
			if (e.Row.RowType == DataControlRowType.DataRow)
			{
			}
		}
	}
}
