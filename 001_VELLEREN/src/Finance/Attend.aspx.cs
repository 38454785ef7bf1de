/*
 * Lists the attendance rows for one lesson time, chosen by the LessonTimeID query value, and shows
 * the total of their Price column. Page_Load binds only on the first request. Bind gets the joined
 * table from bind and totals it.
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
namespace VELLEREN.Finance
{
    public class Attend : VELLEREN.autoUserInfo
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.Label labAll;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                Bind();
            }
        }

        private void Bind()
        {
            // int.Parse throws when LessonTimeID is missing or not a whole number.
            DataTable dt = bind(int.Parse(Request.QueryString["LessonTimeID"]));
            // Summing over an empty table gives DBNull, not a decimal, so with no attendance rows
            // neither the label nor the grid is filled.
            object obj = dt.Compute("sum(Price)", "");
            if (obj is decimal)
            {
                labAll.Text = "总消耗学费：" + ((decimal)obj).ToString("c2") + "元";
                GridView1.DataSource = dt;
                GridView1.DataBind();
            }
        }

        private DataTable bind(int LessonTimeID)
        {
            using (OleDbConnection Conn = new OleDbConnection(db.ConnectionString))
            {
                Conn.Open();

                OleDbCommand Cmd = new OleDbCommand();
                Cmd.Connection = Conn;
                // Attend.Lessons is aliased CurrentLessons so it stays distinct from
                // StuClass.Lessons in the same row. Rows are sorted by student name.
                string Sql = @"
                                    Select Attend.AttendID,Attend.LessonTimeID,Attend.AtStateID,Attend.Remark,Attend.Lessons as CurrentLessons,Attend.SignOn,Attend.SignOut,Attend.Price,
                                    StuClass.StudentID,StuClass.StudentName,StuClass.StuClassID,StuClass.DateAndTime,StuClass.ExpiryDate,StuClass.QType,StuClass.ScStateID,StuClass.CourseProgress,StuClass.Lessons,
                                    LessonTime.ClassID
                                    from Attend,LessonTime,StuClass
                                    where Attend.LessonTimeID = LessonTime.LessonTimeID 
                                    and Attend.StuClassID = StuClass.StuClassID
                                    and LessonTime.LessonTimeID = @LessonTimeID order by StuClass.StudentName asc";

                // The connection opened above closes when the using block exits, after getDT has
                // returned the table.
                DataTable tb = pi.db.getDT(Cmd, Sql, true, true, pi.db.Param("@LessonTimeID", OleDbType.Integer, LessonTimeID));
                return tb;
            }
        }
    }
}
