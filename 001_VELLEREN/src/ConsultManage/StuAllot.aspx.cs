/*
 * Moves and assigns potential and enrolled students among staff users. btnPost1 and btnPost2 move
 * everything one chosen user holds to another, and can also give potential students the receiver's
 * school. The lower section picks a source user (ddlUser5) and a start date stepped in 30-day
 * jumps. Bind loads users of the chosen school into GridView1 and keeps that table in
 * ViewState["data"], and BindDataSource shows how many records are waiting. btnFp_Click copies the
 * grid checkboxes into the stored table and deals the source user's records round-robin to the
 * checked users, those with the lowest ServiceNum first.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using VELLEREN;
using VELLEREN.UserCol;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.ConsultManage
{
    public class StuAllot : autoUserInfo
    {
        protected HtmlHead Head1;
        protected HtmlLink linkStyle;
        protected HtmlForm Form1;
        protected DropDownList ddlUser1;
        protected SimpleCode SimpleCode1;
        protected DropDownList ddlUser2;
        protected SimpleCode SimpleCode2;
        protected DropDownList ddlSchoolChange1;
        protected Button btnPost1;
        protected DropDownList ddlUser3;
        protected SimpleCode SimpleCode3;
        protected DropDownList ddlUser4;
        protected SimpleCode SimpleCode4;
        protected Button btnPost2;
        protected Label labMsg;
        protected TextBox tbxStartDate;
        protected Button btnUpMonth;
        protected Button btnDownMonth;
        protected DropDownList ddlUser5;
        protected SimpleCode SimpleCode5;
        protected Label labCount;
        protected DropDownList ddlToSchool;
        protected Button btnFp;
        protected DropDownList ddlSchool;
        protected GridView GridView1;

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.咨询报名权限);
            CallPurview(Purviews.客服_顾问管理者_潜在资源分配);

            if (!IsPostBack)
            {
                // All five user lists share the same source, and this.DataBind() binds them
                // together with ddlSchool.
                this.ddlUser1.DataSource = swq.Cache.FillSchoolUsers(UserInfo, "");
                this.ddlUser2.DataSource = swq.Cache.FillSchoolUsers(UserInfo, "");

                this.ddlUser3.DataSource = swq.Cache.FillSchoolUsers(UserInfo, "");
                this.ddlUser4.DataSource = swq.Cache.FillSchoolUsers(UserInfo, "");

                this.ddlUser5.DataSource = swq.Cache.FillSchoolUsers(UserInfo, "");

                // The start date is 30 days before cDateTime.Now, written in short-date form.
                this.tbxStartDate.Text = cDateTime.Now.AddDays(-30).ToString("d");
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), "所有校区");
                this.DataBind();

                // ddlUser5 is set before Bind and BindDataSource because BindDataSource parses its
                // value and GridView1_RowDataBound compares each row with it.
                swq.Web.Selected(ddlUser5, 1);

                Bind();
                BindDataSource();
            }
        }

        protected void btnPost1_Click(object sender, EventArgs e)
        {
            // Both users must have a value above 0 and must differ; if either is 0, nothing
            // happens and no message is shown.
            if (int.Parse(ddlUser1.SelectedValue) > 0)
            {
                if (int.Parse(ddlUser2.SelectedValue) > 0)
                {
                    if (int.Parse(ddlUser1.SelectedValue) == int.Parse(ddlUser2.SelectedValue))
                    {
                        labMsg.Text = "不能自己转给自己！";
                    }
                    else
                    {
                        DataRow drUser = db.Users.GetUser(int.Parse(ddlUser2.SelectedValue)).Rows[0];

                        int i = 0;
                        // With "0" only the owner changes; any other choice also passes the
                        // receiver's SchoolName and SchoolID from drUser.
                        if (this.ddlSchoolChange1.SelectedValue == "0")
                            i = db.Potential.Potential_Move(int.Parse(ddlUser1.SelectedValue), ddlUser2.SelectedItem.Text, int.Parse(ddlUser2.SelectedValue));
                        else
                            i = db.Potential.Potential_Move(int.Parse(ddlUser1.SelectedValue), ddlUser2.SelectedItem.Text, int.Parse(ddlUser2.SelectedValue),
                                (string)drUser["SchoolName"], (int)drUser["SchoolID"]);
                        // The returned count i is both shown and logged.
                        labMsg.Text = string.Format("成功转移{0}条潜在学员数据！", i);
                        swq.Web.InsertSysLog(string.Format("{0}将{1}的{2}条潜在学员信息转移给了{3}。", UserInfo.TrueName, ddlUser1.SelectedItem.Text, i, ddlUser2.SelectedItem.Text), true, UserEvent.Update);
                    }
                }
            }
        }

        protected void btnPost2_Click(object sender, EventArgs e)
        {
            // Uses the same checks as btnPost1_Click but has no school option.
            if (int.Parse(ddlUser3.SelectedValue) > 0)
            {
                if (int.Parse(ddlUser4.SelectedValue) > 0)
                {
                    if (int.Parse(ddlUser3.SelectedValue) == int.Parse(ddlUser4.SelectedValue))
                    {
                        labMsg.Text = "不能自己转给自己！";
                    }
                    else
                    {
                        int i = db.Potential.Student_Move(int.Parse(ddlUser3.SelectedValue), ddlUser4.SelectedItem.Text, int.Parse(ddlUser4.SelectedValue));
                        labMsg.Text = string.Format("成功转移{0}条正式学员数据！", i);
                        swq.Web.InsertSysLog(string.Format("{0}将{1}的{2}条正式学员信息转移给了{3}。", UserInfo.TrueName, ddlUser3.SelectedItem.Text, i, ddlUser4.SelectedItem.Text), true, UserEvent.Update);
                    }
                }
            }
        }

        protected void ddlUser5_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A new source user rebinds the grid, so that user's row gets locked, and refreshes
            // the count.
            if (this.ddlUser5.SelectedValue != "")
            {
                Bind();
                BindDataSource();
            }
        }

        protected void btnFp_Click(object sender, EventArgs e)
        {
            // Without a table stored by Bind there is nothing to assign to, so the method returns.
            DataTable table = (DataTable)ViewState["data"];
            if (table == null) return;

            foreach (GridViewRow row in this.GridView1.Rows)
            {
                if (row.RowType == DataControlRowType.DataRow)
                {
                    int UserID = (int)this.GridView1.DataKeys[row.RowIndex].Value;
                    // Each checkbox state is written to the State column of the stored table by
                    // UserID. The source user's box is disabled and unchecked by
                    // GridView1_RowDataBound, so that user stays excluded.
                    bool state = ((CheckBox)row.FindControl("cbxState")).Checked;
                    DataRow[] drs = table.Select("UserID=" + UserID);
                    if (drs[0] != null) drs[0]["State"] = state;
                }
            }
            table.AcceptChanges();

            if (this.ddlUser5.SelectedValue != "")
            {
                // Fetches the source user's records from the start date on, using the same
                // arguments that BindDataSource counts with.
                DataTable dt = VELLEREN.db.Potential.GetPotentialsForUser(this.tbxStartDate.Text, int.Parse(ddlUser5.SelectedValue));

                string CommingSchoolName = this.ddlSchool.SelectedItem.Text;
                int CommingSchoolID = int.Parse(ddlSchool.SelectedValue);

                // The checked users are sorted once by ServiceNum ascending, and str collects
                // their names for the log.
                DataRow[] rows = table.Select("State = true", "ServiceNum asc");
                int index = 0; string str = "";
                foreach (DataRow ri in rows)
                {
                    str += ri["TrueName"] + ";";
                }

                foreach (DataRow dr in dt.Rows)
                {
                    // Records are dealt round-robin, and index wraps to 0 at the end. For example,
                    // users A, B and C with 7 records give A, B, C, A, B, C, A. With no checked
                    // users, no record is touched.
                    if (rows.Length != 0)
                    {
                        if (index < rows.Length)
                        {
                        }
                        else {
                            index = 0;
                        }
                        DataRow drUser = rows[index];
                        index++;

                        #region 学校设置
                        //未选校区（所有校区）时，每条都取这次接收的顾问的校区
                        if (int.Parse(ddlSchool.SelectedValue) == 0)
                        {
                            CommingSchoolID = (int)VELLEREN.db.GetValue("Users", "SchoolID", "UserID", (int)drUser["UserID"]);
                            CommingSchoolName = (string)VELLEREN.db.GetValue("School", "SchoolName", "SchoolID", CommingSchoolID);
                        }
                        #endregion 

                        // ServiceNum is raised only on the stored row; the order was fixed before
                        // the loop, so it does not change within this run.
                        drUser["ServiceNum"] = (int)drUser["ServiceNum"] + 1;

                        // Case 0 changes only the owner. Case 1 also sets the selected school, but
                        // only when one is chosen; under "所有校区" it does nothing. Case 2 sets the
                        // school from ddlSchool, or the receiver's own school when ddlSchool is 0.
                        switch (int.Parse(this.ddlToSchool.SelectedValue))
                        {
                            case 0:
                                VELLEREN.db.Potential.UpdatePotential(
                                    (string)drUser["TrueName"],
                                    (int)drUser["UserID"],
                                    (int)dr["PotentialID"]);
                                break;
                            case 1:
                                if (int.Parse(ddlSchool.SelectedValue) > 0)
                                    VELLEREN.db.Potential.UpdatePotential(
                                        (string)drUser["TrueName"],
                                        (int)drUser["UserID"],
                                        ddlSchool.SelectedItem.Text,
                                        int.Parse(ddlSchool.SelectedValue),
                                        (int)dr["PotentialID"]);
                                break;
                            case 2:
                                VELLEREN.db.Potential.UpdatePotential(
                                    (string)drUser["TrueName"],
                                    (int)drUser["UserID"],
                                    CommingSchoolName,
                                    CommingSchoolID,
                                    (int)dr["PotentialID"]);
                                break;
                        }
                    }
                }

                // Rebinding replaces ViewState["data"] with fresh rows, which drops the raised
                // ServiceNum values.
                Bind();
                BindDataSource();
                // A log entry is written only when records existed and users were checked, and the
                // name list is shortened with swq.Tools.StrLen(str, 20).
                if (dt.Rows.Count > 0 && rows.Length != 0)
                    swq.Web.InsertSysLog(
                        string.Format("{0}将{1}的{2}条潜在学员信息分配给" + rows.Length + "名顾问(" + swq.Tools.StrLen(str, 20) + ")。",
                        UserInfo.TrueName, ddlUser5.SelectedItem.Text, dt.Rows.Count), true, UserEvent.Update);
            }
        }

        private void Bind()
        {
            // The table goes into ViewState so that btnFp_Click can read it back on the next
            // postback; DataTable is serializable, so it can be kept there.
            ViewState["data"] = VELLEREN.db.School.GetSchoolUsers(int.Parse(ddlSchool.SelectedValue), 2);
            GridView1.DataSource = (DataTable)ViewState["data"];
            GridView1.DataBind();
        }

        private void BindDataSource()
        {
            int count = db.Potential.GetPotentialCount(this.tbxStartDate.Text, int.Parse(this.ddlUser5.SelectedValue));
            labCount.Text = string.Format("共有<span style='color:red'>{0}</span>条潜在信息。", count);
        }

        protected void btnUpMonth_Click(object sender, EventArgs e)
        {
            // The date text is parsed, moved 30 days rather than one calendar month, and written
            // back in short-date form, so two clicks move it 60 days.
            DateTime dt = DateTime.Parse(tbxStartDate.Text).AddDays(-30);
            tbxStartDate.Text = dt.ToString("d");
            Bind();
            BindDataSource();
        }

        protected void btnDownMonth_Click(object sender, EventArgs e)
        {
            DateTime dt = DateTime.Parse(tbxStartDate.Text).AddDays(30);
            tbxStartDate.Text = dt.ToString("d");
            Bind();
            BindDataSource();
        }

        protected void ddlSchool_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only the grid depends on the school, so the count is not refreshed.
            Bind();
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;

                int UserID = (int)drv["UserID"];

                // The source user's own row is unchecked and disabled so that user cannot receive
                // their own records.
                if (UserID == int.Parse(ddlUser5.SelectedValue))
                {
                    CheckBox cb = (CheckBox)e.Row.FindControl("cbxState");
                    cb.Checked = false;
                    cb.Enabled = false;
                }
            }
        }
    }
}
