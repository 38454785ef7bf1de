/*
 * Shows a paged list of articles that belong to any class the signed-in student is in. Page_Load
 * fills the header with the student's name, face image and school name. On the first request Bind
 * collects the student's class ids and queries wx_Article for them, newest first. It then renders
 * the pager buttons from the same paging record.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.UI.WebControls;

namespace VELLEREN.Mobile.Student
{
    public class articleList : autoStudentInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl face;
        protected global::System.Web.UI.WebControls.Label labName;
        protected global::System.Web.UI.WebControls.Label labSchoolName;
        protected global::System.Web.UI.WebControls.Repeater repBlock;
        protected global::System.Web.UI.WebControls.Literal litPagerButton;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
        protected void Page_Load(object sender, EventArgs e)
        {
            // 在此处放置用户代码以初始化页面
            labName.Text = StuInfo.StudentName;
            // The face style is rebuilt on every request and kept out of view state.
            face.Style.Add("background-image", "url('" + base64Face() + "');");
            face.EnableViewState = false;
            labSchoolName.Text = swq.SchoolName;
            swq.JScript.regWin();
            if (!IsPostBack)
            {
                Bind();
                DataBind();
            }
        }

        //私有方法，用于绑定文章
        private void Bind()
        {
            //绑定学员所属班级的文章
            StringArr sa = new StringArr();
            DataTable dtblStuClasses = db.StuClass.GetClasses(StuInfo.StudentID);
            foreach (DataRow drow in dtblStuClasses.Rows)
            {
                // Each class id is added as text, and sa.Ids then supplies them all at once for
                // the SQL IN list.
                sa.Items.Add(drow["ClassID"].ToString());
            }
            // A student with no classes gets no query at all, so the repeater stays empty and no
            // pager buttons are written.
            if (sa.Items.Count > 0)
            {
                VirtualRecord record = new VirtualRecord();
                // Twenty articles per page, with the pager in mobile mode.
                record.PageSize = 20;
                record.Mobile = true;
                repBlock.DataSource = bind(record, sa.Ids);
                repBlock.DataBind();
                // The pager text is built from the same record the query ran with, so it has to
                // come after the bind.
                litPagerButton.Text = Pager.PagerButton(record);
            }
        }
        //返回文章列表
        private DataTable bind(VirtualRecord record, string ClassID)
        {

            using (OleDbConnection con = new OleDbConnection(db.ConnectionString))
            {
                con.Open();
                OleDbCommand com = new OleDbCommand();
                com.Connection = con;
                // ClassID is placed inside IN ( ), so it has to be a comma-separated list of ids.
                com.CommandText = "Select * from wx_Article where ClassID in (" + ClassID + ") order by DateAndTime desc";
                DataTable dt = Pager.accRecord(com, record);
                return dt;
            }
        }
        //获取文章状态
        public string getType(object value)
        {
            // 0 yields the content label and 1 the link label; anything else, including a
            // non-integer, falls through to the empty string.
            if (value is int)
            {
                switch ((int)value)
                {
                    case 0:
                        return "内容";
                    case 1:
                        return "链接";
                }
            }
            return "";
        }

        protected void btnClear_Click(object sender, EventArgs e)
        {

        }
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {

            }
        }
    }
}
