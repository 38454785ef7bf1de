/*
 * Manages manual point entries for the student given by the StudentID query string: listing them,
 * adding one with a reason, and editing or deleting past ones. Page_Load applies the purview of
 * the current module type. A request whose event argument equals "bind" triggers a rebind, and the
 * first request fills the school list and the grid. Bind reloads the student's name, balance and
 * school id before binding the grid. Edit and delete look up each record by KeyName.StuPointID for
 * a per-record purview check.
 */
namespace VELLEREN.Register
{
    #region Imports

    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.Data.OleDb;
    using System.Data;

    #endregion

    public partial class PointManage : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Label labStudentName;
        protected System.Web.UI.WebControls.Label labPoints;
        protected System.Web.UI.WebControls.DropDownList ddlSchool;
        protected System.Web.UI.WebControls.TextBox tbxPoints;
        protected System.Web.UI.WebControls.TextBox tbxRemark;
        protected System.Web.UI.WebControls.Button btnPost;
        protected System.Web.UI.WebControls.GridView GridView1;
        protected System.Web.UI.WebControls.Literal litPagerButton;
        protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Register and any unlisted ModuleType take the default branch. Affairs and Finance
            // each check their own group and purview.
            switch (ModuleType)
            {
                case ModuleType.Register:
                default:
                    //权限验证
                    CallPurviewGroup(PurviewGroup.咨询报名权限);
                    CallPurview(Purviews.客服_前台文员_学员积分增加);

                    Title = "积分管理-客服";
                    break;
                case ModuleType.Affairs:
                    //权限验证
                    CallPurviewGroup(PurviewGroup.教务管理权限);
                    CallPurview(Purviews.教务_教务_学员积分管理);

                    Title = "积分管理-教务";
                    break;
                case ModuleType.Finance:
                    //权限验证
                    CallPurviewGroup(PurviewGroup.财务管理权限);
                    CallPurview(Purviews.财务_财务_学员积分管理);

                    Title = "积分管理-财务";
                    break;
            }

            // The value is read from Request.Params under the key held in postEventArgumentID.
            // Only "bind" acts, and any other value is ignored. On a first request carrying
            // "bind", Bind runs twice.
            string cmd = Request.Params.Get(postEventArgumentID);
            if (!String.IsNullOrEmpty(cmd))
            {
                switch (cmd)
                {
                    case "bind":
                        Bind();
                        break;
                }
            }

            // The school list is filled only once, so a postback keeps the chosen school.
            if (!IsPostBack)
            {
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), " ");
                ddlSchool.DataBind();

                Bind();
            }
        }

        /// <summary>
        /// 绑定数据
        /// </summary>
        private void Bind()
        {
            // Rows[0] throws if the StudentID matches no student. The SchoolID cast needs a
            // non-null int.
            DataTable dt = db.Student.GetStudent(int.Parse(Request.QueryString["StudentID"]));
            labStudentName.Text = (string)dt.Rows[0]["StudentName"];
            labPoints.Text = dt.Rows[0]["Points"].ToString();

            // Stored in ViewState so the student's school is carried across postbacks with the
            // page.
            this.ViewState["SchoolID"] = (int)dt.Rows[0]["SchoolID"];

            // Up to 20 rows per page with AllShow set. The pager text is built from the same
            // record after the query.
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            record.AllShow = true;

            GridView1.DataSource = bind(record);
            GridView1.DataBind();

            litPagerButton.Text = Pager.PagerButton(record);
        }

        /// <summary>
        /// 绑定数据
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        private DataTable bind(VirtualRecord record)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();

                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;
                // Joins to Student for its SchoolID. Only entries whose student row exists are
                // listed, newest first by DateAndTime.
                cmd.CommandText = @"Select StuPoints.*,Student.SchoolID 
                        from StuPoints,Student
                        where StuPoints.StudentID = Student.StudentID and StuPoints.StudentID = " + int.Parse(Request.QueryString["StudentID"]) + @" order by StuPoints.DateAndTime desc";

                DataTable dt = Pager.accRecord(cmd, record);
                return dt;
            }
        }

        /// <summary>
        /// 添加记录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnPost_Click(object sender, EventArgs e)
        {
            Message M = new Message();
            if (ddlSchool.SelectedItem == null || !(int.Parse(ddlSchool.SelectedValue) > 0))
            {
                M.Add("请选择办理校区。");
            }
            // Only zero is rejected, so a negative value such as -10 passes and is recorded as
            // entered.
            if (swq.Tools.GetInt(tbxPoints.Text) == 0)
            {
                M.Add("积分不能为零！");
            }
            // A trimmed, non-empty reason is required.
            if (tbxRemark.Text.Trim() == "")
            {
                M.Add("请输入增加积分原因！");
            }

            if (M.CallValidate())
            {
                // The entry time is taken as text from cDateTime.Now at the moment of posting. The
                // current user is recorded with the school id and name.
                db.StuPoints.InsertStuPointTran(int.Parse(Request.QueryString["StudentID"]), swq.Tools.GetInt(tbxPoints.Text), cDateTime.Now.ToString(), tbxRemark.Text.Trim(), int.Parse(ddlSchool.SelectedValue), ddlSchool.SelectedItem.Text, UserInfo.UserID, UserInfo.TrueName);
                Bind();
            }
        }

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // Setting EditIndex and then rebinding renders that row with its edit template.
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }

        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = GridView1.Rows[e.RowIndex];
            int ID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

            // The record's owner, school and insert time are looked up by key, so the check does
            // not trust the grid's contents.
            db.PurviewKeyClass p = db.PurviewKey.GetPurviewKeyData(ID, KeyName.StuPointID);

            switch (ModuleType)
            {
                case ModuleType.Register:
                default:
                    CallPurview(p.UserID, p.SchoolID, p.InsertTime);
                    break;
                case ModuleType.Affairs:
                    CallPurview(0, p.SchoolID, p.InsertTime, Purviews.教务_教务_学员积分管理);
                    break;
                case ModuleType.Finance:
                    CallPurview(p.UserID, p.SchoolID, p.InsertTime, Purviews.财务_财务_学员积分管理);
                    break;
            }

            // The control ids must match the edit template. A missing control gives null and
            // throws when .Text is read.
            TextBox Points = (TextBox)row.FindControl("tbxPoints");
            TextBox Remark = (TextBox)row.FindControl("tbxRemark");
            TextBox DateAndTime = (TextBox)row.FindControl("tbxDateAndTime");

            // Unlike the exchange update, no editor is passed: only date text, points, trimmed
            // remark and id.
            bool res = db.StuPoints.UpdateStuPointTran(DateAndTime.Text.Trim(), swq.Tools.GetInt(Points.Text), Remark.Text.Trim(), ID);

            // On failure the row stays in edit mode and the grid is not rebound.
            if (res)
            {
                GridView1.EditIndex = -1;
                Bind();
                swq.Web.InsertSysLog(UserEvent.Update);
            }
        }

        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            // EditIndex -1 leaves edit mode, and the rebind restores the stored values.
            GridView1.EditIndex = -1;
            Bind();
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int ID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

            db.PurviewKeyClass p = db.PurviewKey.GetPurviewKeyData(ID, KeyName.StuPointID);

            switch (ModuleType)
            {
                case ModuleType.Register:
                default:
                    CallPurview(p.UserID, p.SchoolID, p.InsertTime);
                    break;
                case ModuleType.Affairs:
                    CallPurview(0, p.SchoolID, p.InsertTime, Purviews.教务_教务_学员积分管理);
                    break;
                case ModuleType.Finance:
                    CallPurview(p.UserID, p.SchoolID, p.InsertTime, Purviews.财务_财务_学员积分管理);
                    break;
            }

            // The grid is rebound and the delete is logged only when DeleteStuPointTran reports
            // success.
            if (db.StuPoints.DeleteStuPointTran(ID))
            {
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;

                int UserID = (int)drv["UserID"];
                int SchoolID = (int)drv["PostSchoolID"];
                DateTime time = (DateTime)drv["InsertTime"];
                bool EditPrem = false;

                // Register checks the row's creator, school and time. Affairs and Finance pass 0
                // and null, so only the school decides.
                switch (ModuleType)
                {
                    case ModuleType.Register:
                    default:
                        EditPrem = IsPurview(UserID, SchoolID, time);
                        break;
                    case ModuleType.Affairs:
                        EditPrem = IsPurview(0, SchoolID, null);
                        break;
                    case ModuleType.Finance:
                        EditPrem = IsPurview(0, SchoolID, null);
                        break;
                }

                // Hiding the buttons only affects display. The update and delete handlers repeat
                // their own purview checks.
                if (!EditPrem)
                {
                    swq.Web.VisualEditButtons(e.Row);
                    swq.Web.VisualDelButtons(e.Row);
                }

                // In the row being edited, the date box is disabled unless the user holds the
                // purview to change entry dates.
                if (swq.Web.IsEdit(e.Row))
                {
                    if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
                    {
                        TextBox dt = (TextBox)e.Row.FindControl("tbxDateAndTime");

                        dt.Enabled = false;
                    }
                }
            }
        }
    }
}
