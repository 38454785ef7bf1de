/*
 * Builds a student's class registration on a mobile page, keeping the whole selection in the query
 * string: StudentID names the student, ClassID adds one class, and selects holds further class ids
 * that StringID parses. Searching for a student redirects back to this page with StudentID set.
 * The add button opens FoundClass.aspx with the current list and a return URL, and each listed
 * class gets a link that rebuilds the URL without that class. Page_Load draws the student card and
 * class lists only on the first load, and the post button hands the student and the merged class
 * list to PostSellBill.aspx.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

using VELLEREN.Kernel;
using static VELLEREN.swq;
using static VELLEREN.swq.Data;

namespace VELLEREN.Mobile.Register
{
    public partial class AddStudent : m.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Both permission checks run on every request, postbacks included, before anything is
            // rendered.
            CallPurviewGroup(PurviewGroup.咨询报名权限);
            CallPurview(Purviews.客服_前台文员_学员选班登记);
            // GetInt turns the simple parameter into an integer, falling back to 0, so only a
            // number is written into the script; for example, simple=abc produces var simple=0;.
            swq.JScript.AddJs("_mt_simple", "var simple=" + swq.Tools.GetInt(Request.QueryString["simple"], 0) + ";");

            SetBackDef("../frame/index.aspx");
            if (!IsPostBack)
            {
                // The student card is built only on the first load, and postbacks keep what view
                // state restored.
                if (!string.IsNullOrEmpty(Request.QueryString["StudentID"]))
                {
                    int StudentID = int.Parse(Request.QueryString["StudentID"] ?? "0");
                    if (StudentID > 0)
                    {
                        DataTable dt = db.Student.GetStudent(StudentID);
                        labStudentName.Text = "";
                        // A Photo value holding bytes is embedded inline as a base64 data URI
                        // labelled jpg. Any other value, DBNull included, skips the image, and the
                        // card starts with the name.
                        if (dt.Rows[0]["Photo"] is byte[])
                        {
                            byte[] photo = (byte[])dt.Rows[0]["Photo"];
                            string base64String = Convert.ToBase64String(photo);
                            string base64Img = string.Format("data:image/{0};base64,{1}", "jpg", base64String);
                            labStudentName.Text = string.Format("<img src='{0}' /><br />", base64Img);
                        }
                        // The name is HTML-encoded and the phone goes through PrivacyTelNumber
                        // with 3. The control panel link carries this page's path and query as
                        // geturl.
                        labStudentName.Text += string.Format("姓名：<b>{0}</b> <br /> 电话：{1}<br /><span class='lab_button'><a href='{2}'>控制面板</a></span>",
                            System.Web.HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[0]["StudentName"])), PrivacyTelNumber(dt.Rows[0]["Phone"], 3),
                            "StudentShow.aspx?StudentID=" + dt.Rows[0]["StudentID"] + "&geturl=" + swq.Web.PathAndQuery());
                        BindStuClass(StudentID);
                    }
                }
                // BindClass runs whether or not a student is chosen, so classes can be picked
                // before a student is searched for.
                BindClass();
                // Locking runs on every first load where both ids are positive, including a return
                // visit to the same URL.
                if (!string.IsNullOrEmpty(Request.QueryString["StudentID"]) && !string.IsNullOrEmpty(Request.QueryString["ClassID"]))
                {
                    int stuid = swq.Tools.GetInt(Request.QueryString["StudentID"]);
                    int classid = swq.Tools.GetInt(Request.QueryString["ClassID"]);
                    if (stuid > 0 && classid > 0) Kernel.StuBuyManager.InsertLockClass(classid, stuid);
                }
            }
        }
        /// <summary>
        /// Merges ClassID into the selects ids without duplicates and shows those classes in
        /// repBlock. For example, selects 3,5 with ClassID 7 gives 3,5,7, while ClassID 5 leaves
        /// 3,5.
        /// </summary>
        private void BindClass()
        {
            int ClassID = swq.Tools.GetInt(Request.QueryString["ClassID"], 0);
            StringID ids = new StringID(Request.QueryString["selects"] ?? "");
            if (ClassID > 0) if (!ids.Items.Contains(ClassID)) { ids.Items.Add(ClassID); }
            if (ids.Items.Count > 0)
            {
                // Each class row is joined to its course to pick up unitname. The repeater stays
                // hidden when none of the ids match a class.
                DataTable dt = db.getDT("select class.*,course.unitname from class,course where class.courseid = course.courseid and class.classid in ({0})", ids.Ids);
                if (dt.Rows.Count > 0)
                {
                    repBlock.Visible = true;
                    repBlock.DataSource = dt;
                    repBlock.DataBind();
                }
            }
            else
            {
                // The caption changes only when nothing is selected; otherwise the button keeps
                // its markup text.
                btnAddClass.Text = "增加班级";
            }

        }

        /// <summary>
        /// Lists the student's existing classes in gdvStuClass and hides the surrounding div when
        /// there are none.
        /// </summary>
        private void BindStuClass(int StudentID)
        {
            DataTable dt = db.StuClass.GetStuClass(0, StudentID);
            if (dt.Rows.Count > 0)
            {
                divStuClass.Visible = true;
                gdvStuClass.DataSource = dt;
                gdvStuClass.DataBind();
            }
            else
            {
                divStuClass.Visible = false;
            }

        }
        /// <summary>
        /// Repeats the ClassID and selects merge from BindClass, so the bill page receives the same
        /// list the user sees.
        /// </summary>
        protected void btnPost_Click(object sender, EventArgs e)
        {
            int ClassID = swq.Tools.GetInt(Request.QueryString["ClassID"], 0);
            StringID ids = new StringID(Request.QueryString["selects"] ?? "");
            if (ClassID > 0) if (!ids.Items.Contains(ClassID)) { ids.Items.Add(ClassID); }
            Message Msg = new Message();
            Msg.Mobile = true;
            // Only a student is required here; the class list is not checked.
            if (string.IsNullOrEmpty(Request.QueryString["StudentID"]))
            {
                Msg.Add("请选择学员。");
            }
            if (Msg.CallValidate())
            {
                // The merged ids go out as ClassID, and this page's path and query go out as
                // geturl.
                Response.Redirect("PostSellBill.aspx?StudentID=" + Request.QueryString["StudentID"] + "&ClassID=" + ids.Ids + "&geturl=" + swq.Web.PathAndQuery());
            }
        }


        protected void btnSearch_Click(object sender, EventArgs e)
        {
            labMsg.Text = "";
            // A blank search box and a search with no rows show the same message.
            if (tbxStudentID.Text.Trim() == "")
            {
                labMsg.Text = "：（没找到学员！";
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
                    // A single match redirects back here with StudentID set and with selects,
                    // simple and geturl copied over, so the chosen classes survive. Several
                    // matches are listed in GridView1 instead.
                    if (dt != null && dt.Rows.Count == 1)
                    {
                        QueryString qs = new QueryString(Request.Url.Query);
                        qs.Add("StudentID", dt.Rows[0]["StudentID"].ToString());
                        qs.Add("selects", Request.QueryString["selects"]);
                        qs.Add("simple", Request.QueryString["simple"]);
                        qs.Add("geturl", Request.QueryString["geturl"]);

                        string url = qs.ToUrlString();
                        Response.Redirect(url);
                    }
                    else
                    {
                        if (dt.Rows.Count > 0)
                        {
                            divStu.Visible = true;
                            GridView1.DataSource = dt;
                            GridView1.DataBind();
                        }
                        else
                        {
                            divStu.Visible = false;
                        }
                    }
                }
            }
        }

        protected void ddlStuClass_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        protected void btnAddClass_Click(object sender, EventArgs e)
        {
            int ClassID = int.Parse(Request.QueryString["ClassID"] ?? "0");
            StringID ids = new StringID(Request.QueryString["selects"] ?? "");
            if (ClassID > 0) if (!ids.Items.Contains(ClassID)) ids.Items.Add(ClassID);
            UrlParameters urlP = new UrlParameters();
            // With Encode off, values such as the geturl path and query go into the FoundClass URL
            // as they are.
            urlP.Encode = false;
            urlP.Add("StudentID", Request.QueryString["StudentID"]);
            urlP.Add("selects", ids.Ids);
            urlP.Add("simple", Request.QueryString["simple"]);
            urlP.Add("geturl", swq.Web.PathAndQuery());
            Response.Redirect("FoundClass.aspx" + urlP.Query());
        }
        /// <summary>
        /// Builds a remove link for each listed class, starting from the current query string.
        /// </summary>
        protected void repBlock_ItemDataBound(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
        {
            DataRowView dr = (DataRowView)e.Item.DataItem;
            int ClassID = (int)dr["ClassID"];

            HtmlContainerControl divDel = (HtmlContainerControl)e.Item.FindControl("divDel");
            QueryString qs = new QueryString(Request.Url.Query);
            StringID ids = qs.GetValues("selects");
            string _classID = qs.GetValue("ClassID");
            // A class found in selects is removed from that list; otherwise, if it equals the
            // ClassID parameter, that parameter is dropped. For example, with selects 3,5 and
            // ClassID 7, row 5 links to selects 3 with ClassID 7, and row 7 links to selects 3,5.
            if (ids.Items.Contains(ClassID))
            {
                ids.Items.Remove(ClassID);
                qs.Edit("selects", ids.Ids);
            }
            else
            {
                if (_classID != null && int.Parse(_classID) == ClassID)
                {
                    qs.Remove("ClassID");
                }
            }
            // Clicking divDel passes the rebuilt URL to the client-side __mt_location call.
            divDel.Attributes.Add("onclick", string.Format("__mt_location('{0}')", qs.ToUrlString()));
        }
    }
}
