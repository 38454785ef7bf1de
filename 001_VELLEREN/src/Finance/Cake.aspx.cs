/*
 * Records per-user money and ratio entries against one bill item and lists them in a grid. On
 * first load it shows the fee passed in the query string and fills the user and school lists. It
 * binds the grid for the query's BillItemID and fills the teacher, follow-up and other name lists
 * from lookups keyed on the bill's student. The add, edit, update, cancel and delete handlers each
 * write through db.Cake or change the edit row, then call Bind so the grid is reloaded from the
 * same BillItemID. Ratios are typed as percentages and divided by 100 before they are stored.
 */
using System;
using System.Data;
using System.Data.OleDb;

using System.Web.UI;
using System.Web.UI.WebControls;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Finance
{
	public class Cake : autoUserInfo
	{
		protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.WebControls.Label labFee;
		protected System.Web.UI.WebControls.HyperLink hlkControlPanel;
		protected System.Web.UI.WebControls.DropDownList ddlConsult;
		protected System.Web.UI.WebControls.DropDownList ddlReply;
		protected System.Web.UI.WebControls.Label labConsult;
		protected System.Web.UI.WebControls.DropDownList ddlTeacher;
		protected System.Web.UI.WebControls.DropDownList ddlUser;
		protected VELLEREN.UserCol.SimpleCode SimpleCode1;
		protected System.Web.UI.WebControls.TextBox tbxRatio;
		protected System.Web.UI.WebControls.TextBox tbxCakeMoney;
		protected System.Web.UI.WebControls.DropDownList ddlSchool;
		protected System.Web.UI.WebControls.Button btnAdd;
		protected System.Web.UI.WebControls.GridView GridView1;

		protected void Page_Load(object sender, System.EventArgs e)
		{
            CallPurviewGroup(PurviewGroup.财务管理权限);
            CallPurview(Purviews.财务_财务_财务统计);
            if (!IsPostBack)
			{
                // The label holds the "profit" query value, HTML-encoded; tbxRatio_TextChanged
                // later parses this label as the base that the ratio is applied to.
                labFee.Text = System.Web.HttpUtility.HtmlEncode(Request.QueryString["profit"].ToString());
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
				ddlUser.DataBind();

                Bind();
                ddlUser.Enabled = true;
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), " ");
                ddlSchool.DataBind();
                // A school from the SchoolID query value is preselected only when the list is
                // enabled.
                if (ddlSchool.Enabled)
                {
                    swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
                }
                System.Collections.Generic.List<object> List = db.getItems("Select Bill.BillID,Bill.StudentID,Bill.StudentName,Bill.DateAndTime from Bill,BillItem where Bill.BillID = BillItem.BillID and BillItem.BillItemID=" + int.Parse(Request.QueryString["BillItemID"]));
                // getItems returns one row's columns in select order, so index 1 is StudentID; the
                // lookups below are all keyed on it.
                int StudentID = (int)List[1];
                System.Collections.Generic.List<object> List2 = db.getItems("Select LastPostName from Potential where StudentID=" + StudentID);//试听人
                System.Collections.Generic.List<object> List3 = db.getItems("Select ConsultantName from Student where StudentID=" + StudentID);//咨询师
                DataTable DT = db.getDT("Select Reply.TrueName,Potential.PotentialID from Potential,Reply where Potential.PotentialID = Reply.PotentialID and Potential.StudentID=" + StudentID);//回访人
                DataTable DT1 = db.getDT("Select Class.TeacherName,Class.HeadTeacherName,Class.ClassName from StuClass,Class where StuClass.ClassID = Class.ClassID and StuClass.StudentID=" + StudentID);//上课老师                
                // ddlConsult gets at most one name from the first column, while ddlReply and
                // ddlTeacher get one item for each row returned.
                if (List2 != null && List2.Count > 0)
                {
                    ddlConsult.Items.Add(List2[0].ToString());
                }
                foreach (DataRow Row in DT.Rows)
                {
                    ddlReply.Items.Add(Row[0].ToString());
                }
                foreach (DataRow Row in DT1.Rows)
                {
                    // Each class row adds a lead-teacher item, and an assistant item when the
                    // second column is non-empty; both end with the class name, e.g. "Li(主讲)Class
                    // A".
                    ddlTeacher.Items.Add(Row[0].ToString()+"(主讲)" + Row[2].ToString());
                    if (!String.IsNullOrEmpty(Row[1].ToString())) ddlTeacher.Items.Add(Row[1].ToString()+"(助教)" + Row[2].ToString());
                }
                labConsult.Text = List3[0].ToString();
                // The click hands the student control panel URL to a function two frames up,
                // passing the current path and query as geturl so that page can return here.
                hlkControlPanel.Attributes.Add("onclick", String.Format("parent.parent.onClickLink(this, '{0}');", swq.SystemVirtualPath + "Register/StuControlPanel.aspx?module=2&StudentID=" + StudentID + "&geturl=" + swq.Web.PathAndQuery()));
            }
		}

		protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
		{
            // The grid's DataKeys value for the row is the ID of the entry to delete.
            int ID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            db.Cake.DeleteCakeTran(ID);
            Bind();
		}

		protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
		{
		}

        private void Bind()
        {
            GridView1.DataSource = db.Cake.GetCakes(int.Parse(Request.QueryString["BillItemID"]));
            GridView1.DataBind();
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            // Index 0 is treated as no school chosen, so nothing is inserted and a message is
            // shown instead.
            if (ddlSchool.SelectedIndex > 0)
            {
                // The ratio is stored as a fraction: typing 15 stores 0.15. The entry is stamped
                // with the current time and with the signed-in user's ID and name.
                db.Cake.InsertCakeTran(int.Parse(ddlUser.SelectedValue), ddlUser.SelectedItem.Text, System.DateTime.Now.ToString(), swq.Tools.GetDecimal(tbxCakeMoney.Text), swq.Tools.GetDecimal(tbxRatio.Text) / 100, UserInfo.UserID, UserInfo.TrueName, int.Parse(ddlSchool.SelectedValue), ddlSchool.SelectedItem.Text, int.Parse(Request.QueryString["BillItemID"]));
                Bind();
            }
            else
            {
                VELLEREN.Message.Show("请选择校区。");
            }
        }

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // The grid only shows its edit template after a rebind, so each change to EditIndex is
            // followed by Bind.
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }

        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow trow = GridView1.Rows[e.RowIndex];
            int ID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            // The name comes from the first control in cell 2. Money and ratio come from template
            // text boxes found by ID; these locals hide the page fields of the same names.
            string TrueName = ((TextBox)trow.Cells[2].Controls[0]).Text.Trim();
            TextBox tbxCakeMoney = (TextBox)trow.FindControl("tbxCakeMoney");
            TextBox tbxRatio = (TextBox)trow.FindControl("tbxRatio");
            // These fields are read with decimal.Parse and the ratio is divided by 100, as in
            // btnAdd_Click. Only a true result leaves edit mode, rebinds and writes the system
            // log.
            bool flab= db.Cake.UpdateCakeTran(TrueName, decimal.Parse(tbxCakeMoney.Text), decimal.Parse(tbxRatio.Text) / 100, ID);
            if (flab)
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
        protected void tbxRatio_TextChanged(object sender, EventArgs e)
        {
            decimal fee = swq.Tools.GetDecimal(labFee.Text);
            decimal ratio = swq.Tools.GetDecimal(tbxRatio.Text) / 100;
            // With fee 2000 and ratio text 15 this gives 2000 × 0.15 = 300, shown as "300". The
            // format "0.##" drops trailing zeros, so 1234 × 0.15 shows "185.1".
            tbxCakeMoney.Text = (fee * ratio).ToString("0.##");
        }
        protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
