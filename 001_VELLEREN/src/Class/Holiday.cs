/*
 * Lists, adds, edits, deletes and reorders holiday records, each with a name, a start date and an
 * end date, after the academic-affairs permission checks. Bind builds a 20-row VirtualRecord, and
 * bind reads every Holiday row ordered by Orders through Pager.accRecord. The same record then
 * yields the pager markup. Only the start date is checked, by trying Convert.ToDateTime on it, and
 * the end date is passed on as entered. Successful writes remove the "caHoliday" cache entry and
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
	/// <summary>教务_教务_假日设置</summary>
	public class Holiday : autoUserInfo
	{
		protected HtmlLink linkStyle;
		protected HtmlForm Form1;
		protected TextBox tbxHolidayName;
		protected TextBox tbxStartDate;
		protected TextBox tbxEndDate;
		protected Button btnAdd;
		protected GridView GridView1;
		protected Literal litPagerButton;

		protected void Page_Load(object sender, System.EventArgs e)
		{
            //校验用户权限
            CallPurviewGroup(PurviewGroup.教务管理权限);
            CallPurview(Purviews.教务_教务_假日设置);
            
            // This runs before the IsPostBack check, so swq.JScript.wpCalendar is called on
            // postbacks as well as on the first load.
            swq.JScript.wpCalendar();

            if (!IsPostBack)
            {
                Bind();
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
                // No condition is applied, so all rows are read and paged in Orders order.
                cmd.CommandText = "Select * from Holiday order by Orders asc";
				DataTable dt = Pager.accRecord(cmd, record);
				return dt;
			}
		}

		/// <summary>
		/// 添加事件
		/// </summary>
		protected void btnAdd_Click(object sender, System.EventArgs e)
		{
			// The name and start date are required, while the end date may be empty here.
			if (tbxHolidayName.Text.Trim() != "" && tbxStartDate.Text.Trim() != "")
			{
				// Convert.ToDateTime throws on text it cannot parse, such as "abc", and the catch
				// turns that into expr = false. The parsed value itself is discarded.
				bool expr = true;
				try
				{
					Convert.ToDateTime(tbxStartDate.Text.Trim());
				}
				catch
				{
					expr = false;
				}
				if (expr)
				{
					// The dates go to InsertHoliday as trimmed strings, not as the DateTime parsed
					// above.
					bool ok = db.Holiday.InsertHoliday(tbxHolidayName.Text.Trim(), tbxStartDate.Text.Trim(), tbxEndDate.Text.Trim());
					if (ok)
					{
						swq.Cache.RemoveCache("caHoliday");
						Bind();
						// Only the name box is cleared, so the date boxes keep their values for
						// the next entry.
						this.tbxHolidayName.Text = "";
					}
				}
				else
				{
					Message.Show(Rs.Messages.日期格式错);
				}
			}
			else
			{
				Message.Show(Rs.Messages.名称日期不能空);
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
			// Cells 0, 1 and 2 must hold the name, start date and end date text boxes, in that
			// order.
			GridViewRow Row = this.GridView1.Rows[e.RowIndex];
			int HolidayId = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
			bool expr = true;
			try
			{
				// The start date text is parsed untrimmed, and an empty box also fails, because
				// Convert.ToDateTime throws on an empty string.
				Convert.ToDateTime(((TextBox)Row.Cells[1].Controls[0]).Text);
			}
			catch
			{
				expr = false;
			}
			if (expr)
			{
				bool ok = db.Holiday.UpdateHoliday(((TextBox)Row.Cells[0].Controls[0]).Text, ((TextBox)Row.Cells[1].Controls[0]).Text, ((TextBox)Row.Cells[2].Controls[0]).Text, HolidayId);
				if (ok)
				{
					// Edit mode is left, the cache cleared and the change logged only after
					// UpdateHoliday reports success.
					this.GridView1.EditIndex = -1;
					swq.Cache.RemoveCache("caHoliday");
					Bind();
                    swq.Web.InsertSysLog(UserEvent.Update);
                }
			}
			else
			{
				Message.Show(Rs.Messages.日期格式错);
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
				// The table and key names given to SetOrders must name the Holiday table and its
				// key, since the list is sorted by that table's Orders column.
				if (swq.Web.SetOrders("Holiday", "HolidayID", GridView1, e))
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
				// These are set on every row creation, postbacks included, so RowCommand can read
				// the row index.
				btnUp.CommandArgument = e.Row.RowIndex.ToString();
				btnDo.CommandArgument = e.Row.RowIndex.ToString();
			}
		}

		/// <summary>
		/// 命令  删除
		/// </summary>
		protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
		{
			int HolidayId = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
			if (db.Holiday.DeleteHoliday(HolidayId))
			{
				swq.Cache.RemoveCache("caHoliday");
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
