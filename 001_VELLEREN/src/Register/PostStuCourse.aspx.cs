/*
 * Creates or edits a student's course-hour package built from one bill item. Page_Load sets
 * editMode from the StuCourseID query value. On the first load it fills the school and user lists.
 * In add mode it then takes the title, lessons, price and dates from the BillItemID row; in edit
 * mode it reads the stored package and preselects every list. CourseID and StuClassID are kept in
 * ViewState so that a later ddlUseScope change can rebuild the class list. btnSave_Click requires
 * a user and a school, then inserts or updates and redirects to StuCourse.aspx.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using static VELLEREN.db;
using static VELLEREN.swq;
using VELLEREN.Kernel;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Register
{
	public partial class PostStuCourse : autoUserInfo
	{
		/// <summary>
		/// True when the StuCourseID query value is non-empty; it is recomputed on every request,
		/// postbacks included, because each request builds a new page instance.
		/// </summary>
		public bool editMode = false;

		protected void Page_Load( object sender, EventArgs e )
		{
			editMode = !string.IsNullOrEmpty(Request.QueryString["StuCourseID"]);

			JScript.wpCalendar();
			tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
			tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

			if( !IsPostBack )
			{
                // The lists are filled only on the first load and their items survive postbacks
                // through view state; btnSave_Click treats a selected value of "0" as no choice.
                ddlPostSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                ddlPostSchool.DataBind();
				
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                ddlUser.DataBind();
				
                if( !editMode )
				{
                    // Register, Student and any other module share the same permission pair and
                    // title; only Affairs uses the 教务 group and purview.
                    switch( ModuleType )
                    {
                        case ModuleType.Register:
                        case ModuleType.Student:
                            CallPurviewGroup(PurviewGroup.咨询报名权限);
                            CallPurview(Purviews.客服_前台文员_学员课时包增加);
                            Title = "选班办理-客服";
                            break;
                        case ModuleType.Affairs:
                            CallPurviewGroup(PurviewGroup.教务管理权限);
                            CallPurview(Purviews.教务_教务_学员课时包管理);
                            Title = "选班办理-教务";
                            break;
                        default:
                            CallPurviewGroup(PurviewGroup.咨询报名权限);
                            CallPurview(Purviews.客服_前台文员_学员课时包增加);
                            Title = "选班办理-客服";
                            break;
                    }

					// BindClass reads ddlUseScope.SelectedValue, so in add mode the class list is
					// filtered by whichever scope the markup selects by default.
					BindClass( int.Parse(Request.QueryString["ProductID"]), 0 );
                    BillItem(int.Parse(Request.QueryString["BillItemID"]), false);

					// 暂存品号
					ViewState["CourseID"] = int.Parse(Request.QueryString["ProductID"]);
					// 暂存班级号
					ViewState["StuClassID"] = 0;

					// 确定可用的学员课程状态
                    if (!StuCourseMode.Items.Contains(1))
					{
						// Entries 1 to 3 of ddlUseScope are matched by position to mode numbers 1
						// to 3, so the markup order must follow those numbers; with Items holding
						// only 1 and 3, entry 2 is disabled and entry 0 is never touched.
						ddlUseScope.Items[1].Enabled = false;
					}
                    if (!StuCourseMode.Items.Contains(2))
					{
						ddlUseScope.Items[2].Enabled = false;
					}
					if( !StuCourseMode.Items.Contains(3) )
					{
						ddlUseScope.Items[3].Enabled = false;
					}
				}
				else
				{
					DataTable dt = StuCourseManager.GetStuCourse( int.Parse(Request.QueryString["StuCourseID"]) );
					if( dt.Rows.Count > 0 )
					{
						switch( ModuleType )
                        {
                            case ModuleType.Register:
                            case ModuleType.Student:
                                // The call passes 0 as its first argument, together with the
                                // package's own PostSchoolID and InsertTime rather than values
                                // from the current request.
                                CallPurview( 0, (int)dt.Rows[0]["PostSchoolID"], (DateTime)dt.Rows[0]["InsertTime"], Purviews.客服_前台文员_学员课时包编辑 );
                                break;
							case ModuleType.Affairs:
								CallPurview( 0, (int)dt.Rows[0]["PostSchoolID"], (DateTime)dt.Rows[0]["InsertTime"], Purviews.教务_教务_学员课时包管理 );
								break;
                            default:
                                CallPurview(0, (int)dt.Rows[0]["PostSchoolID"], (DateTime)dt.Rows[0]["InsertTime"], Purviews.客服_前台文员_学员课时包编辑);
                                break;
						}

						// With edit true, BillItem leaves the stored title, lessons, price and
						// dates alone and only appends the purchase summary to labMsg.
						BillItem( (int)dt.Rows[0]["BillItemID"], true );
						
						tbxTitle.Text = dt.Rows[0]["Title"].ToString();
						labLessons.Text = dt.Rows[0]["Lessons"].ToString();
						labUnitPrice.Text = ((decimal)dt.Rows[0]["UnitPrice"]).ToString("c2");
						tbxStartDate.Text = dt.Rows[0]["StartDate"].ToString();
						tbxEndDate.Text = dt.Rows[0]["EndDate"].ToString();
						tbxRemark.Text = dt.Rows[0]["Remark"].ToString();
                        // The scope is selected before BindClass so that the class query below
                        // runs with the stored UseScope rather than the default one.
                        swq.Web.Selected(ddlUseScope, dt.Rows[0]["UseScope"], HistoryKeys.UseScope);

						BindClass( (int)dt.Rows[0]["CourseID"], (int)dt.Rows[0]["StuClassID"] );
						
						swq.Web.Selected( ddlLockState, dt.Rows[0]["LockState"] );
						swq.Web.Selected( ddlPostSchool, dt.Rows[0]["PostSchoolID"], HistoryKeys.SchoolID );
						
						swq.Web.Selected( ddlUser, dt.Rows[0]["UserID"], HistoryKeys.UserID );

						// 暂存品号
						ViewState["CourseID"] = (int)dt.Rows[0]["CourseID"];
						// 暂存班级号
						ViewState["StuClassID"] = (int)dt.Rows[0]["StuClassID"];

						int usescope = (int)dt.Rows[0]["UseScope"];
						// In edit mode the package's current scope stays enabled even when
						// StuCourseMode.Items lacks it; e.g. a package with UseScope 2 keeps entry
						// 2 selectable while entries 1 and 3 follow Items.
						if( !StuCourseMode.Items.Contains(1) && (usescope != 1) )
						{
							ddlUseScope.Items[1].Enabled = false;
						}
						if( !StuCourseMode.Items.Contains(2) && (usescope != 2) )
						{
							ddlUseScope.Items[2].Enabled = false;
						}
						if( ( !StuCourseMode.Items.Contains(3) ) && (usescope != 3) )
						{
							ddlUseScope.Items[3].Enabled = false;
						}
					}
				}
			}
		}

        /// <summary>
        /// Reads the first row of the bill item and hands its unit, price, amount, discount and
        /// product to GetBillItemUnitPrice, which returns the split UnitPrice, Lessons and TotalFee
        /// shown in the labels.
        /// </summary>
        private void BillItem(int BillItemID, bool edit)
        {
            DataTable dt = db.Bill.GetBillItem(BillItemID);
            int unitID = (int)dt.Rows[0]["UnitID"];
            int productType = (int)dt.Rows[0]["ProductType"];
            int productID = (int)dt.Rows[0]["ProductID"];
            string productName = (string)dt.Rows[0]["ProductName"];
            if (!edit)
            {
                tbxStartDate.Text = dt.Rows[0]["ServiceStart"].ToString();
                tbxEndDate.Text = dt.Rows[0]["ServiceEnd"].ToString();
            }
            if (productType != 1)
            {
                ErrorManger.Throw("购买项目并非课程。");
            }
            decimal unitPrice = (decimal)dt.Rows[0]["UnitPrice"];
            decimal productNum = (decimal)dt.Rows[0]["Amount"];
            decimal discount = (decimal)dt.Rows[0]["Discount"];
            StuCourseManager.BillItemUnit u = StuCourseManager.GetBillItemUnitPrice(unitID, unitPrice, productNum, discount, productID);
            if (!edit)
            {
                labUnitPrice.Text = u.UnitPrice.ToString("c2");
                // The 0.#### format keeps up to four decimals and drops trailing zeros: 12.5
                // lessons show as 12.5, and 20 as 20.
                labLessons.Text = u.Lessons.ToString("0.####");
                tbxTitle.Text = string.Format("{0}课包", productName, u.Lessons.ToString("0.####"));
            }

            labMsg.Text += string.Format("购买金额:{1} ", discount.ToString("c2"), u.TotalFee.ToString("c2"));
            // The split line shows price times lessons; e.g. UnitPrice 150 and Lessons 20 give
            // 150×20=3000, each in the culture's currency format. The text is appended, so it
            // follows whatever labMsg already holds.
            labMsg.Text += string.Format("系统拆课:{0}×{1}={2}"
                ,u.UnitPrice.ToString("c2"),u.Lessons.ToString("0.####")
                ,(u.Lessons * u.UnitPrice).ToString("c2")
                );
        }

        private void BindClass(int CourseID, int StuClassID)
        {
            ddlStuClass.Items.Clear();

            // The class list is filtered by the StudentID query value, the course and the
            // currently selected ddlUseScope value.
            DataTable dt = StuClassManager.GetStuClass(0, int.Parse(Request.QueryString["StudentID"]), CourseID, int.Parse(ddlUseScope.SelectedValue));
            // The blank first entry carries value 0, which is saved as the class id when no class
            // is chosen.
            ddlStuClass.Items.Add(new ListItem(" ", "0"));
            foreach (DataRow dr in dt.Rows)
            {
                ddlStuClass.Items.Add(new ListItem((string)dr["ClassName"], dr["StuClassID"].ToString()));
            }
            if (StuClassID > 0)
                swq.Web.Selected(ddlStuClass, StuClassID);
        }

        protected void ddlSchool_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        protected void btnSave_Click( object sender, EventArgs e )
        {
            Message msg = new Message();
            if (ddlUser.SelectedValue == "0")
            {
				msg.Add( Rs.Messages.请选择录入员 );
            }
            if (ddlPostSchool.SelectedItem == null || ddlPostSchool.SelectedItem.Value == "0")
            {
				msg.Add( Rs.Messages.请选择报名点 );
			}
			if( msg.CallValidate() )
			{
				if( Request.QueryString["StuCourseID"] == null )
                {
                    VerifyPost();  //学员课时包添加数据验证
                    //暂存 课程名称，班级名称，操作校区，录入员
                    int newID = StuCourseManager.InsertStuCourseTran(swq.Tools.GetInt(Request.QueryString["BillItemID"]), tbxTitle.Text.Trim() 
                        , 1 //ProductType
						, tbxStartDate.Text.Trim(), tbxEndDate.Text.Trim(), short.Parse(ddlUseScope.SelectedValue), short.Parse(ddlLockState.SelectedValue), tbxRemark.Text.Trim(), int.Parse(ddlStuClass.SelectedValue), ddlStuClass.SelectedItem.Text, int.Parse(ddlPostSchool.SelectedValue), ddlPostSchool.SelectedItem.Text, int.Parse(ddlUser.SelectedValue), ddlUser.SelectedItem.Text);

					swq.Web.Goto("StuCourse.aspx?StudentID="+Request.QueryString["StudentID"] + "&module=" + (int)ModuleType);      
                }
                else
                {
                    // The stored record is read again on the postback, so the permission call uses
                    // its current school and insert time.
                    DataTable dtCheck = StuCourseManager.GetStuCourse( int.Parse(Request.QueryString["StuCourseID"]) );
                    if( dtCheck.Rows.Count > 0 )
                    {
                        // Affairs uses the 教务 purview and every other module uses the 客服 edit
                        // purview, matching the choice made in Page_Load.
                        CallPurview( 0, (int)dtCheck.Rows[0]["PostSchoolID"], (DateTime)dtCheck.Rows[0]["InsertTime"], ModuleType == ModuleType.Affairs ? Purviews.教务_教务_学员课时包管理 : Purviews.客服_前台文员_学员课时包编辑 );
                    }
                    //暂存课程名称、班级名称、操作校区、录入员
                    StuCourseManager.UpdateStuCourseTran(tbxTitle.Text.Trim(),
                        tbxStartDate.Text.Trim(), tbxEndDate.Text.Trim(), short.Parse(ddlUseScope.SelectedValue), short.Parse(ddlLockState.SelectedValue), tbxRemark.Text.Trim(), int.Parse(ddlStuClass.SelectedValue), ddlStuClass.SelectedItem.Text, int.Parse(ddlPostSchool.SelectedValue), ddlPostSchool.SelectedItem.Text, int.Parse(ddlUser.SelectedValue), ddlUser.SelectedItem.Text, int.Parse(Request.QueryString["StuCourseID"]));
                    
                    //编辑操作日志
                    string sName = db.GetValue("Student", "StudentName", "StudentID", Convert.ToInt32(Request.QueryString["StudentID"])).ToString();//学员姓名
                    string logWord = string.Format("<员工>于<日期>编辑了课时包{0}，隶属于学员{1}。",Convert.ToInt32(Request.QueryString["StuCourseID"]), sName);
                    swq.Web.InsertSysLog(logWord, false, UserEvent.Update);

                    swq.Web.Goto("StuCourse.aspx?StudentID="+Request.QueryString["StudentID"] + "&module=" + (int)ModuleType);  
                }
            }
        }
        protected void ddlUseScope_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Rebinds with the values stored at first load, so a class the user picked before
            // changing scope is replaced by the stored StuClassID, or by the blank entry when that
            // is 0.
            BindClass( (int)ViewState["CourseID"], (int)ViewState["StuClassID"] );
        }
    }

}
