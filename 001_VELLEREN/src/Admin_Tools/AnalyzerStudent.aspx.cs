/*
 * Shows every record tied to one student ID in a set of grids and lets an administrator delete
 * individual records. The ID comes from the text box, from a postback argument that redirects with
 * it in the query string, or from that query string on first load. Bind fills every grid from that
 * ID, and each delete handler removes one row by its grid data key and then calls Bind to refresh
 * all grids. Two selection handlers expand or collapse a detail row under the class and bill
 * grids, remembering the open row in view state between postbacks.
 */
namespace VELLEREN.Admin_Tools
{
    using VELLEREN.Kernel;
    using System;
    using System.Data;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using static VELLEREN.swq;
    using System.Web;

    public class AnalyzerStudent : autoUserInfo
    {
        protected HtmlForm form1;
        protected HtmlLink linkStyle;
        protected GridView gdvStudent;
        protected Button btnShow;
        protected GridView gdvBackLessons;
        protected GridView gdvAttend;
        protected GridView gvBillItems;
        protected GridView gdvBill;
        protected GridView gdvPayment;
        /// <summary>
        /// Holds the student ID that Bind and several delete handlers read on each postback, so the
        /// grids and deletions stay tied to whatever the box currently contains.
        /// </summary>
        protected TextBox tbxStudentID;
        protected GridView gvItems;
        protected GridView gdvStuClass;
        protected GridView gdvStuService;
        protected void btnShow_Click(object sender, EventArgs e)
        {
            // A blank or whitespace-only box skips binding, so the grids keep whatever they showed
            // before.
            if (tbxStudentID.Text.Trim() != "")
            {
                Bind();
            }
        }


        /// <summary>
        /// Rebinds all seven grids from the current box value, so any change made by one handler
        /// shows up in every related grid.
        /// </summary>
        private void Bind()
        {
            int studentID = swq.Tools.GetInt(tbxStudentID.Text);

            gdvStudent.DataSource = db.Student.GetStudent(studentID);
            gdvStudent.DataBind();

            gdvPayment.DataSource = db.Payment.GetPayments(studentID);
            gdvPayment.DataBind();

            gdvBill.DataSource = db.Bill.GetBills(studentID);
            gdvBill.DataBind();

            gdvStuService.DataSource = db.StuService.GetStuService_Student(studentID, -1);
            gdvStuService.DataBind();

            // Back lessons are joined through StuCourse because they reference a student course
            // rather than the student directly.
            gdvBackLessons.DataSource = pi.db.getDT("select BackLessons.* from BackLessons,StuCourse where BackLessons.StuCourseID = StuCourse.StuCourseID and StuCourse.StudentID = " + studentID);
            gdvBackLessons.DataBind();

            // The leading 0 is passed unchanged to GetStuClass.
            gdvStuClass.DataSource = db.StuClass.GetStuClass(0, studentID);
            gdvStuClass.DataBind();

            gdvAttend.DataSource = db.Attend.GetAttends(studentID);
            gdvAttend.DataBind();
        }

        /// <summary>
        /// Only the payment grid gets row-level handling; rows from other grids and header or
        /// footer rows pass through untouched.
        /// </summary>
        protected void gdv_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                GridView gdv = (GridView)sender;

                switch (gdv.ID)
                {
                    case "gdvPayment":
                        {
                            DataRowView dr = (DataRowView)e.Row.DataItem;
                            int paymentTypeID = (int)dr["PaymentTypeID"];
                            int lockState = (int)dr["LockState"];
                            int userID = (int)dr["UserID"];
                            int postSchoolID = (int)dr["PostSchoolID"];

                            // Delete stays enabled only when the payment is locked, its type is
                            // not 5, and its type is not 6. For example, LockState 1 with type 3
                            // keeps it enabled; LockState 0, or type 5, or type 6 disables it.
                            if (!((lockState != 0) && (paymentTypeID != 5)) || paymentTypeID == 6)
                            {
                                LinkButton lbnDelete = (LinkButton)e.Row.FindControl("lbnDelete");
                                lbnDelete.Enabled = false;
                                // Clearing OnClientClick also drops any client-side script set on
                                // the delete link, such as a confirmation prompt.
                                lbnDelete.OnClientClick = "";
                            }
                        }
                        break;
                }
            }
        }

        protected void gdvStudent_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int studentID = Convert.ToInt32(gdvStudent.DataKeys[e.RowIndex].Value);

            db.Student.DeleteStudentTran(studentID);

            Bind();
        }


        protected void gdvPayment_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // int.Parse, unlike the GetInt call in Bind, throws if the box holds non-numeric text.
            int studentID = int.Parse(tbxStudentID.Text);

            int paymentID = Convert.ToInt32(gdvPayment.DataKeys[e.RowIndex].Value);

            // The grids are refreshed only when the delete reports success, so a refused delete
            // leaves the current view unchanged.
            if (PaymentManager.DeletePaymentTran(studentID, paymentID))
            {
                Bind();
            }
        }


        protected void gdvStuClass_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int studentID = int.Parse(tbxStudentID.Text);

            int stuClassID = Convert.ToInt32(gdvStuClass.DataKeys[e.RowIndex].Value);

            bool validate = StuClassManager.DeleteStuClassTran(studentID, stuClassID);

            if (validate)
            {
            }

            // This runs whatever DeleteStuClassTran returns, so the grids reload even when the
            // delete fails.
            Bind();
        }

        /// <summary>
        /// Toggles an expandable detail row instead of performing a real selection.
        /// ViewState["lastIndex"] holds the open row index, or null when no row is open.
        /// </summary>
        protected void gdvStuClass_SelectedIndexChanging(object sender, GridViewSelectEventArgs e)
        {
            int balanceID = Convert.ToInt32(gdvStuClass.DataKeys[e.NewSelectedIndex].Value);
            if ((ViewState["lastIndex"] is int))
            {
                int i = (int)ViewState["lastIndex"];
                // Clicking a different row closes the old row's icon and opens the new one.
                // Clicking the same row again only closes it and clears the stored index.
                if (i != e.NewSelectedIndex)
                {
                    ImageButton imgBtn = (ImageButton)gdvStuClass.Rows[i].FindControl("ibnSelect");
                    imgBtn.ImageUrl = accTheme("node_close.gif");

                    imgBtn = (ImageButton)gdvStuClass.Rows[e.NewSelectedIndex].FindControl("ibnSelect");
                    imgBtn.ImageUrl = accTheme("node_open.gif");
                    ViewState["lastIndex"] = e.NewSelectedIndex;
                    // The client script receives the grid's client ID, a 1-based row number and
                    // the column count. For example, clicking the third row (index 2) passes 3.
                    ScriptManager.RegisterStartupScript(this, typeof(string), "js", string.Format("CreateSubMenuObj('{0}',{1},{2});",
                        this.gdvStuClass.ClientID, (e.NewSelectedIndex + 1), this.gdvStuClass.Columns.Count), true);
                }
                else
                {
                    ImageButton imgBtn = (ImageButton)gdvStuClass.Rows[i].FindControl("ibnSelect");
                    imgBtn.ImageUrl = accTheme("node_close.gif");

                    ViewState["lastIndex"] = null;
                }
            }
            else
            {

                ImageButton imgBtn = (ImageButton)gdvStuClass.Rows[e.NewSelectedIndex].FindControl("ibnSelect");
                imgBtn.ImageUrl = accTheme("node_open.gif");
                ViewState["lastIndex"] = e.NewSelectedIndex;
                ScriptManager.RegisterStartupScript(this, typeof(string), "js", string.Format("CreateSubMenuObj('{0}',{1},{2});",
                    this.gdvStuClass.ClientID, (e.NewSelectedIndex + 1), this.gdvStuClass.Columns.Count), true);
            }
            // Cancelling keeps the GridView's own SelectedIndex unchanged, because the open or
            // closed state is tracked only through the icon and view state.
            e.Cancel = true;
        }

        protected void gdvBill_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            long BillID = Convert.ToInt64(gdvBill.DataKeys[e.RowIndex].Value);

            if (BillManager.DeleteBillTran(BillID))
            {
                Bind();
            }
        }

        /// <summary>
        /// Works like the class-grid toggle but uses its own key, "lastIndex2", so the two grids
        /// can have open rows at the same time.
        /// </summary>
        protected void gdvBill_SelectedIndexChanging(object sender, GridViewSelectEventArgs e)
        {
            long BillID = Convert.ToInt64(gdvBill.DataKeys[e.NewSelectedIndex].Value);

            // Bill items are loaded for the clicked bill before the toggle logic runs, so they are
            // rebound even when the click closes the row.
            gvBillItems.DataSource = db.Bill.GetBillItems(BillID);
            gvBillItems.DataBind();

            if ((ViewState["lastIndex2"] is int))
            {
                int i = (int)ViewState["lastIndex2"];
                if (i != e.NewSelectedIndex)
                {
                    ImageButton imgBtn = (ImageButton)gdvBill.Rows[i].FindControl("ibnSelect");
                    imgBtn.ImageUrl = accTheme("node_close.gif");

                    imgBtn = (ImageButton)gdvBill.Rows[e.NewSelectedIndex].FindControl("ibnSelect");
                    imgBtn.ImageUrl = accTheme("node_open.gif");
                    ViewState["lastIndex2"] = e.NewSelectedIndex;
                    // This script variant also passes the element ID 'divBillItems' along with the
                    // grid ID, the 1-based row number and the column count.
                    ScriptManager.RegisterStartupScript(this, typeof(string), "js", string.Format("CreateSubMenuObject('{0}','divBillItems',{1},{2})",
                        this.gdvBill.ClientID, (e.NewSelectedIndex + 1), this.gdvBill.Columns.Count), true);
                }
                else
                {
                    ImageButton imgBtn = (ImageButton)gdvBill.Rows[i].FindControl("ibnSelect");
                    imgBtn.ImageUrl = accTheme("node_close.gif");

                    ViewState["lastIndex2"] = null;
                }
            }
            else
            {

                ImageButton imgBtn = (ImageButton)gdvBill.Rows[e.NewSelectedIndex].FindControl("ibnSelect");
                imgBtn.ImageUrl = accTheme("node_open.gif");
                ViewState["lastIndex2"] = e.NewSelectedIndex;
                ScriptManager.RegisterStartupScript(this, typeof(string), "js", string.Format("CreateSubMenuObject('{0}','divBillItems',{1},{2})",
                    this.gdvBill.ClientID, (e.NewSelectedIndex + 1), this.gdvBill.Columns.Count), true);
            }
            e.Cancel = true;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Permission checks run before any other work on every request, including postbacks.
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_管理员工具);

            
            this.tbxStudentID.Attributes.Add("onclick", "javascript:void(StudentBox());");
            string strArg = this.Request.Params.Get(postEventArgumentID);
            if (!string.IsNullOrEmpty(strArg))
            {
                // The postback argument is split on '$', so "sid$123" redirects to this page with
                // studentid=123. An argument without a '$' part is ignored.
                string[] argv = strArg.Split('$');
                switch (argv[0])
                {
                    case "sid":
                        if (argv.Length > 1)
                            Response.Redirect(Request.Url.LocalPath + "?studentid=" + argv[1]);
                        break;
                }
            }
            swq.JScript.RegFunction();

            if (!IsPostBack)
            {
                // The query-string lookup ignores case, so the studentid key written by the
                // redirect above is found here.
                if (!string.IsNullOrEmpty(Request.QueryString["StudentID"]))
                {
                    this.tbxStudentID.Text = Request.QueryString["StudentID"];
                    // Binding happens only on the first load; on postbacks the grids are restored
                    // from view state or rebound by the handlers.
                    Bind();
                }
            }
        }

        protected void gdvBackLessons_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int backLessonID = Convert.ToInt32(gdvBackLessons.DataKeys[e.RowIndex].Value);

            // As with payments and bills, the grids reload only after a successful delete.
            bool validate=StuCourseManager.BackLessons.DeleteBackLessonTran(backLessonID);

            if (validate)
            {
                Bind();
            }
        }

        protected void gdvAttend_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int attendID = Convert.ToInt32(gdvAttend.DataKeys[e.RowIndex].Value);

            AttendManager.DeleteAttendTran(attendID);

            // The grids reload whether or not the attendance delete succeeded, because no result
            // is checked.
            Bind();
        }

        protected void gdvStuService_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int StuServiceID = Convert.ToInt32(gdvStuService.DataKeys[e.RowIndex].Value);

            // This delete reads the student ID through GetInt like Bind does, rather than through
            // int.Parse.
            bool validate = db.StuService.DeleteStuServiceTran(swq.Tools.GetInt(tbxStudentID.Text), StuServiceID);
            if (validate)
            {
                Bind();
                // The system log entry is written only after a successful delete and after the
                // grids have been refreshed.
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }
    }
}
