/*
 * Shows one student's reply records as a paged, editable list and lets a teacher add a new reply
 * under the student's details. On the first load, Page_Load fills the student view (BindSubject)
 * and the list (Bind), then pre-fills the entry date. Each later command or submit redraws both
 * after it changes data. Paging comes from the "page" query value and the student from
 * "StudentID", which every handler reads again from the query string. Whether dates may be edited,
 * and which rows show Edit and Delete, depends on permission checks.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using Rs = VELLEREN.SafeConverter;
using static VELLEREN.swq;
using VELLEREN;



namespace VELLEREN.Teacher
{
    public class StuReply : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.FormView fvSubject;
        protected System.Web.UI.WebControls.DataList DataList1;
        protected System.Web.UI.WebControls.Literal litPagerButton;
        protected System.Web.UI.WebControls.TextBox tbxDateAndTime;
        protected System.Web.UI.WebControls.TextBox tbxContent;
        protected System.Web.UI.WebControls.TextBox tbxNextReplyDate;
        protected System.Web.UI.WebControls.Button btnSubmit;
        protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;





        protected void Page_Load(object sender, EventArgs e)
        {
            // The group check runs before anything is bound, on every request, postbacks included.
            CallPurviewGroup(PurviewGroup.老师工作台权限);
            JScript.wpCalendar();
            // Focusing the next-reply box opens the calendar registered on the line above.
            tbxNextReplyDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            if (!this.IsPostBack)
            {
                BindSubject();
                Bind();
                // The box is filled from cDateTime.Now only on first load, so a date the user
                // typed survives postbacks.
                tbxDateAndTime.Text = cDateTime.Now.ToString();
                SetNowDateTime(tbxDateAndTime.Text);

            }
            // This runs on postbacks too, so the date box stays disabled without the permission
            // even after rebinding.
            if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
            {
                tbxDateAndTime.Enabled = false;
            }
        }


        #region Sub

        /// <summary>
        /// Builds the 20-row page record and binds the list and pager. Every command handler calls
        /// it after changing the edit index or the data.
        /// </summary>
        private void Bind()
        {
            VirtualRecord _record = new VirtualRecord();
            _record.PageSize = 20;

            // The query page is 1-based and the record index 0-based: "?page=3" gives index 2, and
            // a missing value is treated as page 1 (index 0).
            _record.CurrentPageIndex = int.Parse(Request.QueryString["page"] ?? "1") - 1;

            // StudentID must be present and numeric here, because int.Parse is used.
            DataList1.DataSource = bind(_record, int.Parse(Request.QueryString["StudentID"]));
            DataList1.DataBind();

            litPagerButton.Text = Pager.PagerButton(_record);
        }

        /// <summary>
        /// Fetches the student's replies oldest first, as one page sized and positioned by the
        /// record. The connection is closed when the using block ends, after the pager has read the
        /// rows.
        /// </summary>
        private DataTable bind(VirtualRecord record, int StudentID)
        {

            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();

                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;
                cmd.CommandText = "Select * from StuReply where StudentID = @StudentID order by DateAndTime asc";
                // The student id is passed as a typed parameter rather than joined into the SQL
                // text.
                cmd.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;

                DataTable dt = Pager.accRecord(cmd, record);
                return dt;
            }

        }

        #endregion

        #region EventHandler
        /// <summary>
        /// Binds the student's header view and keeps SchoolID in ViewState for later requests. The
        /// student must exist, because the first row is read without a check.
        /// </summary>
        private void BindSubject()
        {

            DataTable datatable = db.Student.GetStudent(swq.Tools.GetInt(Request.QueryString["StudentID"]));
            this.ViewState["SchoolID"] = (int)datatable.Rows[0]["SchoolID"];
            fvSubject.DataSource = datatable;
            fvSubject.DataBind();

        }

        /// <summary>
        /// Both the date and the content must be non-blank. Only when msg.CallValidate() returns
        /// true is the reply saved, the list and header rebound, and the content box emptied.
        /// </summary>
        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            Message msg = new Message();
            if (tbxDateAndTime.Text.Trim() == "")
            {
                msg.Add(Rs.Messages.请输入日期);

            }
            if (tbxContent.Text.Trim() == "")
            {
                msg.Add(Rs.Messages.请输入内容);
            }
            if (msg.CallValidate())
            {
                VerifyPost();
                int studentID = int.Parse(Request.QueryString["StudentID"]);
                // The typed date goes through GetNowDateTime, which pairs with the SetNowDateTime
                // call made on first load.
                string dt = GetNowDateTime(tbxDateAndTime.Text);

                db.Student.InsertStuReplyTran(studentID, dt, tbxContent.Text, UserInfo.UserID, UserInfo.TrueName, tbxNextReplyDate.Text);

                Bind();
                BindSubject();

                tbxContent.Text = "";
            }


        }
        #endregion



        /// <summary>
        /// The DataList renders a row's edit template only on binding, so the index is set and then
        /// the list is rebound.
        /// </summary>
        protected void DataList1_EditCommand(object source, DataListCommandEventArgs e)
        {
            DataList1.EditItemIndex = e.Item.ItemIndex;
            Bind();
            BindSubject();
        }

        protected void DataList1_ItemCommand(object source, DataListCommandEventArgs e)
        {
            if (e.CommandName == "Delete")
            {
                // DataKeys holds each row's key in item order, so the clicked row's index gives
                // the record id.
                int id = Convert.ToInt32(DataList1.DataKeys[e.Item.ItemIndex]);
                bool deleted = db.Student.DeleteStuReplyTran(id);
                if (deleted)
                {
                    // Redirecting to the same path and query reloads the current page of the list;
                    // a failed delete leaves the page unchanged.
                    Response.Redirect(Request.Url.PathAndQuery);
                }
            }
        }

        protected void DataList1_ItemDataBound(object sender, DataListItemEventArgs e)
        {
            // In edit mode the row's date box follows the same permission rule as the entry date
            // box.
            if (e.Item.ItemType == ListItemType.EditItem)
            {
                DropDownList ddlStatus = (DropDownList)e.Item.FindControl("ddlStatus");
                TextBox dtime = (TextBox)e.Item.FindControl("dtime");
                if (!IsPurview(Purviews.其它_普通用户_允许修改录入日期))
                {
                    dtime.Enabled = false;
                }
            }
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                DataRowView rv = (DataRowView)e.Item.DataItem;
                int UserID = (int)rv["UserID"];
                DateTime InsertTime = (DateTime)rv["InsertTime"];

                // Each row's own author (UserID) and InsertTime decide whether its Edit and Delete
                // buttons stay visible.
                bool flag = IsPurview(UserID, 0, InsertTime);
                bool flag1 = IsPurview(UserID, 0, InsertTime);
                if (!flag)
                {
                    LinkButton l = (LinkButton)e.Item.FindControl("lbnEdit");
                    l.Visible = false;
                }
                if (!flag1)
                {
                    LinkButton l = (LinkButton)e.Item.FindControl("lbnDelete");
                    l.Visible = false;
                    // The client click script is cleared together with hiding the button.
                    l.OnClientClick = "";
                }

            }
        }

        protected void DataList1_CancelCommand(object source, DataListCommandEventArgs e)
        {
            // An index of -1 leaves edit mode.
            DataList1.EditItemIndex = -1;
            Bind();
            BindSubject();
        }

        protected void DataList1_UpdateCommand(object source, DataListCommandEventArgs e)
        {
            TextBox tBody = (TextBox)e.Item.FindControl("tBody");
            TextBox dtime = (TextBox)e.Item.FindControl("dtime");
            // The key is read before UpdateCommand rebinds the list, so it still matches the row
            // being saved.
            int cid = Convert.ToInt32(DataList1.DataKeys[e.Item.ItemIndex]);


            // 编辑框的内容前带着页面输出时的缩进（制表符），去掉后保存，原样保存不改内容
            db.Student.UpdateStuReplyTran(dtime.Text, tBody.Text.Trim(), cid);


            DataList1.EditItemIndex = -1;
            Bind();
            BindSubject();
        }

    }
}
