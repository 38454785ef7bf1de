/*
 * Lets staff move students between the class named by the ClassID query string and another class
 * found through course type, course and state filters. First load fills the course types, the
 * class dropdown and the students already in the query-string class, and each filter change
 * rebuilds the list below it. Picking a class loads its students into the source list box. Each
 * button inserts the selected student into the other class, then rebinds both student lists.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Class
{
	/// <summary>
	/// AddStuFromClass 的摘要说明。
	/// </summary>
	public class AddStuFromClass : autoUserInfo
	{
		protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.WebControls.DropDownList ddlCourseType;
		protected System.Web.UI.WebControls.DropDownList ddlCourse;
		protected System.Web.UI.WebControls.DropDownList ddlState;
		protected System.Web.UI.WebControls.DropDownList ddlClass;
		protected System.Web.UI.WebControls.ListBox lbxFromStudents;
		protected System.Web.UI.WebControls.Button btnAddStudent;
		protected System.Web.UI.WebControls.Button btnClearStudent;
		protected System.Web.UI.WebControls.ListBox lbxClassStudents;
		protected System.Web.UI.WebControls.Label labMsg;
		protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;

		/*
		 * 页面权限
		 * 教务权限＞教务管理＞班级列表＞调学生
		 * */
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Permission checks run on every request, postbacks included; a missing or non-numeric
			// ClassID in the query string makes int.Parse throw here.
			CallPurviewGroup(PurviewGroup.教务管理权限);
			CallPurview(Purviews.教务_教务_学员选班处理);	//选班处理
			VSchool(KeyName.ClassID,int.Parse(Request.QueryString["ClassID"]));
			btnAddStudent.DataBind();

			if(!IsPostBack)
			{
				ddlCourseType.DataSource = swq.Cache.Fill(swq.Cache.GetCourseType()," ");
				ddlCourseType.DataBind();

				BindClass();
				BindSelected();
			}
		}

		private void BindClass()
		{
			this.ddlClass.Items.Clear();
			// BindStudents and both button handlers treat the placeholder value "0" as no class
			// chosen.
			this.ddlClass.Items.Add(new ListItem(Rs.Strings.请选择,"0"));
			// A course ID of 0 is passed while ddlCourse has no selected item, such as before any
			// course type is picked.
			DataRow[] drs = db.Class.GetClass(1000,Int32.Parse(ddlState.SelectedValue),UserInfo.SchoolID,0,this.ddlCourse.SelectedItem == null ? 0 : Int32.Parse(this.ddlCourse.SelectedValue),0,0,-1).Select();
			// Each item shows the ID, a null character, then the start date as MM-dd, the name and
			// the time rule, e.g. ClassID 12 starting 5 March gives "12", the null character, and
			// " [03-05,Name,Rule]", with ClassID as the value.
			if(drs.Length>0)
				for(int i = 0;i<drs.Length;i++)
					this.ddlClass.Items.Add(new System.Web.UI.WebControls.ListItem(drs[i]["ClassID"].ToString() + "\0 [" + Convert.ToDateTime(drs[i]["StartDate"]).ToString("MM-dd") + "," +drs[i]["ClassName"].ToString() + "," + drs[i]["TimeRule"].ToString() + "]",drs[i]["ClassID"].ToString()));
		}

		/// <summary>
		/// Item values are StudentIDs, which btnClearStudent_Click parses back to integers.
		/// </summary>
		private void BindSelected()
		{
			this.lbxClassStudents.Items.Clear();
			DataTable dt = db.Class.GetStudents(Int32.Parse(Request.QueryString["ClassID"]));
			foreach(DataRow dr in dt.Rows)
			{
				string n = dr["StudentName"].ToString();
                int sid = (int)dr["StudentID"];
				int scid = (int)dr["StuClassID"];
				decimal les = (Decimal)dr["Lessons"];
				decimal cp = (Decimal)dr["CourseProgress"];
				int qt = (int)dr["QType"];
				object ed = dr["ExpiryDate"];
				Boolean isvInOut = false;
				// StuNameState gets a fixed false first argument, and its result is appended to
				// the name.
				n += swq.Web.StuNameState(isvInOut,qt,les,cp, ed);
				
				// For QType 1 the remaining lessons are appended, e.g. Lessons 20 and
				// CourseProgress 7.5 give "(12.5)"; the 0.#### format drops trailing zeros.
				if(qt==1)
                    n = n + "(" + (les - cp).ToString("0.####") + ")";

				this.lbxClassStudents.Items.Add(new ListItem(n,sid.ToString()));
			}
		}

		private void BindStudents()
		{
			// With no class or the placeholder chosen, the source list keeps its previous items.
			if(this.ddlClass.SelectedItem != null && this.ddlClass.SelectedItem.Value != "0")
			{
				this.lbxFromStudents.DataSource = db.Class.GetStudents(Int32.Parse(ddlClass.SelectedValue));
				this.lbxFromStudents.DataValueField = "StudentID";
				this.lbxFromStudents.DataTextField = "StudentName";
				this.lbxFromStudents.DataBind();
			}
		}

		private void BindSelected2()
		{
			this.lbxClassStudents.Items.Clear();
			DataTable dt = db.Class.GetStudents(Int32.Parse(Request.QueryString["ClassID"]));
			foreach(DataRow dr in dt.Rows)
			{
				string n = dr["StudentName"].ToString();
                int sid = (int)dr["StudentID"];
				int scid = (int)dr["StuClassID"];
				decimal les = (Decimal)dr["Lessons"];
				decimal cp = (Decimal)dr["CourseProgress"];
				int qt = (int)dr["QType"];
				object ed = dr["ExpiryDate"];
				if(qt==1)
                    n = n + "(" + (les - cp).ToString("0.####") + ")";
				else
                    n = n + "(" + (les - cp).ToString("0.####") + ")";

				this.lbxClassStudents.Items.Add(new ListItem(n,sid.ToString()));
			}
		}

		protected void btnAddStudent_Click(object sender, System.EventArgs e)
		{
			if(this.lbxFromStudents.SelectedItem != null)
			{
				if(this.ddlClass.SelectedItem == null || this.ddlClass.SelectedItem.Value == "0")
				{
					this.labMsg.Text = "提示：请选择班级。";
					return;
				}

				// Application.Lock holds every other request to the application that locks it
				// until UnLock, so the insert and the rebinds are not interleaved.
				Application.Lock();
				VerifyPost();
				this.labMsg.Text = "";
				int sid = Int32.Parse(lbxFromStudents.SelectedValue);
				int cid = Int32.Parse(Request.QueryString["ClassID"]);

                // The destination class comes from the query string, not from ddlClass; a SchoolID
                // of 0 or less is sent as 1.
                int ka = VELLEREN.Kernel.StuClassManager.InsertStuClassTran(0, 0, sid, "", 1, 0, cid, "", cDateTime.Now.ToString(), "", 1, 0, 1, "", UserInfo.SchoolID > 0 ? UserInfo.SchoolID : 1, "", UserInfo.UserID, UserInfo.TrueName);

				BindSelected();
				BindStudents();
				Application.UnLock();

                // The value returned by the insert is passed on after the lock is released.
                VELLEREN.Kernel.AttendManager.FingerFaceLog(ka, 0);
			}
			else
			{
				this.labMsg.Text = "提示：请选择学员。";
			}
		}

		protected void ddlClass_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			BindStudents();
		}

		protected void ddlCourseType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Course type "0" loads every course; any other value filters on CourseTypeID.
			if(this.ddlCourseType.SelectedValue == "0")
			{
				this.ddlCourse.DataSource = swq.Cache.Fill(swq.Cache.GetCourse()," ");
				this.ddlCourse.DataBind();
			}
			else
			{
				this.ddlCourse.DataSource = swq.Cache.Fill(swq.Cache.GetCourse(),"CourseTypeID = " + this.ddlCourseType.SelectedValue," ");
				this.ddlCourse.DataBind();
			}
		}

		protected void ddlCourse_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			BindClass();
		}

		protected void ddlState_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			BindClass();
		}

		protected void btnClearStudent_Click(object sender, System.EventArgs e)
		{
			if(this.lbxClassStudents.SelectedItem != null)
			{
				if(this.ddlClass.SelectedItem == null || this.ddlClass.SelectedItem.Value == "0")
				{
					this.labMsg.Text = "提示：请选择班级。";
					return;
				}

				Application.Lock();
				VerifyPost();
				this.labMsg.Text = "";
				int sid = Int32.Parse(lbxClassStudents.SelectedValue);
				// Here the destination is the class picked in ddlClass, so the selected
				// query-string-class student goes to that class through the same insert call and
				// arguments as the add button.
				int cid = Int32.Parse(this.ddlClass.SelectedItem.Value);

                int ka = VELLEREN.Kernel.StuClassManager.InsertStuClassTran(0, 0, sid, "", 1, 0, cid, "", cDateTime.Now.ToString(), "", 1, 0, 1, "", UserInfo.SchoolID > 0 ? UserInfo.SchoolID : 1, "", UserInfo.UserID, UserInfo.TrueName);

				BindSelected();
				BindStudents();
				Application.UnLock();

                VELLEREN.Kernel.AttendManager.FingerFaceLog(ka, 0);
			}
			else
			{
				this.labMsg.Text = "提示：请选择学员。";
			}
		}
	}
}
