/*
 * Lists classes that still have lessons left to schedule (ArrangeLessons below Lessons) and whose
 * LastArrangeDate is empty or earlier than three days from today, in a paged grid filtered by
 * school, class type and name. Page_Load checks permissions, then on first load restores the sort
 * choice and filters from a cookie and the query string and calls Bind. Bind gets the rows from
 * bind's parameterized query through Pager.accRecord, then renders pager buttons from the same
 * record. Search does not rebind directly but navigates with the filters as URL parameters, so the
 * next load rebuilds the list from the query string.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.OleDb;

namespace VELLEREN.Class
{
	public class ArrangeCourse : autoUserInfo
	{
		protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.DropDownList ddlSchool;
		protected System.Web.UI.WebControls.DropDownList ddlClassType;
		protected System.Web.UI.WebControls.TextBox tbxClassName;
		protected System.Web.UI.WebControls.DropDownList ddlOrderMode;
		protected System.Web.UI.WebControls.Button btnSearch;
		protected System.Web.UI.WebControls.GridView GridView1;
		protected System.Web.UI.WebControls.Literal litPagerButton;
		protected void Page_Load(object sender, EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			CallPurviewGroup(PurviewGroup.教务管理权限);
			CallPurview(Purviews.教务_排课专员_录入排课);

			// Runs on every request, so a postback from a delete link also needs the class-delete
			// permission.
			ValidatePurview();

			swq.JScript.wpCalendar();

			if (!IsPostBack)
			{
				ddlSchool.DataBind();

				if (Request.Cookies["ClassList_Order"] != null)
				{
					swq.Web.Selected(ddlOrderMode, Request.Cookies["ClassList_Order"].Value);
				}

				// Applied after the cookie, so an OrderMode in the query string wins over the
				// saved choice.
				if (Request.QueryString["OrderMode"] != null)
				{
					swq.Web.Selected(ddlOrderMode, Request.QueryString["OrderMode"]);
				}
				// A SchoolID from the query string is used only while the school list is enabled.
				if (ddlSchool.Enabled
									&& !String.IsNullOrEmpty(Request.QueryString["SchoolID"]))
				{
					swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
				}

				if (!String.IsNullOrEmpty(Request.QueryString["ClassType"]))
				{
					swq.Web.Selected(ddlClassType, Request.QueryString["ClassType"]);
				}

				if (!string.IsNullOrEmpty(Request.QueryString["ClassName"]))
				{
					tbxClassName.Text = Request.QueryString["ClassName"];
				}

				Bind();
			}

		}

		void Bind()
		{
			VirtualRecord record = new VirtualRecord();
			record.PageSize = 20;
			record.AllShow = true;
			// In bind, a school ID of 0 or less and a class type of -1 or less add no filter.
			GridView1.DataSource = bind(record, int.Parse(ddlSchool.SelectedValue),
				int.Parse(ddlClassType.SelectedValue), tbxClassName.Text);
			GridView1.DataBind();
			litPagerButton.Text = Pager.PagerButton(record);
		}
		DataTable bind(VirtualRecord record, int SchoolID, int ClassType, string ClassName)
		{
			using (OleDbConnection con = new OleDbConnection(db.ConnectionString))
			{
				con.Open();
				OleDbCommand cmd = new OleDbCommand();
				cmd.Connection = con;
				string strSql = null;
				strSql =
					"Select * from Class where ArrangeLessons < Lessons and (LastArrangeDate < @NowDate or LastArrangeDate is null)";
				cmd.Parameters.Clear();
				// With today as the 10th, this keeps classes last arranged before the 13th, plus
				// classes never arranged.
				cmd.Parameters.Add("@NowDate",
					OleDbType.DBTimeStamp).Value = cDateTime.Now.Date.AddDays(3).ToString();

				if (SchoolID > 0)
				{
					strSql += " and Class.SchoolID = @SchoolID";
					cmd.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
				}

				if (ClassType > -1)
				{
					strSql += " and Class.ClassType = @ClassType";
					cmd.Parameters.Add("@ClassType", OleDbType.Integer).Value = ClassType;
				}

				if (!String.IsNullOrEmpty(ClassName))
				{
					strSql += " and Class.ClassName like @ClassName";
					// Wrapping the name in % makes the LIKE a substring match.
					cmd.Parameters.Add("@ClassName",
						OleDbType.VarChar).Value = "%" + ClassName + "%";
				}

				cmd.CommandText = strSql;
				// The same record object is later read by Pager.PagerButton in Bind.
				DataTable dt = Pager.accRecord(cmd, record);
				return dt;
			}
		}

		protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
		{
			int ClassID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
			// The grid is rebound and the log written only when the delete succeeds.
			if (db.Class.DeleteClassTran(ClassID))
			{
				Bind();
				swq.Web.InsertSysLog(UserEvent.Delete);
			}
		}

		void ValidatePurview()
		{
			// This form field holds the ID of the control that caused the postback, and a delete
			// link is recognised by "lbnDelete" in that ID.
			if (!String.IsNullOrEmpty(Request.Form[postEventSourceID]))
			{
				string s = Request.Form[postEventSourceID];
				if (s.IndexOf("lbnDelete") != -1)
				{
					CallPurview(Purviews.教务_教务_班级删除);
				}
			}
		}

		protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
		{
			if (e.Row.RowType == DataControlRowType.DataRow)
			{
			}
		}

		protected void ddlOrderMode_SelectedIndexChanged(object sender, EventArgs e)
		{
			Response.Cookies["ClassList_Order"].Value = ddlOrderMode.SelectedValue;
			// An expiry of DateTime.MaxValue keeps the sort choice for later visits, where
			// Page_Load reads it back.
			Response.Cookies["ClassList_Order"].Expires = DateTime.MaxValue;
			Bind();
		}

		protected void btnSearch_Click(object sender, EventArgs e)
		{
			UrlParameters p = new UrlParameters();
			p.Add("SchoolID", ddlSchool.SelectedItem);
			p.Add("ClassType", ddlClassType.SelectedItem);
			p.Add("ClassName", tbxClassName.Text);
			p.Go();
		}


	}
}
