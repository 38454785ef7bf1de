/*
 * Lists a student's class enrolments in GridView1 and offers change actions for them. Page_Load
 * checks the 教务管理权限 group, then on first load builds Menu1 and calls Bind. Bind picks rows by
 * BillItemID or StudentID, hides the 课时库存 column when swq.LessonStock is false, and reselects the
 * row named by StuClassID. GridView1_RowDataBound checks each row against that row's school.
 * GridView1_RowDeleting deletes one enrolment and calls Bind again so the grid shows the stored
 * state.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Rs = VELLEREN.SafeConverter;


namespace VELLEREN.Affairs
{
    public partial class StuClass : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // This runs before any other step, on postbacks too, so every request goes through the
            // group check.
            CallPurviewGroup(PurviewGroup.教务管理权限);

            swq.JScript.regWin();
            // This is registered on every request, not only the first, unlike the menu built
            // below.
            this.ReportServer1.RegListPrint();

            if (!this.IsPostBack)
            {
                this.ReportControl1.Location = 3;

                this.Menu1.Title = Rs.Strings.异动办理;
                // Each link ends with GetURL set to this page's path and query so the target page
                // can return here. The {0} and {1} placeholders are left unformatted in the string
                // at this point.
                this.Menu1.Items.Add("../Register/PostLeave.aspx?module=1&StudentID={1}&GetURL=" + swq.Web.PathAndQuery(), Rs.Items.请假);
                this.Menu1.Items.Add("PostChange.aspx?ChangeType=3&StuClassID={0}&GetURL=" + swq.Web.PathAndQuery(), Rs.Items.转班);
                this.Menu1.Items.Add("PostChange.aspx?ChangeType=4&StuClassID={0}&GetURL=" + swq.Web.PathAndQuery(), Rs.Items.休学);
                this.Menu1.Items.Add("PostChange.aspx?ChangeType=5&StuClassID={0}&GetURL=" + swq.Web.PathAndQuery(), Rs.Items.退班);
                this.Menu1.Items.Add("PostChange.aspx?ChangeType=6&StuClassID={0}&GetURL=" + swq.Web.PathAndQuery(), Rs.Items.弃学);
                this.Menu1.DataBind();

                this.Bind();
            }
        }

        private void Bind()
        {
            // BillItemID takes priority when present. Otherwise StudentID must be a valid integer
            // or int.Parse throws, so StudentID=abc fails the request.
            if (!string.IsNullOrEmpty(Request.QueryString["BillItemID"]))
            {
                this.GridView1.DataSource = db.StuClass.GetStuClass(int.Parse(Request.QueryString["BillItemID"]), KeyName.BillItemID);
            }
            else
            {
                this.GridView1.DataSource = db.StuClass.GetStuClass(0, int.Parse(Request.QueryString["StudentID"]));
            }

            if (!swq.LessonStock)
            {
                for (int i = 0; i < GridView1.Columns.Count; i++)
                {
                    DataControlField dcf = GridView1.Columns[i];
                    // The header text must match exactly, and only the first matching column is
                    // hidden. This happens before the DataBind below.
                    if (dcf.HeaderText == "课时库存")
                    {
                        dcf.Visible = false;
                        break;
                    }
                }
            }

            this.GridView1.DataBind();

            if (Request.QueryString["StuClassID"] != null)
            {
                for (int i = 0; i < this.GridView1.Rows.Count; i++)
                {
                    // Keys are compared as strings, so StuClassID=07 does not match a key of 7.
                    // With no match, no row is selected.
                    if (GridView1.DataKeys[i].Value.ToString() == Request.QueryString["StuClassID"])
                    {
                        GridView1.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // The key is read from DataKeys at the clicked row's index. Bind runs afterwards
            // whether or not the delete succeeded, so the grid reloads either way, but the log
            // entry is written only on success.
            int StuClassId = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            bool result = db.StuClass.DeleteStuClassTran(swq.Tools.GetInt(Request.QueryString["StudentID"]), StuClassId);
            if (result)
            {
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
            this.Bind();
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "currentClass = this.className; this.className='mousebg';");
                e.Row.Attributes.Add("onmouseout", "this.className = currentClass;");

                // 筛选
                DataRowView drv = (DataRowView)e.Row.DataItem;
                // The direct cast requires SchoolID to hold a non-null int, otherwise it throws.
                int schoolId = (int)drv["SchoolID"];
                // Permission is checked per row against that row's school, so one grid can mix
                // enabled and disabled rows.
                bool p = this.IsPurview(0, schoolId, null, Purviews.教务_教务_选班处理);
                if (!p)
                {
                    // 编辑
                    HyperLink hlkEdit = (HyperLink)e.Row.FindControl("hlkEdit");
                    // These hard casts throw if the row template lacks a control with that ID.
                    HtmlContainerControl divEdit = (HtmlContainerControl)e.Row.FindControl("divEdit");
                    hlkEdit.Enabled = false;
                    hlkEdit.CssClass = "enabled_false";
                    divEdit.Attributes["class"] = "lab_button_sub disabled";

                    // 删除
                    LinkButton lbnDelete = (LinkButton)e.Row.FindControl("lbnDelete");
                    HtmlContainerControl divDelete = (HtmlContainerControl)e.Row.FindControl("divDelete");
                    lbnDelete.Enabled = false;
                    lbnDelete.CssClass = "enabled_false";
                    // Clearing OnClientClick removes the button's client-side script along with
                    // disabling it.
                    lbnDelete.OnClientClick = "";
                    divDelete.Attributes["class"] = "lab_button_sub disabled";
                }
            }
        }
    }
}
