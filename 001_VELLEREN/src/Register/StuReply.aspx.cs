/*
 * Shows and edits the follow-up notes recorded for one student. On first load, Page_Load binds the
 * school list, the student record through BindSubject and the paged notes through Bind.
 * BindSubject also keeps the student's SchoolID in view state for later permission checks. Adding
 * and editing a note rebind both views, deleting reloads the page, and edit and delete first
 * confirm through IsAllowReply that the note belongs to this student and that the user may change
 * it.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using VELLEREN.Register;
using VELLEREN.SMS;
using seltevio = VELLEREN.swq;
using Rs = VELLEREN.SafeConverter;


namespace VELLEREN.Register
{
    public partial class StuReply : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            switch (this.ModuleType)
            {
                case VELLEREN.ModuleType.Register: CallPurviewGroup(PurviewGroup.咨询报名权限); break;
                case VELLEREN.ModuleType.Affairs: CallPurviewGroup(PurviewGroup.教务管理权限); break;
                case VELLEREN.ModuleType.Teacher: CallPurviewGroup(PurviewGroup.老师工作台权限); break;
                case VELLEREN.ModuleType.Finance: CallPurviewGroup(PurviewGroup.财务管理权限); break;
            }
            seltevio.JScript.wpCalendar();
            // Focusing the next-reply date box opens the calendar script registered by wpCalendar
            // on the line above.
            tbxNextReplyDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            if (!IsPostBack)
            {
                ddlSchool.DataSource = seltevio.Cache.Fill(seltevio.Cache.GetSchool(), " ");
                ddlSchool.DataBind();
                BindSubject();
                Bind();

                tbxDateAndTime.Text = cDateTime.Now.ToString();
                SetNowDateTime(tbxDateAndTime.Text);
            }

            // Runs on every request, postbacks included, so the entry date box stays locked for
            // users without the permission.
            if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
            {
                tbxDateAndTime.Enabled = false;
            }

        }

        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();

            record.PageSize = 20;
            // Notes are sorted oldest first and the pager opens on the last page, so the newest
            // notes show by default.
            record.CurrentPageDefalut = CurrentPageDefalut.Last;

            DataList1.DataSource = bind(record, int.Parse(Request.QueryString["StudentID"]));
            DataList1.DataBind();

            litPagerButton.Text = Pager.PagerButton(record);

        }

        private DataTable bind(VirtualRecord record, int StudentID)
        {
            using (System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(db.ConnectionString))
            {
                conn.Open();

                System.Data.OleDb.OleDbCommand comm = new System.Data.OleDb.OleDbCommand();
                comm.Connection = conn;

                comm.CommandText = "Select * from StuReply where StudentID = @StudentID order by DateAndTime asc";

                // OleDb passes parameters by position, not by name, so they must be added in the
                // order they appear in the SQL.
                comm.Parameters.Add("@StudentID", System.Data.OleDb.OleDbType.Integer).Value = StudentID;

                DataTable dt = Pager.accRecord(comm, record);

                return dt;
            }
        }

        private bool IsAllowReply(int rid)
        {
            using (System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(db.ConnectionString))
            {
                conn.Open();

                System.Data.OleDb.OleDbCommand comm = new System.Data.OleDb.OleDbCommand();
                comm.Connection = conn;
                // The key column comes from DataList1.DataKeyField; because the StudentID is also
                // required, a note id from another student finds no row and the method returns
                // false.
                comm.CommandText = "Select UserID, InsertTime from StuReply where " + DataList1.DataKeyField + " = @ID and StudentID = @StudentID";
                comm.Parameters.Add("@ID", System.Data.OleDb.OleDbType.Integer).Value = rid;
                comm.Parameters.Add("@StudentID", System.Data.OleDb.OleDbType.Integer).Value = int.Parse(Request.QueryString["StudentID"]);

                DataTable dt = new DataTable();
                new System.Data.OleDb.OleDbDataAdapter(comm).Fill(dt);
                if (dt.Rows.Count == 0) return false;

                int userid = (int)dt.Rows[0]["UserID"];
                object dtime = (DateTime)dt.Rows[0]["InsertTime"];
                // Admins are checked with user 0 and no time, the same substitution
                // DataList1_ItemDataBound makes when deciding which links to show.
                if (UserInfo.UserGroupContains(GroupID.Admin))
                {
                    userid = 0;
                    dtime = null;
                }
                // SchoolID comes from view state set by BindSubject, so BindSubject must have run
                // on first load.
                return IsPurview(userid, (int)this.ViewState["SchoolID"], dtime);
            }
        }

        private void BindSubject()
        {
            DataTable dt = db.Student.GetStudent(seltevio.Tools.GetInt(Request.QueryString["StudentID"]));
            // Rows[0] assumes the student exists; an unknown StudentID throws here.
            ViewState["SchoolID"] = (int)dt.Rows[0]["SchoolID"];
            fvSubject.DataSource = dt;
            fvSubject.DataBind();

        }

        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            Message info = new Message();

            if (tbxDateAndTime.Text.Trim() == "") { info.Add(Rs.Messages.请输入日期); }
            if (tbxContent.Text.Trim() == "") { info.Add(Rs.Messages.请输入内容); }

            if (info.CallValidate())
            {
                // VerifyPost runs only after both fields pass validation and before the insert.
                VerifyPost();

                db.Student.InsertStuReplyTran(int.Parse(Request.QueryString["StudentID"]), GetNowDateTime(tbxDateAndTime.Text),
                                                tbxContent.Text, int.Parse(ddlSchool.SelectedValue),
                                                ddlSchool.SelectedItem.Text, UserInfo.UserID, UserInfo.TrueName, tbxNextReplyDate.Text);

                // Both views are rebound so the new note appears, and the content box is emptied
                // for the next entry.
                Bind();
                BindSubject();
                tbxContent.Text = "";
            }

        }



        protected void DataList1_EditCommand(object source, DataListCommandEventArgs e)
        {
            // Edit mode shows only after rebinding, and BindSubject is repeated so the student
            // view stays filled.
            DataList1.EditItemIndex = e.Item.ItemIndex;
            Bind();
            BindSubject();
        }

        protected void DataList1_ItemCommand(object source, DataListCommandEventArgs e)
        {
            if (e.CommandName == "Delete")
            {
                int rid = System.Convert.ToInt32(DataList1.DataKeys[e.Item.ItemIndex]);
                if (!IsAllowReply(rid)) return;

                bool deleted = db.Student.DeleteStuReplyTran(rid);
                if (deleted)
                {
                    // Redirecting to the same URL reloads the page with a fresh GET, so a browser
                    // refresh does not repeat the delete postback.
                    Response.Redirect(Request.Url.PathAndQuery);
                }
            }
        }

        protected void DataList1_ItemDataBound(object sender, DataListItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.EditItem)
            {
                System.Web.UI.WebControls.DropDownList ddl = (System.Web.UI.WebControls.DropDownList)e.Item.FindControl("ddlStatus");
                System.Web.UI.WebControls.TextBox dt = (System.Web.UI.WebControls.TextBox)e.Item.FindControl("dtime");

                // The edit row's date box follows the same permission as the entry date box in
                // Page_Load.
                if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
                {
                    dt.Enabled = false;
                }
            }

            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                DataRowView dr = (DataRowView)e.Item.DataItem;
                int userid = (int)dr["UserID"];
                int schoolid = (int)this.ViewState["SchoolID"];
                object dtime = (DateTime)dr["InsertTime"];

                if (UserInfo.UserGroupContains(GroupID.Admin))
                {
                    userid = 0;
                    dtime = null;
                }

                // Both flags use the same check; a failing isAllow hides the Edit link, and a
                // failing isAccess hides the Delete link and clears its client click script.
                bool isAllow = IsPurview(userid, schoolid, dtime);
                bool isAccess = IsPurview(userid, schoolid, dtime);

                if (!isAllow)
                {
                    System.Web.UI.WebControls.LinkButton lbn = (System.Web.UI.WebControls.LinkButton)e.Item.FindControl("lbnEdit");
                    lbn.Visible = false;
                }

                if (!isAccess)
                {
                    System.Web.UI.WebControls.LinkButton lbn = (System.Web.UI.WebControls.LinkButton)e.Item.FindControl("lbnDelete");
                    lbn.Visible = false;
                    lbn.OnClientClick = "";
                }
            }
        }

        protected void DataList1_CancelCommand(object source, DataListCommandEventArgs e)
        {
            DataList1.EditItemIndex = -1;
            Bind();
            BindSubject();
        }

        protected void DataList1_UpdateCommand(object source, DataListCommandEventArgs e)
        {
            System.Web.UI.WebControls.TextBox tbx = (System.Web.UI.WebControls.TextBox)e.Item.FindControl("tBody");
            System.Web.UI.WebControls.TextBox dtp = (System.Web.UI.WebControls.TextBox)e.Item.FindControl("dtime");
            int rid = System.Convert.ToInt32(DataList1.DataKeys[e.Item.ItemIndex]);
            // The update repeats the IsAllowReply check that Delete makes before changing the
            // note.
            if (!IsAllowReply(rid)) return;
            db.Student.UpdateStuReplyTran(dtp.Text, tbx.Text, rid);
            // EditItemIndex -1 returns the list to read mode before rebinding.
            DataList1.EditItemIndex = -1;
            Bind();
            BindSubject();
        }
    }
}
