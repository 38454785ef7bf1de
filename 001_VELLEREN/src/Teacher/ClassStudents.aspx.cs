/*
 * Lists the students of one class for a teacher, 20 rows per page. Page_Load checks the
 * permissions, restores the chosen filter mode from a cookie and then from the OrderMode query
 * string, and calls Bind. Bind returns without showing anything unless the current user is the
 * class's teacher or head teacher. It then has bind build an OleDb query whose WHERE clause
 * depends on the selected ddlOrderMode value. Changing the dropdown saves the choice in a cookie
 * and binds again.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Data;
using static VELLEREN.swq;
using static VELLEREN.swq.Web;
using static VELLEREN.swq.Data;

namespace VELLEREN.Teacher
{
    public partial class ClassStudents : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Both permission checks run on every request, postbacks included, before any data is
            // read.
            CallPurviewGroup(PurviewGroup.老师工作台权限);
            CallPurview(Purviews.教师_教师_查看我的班级);
            ReportServer1.RegListPrint();
            if (!IsPostBack)
            {
                hlkSMS.DataBind();
                ReportControl1.Location = 4;

                if (Request.Cookies["ClassStudents_Order"] != null)
                {
                    swq.Web.Selected(ddlOrderMode, Request.Cookies["ClassStudents_Order"].Value);
                }

                // The query string is applied after the cookie, so an OrderMode in the URL
                // overrides the saved choice.
                if (Request.QueryString["OrderMode"] != null)
                {
                    swq.Web.Selected(ddlOrderMode, Request.QueryString["OrderMode"]);
                }

                Bind();
            }
        }

        #region Bind
        private void Bind()
        {
            DataTable dtClass = db.Class.GetClass(int.Parse(Request.QueryString["ClassID"]));
            // The ClassID query value must parse as an integer. The list is shown only when the
            // class exists and the user matches its TeacherID or HeadTeacherID.
            if (dtClass.Rows.Count == 0
                || (UserInfo.UserID != (int)dtClass.Rows[0]["TeacherID"]
                && UserInfo.UserID != swq.Data.GetInt32(dtClass.Rows[0]["HeadTeacherID"], -1)))
            {
                //访问非法班级。
                return;
            }

            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            // The page query value is 1-based and the record index is 0-based. For example, page=3
            // gives index 2, and no page value gives index 0.
            record.CurrentPageIndex = int.Parse(Request.QueryString["page"] ?? "1") - 1;
            record.AllShow = true;

            GridView1.DataSource = bind(record, int.Parse(Request.QueryString["ClassID"]), int.Parse(ddlOrderMode.SelectedValue));
            GridView1.DataBind();

            litPagerButton.Text = Pager.PagerButton(record);

        }
        private DataTable bind(VirtualRecord record, int ClassID, int OrderByID)
        {
            using (OleDbConnection Conn = new OleDbConnection(db.ConnectionString))
            {
                Conn.Open();
                OleDbCommand Cmd = new OleDbCommand();
                Cmd.Connection = Conn;
                // Starting with the join condition keeps Where non-empty, so the statement built
                // below always gets a where clause.
                string Where = "StuClass.StudentID = Student.StudentID";

                if (ClassID > 0)
                {
                    Where += swq.Data.And(Where) + "StuClass.ClassID=@ClassID";
                    Cmd.Parameters.Add("@ClassID", OleDbType.Integer).Value = ClassID;
                }

                //排序
                string OrderByWhere = "";

                // Despite the name, each case adds a filter, not a sort. Mode 0 and any unknown
                // value keep ScStateID 1 or 2, mode 1 adds nothing, and mode 3 keeps states above
                // 2. Modes 4 and 5 compare against the current time with "<" and ">=".
                switch (OrderByID)
                {
                    case 0:
                    default:
                        OrderByWhere = "StuClass.ScStateID in(1,2)";
                        break;
                    case 1:
                        OrderByWhere = "";
                        break;
                    case 2:
                        OrderByWhere = "StuClass.ScStateID in(1,2)";
                        break;
                    case 3:
                        OrderByWhere = "StuClass.ScStateID > 2";
                        break;
                    case 4:
                        OrderByWhere = swq.Data.GetValidStuClass("@Now", true, "<");
                        // OleDb binds parameters by position. @ClassID is added first and also
                        // appears first in Where, so the two orders match.
                        Cmd.Parameters.Add("@Now", OleDbType.DBTimeStamp).Value=cDateTime.Now.ToString();
                        break;
                    case 5:
                        OrderByWhere = swq.Data.GetValidStuClass("@Now", true, ">=");
                        Cmd.Parameters.Add("@Now", OleDbType.DBTimeStamp).Value=cDateTime.Now.ToString();
                        break;
                }


                if (!string.IsNullOrEmpty(OrderByWhere))
                    Where += swq.Data.And(Where) + OrderByWhere;

                string Select = "Select StuClass.*,Student.ReCount,Student.Byname, Student.Sex, Student.StudentType, Student.SignInID, Student.MobileTel, Student.SignInSMS, Student.FingerState, Student.FingerCode, Student.LastAppLoginTime from StuClass,Student "
                          + (string.IsNullOrEmpty(Where) ? "" : " where " + Where);
                Cmd.CommandText = Select;
                // Pager.accRecord executes the command using the paging settings in record.
                DataTable Table = Pager.accRecord(Cmd, record);
                return Table;
            }
        }
        #endregion

        protected void GridView1_RowDataBound(Object sender, GridViewRowEventArgs e)
        {

            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // The row's CSS class is saved in the page-level currentClass so that onmouseout
                // can restore it.
                e.Row.Attributes.Add("onmouseover", "currentClass = this.className; this.className='mousebg';");
                e.Row.Attributes.Add("onmouseout", "this.className = currentClass;");
            }
        }

        protected void ddlOrderMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            Response.Cookies["ClassStudents_Order"].Value = ddlOrderMode.SelectedValue;
            // The cookie is read back in Page_Load, so the choice persists across visits.
            Response.Cookies["ClassStudents_Order"].Expires = DateTime.MaxValue;
            // Bind is called directly because Page_Load binds only on the first request, not on
            // postbacks.
            Bind();
        }


    }
}
