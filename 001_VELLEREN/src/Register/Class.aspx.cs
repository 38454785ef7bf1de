/*
 * Shows the details of the class named by the ClassID query value. Page_Load sets ModuleType to
 * Affairs and then switches on it to check that module's permission group and set the page title.
 * It configures the report server on every request. On the first load only, it binds the class row
 * into fvClassInfo and shows the head-teacher row and the Edit button as configured. It then fills
 * the attendance progress bar, passes the class ID to the report control and shows or hides the
 * five custom field rows. btnEdit_Click redirects to the edit page for the same class.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using VELLEREN;

namespace VELLEREN.Register
{
	public class Class : autoUserInfo
	{

		protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.WebControls.FormView fvClassInfo;
		protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
		protected VELLEREN.UserCol.ReportServer ReportServer1;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			this.ModuleType = VELLEREN.ModuleType.Affairs;
			switch (this.ModuleType)
			{
				case ModuleType.Register:
					base.CallPurviewGroup(PurviewGroup.咨询报名权限);
					Title = "班级信息-客服";
					break;

				// Since ModuleType is set to Affairs just above, this default branch handles it;
				// it is also the only branch that checks an individual purview on top of the
				// group.
				default:
					base.CallPurviewGroup(PurviewGroup.教务管理权限);
					CallPurview(Purviews.教务_教务_班级浏览);
					Title = "班级信息-教务";
					break;

				case ModuleType.Finance:
					base.CallPurviewGroup(PurviewGroup.财务管理权限);
					Title = "班级信息-财务";
					break;

				case ModuleType.Teacher:
					base.CallPurviewGroup(PurviewGroup.老师工作台权限);
					Title = "班级信息-老师";
					break;
			}

			// Runs on every request, including postbacks, before any of the first-load binding.
			ReportServer1.PrintType = swq.PrintType;
			ReportServer1.RegListPrint();
			if (!IsPostBack)
			{
				//当前学校ID----------------------
				this.VSchool(KeyName.ClassID, int.Parse(Request.QueryString["ClassID"]));
				System.Data.DataTable d = db.Class.GetClass(int.Parse(Request.QueryString["ClassID"]));
				fvClassInfo.DataSource = d;
				fvClassInfo.DataBind();

				System.Web.UI.HtmlControls.HtmlTableRow trHeadTeacher = (System.Web.UI.HtmlControls.HtmlTableRow)fvClassInfo.FindControl("trHeadTeacher");
				trHeadTeacher.Visible = swq.HeadTeacher;

				// Edit is hidden first and shown again only under Affairs, so every other module
				// leaves it hidden.
				fvClassInfo.FindControl("btnEdit").Visible = false;
				switch (this.ModuleType)
				{
					case ModuleType.Affairs:
						fvClassInfo.FindControl("btnEdit").Visible = true;
						break;
				}

				UserCol.Progress AttendanceProgress = (UserCol.Progress)fvClassInfo.FindControl("AttendanceProgress");
				System.Data.DataTable dtAttendance = db.MSChartReport.GetAttendance(int.Parse(Request.QueryString["ClassID"]), null, null);
				// With no attendance rows, MaxNum and MinNum keep whatever values the control
				// already has; otherwise the first row's totals set them.
				if (dtAttendance.Rows.Count > 0)
				{
					AttendanceProgress.MaxNum = Convert.ToInt32(dtAttendance.Rows[0]["sAllCount"]);
					AttendanceProgress.MinNum = Convert.ToInt32(dtAttendance.Rows[0]["sFactCount"]);
				}
				AttendanceProgress.Mode = UserCol.Progress.ProgressMode.Proport;
				AttendanceProgress.Text = "%";
				UserCol.ReportControl ReportControl1 = (UserCol.ReportControl)fvClassInfo.FindControl("ReportControl1");
				ReportControl1.Keyword = Request.QueryString["ClassID"];
				ReportControl1.Location = 2;

				//自定义内容栏目
				System.Data.DataTable dt = db.CustomFields.GetCustomFields("Class");
				// CustomIndex 1 to 5 selects row cN and label labCustomN; other indexes are
				// skipped, and if an index repeats, the later row wins.
				foreach (System.Data.DataRow dr in dt.Rows)
				{
					switch ((int)dr["CustomIndex"])
					{
						case 1:
							fvClassInfo.FindControl("c1").Visible = swq.Data.GetBoolean(dr["CustomState"], false);
							((Label)fvClassInfo.FindControl("labCustom1")).Text = dr["CustomName"].ToString();
							break;

						case 2:
							fvClassInfo.FindControl("c2").Visible = swq.Data.GetBoolean(dr["CustomState"], false);
							((Label)fvClassInfo.FindControl("labCustom2")).Text = dr["CustomName"].ToString();
							break;

						case 3:
							fvClassInfo.FindControl("c3").Visible = swq.Data.GetBoolean(dr["CustomState"], false);
							((Label)fvClassInfo.FindControl("labCustom3")).Text = dr["CustomName"].ToString();
							break;

						case 4:
							fvClassInfo.FindControl("c4").Visible = swq.Data.GetBoolean(dr["CustomState"], false);
							((Label)fvClassInfo.FindControl("labCustom4")).Text = dr["CustomName"].ToString();
							break;

						case 5:
							fvClassInfo.FindControl("c5").Visible = swq.Data.GetBoolean(dr["CustomState"], false);
							((Label)fvClassInfo.FindControl("labCustom5")).Text = dr["CustomName"].ToString();
							break;
					}
				}
			}
		}

		protected void btnEdit_Click(object sender, System.EventArgs e)
		{
			// Parsing ClassID as an int means only an integer value is placed into the redirect
			// URL.
			Response.Redirect("../Class/PostClass.aspx?ClassID=" + int.Parse(Request.QueryString["ClassID"]));
		}

	}
}
