/*
 * Shows how self sign-in currently sees one student. It prints whether automatic attendance is
 * switched on (swq.AutoPPAttend). It gets a sign-in manager from
 * Kernel.SignInClass.GetSignInManager for the user's school, the current time and the student.
 * Each of the manager's items becomes a row of the tabLD table, and its dtOneClass table is bound
 * to a grid. Bind runs on first load when StudentID is in the query string, or on btnShow with a
 * non-blank textbox.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Web.Services;

namespace VELLEREN.Admin_Tools
{
    public partial class ShowStudentAttend : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_管理员工具);

            // Clicking the textbox calls the client-side StudentBox function.
            tbxStudentID.Attributes.Add("onclick", "javascript:void(StudentBox());");
            if (!IsPostBack)
            {
                if (!string.IsNullOrEmpty(Request.QueryString["StudentID"]))
                {
                    tbxStudentID.Text = Request.QueryString["StudentID"];
                    Bind();
                }
            }
        }

        protected void btnShow_Click(object sender, EventArgs e)
        {
            // Blank input is skipped, but non-numeric text still reaches int.Parse in Bind and
            // throws.
            if (tbxStudentID.Text.Trim() != "")
            {
                Bind();
            }
        }

        /// <summary>
        /// 绑定数据
        /// </summary>
        private void Bind()
        {
            labState.Text = swq.AutoPPAttend ? "开启" : "关闭";

            int studentID = int.Parse(tbxStudentID.Text);
            // This local hides the db class; that class is reached through VELLEREN.db below.
            VELLEREN.Kernel.SelfSignInManager db = VELLEREN.Kernel.SignInClass.GetSignInManager(UserInfo.SchoolID, 0, -1, cDateTime.Now.ToString(), studentID);
            // The header row is added to tabLD after its sixth cell. The last three cells are
            // added to the same row object afterwards, so the header still shows all nine columns.
            TableRow tr = new TableRow();
            TableCell tc = new TableCell();
            tc.Text = "班号";
            tr.Cells.Add(tc);
            tc = new TableCell();
            tc.Text = "排课号";
            tr.Cells.Add(tc);
            tc = new TableCell();
            tc.Text = "上课时段";
            tr.Cells.Add(tc);
            tc = new TableCell();
            tc.Text = "已考勤";
            tr.Cells.Add(tc);
            tc = new TableCell();
            tc.Text = "课时已满";
            tr.Cells.Add(tc);
            tc = new TableCell();
            tc.Text = "本次课时";
            tr.Cells.Add(tc);
            tabLD.Rows.Add(tr);
            tc = new TableCell();
            tc.Text = "签退时间";
            tr.Cells.Add(tc);
            tc = new TableCell();
            tc.Text = "一对一";
            tr.Cells.Add(tc);
            tc = new TableCell();
            tc.Text = "考勤触发排课";
            tr.Cells.Add(tc);
            // Each item gives one row, with cells in the same order as the header.
            foreach (SignInRows.Item Item in db.Items)
            {
                tr = new TableRow();
                tc = new TableCell();
                tc.Text = Item.ClassID.ToString();
                tr.Cells.Add(tc);
                tc = new TableCell();
                tc.Text = Item.LessonDegreeID.ToString();
                tr.Cells.Add(tc);
                tc = new TableCell();
                tc.Text = Item.StartDate.ToString("HH:mm") + "-" + Item.EndDate.ToString("HH:mm");
                tr.Cells.Add(tc);
                tc = new TableCell();
                tc.Text = Item.Attended.ToString();
                tr.Cells.Add(tc);
                tc = new TableCell();
                tc.Text = Item.Full.ToString();
                tr.Cells.Add(tc);
                tc = new TableCell();
                tc.Text = Item.Lessons.ToString();
                tr.Cells.Add(tc);
                tc = new TableCell();
                // A sign-out time is printed only when SignOut holds a DateTime; any other value
                // leaves the cell blank.
                tc.Text = Item.SignOut is DateTime ? ((DateTime)Item.SignOut).ToString("HH:mm") : "";
                tr.Cells.Add(tc);
                tc = new TableCell();
                tc.Text = Item.OneVOne.ToString();
                tr.Cells.Add(tc);
                tc = new TableCell();
                tc.Text = Item.AttendLD.ToString();
                tr.Cells.Add(tc);
                tabLD.Rows.Add(tr);
            }
            // The manager's dtOneClass table fills the second grid under the item table.
            gvStuClass.DataSource = db.dtOneClass;
            gvStuClass.DataBind();
        }
    }
}
