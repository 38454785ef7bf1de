/*
 * Lists students who carry credit on the mobile finance page. Page_Load checks the finance
 * permission group and calls Bind on first load only. Bind sets up a ten-row mobile pager and
 * passes it to bind, which builds a Student query and runs it through Pager.accRecord. The query
 * keeps only rows with CreditMoney > 0, adds the user's school when one is set, and sorts newest
 * DateAndTime first. Pager.PagerButton then renders the page links from that same record.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using VELLEREN.Kernel;

namespace VELLEREN.Mobile.Finance
{
    public partial class loan : m.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.财务管理权限);
            col_Header1.SelectedModule = User_Col.Module.caiwu;
            if (!IsPostBack)
            {              
                Bind();
            }
        }

        private void Bind()
        {
            VirtualRecord vr = new VirtualRecord();
            vr.PageSize = 10;
            vr.autoPageSize = false;
            vr.Mobile = true;            
            // bind must run before PagerButton, because PagerButton reads the paging state that
            // accRecord leaves in vr.
            repBlock.DataSource = bind(vr, UserInfo.SchoolID, cDateTime.Now);
            repBlock.DataBind();
            litPagerButton.Text = Pager.PagerButton(vr);
        }

        private DataTable bind(VirtualRecord record, int SchoolID, DateTime DateAndTime)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;
                string where = null;
                // A SchoolID of 0 or less adds no school filter, so students with credit from
                // every school are listed.
                if (SchoolID > 0)
                {
                    where += swq.Data.And(where) + "Student.SchoolID = @SchoolID";
                    cmd.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }
                where = @"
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
                        
                        " + (string.IsNullOrEmpty(where) ? "" : " and " + where) + " order by Student.DateAndTime desc";
                // The variable first holds the optional filter and is then overwritten with the
                // full statement. The filter is joined with " and " only when it is non-empty.
                cmd.CommandText = where;
                DataTable dt = Pager.accRecord(cmd, record);
                return dt;
            }
        }
    }
}
