/*
 * Lists students who still owe credit money and whose credit expires before the end of the current
 * day, limited to the user's school when it has one. Page_Load calls Bind only on the first
 * request. Bind sets up a 50-row paging record, gets the rows from bind, binds them to the
 * repeater and renders pager buttons from the same record.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using static VELLEREN.swq;
using System.Data.OleDb;
using System.Data;

namespace VELLEREN.Mobile.Register
{
    public class Arrearage2 : m.autoUserInfo
    {

        protected System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected VELLEREN.Mobile.User_Col.col_Header col_Header1;
        protected System.Web.UI.WebControls.Label labTitle;
        protected System.Web.UI.WebControls.Repeater repBlock;

        protected System.Web.UI.WebControls.Literal litPagerButton;
        protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.咨询报名权限);

            col_Header1.SelectedModule = Mobile.User_Col.Module.kefu;

            if (!IsPostBack)
            {
                Bind();
            }
        }
        private void Bind()
        {
            // The same record goes to Pager.accRecord and then to Pager.PagerButton, so the
            // buttons match the paging the query used. autoPageSize is off, with a page size of
            // 50.
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 50;
            record.autoPageSize = false;
            record.Mobile = true;

            repBlock.DataSource = bind(record, UserInfo.SchoolID, cDateTime.Now);
            
            repBlock.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }
        private DataTable bind(VirtualRecord record, int SchoolID, DateTime DateAndTime)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;

                // whereString first collects the optional filter. The cutoff below is midnight at
                // the start of the next day: when Now is 15:30, credit expiring at any time before
                // tomorrow 00:00, including later today, is included.
                string whereString = null;
                //判断结束时间
                cmd.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value = (DateAndTime.Date).AddDays(1).ToString();
                // A SchoolID of zero or less adds no school filter, so students of every school
                // are listed.
                if (SchoolID > 0)
                {
                    whereString += swq.Data.And(whereString) + "Student.SchoolID = @SchoolID";
                    // OleDb binds parameters by position, so @EndDate must be added before
                    // @SchoolID to match their order in the SQL.
                    cmd.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }

                #region 拼sql
                // whereString is reused here. It held only the school condition and now becomes
                // the full query, with that condition appended after "and" when present.
                whereString = @"
                        Select 
                        Student.StudentID, 
                        Student.StudentName,
                        Student.DateAndTime,
                        Student.CreditMoney,
                        Student.CreditExpiration,
                        Student.CreditRemark,
                        Student.Phone
                        from Student 
                        where Student.CreditMoney > 0

                        and Student.CreditExpiration < @EndDate
                        " + (String.IsNullOrEmpty(whereString) ? "" : " and " + whereString) + " order by Student.DateAndTime desc";
                cmd.CommandText = whereString;

                #endregion

                DataTable dt = Pager.accRecord(cmd, record);

                return dt;
            }
        }
    }
}
