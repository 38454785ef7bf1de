/*
 * Lists bills whose amount due is still above the amount paid, ten to a mobile page. Page_Load
 * checks the finance permission group and binds only on the first request. Bind builds a paging
 * record and passes it to bind, which assembles the OleDb query and has Pager.accRecord fetch one
 * page. The rows fill repBlock, and Pager.PagerButton then renders the page links from the same
 * record.
 */
namespace VELLEREN.Mobile.Finance
{
    using VELLEREN.Kernel;
    using VELLEREN.Mobile.User_Col;
    using Newtonsoft.Json.Linq;
    using NPOI.HSSF.UserModel;
    using NPOI.SS.UserModel;
    using System;
    using System.Data;
    using System.Reflection;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using static VELLEREN.swq;
    using VELLEREN.Mobile.User_Col;
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.Data.SqlClient;
    using static VELLEREN.swq;
    using System.Security.Cryptography;

    /// <summary>
    /// 应收账款列表
    /// </summary>
    public partial class Arrearage : m.autoUserInfo
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // The finance permission-group check is called on every request, postbacks included,
            // before anything is bound.
            CallPurviewGroup(PurviewGroup.财务管理权限);
            col_Header1.SelectedModule = User_Col.Module.caiwu;

            if (!IsPostBack)
            {
                Bind();
            }
        }




        /// <summary>
        /// 绑定
        /// </summary>
        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 10;
            record.autoPageSize = false;
            record.Mobile = true;

            repBlock.DataSource = bind(record, UserInfo.SchoolID, cDateTime.Now);
            repBlock.DataBind();

            // The pager links are built after the data call, from the same record object that was
            // handed to Pager.accRecord.
            litPagerButton.Text = Pager.PagerButton(record);
        }


        /// <summary>
        /// 筛选
        /// </summary>
        private DataTable bind(VirtualRecord record, int SchoolID, DateTime DateAndTime)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand comm = new OleDbCommand();
                comm.Connection = conn;

                string condition = null;

                if (SchoolID > 0)
                {
                    // Only a positive SchoolID adds this filter; zero or below lists arrears for
                    // every school.
                    condition += Data.And(condition) + "Student.SchoolID = @SchoolID";
                    comm.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }

                // The outstanding balance is Payables minus Payed. For example, 500 due and 300
                // paid gives an Arrearage of 200, and only rows above zero are kept. Any school
                // clause follows the join, and the newest bills come first.
                condition = "Select Bill.*,Student.Phone,Student.Tel,Student.SchoolID,Student.SchoolName,(Bill.Payables - Bill.Payed) as Arrearage from Bill,Student where Bill.StudentID = Student.StudentID and (Bill.Payables - Bill.Payed) > 0 " + (String.IsNullOrEmpty(condition) ? "" : " and " + condition) + " order by Bill.DateAndTime desc";

                comm.CommandText = condition;

                // This call has to stay inside the using block, because the connection it runs on
                // is closed when the block ends.
                DataTable dt = Pager.accRecord(comm, record);

                return dt;

            }
        }
    }
}
