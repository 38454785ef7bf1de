/*
 * Drives the page where staff pick a student and one or more classes, then enrol the student or go
 * on to payment. Page_Load checks permissions, runs any search sent by client script through the
 * postback argument and, on first load, shows the chosen student, their current classes and the
 * selected classes. The chosen student and the pending class list live only in the query string
 * (StudentID, ClassID and selects), so each button rebuilds that list and redirects rather than
 * keeping server state. Two ViewState counters set during binding decide whether the
 * schedule-conflict control is shown.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using static VELLEREN.swq;
using System.Data.SqlClient;
using static VELLEREN.db;
using System.Collections.Generic;
using Rs = VELLEREN.SafeConverter;
using System.Linq;

namespace VELLEREN.Register
{
    public class AddStudent : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm Form1;
        protected DropDownList ddlSchool;
        protected TextBox tbxStudentID;
        protected Button btnSearch;
        protected Label labMsg;
        protected Label labStudentName;
        protected GridView gvStudents;
        protected GridView gdvStuClass;
        protected Repeater repBlock;
        protected HtmlGenericControl ct;
        protected Button btnAddClass;
        protected Button btnPost;
        protected Button btnPay;
        protected Button btnPay2;

        protected void Page_Load(object sender, EventArgs e)
        {

            CallPurviewGroup(PurviewGroup.咨询报名权限);
            CallPurview(Purviews.客服_前台文员_学员选班登记);

            // Exposes the simple flag to client script as an integer, so a missing or non-numeric
            // value becomes 0.
            JScript.AddJs("_mt_simple", "var simple=" + swq.Tools.GetInt(Request.QueryString["simple"], 0) + ";");
            // Any non-empty simple value shows the post button, including "0", while the redirects
            // after posting test for exactly "1".
            if (!string.IsNullOrEmpty(Request.QueryString["simple"]))
            {
                btnPost.Visible = true;
            }

            // The event argument may carry a command and a value joined by '$'; for "pz$12345" the
            // switch sees "pz" and the search runs for "12345". Only the first two segments are
            // used, so "a$b$c" gives command "a" and value "b".
            string eventArgument = Request.Params[postEventArgumentID];
            if (!string.IsNullOrEmpty(eventArgument))
            {
                string strArg = "";
                if (eventArgument.Contains("$"))
                {
                    strArg = eventArgument.Split('$')[1];
                    eventArgument = eventArgument.Split('$')[0];
                }
                switch (eventArgument)
                {
                    case "sxmt":
                        // Clearing the box before searching makes btnSearch_Click stop at the
                        // empty-keyword check, so this case just resets the message and results.
                        this.tbxStudentID.Text = "";
                        this.btnSearch_Click(this.tbxStudentID, new EventArgs());
                        break;

                    case "ct":
                        break;

                    case "pz":
                        this.tbxStudentID.Text = strArg;
                        this.btnSearch_Click(this.tbxStudentID, new EventArgs());
                        break;

                    // Any other argument is taken as the keyword itself and searched directly.
                    default:
                        this.tbxStudentID.Text = eventArgument;
                        this.btnSearch_Click(this.tbxStudentID, new EventArgs());
                        break;
                }
            }
            // The counters start at 0 on first load so the cast in the conflict check below never
            // meets a missing ViewState entry; on later postbacks they keep the counts from the
            // first render.
            if (!IsPostBack)
            {
                ViewState["classcount"] = 0;
                ViewState["stuclasscount"] = 0;

                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                ddlSchool.DataBind();
                if (!string.IsNullOrEmpty(Request.QueryString["StudentID"]))
                {
                    // Only a positive id loads the student card and class grid; the page still
                    // binds the selected classes when the id is 0.
                    int id = int.Parse(Request.QueryString["StudentID"] ?? "0");
                    if (id > 0)
                    {
                        DataTable dt = db.Student.GetStudent(id);
                        labStudentName.Text = "";
                        // The photo column is rendered only when it holds bytes (not DBNull),
                        // embedded as a base64 data URI labelled jpg.
                        if (dt.Rows[0]["Photo"] is byte[])
                        {
                            byte[] bt = (byte[])dt.Rows[0]["Photo"];
                            string base64String = Convert.ToBase64String(bt);
                            string base64 = string.Format("data:image/{0};base64,{1}", "jpg", base64String);
                            labStudentName.Text = string.Format("<img src='{0}' /><br />", base64);
                        }
                        // The name is HTML-encoded before being placed in the label's markup; the
                        // control panel link carries the current path and query as geturl so that
                        // page can return here.
                        labStudentName.Text += string.Format("姓名：<b>{0}</b> <br /> 电话：{1}<br /><a href='{2}' class='btn btn-default'>控制面板</a>",
                            HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[0]["StudentName"])),
                            PrivacyTelNumber(dt.Rows[0]["Phone"], 3),
                            string.Format("StuControlPanel.aspx?StudentID={0}&geturl={1}", dt.Rows[0]["StudentID"], swq.Web.PathAndQuery()));
                        BindStuClass(id);
                    }
                }
                BindClass();

                // Locking runs only on first load and only when both ids parse to positive
                // numbers.
                if( !string.IsNullOrEmpty(Request.QueryString["StudentID"]) && !string.IsNullOrEmpty( Request.QueryString["ClassID"] ) )
                {
                    int StudentID = swq.Tools.GetInt(Request.QueryString["StudentID"]);
                    int ClassID = swq.Tools.GetInt(Request.QueryString["ClassID"]);
                    if (StudentID > 0 && ClassID > 0) VELLEREN.Kernel.StuBuyManager.InsertLockClass(ClassID, StudentID);
                }
            }
            // The conflict control appears when the student already has classes or any class is
            // selected, and points at the conflict page with the same student, class and selection
            // values.
            if ((int)ViewState["classcount"] + (int)ViewState["stuclasscount"] > 0)
            {
                ct.Attributes.Add("data-url", string.Format("../Register/TimeConflict.aspx?StudentID={0}&ClassID={1}&Selects={2}"
                                , swq.Tools.GetInt(Request.QueryString["StudentID"]), Request.QueryString["ClassID"], Request.QueryString["Selects"]));
                ct.Visible = true;
            }
            else
                ct.Visible = false;
        }

        /// <summary>
        /// Merges ClassID into the selects list, skipping duplicates, and binds those classes with
        /// their course unit name. With ClassID=7 and selects "3,5" the repeater shows classes 3, 5
        /// and 7; with no ids at all the add button text is reset instead.
        /// </summary>
        private void BindClass()
        {
            int ClassID = swq.Tools.GetInt(Request.QueryString["ClassID"], 0);
            StringID classIds = new StringID(Request.QueryString["selects"] ?? "");
            if (ClassID > 0)
            {
                if (!classIds.Items.Contains(ClassID))
                {
                    classIds.Items.Add(ClassID);
                }
            }
            if (classIds.Items.Count > 0)
            {
                DataTable dt = db.getDT("select class.*,course.unitname from class,course where class.courseid = course.courseid and class.classid in ({0})", classIds.Ids);
                // Stores the row count, not the id count, so ids with no matching class don't
                // count toward showing the conflict control.
                ViewState["classcount"] = dt.Rows.Count;
                repBlock.DataSource = dt;
                repBlock.DataBind();
            }
            else
            {
                btnAddClass.Text = "增加班级";
            }
        }

        private void BindStuClass(int StudentID)
        {
            // Stores how many classes the student already has, feeding the conflict check in
            // Page_Load.
            DataTable dt = db.StuClass.GetStuClass(0, StudentID);
            ViewState["stuclasscount"] = dt.Rows.Count;
            gdvStuClass.DataSource = dt;
            gdvStuClass.DataBind();
        }

        /// <summary>
        /// Validates the keyword before any lookup: "" and one-character keywords are rejected, and
        /// all-digit keywords need at least five digits, so "1234" fails while "12345" or "ab"
        /// pass.
        /// </summary>
        protected void btnSearch_Click(object sender, EventArgs e)
        {
            labMsg.Text = "";
            if (tbxStudentID.Text.Trim() == "")
            {
                labMsg.Text = "：（关键字不能为空！";
            }
            else if (tbxStudentID.Text.Trim().Length < 2)
            {
                labMsg.Text = "：（关键字至少两个字符！";
            }
            else if (swq.Tools.IsNumber(tbxStudentID.Text.Trim()) && tbxStudentID.Text.Trim().Length < 5)
            {
                labMsg.Text = "：（纯数字关键字至少5位以上！";
            }
            else
            {
                DataTable dt = db.Student.FoundStudent(tbxStudentID.Text.Trim());
                if (dt == null || dt.Rows.Count == 0)
                {
                    labMsg.Text = "：（没找到学员！";
                }
                else
                {
                    // A single match skips the grid and reloads the page with that student's id
                    // while keeping the selection, simple and geturl values.
                    if (dt != null && dt.Rows.Count == 1)
                    {
                        QueryString queryString = new QueryString(Request.Url.Query);
                        queryString.Add("StudentID", dt.Rows[0]["StudentID"].ToString());
                        queryString.Add("selects", Request.QueryString["selects"]);
                        queryString.Add("simple", Request.QueryString["simple"]);
                        queryString.Add("geturl", Request.QueryString["geturl"]);
                        string newUrl = queryString.ToUrlString();
                        Response.Redirect(newUrl);
                    }
                    else
                    {
                        // More than 100 matches are refused outright; 2 to 100 rows are listed in
                        // the grid.
                        if (dt.Rows.Count > 100)
                        {
                            labMsg.Text = "查询到的数据太多，请调整关键字后重试！";
                        }
                        else
                        {
                            gvStudents.DataSource = dt;
                            gvStudents.DataBind();
                        }
                    }
                }
            }
        }

        protected void ddlStuClass_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Adds ClassID to the selection and sends the user to the class finder with the current
        /// page as geturl, so a class picked there can come back in the query string. Encode is
        /// turned off so the selection ids travel as plain text.
        /// </summary>
        protected void btnAddClass_Click(object sender, EventArgs e)
        {
            int ClassID = swq.Tools.GetInt(Request.QueryString["ClassID"]);
            StringID selects = new StringID(Request.QueryString["selects"] ?? "");
            if (ClassID > 0)
            {
                if (!selects.Items.Contains(ClassID))
                    selects.Items.Add(ClassID);
            }
            UrlParameters p = new UrlParameters();
            p.Encode = false;//不加密
            p.Add("StudentID", Request.QueryString["StudentID"]);
            p.Add("selects", selects.Ids);
            p.Add("simple", Request.QueryString["simple"]);
            p.Add("geturl", swq.Web.PathAndQuery());
            string url = "FoundClass.aspx" + p.Query();
            Response.Redirect(url);
        }

        /// <summary>
        /// Enrols the student in every selected class, then redirects. Without a StudentID the
        /// message is recorded and CallValidate keeps the page from enrolling anyone.
        /// </summary>
        protected void btnPost_Click(object sender, EventArgs e)
        {
            int ClassID = swq.Tools.GetInt(Request.QueryString["ClassID"], 0);
            StringID classIds = new StringID(Request.QueryString["selects"] ?? "");
            if (ClassID > 0)
            {
                if (!classIds.Items.Contains(ClassID))
                {
                    classIds.Items.Add(ClassID);
                }
            }

            Message msg = new Message();
            if (string.IsNullOrEmpty(Request.QueryString["StudentID"]))
            {
                msg.Add("请选择学员。");
            }
            if (msg.CallValidate())
            {
                int StudentID = int.Parse(Request.QueryString["StudentID"]);
                int stuclass = 0;
                foreach (int cid in classIds.Items)
                {
                    // Each class's unit price is read from its course and passed as the unit price
                    // with a discount of 0.
                    decimal unitPrice = (decimal)pi.db.getValue(string.Format("Select Course.UnitPrice from Class,Course where Class.CourseID = Course.CourseID and Class.ClassID = {0}", cid));

                    // A user with no school (SchoolID 0 or less) has the enrolment recorded under
                    // school 1.
                    stuclass = VELLEREN.Kernel.StuClassManager.InsertStuClassTran(0, 0,
                        StudentID,
                        "", 1,
                        unitPrice, //unitprice
                        cid,
                        "",
                        cDateTime.Now.ToString(),
                        "",
                        1,
                        0, //discount
                        1,
                        "",
                        UserInfo.SchoolID > 0 ? UserInfo.SchoolID : 1,
                        "",
                        UserInfo.UserID,
                        UserInfo.TrueName);

                    // The event, attendance log and enrolment run once per class, so three
                    // selected classes give three of each.
                    SystemMsg.Event_StuClass(cid, StudentID, UserInfo.SchoolID, UserInfo.UserID);

                    VELLEREN.Kernel.AttendManager.FingerFaceLog(StudentID);
                }

                // Simple mode returns to the student's class list; otherwise the control panel
                // opens on page index 4 with all the enrolled class ids.
                if ((Request.QueryString["simple"] != null) && (Request.QueryString["simple"] == "1"))
                {
                    Response.Redirect(string.Format("StuClass.aspx?StudentID={0}&geturl={1}", StudentID, swq.Web.PathAndQuery()));
                }
                else
                {
                    Response.Redirect(string.Format("StuControlPanel.aspx?StudentID={0}&ClassID={1}&PageIndex=4&action=add&geturl={2}", StudentID, classIds.Ids, swq.Web.PathAndQuery()));
                }
            }
        }

        /// <summary>
        /// Gives each selected class a remove action whose URL is the current query minus that
        /// class. With ClassID=7&amp;selects=3,5, row 5 links to selects=3 and row 7 links to the
        /// query without ClassID.
        /// </summary>
        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            DataRowView row = (DataRowView)e.Item.DataItem;
            int classId = (int)row["ClassID"];
            HtmlContainerControl divDel = (HtmlContainerControl)e.Item.FindControl("divDel");
            QueryString queryString = new QueryString(Request.Url.Query);
            StringID selects = queryString.GetValues("selects");
            string ClassID = queryString.GetValue("ClassID");
            if (selects.Items.Contains(classId))
            {
                selects.Items.Remove(classId);
                queryString.Edit("selects", selects.Ids);
            }
            else
            {
                // A class found in selects is removed only from there; ClassID is checked only
                // when the class wasn't in selects.
                if (ClassID!=null && swq.Tools.GetInt(ClassID) == classId)
                {
                    queryString.Remove("ClassID");
                }
            }
            divDel.Attributes.Add("onclick", string.Format("__mt_location('{0}')", queryString.ToUrlString()));
        }


        /// <summary>
        /// Disables the select link on rows from another school when the user belongs to a school
        /// and swq.CrossSelectStu is off; users with SchoolID 0 or less can pick students from any
        /// school.
        /// </summary>
        protected void gvStudents_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView row = (DataRowView)e.Row.DataItem;
                int sid = (int)row["SchoolID"];
                if (UserInfo.SchoolID > 0)
                {
                    if (UserInfo.SchoolID != sid && !swq.CrossSelectStu)
                    {
                        HyperLink hlkSelect = (HyperLink)e.Row.FindControl("hlkSelect");
                        hlkSelect.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Gathers the same class list as posting but enrols nothing, passing the student and
        /// classes to the bill page in simple mode or to control panel page index 2 otherwise.
        /// </summary>
        protected void btnPay_Click(object sender, EventArgs e)
        {
            int ClassID = swq.Tools.GetInt(Request.QueryString["ClassID"], 0);
            StringID selects = new StringID(Request.QueryString["selects"] ?? "");
            if (ClassID > 0)
            {
                if (!selects.Items.Contains(ClassID))
                {
                    selects.Items.Add(ClassID);
                }
            }

            Message msg = new Message();
            if (string.IsNullOrEmpty(Request.QueryString["StudentID"]))
            {
                msg.Add("请选择学员。");
            }
            if (msg.CallValidate())
            {
                if (Request.QueryString["simple"] == "1")
                {
                    Response.Redirect(string.Format("PostSellBill.aspx?StudentID={0}&ClassID={1}&geturl={2}"
                        , Request.QueryString["StudentID"], selects.Ids, swq.Web.PathAndQuery()));
                }
                else
                {
                    Response.Redirect(string.Format("StuControlPanel.aspx?StudentID={0}&ClassID={1}&PageIndex=2&action=add&geturl={2}"
                        , Request.QueryString["StudentID"], selects.Ids, swq.Web.PathAndQuery()));
                }

            }
        }

    }
}
