/*
 * Lets staff add manual point adjustments for a student, with a reason, and list, edit or delete
 * that student's adjustment records. Bind reads the student row, stores its SchoolID in ViewState
 * and binds the paged StuPoints history. The postback handlers and row binding check IsPurview
 * against that stored school. When the check fails, edit and delete are cancelled on the server
 * and their buttons are disabled in each row.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web;
using static VELLEREN.swq;

namespace VELLEREN.Affairs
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
            CallPurviewGroup(PurviewGroup.教务管理权限);
            CallPurview(Purviews.教务_教务_学员积分管理);
            if (!IsPostBack)
            {
                // Later postbacks do not run Bind on load, so the handlers rely on the SchoolID
                // that ViewState carried over.
                Bind();
            }
        }

        void Bind()
        {
            DataTable dt = db.Student.GetStudent(int.Parse(Request.QueryString["StudentID"]));
            labStudentName.Text = (string)dt.Rows[0]["StudentName"];
            labPoints.Text = dt.Rows[0]["Points"].ToString();
            // This must run before GridView1.DataBind below, because RowDataBound reads
            // ViewState["SchoolID"] for every row.
            this.ViewState["SchoolID"] = (int)dt.Rows[0]["SchoolID"];

            VirtualRecord vr = new VirtualRecord();
            vr.PageSize = 20;
            vr.CurrentPageIndex = int.Parse(Request.QueryString["page"] ?? "1") - 1;
            vr.AllShow = true;
            GridView1.DataSource = bind(vr);
            GridView1.DataBind();
            this.litPagerButton.Text = Pager.PagerButton(vr);
        }

        private DataTable bind(VirtualRecord record)
        {
            using (OleDbConnection conobj = new OleDbConnection(db.ConnectionString))
            {
                conobj.Open();
                OleDbCommand cmdobj = new OleDbCommand();
                cmdobj.Connection = conobj;
                // Lists only this student's records, newest first, and leaves paging to
                // Pager.accRecord.
                string strQuery = @"Select StuPoints.* 
                        from StuPoints
                        where StuPoints.StudentID = " + int.Parse(Request.QueryString["StudentID"]) + " order by StuPoints.DateAndTime desc";
                cmdobj.CommandText = strQuery;
                DataTable dt = Pager.accRecord(cmdobj, record);
                return dt;
            }
        }
        protected void btnPost_Click(object sender, EventArgs e)
        {
            Message message = new Message();
            // Only zero is rejected, so a negative value such as -20 passes and is recorded as a
            // deduction.
            if (swq.Tools.GetInt(tbxPoints.Text) == 0)
            {
                message.Add("积分不能为零！");
            }
            if (tbxRemark.Text.Trim() == "")
            {
                message.Add("请输入增加积分原因！");
            }
            if (message.CallValidate())
            {
                // The timestamp is passed as a string from cDateTime.Now and the reason is
                // trimmed.
                db.StuPoints.InsertStuPointsTran(int.Parse(Request.QueryString["StudentID"]), swq.Tools.GetInt(tbxPoints.Text), cDateTime.Now.ToString(), tbxRemark.Text.Trim(), UserInfo.UserID, UserInfo.TrueName); //插入积分记录表
                Bind();
            }
        }
        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            // The check runs before the row is read; e.Cancel with an early return writes nothing.
            if (!IsPurview(0, (int)ViewState["SchoolID"]))
            {
                e.Cancel = true;
                return;
            }
            GridViewRow row = GridView1.Rows[e.RowIndex];
            int PointsID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            TextBox tbxPoints = (TextBox)row.FindControl("tbxPoints");
            TextBox tbxRemark = (TextBox)row.FindControl("tbxRemark");
            // The update passes only the new points, the trimmed remark and the record ID, with no
            // operator details.
            bool b = db.StuPoints.UpdateStuPointsTran(swq.Tools.GetInt(tbxPoints.Text), tbxRemark.Text.Trim(), PointsID);
            if (b)
            {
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
            // Applies the same school check as updating, so a delete posted without the permission
            // is refused.
            if (!IsPurview(0, (int)ViewState["SchoolID"]))
            {
                e.Cancel = true;
                return;
            }
            int PointsID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            if (db.StuPoints.DeleteStuPointsTran(PointsID))
            {
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "currentClass = this.className; this.className='mousebg';");
                e.Row.Attributes.Add("onmouseout", "this.className = currentClass;");

                DataRowView row = (DataRowView)e.Row.DataItem;
              
                int schoolID = (int)ViewState["SchoolID"];
                // The buttons are disabled for display only; the handlers above still run their
                // own check.
                if (!IsPurview(0, schoolID))
                {
                    LinkButton lbnEdit = (LinkButton)e.Row.FindControl("lbnEdit");
                    HtmlContainerControl divEdit = (HtmlContainerControl)e.Row.FindControl("divEdit");
                    lbnEdit.Enabled = false;
                    lbnEdit.CssClass = "enabled_false";
                    divEdit.Attributes["class"] = "lab_button_sub disabled";
                    LinkButton lbnDelete = (LinkButton)e.Row.FindControl("lbnDelete");
                    HtmlContainerControl divDelete = (HtmlContainerControl)e.Row.FindControl("divDelete");
                    lbnDelete.Enabled = false;
                    lbnDelete.CssClass = "enabled_false";
                    // Clearing OnClientClick keeps any client script off the disabled delete link.
                    lbnDelete.OnClientClick = "";
                    divDelete.Attributes["class"] = "lab_button_sub disabled";
                }
            }
        }
    }
}
