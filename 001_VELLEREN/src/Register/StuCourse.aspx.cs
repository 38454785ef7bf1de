/*
 * Shows one student's course-hour packages as a paged list, with each StuCourse row joined to the
 * bill item that sold it, and a dropdown that filters by remaining lessons and usage state.
 * Page_Load checks the module's permission group, loads the student's class rows into StuClass,
 * and binds the repeater on first load or on a "backlessons" postback. The public formatter
 * methods turn raw state and scope codes into label text and CSS classes; GetState also pulls
 * class names from a table it is given. Deletes re-check rights on the server, remove the record
 * through the kernel managers, rebind and write a system log entry.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using VELLEREN.Kernel;

namespace VELLEREN.Register
{
    public partial class StuCourse : autoUserInfo
    {
        /// <summary>
        /// Holds the student's class rows (StuClassID, StuCourseID, ClassName), the columns
        /// GetState looks up in its dt argument. It is filled on every request, postbacks included.
        /// </summary>
        public DataTable StuClass = null;
        protected void Page_Load(object sender, EventArgs e)
        {
            // int.Parse throws when the StudentID query value is missing or not a number, so the
            // page cannot load without it.
            StuClass = pi.db.getDT("Select StuClassID,StuCourseID,ClassName from StuClass where StudentID=" + int.Parse(Request.QueryString["StudentID"]));
            // Affairs and Teacher each need their own permission group; every other module value
            // falls back to the enquiry-and-registration group.
            switch (ModuleType)
            {
                case VELLEREN.ModuleType.Affairs:
                    CallPurviewGroup(PurviewGroup.教务管理权限);
                    break;
                case VELLEREN.ModuleType.Teacher:
                    CallPurviewGroup(PurviewGroup.老师工作台权限);
                    break;
                default:
                    CallPurviewGroup(PurviewGroup.咨询报名权限);
                    break;
            }
            VSchool(KeyName.StudentID, int.Parse(Request.QueryString["StudentID"]));
            // A postback raised with the event argument "backlessons" rebinds the list; on a first
            // load that carries it, Bind runs twice.
            switch (_eventArgument)
            {
                case "backlessons":
                    Bind();
                    break;
            }
            if (!IsPostBack)
            {
                // On a first load, the filter dropdown is set from the "type" query value that
                // btnSearch_Click writes, and the list is then bound with it.
                swq.Web.Selected(ddlType, Request.QueryString["type"]);
                Bind();
            }
        }
        /// <summary>
        /// Binds one page of 18 packages with next/previous paging. SchoolID 0 makes bind skip the
        /// school filter, leaving only the student and ddlType conditions. The same VirtualRecord
        /// goes to the query and then to Pager.PagerButton.
        /// </summary>
        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 18;
            record.AllShow = false;
            record.PagerMode = PagerMode.NextPrev;
            repCourse.DataSource = bind(record, 0, int.Parse(Request.QueryString["StudentID"]), int.Parse(ddlType.SelectedValue));
            repCourse.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }
        /// <summary>
        /// Builds the query in two passes: the where-conditions go into sqlword first, then the
        /// full select embeds them and replaces sqlword as the command text.
        /// </summary>
        public DataTable bind(VirtualRecord record, int SchoolID, int StudentID, int Type)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand comm = new OleDbCommand();
                comm.CommandTimeout = swq.CommandTimeout;
                comm.Connection = conn;

                #region 条件
                string sqlword = null;
                // Remaining lessons are Lessons - ConsumeLessons + BackLessons. Type 1 keeps
                // packages with some left and 2 those used up; 3 also needs UseState 1 and
                // LockState 1, and 4 needs UseState 0. Any other value adds nothing. Example: 20
                // bought, 15 consumed and 2 returned gives 7, which passes 1 but not 2.
                switch (Type)
                {
                    case 1:
                        sqlword += swq.Data.And(sqlword) + "(StuCourse.Lessons-StuCourse.ConsumeLessons+StuCourse.BackLessons) > 0";
                        break;

                    case 2:
                        sqlword += swq.Data.And(sqlword) + "(StuCourse.Lessons-StuCourse.ConsumeLessons+StuCourse.BackLessons) <= 0";
                        break;

                    case 3:
                        sqlword += swq.Data.And(sqlword) + " StuCourse.UseState = 1 and StuCourse.LockState = 1 and (StuCourse.Lessons-StuCourse.ConsumeLessons+StuCourse.BackLessons) > 0";
                        break;

                    case 4:
                        sqlword += swq.Data.And(sqlword) + " StuCourse.UseState = 0 and (StuCourse.Lessons-StuCourse.ConsumeLessons+StuCourse.BackLessons) > 0";
                        break;
                }


                // OleDb binds parameters by position, not name, so each Add must follow the order
                // in which its placeholder appears: school before student.
                if (SchoolID > 0)
                {
                    sqlword += swq.Data.And(sqlword) + "StuCourse.PostSchoolID = @SchoolID";
                    comm.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }

                if (StudentID > 0)
                {
                    sqlword += swq.Data.And(sqlword) + "StuCourse.StudentID = @StudentID";
                    comm.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                }
                #endregion

                // The fixed conditions keep only bill items of product type 1 that are linked both
                // ways to their package. BillItem_TotalFee adds Discount: unit price 100, amount 3
                // and discount -50 gives 250, so a reduction must be stored as a negative number.
                sqlword = @"Select 
                            BillItem.BillID, 
                            BillItem.ProductType, 
                            BillItem.ProductID, 
                            BillItem.ProductName, 
                            BillItem.UnitPrice as BillItem_UnitPrice, 
                            BillItem.Amount, 
                            BillItem.Discount, 

                            BillItem.ServiceID, 
                            BillItem.ServiceState, 
                            BillItem.QType, 
                            BillItem.ServiceStart, 
                            BillItem.ServiceEnd,
                            (BillItem.UnitPrice * BillItem.Amount + BillItem.Discount) as BillItem_TotalFee,
                            StuCourse.*

                            from BillItem,StuCourse
                            where 
                            StuCourse.StuCourseID = BillItem.ServiceID
                            and StuCourse.BillItemID = BillItem.BillItemID
                            and BillItem.ProductType = 1 " + (string.IsNullOrEmpty(sqlword) ? "" : " and " + sqlword) + " order by StuCourse.StuCourseID desc";
                comm.CommandText = sqlword;

                // The connection is disposed when the using block ends, so Pager.accRecord must
                // finish reading before the table is returned.
                return Pager.accRecord(comm, record);
            }
        }

        /// <summary>
        /// Puts the student, module and chosen type into URL parameters for Go, so the filter
        /// travels in the query string and Page_Load reapplies it from "type".
        /// </summary>
        protected void btnSearch_Click(object sender, EventArgs e)
        {
            UrlParameters parameters = new UrlParameters();
            parameters.Add("StudentID", Request.QueryString["StudentID"]);
            parameters.Add("Module", (int)ModuleType);
            parameters.Add("type", ddlType.SelectedValue);
            parameters.Go();
        }
        /// <summary>
        /// The rights and page title depend on the module: Affairs needs the package-management
        /// right, and every other module needs the front-desk package-edit right.
        /// </summary>
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            switch (ModuleType)
            {
                case VELLEREN.ModuleType.Affairs:
                    CallPurviewGroup(PurviewGroup.教务管理权限);
                    CallPurview(Purviews.教务_教务_学员课时包管理);
                    Title = "从课时包退课时-教务";
                    break;
                default:
                    CallPurviewGroup(PurviewGroup.咨询报名权限);
                    CallPurview(Purviews.客服_前台文员_学员课时包编辑);
                    Title = "从课时包退课时-客服";
                    break;
            }
            // The row's data key goes to StuCourseManager.DeleteStuCourseTran, and the same number
            // is then used as an AttendID in the log lookup below.
            int StuCourseTransID = Convert.ToInt32(this.GridView1.DataKeys[e.RowIndex].Value);
            Kernel.StuCourseManager.DeleteStuCourseTran(StuCourseTransID);
            Bind();


            // Columns come back in select order, so info[1] is StudentName, info[2] AttendID and
            // info[3] LessonTimeID in the log text.
            List<object> info = pi.db.getValues("Select StuClass.StudentID,StuClass.StudentName,Attend.AttendID,Attend.LessonTimeID from Attend,StuClass where Attend.StuClassID = StuClass.StuClassID and Attend.AttendID = " + StuCourseTransID);
            swq.Web.InsertSysLog(string.Format("{0}老师删除了{1}同学的考勤记录，考勤号：{2}，排课号：{3}。", UserInfo.TrueName, info[1], info[2], info[3]), false, UserEvent.Delete);
        }
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            this.GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }
        /// <summary>
        /// Reads the edited row's controls and saves them through AttendManager.UpdateAttendTran.
        /// Lessons are read with a fallback of 0 passed to swq.Tools, and -1 fills the fifth
        /// argument, where StuLessons passes the package ID typed in the row.
        /// </summary>
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            System.Web.UI.WebControls.GridViewRow row = this.GridView1.Rows[e.RowIndex];
            int StuCourseTransID = Convert.ToInt32(this.GridView1.DataKeys[e.RowIndex].Value);
            TextBox tbxCurrentLessons = (TextBox)row.FindControl("tbxCurrentLessons");
            TextBox tbxPrice = (TextBox)row.FindControl("tbxPrice");
            DropDownList ddlAtStateID = (DropDownList)row.FindControl("ddlAtStateID");
            TextBox tbxRemark = (TextBox)row.FindControl("tbxRemark");
            decimal cl = swq.Tools.GetDecimal(tbxCurrentLessons.Text, 0);
            CheckBox cbxMakeUp = (CheckBox)row.FindControl("cbxMakeUp");
            Kernel.AttendManager.UpdateAttendTran(int.Parse(ddlAtStateID.SelectedItem.Value), cl, swq.Tools.GetDecimal(tbxPrice.Text), tbxRemark.Text.Trim(), -1, (cbxMakeUp.Checked ? 1 : 0), UserInfo.UserID, StuCourseTransID);
            // Edit mode is cleared before Bind, and the log lookup runs after the update, so it
            // reads the record as saved.
            this.GridView1.EditIndex = -1;

            Bind();

            List<object> info = pi.db.getValues("Select StuClass.StudentID,StuClass.StudentName,Attend.AttendID,Attend.LessonTimeID from Attend,StuClass where Attend.StuClassID = StuClass.StuClassID and Attend.AttendID = " + StuCourseTransID);
            swq.Web.InsertSysLog(string.Format("{0}老师编辑了{1}同学的考勤记录，考勤号：{2}，排课号：{3}。", UserInfo.TrueName, info[1], info[2], info[3]), false, UserEvent.Update);
        }
        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            // Cancelling only leaves edit mode; nothing is written.
            this.GridView1.EditIndex = -1;
            Bind();
        }
        /// <summary>
        /// 得到使用范围。
        /// </summary>
        public string GetUseScope(object UseScope)
        {
            // Maps UseScope codes 0 to 3 to their sharing labels; other codes give an empty
            // string. GetUseScopeStyle switches on the same codes, so a new code needs a case in
            // both.
            switch (swq.Data.GetInt32(UseScope, 0))
            {
                case 0:
                    return "独享";
                case 1:
                    return "同课享";
                case 2:
                    return "同价享";
                case 3:
                    return "共享";
                default:
                    return "";
            }
        }

        public string GetUseScopeStyle(object UseScope)
        {
            switch (swq.Data.GetInt32(UseScope, 0))
            {
                case 0:
                    return "label label-default mt-def-gx";
                case 1:
                    return "label label-success mt-def-gx1";
                case 2:
                    return "label label-danger  mt-def-gx2";
                case 3:
                    return "label label-danger mt-def-gx3";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Derives one display state from the row's columns and wraps its label in a span whose
        /// title lists the package's class names. StuClassID is cast directly, so it must arrive as
        /// a boxed int; a DBNull throws InvalidCastException.
        /// </summary>
        public string GetState(object StuClassID, object LockState, object UseState, object Remainder,object StuCourseID,object EndDate, DataTable dt)
        {
            int lock_state = swq.Data.GetInt32(LockState, 0);
            int use_state = swq.Data.GetInt32(UseState, 0);
            int remainder = swq.Data.GetInt32(Remainder, 0);
            int CourseID = swq.Data.GetInt32(StuCourseID, 0);
            int state = use_state;
            string strClassName = "";

            // Every row of dt with this StuCourseID adds its ClassName; with no match, the title
            // stays empty.
            DataRow[] DR2 = dt.Select("StuCourseID=" + CourseID);
            if (DR2.Length == 0)
            {
            }
            else
            {
                foreach (DataRow d in DR2)
                {
                    strClassName += "," + d["ClassName"];
                }
                // Each name was added with a leading comma, so Substring(1) drops the first one:
                // classes A and B build ",A,B" and end as "A,B". The result is HTML-encoded
                // because it sits inside a quoted attribute.
                strClassName = HttpUtility.HtmlEncode(strClassName.Substring(1));
            }
            // Later checks override earlier ones. UseState is the start; lessons left with
            // LockState 0 gives 2, none left gives 3, and UseState 0 with StuClassID 0 gives 4.
            // Example: UseState 0, LockState 1, 5 left and StuClassID 0 stays 0 through the first
            // two checks and ends as 4, "空闲中".
            if (remainder > 0 && lock_state == 0)
            {
                state = 2;
            }
            if (!(remainder > 0))
            {
                state = 3;
            }
            if (use_state == 0 && (int)StuClassID == 0)
            {
                state = 4;
            }

            switch (state)
            {
                case 0:
                    return $"<span title='{strClassName}'>备用中</span>";
                case 1:
                    return $"<span title='{strClassName}'>使用中</span>";
                case 2:
                    return $"<span title='{strClassName}'>已禁用</span>";
                case 3:
                    return $"<span title='{strClassName}'>已结束</span>";
                case 4:
                    return $"<span title='{strClassName}'>空闲中</span>";
                default:
                    return "";
            }
        }
        /// <summary>
        /// Picks the label's CSS classes with GetState's lessons-left and lock rules but without
        /// its StuClassID check. For example, UseState 0 and LockState 1 with lessons left gets the
        /// warning classes of state 0.
        /// </summary>
        public string GetStateStyle(object LockState, object UseState, object Remainder, object StuCourseID, object EndDate, DataTable dt)
        {
            int lock_state = swq.Data.GetInt32(LockState, 0);
            int use_state = swq.Data.GetInt32(UseState, 0);
            int remainder = swq.Data.GetInt32(Remainder, 0);
            int CourseID = swq.Data.GetInt32(StuCourseID, 0);
            int state = use_state;

            // The two conditions exclude each other, so their order does not change the result.
            if (!(remainder > 0))
            {
                state = 3;
            }
            if (remainder > 0 && lock_state == 0)
            {
                state = 2;
            }

            // State 4 is reached only when UseState itself is 4, because the code sets only 2 and
            // 3.
            switch (state)
            {
                case 0:
                    return "label label-warning mt-warning";
                case 1:
                    return "label label-success mt-success";
                case 2:
                    return "label label-default mt-default";
                case 3:
                    return "label label-default mt-default";
                case 4:
                    return "label label-warning mt-warning";
                default:
                    return "";
            }
        }

        protected void repCourse_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Header, footer and separator items carry no data row, so they are skipped.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                // A BillItemID in the query string highlights the package bought on that bill
                // item; when it is missing, 0 is used.
                int billitemid = int.Parse(Request.QueryString["BillItemID"] ?? "0");
                DataRowView dr = (DataRowView)e.Item.DataItem;
                int ItemID = (int)dr["BillItemID"];
                if (ItemID == billitemid)
                {
                    HtmlGenericControl item = ((HtmlGenericControl)e.Item.FindControl("kuai"));
                    item.Attributes["class"] = "kuai striking";
                }
               
                int UserID = (int)dr["UserID"];
                int SchoolID = (int)dr["PostSchoolID"];
                object InsertTime = dr["InsertTime"];
                bool del = false;
                bool edit = false;

                switch (this.ModuleType)
                {
                    case VELLEREN.ModuleType.Affairs:
                        // Delete and edit share one right check on the package's school and insert
                        // time with user 0, so both buttons show or both hide.
                        del = edit = IsPurview(0, SchoolID, InsertTime, Purviews.教务_教务_学员课时包管理);
                        break;
                    default:
                        del = edit = IsPurview(0, SchoolID, InsertTime, Purviews.客服_前台文员_学员课时包编辑);
                        break;
                }
                swq.Web.VisualButtons(e.Item, del, edit);
            }
        }
        /// <summary>
        /// Handles the repeater's Delete command. The right is checked again from the package's
        /// stored key data, not from which buttons were shown.
        /// </summary>
        protected void repCourse_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Delete")
            {
                int id = Convert.ToInt32(e.CommandArgument);
                db.PurviewKeyClass purviewKey = db.PurviewKey.GetPurviewKeyData(id, KeyName.StuCourseID);
                // Affairs checks the package-management right with user 0; other modules pass the
                // package's UserID, school and insert time with no named right.
                switch (this.ModuleType)
                {
                    case VELLEREN.ModuleType.Affairs:
                        CallPurview(0, purviewKey.SchoolID, purviewKey.InsertTime, Purviews.教务_教务_学员课时包管理);
                        break;
                    default:
                        CallPurview(purviewKey.UserID, purviewKey.SchoolID, purviewKey.InsertTime);
                        break;
                }
                // The delete comes after the check, and the page is rebound before the event is
                // logged.
                Kernel.StuCourseManager.DeleteStuCourseTran(id);
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }
        /// <summary>
        /// 取得日期。
        /// </summary>
        public static string GetDate(object sourceValue)
        {
            // DBNull or null gives an empty string. Otherwise the time part is dropped and the
            // date is printed with the current culture's short date pattern "d".
            if (Convert.IsDBNull(sourceValue) || sourceValue == null)
                return "";
            else
            {
                DateTime date = Convert.ToDateTime(sourceValue);
                date = date.Date;
                return date.ToString("d");
            }
        }
    }
}
