/*
 * Lists bills that students still owe, ten per page, for mobile screens. Page_Load checks the
 * finance permission group and selects the header module on every request. Only on the first load
 * does Bind build the paging record, fill repBlock from bind, and render the pager buttons from
 * that same record.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.OleDb;
using System.Xml.Serialization;
using VELLEREN;

namespace VELLEREN.Mobile.Register
{
    public partial class Arrearage : m.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.财务管理权限);

            this.col_Header1.SelectedModule = User_Col.Module.caiwu;

            if (!IsPostBack)
            {
                Bind();
            }
        }

        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 10;
            record.autoPageSize = false;
            record.Mobile = true;

            // A SchoolID of zero or less adds no school filter, so bills from every school are
            // listed.
            repBlock.DataSource = bind(record,UserInfo.SchoolID,cDateTime.Now);
            repBlock.DataBind();

            litPagerButton.Text = Pager.PagerButton(record);
        }
        DataTable bind(VirtualRecord record, int SchoolID, DateTime DateAndTime)
        {
            using (OleDbConnection cnn = new OleDbConnection(db.ConnectionString))
            {
                cnn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = cnn;

                string where = null;
                // The condition and its parameter are added together. OleDb parameters are
                // positional, so the placeholders in the SQL text must match the parameter list in
                // count and order.
                if (SchoolID > 0)
                {
                    where += swq.Data.And(where) + "Student.SchoolID = @SchoolID";
                    cmd.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }

                where = @"Select Bill.*,Student.Phone,Student.Tel,Student.SchoolID,Student.SchoolName,(Bill.Payables - Bill.Payed) as Arrearage from Bill,Student where Bill.StudentID = Student.StudentID and (Bill.Payables - Bill.Payed) > 0 " + (string.IsNullOrEmpty(where) ? "" : " and " + where) + @" order by Bill.DateAndTime desc";

                // The command selects only bills where Payables is greater than Payed, returns
                // that difference as Arrearage, and lists the newest bill first.
                cmd.CommandText = where;

                // Pager.accRecord runs the command using the paging settings in record. It is
                // called inside the using block, so the connection is still open while it runs.
                DataTable dtarrearage = Pager.accRecord(cmd, record);
                return dtarrearage;
            }
        }
    }
}
