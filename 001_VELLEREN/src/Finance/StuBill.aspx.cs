/*
 * Lists a student's bills, lets permitted users delete them, and opens a bill's line items under
 * its row. Bind loads the bills for StudentID and preselects the row whose key matches BillID.
 * Selecting a row loads its items into gvItems, switches the row icons and registers a
 * CreateSubMenu script. ViewState lastIndex holds the open row index, which the select handler and
 * the delete handler both update.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Web.UI.WebControls;
using VELLEREN;
using static VELLEREN.db;
using static VELLEREN.swq;


namespace VELLEREN.Finance
{
    public partial class StuBill : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.财务管理权限);
            // This registration sits outside the IsPostBack check, so it runs on every request.
            ReportServer1.RegConfirm(ReportClass.Bill_DefaultID(), "消费单");
            if (!IsPostBack)
            {

                Bind();
            }

        }

   

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            long id = System.Convert.ToInt64(GridView1.DataKeys[e.NewEditIndex].Value);
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            long id = System.Convert.ToInt64(GridView1.DataKeys[e.RowIndex].Value);
            if (Bill.DeleteBillTran(id))
            {
                Bind();
                // A delete shifts the row indexes, so the remembered open row is cleared rather
                // than left pointing at a different bill.
                ViewState["lastIndex"] = null;
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }

        private void Bind()
        {

            DataTable dt = Bill.GetBills(swq.Tools.GetInt(Request.QueryString["StudentID"]));

            GridView1.DataSource = dt;
            GridView1.DataBind();
            // BillID is compared as text with each row's key. The first match becomes the selected
            // row, and the grid is bound again so the selection shows.
            if (Request.QueryString["BillID"] != null)
            {
                for (int i = 0; i < GridView1.Rows.Count; i++)
                {
                    if (GridView1.DataKeys[i].Value.ToString() == Request.QueryString["BillID"])
                    {
                        GridView1.SelectedIndex = i;
                        GridView1.DataBind();
                        break;
                    }
                }
            }
        }

        #region 常规应用

        protected void GridView1_RowDataBound(Object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "currentClass = this.className; this.className='mousebg';");
                e.Row.Attributes.Add("onmouseout", "this.className = currentClass;");

                DataRowView dr = (DataRowView)e.Row.DataItem;
                int userId = (int)dr["UserID"];
                int postSchoolID = (int)dr["PostSchoolID"];

                // Edit and delete buttons are hidden on a row unless the user holds 财务_财务_学员消费管理
                // for that bill's post school.
                bool te = IsPurview(0,postSchoolID, null,Purviews.财务_财务_学员消费管理);
                if (!te)
                {
                    swq.Web.VisualEditButtons(e.Row);
                    swq.Web.VisualDelButtons(e.Row);
                }
            }
        }


        #endregion

        /// <summary>
        /// Works as an open and close toggle with three cases. With no open row, the clicked row
        /// opens. With a different row open, that row closes and the clicked one opens. Clicking
        /// the open row closes it and clears lastIndex. gvItems is reloaded in every case, closing
        /// included.
        /// </summary>
        protected void GridView1_SelectedIndexChanging(object sender, GridViewSelectEventArgs e)
        {
            long id = System.Convert.ToInt64(GridView1.DataKeys[e.NewSelectedIndex].Value);
            gvItems.DataSource=Bill.GetBillItems(id);
            gvItems.DataBind();


            if (ViewState["lastIndex"] is int)
            {
                int lastIndex = (int)ViewState["lastIndex"];
                if (lastIndex != e.NewSelectedIndex)
                {
                    ImageButton imgb = (ImageButton)GridView1.Rows[lastIndex].FindControl("ibnSelect");
                    imgb.ImageUrl = accTheme("node_close.gif");

                    imgb = (ImageButton)GridView1.Rows[e.NewSelectedIndex].FindControl("ibnSelect");
                    imgb.ImageUrl = accTheme("node_open.gif");

                    ViewState["lastIndex"] = e.NewSelectedIndex;
                    // CreateSubMenu receives a row number counted from 1 and the column count, so
                    // index 0 in a 6-column grid registers CreateSubMenu(1,6).
                    ScriptManager.RegisterStartupScript(Page, typeof(string), "js", string.Format("CreateSubMenu({0},{1})", e.NewSelectedIndex + 1, GridView1.Columns.Count), true);
                }
                else
                {
                    ImageButton imgb = (ImageButton)GridView1.Rows[lastIndex].FindControl("ibnSelect");
                    imgb.ImageUrl = accTheme("node_close.gif");
                    ViewState["lastIndex"] = null;
                }
            }
            else
            {
                ImageButton imgb = (ImageButton)GridView1.Rows[e.NewSelectedIndex].FindControl("ibnSelect");
                imgb.ImageUrl = accTheme("node_open.gif");

                ViewState["lastIndex"] = e.NewSelectedIndex;
                ScriptManager.RegisterStartupScript(Page, typeof(string), "js", string.Format("CreateSubMenu({0},{1})", e.NewSelectedIndex + 1, GridView1.Columns.Count), true);

            }

            // Cancelling leaves GridView1's SelectedIndex unchanged, so the open state lives only
            // in lastIndex and the icons.
            e.Cancel = true;

        }

        protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
        {
        }
    }
}
