/*
 * Shows one student's name, point balance and point history, and lets a teacher add, edit or
 * delete point entries. Each request first passes the teacher-workbench purview group check. The
 * student always comes from the StudentID query value, and the history page from the page query
 * value. Bind reloads the labels and a 20-row page of history after every change, so the grid
 * matches the database after each write. Rows whose UserID fails IsPurview have their edit and
 * delete buttons hidden, and the update and delete handlers repeat that check against the stored
 * entry before writing.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using static VELLEREN.swq;

namespace VELLEREN.Teacher
{
    public class PointsManage : autoUserInfo
    {
        protected HtmlHead Head1;
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected Label labStudentName;
        protected Label labPoints;
        protected TextBox tbxPoints;
        protected TextBox tbxRemark;
        protected Button btnPost;
        protected GridView GridView1;
        protected Literal litPagerButton;
        protected HtmlGenericControl __mt_labBack;
        protected HtmlInputButton Button1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every request, postbacks included, so no handler below can run without the
            // purview group check.
            CallPurviewGroup(PurviewGroup.老师工作台权限);
            if (!IsPostBack)
            {
                // Binding happens only on first load; every handler that changes data or EditIndex
                // calls Bind itself afterwards.
                Bind();
            }
        }

        private void Bind()
        {
            // StudentID must parse as an integer or int.Parse throws, and Rows[0] assumes the
            // student exists.
            DataTable dt = db.Student.GetStudent(int.Parse(Request.QueryString["StudentID"]));
            this.labStudentName.Text = (string)dt.Rows[0]["StudentName"];
            this.labPoints.Text = dt.Rows[0]["Points"].ToString();
            this.ViewState["SchoolID"] = (int)dt.Rows[0]["SchoolID"];

            VirtualRecord vRecord = new VirtualRecord();
            vRecord.PageSize = 20;
            // The query page is 1-based while CurrentPageIndex is 0-based: page=3 gives index 2,
            // and no page value gives index 0.
            vRecord.CurrentPageIndex = int.Parse(Request.QueryString["page"] ?? "1") - 1;
            vRecord.AllShow = true;

            // The same vRecord is passed to bind and then to PagerButton, so the grid rows and the
            // pager buttons are built from one paging state.
            GridView1.DataSource = bind(vRecord);
            GridView1.DataBind();
            this.litPagerButton.Text = Pager.PagerButton(vRecord);
        }

        private DataTable bind(VirtualRecord record)
        {
            using (OleDbConnection cn = new OleDbConnection(db.ConnectionString))
            {
                cn.Open();
                OleDbCommand cm = new OleDbCommand();
                cm.Connection = cn;
                string sql;
                // History is listed newest first; StudentID is parsed to an int before it is
                // concatenated, so a non-numeric value throws here rather than becoming part of
                // the SQL text.
                sql = @"Select StuPoints.* 
                        from StuPoints
                        where StuPoints.StudentID = " + int.Parse(Request.QueryString["StudentID"]) + " order by StuPoints.DateAndTime desc";
                cm.CommandText = sql;
                DataTable dt = Pager.accRecord(cm, record);
                return dt;
            }
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
            Message Msgbox = new Message();
            // Only zero is rejected here, so any other integer, negative ones included, passes
            // this check.
            if (swq.Tools.GetInt(this.tbxPoints.Text) == 0)
            {
                Msgbox.Add("积分不能为零！");
            }
            if (tbxRemark.Text.Trim() == "")
            {
                Msgbox.Add("请输入增加积分原因！");
            }
            // Both checks add to the same Message before CallValidate decides, and the insert runs
            // only when it returns true.
            if (Msgbox.CallValidate())
            {
                // Stores the current time as text with the trimmed remark and the acting user's ID
                // and name, then rebinds so the balance label and the list both refresh.
                db.StuPoints.InsertStuPointsTran(int.Parse(Request.QueryString["StudentID"]),swq.Tools.GetInt(this.tbxPoints.Text), cDateTime.Now.ToString(), tbxRemark.Text.Trim(), UserInfo.UserID, UserInfo.TrueName);
                Bind();
            }
        }

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // The grid is not rebound on postback, so setting EditIndex has no effect until Bind
            // runs again.
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = GridView1.Rows[(e.RowIndex)];
            int StuPointsID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            // The owner is read from the stored StuPoints row by its key, not from the grid, and
            // the update is cancelled when IsPurview fails for that owner.
            if (!IsPurview(Convert.ToInt32(db.GetValue("StuPoints", "UserID", "StuPointID", StuPointsID)), 0, null))
            {
                e.Cancel = true;
                return;
            }
            // These are the row's edit-template boxes, separate from the page-level tbxPoints and
            // tbxRemark fields that have the same IDs.
            TextBox tbxPoints = (TextBox)row.FindControl("tbxPoints");
            TextBox tbxRemark = (TextBox)row.FindControl("tbxRemark");
            bool flag = db.StuPoints.UpdateStuPointsTran(swq.Tools.GetInt(tbxPoints.Text), tbxRemark.Text.Trim(), StuPointsID);
            if (flag)
            {
                // The row leaves edit mode only after a successful update; when the update returns
                // false it stays in edit mode and nothing is logged.
                GridView1.EditIndex = -1;
                Bind();
                swq.Web.InsertSysLog(UserEvent.Update);
            }
        }
        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            Bind();
        }
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // DataKeys holds the StuPointID of each row, which is used both for the owner lookup
            // and for the delete.
            int id = Convert.ToInt32(GridView1.DataKeys[(e.RowIndex)].Value);
            if (!IsPurview(Convert.ToInt32(db.GetValue("StuPoints", "UserID", "StuPointID", id)), 0, null))
            {
                e.Cancel = true;
                return;
            }

            bool flag = db.StuPoints.DeleteStuPointsTran(id);
            if (flag)
            {
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // The hover script saves the row's class in a page-wide currentClass variable and
                // restores it on mouse-out.
                e.Row.Attributes.Add("onmouseover", "currentClass = this.className; this.className='mousebg';");
                e.Row.Attributes.Add("onmouseout", "this.className = currentClass;");
                DataRowView drv = (DataRowView)e.Row.DataItem;
                // The cast assumes UserID is a non-null integer column; a DBNull value would throw
                // during binding.
                int UserID = (int)drv["UserID"];
                if (!IsPurview(UserID, 0, null))
                {
                    swq.Web.VisualEditButtons(e.Row);
                    swq.Web.VisualDelButtons(e.Row);
                }
            }
        }
    }
}
