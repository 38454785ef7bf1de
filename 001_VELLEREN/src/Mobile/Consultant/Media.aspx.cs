/*
 * Lists advertising media records in pages of 20 and lets the user add, rename, lock or unlock,
 * and delete them inline. Rows with LockState 1 are the only ones shown when swq.LockedVisible is
 * false. Bind builds a VirtualRecord from the "page" query value, bind runs the query through
 * Pager.accRecord, and Pager.PagerButton renders the pager from the same record. The
 * ViewState-backed id names the row being edited; ItemDataBound uses it to switch panels and
 * disables deleting MediaID 1. Each successful change removes the caMedia cache entry.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.OleDb;
using System.Data.SqlClient;
using VELLEREN.Mobile.User_Col;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Mobile.Consultant
{
    public class Media : VELLEREN.m.autoUserInfo
    {
        protected HtmlLink mobileCss;
        protected HtmlForm Form1;
        protected col_Header col_Header1;
        protected TextBox tbxMediaName;
        protected Button btnAdd;
        protected Repeater repBlock;
        protected Literal litPagerButton;

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.咨询报名权限);
            CallPurview(Purviews.客服_顾问管理者_广告媒体设置);

            // Only the first load binds here; each postback handler calls Bind itself.
            if (!IsPostBack)
            {
                Bind();
            }
        }

        public int id 
        {
            set { ViewState["id"] = value; }
            // A missing ViewState entry reads as -1, meaning no row is in edit mode; because the
            // value is held in ViewState, it survives postbacks.
            get { return Convert.ToInt32(ViewState["id"] == null ? "-1" : ViewState["id"]); }
        }
        /// <summary>
        /// Edit and Cancel only change id, while Update and Delete use the media ID in
        /// CommandArgument. Bind runs at the end for every command, so the panels follow the
        /// current id.
        /// </summary>
        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Edit")
            {
                id = int.Parse(e.CommandArgument.ToString());
            }
            else if (e.CommandName == "Cancel")
            {
                id = -1;
            }
            else if (e.CommandName == "Update")
            {
                int tmpMediaID = Convert.ToInt32(e.CommandArgument);
                // This local variable hides the page field of the same name and holds the row's
                // own edit box.
                TextBox tbxMediaName = (TextBox)e.Item.FindControl("tbxMediaName");
                DropDownList ddlLockState = (DropDownList)e.Item.FindControl("ddlLockState");
                bool flag = db.Media.UpdateMediaTran(tbxMediaName.Text.Trim(), int.Parse(ddlLockState.SelectedValue), tmpMediaID);
                if (flag)
                {
                    // The row leaves edit mode only when the update succeeds; on failure its edit
                    // panel stays open.
                    id = -1;
                    swq.Cache.RemoveCache("caMedia");
                    Bind();
                    swq.Web.InsertSysLog(UserEvent.Update);
                }
            }
            else if (e.CommandName == "Delete")
            {
                int mediaID = Convert.ToInt32(e.CommandArgument);
                if (db.Media.DeleteMediaTran(mediaID))
                {
                    id = -1;
                    swq.Cache.RemoveCache("caMedia");
                    Bind();
                    swq.Web.InsertSysLog(UserEvent.Delete);
                }
            }
            Bind();
        }
        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if ((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem))
            {
                DataRowView dr = (DataRowView)e.Item.DataItem;
                string rmediaid = dr["MediaID"].ToString();
                // IDs are compared as strings: with id 3, the row whose MediaID is 3 shows plEdit
                // and the other rows show plItem.
                if (rmediaid != id.ToString())
                {
                    ((Panel)e.Item.FindControl("plItem")).Visible = true;
                    ((Panel)e.Item.FindControl("plEdit")).Visible = false;
                }
                else
                {
                    ((Panel)e.Item.FindControl("plItem")).Visible = false;
                    ((Panel)e.Item.FindControl("plEdit")).Visible = true;
                }

                DataRowView drv = (DataRowView)e.Item.DataItem;
                // The row with MediaID 1 keeps a disabled delete button and a disabled style. The
                // cast requires the column to hold an int.
                if ((int)drv["MediaID"] == 1)
                {
                    LinkButton lbnDelete = (LinkButton)e.Item.FindControl("lbnDelete");
                    HtmlContainerControl controlDelete = (HtmlContainerControl)e.Item.FindControl("divDelete");
                    lbnDelete.Enabled = false;
                    controlDelete.Attributes["class"] = "lab_button disabled";
                }
            }
        }
        #region BIND

        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            // The page index is zero-based, so ?page=2 gives 1 and no page value gives 0.
            record.CurrentPageIndex = int.Parse(Request.QueryString["page"] ?? "1") - 1;
            record.AllShow = true;
            record.Mobile = swq.Mobile;

            repBlock.DataSource = bind(record);
            repBlock.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }
        private DataTable bind(VirtualRecord record)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                using (OleDbCommand comm = new OleDbCommand())
                {
                    comm.Connection = conn;
                    // Locked media are hidden unless swq.LockedVisible is true; both cases are
                    // ordered by Orders ascending.
                    comm.CommandText = "Select * from Media" + (swq.LockedVisible ? "" : " where Media.LockState = 1 ") + " order by Orders asc";
                    DataTable table = Pager.accRecord(comm, record);

                    return table;
                }

            }
        }
        #endregion

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            // Only an empty box is rejected; any other text, including spaces, is inserted as
            // typed.
            if (tbxMediaName.Text != "")
            {
                bool flag = db.Media.InsertMediaTran(tbxMediaName.Text);
                if (flag)
                {
                    // After a successful insert, the cached media data is dropped and the list is
                    // rebound before the input is cleared.
                    swq.Cache.RemoveCache("caMedia");
                    Bind();
                    tbxMediaName.Text = "";
                }
            }
            else
            {
                Message.Show(Rs.Messages.名称不能空, true);
            }
        }
    }
}
