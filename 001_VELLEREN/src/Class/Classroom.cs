/*
 * Lists, adds, edits, deletes and reorders classroom records for users who pass the
 * academic-affairs permission checks. Every display goes through Bind, which builds a 20-row
 * VirtualRecord, has bind run a Classroom–School join through Pager.accRecord, fills GridView1 and
 * renders pager markup from the same record. The school filter lives in the URL: btnGo_Click
 * redirects with SchoolID, and the first load selects that value in ddlSchool, which Bind then
 * reads. Each successful insert, update or delete removes the "caClassroom" cache entry and
 * rebinds, and updates and deletes also write a system log entry.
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
	///<summary>教务_教务_教室管理</summary>
	public class Classroom : autoUserInfo
	{
		protected HtmlLink linkStyle;
		protected HtmlForm Form1;
		protected TextBox tbxClassroomName;
		protected TextBox tbxSeating;
		protected DropDownList ddlSchool;
		protected Button btnGo;
		protected Button btnAdd;
		protected GridView GridView1;
		protected Literal litPagerButton;

		protected void Page_Load(object sender, System.EventArgs e)
		{
            //校验用户权限
            CallPurviewGroup(PurviewGroup.教务管理权限);
            CallPurview(Purviews.教务_教务_教室管理);
            
            if (!base.IsPostBack)
            {
                this.DataBind();
                
                // When ddlSchool is disabled, the SchoolID in the URL is not applied to it, so the
                // URL cannot change which school is listed.
                if (ddlSchool.Enabled)
                {
                    swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
                }
                
                // Must follow the selection, because Bind takes its school filter from
                // ddlSchool.SelectedValue.
                Bind();
            }
		}

		/// <summary>
		/// 数据绑定
		/// </summary>
		private void Bind()
		{
			// Pager.accRecord fills this record and Pager.PagerButton then reads it, so the query
			// has to run before the pager text is built.
			VirtualRecord record = new VirtualRecord();
			record.PageSize = 20;
            record.AllShow = true;
			GridView1.DataSource = this.bind(record, int.Parse(ddlSchool.SelectedValue));
			GridView1.DataBind();
			this.litPagerButton.Text = Pager.PagerButton(record);
		}

		/// <summary>
		/// 查询获得数据
		/// </summary>
		private DataTable bind(VirtualRecord record, int SchoolID)
		{
			using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
			{
				conn.Open();
				OleDbCommand cmd = new OleDbCommand();
				cmd.Connection = conn;
				// Conditions are collected here. For example, with locked rows hidden and SchoolID
				// 3, where holds the LockState test, then the text from swq.Data.And, then the
				// SchoolID test, and the whole string goes after the join condition with " and ".
				string where = null;
                //是否显示已禁用的数据
                if (!swq.LockedVisible)
                    where = " Classroom.LockState = 1";
                if (SchoolID >0)
				{
					where += swq.Data.And(where) +" Classroom.SchoolID = @SchoolID";
					cmd.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
				}
                // The comma join keeps only classrooms whose SchoolID matches a School row, and
                // sorting by Classroom.Orders gives the order that the Up and Do commands change.
                cmd.CommandText = @"Select ClassroomID,ClassroomName,Classroom.SchoolID,SchoolName,Classroom.LockState,Seating,Classroom.Orders from Classroom,School where Classroom.SchoolID = School.SchoolID" + (string.IsNullOrEmpty(where) ? "" : " and " + where) + " order by Classroom.Orders asc";
				DataTable dt = Pager.accRecord(cmd, record);
				return dt;
			}
		}

		/// <summary>
		/// 按钮添加事件
		/// </summary>
		protected void btnAdd_Click(object sender, System.EventArgs e)
		{
            if (this.tbxClassroomName.Text.Trim() != "")
			{
                // A school value of 0 or less is rejected, so this page only inserts classrooms
                // with a positive SchoolID.
                if (Convert.ToInt32(this.ddlSchool.SelectedItem.Value) > 0)
				{
                    bool ok = db.Classroom.InsertClassroomTran(tbxClassroomName.Text,swq.Tools.GetInt(tbxSeating.Text.Trim()),Convert.ToInt32(this.ddlSchool.SelectedItem.Value));
					if (ok)
					{
						// Every successful write on this page removes this cache entry.
						swq.Cache.RemoveCache("caClassroom");
						Bind();
						// The inputs are cleared only on success, so a failed insert leaves them
						// in place for correction.
						this.tbxClassroomName.Text ="";
						this.tbxSeating.Text ="";
					}
                    
				}
				else
				{
                    Message.Show("请选择校区。");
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
            if (this.ddlSchool.SelectedItem != null)
            {
                // The redirect puts the school in the query string, where Page_Load reads it on
                // the new request, so the filter survives a reload.
                Response.Redirect(string.Format("Classroom.aspx?SchoolID={0}", this.ddlSchool.SelectedItem.Value));
            }
		}

		/// <summary>
		/// 命令 编辑事件
		/// </summary>
		protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
		{
			// EditIndex must be set before Bind so the row renders with its edit template, and the
			// row's ddlSchool exists only after that rebind.
			this.GridView1.EditIndex = e.NewEditIndex;
            Bind();

            DropDownList ddlSchool = (DropDownList)this.GridView1.Rows[e.NewEditIndex].FindControl("ddlSchool");
            // Users whose UserInfo.SchoolID is above 0 get a locked school dropdown, so the edited
            // classroom keeps its school.
            if (UserInfo.SchoolID > 0)
                ddlSchool.Enabled = false;
		}

		/// <summary>
		/// 命令 更新事件
		/// </summary>
		protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
		{
            GridViewRow Row=this.GridView1.Rows[e.RowIndex];
            DropDownList ddlSchool = (DropDownList)Row.FindControl("ddlSchool");
            DropDownList ddlLockState = (DropDownList)Row.FindControl("ddlLockState");
            int ClassroomID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

            // Cells 1 and 2 must hold the name and seating text boxes, matching the grid's column
            // layout, and DataKeys must hold the ClassroomID.
            bool ok = db.Classroom.UpdateClassroomTran(((TextBox)Row.Cells[1].Controls[0]).Text,swq.Tools.GetInt(((TextBox)Row.Cells[2].Controls[0]).Text), int.Parse(ddlSchool.SelectedItem.Value), int.Parse(ddlLockState.SelectedItem.Value),ClassroomID);
			if (ok)
			{
				this.GridView1.EditIndex = -1;
				swq.Cache.RemoveCache("caClassroom");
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
			// Up and Do come from btnUp and btnDo. SetOrders finds the row from the
			// CommandArgument set in GridView1_RowCreated, and the grid is rebound only when
			// SetOrders reports success.
			if (e.CommandName == "Up" || e.CommandName == "Do")
			{
				if (swq.Web.SetOrders("Classroom", "ClassroomID", GridView1, e))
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
				// RowCreated also runs when rows are rebuilt from view state on postback, so the
				// arguments are in place before RowCommand reads them.
				btnUp.CommandArgument = e.Row.RowIndex.ToString();
				btnDo.CommandArgument = e.Row.RowIndex.ToString();
			}
		}

		/// <summary>
		/// 命令  删除
		/// </summary>
		protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
		{
			int ClassroomID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
			if (db.Classroom.DeleteClassroomTran(ClassroomID))
			{
				swq.Cache.RemoveCache("caClassroom");
				Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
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
