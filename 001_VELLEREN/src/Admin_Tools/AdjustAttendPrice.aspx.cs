/*
 * Rebuilds the stored lesson price arrays of StuClass rows in batches, walking from the highest
 * StuClassID downward. On first load, Page_Load stores a total count, a cursor (topID) and a
 * processed count in ViewState. Each btnRe click has GetStuClass read the next batch below the
 * cursor and passes it to db.Attend.CreateLessonPriceArray. It then moves the cursor to the lowest
 * ID in that batch and shows progress as "done/total".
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

namespace VELLEREN.Admin_Tools
{
    public partial class AdjustAttendPrice : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Both permission checks run on every request, postbacks included, before any data is
            // read.
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_管理员工具);

            if (!IsPostBack)
            {
                // The total is read only once, so later clicks show progress against this
                // first-load snapshot.
                int allAmount = db.GetCount("StuClass");
                ViewState["allAmount"] = allAmount;
                // A cursor of 0 makes GetStuClass start from the highest ID with no lower bound.
                ViewState["topID"] = 0;
                ViewState["currentAmount"] = 0;
                labAllCount.Text = string.Format("{0}/{1}", 0, allAmount);
            }
        }

        protected void gdv_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "currentClass = this.className; this.className='mousebg';");
                e.Row.Attributes.Add("onmouseout", "this.className = currentClass;");
            }
        }

        /// <summary>
        /// 获取StuClass数据
        /// </summary>
        /// <param name="topid">0表示获取最上部</param>
        /// <param name="count">0表示获取全部</param>
        public static DataTable GetStuClass(int topid, int count)
        {
            using (OleDbConnection Conn = new OleDbConnection(db.ConnectionString))
            {
                OleDbCommand Comm = new OleDbCommand();
                OleDbDataAdapter adp = new OleDbDataAdapter();
                adp.SelectCommand = Comm;
                Comm.Connection = Conn;
                string sSQL = null;
                // topid at or below zero means no upper limit on StuClassID, and count 0 drops the
                // "top" clause. Example: topid 500 and count 100 give the 100 highest IDs below
                // 500. The join on LastBillItemID leaves out classes without a matching bill item.
                if (topid <= 0)
                {
                    if (count == 0)
                    {
                        sSQL = "Select StuClass.StuClassID,BillItem.UnitID from StuClass,BillItem where StuClass.LastBillItemID = BillItem.BillItemID order by StuClass.StuClassID desc";
                    }
                    else
                    {
                        sSQL = "Select top " + count + " StuClass.StuClassID,BillItem.UnitID from StuClass,BillItem where StuClass.LastBillItemID = BillItem.BillItemID order by StuClass.StuClassID desc";
                    }
                }
                else
                {
                    if (count == 0)
                    {
                        sSQL = "Select StuClass.StuClassID,BillItem.UnitID from StuClass,BillItem where StuClass.LastBillItemID = BillItem.BillItemID and StuClass.StuClassID < " + topid + " order by StuClass.StuClassID desc";
                    }
                    else
                    {
                        sSQL = "Select top " + count + " StuClass.StuClassID,BillItem.UnitID from StuClass,BillItem where StuClass.LastBillItemID = BillItem.BillItemID and StuClass.StuClassID < " + topid + " order by StuClass.StuClassID desc";
                    }
                }
                Comm.CommandText = sSQL;
                DataSet ds = new DataSet();
                // Fill opens the still-closed connection itself and closes it when done.
                adp.Fill(ds);
                return ds.Tables[0];
            }
        }

        protected void btnRe_Click(object sender, EventArgs e)
        {
            int topid = (int)ViewState["topID"];
            // The dropdown value is the batch size; a value of "0" would fetch every remaining row
            // at once.
            DataTable dtStuClass = GetStuClass(topid, int.Parse(ddlAmount.SelectedValue));
            // An empty batch means nothing is left below the cursor, so the counter and cursor
            // stay as they are.
            if (dtStuClass.Rows.Count > 0)
            {
                db.Attend.CreateLessonPriceArray(dtStuClass);
                int currentAmount = (int)ViewState["currentAmount"];
                currentAmount += dtStuClass.Rows.Count;
                int allAmount = (int)ViewState["allAmount"];
                labAllCount.Text = string.Format("{0}/{1}", currentAmount, allAmount);
                // Rows are sorted by descending ID, so the last row holds the smallest one.
                // Example: a batch of IDs 900 down to 801 sets topID to 801, and the next click
                // asks for StuClassID < 801.
                ViewState["topID"] = (int)dtStuClass.Rows[dtStuClass.Rows.Count - 1]["StuClassID"];
                ViewState["currentAmount"] = currentAmount;
            }
        }
    }
}
