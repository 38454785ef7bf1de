/*
 * Shows a teacher a paged list of the students in one class, chosen by the ClassID query value.
 * Page_Load checks permissions and emits a ClassID script variable. On first load it takes the
 * sort mode from a cookie or the query string before calling Bind. Bind shows data only to the
 * class's teacher or head teacher and passes a 20-row VirtualRecord to bind, which builds the
 * StuClass/Student query and pages it through Pager. Changing the drop-down saves the mode in a
 * cookie and rebinds.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.OleDb;
using VELLEREN.Kernel;
using System.Data;

namespace VELLEREN.Mobile.Teacher
{
    public partial class ClassStudents : m.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.老师工作台权限);

            col_Header1.SelectedModule = Mobile.User_Col.Module.laoshi;
            col_ClassControlPanel1.SelectedButton = Mobile.User_Col.ClassControlPanelButtons.xueyuan;
            ReportServer1.RegListPrint();

            DataTable dt = db.Class.GetClass(int.Parse(Request.QueryString["ClassID"]));
            int t = (int)dt.Rows[0]["ClassType"];

            if (swq.wx == 1)
            {
                // wxupload is 0 when swq.wx is 1 and 1 otherwise, so the client script gets the
                // inverse of that flag.
                swq.JScript.AddJs("_mt_classid", "var ClassID = " + Request.QueryString["classid"] + "; var wxupload=0;");
            }
            else
            {
                swq.JScript.AddJs("_mt_classid", "var ClassID = " + Request.QueryString["classid"] + "; var wxupload=1;");
            }

            if (!IsPostBack)
            {
                hlkWX.DataBind();
                hlkSMS.DataBind();
                if (Request.Cookies["ClassStudents_Order"] != null)
                {
                    swq.Web.Selected(ddlOrderMode, Request.Cookies["ClassStudents_Order"].Value);
                }
                // This is applied after the cookie, so an OrderMode in the query string overrides
                // the stored choice for this request.
                if (Request.QueryString["OrderMode"] != null)
                {
                    swq.Web.Selected(ddlOrderMode, Request.QueryString["OrderMode"]);
                }
                Bind();
            }
        }

        private void Bind()
        {
            DataTable dt = db.Class.GetClass(int.Parse(Request.QueryString["ClassID"]));
            // HeadTeacherID is read with a fallback of -1, so a class without a head teacher
            // matches only its TeacherID. Any other user gets an unbound repeater and no pager
            // buttons.
            if (UserInfo.UserID != (int)dt.Rows[0]["TeacherID"] && UserInfo.UserID != swq.Data.GetInt32(dt.Rows[0]["HeadTeacherID"], -1))
            {
                return;
            }
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            record.AllShow = false;
            record.Mobile = true;

            repBlock.DataSource = bind(record, int.Parse(Request.QueryString["ClassID"]),
                int.Parse(ddlOrderMode.SelectedValue));
            repBlock.DataBind();

            litPagerButton.Text = Pager.PagerButton(record);
        }

protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
{
}

private DataTable bind(VirtualRecord record, int ClassID, int OrderByID)
{
    using (OleDbConnection objConn = new OleDbConnection(db.ConnectionString))
    {
        objConn.Open();
        OleDbCommand aCommand = new OleDbCommand();
        aCommand.Connection = objConn;
        string condition = "StuClass.StudentID = Student.StudentID";
        if (ClassID > 0)
        {
            condition += swq.Data.And(condition) + "StuClass.ClassID=@ClassID";
            aCommand.Parameters.Add("@ClassID", OleDbType.Integer ).Value = ClassID;
        }
        string stuclass_condition = "";
        // The drop-down value picks an extra StuClass filter. 1 adds none and 3 keeps ScStateID
        // above 2. 4 and 5 use swq.Data.GetValidStuClass against the current time with "<" or ">".
        // Any other value, such as 2, keeps only ScStateID equal to 1.
        switch (OrderByID)
        {
            case 1: stuclass_condition = ""; break;
            case 3: stuclass_condition = "StuClass.ScStateID > 2"; break;
            case 4:
                stuclass_condition = swq.Data.GetValidStuClass("@Now", "<");
                // OleDb binds parameters by position, so @ClassID must be added before @Now to
                // match their order in the SQL text.
                aCommand.Parameters.Add("@Now", OleDbType.DBTimeStamp).Value = cDateTime.Now.ToString();
                break;
            case 5:
                stuclass_condition = swq.Data.GetValidStuClass("@Now", ">");
                aCommand.Parameters.Add("@Now", OleDbType.DBTimeStamp).Value = cDateTime.Now.ToString();
                break;
            default: stuclass_condition = "StuClass.ScStateID = 1"; break;
        }
        if (!string.IsNullOrEmpty(stuclass_condition)) condition += swq.Data.And(condition) + stuclass_condition;

        // The condition always holds at least the join, so the where clause is always emitted.
        condition = "Select StuClass.*,Student.ReCount,Student.Byname, Student.Remark as Stu_Remark, " 
            + "Student.Sex, Student.StudentType, Student.SignInID, Student.Phone, Student.SignInSMS, "
            + "Student.FingerState, Student.FingerCode, Student.wxState, Student.mtwxState "
            + "from StuClass,Student " + ((string.IsNullOrEmpty(condition)) ? "" : " where " + condition);

        aCommand.CommandText = condition;

        DataTable tb = Pager.accRecord(aCommand, record);
        return tb;
    }
}


protected void ddlOrderMode_SelectedIndexChanged(object sender, EventArgs e)
{
    // Expiring at DateTime.MaxValue keeps the mode across sessions, and Page_Load reads it back on
    // the next first load.
    Response.Cookies["ClassStudents_Order"].Value = ddlOrderMode.SelectedValue;
    Response.Cookies["ClassStudents_Order"].Expires = DateTime.MaxValue;
    Bind();
}

protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
{
}




    }
}
